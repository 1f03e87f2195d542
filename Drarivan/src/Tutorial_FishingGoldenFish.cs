/*
 * Turns on a static gold-fish mode from fishing level 5 until a gold fish is caught.
 * IsGoldFishMode exposes the mode, and OnFinishGoldFishMode both ends it and raises the catch flag
 * that Update waits on.
 */
using UnityEngine;

/// <summary>
/// 金の魚チュートリアル: from fishing level 5, every fish called is the gold fish until one is
/// caught; FishManager and FishingPoint ask IsGoldFishMode.
/// </summary>
public class Tutorial_FishingGoldenFish : TutorialBase2<Tutorial_FishingGoldenFish>
{
	public enum StateList
	{
		WAIT_FISHING_LEVEL,
		SPEECH30,
		GOLD_FISH_MODE,
		SPEECH31,
	}

	private const int NEED_FISHING_LEVEL = 5;

	private static bool GoldFishMode;
	private static bool HasCaughtGoldFish;

	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void SPEECH30()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 30);
	}

	public void GOLD_FISH_MODE()
	{
		SaveProgress();
		// The catch flag is cleared before the mode is switched on, so an earlier catch does not
		// end this step.
		HasCaughtGoldFish = false;
		GoldFishMode = true;
	}

	public void SPEECH31()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 31);
	}

	protected override void Update()
	{
		base.Update();
		// sInstance is checked first so that GetLevel is not asked before the fishing controller
		// exists.
		if (Progress == (int)StateList.WAIT_FISHING_LEVEL && FishingController.sInstance != null && FishingController.GetLevel() >= NEED_FISHING_LEVEL)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.GOLD_FISH_MODE && HasCaughtGoldFish)
		{
			NextTutorial();
		}
	}

	public override void OnTutorialQuit()
	{
		// Quitting part way through also ends the mode, so IsGoldFishMode returns false
		// afterwards.
		GoldFishMode = false;
	}

	public static bool IsGoldFishMode()
	{
		return GoldFishMode;
	}

	public static void OnFinishGoldFishMode()
	{
		GoldFishMode = false;
		HasCaughtGoldFish = true;
	}
}
