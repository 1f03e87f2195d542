// The start, start area: the settings dialog with the account transfer dialogs, the present box, the login bonus, the news, the serial code, web view, energy saving, no-connection and yes/no dialogs, the agreement's transfer button and terms link and the ship's animation.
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
		s_Server.news = DataRows("news").Select(r => Fill(new GameServer.News(), r)).ToList();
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
		// The settings' pages on the web (terms, help, license ...): the web view it makes as it opens shows the page's address.
		Dialog<WebViewDialog>("DialogWebView", d =>
		{
			d.transform.localPosition = OVER_DIALOG;
			d.m_WebViewViewportLandscape = new MarginSet();
		}, "CloseButton");
		// The title's energy saving: the sound and decoration switches.
		Dialog<SavingDialog>("DialogSaving", d =>
		{
			d.m_SoundButton = OnOff(d, "SoundButton", OnOffButton.ButtonType.SAVING_SOUND);
			d.m_DecoPartsButton = OnOff(d, "DecoPartsButton", OnOffButton.ButtonType.SAVING_DECO);
		}, "SoundButton", "DecoPartsButton", "CloseButton");
		// No connection (a login bonus the server did not answer at the start): its notice and OK.
		Dialog<NetworkNoConnectionDialog>("DialogNetworkNoConnection", null, "OKButton");
		// A question and its yes (ButtonOK) and no (CloseButton), with its message and the buttons' texts.
		Dialog<YesNoDialog>("DialogYesNo", null, "ButtonOK", "CloseButton");
		Dialog<YesNoDialog>("DialogYesNoText", null, "ButtonOK", "CloseButton");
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
		var agreement = Object.FindObjectOfType<AgreementDialog>();
		// The agreement's account transfer button, hidden until /advanced/checkstatus answers open.
		Object.Destroy(agreement.m_AdvancedButton);
		agreement.m_AdvancedButton = Button("AdvancedButton", agreement.transform, new Vector3(0f, 200f, 0f), agreement.gameObject).gameObject;
		agreement.m_AdvancedButton.SetActive(false);
		// The agreement text's link to the terms, under the text.
		Button("AgreementTextButton", agreement.transform, new Vector3(0f, -100f, 0f), agreement.gameObject);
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

	// A switch of a settings dialog, of its kind.
	static OnOffButton OnOff(Component dialog, string path, OnOffButton.ButtonType type)
	{
		var button = At(dialog.transform, path).AddComponent<OnOffButton>();
		button.m_ButtonType = type;
		return Wire(button);
	}

	static void BuildConfig(ConfigDialog d)
	{
		d.transform.localPosition = new Vector3(0f, 0f, -1f);
		d.m_TopGroup = At(d.transform, "TopGroup");
		d.m_TopGroupUS = At(d.transform, "TopGroupUS");
		d.m_BackButton = At(d.transform, "BackButton");
		d.m_SecurityGroup = At(d.transform, "SecurityGroup");
		d.m_SetPasswordGroup = At(d.transform, "SecurityGroup/SetPasswordGroup");
		d.m_InputPasswordGroup = At(d.transform, "SecurityGroup/InputPasswordGroup");
		d.m_PresentBoxButton = At(d.transform, "TopGroup/PresentBoxButton");
		d.m_PresentBoxButtonUS = At(d.transform, "TopGroupUS/PresentBoxButton");
		d.m_SerialButton = At(d.transform, "TopGroup/SerialButton");
		d.m_AchievementButton = At(d.transform, "TopGroup/AchievementButton");
		d.m_AdvancedButton = At(d.transform, "TopGroup/AdvancedButton");
		d.m_AdvancedButtonUS = At(d.transform, "TopGroupUS/AdvancedButton");
		// Shown once /advanced/checkstatus answers open.
		d.m_AdvancedButton.SetActive(false);
		d.m_AdvancedButtonUS.SetActive(false);
		d.m_NewPassword = Keys(d, "SecurityGroup/SetPasswordGroup/NewPassword");
		d.m_ConfirmPassword = Keys(d, "SecurityGroup/SetPasswordGroup/ConfirmPassword");
		d.m_InputPassword = Keys(d, "SecurityGroup/InputPasswordGroup/InputPassword");
		Func<string, OnOffButton.ButtonType, OnOffButton> onOff = (path, type) => OnOff(d, path, type);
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
			Set(d, "m_" + part, At(d.transform, part));
		d.m_GoogleEntry = At(d.transform, "GoogleEntry");
		d.m_Questions = At(d.transform, "NyankoEntry/Questions");
		d.m_Questions.SetActive(false);
		d.m_QuestionButton = At(d.transform, "NyankoEntry/QuestionButton").AddComponent<exSpriteBorder>();
		foreach (var field in new[] { "MailInputButton", "PassWordInputButton", "RePassWordInputButton", "QuestionAnswerInputButton" })
			Set(d, "m_" + field, Keys(d, "NyankoEntry/" + field));
		foreach (var field in new[] { "OldPassWordInputButton", "NewPassWordInputButton", "ChangePasswordRePassWordInputButton" })
			Set(d, "m_" + field, Keys(d, "ChangePassword/" + field));
	}

	static void BuildModelChange(ModelChangeDialog d)
	{
		d.m_First = At(d.transform, "First");
		d.m_Mail = At(d.transform, "Mail");
		d.m_Forget = At(d.transform, "Forget");
		d.m_Questions = At(d.transform, "Forget/Questions");
		d.m_Questions.SetActive(false);
		d.m_QuestionButton = At(d.transform, "Forget/QuestionForgetButton").AddComponent<exSpriteBorder>();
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
			var slot = At(d.transform, "Present" + i);
			slot.AddComponent<PresentDetail>();
			Text(At(slot.transform, "PresentName"));
			Text(At(slot.transform, "PresentDetail"));
			var icon = Add<exSprite>("PresentIcon", slot.transform);
			Set(icon, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			icon.gameObject.AddComponent<ItemIconSprite>();
			return slot;
		}).ToArray();
		d.m_AcceptAllButton = At(d.transform, "AcceptMultiple");
		d.m_PageNextButton = At(d.transform, "PageNext");
		d.m_PagePrevButton = At(d.transform, "PagePrev");
	}

	// The bonus sheet: the cat's starting point, the two stamp bases the later days are copied from and the first two days' stamps, each with its
	// day number, its link to the next, its present box and lid, and the item that comes out; the cat, the star and the
	// pop-up that shows today's item.
	static void BuildLoginBonus(LoginBonusDialog d)
	{
		d.m_SheetObject = At(d.transform, "Sheet");
		foreach (var stamp in new[] { "Base1", "Base2", "Bonus_1", "Bonus_2" })
		{
			var go = At(d.transform, "Sheet/" + stamp);
			Text(At(go.transform, "Number"));
			At(go.transform, "border");
			At(go.transform, "Present/Futa");
			var item = Add<exSprite>("GetItem", go.transform);
			Set(item, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			item.gameObject.AddComponent<ItemIconSprite>();
			Text(At(item.transform, "ItemCount"));
			At(item.transform, "BackLight");
		}
		// Where the cat stands before the first day.
		At(d.transform, "Sheet/Bonus_0").transform.localPosition = new Vector3(-280f, -120f, -1f);
		d.m_SheetObject.transform.Find("Base1").gameObject.SetActive(false);
		d.m_SheetObject.transform.Find("Base2").gameObject.SetActive(false);
		d.m_SheetObject.transform.Find("Bonus_2").localPosition = new Vector3(280f, -50f, -1f);
		d.m_CloseButton = At(d.transform, "CloseButton");
		d.m_Cat = Add<exSpriteAnimation>("Cat", d.transform).gameObject;
		d.m_Star = At(d.transform, "Star");
		d.m_Star.AddComponent<exSpriteAnimation>();
		// The star's camera is the scene's, which the prefab does not hold: none (a camera of its own would stand in the UI).
		Object.DestroyImmediate(Wire(d.m_Star.AddComponent<Star>()).transform.Find("mainCamera").gameObject);
		d.m_ItemDetailPopup = Add<Animation>("ItemDetailPopup", d.transform).gameObject;
		// The item's pop-up stands at nothing until it opens to its full size, and closes to nothing.
		d.m_ItemDetailPopup.transform.localScale = new Vector3(0f, 0f, 1f);
		OnClipEnd(d.m_ItemDetailPopup, "OpenDialog", true, null);
		OnClipEnd(d.m_ItemDetailPopup, "CloseDialog", true, null).m_EndScale = new Vector3(0f, 0f, 1f);
		var popup = Add<exSprite>("Item", d.m_ItemDetailPopup.transform);
		Set(popup, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		popup.gameObject.AddComponent<ItemIconSprite>();
		Text(At(popup.transform, "ItemCount"));
		Text(At(popup.transform, "ItemName"));
	}
}
