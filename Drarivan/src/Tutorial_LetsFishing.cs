/*
 * Runs a nine-step state machine for the first fishing trip. Update advances the waiting steps
 * once FishingController's point is active or once the static flags that the On hooks set become
 * true. The speech and dialog steps have no case in the switch and never advance from Update.
 */
using UnityEngine;

/// <summary>
/// 釣りチュートリアル: once the fishing point is open, shows how to fish and follows the player
/// through tapping the point, calling a cat, its arrival and the tap on the sea. The steps wait on
/// static flags that FishingPoint sets through the On hooks below.
/// </summary>
public class Tutorial_LetsFishing : TutorialBase2<Tutorial_LetsFishing>
{
	public enum StateList
	{
		WAIT_FISHING_POINT,
		SPEECH20,
		HOW_TO_DIALOG,
		WAIT_TAP_FISH_POINT,
		WAIT_SUMMON_CAT,
		WAIT_ARRIVE_CAT,
		SPEECH21,
		WAIT_TAP_SEA,
		FIGHT_DIALOG,
	}

	private static bool HasTappedFishPoint;
	private static bool HasSummonedCat;
	private static bool HasArrivedCat;
	private static bool HasTappedSea;

	public void WAIT_FISHING_POINT()
	{
		SaveProgress();
	}

	public void SPEECH20()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 20);
	}

	public void HOW_TO_DIALOG()
	{
		OpenDialog("FISHINGTUTORIALTITLE1", "FISHINGTUTORIALCOMMENT1", "TutorialAnime_HowToFishing", "Tutorial_HowToFishing");
	}

	public void WAIT_TAP_FISH_POINT()
	{
		SaveProgress();
		// All four flags are reset together when the fish point is first pointed at, so events
		// from an earlier run cannot push the later waits forward.
		HasTappedFishPoint = HasSummonedCat = HasArrivedCat = HasTappedSea = false;
		ActiveArrowOnField(FishingController.sInstance.m_FishingPoint.transform, Vector3.up);
	}

	public void WAIT_SUMMON_CAT()
	{
	}

	public void WAIT_ARRIVE_CAT()
	{
	}

	public void SPEECH21()
	{
		Speech(SpeechCatType.CAT, 21, 0f, false);
	}

	public void WAIT_TAP_SEA()
	{
	}

	public void FIGHT_DIALOG()
	{
		SaveProgress();
		OpenDialog("FISHINGTUTORIALTITLE1", "FISHINGTUTORIALCOMMENT2", "TutorialAnime_FightFish", "Tutorial_FightFish");
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		case (int)StateList.WAIT_FISHING_POINT:
			// FishingController.sInstance may be missing, so it is checked before reading whether
			// the fishing point is active in the hierarchy.
			if (FishingController.sInstance != null && FishingController.sInstance.m_FishingPoint.gameObject.activeInHierarchy)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_FISH_POINT:
			if (HasTappedFishPoint)
			{
				// Only this step shows a field arrow, so it is the only place the arrow is hidden.
				DeactiveGameArrow();
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_SUMMON_CAT:
			if (HasSummonedCat)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_ARRIVE_CAT:
			if (HasArrivedCat)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_SEA:
			if (HasTappedSea)
			{
				NextTutorial();
			}
			break;
		}
	}

	public static void OnTapFishPoint()
	{
		HasTappedFishPoint = true;
	}

	public static void OnSummonedCat()
	{
		HasSummonedCat = true;
	}

	public static void OnArrivedCat()
	{
		HasArrivedCat = true;
	}

	public static void OnTapSea()
	{
		HasTappedSea = true;
	}
}
