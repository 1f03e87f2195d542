/*
 * The WebView is created lazily, and only by LoadWebPage. It can be triggered from StartOpen or
 * from EnableLoadWebPage, whichever comes first once loading is allowed. Before the page loads,
 * the API host gets a session cookie when one exists, plus a version cookie. StartClose destroys
 * the view. FinishClose then clears both the open and the enabled flags, so a later open without
 * forceLoad waits for a new EnableLoadWebPage call.
 */
using System;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;

/// <summary>
/// イベントのお知らせ(WebView)。forceLoad ならすぐページを読み、そうでなければ
/// イベントの結果をサーバーが受け取って EnableLoadWebPage が呼ばれてから読む。
/// </summary>
public class EventNewsDialog : DialogBase
{
	public WebViewObject m_WebViewObject;
	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;
	private bool m_ForceLoad;
	private bool m_LoadEnabled;
	private bool m_IsOpen;

	public void SetURL(string url)
	{
		m_Url = url;
	}

	public void SetForceLoad(bool forceLoad)
	{
		m_ForceLoad = forceLoad;
	}

	/// <summary>
	/// 送信が済んだらページを読んでよい。開いていればその場で読む。
	/// </summary>
	public void EnableLoadWebPage()
	{
		m_LoadEnabled = true;
		if (m_IsOpen)
		{
			LoadWebPage();
		}
	}

	// 開く開始時
	protected override void StartOpen()
	{
		m_IsOpen = true;
		if (m_ForceLoad || m_LoadEnabled)
		{
			LoadWebPage();
		}
	}

	private void LoadWebPage()
	{
		// StartOpen and EnableLoadWebPage can both reach this method, and this guard keeps it to
		// one WebView per open.
		if (m_WebViewObject != null)
		{
			return;
		}
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		m_WebViewObject.Init(new Action<string>(OnEvent));
		// The margins are screen fractions turned into pixels. For example, left 0.1 on a
		// 1920-pixel-wide screen gives 192.
		m_WebViewObject.SetMargins(
			(int)(m_WebViewViewportLandscape.left * Screen.width),
			(int)(m_WebViewViewportLandscape.top * Screen.height),
			(int)(m_WebViewViewportLandscape.right * Screen.width),
			(int)(m_WebViewViewportLandscape.bottom * Screen.height));
		if (CookieManager.HasCookie()) {
			m_WebViewObject.SetCookie(Credentials.Instance.apiHost, CookieManager.I.getPtCookieName(), CookieManager.I.GetPtCookieValue());
		}
		m_WebViewObject.SetCookie(Credentials.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));
		m_WebViewObject.SetVisibility(true);
	}

	private void OnEvent(string msg)
	{
		Debug.Log("*** EventNewsDialog WebView OnEvent : " + msg);
		// Page messages have the form "command::argument". "OpenURL::x" opens x outside the app,
		// while other commands, or an OpenURL with no argument, do nothing.
		string[] msgList = msg.Split(new string[]{ "::" }, StringSplitOptions.None);
		switch (msgList[0])
		{
			case "OpenURL":
				if (msgList.Length > 1) {
					Application.OpenURL(msgList[1]);
				}
				break;
		}
	}

	// 開いている
	protected override void Opened()
	{
		this.CheckTouch();
	}

	// 閉じる開始時
	protected override void StartClose()
	{
		if (m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);
			GameObject.Destroy(m_WebViewObject);
			// Both the component and its GameObject are destroyed, and the field is cleared so the
			// next load builds a fresh view.
			GameObject.Destroy(m_WebViewObject.gameObject);
			m_WebViewObject = null;
		}
	}

	// 閉じた後
	protected override void FinishClose()
	{
		// 次に開くときはまた送信を待つ
		m_IsOpen = false;
		m_LoadEnabled = false;
		gameObject.SetActive(false);
	}

	//ボタンがクリックされたら
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(name);
				break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
