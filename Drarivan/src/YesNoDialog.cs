/*
 * Yes/no confirmation dialog that runs the yes or no callback only after it has fully closed.
 * StartOpen clears the pressed flag. ButtonOK sets it and closes, while CloseButton and
 * ButtonByeBye close without it, so both lead to the no callback. FinishClose hides the object,
 * then runs the callback that matches the flag, skipping a null one.
 */
using UnityEngine;

public class YesNoDialog : DialogBase
{
	public TextMeshHelper Text;

	[SerializeField]
	private TextMeshHelper m_yesText;
	[SerializeField]
	private TextMeshHelper m_noText;
	private System.Action actionYes;
	private System.Action actionNo;
	private bool isPressedYes;

	public void SetButtonText(string yesText, string noText)
	{
		// Null or empty text leaves that button's current label in place, so one label can be
		// changed alone.
		if(m_yesText != null && (!string.IsNullOrEmpty(yesText)))
		{
			m_yesText.SetText(yesText);
		}
		if(m_noText != null && (!string.IsNullOrEmpty(noText)))
		{
			m_noText.SetText(noText);
		}
	}

	public void SetMessage(string message)
	{
		this.Text.text = message;
	}

	public void SetAction(System.Action actYes, System.Action actNo)
	{
		this.actionYes = actYes;
		this.actionNo = actNo;
	}

	//開く開始時
	protected override void StartOpen()
	{
		// Reset on each open so a yes from an earlier showing does not carry over.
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
		if (!this.isPressedYes && this.actionNo != null)
		{
			this.actionNo();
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
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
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
