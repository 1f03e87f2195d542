/*
 * Shows the LINE invitation dialog. On start it uses the stored user id, or asks the server when
 * none is stored. It then shows the invite panel on success or the retry panel on failure, and
 * ignores buttons until one of those happens. The id builds the invitation URL that is used both
 * for posting to LINE and for copying.
 */
using UnityEngine;

public class ConnectMethodLINE : DialogBase
{
	public GameObject LineObjects;

	public GameObject RetryObjects;

	public GameObject m_LineButton;

	/// <summary>
	/// A positive value means the id is known; zero or below means no id is stored locally and the
	/// server must be asked.
	/// </summary>
	private int m_UserId;

	/// <summary>
	/// Stays false until the id lookup succeeds or fails, so touches are ignored while a request is
	/// pending.
	/// </summary>
	private bool m_TouchOKFlag;

	protected override void Start()
	{
		base.Start();
		this.m_UserId = PlayerController.GetUserId();
		if (this.m_UserId <= 0)
		{
			this.GetUserId();
		}
		else
		{
			this.m_TouchOKFlag = true;
			this.LineObjectsUISet();
		}
		Debug.Log(this.m_UserId);
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_TouchOKFlag)
		{
			this.CheckTouch();
		}
		// Escape closes the dialog even while touches are disabled.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Close();
		}
	}

	public void GetUserId()
	{
		WebRequest.sInstance.GetUserData(delegate(UserMyModel result)
		{
			this.SuccessAction(result);
		}, delegate
		{
			this.FailedActtion();
		}, false);
	}

	public void SuccessAction(UserMyModel result)
	{
		this.m_UserId = result.my.id;
		// Fills in the stored id only when none exists yet, so an already stored positive id is
		// kept.
		if (PlayerController.GetUserId() <= 0)
		{
			PlayerController.SetUserId(this.m_UserId);
		}
		this.m_TouchOKFlag = true;
		this.LineObjectsUISet();
	}

	public void FailedActtion()
	{
		this.m_TouchOKFlag = true;
		this.RetryObjectsUISet();
	}

	public void LineObjectsUISet()
	{
		Debug.Log("userId:" + this.m_UserId);
		this.LineObjects.SetActive(true);
		this.RetryObjects.SetActive(false);
	}

	public void RetryObjectsUISet()
	{
		this.LineObjects.SetActive(false);
		this.RetryObjects.SetActive(true);
	}

	public void PostLine()
	{
		// The localized template takes the invitation URL as its first argument and the fixed link
		// as its second.
		string poststr = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT", false, true), LINEMatching.GetInvitationUrl(this.m_UserId.ToString()), "http://s.invite.example/r/h/");
		Debug.Log("poststr:" + poststr);
		Native.PostLine(poststr, null);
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
		case "LINEButton":
			this.PostLine();
			break;
		case "CopyButton":
		{
			Debug.Log("copy");
			string inviteText = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT", false, true), LINEMatching.GetInvitationUrl(this.m_UserId.ToString()), "http://s.invite.example/r/h/");
			Native.CopyText(inviteText);
			UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("FRIEND_INVITE_COPY_TEXT", false, true), null, null, false, false);
			break;
		}
		case "RetryButton":
			// Touches are switched off until the new request answers, so repeated presses can't
			// start overlapping requests.
			this.m_TouchOKFlag = false;
			this.GetUserId();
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

	private void CheckInstallLine()
	{
		this.m_LineButton.SetActive(Native.checkInstallPackage("jp.naver.line.android", true));
	}
}
