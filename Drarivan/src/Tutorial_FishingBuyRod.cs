using UnityEngine;

/// <summary>
/// 上位の竿チュートリアル: after a fish got away for want of a better rod (or the broken rod is sent
/// to repair), the merchant points at a stronger rod in the shop.
/// </summary>
public class Tutorial_FishingBuyRod : TutorialBase2<Tutorial_FishingBuyRod>
{
	public enum StateList
	{
		WAIT_NEED_ROD,
		AKINDOSPEECH29,
		SHOP0,
		SHOP1,
	}

	private static bool HasNeedRod;

	public void WAIT_NEED_ROD()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH29()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 29);
	}

	public void SHOP0()
	{
		if (FishingController.GetBuyableRod(true, true) == ItemList.NONE)
		{
			QuitTutorial();
			return;
		}
		SetArrowOnShopButtonAndWait(ShopType.FISHINGROD);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait(FishingController.GetBuyableRod(true, true).ToString(), true, false, false, false);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_NEED_ROD && HasNeedRod)
		{
			NextTutorial();
		}
	}

	// 上位の竿でないと釣れない魚に逃げられた
	public static void OnLose()
	{
		HasNeedRod = true;
	}

	// 竿を修理に出した: 別の竿があると続けられる
	public static void OnNeedAnotherRod()
	{
		HasNeedRod = true;
	}
}
