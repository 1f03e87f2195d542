/*
 * Runs an eleven-step state machine that Update polls every frame. The unlock and usable-boat
 * steps read FunctionController, FisheryController and FisheryManager state. The other waits read
 * static flags set by the On hooks. FisheryManager code can query IsFinishFishing and
 * IsTapSandbag. When a step's condition holds, the game arrow is hidden and the tutorial advances.
 */
using UnityEngine;

/// <summary>
/// 漁チュートリアル: from the broken harbour to the first haul: boat, route, start, the finished
/// boat's sandbag and the result. The steps wait on static flags set by the fishery code; a skip
/// (a second sandbag tap) lets every wait pass.
/// </summary>
public class Tutorial_LetsFishery : TutorialBase2<Tutorial_LetsFishery>
{
	public enum StateList
	{
		WAIT_UNLOCK,
		AKINDOSPEECH46,
		WAIT_HARBOR,
		WAIT_USABLE_BOAT,
		WAIT_TAP_BOAT,
		WAIT_TAP_ROUTE,
		WAIT_TAP_START,
		WAIT_FINISH_FISHING,
		WAIT_TAP_SANDBAG,
		WAIT_CLOSE_RESULT,
		AKINDOSPEECH47,
	}

	private static bool HasTappedHarbor;
	private static bool HasTappedBoat;
	private static bool HasTappedRoute;
	private static bool HasTappedStart;
	private static bool HasFinishedFishing;
	private static bool HasTappedSandbag;
	private static bool HasClosedResult;
	private static bool IsTutorialSkip;

	public void WAIT_UNLOCK()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH46()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 46);
	}

	public void WAIT_HARBOR()
	{
		SaveProgress();
		var harbor = FindObjectOfType<BrokenFisheryBoat>();
		// Points at the broken harbour only while it is not yet extended. Otherwise the step is
		// left without an arrow and passes on the next poll.
		if (harbor != null && !FisheryController.sInstance.m_HasExtended)
		{
			ActiveArrowOnField(harbor.transform, Vector3.up * 2);
		}
	}

	public void WAIT_USABLE_BOAT()
	{
		SaveProgress();
	}

	public void WAIT_TAP_BOAT()
	{
		SaveProgress();
		// All six per-run flags are cleared when the boat is first pointed at, so taps from before
		// this step cannot advance the later waits.
		HasTappedBoat = HasTappedRoute = HasTappedStart = HasFinishedFishing = HasTappedSandbag = HasClosedResult = false;
		ActiveArrowOnField(FisheryController.GetUsingBoatObject().transform, new Vector3(0, 1, 3));
	}

	public void WAIT_TAP_ROUTE()
	{
	}

	public void WAIT_TAP_START()
	{
	}

	public void WAIT_FINISH_FISHING()
	{
		SaveProgress();
	}

	public void WAIT_TAP_SANDBAG()
	{
		ActiveArrowOnField(FisheryManager.sInstance.transform, Vector3.up);
	}

	public void WAIT_CLOSE_RESULT()
	{
	}

	public void AKINDOSPEECH47()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 47);
	}

	protected override void Update()
	{
		base.Update();
		// While the skip flag is set, any step strictly between AKINDOSPEECH46 (1) and
		// AKINDOSPEECH47 (10) passes, that is steps 2 to 9. The flag is not cleared here, so each
		// step in that range advances on its own frame until step 10.
		bool next = IsTutorialSkip && Progress > (int)StateList.AKINDOSPEECH46 && Progress < (int)StateList.AKINDOSPEECH47;
		switch (Progress)
		{
		case (int)StateList.WAIT_UNLOCK:
			// Uses plain assignment; step 0 lies outside the skip range in any case.
			next = FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY);
			break;
		case (int)StateList.WAIT_HARBOR:
			// An extended harbour passes the step even without a tap.
			next |= HasTappedHarbor || FisheryController.sInstance.m_HasExtended;
			break;
		case (int)StateList.WAIT_USABLE_BOAT:
			// The boat counts as usable once the harbour is extended, the boat in use is not
			// broken, and the fishery state is NONE.
			next |= FisheryController.sInstance.m_HasExtended && !FisheryManager.IsBrokenUsingBoat()
				&& FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.NONE;
			break;
		case (int)StateList.WAIT_TAP_BOAT:
			next |= HasTappedBoat;
			break;
		case (int)StateList.WAIT_TAP_ROUTE:
			next |= HasTappedRoute;
			break;
		case (int)StateList.WAIT_TAP_START:
			next |= HasTappedStart;
			break;
		case (int)StateList.WAIT_FINISH_FISHING:
			next |= HasFinishedFishing;
			break;
		case (int)StateList.WAIT_TAP_SANDBAG:
			next |= HasTappedSandbag;
			break;
		case (int)StateList.WAIT_CLOSE_RESULT:
			next |= HasClosedResult;
			break;
		}
		if (next)
		{
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	public static void OnTapBrokenFisheryHarbor()
	{
		HasTappedHarbor = true;
	}

	public static void OnTapFisheryBoat()
	{
		HasTappedBoat = true;
	}

	public static void OnTapFisheryRoute()
	{
		HasTappedRoute = true;
	}

	public static void OnTapStartFishery()
	{
		HasTappedStart = true;
	}

	public static void OnFinishFishing()
	{
		HasFinishedFishing = true;
	}

	public static bool IsFinishFishing()
	{
		return HasFinishedFishing;
	}

	public static void OnTapSandbag()
	{
		HasTappedSandbag = true;
	}

	public static bool IsTapSandbag()
	{
		return HasTappedSandbag;
	}

	public static void OnCloseResult()
	{
		HasClosedResult = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}
}
