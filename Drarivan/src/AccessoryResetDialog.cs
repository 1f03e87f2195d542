/*
 * Holds an accept and a cancel callback, discards one when a button is released, then closes the
 * dialog so that FinishClose runs whichever callback is left.
 */
using UnityEngine;

public class AccessoryResetDialog : DialogBase
{
	private System.Action m_OnAccept;

	private System.Action m_OnCancel;

	public override void ButtonReleased(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		if (buttonName == null)
		{
			return;
		}
		// CloseButton drops the accept callback and AcceptButton drops the cancel one, so only the
		// matching callback survives; other buttons do nothing.
		if (!(buttonName == "CloseButton"))
		{
			if (!(buttonName == "AcceptButton"))
			{
				return;
			}
			m_OnCancel = null;
		}
		else
		{
			m_OnAccept = null;
		}
		UIController.CloseDialog(base.name, null);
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
		base.gameObject.SetActive(false);
		// Callbacks still set run after hiding, accept before cancel.
		if (m_OnAccept != null)
		{
			m_OnAccept();
		}
		if (m_OnCancel != null)
		{
			m_OnCancel();
		}
	}

	/// <summary>
	/// Call before a button release, because the release clears one of these fields.
	/// </summary>
	public void SetCallback(System.Action onAccept, System.Action onCancel)
	{
		m_OnAccept = onAccept;
		m_OnCancel = onCancel;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
