using UnityEngine;

/// <summary>
/// 島2 チュートリアル「お店の模様替え」: opens the shelf of the second island's shop looks and leads
/// to one of them.
/// </summary>
public class Tutorial_Island2_MakeoverShop : TutorialBase2<Tutorial_Island2_MakeoverShop>
{
	public enum StateList
	{
		SPEECH70 = 0,
		WAIT_TAP_SHOP_BUTTON,
		WAIT_TAP_SHOP_ITEM,
		SPEECH71,
	}

	public static Tutorial_Island2_MakeoverShop sInstance;

	public bool IsUnlockedMakeoverShopShelf()
	{
		return 0 <= Progress;
	}

	public void SPEECH70()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 70, 0f, true);
	}

	public void WAIT_TAP_SHOP_BUTTON()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.CATSHOP);
	}

	public void WAIT_TAP_SHOP_ITEM()
	{
		SetArrowOnShopItemAndWait(ItemList.CATSHOP2_RED.ToString(), true, true, false, false);
	}

	public void SPEECH71()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 71, 0f, true);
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
