// The start, start area: the settings dialog with the account transfer dialogs, the present box, the login bonus, the news and the serial code dialogs, the boot scene's UI root and the ship's animation.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	// Dialogs that open over another one sit nearer the camera, so that a press hits their buttons first.
	static readonly Vector3 OVER_DIALOG = new Vector3(0f, 0f, -2f);

	static partial void RegisterStart()
	{
		// The server's tables: the login-bonus sheet and the serial codes (item by name, as ItemList writes it).
		s_Server.loginBonus = DataRows("loginbonus").Select(r => Fill(new GameServer.LoginBonusDay { itemId = ItemId(r) }, r)).ToList();
		s_Server.serialCodes = DataRows("serialcodes").Select(r => Fill(new GameServer.SerialCode { itemId = ItemId(r) }, r)).ToList();
		Dialog<ConfigDialog>("DialogConfig", BuildConfig, "CloseButton", "BackButton",
			"TopGroup/SEButton", "TopGroup/BGMButton", "TopGroup/PushButton", "TopGroup/StopperButton", "TopGroup/SecurityButton", "TopGroup/SNSButton",
			"TopGroup/UseButton", "TopGroup/RubyButton", "TopGroup/PrivacyButton", "TopGroup/TokuteiButton", "TopGroup/ShikinButton", "TopGroup/HelpButton",
			"TopGroup/LicenseButton", "TopGroup/ItemizeButton", "TopGroup/PresentBoxButton", "TopGroup/SerialButton", "TopGroup/AdvancedButton", "TopGroup/AchievementButton",
			"TopGroupUS/SEButton", "TopGroupUS/BGMButton", "TopGroupUS/PushButton", "TopGroupUS/PresentBoxButton", "TopGroupUS/AdvancedButton",
			"SecurityGroup/SetPasswordGroup/NewPassword", "SecurityGroup/SetPasswordGroup/ConfirmPassword", "SecurityGroup/SetPasswordGroup/SetPasswordButton",
			"SecurityGroup/InputPasswordGroup/InputPassword", "SecurityGroup/InputPasswordGroup/OKButton");
		Dialog<AdvancedDialog>("DialogAdvanced", BuildAdvanced, "CloseButton", "First/NyankoEntryButton", "First/GoogleEntryButton", "Encourage/EncourageEntryButton",
			"NyankoEntry/MailInputButton", "NyankoEntry/PassWordInputButton", "NyankoEntry/RePassWordInputButton", "NyankoEntry/QuestionButton",
			"NyankoEntry/Questions/Question1", "NyankoEntry/Questions/Question2", "NyankoEntry/Questions/Question3", "NyankoEntry/Questions/Question4",
			"NyankoEntry/QuestionAnswerInputButton", "NyankoEntry/EntryButton", "NyankoRegistered/ChangePasswordButton", "NyankoRegistered/ChangeSecretQuestionButton",
			"ChangePassword/OldPassWordInputButton", "ChangePassword/NewPassWordInputButton", "ChangePassword/ChangePasswordRePassWordInputButton", "ChangePassword/RegistrerPassWordButton");
		Dialog<ModelChangeDialog>("DialogModelChange", BuildModelChange, "CloseButton", "First/MailButton", "Mail/MailInputButton", "Mail/PassWordInputButton",
			"Mail/LoginButton", "Mail/InquiryButton", "Forget/MailForgetInputButton", "Forget/QuestionForgetButton",
			"Forget/Questions/Question1", "Forget/Questions/Question2", "Forget/Questions/Question3", "Forget/Questions/Question4",
			"Forget/QuestionAnswerForgetInputButton", "Forget/SendMailButton");
		Dialog<PresentBoxDialog>("DialogPresentBox", BuildPresentBox, "Present1", "Present2", "Present3", "Present4", "AcceptMultiple", "PageNext", "PagePrev", "CloseButton");
		// Filled before it opens, so it is kept awake (open dialogs come forward, in front of its button).
		Dialog<PresentGetDialog>("DialogPresentGet", null, "CloseButton");
		Dialog<LoginBonusDialog>("DialogLoginBonus", BuildLoginBonus, "CloseButton", "Star");
		// The stars the news dialog throws as it opens and closes.
		EngineLoop.RegisterResource("Prefabs/DialogNewsStarParticles", () => new GameObject("DialogNewsStarParticles", typeof(ParticleSystem)));
		Dialog<NewsDialog>("DialogNews", d => d.m_WebViewViewportLandscape = new MarginSet(), "CloseButton");
		Dialog<SerialInputDialog>("DialogSerialInput", d =>
		{
			d.transform.localPosition = OVER_DIALOG;
			d.m_SerialInputButton = Keys(d, "SerialInputButton");
		}, "SerialInputButton", "SendButton", "CloseButton");
	}

	// A dialog's prefab is kept closed: opening it shows it, so until then its buttons take no press.
	static int ItemId(System.Collections.Generic.Dictionary<string, string> row)
	{
		string item;
		if (!row.TryGetValue("item", out item)) return 0;
		row.Remove("item");
		return item.Length == 0 ? 0 : (int)(ItemList)Enum.Parse(typeof(ItemList), item);
	}

	static partial void BuildBootStart()
	{
		// The agreement's UI root, where the dialogs opened over it go (the account transfer's sign-in), with the parts of the
		// common UI the dialog manager finds there; it is found only while the agreement shows.
		var agreement = Object.FindObjectOfType<AgreementDialog>();
		var ui = At(agreement.transform, "UI").transform;
		foreach (var part in new[] { "Ruby", "Money", "CatCoin", "EventCurrency", "UIUpgradeEvent" })
			At(ui, "DefaultUI/" + part);
		// and the dimmed background it lays behind an opening dialog.
		Wire(Add<BackGroundAnimation>("DialogBackGround", ui));
		// The agreement's account transfer button, hidden until /advanced/checkstatus answers open.
		Object.Destroy(agreement.m_AdvancedButton);
		agreement.m_AdvancedButton = Button("AdvancedButton", agreement.transform, new Vector3(0f, 2f, 0f), agreement.gameObject).gameObject;
		agreement.m_AdvancedButton.SetActive(false);
	}

	static partial void BuildIslandStart()
	{
		// The ship's prefab plays its arrival and departure clips.
		var ship = Object.FindObjectOfType<ShipController>();
		if (ship.GetComponent<Animation>() == null) ship.gameObject.AddComponent<Animation>();
	}

	// A text field: its button, the keyboard that opens on it (texts up to 256 characters) and the text it shows.
	static Keyboard Keys(Component dialog, string path)
	{
		var go = At(dialog.transform, path);
		var keyboard = go.AddComponent<Keyboard>();
		keyboard.info = new Keyboard.OpenInfo { text_length_max = 256 };
		Add<TextMesh>("Text", go.transform);
		return keyboard;
	}

	static GameObject Part(Component dialog, string path) { return At(dialog.transform, path); }

	static void BuildConfig(ConfigDialog d)
	{
		d.transform.localPosition = new Vector3(0f, 0f, -1f);
		d.m_TopGroup = Part(d, "TopGroup");
		d.m_TopGroupUS = Part(d, "TopGroupUS");
		d.m_BackButton = Part(d, "BackButton");
		d.m_SecurityGroup = Part(d, "SecurityGroup");
		d.m_SetPasswordGroup = Part(d, "SecurityGroup/SetPasswordGroup");
		d.m_InputPasswordGroup = Part(d, "SecurityGroup/InputPasswordGroup");
		d.m_PresentBoxButton = Part(d, "TopGroup/PresentBoxButton");
		d.m_PresentBoxButtonUS = Part(d, "TopGroupUS/PresentBoxButton");
		d.m_SerialButton = Part(d, "TopGroup/SerialButton");
		d.m_AchievementButton = Part(d, "TopGroup/AchievementButton");
		d.m_AdvancedButton = Part(d, "TopGroup/AdvancedButton");
		d.m_AdvancedButtonUS = Part(d, "TopGroupUS/AdvancedButton");
		// Shown once /advanced/checkstatus answers open.
		d.m_AdvancedButton.SetActive(false);
		d.m_AdvancedButtonUS.SetActive(false);
		d.m_NewPassword = Keys(d, "SecurityGroup/SetPasswordGroup/NewPassword");
		d.m_ConfirmPassword = Keys(d, "SecurityGroup/SetPasswordGroup/ConfirmPassword");
		d.m_InputPassword = Keys(d, "SecurityGroup/InputPasswordGroup/InputPassword");
		Func<string, OnOffButton.ButtonType, OnOffButton> onOff = (path, type) =>
		{
			var button = Part(d, path).AddComponent<OnOffButton>();
			button.m_ButtonType = type;
			return Wire(button);
		};
		d.m_SEButton = onOff("TopGroup/SEButton", OnOffButton.ButtonType.SE);
		d.m_BGMButton = onOff("TopGroup/BGMButton", OnOffButton.ButtonType.BGM);
		d.m_PushButton = onOff("TopGroup/PushButton", OnOffButton.ButtonType.PUSH);
		d.m_StopperButton = onOff("TopGroup/StopperButton", OnOffButton.ButtonType.STOPPER);
		d.m_SecurityButton = onOff("TopGroup/SecurityButton", OnOffButton.ButtonType.SECURITY);
		d.m_SNSButton = onOff("TopGroup/SNSButton", OnOffButton.ButtonType.SNS);
		d.m_SEButtonUS = onOff("TopGroupUS/SEButton", OnOffButton.ButtonType.SE);
		d.m_BGMButtonUS = onOff("TopGroupUS/BGMButton", OnOffButton.ButtonType.BGM);
		d.m_PushButtonUS = onOff("TopGroupUS/PushButton", OnOffButton.ButtonType.PUSH);
	}

	static void BuildAdvanced(AdvancedDialog d)
	{
		d.transform.localPosition = OVER_DIALOG;
		foreach (var part in new[] { "First", "Encourage", "NyankoEntry", "NyankoRegistered", "ChangePassword" })
			Set(d, "m_" + part, Part(d, part));
		d.m_GoogleEntry = Part(d, "GoogleEntry");
		d.m_Questions = Part(d, "NyankoEntry/Questions");
		d.m_Questions.SetActive(false);
		d.m_QuestionButton = Part(d, "NyankoEntry/QuestionButton").AddComponent<exSpriteBorder>();
		foreach (var field in new[] { "MailInputButton", "PassWordInputButton", "RePassWordInputButton", "QuestionAnswerInputButton" })
			Set(d, "m_" + field, Keys(d, "NyankoEntry/" + field));
		foreach (var field in new[] { "OldPassWordInputButton", "NewPassWordInputButton", "ChangePasswordRePassWordInputButton" })
			Set(d, "m_" + field, Keys(d, "ChangePassword/" + field));
	}

	static void BuildModelChange(ModelChangeDialog d)
	{
		d.m_First = Part(d, "First");
		d.m_Mail = Part(d, "Mail");
		d.m_Forget = Part(d, "Forget");
		d.m_Questions = Part(d, "Forget/Questions");
		d.m_Questions.SetActive(false);
		d.m_QuestionButton = Part(d, "Forget/QuestionForgetButton").AddComponent<exSpriteBorder>();
		d.m_MailInputButton = Keys(d, "Mail/MailInputButton");
		d.m_PassWordInputButton = Keys(d, "Mail/PassWordInputButton");
		d.m_ForgetMailInputButton = Keys(d, "Forget/MailForgetInputButton");
		d.m_ForgetQuestionAnswerInputButton = Keys(d, "Forget/QuestionAnswerForgetInputButton");
	}

	// The box's slots (each shows one present: its name, its detail and its icon) and its accept-all and page buttons.
	static void BuildPresentBox(PresentBoxDialog d)
	{
		d.transform.localPosition = OVER_DIALOG;
		d.m_ButtonList = Enumerable.Range(1, 4).Select(i =>
		{
			var slot = Part(d, "Present" + i);
			slot.AddComponent<PresentDetail>();
			Text(At(slot.transform, "PresentName"));
			Text(At(slot.transform, "PresentDetail"));
			var icon = Add<exSprite>("PresentIcon", slot.transform);
			Set(icon, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			icon.gameObject.AddComponent<ItemIconSprite>();
			return slot;
		}).ToArray();
		d.m_AcceptAllButton = Part(d, "AcceptMultiple");
		d.m_PageNextButton = Part(d, "PageNext");
		d.m_PagePrevButton = Part(d, "PagePrev");
	}

	// The bonus sheet: the cat's starting point, the two stamp bases the later days are copied from and the first two days' stamps, each with its
	// day number, its link to the next, its present box and lid, and the item that comes out; the cat, the star and the
	// pop-up that shows today's item.
	static void BuildLoginBonus(LoginBonusDialog d)
	{
		d.m_SheetObject = Part(d, "Sheet");
		foreach (var stamp in new[] { "Base1", "Base2", "Bonus_1", "Bonus_2" })
		{
			var go = Part(d, "Sheet/" + stamp);
			Text(Part(go.transform, "Number"));
			Part(go.transform, "border");
			Part(go.transform, "Present/Futa");
			var item = Add<exSprite>("GetItem", go.transform);
			Set(item, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			item.gameObject.AddComponent<ItemIconSprite>();
			Text(Part(item, "ItemCount"));
			Part(item, "BackLight");
		}
		// Where the cat stands before the first day.
		Part(d, "Sheet/Bonus_0").transform.localPosition = new Vector3(-280f, -120f, -1f);
		d.m_SheetObject.transform.Find("Base1").gameObject.SetActive(false);
		d.m_SheetObject.transform.Find("Base2").gameObject.SetActive(false);
		d.m_SheetObject.transform.Find("Bonus_2").localPosition = new Vector3(280f, -50f, -1f);
		d.m_CloseButton = Part(d, "CloseButton");
		d.m_Cat = Add<exSpriteAnimation>("Cat", d.transform).gameObject;
		d.m_Star = Part(d, "Star");
		d.m_Star.AddComponent<exSpriteAnimation>();
		// The star's camera is the scene's, which the prefab does not hold: none (a camera of its own would stand in the UI).
		Object.DestroyImmediate(Wire(d.m_Star.AddComponent<Star>()).transform.Find("mainCamera").gameObject);
		d.m_ItemDetailPopup = Add<Animation>("ItemDetailPopup", d.transform).gameObject;
		var popup = Add<exSprite>("Item", d.m_ItemDetailPopup.transform);
		Set(popup, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		popup.gameObject.AddComponent<ItemIconSprite>();
		Text(Part(popup, "ItemCount"));
		Text(Part(popup, "ItemName"));
	}
}
