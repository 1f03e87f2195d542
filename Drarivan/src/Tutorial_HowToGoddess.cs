/*
 * Moves through four steps by polling in Update. While in WAIT_GODDESS it advances as soon as a
 * RockStarGenerator exists. After the speech it points at that object and waits for the static
 * flag that OnTapGoddessStatues sets, then opens the how-to dialog. Each StateList value has a
 * public method of the same name.
 */
using UnityEngine;

/// <summary>
/// 女神像チュートリアル: once the goddess statues stand, they are pointed at; the first tap opens the
/// how-to picture.
/// </summary>
public class Tutorial_HowToGoddess : TutorialBase2<Tutorial_HowToGoddess>
{
	public enum StateList
	{
		WAIT_GODDESS,
		SPEECH34,
		WAIT_TAP_GODDESS,
		HOW_TO_DIALOG,
	}

	private static bool HasTappedGoddess;

	public void WAIT_GODDESS()
	{
		SaveProgress();
	}

	public void SPEECH34()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 34);
	}

	public void WAIT_TAP_GODDESS()
	{
		SaveProgress();
		// The flag is cleared before the arrow shows, so a tap recorded earlier cannot make this
		// step pass at once.
		HasTappedGoddess = false;
		var goddess = FindObjectOfType<RockStarGenerator>();
		// With no statue in the scene there is nothing to point at, so the tutorial goes back to
		// waiting for one.
		if (goddess == null)
		{
			MoveTutorial((int)StateList.WAIT_GODDESS);
			return;
		}
		ActiveArrowOnField(goddess.transform, Vector3.up * 2);
	}

	public void HOW_TO_DIALOG()
	{
		OpenDialog("GODDESSTUTORIALTITLE1", "GODDESSTUTORIALCOMMENT1", "TutorialAnime_HowToGoddess", "Tutorial_HowToGoddess");
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_GODDESS && FindObjectOfType<RockStarGenerator>() != null)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_GODDESS && HasTappedGoddess)
		{
			// The field arrow is hidden before advancing, so it does not stay over the statue
			// during the dialog.
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	public static void OnTapGoddessStatues()
	{
		HasTappedGoddess = true;
	}
}
