/// <summary>
/// Waits until the exchange button reports exchange id EVENT_ID, then plays two cat speeches in
/// turn. During WAIT_ENABLE_EVENT, Update polls ExchangeButtonManager on each frame and checks the
/// instance and its model for null before reading exchangeId.
/// </summary>
public class Tutorial_EasterCoin : TutorialBase2<Tutorial_EasterCoin>
{
	public enum StateList
	{
		WAIT_ENABLE_EVENT,
		SPEECH_01,
		SPEECH_02
	}

	private static int EVENT_ID = 4;

	public void WAIT_ENABLE_EVENT()
	{
		this.SaveProgress();
	}

	public void SPEECH_01()
	{
		this.Speech(Tutorial.SpeechCatType.CAT, 113, 0f, true);
	}

	public void SPEECH_02()
	{
		this.Speech(Tutorial.SpeechCatType.CAT, 114, 0f, true);
	}

	protected override void Update()
	{
		base.Update();
		if (this.Progress == (int)StateList.WAIT_ENABLE_EVENT && ExchangeButtonManager.sInstance != null && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel() != null && ExchangeButtonManager.sInstance.GetExchangeUIButtonModel().exchangeId == Tutorial_EasterCoin.EVENT_ID)
		{
			this.NextTutorial(0f);
		}
	}
}
