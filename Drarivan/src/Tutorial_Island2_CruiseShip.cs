using UnityEngine;

/// <summary>
/// 島2 チュートリアル「クルーズ船をふやそう」: opens the cruise ship shelf and leads through buying
/// and placing the first cruise ship.
/// </summary>
public class Tutorial_Island2_CruiseShip : TutorialBase2<Tutorial_Island2_CruiseShip>
{
	public enum StateList
	{
		AKINDOSPEECH54 = 0,
		WAIT_TAP_SHOP_BUTTON,
		WAIT_TAP_SHOP_ITEM,
		WAIT_PURCHASE,
	}

	public static Tutorial_Island2_CruiseShip sInstance;

	/// <summary>
	/// The shelf shows while this tutorial runs, from its first step.
	/// </summary>
	public bool IsUnlockedCruiseShipShelf()
	{
		return 0 <= Progress;
	}

	public void AKINDOSPEECH54()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 54, 0f, true);
	}

	public void WAIT_TAP_SHOP_BUTTON()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.CRUISESHIP);
	}

	public void WAIT_TAP_SHOP_ITEM()
	{
		SetArrowOnShopItemAndWait(ItemList.CRUISESHIP_01.ToString(), true, false, false, false);
	}

	public void WAIT_PURCHASE()
	{
		WaitPurchaseObjectIfEndForceDisposition(ItemList.CRUISESHIP_01.ToString());
	}

	protected override void Update()
	{
		base.Update();
		if (sInstance == null)
		{
			sInstance = this;
		}
	}
}
