/*
 * Starts the meowing connection. Its start button plays a sound, opens DialogSearchMeowing and
 * closes this dialog, while both close buttons only close it. The cat is moved when the dialog
 * opens and put back when the close finishes.
 */
using UnityEngine;

public class ConnectMethodMeowing : DialogBase
{
	protected override void Update()
	{
		base.Update();
		this.CheckTouch();
	}

	protected override void StartOpen()
	{
		MoveFriendIslandDialog.SetCatPosition(base.transform.position.z, -5f);
	}

	protected override void FinishClose()
	{
		MoveFriendIslandDialog.ResetCatPosition();
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "Button_Start":
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
			UIController.OpenDialog("DialogSearchMeowing", null);
			UIController.CloseDialog(base.name, null);
			break;
		case "Close":
			UIController.CloseDialog(base.name, null);
			break;
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
