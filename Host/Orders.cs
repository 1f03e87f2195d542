// The start, orders and currency area: the dialogs of orders, ruby and coin shops, the age and password gates, settings and accessories, and their parts of the island scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	static partial void RegisterOrders()
	{
		// Spending ruby and buying coins with it.
		Dialog<UseRubyDialog>("DialogUseRuby", d =>
		{
			// Its open moves the ruby icon to the bounds of the description text.
			d.m_DescriptionFont = Text(At(d.transform, "DescriptionFont"));
			d.m_DescriptionFont.gameObject.AddComponent<MeshRenderer>();
		}, "NormalButtonList/ButtonOK", "SkipTimeButtonList/ButtonOKAll", "CloseButton");
		Dialog<AddMoneyDialog>("DialogAddMoney", d =>
		{
			d.m_CoinCountText = Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_money0" + i + "/Coin"))).ToArray();
			d.m_RubyCountText = Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_money0" + i + "/Ruby"))).ToArray();
		}, "Button_money01", "Button_money02", "Button_money03", "Button_money04", "Button_money05", "Button_money06", "CloseButton");
		Dialog<CautionDialog>("DialogCaution", d =>
		{
			d.m_TargetItemSprite = Add<ItemIconSprite>("TargetItemSprite", d.transform);
			d.m_TargetItemSprite.gameObject.AddComponent<exSprite>();
			// The ruby shop button, labelled by its RubyText.
			d.m_AddRubyButton = d.transform.Find("AddRuby").gameObject;
			Text(At(d.m_AddRubyButton.transform, "RubyText"));
		}, "AddRuby", "RubyButton", "CloseButton");
		// Buying ruby: the quiz gate in front of the ruby shop, the shop, and the age, limit and password gates.
		Dialog<ChargeProtectionDialog>("DialogChargeProtection", d => d.m_InputAnswer = Keyboard(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
		Dialog<AddRubyDialog>("DialogAddRuby", d =>
		{
			Set(d, "m_ItemAmountFontList", Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_item0" + i + "/Amount"))).ToList());
			// The panel that blocks taps while the store works on a purchase.
			d.m_PanalProtect2 = At(d.transform, "PanalProtect2");
			d.m_PanalProtect2.SetActive(false);
			Set(d, "m_ItemDescriptionFontList", Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_item0" + i + "/Description"))).ToList());
		}, "Button_item01", "Button_item02", "Button_item03", "Button_item04", "Button_item05", "Button_item06", "RubyButton", "ShikinButton", "TokuteiButton", "CloseButton");
		Dialog<BirthDialog>("DialogBirth", d =>
		{
			d.m_BirthYear = Keyboard(d, "InputYear");
			d.m_BirthMonth = Keyboard(d, "InputMonth");
		}, "InputYear", "InputMonth", "OKButton", "CloseButton");
		Dialog<PasswordDialog>("DialogPassword", d => d.m_Password = Keyboard(d, "InputPassword"), "InputPassword", "OKButton", "CloseButton");
		Dialog<HardProtectionDialog>("DialogHardProtection", d => d.m_InputAnswer = Keyboard(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
		Dialog<ParentalGateDialog>("DialogParentalGate", d => d.m_InputAnswer = Keyboard(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
	}

	// A text field the player types into (the device keyboard opens with InputText): its text shown on the button it sits on.
	static Keyboard Keyboard(Component dialog, string button)
	{
		var go = At(dialog.transform, button);
		go.AddComponent<TextMesh>();
		var keyboard = go.AddComponent<Keyboard>();
		keyboard.info = new Keyboard.OpenInfo { text_length_max = 16 };
		return keyboard;
	}
}
