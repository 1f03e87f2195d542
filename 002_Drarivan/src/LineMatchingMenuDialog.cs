using UnityEngine;

/// <summary>
/// LINE で友達とつながるメニュー。招待を送る画面へ進む。
/// </summary>
public class LineMatchingMenuDialog : DialogBase
{
	protected override void StartOpen()
	{
		MoveFriendIslandDialog.SetCatPosition(base.transform.position.z, -5f);
	}

	protected override void Opened()
	{
		this.CheckTouch();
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
