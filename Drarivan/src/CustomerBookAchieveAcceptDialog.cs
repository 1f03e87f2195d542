/*
 * Result dialog for a customer book achievement. SetUp must be called before the dialog is shown:
 * it picks the message and the visible status object from the Type, and stores a callback that
 * runs once the close finishes. Only the close button is handled, and touches are checked only in
 * the opened state.
 */
using System;
using UnityEngine;

public class CustomerBookAchieveAcceptDialog : DialogBase
{
	public enum Type
	{
		Accept,
		AcceptFirst,
		Exist,
		NetworkError
	}

	private TextMeshHelper m_Message;

	private GameObject m_AcceptObject;

	private GameObject m_ExistObject;

	private GameObject m_NetworkErrorObject;

	private Action m_OnFinishClose;

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// The callback runs before the object is deactivated and is skipped when SetUp received
		// null.
		if (this.m_OnFinishClose != null)
		{
			this.m_OnFinishClose();
		}
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			break;
		}
	}

	public void SetUp(Type type, Action onFinish)
	{
		if (this.m_Message == null)
		{
			// Children are looked up by name once and cached, so later SetUp calls reuse them.
			this.m_Message = base.transform.FindChild("MessageText").GetComponent<TextMeshHelper>();
		}
		if (this.m_AcceptObject == null)
		{
			this.m_AcceptObject = base.transform.FindChild("AchieveAccept").gameObject;
		}
		if (this.m_ExistObject == null)
		{
			this.m_ExistObject = base.transform.FindChild("AchieveExist").gameObject;
		}
		if (this.m_NetworkErrorObject == null)
		{
			this.m_NetworkErrorObject = base.transform.FindChild("AchieveNetworkError").gameObject;
		}
		this.m_OnFinishClose = onFinish;
		// Accept, AcceptFirst and Exist each have their own key; any other value, such as
		// NetworkError, falls through to the error key.
		this.m_Message.SetTextByKeyString((type == Type.Accept) ? "NYANKODIC_CLEAR" : ((type == Type.AcceptFirst) ? "NYANKODIC_CLEAR_FIRST" : ((type == Type.Exist) ? "FISHING_ACHIEVE_EXIST" : "FISHING_ACHIEVE_ERROR")), true, string.Empty);
		this.m_AcceptObject.SetActive(type == Type.Accept || type == Type.AcceptFirst);
		this.m_ExistObject.SetActive(type == Type.Exist);
		this.m_NetworkErrorObject.SetActive(type == Type.NetworkError);
		if (type == Type.Accept || type == Type.AcceptFirst)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet, -1);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
