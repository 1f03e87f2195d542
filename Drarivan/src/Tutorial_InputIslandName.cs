using UnityEngine;

/// <summary>
/// 島の名前入力チュートリアル: the ship is opened and pointed at; a tap on it opens the island name
/// dialog, and the tutorial ends once the island is registered. The ship stays shut for other uses
/// until then (TutorialController).
/// </summary>
public class Tutorial_InputIslandName : TutorialBase2<Tutorial_InputIslandName>
{
	public enum StateList
	{
		SAILORSPEECH2,
		WAIT_TAP_SHIP,
		WAIT_REGISTER,
		SAILORSPEECH3,
	}

	public void SAILORSPEECH2()
	{
		SaveProgress();
		Speech(SpeechCatType.SAILOR_CAT, 2);
	}

	public void WAIT_TAP_SHIP()
	{
		SaveProgress();
		ShipController.I.SetEnableShip(true);
		ActiveArrowOnField(ShipController.I.transform, Vector3.up * 2);
	}

	public void WAIT_REGISTER()
	{
	}

	public void SAILORSPEECH3()
	{
		Speech(SpeechCatType.SAILOR_CAT, 3);
	}

	/// <summary>
	/// Called by the ship while the island is not yet registered: opens the name dialog again.
	/// </summary>
	public void ResumeInputIslandName()
	{
		DeactiveGameArrow();
		UIController.OpenDialog("DialogIslandName");
		if (Progress == (int)StateList.WAIT_TAP_SHIP)
		{
			NextTutorial();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_REGISTER && FriendIslandController.HasRegisterFinished)
		{
			NextTutorial();
		}
	}

	public override bool IsAbort()
	{
		// 登録済みなら名前入力は不要
		return FriendIslandController.HasRegisterFinished && Progress < (int)StateList.WAIT_REGISTER;
	}
}
