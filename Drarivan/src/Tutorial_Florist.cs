using UnityEngine;

/// <summary>
/// おしゃれチュートリアル: once a florist stands on the island, the player is led to open it and its
/// menu.
/// </summary>
public class Tutorial_Florist : TutorialBase2<Tutorial_Florist>
{
	public enum StateList
	{
		WAIT_FLORIST,
		AKINDOSPEECH32,
		WAIT_OPEN_FLORIST,
		WAIT_OPEN_MENU,
		AKINDOSPEECH33,
	}

	/// <summary>
	/// Set by ProcessingFacilityUI when the florist's menu is shown during this tutorial.
	/// </summary>
	public static bool HasOpenFloristMenu;

	public void WAIT_FLORIST()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH32()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 32);
	}

	public void WAIT_OPEN_FLORIST()
	{
		HasOpenFloristMenu = false;
		ActiveArrowAndWaitPopupOpen(PopupType.FACILITY, GameController.GetFacilityTransform(ItemList.FLORIST.ToString()), new Vector3(0f, 3.5f, 4f), ItemList.FLORIST.ToString());
	}

	public void WAIT_OPEN_MENU()
	{
	}

	public void AKINDOSPEECH33()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 33);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_FLORIST && GameController.GetFacilityTransform(ItemList.FLORIST.ToString()) != null)
		{
			NextTutorial();
		}
		else if ((Progress == (int)StateList.WAIT_OPEN_FLORIST || Progress == (int)StateList.WAIT_OPEN_MENU) && HasOpenFloristMenu)
		{
			MoveTutorial((int)StateList.AKINDOSPEECH33);
		}
	}
}
