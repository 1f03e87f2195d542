using UnityEngine;

/// <summary>
/// 釣りの注文完了: when the first fishing order is done (or turned down), the cat closes the topic.
/// Until this ends, ShopLineManager keeps fishing orders out of the line.
/// </summary>
public class Tutorial_FishingOrderComplete : TutorialBase2<Tutorial_FishingOrderComplete>
{
	public enum StateList
	{
		WAIT_FISHING_ORDER,
		SPEECH25,
	}

	private static bool HasFinishedFishingOrder;

	public void WAIT_FISHING_ORDER()
	{
		SaveProgress();
	}

	public void SPEECH25()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 25);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_FISHING_ORDER && HasFinishedFishingOrder)
		{
			NextTutorial();
		}
	}

	public static void OnFinishFishingOrder()
	{
		HasFinishedFishingOrder = true;
	}
}
