/*
 * Offers to connect with the LINE user who sent the invitation. OK sends a quick friend permit for
 * the user id taken from the stored partner token, LineButton switches to the LINE connect screen,
 * and CloseButton closes the dialog. Closing clears the token.
 */
using UnityEngine;

/// <summary>
/// LINE で友達とつながるメニュー。招待してくれた人とつながるか、招待を送る画面へ進む。
/// </summary>
public class LineMatchingMenuDialog : DialogBase
{
	// つながった経路: LINE の招待
	private const int FRIEND_TYPE_LINE = 1;

	protected override void StartOpen()
	{
		// The cat is moved relative to this dialog's depth, and FinishClose puts it back.
		MoveFriendIslandDialog.SetCatPosition(base.transform.position.z, -5f);
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void FinishClose()
	{
		MoveFriendIslandDialog.ResetCatPosition();
		// 閉じた招待は残さない(残るとまた開く)
		LINEMatching.ClearPartnerLineToken();
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		// The id taken from the token must parse as an int, or int.Parse throws before any request
		// is sent.
		case "OKButton":
			// 招待してくれた人(リンクの送り主)とすぐにつながる
			WebRequest.sInstance.FriendQuickPermit(int.Parse(LINEMatching.GetUserIdInScheme(LINEMatching.GetPartnerLineToken())), FRIEND_TYPE_LINE, GameController.FriendQuickPermitSuccessInGameScene);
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
