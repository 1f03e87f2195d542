/*
 * Waits until the exchange button's model carries exchange id EVENT_ID, then plays cat speeches
 * 108 and 109.
 */
using UnityEngine;

public class Tutorial_NyanOval : TutorialBase2<Tutorial_NyanOval>
{
	public enum StateList
    {
        WAIT_ENABLE_EVENT,
        SPEECH_01,
        SPEECH_02,
    }

	private static int EVENT_ID = 2;

    public void WAIT_ENABLE_EVENT()
    {
        SaveProgress();
    }

    public void SPEECH_01()
    {
        Speech( Tutorial.SpeechCatType.CAT, 108 );
    }
    
    public void SPEECH_02()
    {
        Speech( Tutorial.SpeechCatType.CAT, 109 );
    }

	protected override void Update()
	{
		base.Update();

        // This check applies only at step 0. The null checks let a missing manager or model just
        // keep the step waiting instead of throwing.
        if ( Progress == 0 && 
             ExchangeButtonManager.sInstance != null && 
             ExchangeButtonManager.sInstance.GetExchangeUIButtonModel() != null && 
             ExchangeButtonManager.sInstance.GetExchangeUIButtonModel().exchangeId == EVENT_ID )
		{
			NextTutorial();
		}
	}
}
