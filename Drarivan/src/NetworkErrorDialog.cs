/*
 * Fills in the message and error code from a server error list, a plain string or a
 * Drarivan.Error. Any empty message falls back to the fatal network text. The callback set by
 * SetCallback runs once, after closing finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通信エラーダイアログ。サーバーのエラー([コード, メッセージ])か通信失敗の文言を出し、閉じ終わったらコールバックを呼ぶ。
/// </summary>
public class NetworkErrorDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_MessageText;
	[SerializeField]
	private TextMeshHelper m_ErrorCodeText;

	private Action m_Callback;

	/// <summary>
	/// サーバーから返ったエラー。null なら通信失敗として出す。
	/// </summary>
	public void SetErrorText(List<string> errorLog)
	{
		if (errorLog == null || errorLog.Count == 0)
		{
			SetText(null, string.Empty);
			return;
		}
		// The list holds the code at 0 and the message at 1. For example, a list of just "500"
		// shows code 500 with the fallback message.
		SetText(errorLog.Count > 1 ? errorLog[1] : null, errorLog[0]);
	}

	public void SetErrorText(string errorLog)
	{
		// The string is taken as the message, and no code is shown.
		SetText(errorLog, string.Empty);
	}

	public void SetError(Drarivan.Error error)
	{
		// 通信そのものの失敗はサーバーの文言を持たない
		if (error == null || error.isWWWError)
		{
			SetText(null, string.Empty);
			return;
		}
		SetText(error.message, error.type.ToString());
	}

	public void SetCallback(Action callback)
	{
		m_Callback = callback;
	}

	private void SetText(string message, string code)
	{
		m_MessageText.SetText(string.IsNullOrEmpty(message) ? GameString.GetString("NETWORK_ERROR_FATAL", false, true) : message);
		// The code text is optional in the dialog's layout, so it is skipped when not assigned.
		if (m_ErrorCodeText != null)
		{
			m_ErrorCodeText.SetText(code);
		}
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
		// 一度だけ呼ぶ
		Action callback = m_Callback;
		m_Callback = null;
		if (callback != null)
		{
			callback();
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
