/*
 * Menu for choosing how to connect. Voice opens the meowing dialog and LINE opens the LINE dialog,
 * and each choice then closes this menu. Opening moves the cat through MoveFriendIslandDialog, and
 * finishing the close restores it before hiding the object.
 */
using UnityEngine;

public class ConnectMethodSelect : DialogBase
{
	[SerializeField]
	private GameObject speechLinePrefab;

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
		case "VoiceButton":
			UIController.OpenConnectMethodMeowing();
			UIController.CloseDialog(base.name, null);
			break;
		case "LineButton":
			UIController.OpenConnectMethodLINE();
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
