/*
 * Sends the name typed on the keyboard to the server, using a first-time registration call or a
 * rename call depending on FriendIslandController.HasRegisterFinished. The static success
 * coroutine has no dialog instance, so it reads the name from a static field. It then marks
 * registration done, copies the name into the player's own island info, schedules a save and
 * closes the dialog by its tag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 島の名前を付ける(初めてなら友達の島に登録する)/変える。サーバーが受け付けたら
/// WebRequest が OnSuccessUpdateIslandName を回す。
/// </summary>
public class UpdateIslandNameDialog : DialogBase
{
	public const string NAME_TAG = "DialogIslandName";

	[SerializeField]
	private Keyboard m_NameInput;

	/// <summary>
	/// Overwritten on every OK press with a non-empty name, before the request is sent.
	/// </summary>
	private static string s_RequestedName = string.Empty;

	protected override void StartOpen()
	{
		m_NameInput.Clear();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(base.name);
				break;
			case "InputName":
				m_NameInput.Open((Keyboard.RESULT result, string text) => { });
				break;
			case "OKButton":
				Decide();
				break;
		}
	}

	void Decide()
	{
		string name = m_NameInput.GetText();
		if (string.IsNullOrEmpty(name))
		{
			// An empty entry sends nothing and leaves the dialog open.
			return;
		}
		s_RequestedName = name;
		// まだ登録していなければ島を作る
		if (!FriendIslandController.HasRegisterFinished)
		{
			// First registration also sends the shop level and the count of extended field ids,
			// both as strings.
			WebRequest.sInstance.SetIslandName(name, ShopLevelController.GetShopLevel().ToString(), ExtendFieldManager.m_ExtendedFieldIds.Count.ToString());
		}
		else
		{
			WebRequest.sInstance.ChangeIslandName(name);
		}
	}

	/// <summary>
	/// 登録済みにして名前を覚え、ダイアログを閉じる
	/// </summary>
	public static IEnumerator OnSuccessUpdateIslandName()
	{
		yield return new WaitForSeconds(0.01f);

		FriendIslandController.HasRegisterFinished = true;
		if (PlayerController.sInstance != null && PlayerController.sInstance.m_MyIslandInfo != null && PlayerController.sInstance.m_MyIslandInfo.friendDetail != null)
		{
			PlayerController.sInstance.m_MyIslandInfo.friendDetail.name = s_RequestedName;
		}
		AutoSave.SaveWhenNextFrame(true);
		// The method is static, so it closes the dialog by NAME_TAG rather than by the instance
		// name.
		UIController.CloseDialog(NAME_TAG);
	}

	protected override void Opened()
	{
		CheckTouch();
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
