using UnityEngine;

/// <summary>
/// Works the same way as Tutorial_NyanOval, but with exchange event id 7 and cat speeches 127 and
/// 128.
/// </summary>
public class Tutorial_Panda17 : TutorialBase2<Tutorial_Panda17>
{
	public enum StateList
    {
        WAIT_ENABLE_EVENT,
        SPEECH_01,
        SPEECH_02,
    }
	
	private static int EVENT_ID = 7;

    public void WAIT_ENABLE_EVENT()
    {
        SaveProgress();
    }

    public void SPEECH_01()
    {
        Speech( Tutorial.SpeechCatType.CAT, 127 );
    }
    
    public void SPEECH_02()
    {
        Speech( Tutorial.SpeechCatType.CAT, 128 );
    }

	protected override void Update()
	{
		base.Update();

		// Step 0 waits until the exchange button's model has EVENT_ID. A missing manager or model
		// simply keeps it waiting.
		if ( Progress == 0
            && ExchangeButtonManager.sInstance != null 
            && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel() != null 
            && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel().exchangeId == EVENT_ID )
		{
			NextTutorial();
		}
	}
}
