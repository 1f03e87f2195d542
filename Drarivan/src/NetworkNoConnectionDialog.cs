/*
 * Picks the no-connection message for the action that failed. After closing, it resumes the
 * tutorial flags that were stopped, but only when the type was LoginBonus.
 */
using UnityEngine;

/// <summary>
/// 圏外ダイアログ。何をしようとして繋がらなかったか(type: "Ruby", "LoginBonus" など)で文言を変える。
/// </summary>
public class NetworkNoConnectionDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_MessageText;

	private string m_Type = string.Empty;

	public void SetDialog(string type)
	{
		// Null becomes empty so that ToUpper and the LoginBonus check in FinishClose never see
		// null.
		m_Type = type ?? string.Empty;
		// 種類ごとの文言が無ければ共通の文言
		string key = "NETWORK_NO_CONNECTION_" + m_Type.ToUpper();
		m_MessageText.SetText(GameString.HasString(key) ? GameString.GetString(key) : GameString.GetString("NETWORK_NO_CONNECTION"));
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
			case "OKButton":
				UIController.CloseDialog(base.name, null);
				break;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		// ログインボーナスが取れなかったときは止めていたチュートリアルを再開する
		if (m_Type == "LoginBonus")
		{
			TutorialLine.StopTutorial = false;
			TutorialLine.StopTutorialByNews = false;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
