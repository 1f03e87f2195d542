/*
 * Leads the player to repair a broken rod: the rod box at the fishing point, then the broken rod,
 * then the repair button. Static flags raised by the On* methods are checked in Update's switch
 * for the current state, and each one moves the tutorial one step on.
 */
using UnityEngine;

/// <summary>
/// 竿の修理チュートリアル: after the broken-rod caution is closed, leads through the rod box, the
/// broken rod and the repair button.
/// </summary>
public class Tutorial_FishingRepairRod : TutorialBase2<Tutorial_FishingRepairRod>
{
	public enum StateList
	{
		WAIT_BROKEN_ROD,
		SPEECH29,
		WAIT_TAP_ROD_BOX,
		WAIT_TAP_BROKEN_ROD,
		WAIT_TAP_REPAIR,
	}

	private static bool HasClosedCaution;
	private static bool HasTappedRodBox;
	private static bool HasTappedBrokenRod;
	private static bool HasTappedRepair;

	public void WAIT_BROKEN_ROD()
	{
		SaveProgress();
	}

	public void SPEECH29()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 29);
	}

	public void WAIT_TAP_ROD_BOX()
	{
		// The three tap flags are reset together so that earlier taps cannot skip the repair
		// steps.
		HasTappedRodBox = HasTappedBrokenRod = HasTappedRepair = false;
		// Only this step places an arrow, and it is removed when the rod box is tapped.
		ActiveArrowOnField(FishingController.sInstance.m_FishingPoint.transform, Vector3.up);
	}

	public void WAIT_TAP_BROKEN_ROD()
	{
	}

	public void WAIT_TAP_REPAIR()
	{
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		case (int)StateList.WAIT_BROKEN_ROD:
			if (HasClosedCaution)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_ROD_BOX:
			if (HasTappedRodBox)
			{
				DeactiveGameArrow();
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_BROKEN_ROD:
			if (HasTappedBrokenRod)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_REPAIR:
			if (HasTappedRepair)
			{
				NextTutorial();
			}
			break;
		}
	}

	public static void OnCloseCaution()
	{
		HasClosedCaution = true;
	}

	/// <summary>
	/// A tap on the rod repair point is what counts as opening the rod box.
	/// </summary>
	public static void OnTapRodRepairPoint()
	{
		HasTappedRodBox = true;
	}

	// 折れた竿を選んだときだけ進む
	public static void OnTapRod(ItemList rod)
	{
		// The |= keeps the flag true once a broken rod is picked. Tapping an unbroken rod ORs in
		// false and leaves the flag as it was.
		HasTappedBrokenRod |= FishingController.IsRodBroken(rod.ToString());
	}

	public static void OnTapRepairButton()
	{
		HasTappedRepair = true;
	}
}
