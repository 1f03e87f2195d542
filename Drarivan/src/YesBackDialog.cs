/*
 * Two-button confirmation dialog whose yes or back callback runs only after it has fully closed.
 * StartOpen clears the pressed flag. ButtonOK sets it before closing, and ButtonByeBye closes
 * without it. FinishClose hides the object, then runs the callback that matches the flag. Texts
 * and callbacks come from SetMessage and SetAction, and a null callback is skipped.
 */
using UnityEngine;

public class YesBackDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_MainText;
	[SerializeField]
	private TextMeshHelper m_BackText;
	[SerializeField]
	private TextMeshHelper m_YesText;
	private System.Action actionYes;
	private System.Action actionBack;
	private bool isPressedYes;

	public void SetMessage(string message, string backText, string yesText)
	{
		this.m_MainText.SetText(message);
		this.m_BackText.SetText(backText);
		this.m_YesText.SetText(yesText);
	}

	public void SetAction(System.Action actYes, System.Action actBack)
	{
		this.actionYes = actYes;
		this.actionBack = actBack;
	}

	//開く開始時
	protected override void StartOpen()
	{
		this.isPressedYes = false;
	}

	//開ける前
	protected override void Open()
	{
	}

	//開けた後
	protected override void FinishOpen()
	{
	}

	//開いている
	protected override void Opened()
	{
		this.CheckTouch();
	}

	//閉じる開始時
	protected override void StartClose()
	{
	}

	//閉じる前
	protected override void Close()
	{
	}

	//閉じた後
	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);
		// Any close that does not come through ButtonOK, including one started elsewhere, counts
		// as back.
		if (!this.isPressedYes && this.actionBack != null)
		{
			this.actionBack();
		}
		else if (this.isPressedYes && this.actionYes != null)
		{
			this.actionYes();
		}
	}

	//ボタンが押されていたら
	public void ButtonPressed(ButtonManager iButton)
	{
	}

	//ボタンがクリックされたら
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "ButtonOK":
				this.isPressedYes = true;
				UIController.CloseDialog(this.name);
				break;
			case "ButtonByeBye":
				UIController.CloseDialog(this.name);
				break;
		}
	}
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
