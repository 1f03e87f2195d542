/// <summary>
/// Saves progress, activates the order-line button and quits, all in one step.
/// </summary>
public class Tutorial_UnlockOrderFormButton : TutorialBase2<Tutorial_UnlockOrderFormButton>
{
	enum StateList
	{
		UNLOCK,
	}
	
	public void UNLOCK()
	{
		SaveProgress();
		TutorialController.sInstance.ActiveOrderLineButton();
		QuitTutorial();
	}
}
