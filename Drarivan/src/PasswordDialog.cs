/*
 * Asks the player for the current password, posts it to the server's check-password endpoint, and
 * on an "OK" status closes the dialog and runs the callback given through SetAction. StartOpen
 * clears the keyboard input each time the dialog opens. Any other status shows an error dialog and
 * leaves this one open. A request failure shows the network error dialog instead.
 */
using System;
using UnityEngine;

public class PasswordDialog : DialogBase
{
	public Keyboard m_Password;
	/// <summary>
	/// Set by SetAction and run once per successful check. When it is null, a successful check only
	/// closes the dialog.
	/// </summary>
	private System.Action action;


	public void SetAction(Action act)
	{
		action = act;
	}

	protected override void StartOpen()
	{
		m_Password.Clear();
	}

	public override void ButtonReleased( ButtonManager iButton )
	{
		Debug.Log("RELEASED BUTTON : "+iButton.name);
		switch(iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(base.name);
				break;
			case "InputPassword":
				{
					m_Password.Open(
									(Keyboard.RESULT result, string text) =>
									{
									}
								);
				}
				break;
			case "OKButton":
				CheckPassword();
				break;
		}
	}

	void CheckPassword()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingCheckPasswordModel>(
										"/usersetting/checkpassword",
										HTTP.MakePostParams2(new string[]{ "nowpassword", m_Password.GetText() }),
										(UserSettingCheckPasswordModel result) =>
										{
											Debug.Log("result:"+result);

											// Only a status equal to "OK" counts as success; any
											// other value takes the error branch.
											if (result.status.CompareTo("OK") == 0)
											{
												Native.TrackPageView("/InputPasswordSccess");
												CheckSuccess();
											}
											else{
												UIController.OpenOkDialogStartCoroutine(
													null,
													GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE"),
													null,
													null,
													false
											);
												Native.TrackPageView("/InputPasswordFailure");
											}
										},
										() =>
										{
											UIController.OpenNetworkErrorDialog();
										},
										null,
										true
										);
	}

	void CheckSuccess()
	{
		// The close is requested before the callback runs, so the callback starts with this dialog
		// already closing.
		UIController.CloseDialog(base.name);
		if(action != null)action();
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
		this.gameObject.SetActive(false);
	}

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
