/*
 * A yes/no confirmation whose message, labels and callbacks are set before it opens. A button
 * release records the choice and closes the dialog. Only when the close finishes does FinishClose
 * restore touch input, run the matching callback and destroy the object, so each instance is used
 * once.
 */
using System;
using UnityEngine;

public class SailorYesNoDialog : DialogBase
{
	public TextMeshHelper Text;
	public TextMeshHelper YesText;
	public TextMeshHelper NoText;
	
	private Action actionYes;
	private Action actionNo;
					
	private bool isPressedYes;

	public void SetMessage(string message, string yes, string no)
	{
		Text.SetText(message);
		YesText.SetText(yes);
		NoText.SetText(no);
	}

	/// <summary>
	/// yes時に実行されるdelegate、no時に実行されるメソッドを定義して下さい.
	/// </summary>
	/// <param name="actYes">Yesの時の処理</param>
	/// <param name="actNo">Noの時の処理</param>
	public void SetAction(Action actYes, Action actNo)
	{
		actionYes = actYes;
		actionNo = actNo;
	}

	protected override void StartOpen()
	{
		// The choice is reset on every open, so a close from anywhere but ButtonOK counts as No.
		isPressedYes = false;
	}
	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}

	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{

	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
		TouchController.m_TouchableFlag = true;

		// If the callback for the chosen side is null, the dialog is simply destroyed.
		if (!isPressedYes && actionNo != null)
		{
			actionNo();
			Destroy(gameObject);
		}
		else if (isPressedYes && actionYes != null)
		{
			actionYes();
			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ButtonReleased( ButtonManager iButton )
	{
		switch (iButton.name)
		{
		case "ButtonOK":
			isPressedYes = true;
			UIController.CloseDialog(this, null);
			break;
		case "ButtonNG":
			UIController.CloseDialog(this, null);
			break;
		}
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
