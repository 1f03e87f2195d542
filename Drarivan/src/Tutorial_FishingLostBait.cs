/*
 * Waits for the empty-bait caution to close, then turns the camera to the bait factory and points
 * at it. Static flags set by OnCloseCaution and OnTapBaitFactory drive both steps through Update.
 */
using UnityEngine;

/// <summary>
/// エサ切れチュートリアル: after the empty-bait caution is closed, the cat points at the bait factory
/// until it is opened.
/// </summary>
public class Tutorial_FishingLostBait : TutorialBase2<Tutorial_FishingLostBait>
{
	public enum StateList
	{
		WAIT_EMPTY_BAIT,
		SPEECH28,
		WAIT_TAP_BAIT_FACTORY,
	}

	private static bool HasClosedCaution;
	private static bool HasTappedBaitFactory;

	public void WAIT_EMPTY_BAIT()
	{
		SaveProgress();
	}

	public void SPEECH28()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 28);
	}

	public void WAIT_TAP_BAIT_FACTORY()
	{
		// Cleared on entry so that only a factory tap made during this step counts.
		HasTappedBaitFactory = false;
		Transform factory = GameController.GetFacilityTransform(ItemList.FISHBAITFACTORY.ToString());
		// With no bait factory placed, the tutorial quits.
		if (factory == null)
		{
			QuitTutorial();
			return;
		}
		MoveCamera(factory.position);
		ActiveArrowOnField(factory, new Vector3(0f, 3.5f, 4f));
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_EMPTY_BAIT && HasClosedCaution)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_BAIT_FACTORY && HasTappedBaitFactory)
		{
			NextTutorial();
		}
	}

	public static void OnCloseCaution()
	{
		HasClosedCaution = true;
	}

	public static void OnTapBaitFactory()
	{
		HasTappedBaitFactory = true;
	}
}
