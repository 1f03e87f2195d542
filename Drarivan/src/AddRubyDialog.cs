/*
 * Shows a shop dialog with six purchasable packs and checks the buyer's age, monthly spending cap
 * and optional password before handing the payment to the native layer. SetItemList puts every
 * label into a loading state and requests the item list. Its success callback stores the list in
 * m_ItemList and calls SetViewModel, which fills the labels and only then plays the open animation
 * and starts the particle emitters. Releasing an item button runs a callback chain: PurchaseItem,
 * then GetUserAge, then GetUserSetting, then CheckAgeLimit, which ends in the birth dialog, a
 * limit message, or CheckPassword and the static Purchase. Until the list arrives, m_ItemList is
 * empty, so item presses stop in PurchaseItem.
 */
using Drarivan.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AddRubyDialog : DialogBase
{
	/// <summary>
	/// Passed as the third argument to Native.RequestPurchase in Purchase.
	/// </summary>
	public const string PURCHASE_URL = "jp.brarovik.nyankoprivatechannel/purchase";

	/// <summary>
	/// Nothing in this class assigns this; Purchase looks the dialog up through
	/// UIController.GetDialog instead.
	/// </summary>
	public static AddRubyDialog sInstance;

	/// <summary>
	/// The six price labels are filled in order from model[0] to model[5] by SetViewModel.
	/// </summary>
	public TextMeshHelper m_Item01NedanFont;

	public TextMeshHelper m_Item02NedanFont;

	public TextMeshHelper m_Item03NedanFont;

	public TextMeshHelper m_Item04NedanFont;

	public TextMeshHelper m_Item05NedanFont;

	public TextMeshHelper m_Item06NedanFont;

	/// <summary>
	/// Amount labels, indexed like the item list; each one moves to AMOUNT_WITHDES_POS when its
	/// item has a description.
	/// </summary>
	[SerializeField]
	private List<TextMeshHelper> m_ItemAmountFontList;

	/// <summary>
	/// Description labels stay hidden until SetViewModel finds a non-empty description for that
	/// slot.
	/// </summary>
	[SerializeField]
	private List<TextMeshHelper> m_ItemDescriptionFontList;

	/// <summary>
	/// SetItemList hides the three help-page buttons whenever the language is not Japanese.
	/// </summary>
	public GameObject m_RubyButton;

	public GameObject m_ShikinButton;

	public GameObject m_TokuteiButton;

	public TextMeshHelper m_TitleText;

	/// <summary>
	/// Overlay shown by SetProtectActive once the native layer accepts a purchase request.
	/// </summary>
	public GameObject m_PanalProtect2;

	private List<Drarivan.Models.PurchaseItemModel> m_ItemList;

	/// <summary>
	/// Divides yen figures in the non-Japanese limit message; integer division truncates, so with a
	/// rate of 100 a cap of 5050 shows as 50.
	/// </summary>
	private int m_exchangeRate;

	private bool FirstCheck;

	/// <summary>
	/// Shown in every price and amount label until the server list arrives.
	/// </summary>
	private string m_LoadingText = "---";

	/// <summary>
	/// Amount labels sit at y -77 with no description and move up to y -50 when a description is
	/// shown.
	/// </summary>
	private static Vector3 AMOUNT_DEFAULT_POS = new Vector3(0f, -77f, -2f);

	private static Vector3 AMOUNT_WITHDES_POS = new Vector3(0f, -50f, -2f);

	private static int MAX_ITEM_COUNT = 6;

	/// <summary>
	/// Shows a failed list request as a network error and then FinishClose deactivates the dialog,
	/// so the dialog never animates open.
	/// </summary>
	public void SetItemList()
	{
		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			if (this.m_RubyButton != null)
			{
				this.m_RubyButton.SetActive(false);
			}
			if (this.m_ShikinButton != null)
			{
				this.m_ShikinButton.SetActive(false);
			}
			if (this.m_TokuteiButton != null)
			{
				this.m_TokuteiButton.SetActive(false);
			}
		}
		// Sets the native host and session token from CookieManager before the restore call that
		// follows.
		NetworkNative.setHost();
		NetworkNative.setSidToken(Singleton<CookieManager>.I.MainToken);
		Native.RestorePurchasedItem(false);
		this.m_TitleText.SetTextByKeyString("RUBYSHOP", true, string.Empty);
		this.m_Item01NedanFont.text = this.m_LoadingText;
		this.m_Item02NedanFont.text = this.m_LoadingText;
		this.m_Item03NedanFont.text = this.m_LoadingText;
		this.m_Item04NedanFont.text = this.m_LoadingText;
		this.m_Item05NedanFont.text = this.m_LoadingText;
		this.m_Item06NedanFont.text = this.m_LoadingText;
		for (int i = 0; i < this.m_ItemAmountFontList.Count; i++)
		{
			this.m_ItemAmountFontList[i].transform.localPosition = AddRubyDialog.AMOUNT_DEFAULT_POS;
			this.m_ItemAmountFontList[i].text = this.m_LoadingText;
		}
		for (int j = 0; j < this.m_ItemDescriptionFontList.Count; j++)
		{
			this.m_ItemDescriptionFontList[j].gameObject.SetActive(false);
		}
		// Reset before the request so that a press during loading hits the empty-list check in
		// PurchaseItem.
		this.m_ItemList = new List<Drarivan.Models.PurchaseItemModel>();
		WebRequest.sInstance.GetPurchaseItemList(delegate(List<Drarivan.Models.PurchaseItemModel> results)
		{
			this.m_ItemList = results;
			this.SetViewModel(results);
		}, delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
			this.FinishClose();
		});
		WebRequest.sInstance.GetUserData(null, null, false);
		Native.RestorePurchasedItem(false);
	}

	/// <summary>
	/// Reads indices 0 to 5 directly, so the list needs at least six entries. Each price label
	/// becomes the localized DENOMINATION string followed by the price, e.g. "X" and 120 give
	/// "X120".
	/// </summary>
	public void SetViewModel(List<Drarivan.Models.PurchaseItemModel> model)
	{
		if (Property.LanguageIndex == Property.LANGUAGES.JP)
		{
			this.m_Item01NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[0].price.ToString();
			this.m_Item02NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[1].price.ToString();
			this.m_Item03NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[2].price.ToString();
			this.m_Item04NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[3].price.ToString();
			this.m_Item05NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[4].price.ToString();
			this.m_Item06NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[5].price.ToString();
		}
		else
		{
			this.m_Item01NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[0].price.ToString();
			this.m_Item02NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[1].price.ToString();
			this.m_Item03NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[2].price.ToString();
			this.m_Item04NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[3].price.ToString();
			this.m_Item05NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[4].price.ToString();
			this.m_Item06NedanFont.text = GameString.GetString("DENOMINATION", false, true) + model[5].price.ToString();
		}
		for (int i = 0; i < AddRubyDialog.MAX_ITEM_COUNT; i++)
		{
			if (i < model.Count)
			{
				this.m_ItemAmountFontList[i].text = model[i].gold.ToString();
			}
			// An empty description keeps the amount at its default position and hides the label;
			// any other text shows it and lifts the amount.
			if (string.Empty == model[i].description)
			{
				this.m_ItemAmountFontList[i].transform.localPosition = AddRubyDialog.AMOUNT_DEFAULT_POS;
				this.m_ItemDescriptionFontList[i].gameObject.SetActive(false);
			}
			else
			{
				this.m_ItemAmountFontList[i].transform.localPosition = AddRubyDialog.AMOUNT_WITHDES_POS;
				this.m_ItemDescriptionFontList[i].gameObject.SetActive(true);
				this.m_ItemDescriptionFontList[i].text = model[i].description;
			}
		}
		// The animation starts here rather than in Open, so the dialog appears only after its
		// labels are filled.
		base.PlayOpenAnimation("OpenDialog", this);
		this.SwitchEmmitter(true, base.transform);
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		base.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// Stops the emitters before deactivating; this also runs when the list request fails.
	/// </summary>
	protected override void FinishClose()
	{
		this.SwitchEmmitter(false, base.transform);
		base.gameObject.SetActive(false);
	}

	public void SwitchEmmitterReset()
	{
		this.SwitchEmmitter(false, base.transform);
	}

	/// <summary>
	/// Walks the whole hierarchy below parent depth-first and sets emit on every ParticleEmitter it
	/// finds; parent itself is not checked.
	/// </summary>
	private void SwitchEmmitter(bool visible, Transform parent)
	{
		foreach (Transform child in parent)
		{
			ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
			if (emitter != null)
			{
				emitter.emit = visible;
			}
			this.SwitchEmmitter(visible, child);
		}
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	/// <summary>
	/// Dispatches on the pressed GameObject's name, and names not listed do nothing. Item buttons
	/// 01 to 06 log a page view and map to indexes 0 to 5.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name == null)
		{
			return;
		}
		switch (name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			break;
		case "Button_item01":
			Native.TrackPageView("/RubyShop/item01");
			this.PurchaseItem(0);
			break;
		case "Button_item02":
			Native.TrackPageView("/RubyShop/item02");
			this.PurchaseItem(1);
			break;
		case "Button_item03":
			Native.TrackPageView("/RubyShop/item03");
			this.PurchaseItem(2);
			break;
		case "Button_item04":
			Native.TrackPageView("/RubyShop/item04");
			this.PurchaseItem(3);
			break;
		case "Button_item05":
			Native.TrackPageView("/RubyShop/item05");
			this.PurchaseItem(4);
			break;
		case "Button_item06":
			Native.TrackPageView("/RubyShop/item06");
			this.PurchaseItem(5);
			break;
		case "TokuteiButton":
			Native.TrackPageView("/Ruby/commercialtransactions");
			UIController.OpenWebView("/help/commercialtransactions");
			break;
		case "ShikinButton":
			Native.TrackPageView("/Ruby/paymenthelp");
			UIController.OpenWebView("/help/paymenthelp");
			break;
		case "RubyButton":
			Native.TrackPageView("/Ruby/termsgold");
			UIController.OpenWebView("/help/termsgold");
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Logs and returns if the list is empty or the index is past its end; with four items, index 5
	/// stops here. The chosen model is captured before any network call.
	/// </summary>
	private void PurchaseItem(int itemIndex)
	{
		if (this.m_ItemList.Count <= 0)
		{
			Debug.Log("ItemList is null");
			return;
		}
		if (this.m_ItemList.Count <= itemIndex)
		{
			Debug.Log("ItemList out of range");
			return;
		}
		Drarivan.Models.PurchaseItemModel model = this.m_ItemList[itemIndex];
		// Each step runs in the previous request's success callback. Any failure shows the network
		// error dialog and ends the chain.
		WebRequest.sInstance.GetUserAge(delegate(UserAgeMyModel result)
		{
			this.GetUserSettingModel(result, model);
		}, delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		});
	}

	private void GetUserSettingModel(UserAgeMyModel userAge, Drarivan.Models.PurchaseItemModel item)
	{
		WebRequest.sInstance.GetUserSetting(delegate(UserSettingModel result)
		{
			this.CheckAgeLimit(result, userAge, item);
		}, delegate
		{
			UIController.OpenNetworkErrorDialog(null, null);
		});
	}

	/// <summary>
	/// An age of "notset" opens the birth dialog, behind a password when safety is "on". A set age
	/// with charge false shows the child-lock message. Otherwise the spending cap is checked, then
	/// the password.
	/// </summary>
	private void CheckAgeLimit(UserSettingModel setting, UserAgeMyModel userAge, Drarivan.Models.PurchaseItemModel item)
	{
		if (userAge == null || userAge.ageLimit == null)
		{
			Debug.Log("UserAge is null");
			return;
		}
		if (userAge.ageLimit.name.CompareTo("notset") == 0)
		{
			if (setting.setting.safety.CompareTo("on") == 0)
			{
				Debug.Log("aaa");
				UIController.OpenPasswordDialog(delegate
				{
					this.OpneBirthDialog();
				});
				return;
			}
			this.OpneBirthDialog();
			return;
		}
		else
		{
			if (!userAge.ageLimit.charge)
			{
				UIController.OpenOkDialogStartCoroutine(GameString.GetString("AGELIMIT_SHOP_TITLE", false, true), GameString.GetString("CHILD_LOCK", false, true), null, null, false, false);
				return;
			}
			if (!this.CheckAgeLimit(userAge, item))
			{
				return;
			}
			this.CheckPassword(setting, item);
			return;
		}
	}

	public void OpneBirthDialog()
	{
		UIController.OpenDialog("DialogBirth", null);
	}

	/// <summary>
	/// Returns true when the price fits the monthly cap, which is unlockLimitYen if unlockLimit is
	/// set and ageLimit.chargeLimit otherwise. For a cap of 5000, 4500 spent and a price of 1000,
	/// 5500 exceeds 5000, so the purchase is blocked and 500 is reported as remaining. With 5000
	/// already spent, the adult or teen text is picked by fromAge 20.
	/// </summary>
	private bool CheckAgeLimit(UserAgeMyModel userAge, Drarivan.Models.PurchaseItemModel item)
	{
		int num = (!userAge.unlockLimit) ? userAge.ageLimit.chargeLimit : userAge.unlockLimitYen;
		if (num < userAge.thisMonthYen + item.price)
		{
			string empty = string.Empty;
			if (Property.LanguageIndex == Property.LANGUAGES.JP)
			{
				empty = string.Format(GameString.GetString("STOPPER_SHOP_BODY", false, true), num.ToString());
				if (userAge.thisMonthYen < num)
				{
					int num2 = num - userAge.thisMonthYen;
					empty = empty + "\n" + string.Format(GameString.GetString("PURCHASE_OVER_BODY", false, true), num2.ToString());
				}
				else if (num <= userAge.thisMonthYen)
				{
					if (20 <= userAge.ageLimit.fromAge)
					{
						empty = empty + "\n" + GameString.GetString("PURCHASE_OVER_BODY_ADULT", false, true);
					}
					else
					{
						empty = empty + "\n" + GameString.GetString("PURCHASE_OVER_BODY_TEEN", false, true);
					}
				}
				// For Japanese, a user aged 20 or over without an unlock gets the hard protection
				// dialog carrying unlockLimitYen instead of the OK dialog.
				if (!userAge.unlockLimit && 20 <= userAge.ageLimit.fromAge)
				{
					UIController.OpenHardProtectionDialog(empty, userAge.unlockLimitYen);
					return false;
				}
				UIController.OpenOkDialogStartCoroutine(null, empty, null, null, false, false);
			}
			else
			{
				empty = string.Format(GameString.GetString("STOPPER_SHOP_BODY", false, true), (num / this.m_exchangeRate).ToString());
				if (userAge.thisMonthYen < num)
				{
					int num3 = (num - userAge.thisMonthYen) / this.m_exchangeRate;
					empty += string.Format(GameString.GetString("PURCHASE_OVER_BODY", false, true), num3.ToString());
				}
				else if (num <= userAge.thisMonthYen)
				{
					if (20 <= userAge.ageLimit.fromAge)
					{
						empty += GameString.GetString("PURCHASE_OVER_BODY_ADULT", false, true);
					}
					else
					{
						empty += GameString.GetString("PURCHASE_OVER_BODY_TEEN", false, true);
					}
				}
				UIController.OpenOkDialogStartCoroutine(null, empty, null, null, true, false);
			}
			// The page-view path records this month's total and the price, e.g.
			// "/UpperLimit/4500/1000".
			Native.TrackPageView("/UpperLimit/" + userAge.thisMonthYen.ToString() + "/" + item.price.ToString());
			return false;
		}
		return true;
	}

	/// <summary>
	/// When safety is "on", Purchase runs only from the password dialog's callback.
	/// </summary>
	private void CheckPassword(UserSettingModel model, Drarivan.Models.PurchaseItemModel item)
	{
		if (model.setting.safety.CompareTo("on") == 0)
		{
			UIController.OpenPasswordDialog(delegate
			{
				AddRubyDialog.Purchase(item);
			});
			return;
		}
		AddRubyDialog.Purchase(item);
	}

	/// <summary>
	/// Removes the bundle identifier prefix to get the short product id; with bundle "a.b",
	/// "a.b.ruby1" becomes "ruby1". Both the short and the full id go to the native request.
	/// </summary>
	public static void Purchase(Drarivan.Models.PurchaseItemModel item)
	{
		string text = item.productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		Debug.Log(text);
		Debug.Log(item.productId);
		Debug.Log(AddRubyDialog.PURCHASE_URL);
		text = item.productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		// The protect panel is shown only when the native layer returns true. Because the method
		// is static, it finds the open dialog by the name "DialogAddRuby".
		if (Native.RequestPurchase(text, item.productId, AddRubyDialog.PURCHASE_URL))
		{
			AddRubyDialog dialog = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
			if (dialog != null)
			{
				dialog.SetProtectActive(true);
			}
		}
	}

	public void SetProtectActive(bool value)
	{
		this.m_PanalProtect2.SetActive(value);
	}
}
