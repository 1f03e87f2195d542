using UnityEngine;

/// <summary>
/// 釣りの注文チュートリアル開始: after three fish have been caught, the cat tells that customers will
/// now order fish.
/// </summary>
public class Tutorial_FishingOrderStart : TutorialBase2<Tutorial_FishingOrderStart>
{
	public enum StateList
	{
		WAIT_GET_FISHES,
		SPEECH24,
	}

	private const int NEED_FISHES = 3;

	private static int GetFishes;

	public void WAIT_GET_FISHES()
	{
		SaveProgress();
	}

	public void SPEECH24()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 24);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_GET_FISHES && GetFishes >= NEED_FISHES)
		{
			NextTutorial();
		}
	}

	// 釣り上げるたびに呼ばれる
	public static void UpdateGetFishes()
	{
		GetFishes++;
	}
}
