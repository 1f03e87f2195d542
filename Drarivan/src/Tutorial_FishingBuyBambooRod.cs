using UnityEngine;

/// <summary>
/// 竹の竿チュートリアル: after a catch, the merchant points at the rod shelf and the first rod that
/// can be bought.
/// </summary>
public class Tutorial_FishingBuyBambooRod : TutorialBase2<Tutorial_FishingBuyBambooRod>
{
	public enum StateList
	{
		WAIT_FINISH_FISHING,
		AKINDOSPEECH27,
		SHOP0,
		SHOP1,
	}

	private static bool HasFinishedFishing;

	public void WAIT_FINISH_FISHING()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH27()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 27);
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.FISHINGROD);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait(FishingController.GetBuyableRod(true, false).ToString(), true, false, false, false);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_FINISH_FISHING && HasFinishedFishing)
		{
			NextTutorial();
		}
	}

	public override bool IsAbort()
	{
		// 買える竿が無ければ案内しない
		return FishingController.sInstance != null && FishingController.GetBuyableRod(true, false) == ItemList.NONE;
	}

	public static void OnFinishFishing()
	{
		HasFinishedFishing = true;
	}
}
