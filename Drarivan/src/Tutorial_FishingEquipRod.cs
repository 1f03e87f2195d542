/*
 * Leads the player to equip a second rod. Static flags are raised by OnTapRodButton, OnTapRod and
 * OnTapEquipRod, and Update's switch turns the current state's flag into NextTutorial. The first
 * wait step instead polls the number of bought rods.
 */
using UnityEngine;

/// <summary>
/// 竿の装備チュートリアル: once a second rod is owned, leads through the rod box, the rod and the
/// equip button.
/// </summary>
public class Tutorial_FishingEquipRod : TutorialBase2<Tutorial_FishingEquipRod>
{
	public enum StateList
	{
		WAIT_SECOND_ROD,
		SPEECH23,
		WAIT_TAP_ROD_BUTTON,
		WAIT_TAP_ROD,
		WAIT_TAP_EQUIP,
	}

	private static bool HasTappedRodButton;
	private static bool HasTappedRod;
	private static bool HasTappedEquip;

	public void WAIT_SECOND_ROD()
	{
		SaveProgress();
	}

	public void SPEECH23()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 23);
	}

	public void WAIT_TAP_ROD_BUTTON()
	{
		// All three flags are reset together so that taps made before this point cannot skip any
		// of the later steps.
		HasTappedRodButton = HasTappedRod = HasTappedEquip = false;
		ActiveArrowOnField(FishingController.sInstance.m_FishingPoint.transform, Vector3.up);
	}

	/// <summary>
	/// There is no arrow at this step, and it only waits for Update to see HasTappedRod.
	/// </summary>
	public void WAIT_TAP_ROD()
	{
	}

	public void WAIT_TAP_EQUIP()
	{
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		case (int)StateList.WAIT_SECOND_ROD:
			// For example, owning one bought rod gives a count of 1, so the step keeps waiting.
			if (_GetOwnedRodCount() >= 2)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_ROD_BUTTON:
			if (HasTappedRodButton)
			{
				DeactiveGameArrow();
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_ROD:
			if (HasTappedRod)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_EQUIP:
			if (HasTappedEquip)
			{
				NextTutorial();
			}
			break;
		}
	}

	private static int _GetOwnedRodCount()
	{
		int count = 0;
		// Counts only entries whose isBuy is true, so listed but unbought rods are ignored.
		foreach (var rod in FishingController.sInstance.m_RodList.Values)
		{
			if (rod.isBuy)
			{
				count++;
			}
		}
		return count;
	}

	public static void OnTapRodButton()
	{
		HasTappedRodButton = true;
	}

	public static void OnTapRod()
	{
		HasTappedRod = true;
	}

	public static void OnTapEquipRod()
	{
		HasTappedEquip = true;
	}
}
