// Stand-in for the native web view plug-in: keeps the URL, cookies, margins and visibility; shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_Callback;
	string m_Url;
	bool m_Visible;
	int m_Left, m_Top, m_Right, m_Bottom;
	readonly Dictionary<string, Dictionary<string, string>> m_Cookies = new Dictionary<string, Dictionary<string, string>>();

	public string url { get { return m_Url; } }
	public bool visibility { get { return m_Visible; } }

	// The page would report its messages through callback; the options are kept as given.
	public void Init(Action<string> callback, params string[] options)
	{
		m_Callback = callback;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		m_Left = left; m_Top = top; m_Right = right; m_Bottom = bottom;
	}

	public void SetCookie(string host, string name, string value)
	{
		Dictionary<string, string> cookies;
		if (!m_Cookies.TryGetValue(host, out cookies)) m_Cookies[host] = cookies = new Dictionary<string, string>();
		cookies[name] = value;
	}

	public void LoadURL(string url)
	{
		m_Url = url;
	}

	public void SetVisibility(bool visible)
	{
		m_Visible = visible;
	}
}
