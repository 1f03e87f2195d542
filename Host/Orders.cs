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

	static partial void BuildIslandOrders()
	{
		// The order tables the scene held, one row per order id.
		Object.FindObjectOfType<GameController>().m_OrderList = Table<OrderList>(Rows<OrderList.InnerClass>("orderlist"));
		// Island 1's line of visitors: they walk in from the spawn point, turn, wait one step before their place, then stand in line.
		var line = Object.FindObjectOfType<ShopLineManager>();
		Set(line, "m_ForSpawnPos", new Vector3(-20f, -10f, 0f));
		Set(line, "m_ForTurnPos", new Vector3(-10f, -10f, 0f));
		Set(line, "m_BackSpawnPos", new Vector3(20f, -10f, 0f));
		Set(line, "m_BackTurnPos", new Vector3(10f, -10f, 0f));
		Set(line, "m_VisitorPosition", Enumerable.Range(0, 16).Select(i => new Vector3(i * 2f, 0f, 0f)).ToList());
		Set(line, "m_VisitorPrePosition", Enumerable.Range(0, 16).Select(i => new Vector3(i * 2f, -2f, 0f)).ToList());
		Set(line, "m_OrderCatPrefab", EngineLoop.BuildAsset(() => Wire(new GameObject("OrderCat").AddComponent<OrderIsland1CatManager>(), false).gameObject).GetComponent<OrderIsland1CatManager>());
		Set(line, "m_OrderCharacterPrefab", EngineLoop.BuildAsset(() =>
		{
			var go = new GameObject("OrderCharacter", typeof(exSprite), typeof(exSpriteAnimation));
			return Wire(go.AddComponent<OrderIsland1Character>(), false).gameObject;
		}).GetComponent<OrderIsland1Character>());
		// The cat's parts: the eyelids and the options its looks show.
		Set(line, "m_OrderCharacterOptionPrefab", EngineLoop.BuildAsset(() =>
		{
			var options = new GameObject("Option");
			Add<exSprite>("MABUTA", options.transform).gameObject.AddComponent<CatOptionManager>();
			return options;
		}));
		line.m_ExpObj = EngineLoop.BuildAsset(() => Wire(new GameObject("ExpStar").AddComponent<UIExpStarAnimation>()).gameObject);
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
