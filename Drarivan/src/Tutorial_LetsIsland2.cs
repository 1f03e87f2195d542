/*
 * Has three steps. It waits until the player's level reaches Island2Settings.TRAM_UNLOCK_LEVEL and
 * a TramController exists. After the speech it moves the camera to the tram and points at it until
 * OnTappedTram sets the flag.
 */
using UnityEngine;

/// <summary>
/// 島2へ行こう: once the tram can be used, the cat points at it until it is tapped.
/// </summary>
public class Tutorial_LetsIsland2 : TutorialBase2<Tutorial_LetsIsland2>
{
	public enum StateList
	{
		WAIT_LEVEL,
		SPEECH55,
		WAIT_TAP_TRAM,
	}

	private static bool HasTappedTram;

	public void WAIT_LEVEL()
	{
		SaveProgress();
	}

	public void SPEECH55()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 55);
	}

	public void WAIT_TAP_TRAM()
	{
		// Cleared on entry so an earlier tap does not end the step at once.
		HasTappedTram = false;
		MoveCamera(FindObjectOfType<TramController>().transform.position);
		ActiveArrowOnField(FindObjectOfType<TramController>().transform, Vector3.up * 2);
	}

	protected override void Update()
	{
		base.Update();
		// Both conditions are required. WAIT_TAP_TRAM reads the tram's transform, which this check
		// has already found.
		if (Progress == (int)StateList.WAIT_LEVEL && PlayerController.sInstance.m_Level >= Island2Settings.TRAM_UNLOCK_LEVEL && FindObjectOfType<TramController>() != null)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_TAP_TRAM && HasTappedTram)
		{
			NextTutorial();
		}
	}

	public static void OnTappedTram()
	{
		HasTappedTram = true;
	}
}
