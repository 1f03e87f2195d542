/*
 * Wraps the game's server calls in one MonoBehaviour that other code reaches through the static
 * sInstance set in Awake. Each public method posts to one endpoint, through
 * Singleton<HTTPRequest2> or a Drarivan request object, and turns the reply's error code into
 * callbacks, dialogs and updates of player state such as the ruby count and the present box. Many
 * methods set the shared m_VisibleConnectingPanel before a request and set it back to true in
 * their callbacks. Several success paths call GetPresentList again when the server reports new
 * presents, and the coroutines wait for an idle screen before they open a dialog. Awake also hooks
 * Unity's log stream, so exceptions are posted back through sendReport.
 */
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class WebRequest : MonoBehaviour
{
	/// <summary>
	/// Assigned by the instance that last ran Awake. SendLog, the coroutines and several event
	/// callbacks call through it, so it must be set before any of them run.
	/// </summary>
	public static WebRequest sInstance;

	/// <summary>
	/// Condition text of the last exception that was reported. SendLog compares against it so the
	/// same exception repeated back to back is sent only once.
	/// </summary>
	private static string s_BeforeSendLog;

	/// <summary>
	/// Filled from NetworkNative.getUniqueDeviceId each time a create request is built, and sent as
	/// the d parameter.
	/// </summary>
	private string deviceId = string.Empty;

	/// <summary>
	/// Set true when the server creates the user or says the user is already registered.
	/// CreateUserDataSub never touches it.
	/// </summary>
	public bool m_CreateFlag;

	private string Request = "Request";

	/// <summary>
	/// Raised when CheckRuby starts. Nothing in this class lowers it again.
	/// </summary>
	public static bool m_CheckingRubyFlag;

	private List<string> errorMessages = new List<string>();

	/// <summary>
	/// Shared between requests. Methods set it before sending, to true, to false or to the
	/// connecting panel's current activeSelf, and most callbacks set it back to true. It starts out
	/// true.
	/// </summary>
	public bool m_VisibleConnectingPanel = true;

	/// <summary>
	/// PlayerPrefs keys for the cached island asset lists. The dynamic list key also gets
	/// HTTP.Unity_Version in front of it, so a change in that value leaves the old entry unread.
	/// </summary>
	private readonly string ISLAND2_MUST_DATA_LIST = "islandMustData";

	private readonly string ISLAND2_OPENING_DATA_LIST = "islandOpeningData";

	private readonly string ISLAND2_DYNAMIC_DATA_LIST = "islandDynamicData";

	/// <summary>
	/// Stored in PlayerPrefs under LogEnabled as 0 or 1. An unset key reads as 1, so exception
	/// reporting is on until someone sets it false.
	/// </summary>
	public static bool logEnabled
	{
		get
		{
			return PlayerPrefs.GetInt("LogEnabled", 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("LogEnabled", (!value) ? 0 : 1);
		}
	}

	private void Awake()
	{
		sInstance = this;
		// Removing before adding keeps the handler registered once even when Awake runs again.
		// SendLog is static, so each extra registration would post every exception one more time.
		Application.logMessageReceived -= SendLog;
		Application.logMessageReceived += SendLog;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Fetches the user data and the present list with no callbacks. Each reply updates the ruby
	/// count or the present box on its own.
	/// </summary>
	public void WebRequestStart()
	{
		GetUserData(null, null);
		GetPresentList(null, null);
	}

	/// <summary>
	/// Checks only the device's reachability, not the server. When the device is unreachable it
	/// returns false at once and the error dialog comes later from the SetErrorDialog coroutine, so
	/// callers should just stop.
	/// </summary>
	public bool IsNetwork(string type)
	{
		bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
		if (!reachable)
		{
			StartCoroutine(SetErrorDialog(type));
		}
		return reachable;
	}

	/// <summary>
	/// Waits after each yield until no panel is in front, or until the front panel is in the enum's
	/// default state, OPENED or FINISH_CLOSE. Any other state, such as a panel still opening or
	/// closing, keeps it waiting. Both exits then show the no-connection dialog for type and report
	/// a failed ruby purchase to TouchController.
	/// </summary>
	private IEnumerator SetErrorDialog(string type)
	{
		while (true)
		{
			yield return 10;
			if (Singleton<DialogManager>.I.ForefrontPanel == null)
			{
				UIController.OpenNetworkNoConnection(type);
				TouchController.sInstance.PurchaseRubyFailure();
				yield break;
			}
			else
			{
				switch (Singleton<DialogManager>.I.ForefrontPanel.GetState())
				{
				case default(PanelState):
				case PanelState.OPENED:
				case PanelState.FINISH_CLOSE:
					break;
				default:
					continue;
				}
			}
			break;
		}
		UIController.OpenNetworkNoConnection(type);
		TouchController.sInstance.PurchaseRubyFailure();
	}

	/// <summary>
	/// Registers this device with the server. Agreement is always sent as 1, and the install
	/// referrer's affiliate, code and param fields go as a, c and p. On success a positive user id
	/// is stored, creation is marked in prefs and the install is published. An already-registered
	/// reply only sets m_CreateFlag.
	/// </summary>
	public void CreateUserData()
	{
		m_VisibleConnectingPanel = true;
		deviceId = NetworkNative.getUniqueDeviceId();
		UserFromAttributeData installReferrer = Native.GetInstallReferrer();
		string affiliate = string.Empty;
		string referrerParam = string.Empty;
		string referrerCode = string.Empty;
		// A null referrer, or a null field in it, is sent as an empty string, so none of the post
		// values is null.
		if (installReferrer != null)
		{
			affiliate = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
			referrerCode = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
			referrerParam = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
		}
		Singleton<HTTPRequest2>.I.RequestAPI("/user/create", HTTP.MakePostParams2("agreement", 1.ToString(), "d", deviceId, "a", affiliate, "c", referrerCode, "p", referrerParam), delegate(UserMyModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				// A reply with no my, or with an id of 0 or less, counts as neither success nor
				// error: nothing is stored and no dialog opens.
				if (result.my != null && result.my.id > 0)
				{
					PlayerController.SetUserId(result.my.id);
					PrefsAccessor.SetUserCreateSccess(true);
					m_CreateFlag = true;
					Native.PublishInstallToFacebook();
				}
				break;
			case ErrorCode.ERR_USER_ALREADY_REGISTRY:
				m_CreateFlag = true;
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error);
				break;
			}
		}, delegate
		{
			// A transport failure only shows the generic network error, and m_CreateFlag stays
			// false.
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Sends the same create request as CreateUserData. It also applies the returned gold to the
	/// ruby count, but it leaves m_CreateFlag, the prefs flag and the panel flag alone, and it
	/// passes no failure callback.
	/// </summary>
	public void CreateUserDataSub()
	{
		deviceId = NetworkNative.getUniqueDeviceId();
		UserFromAttributeData installReferrer = Native.GetInstallReferrer();
		string affiliate = string.Empty;
		string referrerParam = string.Empty;
		string referrerCode = string.Empty;
		if (installReferrer != null)
		{
			affiliate = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
			referrerCode = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
			referrerParam = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
		}
		Singleton<HTTPRequest2>.I.RequestAPI("/user/create", HTTP.MakePostParams2("agreement", 1.ToString(), "d", deviceId, "a", affiliate, "c", referrerCode, "p", referrerParam), delegate(UserMyModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				if (result.my != null && result.my.id > 0)
				{
					// The gold is applied, with the sound flag false, before the user id is
					// stored.
					PlayerController.UpdateRuby(result.my.gold, false);
					PlayerController.SetUserId(result.my.id);
					Native.PublishInstallToFacebook();
				}
				break;
			case ErrorCode.ERR_USER_ALREADY_REGISTRY:
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error);
				break;
			}
		});
	}

	/// <summary>
	/// Nothing is sent unless both the common data and the island data are present. The flag goes
	/// as its integer text. onFinished is told whether the server kept the backup.
	/// </summary>
	public void SaveBackupPartial(string _cmmData, BackupIslandList _islandData, int _isAdvancedBackup, Action<bool> onFinished = null)
	{
		if (string.IsNullOrEmpty(_cmmData) || _islandData == null)
		{
			Debug.LogError("Backup Data Error...");
			if (onFinished != null) onFinished(false);
			return;
		}
		Dictionary<string, string> param = HTTP.MakePostParams2("common", _cmmData, "island1", _islandData.island_1, "island2", _islandData.island_2, "isEnableOnlyAdvanced", _isAdvancedBackup.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backupdivided", param, delegate(BackupModel result)
		{
			// Both outcomes restore the connecting panel; onFinished hears whether the answer
			// holds an error.
			m_VisibleConnectingPanel = true;
			if (onFinished != null) onFinished(!result.IsError());
		}, delegate
		{
			Debug.LogError("SaveBackup. Request Error");
			m_VisibleConnectingPanel = true;
			if (onFinished != null) onFinished(false);
		});
	}

	/// <summary>
	/// Asks the server whether the player can spend amount rubies for type, then reports the result
	/// to whichever dialog started the purchase, chosen by the UseRubyType parsed from type. On
	/// success it also schedules a backup save, tracks a page view for a named item and sends the
	/// spend itself through UpdateServerRuby. When offline it only resets the ruby dialog's
	/// double-touch guard and fails an accessory purchase, and onFinish is not called.
	/// </summary>
	public void CheckRuby(string type, string amount, ItemList itemName = ItemList.NONE, bool skipAll = false, Action<bool> onFinish = null)
	{
		m_VisibleConnectingPanel = true;
		m_CheckingRubyFlag = true;
		if (IsNetwork("Ruby"))
		{
			// Looked up on every call, NONE included. Its ShopType is read only in the decoration
			// and box-extension branches.
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemName);
			string text = string.Empty;
			if (itemName != ItemList.NONE)
			{
				// The server gets the item's Japanese display string. With NONE the itemName field
				// is sent empty.
				text = GameString.GetJpString(itemName.ToString());
			}
			Singleton<HTTPRequest2>.I.RequestAPI("/gold/check", HTTP.MakePostParams2("type", type, "amount", amount, "itemName", text), delegate(CheckRubyModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				switch (errorCode)
				{
				case ErrorCode.NON_ERROR:
					// Decoration items and box extensions report to TouchController, except item
					// packs, which get no call here. This branch also needs !result.IsError();
					// when that fails for these types, the later checks run and the last else
					// reports through the ruby dialog.
					if ((ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts || ComvertUseRubyType(type) == UseRubyType.extend_animalbox) && !result.IsError())
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyResult();
						}
					}
					else if (ComvertUseRubyType(type) == UseRubyType.buy_animal || ComvertUseRubyType(type) == UseRubyType.buy_fishingrod)
					{
						// Animal and fishing rod purchases report to the shop dialog with the
						// item.
						UIController.GetDialog<ShopDialog>("DialogSHOP").UseRubyResult(itemName);
					}
					else if (ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component != null)
						{
							component.OnSuccessCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					else
					{
						// Any other type counts as a spend from the use-ruby dialog. Both action
						// logs go out before the dialog applies the result.
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendSkipTImeActionLog(skipAll, amount);
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendAddFacilityCountActionLog(amount);
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(skipAll);
					}
					if (onFinish != null)
					{
						// onFinish hears true before the save and the /gold/use request are
						// queued.
						onFinish(obj: true);
					}
					AutoSave.SaveWhenNextFrame(isBackup: true);
					if (itemName != ItemList.NONE)
					{
						Native.TrackPageView("/USERUBY/" + itemName);
					}
					// A separate /gold/use request. Its reply, not this one, sets the local ruby
					// count.
					UpdateServerRuby(type, amount, itemName);
					break;
				case ErrorCode.ERR_GOLD_LACK_GOLD:
				{
					// LostRuby is the shortfall. A cost of 50 against 30 held gold gives 20, which
					// the caution dialog shows.
					Dictionary<string, int> param2 = new Dictionary<string, int>
					{
						{
							"LostRuby",
							result.useRubyCount - result.my.gold
						}
					};
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param2);
					UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					// The lack-of-gold path reports failure to the same parties that the success
					// path would have told.
					if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts || ComvertUseRubyType(type) == UseRubyType.extend_animalbox)
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyFailure();
						}
					}
					else if (ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component2 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component2 != null)
						{
							component2.OnFailedCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					if (onFinish != null)
					{
						onFinish(obj: false);
					}
					break;
				}
				default:
					// Other error codes pass -1 to UpdateRuby, show the server's error and fail
					// the caller. On this path box extensions get no TouchController call, unlike
					// the lack-of-gold path.
					PlayerController.UpdateRuby(-1, false);
					UIController.OpenNetworkErrorDialog(result.error);
					UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
					{
						if (itemParam.ShopType != ShopType.ITEMPACK)
						{
							TouchController.sInstance.PurchaseRubyFailure();
						}
					}
					else if (ComvertUseRubyType(type) == UseRubyType.buy_accessory)
					{
						AccessorySpeechDialog component3 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
						if (component3 != null)
						{
							component3.OnFailedCheckRuby();
						}
						else
						{
							Debug.LogError("DialogAccessorySpeech not found.");
						}
					}
					if (onFinish != null)
					{
						onFinish(obj: false);
					}
					break;
				}
			}, delegate
			{
				// A transport failure follows the same routing as an unknown error code, but
				// without the UpdateRuby call.
				UIController.OpenNetworkErrorDialog();
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
				if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
				{
					if (itemParam.ShopType != ShopType.ITEMPACK)
					{
						TouchController.sInstance.PurchaseRubyFailure();
					}
				}
				else if (ComvertUseRubyType(type) == UseRubyType.buy_accessory)
				{
					AccessorySpeechDialog component4 = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
					if (component4 != null)
					{
						component4.OnFailedCheckRuby();
					}
					else
					{
						Debug.LogError("DialogAccessorySpeech not found.");
					}
				}
				if (onFinish != null)
				{
					onFinish(obj: false);
				}
			});
		}
		else
		{
			// Offline, only the double-touch guard and an accessory purchase are told. The
			// no-connection dialog comes from IsNetwork.
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
			if (ComvertUseRubyType(type) == UseRubyType.buy_accessory)
			{
				AccessorySpeechDialog component = UIController._GetDialog("DialogAccessorySpeech").GetComponent<AccessorySpeechDialog>();
				if (component != null)
				{
					component.OnFailedCheckRuby();
				}
				else
				{
					Debug.LogError("DialogAccessorySpeech not found.");
				}
			}
		}
	}

	private UseRubyType ComvertUseRubyType(string type)
	{
		// Enum.Parse is case sensitive and throws for a name that UseRubyType lacks, so type must
		// be one of its names, such as buy_animal. Every branch in CheckRuby and UseRuby parses
		// type again.
		return (UseRubyType)(int)Enum.Parse(typeof(UseRubyType), type);
	}

	/// <summary>
	/// Posts the ruby spend itself. Unlike /gold/check, the name is sent under the key itemname,
	/// and a missing Japanese string is sent as "unknown". The flag takes the connecting panel's
	/// current visibility.
	/// </summary>
	public void UpdateServerRuby(string type, string amount, ItemList itemName = ItemList.NONE)
	{
		string text = string.Empty;
		if (itemName != ItemList.NONE)
		{
			text = GameString.GetJpString(itemName.ToString());
			if (text == null)
			{
				text = "unknown";
			}
		}
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI("/gold/use", HTTP.MakePostParams2("type", type, "amount", amount, "itemname", text), delegate(UseRubyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				// On success the server's remaining gold replaces the local count, with sound on.
				// The double-touch guard is reset after any reply and after a failure.
				PlayerController.UpdateRuby(result.useRuby.my.gold, true);
			}
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
		}, delegate
		{
			UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
		});
	}

	/// <summary>
	/// Spends rubies directly, without the /gold/check step. When offline it does nothing beyond
	/// the dialog that IsNetwork schedules.
	/// </summary>
	public void UseRuby(string type, string amount)
	{
		m_VisibleConnectingPanel = true;
		if (IsNetwork("Ruby"))
		{
			Singleton<HTTPRequest2>.I.RequestAPI("/gold/use", HTTP.MakePostParams2("type", type, "amount", amount), delegate(UseRubyModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				switch (errorCode)
				{
				case ErrorCode.NON_ERROR:
					// Only error-free decoration items go to TouchController. Every other success
					// reports to the ruby dialog with skipAll false.
					if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts && !result.IsError())
					{
						TouchController.sInstance.PurchaseRubyResult();
					}
					else
					{
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(false);
					}
					AutoSave.SaveWhenNextFrame(isBackup: true);
					break;
				case ErrorCode.ERR_GOLD_LACK_GOLD:
				{
					// The shortfall here is read from the nested useRuby model, not from the
					// top-level fields that CheckRuby reads.
					Dictionary<string, int> param = new Dictionary<string, int>
					{
						{
							"LostRuby",
							result.useRuby.useRubyCount - result.useRuby.my.gold
						}
					};
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param);
					break;
				}
				default:
					PlayerController.UpdateRuby(-1, false);
					UIController.OpenNetworkErrorDialog(result.error);
					break;
				}
				// Reset after every server reply. A transport failure only opens the error dialog.
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
		}
	}

	/// <summary>
	/// Refreshes the ruby count from /user/my and forwards sound to UpdateRuby. The flag copies
	/// whether the connecting panel is showing, and both callbacks set it back to true. A server
	/// error opens the error dialog and calls failedAct; a transport failure only calls failedAct.
	/// </summary>
	public void GetUserData(Action<UserMyModel> successAct = null, Action failedAct = null, bool sound = false)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI("/user/my", delegate(UserMyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (!Property.release)
				{
					// Logged only in builds where Property.release is false.
					Debug.Log("result.my.gold:" + result.my.gold);
				}
				PlayerController.UpdateRuby(result.my.gold, sound);
				if (successAct != null)
				{
					successAct(result);
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				if (failedAct != null)
				{
					failedAct();
				}
			}
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// successAct is called with no null check, so callers must pass one. A server error only opens
	/// the dialog, and failedAct is passed straight through as the transport-failure callback.
	/// </summary>
	public void GetUserSetting(Action<UserSettingModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/usersetting/my", delegate(UserSettingModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, failedAct);
	}

	/// <summary>
	/// Same shape as GetUserSetting, for the user's age record.
	/// </summary>
	public void GetUserAge(Action<UserAgeMyModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/userage/my", delegate(UserAgeMyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, failedAct);
	}

	/// <summary>
	/// Unlike the two getters above, a server error also calls failedAct, after the dialog opens.
	/// </summary>
	public void UnlockPurchaseLimit(Action successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/userage/unlocklimit", delegate(EmptyModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct();
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				failedAct();
			}
		}, failedAct);
	}

	/// <summary>
	/// The error code is never checked, so successAct receives any reply that arrives. The flag is
	/// restored after each callback runs.
	/// </summary>
	public void GetRockstarParam(Action<RockstarMasterModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Singleton<HTTPRequest2>.I.RequestAPI("/rockstar/getparameter", delegate(RockstarMasterModel result)
		{
			successAct(result);
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			failedAct();
			m_VisibleConnectingPanel = true;
		});
	}

	public void GetRockstarItem(int rockId, Action<RockstarGetItemModel> successAct, Action failedAct)
	{
		Debug.Log("WebRequest:GetRockstarItem:" + rockId);
		m_VisibleConnectingPanel = true;
		// rockId is sent under the key rock.
		Singleton<HTTPRequest2>.I.RequestAPI("/rockstar/getitem", HTTP.MakePostParams2("rock", rockId.ToString()), delegate(RockstarGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("result:" + result);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, failedAct);
	}

	/// <summary>
	/// Asks for an item on the friend island being visited; targetUser is that friend's id from
	/// FriendIslandController. A server error opens the dialog without calling failedAct. A
	/// transport failure does both, and checks failedAct for null.
	/// </summary>
	public void GetCatfoodItem(string _typeStr, Action<CatfoodGetItemModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/catfood/getitem", HTTP.MakePostParams2("type", _typeStr, "targetUser", FriendIslandController.GetFriendUserId().ToString()), delegate(CatfoodGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// Same flow as GetCatfoodItem. It also sends the level of the player's own island as
	/// userLevel.
	/// </summary>
	public void GetFlowerSeedItem(Action<FlowerSeedGetItemModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/flower/getitem", HTTP.MakePostParams2("targetUser", FriendIslandController.GetFriendUserId().ToString(), "userLevel", FriendIslandController.GetLevelFromMyIsland().ToString()), delegate(FlowerSeedGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// Only the first two states are sent. With fewer than two, onFailed runs at once and no
	/// request is made. For [1, 0, 1] it sends achieve1=1 and achieve2=0, and the third entry is
	/// ignored.
	/// </summary>
	public void setFlowerAchievement(int flowerId, List<int> achieveState, Action<FlowerAchieveServerModel> onSuccess, Action onFailed)
	{
		int count = achieveState.Count;
		if (count >= 2)
		{
			Singleton<HTTPRequest2>.I.RequestAPI("/flower/getachieve", HTTP.MakePostParams2("flowerId", flowerId.ToString(), "achieve1", achieveState[0].ToString(), "achieve2", achieveState[1].ToString()), delegate(FlowerAchieveServerModel result)
			{
				ErrorCode errorCode = result.GetErrorCode();
				if (errorCode == ErrorCode.NON_ERROR)
				{
					// A positive acceptCount refetches the present list before onSuccess runs.
					if (result.acceptCount > 0)
					{
						GetPresentList();
					}
					onSuccess(result);
				}
				else
				{
					onFailed();
				}
			}, delegate
			{
				onFailed();
			});
		}
		else
		{
			onFailed();
		}
	}

	/// <summary>
	/// Same flow as GetCatfoodItem, sending only targetUser.
	/// </summary>
	public void GetFunassyiItem(Action<FunassyiGetItemModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/event/getfunassyiitem", HTTP.MakePostParams2("targetUser", FriendIslandController.GetFriendUserId().ToString()), delegate(FunassyiGetItemModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("itemtype:" + result.type);
				Debug.Log("count:" + result.count);
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// Fetches the assets needed at island start and caches them in PlayerPrefs. On a server error
	/// or a transport failure it falls back to that cache, and _onFailed runs only when the cache
	/// can't supply a model. With isLoadOpening, the opening assets are cached under their own key
	/// and appended to the returned list.
	/// </summary>
	public void GetIsland2MustAssetList(bool isLoadOpening, Action<Island2MustAssetModel> _onSucceed, Action _onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/asset/init-island", delegate(Island2MustAssetModel userAssetList)
		{
			if (!userAssetList.IsError())
			{
				// A fresh model keeps only assetList, so the cached JSON holds nothing else from
				// the reply.
				Island2MustAssetModel island2MustAssetModel = new Island2MustAssetModel();
				island2MustAssetModel.assetList = userAssetList.assetList;
				// Serialized before the opening list is appended below, so the must cache never
				// holds opening entries and a later load can append them exactly once.
				string mustDataJson = JSONSerializer.Serialize(island2MustAssetModel);
				PlayerPrefs.SetString(ISLAND2_MUST_DATA_LIST, mustDataJson);
				if (isLoadOpening)
				{
					Island2MustAssetModel openingAssetModel = new Island2MustAssetModel();
					openingAssetModel.openingList = userAssetList.openingList;
					string openingDataJson = JSONSerializer.Serialize(openingAssetModel);
					PlayerPrefs.SetString(ISLAND2_OPENING_DATA_LIST, openingDataJson);
					// assetList is the reply's own list object, so this AddRange also grows
					// userAssetList.assetList.
					island2MustAssetModel.assetList.AddRange(userAssetList.openingList);
				}
				_onSucceed(island2MustAssetModel);
			}
			else
			{
				Island2MustAssetModel cachedAssetModel = LoadIsland2MustDataFromPrefs(isLoadOpening);
				if (cachedAssetModel != null)
				{
					_onSucceed(cachedAssetModel);
				}
				else
				{
					_onFailed();
				}
			}
		}, delegate
		{
			Island2MustAssetModel island2MustAssetModel = LoadIsland2MustDataFromPrefs(isLoadOpening);
			if (island2MustAssetModel != null)
			{
				_onSucceed(island2MustAssetModel);
			}
			else
			{
				_onFailed();
			}
		}, null, false);
	}

	/// <summary>
	/// Returns null when no must cache exists. It also returns null when opening data is asked for
	/// and the opening cache is empty, so the caller then fails rather than loading without the
	/// opening assets.
	/// </summary>
	private Island2MustAssetModel LoadIsland2MustDataFromPrefs(bool _isOpening)
	{
		string mustDataJson = PlayerPrefs.GetString(ISLAND2_MUST_DATA_LIST);
		if (!string.IsNullOrEmpty(mustDataJson))
		{
			Island2MustAssetModel island2MustAssetModel = JSONSerializer.Deserialize<Island2MustAssetModel>(mustDataJson);
			if (_isOpening)
			{
				string openingDataJson = PlayerPrefs.GetString(ISLAND2_OPENING_DATA_LIST);
				if (!string.IsNullOrEmpty(openingDataJson))
				{
					Island2MustAssetModel openingAssetModel = JSONSerializer.Deserialize<Island2MustAssetModel>(openingDataJson);
					// Only openingList is read from the stored opening model, which was saved
					// holding nothing else.
					island2MustAssetModel.assetList.AddRange(openingAssetModel.openingList);
				}
				else
				{
					island2MustAssetModel = null;
				}
			}
			return island2MustAssetModel;
		}
		return null;
	}

	/// <summary>
	/// Same server-then-cache pattern for the per-island asset list. Only assetList is cached, as a
	/// bare JSON array, and the cache is written after _onSucceed returns.
	/// </summary>
	public void GetIsland2DynamicAssetList(Action<Island2DynamicAssetModel> _onSucceed, Action _onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/asset/island", delegate(Island2DynamicAssetModel userAssetList)
		{
			if (!userAssetList.IsError())
			{
				Island2DynamicAssetModel island2DynamicAssetModel = new Island2DynamicAssetModel();
				island2DynamicAssetModel.assetList = userAssetList.assetList;
				_onSucceed(island2DynamicAssetModel);
				PlayerPrefs.SetString(HTTP.Unity_Version + "/" + ISLAND2_DYNAMIC_DATA_LIST, JSONSerializer.Serialize(island2DynamicAssetModel.assetList));
			}
			else
			{
				Island2DynamicAssetModel island2DynamicAssetModel2 = LoadIsland2DynamicDataFromPrefs();
				if (island2DynamicAssetModel2 != null)
				{
					_onSucceed(island2DynamicAssetModel2);
				}
				else
				{
					_onFailed();
				}
			}
		}, delegate
		{
			Island2DynamicAssetModel island2DynamicAssetModel = LoadIsland2DynamicDataFromPrefs();
			if (island2DynamicAssetModel != null)
			{
				_onSucceed(island2DynamicAssetModel);
			}
			else
			{
				_onFailed();
			}
		}, null, false);
	}

	/// <summary>
	/// Wraps the cached array in a new model. A missing or empty entry gives null.
	/// </summary>
	private Island2DynamicAssetModel LoadIsland2DynamicDataFromPrefs()
	{
		string dynamicDataJson = PlayerPrefs.GetString(HTTP.Unity_Version + "/" + ISLAND2_DYNAMIC_DATA_LIST);
		if (!string.IsNullOrEmpty(dynamicDataJson))
		{
			Island2DynamicAssetModel island2DynamicAssetModel = new Island2DynamicAssetModel();
			island2DynamicAssetModel.assetList = JSONSerializer.Deserialize<List<AssetBundleModel>>(dynamicDataJson);
			return island2DynamicAssetModel;
		}
		return null;
	}

	/// <summary>
	/// successAct gets every error-free reply, whether or not the deposit happened now. Only the
	/// already-deposited case is logged here, so callers must check isDeposit and alreadyDeposit
	/// themselves.
	/// </summary>
	public void DepositAchievemntReward(int id, Action<DepositAchievementModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("id", id.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/achievement/deposit", param, delegate(DepositAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (!result.isDeposit && result.alreadyDeposit)
				{
					Debug.Log("already deposit!");
				}
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				if (failedAct != null)
				{
					failedAct();
				}
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	public void UpdateUserAge(int birthYear, int birthMonth, Action<UserAgeUpdateBirthdayModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		// The day is fixed at 01 and the parts are not zero padded: 2001 and 4 give "2001-4-01".
		Dictionary<string, string> param = HTTP.MakePostParams2("birthday", birthYear + "-" + birthMonth + "-01");
		Singleton<HTTPRequest2>.I.RequestAPI("/userage/updatebirthday", param, delegate(UserAgeUpdateBirthdayModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				successAct(result);
				break;
			// An invalid birth date shows the localized age error in an OK dialog. No caller
			// callback runs for it, or for any other error code.
			case ErrorCode.ERR_USERAGE_INVALID_BIRTH:
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("TUTORIAL_AGE_ERROR"), null, null, false, false);
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error);
				break;
			}
		}, failedAct);
	}

	/// <summary>
	/// Uses the Drarivan GetProducts request rather than HTTPRequest2, with its wait signal off.
	/// When offline, neither callback runs.
	/// </summary>
	public void GetPurchaseItemList(Action<List<Drarivan.Models.PurchaseItemModel>> successAct, Action failedAct)
	{
		if (IsNetwork("Ruby"))
		{
			GetProducts request = new GetProducts();
			request.SetWaitSignal(false);
			request.Request(delegate(Error error, List<Drarivan.Models.PurchaseItemModel> data)
			{
				if (error.hasError)
				{
					failedAct();
				}
				else
				{
					successAct(data);
				}
			});
		}
	}

	/// <summary>
	/// Skipped entirely while on a friend island. It first stops the tutorial for news, then opens
	/// either the login bonus or, when the server adds none, the news dialog. Both dialogs wait in
	/// coroutines until the screen is idle.
	/// </summary>
	public void StartLoginBonus(string debug, bool isResume)
	{
		if (!FriendIslandController.In())
		{
			TutorialLine.StopTutorialByNews = true;
			// With no UI controller the flag is set false instead of copying the panel's
			// visibility.
			if (UIController.sInstance != null)
			{
				m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
			}
			else
			{
				m_VisibleConnectingPanel = false;
			}
			Singleton<HTTPRequest2>.I.RequestAPI("/loginBonus/list", HTTP.MakePostParams2("debug", debug), delegate(LoginBonusModel result)
			{
				// isAdd is read before the error code, so a reply with isAdd false takes the news
				// path whatever its code.
				if (result.isAdd)
				{
					ErrorCode errorCode = result.GetErrorCode();
					if (errorCode == ErrorCode.NON_ERROR)
					{
						StartCoroutine(OpenLogInBonus(result));
					}
					else
					{
						// Clearing both stop flags lets the tutorial go on when the bonus fails.
						TutorialLine.StopTutorial = false;
						TutorialLine.StopTutorialByNews = false;
						UIController.OpenNetworkErrorDialog(result.error);
					}
				}
				else
				{
					// StopTutorialByNews stays set here. OpenNewsDialog clears it when it shows no
					// news.
					StartCoroutine(OpenNewsDialog(result.latestNewsId));
					TutorialLine.StopTutorial = false;
				}
				m_VisibleConnectingPanel = true;
			}, delegate
			{
				// On resume the failure is silent and the tutorial is released. On a fresh start
				// the no-connection dialog waits until the island is up.
				if (!isResume)
				{
					StartCoroutine(OpenNetworkNoConnection("LoginBonus"));
				}
				else
				{
					TutorialLine.StopTutorial = false;
					TutorialLine.StopTutorialByNews = false;
				}
				m_VisibleConnectingPanel = true;
			});
		}
	}

	/// <summary>
	/// Sends the ids already accepted on this device and passes the returned box to both present
	/// dialog setters before successAct. Nothing is sent on a friend island or before UIController
	/// exists, and no callback runs in those cases.
	/// </summary>
	public void GetPresentList(Action<PresentListModel> successAct = null, Action failedAct = null)
	{
		if (FriendIslandController.In() || UIController.sInstance == null)
		{
			return;
		}
		m_VisibleConnectingPanel = true;
		string acceptedIds = string.Empty;
		// Builds a comma list: ids 5, 9 and 12 give "5,9,12", and no ids give an empty string.
		foreach (long presentId in PlayerController.GetPresentIds())
		{
			acceptedIds = acceptedIds + presentId + ",";
		}
		acceptedIds = acceptedIds.TrimEnd(',');
		Singleton<HTTPRequest2>.I.RequestAPI("/present/list", HTTP.MakePostParams2("acceptedIds", acceptedIds), delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentData(result, false);
				UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentInfo(result);
				if (successAct != null)
				{
					successAct(result);
				}
			}
			else
			{
				// On a server error, as on a transport failure, the present indicator is cleared
				// and the window goes back to DEFAULT.
				UIController.OpenNetworkErrorDialog(result.error);
				PlayerController.I.HasPresent = false;
				UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);
			}
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			m_VisibleConnectingPanel = true;
			PlayerController.I.HasPresent = false;
			UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);
		});
	}

	/// <summary>
	/// ids is sent as given. Failures show a dialog and call nothing back.
	/// </summary>
	public void AcceptPresent(string ids, Action<PresentListModel> successAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/present/accept", HTTP.MakePostParams2("ids", ids), delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// When the reply carries a message, an OK dialog shows it with failureAct passed along, and
	/// successAct still runs right after. A server error only opens the error dialog; a transport
	/// failure also calls failureAct.
	/// </summary>
	public void InputSerialCode(int campaignId, string serialCode, Action successAct, Action failureAct)
	{
		m_VisibleConnectingPanel = true;
		Debug.Log("campaignId:" + campaignId + " serialCode:" + serialCode);
		Dictionary<string, string> param = HTTP.MakePostParams2("id", campaignId.ToString(), "code", serialCode.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/serial/input", param, delegate(PresentListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (result.message != null)
				{
					UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, failureAct, null, true, false);
				}
				successAct();
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			failureAct();
		});
	}

	public void FriendQuickPermit(int targetUserId, int friendType, Action<FriendQuickPermitModel> successAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/quickpermit", HTTP.MakePostParams2("targetUserId", targetUserId.ToString(), "friendType", friendType.ToString()), delegate(FriendQuickPermitModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				// A refused invitation is dropped, and the matching menu closes after the error, so it
				// does not open again.
				LINEMatching.ClearPartnerLineToken();
				UIController.OpenNetworkErrorDialog(result.error, () => UIController.CloseDialog("DialogLineMatchingMenu", null));
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// lat and lon go through double.ToString, so their text follows the current culture. onSuccess
	/// runs after any server reply, errors included, but not after a transport failure.
	/// </summary>
	public void createGeoHash(double lat, double lon, string hash, Action<GeoCreateFriendModel> onSuccess = null)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("lat", lat.ToString(), "lon", lon.ToString(), "hash", hash);
		Singleton<HTTPRequest2>.I.RequestAPI("/geo/createfriend", param, delegate(GeoCreateFriendModel result)
		{
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				if (result.success)
				{
					Debug.Log("(success)/geo/createfriend");
				}
				else
				{
					Debug.Log("createGeoHash faild");
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
			if (onSuccess != null)
			{
				onSuccess(result);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Same request shape as createGeoHash. Each friend found is logged with id, name and level
	/// before onSuccess gets the whole reply.
	/// </summary>
	public void searchGeoHash(double lat, double lon, string hash, Action<GeoSearchFriendModel> onSuccess = null)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("lat", lat.ToString(), "lon", lon.ToString(), "hash", hash);
		Singleton<HTTPRequest2>.I.RequestAPI("/geo/searchfriend", param, delegate(GeoSearchFriendModel result)
		{
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				if (result.userList != null)
				{
					using (List<FriendListInfoModel>.Enumerator enumerator = result.userList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							FriendListInfoModel friend = enumerator.Current;
							Debug.Log("<Color=#00ffff>userId:" + friend.friendDetail.userId + " name:" + friend.friendDetail.name + " level:" + friend.friendDetail.lv + "</Color>");
						}
					}
				}
				else
				{
					Debug.Log("user not found!");
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
			if (onSuccess != null)
			{
				onSuccess(result);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// A server error calls failedAct after the dialog opens. A transport failure only shows the
	/// dialog.
	/// </summary>
	public void FriendRemove(int targetUserId, Action<FriendRemoveModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/remove", HTTP.MakePostParams2("targetUserId", targetUserId.ToString()), delegate(FriendRemoveModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				failedAct();
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// When the reply carries a message, that message is shown and successAct is not called.
	/// errorFailedAct gets the error reply before the error dialog opens. failedAct runs only for a
	/// transport failure.
	/// </summary>
	public void FriendFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("targetUserId", targetUserId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/follow", param, delegate(FriendFollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (result.message != null)
				{
					UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, null, null, true, false);
				}
				else
				{
					successAct(result);
				}
			}
			else
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Same as FriendFollow, without the message case.
	/// </summary>
	public void FriendUnfollow(int targetUserId, Action<FriendUnfollowModel> successAct, Action<FriendUnfollowModel> errorFailedAct = null, Action failedAct = null)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("targetUserId", targetUserId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/unfollow", param, delegate(FriendUnfollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Same shape as FriendUnfollow, against /friend/forcefollow.
	/// </summary>
	public void FriendForceFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("targetUserId", targetUserId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/forcefollow", param, delegate(FriendFollowModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				if (errorFailedAct != null)
				{
					errorFailedAct(result);
				}
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Both levels default to -1 and are then sent as "-1".
	/// </summary>
	public void GetFriendFollowList(Action<FriendFollowListModel> successAct, Action failedAct, int shopLevel = -1, int extendFieldLevel = -1)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("shopLevel", shopLevel.ToString(), "extendFieldLevel", extendFieldLevel.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/followlist", param, delegate(FriendFollowListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (successAct != null)
				{
					successAct(result);
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				if (failedAct != null)
				{
					failedAct();
				}
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// offset and limit are sent as text as given. failedAct is optional on both failure paths.
	/// </summary>
	public void GetFriendFollowerList(int offset, int limit, Action<FriendFollowerListModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("offset", offset.ToString(), "limit", limit.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/friend/followerlist", param, delegate(FriendFollowerListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				if (failedAct != null)
				{
					failedAct();
				}
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	public void GetRecommendUserList(int limit, Action<RecommendUserListModel> successAct, Action failedAct)
	{
		m_VisibleConnectingPanel = true;
		Dictionary<string, string> param = HTTP.MakePostParams2("limit", limit.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/recommenduser/list", param, delegate(RecommendUserListModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				successAct(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
				if (failedAct != null)
				{
					failedAct();
				}
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// Both callbacks are empty, so the reply is ignored.
	/// </summary>
	public void ErrorCookie()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/debug/errorcookie", delegate
		{
		}, delegate
		{
		});
	}

	/// <summary>
	/// Sets the flag false for the request. Any server reply sets it true and hides the connecting
	/// panel, and isOpen false hides the error dialog. A transport failure with isOpen false runs
	/// nothing, so the flag stays false.
	/// </summary>
	public void GetAdvancedStatus(Action<AdvancedModel> onSuccessd, bool isOpen = true)
	{
		m_VisibleConnectingPanel = false;
		Singleton<HTTPRequest2>.I.RequestAPI("/advanced/checkstatus", delegate(AdvancedModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				m_VisibleConnectingPanel = true;
				if (onSuccessd != null)
				{
					onSuccessd(result);
				}
			}
			else
			{
				if (isOpen)
				{
					UIController.OpenNetworkErrorDialog(result.error);
				}
				m_VisibleConnectingPanel = true;
			}
			UIController.SetNetworkConnectPanel(false);
		}, delegate
		{
			if (isOpen)
			{
				UIController.OpenNetworkErrorDialog();
				Debug.LogError("SaveBackup. Request Error");
				m_VisibleConnectingPanel = true;
				UIController.SetNetworkConnectPanel(false);
			}
		});
	}

	/// <summary>
	/// The flag goes back to true on success and on a transport failure. On a server error only the
	/// dialog opens and the flag stays false.
	/// </summary>
	public void CheckAdvancedAccount(Action<RegisterModel> successd)
	{
		m_VisibleConnectingPanel = false;
		Singleton<HTTPRequest2>.I.RequestAPI("/advanced/checkrecommendstatus", delegate(RegisterModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				m_VisibleConnectingPanel = true;
				if (successd != null)
				{
					successd(result);
				}
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			Debug.LogError("SaveBackup. Request Error");
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// No callback reaches the caller. The outcome is shown only in dialogs, with the localized
	/// confirmation on success.
	/// </summary>
	public void ChangeAdvancedPassWord(string oldpassword, string newpassword, string renewpassword)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("currentPassword", oldpassword, "newPassword", newpassword, "newPasswordConfirm", renewpassword);
		Singleton<HTTPRequest2>.I.RequestAPI("/advanced/changepassword", param, delegate(AdvancedModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS"), null, null, false, false));
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			Debug.LogError("SaveBackup. Request Error");
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Stores the island in PlayerController before onSuccess runs. With isBackground, errors are
	/// silent and onFailed never runs; otherwise onFailed is handed to the error dialog.
	/// </summary>
	public void GetMyIsland(Action<FriendMyIslandModel> onSuccess, Action onFailed, bool isBackground = false)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/myisland", delegate(FriendMyIslandModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("success");
				PlayerController.sInstance.m_MyIslandInfo = result.myIsland;
				onSuccess(result);
			}
			else if (!isBackground)
			{
				UIController.OpenNetworkErrorDialog(result.error, onFailed);
			}
		}, delegate
		{
			if (!isBackground)
			{
				UIController.OpenNetworkErrorDialog(null, onFailed);
			}
		});
	}

	/// <summary>
	/// A reply with success false shows a generic network error. An already-registered island runs
	/// the same name-updated coroutine through the error dialog's callback, but does not refetch
	/// presents.
	/// </summary>
	public void SetIslandName(string name, string shopLevel, string extendFieldLevel)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/create", HTTP.MakePostParams2("name", name, "shopLevel", shopLevel, "extendFieldLevel", extendFieldLevel), delegate(FriendIslandCreateModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				if (result.success)
				{
					StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
					sInstance.GetPresentList();
				}
				else
				{
					UIController.OpenNetworkErrorDialog();
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_ALREADY_REGISTERED:
				UIController.OpenNetworkErrorDialog(result.error, delegate
				{
					StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
				});
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error);
				break;
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// Sends only the deco type. A lack-of-gold reply sets LostRuby to rubyCount minus the server's
	/// gold, so 100 and 60 give 40. The fireworks mission count goes up by one after any server
	/// reply, errors included.
	/// </summary>
	public void SetIslandDeco(int decoType, string time, int rubyCount)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/setislanddeco", HTTP.MakePostParams2("islandDecoType", decoType.ToString()), delegate(FriendSetIslandDecoModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				StartCoroutine(PreviewIslandDeco.OnSuccessSetIslandDeco());
				// my can be absent; the ruby count is updated only when it is present.
				if (result.my != null)
				{
					PlayerController.UpdateRuby(result.my.gold, true);
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_LACK_GOLD:
			{
				Dictionary<string, int> param = new Dictionary<string, int>
				{
					{
						"LostRuby",
						rubyCount - result.my.gold
					}
				};
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, param);
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
				break;
			}
			default:
				UIController.OpenNetworkErrorDialog(result.error, delegate
				{
					StartCoroutine(PreviewIslandDeco.OnFailedSetIslandDeco());
				});
				break;
			}
			MissionController.I.AddCount(MissionType.FIREWORKS, 1, decoType);
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	public void ChangeIslandName(string name)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/changename", HTTP.MakePostParams2("name", name), delegate(FriendChangeNameModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// A success refreshes the visited island's details from the reply. A repeated like shows a
	/// caution bubble beside the like button instead of an error dialog.
	/// </summary>
	public void AddLikeCount(int friendUserId, Action onSuccess = null)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/addlike", HTTP.MakePostParams2("friendUserId", friendUserId.ToString()), delegate(FriendAddLikeCountModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				FriendIslandController.SetFriendIslandDetail(result.friendIsland.friendDetail);
				if (onSuccess != null)
				{
					onSuccess();
				}
				break;
			case ErrorCode.ERR_FRIENDISLAND_ALREADY_LIKE:
				TouchController.sInstance.CreateUICaution(UIController.sInstance.m_LikeButton.transform, GameString.GetString("LIKE_LIMIT_NYANKO_TEXT"), new Color(0.11f, 0.32f, 0.36f, 1f), new Vector3(-70f, 50f, 0f));
				break;
			default:
				UIController.OpenNetworkErrorDialog(result.error);
				break;
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	/// <summary>
	/// onFailed runs only through the error dialog's callback, for server errors and transport
	/// failures alike.
	/// </summary>
	public void GetFriendIslandData(int friendUserId, Action<FriendIslandFromUserIdModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/getfriendislandinformation", HTTP.MakePostParams2("friendUserId", friendUserId.ToString()), delegate(FriendIslandFromUserIdModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				Debug.Log("success");
				onSuccess(result);
			}
			else
			{
				UIController.OpenNetworkErrorDialog(result.error, onFailed);
			}
		}, delegate
		{
			UIController.OpenNetworkErrorDialog(null, onFailed);
		});
	}

	/// <summary>
	/// Restores a whole save from the server. The save text must parse as SaveDataModel; only then
	/// is it written to savedata and savedata_backup, the first-active flag set and the prefs
	/// flushed. A parse exception is caught, so a bad save ends in onFailure with the reply's error
	/// list, the same as an error code.
	/// </summary>
	public void LoadIslandDataOld(string userId, Action onSuccess, Action<List<string>> onFailure)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/getisland", HTTP.MakePostParams2("id", userId), delegate(FriendIslandGetIslandModel result)
		{
			bool restored = false;
			if (result.GetErrorCode() == ErrorCode.NON_ERROR)
			{
				try
				{
					SaveDataModel saveDataModel = JSONSerializer.Deserialize<SaveDataModel>(result.saveData);
					if (saveDataModel == null)
					{
						throw new Exception("Savedata Parse Error!");
					}
					PlayerPrefs.SetString("savedata", result.saveData);
					PlayerPrefs.SetString("savedata_backup", result.saveData);
					PrefsAccessor.SetFirstActive(true);
					PlayerPrefs.Save();
					restored = true;
				}
				catch (Exception)
				{
				}
			}
			if (restored)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else if (onFailure != null)
			{
				onFailure(result.error);
			}
		}, delegate
		{
			onFailure(null);
		});
	}

	/// <summary>
	/// An empty id sends nothing and runs neither callback. The reply is passed on without its
	/// error code being checked.
	/// </summary>
	public void LoadFriendIslandDataPartial(string _userId, Action<FriendIslandPartialModel> _onSuccess, Action _onFailure)
	{
		if (!string.IsNullOrEmpty(_userId))
		{
			Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/getfriendislanddivided", HTTP.MakePostParams2("id", _userId), delegate(FriendIslandPartialModel result)
			{
				if (_onSuccess != null)
				{
					_onSuccess(result);
				}
			}, delegate
			{
				if (_onFailure != null)
				{
					_onFailure();
				}
			});
		}
	}

	/// <summary>
	/// Same as LoadFriendIslandDataPartial, for the whole island.
	/// </summary>
	public void LoadFriendIslandData(string _userId, Action<FriendIslandGetIslandModel> _onSuccess, Action _onFailure)
	{
		if (!string.IsNullOrEmpty(_userId))
		{
			Singleton<HTTPRequest2>.I.RequestAPI("/friendisland/getfriendisland", HTTP.MakePostParams2("id", _userId), delegate(FriendIslandGetIslandModel result)
			{
				if (_onSuccess != null)
				{
					_onSuccess(result);
				}
			}, delegate
			{
				if (_onFailure != null)
				{
					_onFailure();
				}
			});
		}
	}

	public void SetCustomerAchievement(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK rank, Action<CustomerAchievementModel> onSuccess, Action onFailed)
	{
		// The server rank is one above the enum value: 0 goes as "1" and 2 as "3".
		int serverRank = (int)(rank + 1);
		Singleton<HTTPRequest2>.I.RequestAPI("/customer/getachieve", HTTP.MakePostParams2("customerId", ((int)customerId).ToString(), "rank", serverRank.ToString()), delegate(CustomerAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (result.acceptCount > 0)
				{
					GetPresentList();
				}
				onSuccess(result);
			}
			else
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
		});
	}

	/// <summary>
	/// All three achievement states are sent. Presents are refetched when acceptCount is positive.
	/// </summary>
	public void setFishingAchievement(int fishId, FishingModel.FishRecord record, Action<FishingAchievementModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("fishId", fishId.ToString(), "achieve1", record.achieve1_state.ToString(), "achieve2", record.achieve2_state.ToString(), "achieve3", record.achieve3_state.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/fishing/getachieve", param, delegate(FishingAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (result.acceptCount > 0)
				{
					GetPresentList();
				}
				onSuccess(result);
			}
			else
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
		});
	}

	/// <summary>
	/// Sends the event result, then compares the server's count of presents already given with the
	/// local count. When the server's count is higher, the present list is refetched and the local
	/// count raised to match: 2 locally and 3 on the server gives one refetch and a stored 3. On
	/// errors the dialog closes first and the error opens once it has closed.
	/// </summary>
	public void setFishingEventParameters(DialogBase dialog, int versionId, int length, int count, Action<FishingEventModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("version", versionId.ToString(), "length", length.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/fishing/seteventparam", param, delegate(FishingEventModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				// The event number is checked from versionId before the counts are compared, after
				// onSuccess has run.
				FishingController.CheckFishingEventNumber(result.versionId);
				int getPresentNum = FishingController.GetGetPresentNum();
				if (getPresentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList();
					FishingController.UpdateGetPresentNum(result.alreadyGotPresentNum);
				}
			}
			else
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error);
				});
			}
		}, delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
		});
	}

	/// <summary>
	/// Same pattern as setFishingEventParameters, with the local count kept in
	/// FlowerPointEventController's save data.
	/// </summary>
	public void setFlowerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<FlowerPointEventRecvModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("key", key, "point", point.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/flower/seteventparam", param, delegate(FlowerPointEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				if (FlowerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList();
					FlowerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
				}
			}
			else
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error);
				});
			}
		}, delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
		});
	}

	/// <summary>
	/// Same pattern again, with the count kept in ExplorerPointEventController's save data.
	/// </summary>
	public void setExplorerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<ExplorerPointEventRecvModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("key", key, "point", point.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/explorer/seteventparam", param, delegate(ExplorerPointEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
				if (ExplorerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
				{
					sInstance.GetPresentList();
					ExplorerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
				}
			}
			else
			{
				onFailed();
				UIController.CloseDialog(dialog.name, delegate
				{
					UIController.OpenNetworkErrorDialog(result.error);
				});
			}
		}, delegate
		{
			onFailed();
			UIController.CloseDialog(dialog.name, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
		});
	}

	/// <summary>
	/// The present list is refetched once for each entry with a positive alreadyGotPresentNum, so
	/// two such entries make two requests. That loop runs only when onSuccess is given.
	/// </summary>
	public void setOrderCountEventParameters(string jsonData, Action<OrderCountEventRecvModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("json", jsonData);
		Singleton<HTTPRequest2>.I.RequestAPI("/ordercountevent/seteventparam", param, delegate(OrderCountEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
					foreach (OrderCountEventRecvModel.CountedEventRecvModel item in result.countedEventList)
					{
						if (item.alreadyGotPresentNum > 0)
						{
							sInstance.GetPresentList();
						}
					}
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
			UIController.OpenNetworkErrorDialog();
		});
	}

	public void setEventFishDictionaryData(string eventName, string saveData, Action<EventFishDictionaryRecvModel> onSuccess, Action onFailed)
	{
		// Sends the player's own user id as uid, along with the event name and the save text.
		Dictionary<string, string> param = HTTP.MakePostParams2("eventName", eventName, "saveData", saveData, "uid", PlayerController.GetUserId().ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/fishing/setsavedata", param, delegate(EventFishDictionaryRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		});
	}

	/// <summary>
	/// Event version of setFishingAchievement; eventName is its only extra field.
	/// </summary>
	public void setEventFishingAchievement(string eventName, int fishId, FishingModel.FishRecord record, Action<FishingAchievementModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("eventName", eventName, "fishId", fishId.ToString(), "achieve1", record.achieve1_state.ToString(), "achieve2", record.achieve2_state.ToString(), "achieve3", record.achieve3_state.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/fishing/geteventachieve", param, delegate(FishingAchievementModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (result.acceptCount > 0)
				{
					GetPresentList();
				}
				onSuccess(result);
			}
			else
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
		});
	}

	/// <summary>
	/// For each received entry, a positive newPresentCount refetches presents and hasAchieved turns
	/// on the event board and its balloon. Both checks run only when onSuccess is given.
	/// </summary>
	public void SetItemGetCountEventParameters(string jsonData, Action<ItemGetCountEventRecvModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("json", jsonData, "userId", PlayerController.GetUserId().ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/itemgetcountevent/seteventparam", param, delegate(ItemGetCountEventRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
					foreach (ItemGetCountEventRecvModel.RecvDetailModel item in result.recevedList)
					{
						if (0 < item.newPresentCount)
						{
							sInstance.GetPresentList();
						}
						if (item.hasAchieved)
						{
							EventObjectsController.I.EnableBoardAction();
							EventObjectsController.I.ShowBalloon();
						}
					}
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
		});
	}

	/// <summary>
	/// Sends the player's own id as userId along with the event id and the point JSON.
	/// </summary>
	public void ScoreEventSendPoint(int scoreEventId, string jsonData, Action<ScoreEventAddPointRecvModel> onSuccess, Action onFailed)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("scoreEventId", scoreEventId.ToString(), "json", jsonData, "userId", PlayerController.GetUserId().ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/scoreevent/addpoint", param, delegate(ScoreEventAddPointRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			onFailed();
		});
	}

	public void RascalHasEvolved(Action<RascalHasEvolvedRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/rascalevent/hasevolved", delegate(RascalHasEvolvedRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		});
	}

	/// <summary>
	/// onFailed is optional here and is checked for null on both failure paths.
	/// </summary>
	public void DecoHasEvolved(int scoreEventId, Action<DecoHasEvolvedRecvModel> onSuccess, Action onFailed = null)
	{
		Dictionary<string, string> param = HTTP.MakePostParams2("scoreEventId", scoreEventId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/evolveevent/hasevolved", param, delegate(DecoHasEvolvedRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else if (onFailed != null)
			{
				onFailed();
			}
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
		});
	}

	public void TwitterDeposit(Action<TwitterDepositModel> successAct, Action alreadyDepositAct, Action failedAct = null)
	{
		m_VisibleConnectingPanel = true;
		Singleton<HTTPRequest2>.I.RequestAPI("/sns/twitterdeposit", delegate(TwitterDepositModel result)
		{
			switch (result.GetErrorCode())
			{
			case ErrorCode.ERR_SNS_TWITTER_ALREADY_DEPOSIT:
				alreadyDepositAct();
				break;
			case ErrorCode.ERR_SNS_TWITTER_OUT_OF_TERM:
				alreadyDepositAct();
				break;
			default:
				// Every unlisted error code goes to failedAct, when one is given. Out-of-term is
				// treated like an already-claimed deposit.
				if (failedAct != null)
				{
					failedAct();
				}
				break;
			case ErrorCode.NON_ERROR:
				successAct(result);
				break;
			}
		}, delegate
		{
			if (failedAct != null)
			{
				failedAct();
			}
		});
	}

	/// <summary>
	/// A server error calls onFailed and then logs the error. A transport failure does the same
	/// with a plain message.
	/// </summary>
	public void GetFunctionNote(Action<FunctionNoteRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/function/getfunctionnote", delegate(FunctionNoteRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else
			{
				onFailed();
				Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
		}, delegate
		{
			onFailed();
			Debug.Log("@@@ WebRequest Failed");
		});
	}

	public void GetTutorialSkipNote(Action<TutorialSkipNoteRecvModel> onSuccess, Action onFailed)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/tutorialskip/getskipnote", delegate(TutorialSkipNoteRecvModel result)
		{
			ErrorCode errorCode = result.GetErrorCode();
			if (errorCode == ErrorCode.NON_ERROR)
			{
				if (onSuccess != null)
				{
					onSuccess(result);
				}
			}
			else
			{
				onFailed();
				Debug.Log("@@@ WebRequest Failed. " + result.error);
			}
		}, delegate
		{
			onFailed();
			Debug.Log("@@@ WebRequest Failed");
		});
	}

	/// <summary>
	/// Polls once a frame until no touch is in progress, touches are allowed, no dialog is in
	/// front, boot is over and the player is not on a friend island. The model goes to the dialog
	/// before it opens, and the present list is refetched and any returned gold applied with sound.
	/// </summary>
	public IEnumerator OpenLogInBonus(LoginBonusModel result)
	{
		while (true)
		{
			if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In())
			{
				UIController.GetDialog<LoginBonusDialog>("DialogLoginBonus").m_LoginBonusModel = result;
				sInstance.GetPresentList();
				UIController.OpenDialog("DialogLoginBonus");
				if (result.my != null)
				{
					PlayerController.UpdateRuby(result.my.gold, true);
				}
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Waits until the island is up and the screen is idle (a start's login bonus fails on the title), then resets the
	/// gift indicator and shows the dialog.
	/// </summary>
	public IEnumerator OpenNetworkNoConnection(string type)
	{
		while (true)
		{
			if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene)
			{
				PlayerController.I.HasPresent = false;
				UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);
				UIController.OpenNetworkNoConnection(type);
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Lets callers without their own coroutine host start the news check.
	/// </summary>
	public void OpenNewsDialogCoroutine(int newsId)
	{
		StartCoroutine(OpenNewsDialog(newsId));
	}

	/// <summary>
	/// Shows news only when newsId is newer than the stored id and the player is above level 1. The
	/// id is stored first, so the same news opens once. Stored 7, newsId 8 and level 3 open the
	/// news; otherwise StopTutorialByNews is released.
	/// </summary>
	public IEnumerator OpenNewsDialog(int newsId)
	{
		while (true)
		{
			if (!FriendIslandController.In() && !TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In())
			{
				if (newsId > PlayerController.GetLatestNewsId() && PlayerController.GetLevel() > 1)
				{
					PlayerController.SetLatestNewsId(newsId);
					UIController.sInstance.OpenNewsDialog();
				}
				else
				{
					TutorialLine.StopTutorialByNews = false;
				}
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Runs only after the SearchSeed tutorial. Every seed in FlowerSeedList is counted, zero
	/// counts included.
	/// </summary>
	public void SendSeedCounts()
	{
		if (TutorialController.IsTutorialEnd("SearchSeed"))
		{
			List<Pair<ItemList, int>> seedCounts = new List<Pair<ItemList, int>>();
			foreach (ItemList flowerSeed in FlowerBedSettingsUtil.I.FlowerSeedList)
			{
				seedCounts.Add(new Pair<ItemList, int>(flowerSeed, PlayerController.GetItemCount(flowerSeed)));
			}
			sInstance.SendSeedCountsActionLog(seedCounts);
		}
	}

	public void SendEventCurrencyStatus(int eventId, int itemId, int count, int totalCount)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("eventId", eventId.ToString(), "itemId", itemId.ToString(), "count", count.ToString(), "totalCount", totalCount.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI("/event/eventcurrencystatus", param, delegate(EventCurrencyStatusModel result)
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendReport(string _data)
	{
		// Reports go out with the flag false, and both callbacks set it back to true.
		m_VisibleConnectingPanel = false;
		Dictionary<string, string> param = HTTP.MakePostParams2("data", _data);
		Singleton<HTTPRequest2>.I.RequestAPI("/report/nyanko", param, delegate(LogModel LogModel)
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// The action logs below share one shape: the flag copies the connecting panel's visibility,
	/// the reply is ignored, and both callbacks set the flag back to true.
	/// </summary>
	public void sendUserLevelUpActionLog()
	{
		int level = PlayerController.GetLevel();
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("level", level.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/userlevelup", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendGetMoneyActionLog(int money, string getMoneyType, string eventType = "none")
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("money", money.ToString(), "getMoneyType", getMoneyType, "eventType", eventType);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getmoney", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendUseMoneyActionLog(int money, string useMoneyType)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("money", money.ToString(), "useMoneyType", useMoneyType);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/usemoney", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// A PushStart request with its wait signal off. Both the error and the result are ignored.
	/// </summary>
	public void sendPushStartActionLog()
	{
		PushStart request = new PushStart();
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n)
		{
		});
	}

	public void sendGoBackgroundActionLog(int sessionTime)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("sessionTime", sessionTime.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/gobackground", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendViewFriendIslandActionLog(int targetUserId, int fireworksType)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("targetUserId", targetUserId.ToString(), "fireworksType", fireworksType.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/viewfriendisland", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendRockStarActionLog(int itemId, int count)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/rockstardeposit", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendSkiptimeActionLog(string itemType, string itemName, string facility, int count, string useRuby)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("type", itemType, "itemName", itemName, "facility", facility, "count", count.ToString(), "useRuby", useRuby);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/skiptimeitem", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendAddFacillityCountActionLog(string facility, int facilityCount, string useRuby)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("facility", facility, "facilityCount", facilityCount.ToString(), "useRuby", useRuby);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/addfacilitycount", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendPlayFishingActionLog(bool isWin, string fishName, string rodName, string lureName, long playTime, int fishingLevel)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		// result is "1" for a win and "0" otherwise.
		Dictionary<string, string> param = HTTP.MakePostParams2("result", (!isWin) ? "0" : "1", "fish", fishName, "rod", rodName, "lure", lureName, "playTime", playTime.ToString(), "fishingLevel", fishingLevel.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playfishing", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendFishingLevelUpActionLog(int level)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("level", level.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/fishinglevelup", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendGetEventCurrencyActionLog(int eventId, int count, EventCurrencyType type = EventCurrencyType.NONE)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("eventId", eventId.ToString(), "count", count.ToString(), "type", type.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/geteventcurrency", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendUseEventCurrencyActionLog(int eventId, int itemId, int count, int totalCount)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("eventId", eventId.ToString(), "itemId", itemId.ToString(), "count", count.ToString(), "totalCount", totalCount.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/useeventcurrency", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendTapButterflyActionLog(int itemId, int count)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbutterfly", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendTapMoleActionLog(int itemId, int count)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapmole", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Pairs are written as (item number,count), joined by commas and using the enum's integer
	/// value. Items 3 and 7 with counts 2 and 1 give "(3,2),(7,1)"; an empty list gives an empty
	/// string.
	/// </summary>
	public void sendTapBigMoleActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
				.Append(getItems[i].Value)
				.Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("getItems", stringBuilder.ToString(), "tapCount", tapCount.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigmole", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendTapCrabActionLog(int itemId, int count)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapcrab", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same pair format as sendTapBigMoleActionLog.
	/// </summary>
	public void sendTapBigCrabActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
				.Append(getItems[i].Value)
				.Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("getItems", stringBuilder.ToString(), "tapCount", tapCount.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigcrab", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same pair format, without a tap count.
	/// </summary>
	public void sendGetItemByOrderActionLog(List<Pair<ItemList, int>> getItems)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < getItems.Count; i++)
		{
			stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
				.Append(getItems[i].Value)
				.Append(")");
			if (i != getItems.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("getItems", stringBuilder.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getitembyorder", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same pair format, built from the counts that SendSeedCounts gathers.
	/// </summary>
	public void SendSeedCountsActionLog(List<Pair<ItemList, int>> seeds)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < seeds.Count; i++)
		{
			stringBuilder.Append("(").Append((int)seeds[i].Key).Append(",")
				.Append(seeds[i].Value)
				.Append(")");
			if (i != seeds.Count - 1)
			{
				stringBuilder.Append(",");
			}
		}
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("seedCounts", stringBuilder.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/seedcounts", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Unlike the tap logs, keys here are written by enum name, not number, in the dictionary's key
	/// order. The flag is not set before the request; it is only set back to true afterwards.
	/// </summary>
	public void sendExplorerActionLog(Dictionary<ItemList, int> getItems, ItemList useItem, int amount, int rubyCount)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string getItemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count(); i++)
		{
			getItemsText = getItemsText + "(" + itemKeys[i] + "," + getItems[itemKeys[i]] + ")";
			if (i != itemKeys.Count() - 1)
			{
				getItemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playexploring", HTTP.MakePostParams2("getItems", getItemsText, "useTool", useItem.ToString(), "toolAmount", amount.ToString(), "rubyCount", rubyCount.ToString()), delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same name-based pair format as sendExplorerActionLog, sent with the event point.
	/// </summary>
	public void sendExplorerPointEventActionLog(Dictionary<ItemList, int> getItems, int point)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string getItemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count(); i++)
		{
			getItemsText = getItemsText + "(" + itemKeys[i] + "," + getItems[itemKeys[i]] + ")";
			if (i != itemKeys.Count() - 1)
			{
				getItemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/explorerpointevent", HTTP.MakePostParams2("point", point.ToString(), "getItems", getItemsText), delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// Same name-based pair format. The boat and route are also sent by name.
	/// </summary>
	public void sendFisheryActionLog(int fishingLevel, ItemList useBoat, ItemList useRoute, Dictionary<ItemList, int> getItems)
	{
		ItemList[] itemKeys = new ItemList[getItems.Keys.Count];
		getItems.Keys.CopyTo(itemKeys, 0);
		string getItemsText = string.Empty;
		for (int i = 0; i < itemKeys.Count(); i++)
		{
			getItemsText = getItemsText + "(" + itemKeys[i] + "," + getItems[itemKeys[i]] + ")";
			if (i != itemKeys.Count() - 1)
			{
				getItemsText += ",";
			}
		}
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playfishery", HTTP.MakePostParams2("fishingLevel", fishingLevel.ToString(), "useBoat", useBoat.ToString(), "useRoute", useRoute.ToString(), "getItems", getItemsText), delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendGetCatCoinActionLog(int coin, string type)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("coin", coin.ToString(), "type", type);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getcatcoin", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendUseCatCoinActionLog(int coin, string type)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("coin", coin.ToString(), "type", type);
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/usecatcoin", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendMoveIslandActionLog(int inIslandId, int toIslandId)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("in", inIslandId.ToString(), "to", toIslandId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/moveisland", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendLoadIslandActionLog(int islandId)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		Dictionary<string, string> param = HTTP.MakePostParams2("id", islandId.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/loadisland", param, delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	public void sendActionLog(string api, string dataJson)
	{
		// island is "1" on the first map and "2" otherwise.
		Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/save", HTTP.MakePostParams2("name", api, "island", (!PlayerController.I.IsFirstMap()) ? "2" : "1", "data", dataJson), delegate
		{
			m_VisibleConnectingPanel = true;
		}, delegate
		{
			m_VisibleConnectingPanel = true;
		});
	}

	/// <summary>
	/// The fishing level is 0 while no FishingController exists. On failure MissionController falls
	/// back to its static mission state before _onFailed; on success the board is stored before
	/// _onSuccess.
	/// </summary>
	public void ReqGetMissions(Bits facilities, APISuccess<ChallengeBoardModel> _onSuccess = null, Action<Error> _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		GetMissions request = new GetMissions(playerLv, fishingLv, facilities);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				MissionController.I.UpdateStaticMissionState();
				if (_onFailed != null)
				{
					_onFailed(error);
				}
			}
			else
			{
				MissionController.I.SetServerParam(data);
				if (_onSuccess != null)
				{
					_onSuccess(data);
				}
			}
		});
	}

	/// <summary>
	/// Same flow as ReqGetMissions, also sending the given mission models.
	/// </summary>
	public void ReqUpdateMissions(IEnumerable<MissionModel> models, Bits facilities, APISuccess<ChallengeBoardModel> _onSuccess = null, Action<Error> _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		UpdateMissions request = new UpdateMissions(models, playerLv, fishingLv, facilities);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				MissionController.I.UpdateStaticMissionState();
				if (_onFailed != null)
				{
					_onFailed(error);
				}
			}
			else
			{
				MissionController.I.SetServerParam(data);
				if (_onSuccess != null)
				{
					_onSuccess(data);
				}
			}
		});
	}

	/// <summary>
	/// When the board's title id is above the current mission level, the level-up jingle and dialog
	/// follow the accept dialog through its callback. The board is stored after the dialogs are
	/// opened, so the comparison uses the old level.
	/// </summary>
	private void AfterCompleteMission(MissionModel model, ChallengeBoardModel data)
	{
		if (data.title.id > MissionController.I.GetLevel())
		{
			UIController.OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType.Accept, model, delegate
			{
				EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.FishGet);
				UIController.OpenMissionLevelUpDialog(data.title.id, data.title.text);
			});
		}
		else
		{
			UIController.OpenMissionAcceptDialog(MissionAcceptDialog.AcceptType.Accept, model);
		}
		MissionController.I.SetServerParam(data);
	}

	/// <summary>
	/// After the error dialog's callback, the board is fetched again with the same facilities.
	/// </summary>
	private void ErrorCompleteMission(Bits facilities, Error error)
	{
		UIController.OpenErrorDialogByNetwork(error, delegate
		{
			ReqGetMissions(facilities);
		});
	}

	/// <summary>
	/// Does nothing, and calls nothing back, while the mission function is locked. Event missions
	/// split on isSocial, and an unknown category throws.
	/// </summary>
	public void ReqCompleteMission(Bits facilities, MissionModel model, Action _onSuccess = null, Action _onFailed = null)
	{
		if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
		{
			return;
		}
		switch (model.category)
		{
		case MissionModel.Category.DEFAULT:
			ReqCompleteLevelMission(facilities, model, _onSuccess, _onFailed);
			break;
		case MissionModel.Category.DAILY:
			ReqCompleteDailyMission(facilities, model, _onSuccess, _onFailed);
			break;
		case MissionModel.Category.EVENT:
			if (model.isSocial)
			{
				ReqCompleteSocialMission(facilities, model, _onSuccess, _onFailed);
			}
			else
			{
				ReqCompleteEventMission(facilities, model, _onSuccess, _onFailed);
			}
			break;
		default:
			throw new Exception("Unknown Category.");
		}
	}

	/// <summary>
	/// The four completers differ only in their request class. Each sends errors through
	/// ErrorCompleteMission and successes through AfterCompleteMission before calling the caller's
	/// callback.
	/// </summary>
	public void ReqCompleteLevelMission(Bits facilities, MissionModel model, Action _onSuccess = null, Action _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		CompleteLevelMission request = new CompleteLevelMission(playerLv, fishingLv, facilities, model);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				ErrorCompleteMission(facilities, error);
				if (_onFailed != null)
				{
					_onFailed();
				}
			}
			else
			{
				AfterCompleteMission(model, data);
				if (_onSuccess != null)
				{
					_onSuccess();
				}
			}
		});
	}

	public void ReqCompleteDailyMission(Bits facilities, MissionModel model, Action _onSuccess = null, Action _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		CompleteDailyMission request = new CompleteDailyMission(playerLv, fishingLv, facilities, model);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				ErrorCompleteMission(facilities, error);
				if (_onFailed != null)
				{
					_onFailed();
				}
			}
			else
			{
				AfterCompleteMission(model, data);
				if (_onSuccess != null)
				{
					_onSuccess();
				}
			}
		});
	}

	public void ReqCompleteEventMission(Bits facilities, MissionModel model, Action _onSuccess = null, Action _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		CompleteEventMission request = new CompleteEventMission(playerLv, fishingLv, facilities, model);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				ErrorCompleteMission(facilities, error);
				if (_onFailed != null)
				{
					_onFailed();
				}
			}
			else
			{
				AfterCompleteMission(model, data);
				if (_onSuccess != null)
				{
					_onSuccess();
				}
			}
		});
	}

	public void ReqCompleteSocialMission(Bits facilities, MissionModel model, Action _onSuccess = null, Action _onFailed = null)
	{
		int playerLv = PlayerController.sInstance.m_Level;
		int fishingLv = (!(FishingController.sInstance != null)) ? 0 : FishingController.sInstance.m_FishingLevel;
		CompleteSocialMission request = new CompleteSocialMission(playerLv, fishingLv, facilities, model);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ChallengeBoardModel data)
		{
			if (error.hasError)
			{
				ErrorCompleteMission(facilities, error);
				if (_onFailed != null)
				{
					_onFailed();
				}
			}
			else
			{
				AfterCompleteMission(model, data);
				if (_onSuccess != null)
				{
					_onSuccess();
				}
			}
		});
	}

	/// <summary>
	/// Both callbacks are optional; a missing one makes that outcome silent.
	/// </summary>
	public void ReqGetArchivedMissions(APISuccess<List<Drarivan.Models.MissionModel>> _onSuccess = null, Action<Error> _onFailed = null)
	{
		GetArchivedMissions request = new GetArchivedMissions();
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, List<Drarivan.Models.MissionModel> data)
		{
			if (error.hasError)
			{
				if (_onFailed != null)
				{
					_onFailed(error);
				}
			}
			else if (_onSuccess != null)
			{
				_onSuccess(data);
			}
		});
	}

	/// <summary>
	/// Passes the caller's callbacks straight to HTTPRequest2, with no error-code handling here.
	/// </summary>
	public void startUpgradeBuilding(UpgradeEventTargetData target, APISuccess<UpgradeEventUpgradeResModel> onSuccess, Action onFail)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UpgradeEventUpgradeResModel>("/user-event-upgrade/start", HTTP.MakePostParams2("eventUpgradeItemId", target.id.ToString()), onSuccess, onFail);
	}

	public void finishUpgradeBuilding(UpgradeEventModel target, APISuccess<UpgradeEventUpgradeResModel> onSuccess, Action onFail)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UpgradeEventUpgradeResModel>("/user-event-upgrade/complete", HTTP.MakePostParams2("eventUpgradeItemId", target.upgradeEventItemId.ToString()), onSuccess, onFail);
	}

	public void maintenanceSaveData(UserBackupModel backup, APISuccess<UserMaintenance> onSuccess, Action onFail)
	{
		// islands is serialized to JSON, while common is sent as the text already held.
		Dictionary<string, string> param = HTTP.MakePostParams2("common", backup.common, "islands", JSONSerializer.Serialize(backup.islands));
		Singleton<HTTPRequest2>.I.RequestAPI("/user-maintenance/execute", param, onSuccess, onFail);
	}

	public void complateMaintenance(APISuccess<EmptyModel> onSuccess, Action onFail)
	{
		Singleton<HTTPRequest2>.I.RequestAPI("/user-maintenance/complete", onSuccess, onFail);
	}

	/// <summary>
	/// The flag copies the connecting panel's visibility and is set back to true after either
	/// outcome.
	/// </summary>
	public void ReqTravelerCare(int id, UserTravelerActionTypeModel type, APISuccess<Null> _onSuccess, Action _onFailed)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		ReceiveTravelerAction request = new ReceiveTravelerAction(id, type);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed();
			}
			else
			{
				_onSuccess(n);
			}
			m_VisibleConnectingPanel = true;
		});
	}

	public void ReqTravelerSetSign(UserTravelerActionTypeModel type, APISuccess<Null> _onSuccess, Action _onFailed)
	{
		m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
		AssignTravelerAction request = new AssignTravelerAction(type);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed();
			}
			else
			{
				_onSuccess(n);
			}
			m_VisibleConnectingPanel = true;
		});
	}

	public void ReqFavoriteMail(long mailID, APISuccess<Null> _onSuccess, Action<Error> _onFailed)
	{
		LockTravelerMail request = new LockTravelerMail(mailID);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(n);
			}
		});
	}

	public void ReqUnfavoriteMail(long mailID, APISuccess<Null> _onSuccess, Action<Error> _onFailed)
	{
		UnLockTravelerMail request = new UnLockTravelerMail(mailID);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(n);
			}
		});
	}

	public void ReqTravelerDeparture(int time, ItemList _head, ItemList _body, Color _col, APISuccess<Null> _onSuccess, Action<Error> _onFailed)
	{
		// The request takes the colour before the head and body items.
		DepartTraveler request = new DepartTraveler(time, _col, _head, _body);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, Null n)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(n);
			}
		});
	}

	public void ReqTravelerGetPresent(APISuccess<UserTravelerModel> _onSuccess, Action<Error> _onFailed)
	{
		ReturnTraveler request = new ReturnTraveler();
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, UserTravelerModel data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	public void ReqTravelerGood(long id, APISuccess<List<ItemRewardModel>> _onSuccess, Action<Error> _onFailed)
	{
		GoodTraveler request = new GoodTraveler((int)id);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, List<ItemRewardModel> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(data);
			}
		});
	}

	public void ReqUpdateTravelerRewards(APISuccess<List<RewardModel>> _onSuccess, Action<Error> _onFailed)
	{
		RewardTravelerBook request = new RewardTravelerBook();
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, List<RewardModel> rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	public void ReqTravelerReward(ItemList item, int count, APISuccess<RewardModel> _onSuccess, Action<Error> _onFailed)
	{
		RewardTravelerBookAchievement request = new RewardTravelerBookAchievement(item, count);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ItemRewardModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	public void ReqTravelerRewardList(APISuccess<TravelerBookItemAchievementModel> _onSuccess, Action<Error> _onFailed)
	{
		GetTravelerBookAchievement request = new GetTravelerBookAchievement();
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, TravelerBookItemAchievementModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	public void ReqExchange(int _tradeID, List<ExchangeItem.ItemData> _srcItem, APISuccess<ExchangeRewardModel> _onSuccess, Action<Error> _onFailed)
	{
		ExchangeReward request = new ExchangeReward(_tradeID, _srcItem);
		request.SetWaitSignal(false);
		request.Request(delegate(Error error, ExchangeRewardModel rewards, Dictionary<string, string> data)
		{
			if (error.hasError)
			{
				_onFailed(error);
			}
			else
			{
				_onSuccess(rewards);
			}
		});
	}

	private static void SendLog(string _condition, string _stackTrace, LogType _type)
	{
		// Reports only exceptions, and only while logEnabled holds. Two known engine messages are
		// skipped by prefix, and so is any condition equal to the last one sent: three identical
		// exceptions in a row make one report, but A, B, A make three.
		if (logEnabled && _type == LogType.Exception && !_condition.StartsWith("There are no audio listeners") && !_condition.StartsWith("Font size and style overrides are only supported") && !(_condition == s_BeforeSendLog))
		{
			s_BeforeSendLog = _condition;
			StringBuilder stringBuilder = new StringBuilder(_condition);
			// The condition and stack trace are joined by a newline into the report text.
			stringBuilder.Append(Environment.NewLine).Append(_stackTrace);
			string data = stringBuilder.ToString();
			sInstance.sendReport(data);
		}
	}

	/// <summary>
	/// Runs with retry, passing the trailing arguments to RequestWithRetry as given. On success the
	/// traveler is set up from the reply when one is present and the hide-and-seek events are
	/// updated. On failure both are cleared, and the traveler is set up with false, before onFailed
	/// runs.
	/// </summary>
	public static void Refresh(Action onSuccess, Action onFailed)
	{
		Drarivan.Models.Apis.Refresh request = new Drarivan.Models.Apis.Refresh();
		request.SetWaitSignal(false);
		request.RequestWithRetry(delegate(Error error, Drarivan.Models.Apis.Responses.Refresh refresh)
		{
			if (!error.hasError)
			{
				if (refresh.traveler != null)
				{
					ServerParamManager.I.SetParamTraveler(refresh.traveler);
					ServerParamManager.I.SetupTraveler(true);
				}
				EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(refresh.hideSeeks);
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				ServerParamManager.I.SetParamTraveler(null);
				ServerParamManager.I.SetupTraveler(false);
				EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(null);
				if (onFailed != null)
				{
					onFailed();
				}
			}
		}, 3, 0, 30);
	}
}
