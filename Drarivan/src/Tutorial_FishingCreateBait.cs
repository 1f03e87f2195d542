/*
 * Walks the player from reaching fishing level 2 to making one bait. Two static flags are set from
 * outside through CheckFishingLevel and OnTapBaitFactory, and Update polls them. The popup and
 * cook-button steps advance through the base wait helpers.
 */
using UnityEngine;

/// <summary>
/// エサ作りチュートリアル: at fishing level 2 the player is led to the bait factory and through
/// making one bait.
/// </summary>
public class Tutorial_FishingCreateBait : TutorialBase2<Tutorial_FishingCreateBait>
{
	public enum StateList
	{
		WAIT_FISHING_LEVEL,
		SPEECH26,
		WAIT_TAP_BAIT_FACTORY,
		WAIT_TAP_BAIT,
		WAIT_TAP_COOK,
	}

	private const int NEED_FISHING_LEVEL = 2;

	private static bool HasReachedLevel;
	private static bool HasTappedBaitFactory;

	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void SPEECH26()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 26);
	}

	public void WAIT_TAP_BAIT_FACTORY()
	{
		SaveProgress();
		// Cleared on entry so that a factory tap made before this step does not move it on at
		// once.
		HasTappedBaitFactory = false;
		Transform factory = GameController.GetFacilityTransform(ItemList.FISHBAITFACTORY.ToString());
		// Without a placed bait factory there is nothing to point at, so the tutorial quits.
		if (factory == null)
		{
			QuitTutorial();
			return;
		}
		ActiveArrowOnField(factory, new Vector3(0f, 3.5f, 4f));
	}

	public void WAIT_TAP_BAIT()
	{
		ActiveArrowOnPopupItemAndWait(PopupType.FACILITY, "Button_0");
	}

	public void WAIT_TAP_COOK()
	{
		ActiveArrowAndWaitTapButton(ButtonType.FACILITY_COOK);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_FISHING_LEVEL && HasReachedLevel)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_BAIT_FACTORY && HasTappedBaitFactory)
		{
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	// 釣り上げた後にレベルを見る
	public static void CheckFishingLevel()
	{
		// The |= keeps the flag true once the level is reached, so a later check cannot clear it.
		HasReachedLevel |= FishingController.GetLevel() >= NEED_FISHING_LEVEL;
	}

	public static void OnTapBaitFactory()
	{
		HasTappedBaitFactory = true;
	}
}
