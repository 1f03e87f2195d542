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
			// The buttons show the items the ruby is spent on: the one item, and every item of a skip of all the waits; the
			// materials it makes up show one icon each.
			foreach (var path in new[] { "SkipTimeButtonList/ButtonOK/ItemSprite", "SkipTimeSingleButtonList/ButtonOK/ItemSprite" }.Concat(Enumerable.Range(0, 4).Select(i => "SkipTimeButtonList/ButtonOKAll/Items/Item" + i)).Concat(Enumerable.Range(0, 4).Select(i => "ShortageItemSprites/Item" + i + "/ItemSprite")))
				At(d.transform, path).AddComponent<exSprite>().gameObject.AddComponent<ItemIconSprite>();
			d.m_ShortageItemSprites = d.transform.Find("ShortageItemSprites").gameObject;
			// The counts and titles stand on their rows' buttons, the time left on the grow meter: each hides with its group.
			foreach (var label in new[] { "NormalButtonList/ButtonOK/NormalCountFont", "SkipTimeButtonList/ButtonOK/SkipTimeTitleSingleFont", "SkipTimeButtonList/ButtonOK/SkipTimeCountSingleFont", "SkipTimeButtonList/ButtonOKAll/SkipTimeTitleAllFont", "SkipTimeButtonList/ButtonOKAll/SkipTimeCountAllFont", "SkipTimeSingleButtonList/ButtonOK/SkipTimeSingleTitleFont", "SkipTimeSingleButtonList/ButtonOK/SkipTimeSingleCountFont", "GrowMeter/Timer" })
				Set(d, "m_" + label.Substring(label.LastIndexOf('/') + 1), Text(At(d.transform, label)));
			foreach (var group in new[] { "NormalButtonList", "SkipTimeButtonList", "SkipTimeSingleButtonList", "GrowMeter" })
				Set(d, "m_" + group, d.transform.Find(group).gameObject);
		}, "NormalButtonList/ButtonOK", "SkipTimeButtonList/ButtonOK", "SkipTimeButtonList/ButtonOKAll", "SkipTimeSingleButtonList/ButtonOK", "CloseButton");
		Dialog<AddMoneyDialog>("DialogAddMoney", d =>
		{
			d.m_CoinCountText = Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_money0" + i + "/Coin"))).ToArray();
			d.m_RubyCountText = Enumerable.Range(1, 6).Select(i => Text(At(d.transform, "Button_money0" + i + "/Ruby"))).ToArray();
		}, "Button_money01", "Button_money02", "Button_money03", "Button_money04", "Button_money05", "Button_money06", "CloseButton");
		Dialog<CautionDialog>("DialogCaution", d =>
		{
			d.m_TargetItemSprite = Add<ItemIconSprite>("TargetItemSprite", d.transform);
			d.m_TargetItemSprite.gameObject.AddComponent<exSprite>();
			// The materials short of a facility's or an event building's input: an icon each (Item_0..Item_3) with its count.
			d.m_FacilityMaterialItems = At(d.transform, "FacilityMaterialItems").transform;
			for (int i = 0; i < 4; i++) Text(At(ItemIcon("Item_" + i, d.m_FacilityMaterialItems).transform, "CounterBorder/CounterText"));
			// The ruby shop button, labelled by its RubyText; the button that makes up what is short with rubies, its ruby count
			// on it (hidden with it).
			d.m_AddRubyButton = d.transform.Find("AddRuby").gameObject;
			Text(At(d.m_AddRubyButton.transform, "RubyText"));
			d.m_UseRubyButton = d.transform.Find("RubyButton").gameObject;
			d.m_RubyCountFont = Text(At(d.m_UseRubyButton.transform, "RubyCountFont"));
		}, "AddRuby", "RubyButton", "CloseButton");
		// An item pack sold for ruby: its items laid out, its price, and the confirmation (yes, no) of the purchase.
		Dialog<ShopItemPackDialog>("DialogShopItemPack", d =>
		{
			Set(d, "m_itemPrefab", EngineLoop.BuildAsset(() =>
			{
				var item = new GameObject("PackItem").AddComponent<ShopPackItem>();
				Set(item, "m_itemIcon", Add<exSprite>("Icon", item.transform));
				item.transform.Find("Icon").gameObject.AddComponent<ItemIconSprite>();
				Set(item, "m_iconOptions", new exSprite[0]);
				return Wire(item, false).gameObject;
			}));
			Set(d, "m_confirmRoot", At(d.transform, "Confirm"));
			Set(d, "m_bonusItemIcon", Add<exSprite>("BonusItem", d.transform).gameObject.AddComponent<ItemIconSprite>());
		}, "PurchaseButton", "CancelButton", "Confirm/ButtonYes", "Confirm/ButtonNo", "CloseButton");
		// Buying ruby: the quiz gate in front of the ruby shop, the shop, and the age, limit and password gates.
		Dialog<ChargeProtectionDialog>("DialogChargeProtection", d => d.m_InputAnswer = Keys(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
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
			d.m_BirthYear = Keys(d, "InputYear");
			d.m_BirthMonth = Keys(d, "InputMonth");
		}, "InputYear", "InputMonth", "OKButton", "CloseButton");
		Dialog<PasswordDialog>("DialogPassword", d => d.m_Password = Keys(d, "InputPassword"), "InputPassword", "OKButton", "CloseButton");
		// A message with its OK (close) button: the refused password.
		Dialog<OkDialog>("DialogOk", null, "CloseButton");
		// A notice with its close button: an exchange's result, a dictionary's reward.
		Dialog<CommonTextDialog>("DialogCommonText", null, "CloseButton");
		Dialog<HardProtectionDialog>("DialogHardProtection", d => d.m_InputAnswer = Keys(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
		Dialog<ParentalGateDialog>("DialogParentalGate", d => d.m_InputAnswer = Keys(d, "InputAnswer"), "InputAnswer", "OKButton", "CloseButton");
		// The title's saving settings: sound and decoration parts.
		Dialog<SavingDialog>("DialogSaving", d =>
		{
			d.m_SoundButton = Wire(At(d.transform, "SoundButton").AddComponent<OnOffButton>());
			d.m_SoundButton.m_ButtonType = OnOffButton.ButtonType.SAVING_SOUND;
			d.m_DecoPartsButton = Wire(At(d.transform, "DecoPartsButton").AddComponent<OnOffButton>());
			d.m_DecoPartsButton.m_ButtonType = OnOffButton.ButtonType.SAVING_DECO;
		}, "SoundButton", "DecoPartsButton", "BackButton", "CloseButton");
		// Orders: the list of the customers in line, each on its card, and the order of the one chosen.
		Dialog<OrderLineDialog>("DialogOrderLine", BuildOrderLine, "CloseButton", "Header1/ChangeIsland1Button", "Header2/ChangeIsland2Button");
		// The island loads both order dialogs at its start; they stay closed until an order opens them.
		Dialog<ShopOrderDialog>("DialogShopOrder", BuildShopOrder, "CloseButton");
		Dialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2", BuildShopOrderIsland2, "CloseButton");
		// Accessories: the name plate's buttons, the accessory shop with its shelves and mannequins, the purchase speech.
		EngineLoop.RegisterResource("Prefabs/UINamePlate", () => EngineLoop.BuildAsset(() =>
		{
			var plate = new GameObject("UINamePlate", typeof(Animation)).AddComponent<UINamePlate>();
			foreach (var icon in new[] { "accShopIcon/ClosetButton", "movingIcon/MoveButton" })
				Button(icon.Split('/')[1], At(plate.transform, icon.Split('/')[0]).transform, Vector3.zero, plate.gameObject).GetComponent<ButtonManager>().MethodToEnded = "ButtonPressed";
			return Wire(plate).gameObject;
		}));
		Dialog<AccessoryShopDialog>("DialogAccessoryShop", BuildAccessoryShop, "CloseButton", "PositiveButton", "AllSetButton", "UndressButton", "Header/AnchorButton_Web", "ChangeNameButton", "CopyButton");
		// Dressing all the cats asks first (yes, no).
		Dialog<AccessoryAllSetDialog>("DialogAccessoryAllSet", null, "PurchaseButton", "CancelButton");
		// Renaming the cat: its name typed, the cat shown in what it wears.
		Dialog<UpdateNyankoNameDialog>("DialogUpdateNyankoName", d =>
		{
			Set(d, "m_NameInput", Keys(d, "InputName"));
			var cat = CharaPrefab();
			cat.GetComponent<Character>().SetStartState(CharacterState.UIShopStop);
			cat.transform.SetParent(d.transform, false);
			Set(d, "m_UICharacterAccessory", cat.GetComponent<CharacterAccessoryManager>());
		}, "InputName", "OKButton", "CloseButton");
		Dialog<AccessorySpeechDialog>("DialogAccessorySpeech", d =>
		{
			d.m_Total = SpeechParts(d.transform, "Total");
			d.m_UIParts = SpeechParts(d.transform, "Parts");
			d.m_EditorPartsListTrans = new List<Transform>();
			var mannequin = Mannequin(null);
			mannequin.transform.SetParent(d.transform, false);
			Set(d, "m_AccessoryMannequin", mannequin);
			Set(d, "m_CharacterAccessory", mannequin.NormalCharacterAccessoryManager);
			Set(d, "m_CharacterAnime", mannequin.NormalCharacterAnimeManager);
		}, "PurchaseButton", "CancelButton", "CloseButton");
		// Each accessory on sale: its WearAccessoryInfo and the one Accessory it puts on, both named after the item.
		foreach (var row in DataRows("items-orders").Where(r => r["ShopType"] == "ACCESSORIES_BUYABLE"))
			AccessoryResource(row["ObjectName"], row["ObjectName"]);
		// The helmet a digging cat wears (ExplorerManager), no item; its accessory has the name the cave takes off again.
		AccessoryResource("CLHEADEXPLORERHELMETDUMMY", "HEADEXPLORERHELMETDUMMY");
		// What the server answered to a customer's rank reward in the customer book: taken, taken before, or no answer.
		Dialog<CustomerBookAchieveAcceptDialog>("DialogCustomerBookAchieveAccept", d => AddChildren(d.transform, "MessageText:T AchieveAccept AchieveExist AchieveNetworkError"), "CloseButton");
		// The present a customer adds to a filled order, shown over the order.
		EngineLoop.RegisterResource("UISpecialItem", () => EngineLoop.BuildAsset(() =>
		{
			var item = new GameObject("UISpecialItem", typeof(Animation)).AddComponent<UISpecialItemManager>();
			item.m_GetItem = Add<exSprite>("GetItem", item.transform);
			item.m_GetItem.gameObject.AddComponent<ItemIconSprite>();
			// The present's lid and the item that come out, each with its clips.
			Add<Animation>("PresentFuta", item.transform);
			Add<Animation>("Item", item.transform);
			Set(item, "m_UseMaterials", new Material[0]);
			Set(item, "m_LoadSprites", new exSprite[0]);
			return Wire(item, false).gameObject;
		}));
	}

	// A shop item's set label over an item pack: the label on its board and the strike over the items' own price.
	static GameObject SetOptionPrefab()
	{
		return EngineLoop.BuildAsset(() =>
		{
			var option = new GameObject("SetOption").AddComponent<ShopItemSetOption>();
			Set(option, "m_priceStrike", Add<exSprite>("PriceStrike", option.transform).gameObject);
			Set(option, "m_setLabel", Add<exSpriteBorder>("SetLabel", option.transform).gameObject);
			Set(option, "m_setLabelText", Text(At(option.transform, "SetLabel/Text")));
			return option.gameObject;
		});
	}

	// The frames an accessory takes from the cat it is worn on: one placement for every frame of the cat.
	const string AccessoryBase = "Nyanko";

	// An accessory's resource: its WearAccessoryInfo with an Accessory (put on by name), and the Accessory it lists, an asset
	// of its own that points back to it (so a worn clone's info is the resource's, not the clone itself).
	static void AccessoryResource(string name, string accessoryName)
	{
		EngineLoop.RegisterResource(name, () => EngineLoop.BuildAsset(() =>
		{
			var wear = new GameObject(name).AddComponent<WearAccessoryInfo>();
			Func<GameObject, Accessory> accessory = go =>
			{
				var a = go.AddComponent<Accessory>();
				a.part = name.StartsWith("CLHEAD") ? AccessoryPart.HEAD : AccessoryPart.BODYUP;
				a.wearAccessoryInfo = wear;
				a.drawObjectTable = new GameObject[0];
				a.m_BaseTransformName = AccessoryBase;
				return a;
			};
			accessory(wear.gameObject);
			wear.AccessoryList.Add(accessory(new GameObject(accessoryName)));
			Set(wear, "m_AccessoryParts", new List<AccessoryPart> { wear.AccessoryList[0].part });
			return wear.gameObject;
		}));
	}

	static void BuildAccessoryShop(AccessoryShopDialog d)
	{
		var scroll = At(d.transform, "ScrollObj");
		Set(d, "m_ScrollObj", scroll);
		// A drag on a shelf's board (behind its mannequins) scrolls the shelves up and down, as far as the shop counts its
		// limit from their number.
		d.m_ScrollState = ScrollState.HEIGHT;
		Func<string, GameObject> shelf = name => EngineLoop.BuildAsset(() =>
		{
			var board = new GameObject(name, typeof(AccessoryShopShelf)).AddComponent<BoxCollider>();
			board.size = new Vector3(960f, 350f, 1f);
			board.center = new Vector3(0f, 0f, 3f);
			board.tag = "Scroller";
			return board.gameObject;
		});
		var coordinate = shelf("CoordinateShelf");
		Wire(coordinate.AddComponent<CoordinateShelf>(), false);
		Set(d, "m_Prefabs", new AccessoryDialogBase.Prefabs { AccessoryMannequin = Mannequin(d), CoordinateShelf = coordinate, RecommendShelf = shelf("RecommendShelf"), HeadShelf = shelf("HeadShelf"), FaceShelf = shelf("FaceShelf"), BodyShelf = shelf("BodyShelf") });
		Set(d, "m_Badges", new AccessoryDialogBase.Badges { Coordinate = At(scroll.transform, "Coordinate"), Recommend = At(scroll.transform, "Recommend"), Head = At(scroll.transform, "Head"), Face = At(scroll.transform, "Face"), Body = At(scroll.transform, "Body") });
		// The cat being dressed, shown in the fitting room.
		// (it stands still in its shop pose: no work that would send it to the island's cats)
		var cat = CharaPrefab();
		cat.GetComponent<Character>().SetStartState(CharacterState.UIShopStop);
		cat.transform.SetParent(d.transform, false);
		Set(d, "m_UICharacter", cat.GetComponent<Character>());
		Set(d, "m_UICharacterAccessory", cat.GetComponent<CharacterAccessoryManager>());
		Set(d, "m_UICharacterAnime", cat.GetComponent<CharacterAnimeManager>());
		Set(d, "m_UICharacterButtonReaction", cat.AddComponent<UICharacterButtonReaction>());
		// The scrolling background: a quad whose material's texture offset moves with the shelves.
		var background = Add<ShopBackground>("ShopBackground", d.transform);
		var quad = background.gameObject.AddComponent<MeshRenderer>();
		quad.sharedMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
		Set(background, "m_BackgroundRenderer", quad);
		Set(d, "m_ShopBackground", background);
		Set(d, "m_OKButton", d.transform.Find("PositiveButton").gameObject);
		Set(d, "m_OKButtonText", Text(At(d.transform, "PositiveButton/Text")));
	}

	// A mannequin: the cat that wears the accessory (its button calls the shop back), its price and stock marks.
	static AccessoryMannequin Mannequin(Component shop)
	{
		return EngineLoop.BuildAsset(() =>
		{
			var mannequin = new GameObject("Mannequin").AddComponent<AccessoryMannequin>();
			// (in its shop pose, with no collider of its own over the mannequin's button)
			var cat = CharaPrefab();
			cat.GetComponent<Character>().SetStartState(CharacterState.UIShopStop);
			cat.GetComponent<BoxCollider>().enabled = false;
			cat.transform.SetParent(mannequin.transform, false);
			Set(mannequin, "m_NormalCharacter", cat.GetComponent<Character>());
			Set(mannequin, "m_NormalCharacterAccessoryManager", cat.GetComponent<CharacterAccessoryManager>());
			Set(mannequin, "m_NormalCharacterAnimeManager", cat.GetComponent<CharacterAnimeManager>());
			Set(mannequin, "m_NormalCharacterButton", Button("Button", mannequin.transform, Vector3.zero, shop == null ? null : shop.gameObject).GetComponent<ButtonManager>());
			return Wire(mannequin, false);
		});
	}

	static AccessorySpeechDialog.Parts SpeechParts(Transform dialog, string name)
	{
		var root = At(dialog, name).transform;
		return new AccessorySpeechDialog.Parts { nameText = Text(At(root, "Name")), coinSprite = Add<exSprite>("Coin", root), coinPrice = Text(At(root, "CoinPrice")), rubySprite = Add<exSprite>("Ruby", root), rubyPrice = Text(At(root, "RubyPrice")), saleEndDateText = Text(At(root, "SaleEnd")) };
	}

	// What the order list's open clip did: shown again, the list (put away at no size when an order opens) opens at full size.
	public class OpenClip : MonoBehaviour
	{
		void OnEnable() { transform.localScale = Vector3.one; }
	}

	static void BuildOrderLine(OrderLineDialog d)
	{
		d.gameObject.AddComponent<OpenClip>();
		var scroll = At(d.transform, "StartPoint/ScrollObj");
		Set(d, "m_ScrollObj", scroll);
		// The cards stand 380 pixels apart in a row that the player drags sideways; the three it shows at once (its
		// ORDER_MENU_IN) stand centred on the screen.
		d.m_ScrollState = ScrollState.WIDTH;
		scroll.transform.parent.localPosition = new Vector3(-380f, 0f, 0f);
		var panel1 = At(scroll.transform, "Island1List").transform;
		var panel2 = At(scroll.transform, "Island2List").transform;
		Set(d, "m_Island1ListPanel", panel1);
		Set(d, "m_Island2ListPanel", panel2);
		Set(d, "m_Island1Objects", new List<GameObject> { panel1.gameObject });
		Set(d, "m_Island2Objects", new List<GameObject> { panel2.gameObject });
		d.m_Island1List = new List<OrderLineDialogIsland1Cat>();
		d.m_Island2List = new List<OrderLineDialogIsland2Cat>();
		Set(d, "m_Island1Header", Header(d, "Header1"));
		Set(d, "m_Island2Header", Header(d, "Header2"));
		Set(d, "m_OrderLineDialogCat1Prefab", OrderCard<OrderLineDialogIsland1Cat>(card =>
			card.m_UI = new OrderLineDialogIsland1Cat.UIParts { m_Money = Text(At(card.transform, "Money")), m_Exp = Text(At(card.transform, "Exp")), m_MoneyUpArrow = At(card.transform, "MoneyUpArrow") }));
		Set(d, "m_OrderLineDialogCat2Prefab", OrderCard<OrderLineDialogIsland2Cat>(card =>
			Set(card, "m_UI", new OrderLineDialogIsland2Cat.UI { m_NyanCoin = Text(At(card.transform, "NyanCoin")), m_Exp = Text(At(card.transform, "Exp")), m_MoneyUpArrow = At(card.transform, "MoneyUpArrow") })));
	}

	// An island's tab at the top of the order list.
	static OrderLineDialog.HeaderButton Header(Component dialog, string name)
	{
		var header = At(dialog.transform, name).transform;
		return new OrderLineDialog.HeaderButton { m_Rocater = header, m_Button = Add<exSprite>("Button", header), m_Icon = Add<exSprite>("Icon", header), m_Text = Text(At(header, "Text")) };
	}

	// A customer's card in the order list: its buttons, the items asked (icon, count, check), the cat with its options and the presents' slots.
	static T OrderCard<T>(Action<T> build) where T : OrderLineDialogBase
	{
		return EngineLoop.BuildAsset(() =>
		{
			var card = new GameObject(typeof(T).Name).AddComponent<T>();
			card.gameObject.AddComponent<exSpriteBorder>();
			// Its board, which the player drags to scroll the row (behind its buttons).
			var board = card.gameObject.AddComponent<BoxCollider>();
			board.size = new Vector3(360f, 500f, 1f);
			board.center = new Vector3(0f, 0f, 1f);
			card.gameObject.tag = "Scroller";
			foreach (var button in new[] { "ButtonOK", "ButtonByeBye" })
				Button(button, card.transform, new Vector3(button == "ButtonOK" ? 0f : 150f, -100f, -1f), card.gameObject);
			foreach (var part in new[] { "Lines", "Timer", "CatParent" }) At(card.transform, part);
			// A waiting place's timer offers its skip.
			Set(card, "m_ShortageButton", Button("ShortageButton", card.transform.Find("Timer"), new Vector3(0f, -100f, -1f), card.gameObject).gameObject);
			Text(At(card.transform, "Title"));
			for (int i = 0; i < 3; i++)
			{
				var item = At(card.transform, "Item_" + i);
				item.AddComponent<exSprite>();
				item.AddComponent<ItemIconSprite>();
				Text(At(item.transform, "Count"));
				At(item.transform, "Check");
			}
			card.m_CatAnimation = At(card.transform, "CatParent/Cat").AddComponent<exSpriteAnimation>();
			card.m_CatAnimation.gameObject.AddComponent<exSprite>();
			At(card.m_CatAnimation.transform, "Option");
			var parts = typeof(OrderLineDialogBase).GetField("m_UIParts", ALL);
			var slots = Activator.CreateInstance(parts.FieldType);
			Set(slots, "SpecialBase", At(card.transform, "SpecialItems").transform);
			Set(slots, "SpecialItems", new List<Transform>());
			parts.SetValue(card, slots);
			if (build != null) build(card);
			return Wire(card, false).gameObject;
		}).GetComponent<T>();
	}

	static void BuildShopOrder(ShopOrderDialog d)
	{
		d.m_KagoCollider = At(d.transform, "KagoCollider").transform;
		// The customer and the clerk, each with its idle and clear animations.
		foreach (var who in new[] { "VisitorCat", "VisitorFunassyi", "VisitorGachapin", "VisitorMukku", "ClerkCat" })
			Set(d, "m_" + who, Add<Animation>(who, d.transform).transform);
		d.m_CatBodySprite = new[] { Add<exSprite>("CatBody", d.m_VisitorCat) };
		Func<string, int, GameObject> part = (name, i) => At(d.transform, "Order/" + name + "_" + i);
		Func<GameObject, GameObject> icon = go => { go.AddComponent<exSprite>(); go.AddComponent<ItemIconSprite>(); return go; };
		d.m_OrderSpriteBase = Enumerable.Range(0, 4).Select(i => icon(part("OrderItem", i)).transform).ToArray();
		d.m_OrderCountFont = Enumerable.Range(0, 4).Select(i => Text(At(d.m_OrderSpriteBase[i], "Count"))).ToArray();
		d.m_OrderAddCounter = Enumerable.Range(0, 4).Select(i => { var c = part("AddCounter", i); Text(At(c.transform, "Count")); return c.transform; }).ToArray();
		d.m_ItemCheckMark = Enumerable.Range(0, 4).Select(i => part("CheckMark", i)).ToArray();
		d.m_SoldOutItemSprite = Enumerable.Range(0, 4).Select(i => icon(part("SoldOutItem", i)).GetComponent<exSprite>()).ToArray();
		// The player's items for each asked item, dragged into the basket: one slot on its stand.
		d.m_ShopItemCount = Enumerable.Range(0, 4).Select(i =>
		{
			var slot = icon(At(d.transform, "ShopItems/ShopItem_" + i + "/Item"));
			slot.transform.parent.localPosition = new Vector3(i * 200f - 300f, -200f, 0f);
			slot.tag = "UIObject";
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<Animation>();
			var item = slot.AddComponent<OrderUserItem>();
			item.m_ShopOrderDialog = d;
			item.m_ThisSprite = slot.GetComponent<exSprite>();
			item.m_BgItem = Enumerable.Range(0, 5).Select(n => icon(At(slot.transform.parent, "BgItem_" + n))).ToArray();
			item.m_SoldOut = Add<Animation>("SoldOut", slot.transform.parent).gameObject;
			item.m_HintIconSprite = icon(At(slot.transform.parent, "HintIcon")).GetComponent<exSprite>();
			item.m_BagCollider = d.m_KagoCollider;
			item.m_AddItemPrefab = EngineLoop.BuildAsset(() => new GameObject("AddItem", typeof(exSprite), typeof(ItemIconSprite), typeof(OrderItemAddAnimation)));
			item.m_HintButton = HeldSlot(slot, item.gameObject);
			return Wire(item, false);
		}).ToArray();
		HeldSlotsBasket(d);
		d.m_ShopItemSprite = d.m_ShopItemCount.Select(item => item.m_ThisSprite).ToArray();
		d.m_UseItemObjList = new List<GameObject>();
		d.m_SpecialItems = new List<GameObject>();
		d.m_GetSpecialItemCounts = new GameObject[0];
		d.m_SpecialItemIcon = new GameObject[0];
		Set(d, "m_MemoUI", new ShopOrderDialog.MemoUI { m_MoneyCount = Text(At(d.transform, "Memo/Money")), m_ExpCount = Text(At(d.transform, "Memo/Exp")), m_MoneyUpArrow = At(d.transform, "Memo/MoneyUpArrow") });
		// The coins that count up when the order is filled.
		var money = Add<OrderAddMoney>("NormalOrderAddMoney", d.transform);
		money.gameObject.AddComponent<MeshRenderer>();
		Set(money, "m_Billing", Add<Animation>("Billing", money.transform).gameObject);
		Set(money, "m_Spark", Add<ParticleEmitter>("Spark", money.transform).gameObject);
		foreach (var f in new[] { "m_Coins", "m_Billings", "m_BillingParticles", "m_OneShotParticles" }) Set(money, f, new GameObject[0]);
		// Its clip of the order's clear credits the coins to the money shown (without it the HUD's count fell back by the pay).
		OnClipEnd(money.gameObject, "NormalOrderAddMoney_clearAnimation", false, "AddMoneyCounter");
		// (and its campaign clip, played instead while the coin up runs and for the Funassyi, Gachapin and Mukku visitors)
		ClipsEnd(money.gameObject, "AddMoneyCounter", "NormalOrderAddMoney_clearCampaignAnimation");
		d.m_NormalOrderAddMoney = Wire(money, false);
	}

	// A slot held or dragged (DialogBase lifts it 30 units above the finger): a kinematic body, so that it sets off the
	// basket's trigger; and on its stand the hint button that an empty slot shows (it opens the item-shortage caution).
	static GameObject HeldSlot(GameObject slot, GameObject item)
	{
		slot.AddComponent<Rigidbody>().isKinematic = true;
		return Button("HintButton", slot.transform.parent, new Vector3(0f, 0f, -3f), item).gameObject;
	}

	// What the finger meets while it holds a lifted slot: a backdrop over the dialog, behind the slots (the dialog takes a
	// touch only where its ray meets a collider); and the basket, a trigger over the stands, above a held slot, so that a
	// slot dragged upward drops into it.
	static void HeldSlotsBasket(DialogBase d)
	{
		Add<BoxCollider>("Backdrop", d.transform).size = new Vector3(2000f, 1200f, 1f);
		d.transform.Find("Backdrop").localPosition = new Vector3(0f, 0f, 5f);
		var basket = d.transform.Find("KagoCollider").gameObject.AddComponent<BoxCollider>();
		basket.isTrigger = true;
		basket.size = new Vector3(1000f, 300f, 10f);
		basket.transform.localPosition = new Vector3(0f, 100f, 0f);
	}

	// Island 2's order: the customer and the clerk, the asked items with their counts and checks, the player's items on
	// their stands (dragged into the basket), the cat coins and experience it gives, the presents' slots.
	static void BuildShopOrderIsland2(ShopOrderIsland2Dialog d)
	{
		d.m_KagoCollider = At(d.transform, "KagoCollider").transform;
		d.m_VisitorCat = Add<Animation>("VisitorCat", d.transform).transform;
		d.m_ClerkCat = Add<Animation>("ClerkCat", d.transform).transform;
		d.m_CatBodySprite = new[] { Add<exSprite>("Cat", d.m_VisitorCat) };
		Func<string, int, GameObject> part = (name, i) => At(d.transform, "Order/" + name + "_" + i);
		Func<GameObject, GameObject> icon = go => { go.AddComponent<exSprite>(); go.AddComponent<ItemIconSprite>(); return go; };
		d.m_OrderSpriteBase = Enumerable.Range(0, 2).Select(i => icon(part("OrderItem", i)).transform).ToArray();
		d.m_OrderCountFont = Enumerable.Range(0, 2).Select(i => Text(At(d.m_OrderSpriteBase[i], "Count"))).ToArray();
		d.m_OrderAddCounter = Enumerable.Range(0, 2).Select(i => { var c = part("AddCounter", i); Text(At(c.transform, "Count")); return c.transform; }).ToArray();
		d.m_ItemCheckMark = Enumerable.Range(0, 2).Select(i => part("CheckMark", i)).ToArray();
		d.m_SoldOutItemSprite = Enumerable.Range(0, 2).Select(i => icon(part("SoldOutItem", i)).GetComponent<exSprite>()).ToArray();
		d.m_ShopItemCount = Enumerable.Range(0, 2).Select(i =>
		{
			var slot = icon(At(d.transform, "ShopItems/ShopItem_" + i + "/Item"));
			slot.transform.parent.localPosition = new Vector3(i * 200f - 100f, -200f, 0f);
			slot.tag = "UIObject";
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<Animation>();
			var item = slot.AddComponent<OrderUserItemIsland2>();
			item.m_ShopOrderDialog = d;
			item.m_ThisSprite = slot.GetComponent<exSprite>();
			item.m_BgItem = Enumerable.Range(0, 5).Select(n => icon(At(slot.transform.parent, "BgItem_" + n))).ToArray();
			item.m_SoldOut = Add<Animation>("SoldOut", slot.transform.parent).gameObject;
			item.m_HintIconSprite = icon(At(slot.transform.parent, "HintIcon")).GetComponent<exSprite>();
			item.m_BagCollider = d.m_KagoCollider;
			item.m_AddItemPrefab = EngineLoop.BuildAsset(() => new GameObject("AddItem", typeof(exSprite), typeof(ItemIconSprite), typeof(OrderItemAddAnimation)));
			item.m_HintButton = HeldSlot(slot, item.gameObject);
			return Wire(item, false);
		}).ToArray();
		HeldSlotsBasket(d);
		d.m_ShopItemSprite = d.m_ShopItemCount.Select(item => item.m_ThisSprite).ToArray();
		d.m_UseItemObjList = new List<GameObject>();
		d.m_GetSpecialItemCounts = new GameObject[0];
		d.m_SpecialItemIcon = new GameObject[0];
		Set(d, "m_NyanCoinUI", new ShopOrderIsland2Dialog.NyanCoinUI { CountText = Text(At(d.transform, "Memo/NyanCoin")), AnimationCountText = Text(At(d.transform, "Memo/NyanCoinCount")), m_MoneyUpArrow = At(d.transform, "Memo/MoneyUpArrow") });
		Set(d, "m_ExpUI", new ShopOrderIsland2Dialog.ExpUI { m_ExpCount = Text(At(d.transform, "Memo/Exp")) });
		// The cat coins that count up when the order is filled.
		var coins = Add<OrderAddMoneyIsland2>("NormalOrderAddMoney", d.transform);
		coins.gameObject.AddComponent<MeshRenderer>();
		Set(coins, "m_Billing", Add<Animation>("Billing", coins.transform).gameObject);
		Set(coins, "m_Spark", Add<ParticleEmitter>("Spark", coins.transform).gameObject);
		Set(coins, "m_Coins", new Animation[0]);
		foreach (var f in new[] { "m_Billings", "m_BillingParticles", "m_OneShotParticles" }) Set(coins, f, new GameObject[0]);
		OnClipEnd(coins.gameObject, "NormalOrderAddMoney_clearAnimation", false, "AddNyanCoinCounter");
		d.NormalOrderAddMoney = Wire(coins, false);
	}

	// Island 2's customers (Data/customers*.tsv): how they look and pay (CustomerCatSetting), the lot that brings them
	// (group and weight), and how much each likes an order (one point each).
	static void BuildCustomers(GameController gc)
	{
		var rows = DataRows("customers");
		var settings = rows.Select(r => Fill(new CustomerCatSetting.InnerClass(), r.Where(c => c.Key != "Group" && c.Key != "Weight" && c.Key != "NyanCoinRate" && c.Key != "Unlock").ToDictionary(c => c.Key, c => c.Value))).ToArray();
		for (int i = 0; i < rows.Count; i++)
		{
			var rate = rows[i]["NyanCoinRate"].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			Set(settings[i], "m_NyanCoinRate", new NyanCoinRateParam(rate[0], rate[1]));
		}
		var table = Table<CustomerCatSetting>(settings);
		Set(gc, "m_CustomerCatSetting", table);
		var customers = Object.FindObjectOfType<CustomerManager>();
		customers.customerSettingData = table;
		var lot = customers.GetComponentInChildren<CustomerLotController>();
		var lots = ScriptableObject.CreateInstance<CustomerLotParam>();
		var groups = ScriptableObject.CreateInstance<CustomerGroupParam>();
		foreach (var r in rows)
		{
			var entry = new CustomerLotParam.InnerClass { customerID = (Customer.CUSTOMER_ID)Enum.Parse(typeof(Customer.CUSTOMER_ID), r["CustomerId"]), groupID = int.Parse(r["Group"]), weight = int.Parse(r["Weight"]) };
			// The condition that unlocks her: so many orders (itemID ORDER) served to the customer named.
			var unlock = r["Unlock"].Split(',');
			if (unlock.Length == 2) entry.lotParam.Add(new CustomerLotParam.InnerClass.LotParam { customerID = (int)Enum.Parse(typeof(Customer.CUSTOMER_ID), unlock[0]), itemID = (int)CustomerLotParam.InnerClass.LotParam.Item.ORDER, count = int.Parse(unlock[1]) });
			lots.param.Add(entry);
			if (groups.GetParam(int.Parse(r["Group"])) == null) groups.param.Add(new CustomerGroupParam.InnerClass { customerID = int.Parse(r["Group"]), weight = 100 });
		}
		Set(lot, "m_lotParam", lots);
		Set(lot, "m_groupParam", groups);
		// Island 2's orders (Data/orderlistisland2*.tsv), items by name.
		var orders = DataRows("orderlistisland2").Select(r => Fill(new OrderListIsland2.InnerClass(), r.Where(c => c.Value.Length > 0).ToDictionary(c => c.Key, c => c.Key.StartsWith("Item") && !c.Key.StartsWith("ItemCount") ? ((short)(ItemList)Enum.Parse(typeof(ItemList), c.Value)).ToString() : c.Value))).ToArray();
		var list = Table<OrderListIsland2>(orders);
		list.CustomerIdList = lots.param.Select(p => p.customerID).ToList();
		var points = typeof(OrderListIsland2).GetField("m_PreferencePointTable", ALL);
		var row = Activator.CreateInstance(points.FieldType.GetElementType());
		Set(row, "points", list.CustomerIdList.Select(c => 1).ToArray());
		var rowsOfPoints = Array.CreateInstance(points.FieldType.GetElementType(), 1);
		rowsOfPoints.SetValue(row, 0);
		points.SetValue(list, rowsOfPoints);
		list.Init();
		Set(gc, "m_OrderListIsland2", list);
	}

	// The accessory shop: an amuse building, touchable all over (the farm's touch texture), with no advertising balloons.
	static partial void BuildItemOrders(GameObject item, ItemListParam.InnerClass row)
	{
		// Island 2's cat shop, touchable all over: a tap on it goes to its ShopOrderIsland2Manager (the order of the customer
		// in front, or CAUTION4).
		if (ItemUtility.IsSecondIslandCatShop(row.ObjectName))
		{
			item.GetComponent<exSprite>().atlas.touchTexture = s_TouchTexture;
			item.AddComponent<ShopOrderIsland2Manager>();
			var tap = item.AddComponent<ButtonManager>();
			tap.CallBackClass = item;
			tap.MethodToEnded = "ButtonReleased";
		}
		if (row.ObjectName != ItemList.ACCESSORYSHOP) return;
		var sprite = item.GetComponent<exSprite>();
		sprite.atlas.touchTexture = s_TouchTexture;
		// Blank art of a plain size: under its building cover the collider takes the sprite's quad.
		sprite.customSize = true;
		sprite.width = sprite.height = 128f;
		var amuse = item.AddComponent<AmuseBuildingManager>();
		Set(amuse, "m_ThisSprite", sprite);
		amuse.m_ItemListID = row.ObjectName;
		amuse.m_AmuseBuildingID = AMUSE_BUILDING_ID.ACCESSORYSHOP;
		Set(amuse, "m_AdBalloons", new List<AmuseAdBalloonManager>());
		Wire(amuse, false);
		// Its sprite once opened, touchable all over as well.
		((exAtlas)Field(amuse, "m_CompletionSpriteAtlas").GetValue(amuse)).touchTexture = s_TouchTexture;
		// The cover the building cats hammer on while it is built.
		amuse.m_BuildingCoverAnimationManager = amuse.m_BuildingCover.AddComponent<BuildingCoverAnimationManager>();
	}

	static partial void BuildIslandOrders()
	{
		var placement = ScriptableObject.CreateInstance<AccessoryTransform>();
		placement.name = AccessoryBase;
		placement.frameInfoArray = new List<AccessoryTransform.FrameInfo> { new AccessoryTransform.FrameInfo { scale = Vector3.one } };
		Object.FindObjectOfType<AccessoryManager>().m_AccessoryTransform[AccessoryBase] = placement;
		// The order tables the scene held, one row per order id.
		Object.FindObjectOfType<GameController>().m_OrderList = Table<OrderList>(Rows<OrderList.InnerClass>("orderlist"));
		BuildCustomers(Object.FindObjectOfType<GameController>());
		// Island 1's line of visitors: they walk in from the spawn point, turn, wait one step before their place, then stand in line.
		var line = Object.FindObjectOfType<ShopLineManager>();
		line.m_AllCats = new List<OrderIsland1CatManager>();
		line.m_WaitCats = new List<OrderIsland1CatManager>();
		line.m_VisitCats = new List<OrderIsland1CatManager>();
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
		// The HUD's order list button: its icon dims while the list has nothing new.
		var uic = Object.FindObjectOfType<UIController>();
		var hud = uic.transform.parent.Find("DefaultUI/OrderLine");
		if (hud != null) uic.m_OrderLineButton = hud.gameObject;
		var button = uic.m_OrderLineButton;
		Object.FindObjectOfType<TutorialController>().m_OrderLineButton = button;
		foreach (var part in new[] { typeof(exSprite), typeof(BoxCollider), typeof(Animation), typeof(ScreenPlacement) })
			if (button.GetComponent(part) == null) button.AddComponent(part);
		// Its place on the screen, where the order dialogs put it back as they close.
		button.GetComponent<ScreenPlacement>().m_DefaultPosition = button.transform.position;
		Add<exSprite>("Icon", button.transform);
		line.m_ExpObj = EngineLoop.BuildAsset(() => Wire(new GameObject("ExpStar", typeof(exSprite)).AddComponent<UIExpStarAnimation>()).gameObject);
		// Island 2's customers send the same star to the meter.
		Set(Object.FindObjectOfType<CustomerManager>(), "m_UIExpPrefab", line.m_ExpObj);
		// A new customer's greeting in her welcome show: the cat's bubble, at the UI's place, with the customer in her colours
		// (the cat with its body and eyes, her accessories).
		Set(Object.FindObjectOfType<WelComeManager>(), "m_SpeechDialogPrefab", EngineLoop.BuildAsset(() =>
		{
			var speech = Object.Instantiate(Resources.Load<GameObject>("SpeechCat"));
			speech.transform.position = uic.transform.parent.position;
			var customer = Wire(speech.AddComponent<CustomerUISprite>(), false);
			var cat = FieldValue<GameObject>(customer, "m_cat").transform;
			Set(customer, "m_bodySprite", new List<exSprite> { Add<exSprite>("Cat", cat) });
			Set(customer, "m_accessorySprite", Enumerable.Range(0, 3).Select(i => Add<exSprite>("Equip" + i, cat)).ToList());
			FieldValue<exSprite>(customer, "m_eyeSprite").transform.SetParent(cat, false);
			return speech;
		}));
		// The outfit copy screen in the island's UI, which the accessory shop's CopyButton opens (it hides itself as it wakes):
		// a tap on a cat of the island dresses it; its close and finish buttons return to the shop.
		var copy = Add<AccessoryCopyUI>("AccessoryCopyUI", uic.transform.parent);
		Button("CloseButton", copy.transform, new Vector3(800f, 400f, 0f), copy.gameObject);
		Button("FinishButton", copy.transform, new Vector3(0f, -400f, 0f), copy.gameObject);
	}
}
