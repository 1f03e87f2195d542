/*
 * Waits for the PUTAWAY function to unlock, then plays AKINDO speech 77 and two how-to dialogs.
 */
using UnityEngine;

public class Tutorial_PAM : TutorialBase2<Tutorial_PAM>
{
	public enum StateList
	{
		WAIT_UNLOCK,
		AKINDOSPEECH,
		HOW_TO_DIALOG1,
		HOW_TO_DIALOG2,
	}
	
	public void WAIT_UNLOCK()
	{
	}
	
	public void AKINDOSPEECH()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 77);
	}

	public void HOW_TO_DIALOG1()
	{
		OpenDialog("PAMTUTORIALTITLE1", "PAMTUTORIALCOMMENT1", "TutorialAnime_PAM1", "TutorialAnime_PAM1", true);
	}

	public void HOW_TO_DIALOG2()
	{
		OpenDialog("PAMTUTORIALTITLE1", "PAMTUTORIALCOMMENT2", "TutorialAnime_PAM2", "TutorialAnime_PAM2", true);
	}

	protected override void Update()
    {
		base.Update();

		// Step 0 is WAIT_UNLOCK, whose method does nothing, so only this check moves it on.
		if (Progress == 0 && FunctionController.I.IsFunctionUnlocked(FunctionType.PUTAWAY))
		{
			NextTutorial();
		}
	}
}
