/*
 * Shows a web page inside a dialog that slides up and scales in with iTween, and creates the
 * WebViewObject only after the open tweens finish. OpenURL stores the address and starts the open
 * animation. StartOpen runs a slide-and-grow tween on one host object and a delayed elastic scale
 * tween on another, and the completion of the second tween calls LoadWebPage. The page sends
 * "::"-separated commands to OnEvent, which close the dialog, open links or other dialogs, or move
 * to another island. StartClose destroys the web view before the stretch-and-drop tweens, and
 * _isCloseAnimationPlaying makes StartOpen ignore a reopen until a timer clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class NewsDialog : DialogBase
{
	public WebViewObject m_WebViewObject;

	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;

	/// <summary>
	/// Each tween runs on its own lazily created child host, so iTween.Stop on one host never
	/// cancels the other animation.
	/// </summary>
	private GameObject _tweenHost1;

	private GameObject _tweenHost2;

	private bool _isCloseAnimationPlaying;

	/// <summary>
	/// The base open and close animations are switched off, and StartOpen and StartClose run their
	/// own tweens instead.
	/// </summary>
	protected override bool DontPlayOpenAnimation
	{
		get
		{
			return true;
		}
	}

	protected override bool DontPlayCloseAnimation
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Set to true in StartClose and cleared 0.3 s later by OnCloseAnimationStop.
	/// </summary>
	protected override bool IsCloseAnimationPlaying
	{
		get
		{
			return _isCloseAnimationPlaying;
		}
	}

	private GameObject tweenHost1
	{
		get
		{
			// Unity's object truth test also treats a destroyed host as missing, so a new host is
			// created in that case.
			if (!_tweenHost1)
			{
				_tweenHost1 = new GameObject("TweenHost1");
				_tweenHost1.transform.parent = base.transform;
			}
			return _tweenHost1;
		}
	}

	private GameObject tweenHost2
	{
		get
		{
			if (!_tweenHost2)
			{
				_tweenHost2 = new GameObject("TweenHost2");
				_tweenHost2.transform.parent = base.transform;
			}
			return _tweenHost2;
		}
	}

	/// <summary>
	/// The page is not loaded here, because LoadWebPage reads m_Url only after the open tweens
	/// complete.
	/// </summary>
	public void OpenURL(string url)
	{
		m_Url = url;
		PlayOpenAnimation("OpenDialog", this);
	}

	/// <summary>
	/// Only stores the address, which is used the next time the page loads.
	/// </summary>
	public void SetURL(string url)
	{
		m_Url = url;
	}

	protected override void StartOpen()
	{
		// An open requested while the close animation runs is ignored.
		if (_isCloseAnimationPlaying)
		{
			return;
		}
		// The dialog starts 1000 units below centre. OpenTween1 lerps it to the origin and grows
		// its scale from 0 to 0.7 over 0.4 s. The second tween starts after a 0.4 s delay and
		// scales from 0.7 to 1 over 0.7 s, so LoadWebPage runs at about 1.1 s.
		base.transform.localPosition = new Vector3(0f, -1000f, base.transform.localPosition.z);
		iTween.Stop(tweenHost1);
		iTween.ValueTo(tweenHost1, new Hashtable
		{
			{ "from", 0f },
			{ "to", 1f },
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "OpenTween1" },
			{ "time", 0.4f },
			{
				"easetype",
				iTween.EaseType.easeInQuad
			}
		});
		// The stars appear at 0.3 s, near the end of the 0.4 s slide.
		Invoke("PlayStarParticles", 0.3f);
		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable
		{
			{
				"from",
				new Vector3(0.7f, 0.7f, 1f)
			},
			{
				"to",
				new Vector3(1f, 1f, 1f)
			},
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "OpenTween2" },
			{ "oncompletetarget", base.gameObject },
			{ "oncomplete", "OpenTween2Complete" },
			{ "delay", 0.4f },
			{ "time", 0.7f },
			{
				"easetype",
				iTween.EaseType.easeOutElastic
			}
		});
	}

	/// <summary>
	/// Commands arrive as "command::arg::arg". For example, "OpenUnityDialog::ShopDialog::x" splits
	/// into three parts. Any command not listed is ignored.
	/// </summary>
	private void OnEvent(string msg)
	{
		Debug.Log("*** NewsDialog WebView OnEvent : " + msg);
		string[] parts = msg.Split(new string[1] { "::" }, StringSplitOptions.None);
		if (parts.Length != 0)
		{
			string command = parts[0];
			if (command != null)
			{
				switch (command)
				{
				// Opening the link is passed as the close callback, so it follows the dialog's
				// close.
				case "OpenURLWithParentalGates":
					UIController.CloseDialog(base.name, delegate
					{
						Application.OpenURL(parts[1]);
					});
					break;
				case "OpenMissionBoard":
					// The dialog is closed by the fixed name "DialogNews". The callback sets the
					// EVENT category on the mission dialog before opening it.
					UIController.CloseDialog("DialogNews", delegate
					{
						GameObject dialog = UIController._GetDialog("DialogMissionBoard");
						MissionDialog missionDialog = dialog.GetComponent<MissionDialog>();
						missionDialog.SetCurrentCategory(MissionModel.Category.EVENT);
						UIController.sInstance.OpenMissionDialog(null);
					});
					break;
				case "OpenURL":
					Debug.Log("OpenURL:" + parts[1]);
					Application.OpenURL(parts[1]);
					break;
				case "OpenUnityDialog":
					// If either singleton is missing, the command does nothing.
					if (UIController.sInstance != null && GameController.sInstance != null)
					{
						if (parts[1] == DialogName.AccessoryShopDialog.ToString())
						{
							UIController.sInstance.OpenAccessoryShopDialogAfterClose(base.name);
						}
						else if (parts[1] == DialogName.ShopDialog.ToString())
						{
							// An optional third part is passed to the shop, and a missing or empty
							// one becomes string.Empty.
							if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
							{
								UIController.sInstance.OpenShopDialogAfterClose(base.name, true, parts[2]);
							}
							else
							{
								UIController.sInstance.OpenShopDialogAfterClose(base.name, true, string.Empty);
							}
						}
						else
						{
							Debug.LogError("@@@ WebViewDialog wasn't supported method of " + parts[1]);
						}
					}
					break;
				case "MoveOfficialIsland":
					// parts[1] is parsed as an integer user id, and int.Parse throws on
					// non-numeric text.
					if (parts.Length >= 2)
					{
						UIController.CloseDialog("DialogNews", null);
						WebRequest.sInstance.GetFriendIslandData(int.Parse(parts[1]), delegate(FriendIslandFromUserIdModel result)
						{
							// Copies the friend detail fields from the fetched island into a new
							// FriendListDetailModel for MoveIsland.
							FriendListDetailModel friendDetail = new FriendListDetailModel();
							friendDetail.userId = result.friendIsland.friendDetail.userId;
							friendDetail.name = result.friendIsland.friendDetail.name;
							friendDetail.likeCount = result.friendIsland.friendDetail.likeCount;
							friendDetail.lv = result.friendIsland.friendDetail.lv;
							friendDetail.shopLv = result.friendIsland.friendDetail.shopLv;
							friendDetail.extendFieldLv = result.friendIsland.friendDetail.extendFieldLv;
							friendDetail.address = result.friendIsland.friendDetail.address;
							FriendIslandController.MoveIsland(result.friendIsland.friendDetail.userId.ToString(), friendDetail, true);
						}, delegate
						{
							// On failure, SetBg(false, true) is called only while the background
							// is dark and SetBgFlag is unset.
							if (BackGroundAnimation.sInstance != null && BackGroundAnimation.sInstance.IsDark && !BackGroundAnimation.sInstance.SetBgFlag)
							{
								BackGroundAnimation.sInstance.SetBg(false, true);
							}
						});
					}
					break;
				}
			}
		}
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
		// The web view is torn down before the close tweens start. The field is cleared, so the
		// next open creates a new one.
		if (m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);
			UnityEngine.Object.Destroy(m_WebViewObject);
			UnityEngine.Object.Destroy(m_WebViewObject.gameObject);
			m_WebViewObject = null;
		}
		_isCloseAnimationPlaying = true;
		iTween.Stop(tweenHost1);
		// The close has two 0.2 s steps: first the scale stretches from 1 to (0.9, 1.4), then,
		// after a 0.2 s delay, the dialog drops 1000 units.
		iTween.ValueTo(tweenHost1, new Hashtable
		{
			{ "from", Vector3.one },
			{
				"to",
				new Vector3(0.9f, 1.4f, 1f)
			},
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "CloseTween1" },
			{ "time", 0.2f },
			{
				"easetype",
				iTween.EaseType.easeOutCubic
			}
		});
		float z = base.transform.localPosition.z;
		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable
		{
			{
				"from",
				new Vector3(0f, 0f, z)
			},
			{
				"to",
				new Vector3(0f, -1000f, z)
			},
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "CloseTween2" },
			{ "delay", 0.2f },
			{ "time", 0.2f },
			{
				"easetype",
				iTween.EaseType.easeInCubic
			}
		});
		Invoke("PlayStarParticles", 0.2f);
		// The flag clears at 0.3 s, while the drop still runs until 0.4 s, so a reopen is accepted
		// from 0.3 s.
		Invoke("OnCloseAnimationStop", 0.3f);
		// The present list is requested with no callbacks on every close.
		WebRequest.sInstance.GetPresentList(null, null);
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		TutorialLine.StopTutorialByNews = false;
		base.gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		// Only the button named "CloseButton" is handled.
		if (buttonName != null && buttonName == "CloseButton")
		{
			UIController.CloseDialog(base.name, null);
		}
	}

	private void OnEnable()
	{
		// A zero scale keeps the dialog invisible until OpenTween1 grows it.
		base.transform.localScale = new Vector3(0f, 0f, 1f);
	}

	private void LoadWebPage()
	{
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		m_WebViewObject.Init(OnEvent, string.Empty, string.Empty, string.Empty);
		// Margins are fractions of the screen size. For example, left 0.1 on a 1920-pixel-wide
		// screen gives 192 pixels.
		m_WebViewObject.SetMargins((int)(m_WebViewViewportLandscape.left * (float)Screen.width), (int)(m_WebViewViewportLandscape.top * (float)Screen.height), (int)(m_WebViewViewportLandscape.right * (float)Screen.width), (int)(m_WebViewViewportLandscape.bottom * (float)Screen.height));
		// Both cookies are set for the API host. The session cookie is set only when one exists,
		// and the version cookie is always set.
		if (CookieManager.HasCookie())
		{
			m_WebViewObject.SetCookie(Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.apiHost, Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue());
		}
		m_WebViewObject.SetCookie(Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));
		m_WebViewObject.SetVisibility(true);
	}

	private void OpenTween1(float t)
	{
		float z = base.transform.localPosition.z;
		base.transform.localPosition = Vector3.Lerp(new Vector3(0f, -1000f, z), new Vector3(0f, 0f, z), t);
		base.transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 1f), new Vector3(0.7f, 0.7f, 1f), t);
	}

	private void OpenTween2(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void OpenTween2Complete()
	{
		LoadWebPage();
	}

	private void CloseTween1(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void CloseTween2(Vector3 pos)
	{
		base.transform.localPosition = pos;
	}

	private void OnCloseAnimationStop()
	{
		_isCloseAnimationPlaying = false;
	}

	private void PlayStarParticles()
	{
		// Each call spawns a new particle instance that is destroyed after 2 s, so repeated calls
		// overlap.
		ParticleSystem particleSystem = (ParticleSystem)UnityEngine.Object.Instantiate(ResUtils.LoadResource("Prefabs/DialogNewsStarParticles", typeof(ParticleSystem)));
		particleSystem.Play();
		UnityEngine.Object.Destroy(particleSystem.gameObject, 2f);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
