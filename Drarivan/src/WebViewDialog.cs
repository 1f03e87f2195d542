/*
 * Dialog that shows a web page in a native web view and turns messages from the page into game
 * actions. OpenURL stores the address and starts the open animation. StartOpen then creates the
 * web view with margins scaled from screen fractions, sets cookies for the API host, and loads the
 * address. Messages reach OnEvent as a key and arguments joined by "::", and each known key closes
 * a dialog, opens a URL or another dialog, moves to an island, or restores purchases. StartClose
 * hides and destroys the web view.
 */
using System;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;

/// <summary>
/// Values are fractions of the screen size; for example, left 0.1 on a 1080-pixel-wide screen gives
/// a 108-pixel margin.
/// </summary>
[Serializable]
public class MarginSet
{
	public float left;
	public float top;
	public float right;
	public float bottom;
}

public class WebViewDialog : DialogBase
{
	public WebViewObject m_WebViewObject;
	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;

	public void OpenURL(string url)
	{
		this.m_Url = url;
		this.PlayOpenAnimation("OpenDialog", this);
	}

	/// <summary>
	/// Only stores the address; it is loaded the next time the dialog starts opening.
	/// </summary>
	public void SetURL(string url)
	{
		this.m_Url = url;
	}

	// 開く開始時
	protected override void StartOpen()
	{
		// A new web view object is made on each open and destroyed in StartClose.
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		m_WebViewObject.Init(new Action<string>(OnEvent));
		m_WebViewObject.SetMargins(
			(int)(m_WebViewViewportLandscape.left * Screen.width),
			(int)(m_WebViewViewportLandscape.top * Screen.height),
			(int)(m_WebViewViewportLandscape.right * Screen.width),
			(int)(m_WebViewViewportLandscape.bottom * Screen.height));
		// The session cookie is copied only when one exists; the version cookie is set on every
		// open.
		if (CookieManager.HasCookie()) {
			this.m_WebViewObject.SetCookie(Credentials.Instance.apiHost, CookieManager.I.getPtCookieName(), CookieManager.I.GetPtCookieValue());
		}

		this.m_WebViewObject.SetCookie(Credentials.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());

		this.m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, this.m_Url));
		this.m_WebViewObject.SetVisibility(true);
	}

	private void OnEvent(string msg)
	{
		Debug.Log("*** WebViewDialog WebView OnEvent : " + msg);

		// StringSplitOptions.None keeps empty parts, so "OpenUnityDialog::ShopDialog::x" gives the
		// key, a dialog name and a shop argument.
		string[] msgList = msg.Split(new string[]{ "::" },  StringSplitOptions.None);
		if (msgList.Length == 0) return;

		string eventKey = msgList[0];
		switch (eventKey)
		{
			case "OpenURLWithParentalGates":
				// Closes this dialog first and opens the external URL in the close callback.
				UIController.CloseDialog(name, () =>
				{
					Application.OpenURL(msgList[1]);
				});
				break;

			case "OpenMissionBoard":
				// Closes the dialog named DialogNews by name; only after that does it select the
				// event category and open the mission board.
				UIController.CloseDialog("DialogNews", () =>
				{
					GameObject g = UIController._GetDialog("DialogMissionBoard");
					MissionDialog mission = g.GetComponent<MissionDialog>();
					mission.SetCurrentCategory(MissionModel.Category.EVENT);
					UIController.sInstance.OpenMissionDialog(null);
				});
				break;

			case "OpenURL":
				Debug.Log("OpenURL:" + msgList[1]);
				Application.OpenURL(msgList[1]);
				break;

			case "OpenUnityDialog":
			{
				// Does nothing when either controller instance is missing. Part two is compared
				// with DialogName values, and for the shop an optional non-empty third part is
				// passed on.
				if (UIController.sInstance != null && GameController.sInstance != null)
				{
					if (msgList[1] == DialogName.AccessoryShopDialog.ToString())
					{
						UIController.sInstance.OpenAccessoryShopDialogAfterClose(name);
					}
					else if (msgList[1] == DialogName.ShopDialog.ToString())
					{
						if(msgList.Length > 2 && !String.IsNullOrEmpty(msgList[2]))
						{
							UIController.sInstance.OpenShopDialogAfterClose(name, true, msgList[2]);
						}
						else
						{
							UIController.sInstance.OpenShopDialogAfterClose(name, true);
						}
					}
					else
					{
						Debug.LogError("@@@ WebViewDialog wasn't supported method of " + msgList[1]);
					}
				}
			}
				break;

			case "MoveOfficialIsland":
			{
				// Part two is parsed as an int user id, and the web view dialog is closed by its
				// fixed name before the request. The first callback copies the friend details into
				// a list model and starts the island move. The other callback restores the
				// background light when it is dark and its flag is not set.
				if(msgList.Length >= 2)
				{
					UIController.CloseDialog("DialogWebView", null);
					WebRequest.sInstance.GetFriendIslandData(int.Parse(msgList[1]), result =>
					{
						var lastData1 = new FriendListDetailModel();
						lastData1.userId = result.friendIsland.friendDetail.userId;
						lastData1.name = result.friendIsland.friendDetail.name;
						lastData1.likeCount = result.friendIsland.friendDetail.likeCount;
						lastData1.lv = result.friendIsland.friendDetail.lv;
						lastData1.shopLv = result.friendIsland.friendDetail.shopLv;
						lastData1.extendFieldLv = result.friendIsland.friendDetail.extendFieldLv;
						lastData1.address = result.friendIsland.friendDetail.address;
						FriendIslandController.MoveIsland(
							result.friendIsland.friendDetail.userId.ToString(),
							lastData1, true);
					}, () =>
					{
						if (BackGroundAnimation.sInstance != null)
						{
							if (BackGroundAnimation.sInstance.IsDark && !BackGroundAnimation.sInstance.SetBgFlag) //浮遊パネル表示中ならライトを元に戻す
							{
								BackGroundAnimation.sInstance.SetBg(false);
							}
						}
					});
				}
			}
				break;

			case "restorePurchasedItem":
				Debug.Log("restorePurchasedItem");
				Native.RestorePurchasedItem(true);
				break;
		}
	}

	// 開ける前
	protected override void Open()
	{
	}

	// 開けた後
	protected override void FinishOpen()
	{
	}

	// 開いている
	protected override void Opened()
	{
		this.CheckTouch();
	}

	// 閉じる開始時
	protected override void StartClose()
	{
		// The null check, together with clearing the field, lets StartClose run again without
		// touching a destroyed object.
		if (this.m_WebViewObject != null)
		{
			this.m_WebViewObject.SetVisibility(false);
			GameObject.Destroy(this.m_WebViewObject);
			GameObject.Destroy(this.m_WebViewObject.gameObject);
			this.m_WebViewObject = null;
		}
	}

	// 閉じる前
	protected override void Close()
	{
	}

	// 閉じた後
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	//ボタンが押されていたら
	public void ButtonPressed(ButtonManager iButton)
	{
	}

	//ボタンがクリックされたら
	public override void ButtonReleased(ButtonManager iButton)
	{
		// Only CloseButton is handled; other buttons do nothing.
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(name);
				break;

			default:
				break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
