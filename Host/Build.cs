// The start, build area: the shop and its merchant, with the shop layout the server sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	static partial void RegisterBuild()
	{
		ShopLayout();
		Dialog<ShopDialog>("DialogSHOP", ShopParts, "CloseButton");
		Dialog<ShopAkindoDialog>("DialogSHOPAkindo", AkindoParts);
		foreach (var name in new[] { "DialogRepairTram", "DialogBuildingExtend", "DialogExtendCave", "DialogExtendFishery", "DialogRepairTraveler" })
			Dialog<ExtendBuildingDialog>(name, null, "CloseButton", "ConsumeButton");
		Dialog<MapChangeDialog>("DialogMapChange", null, "CloseButton", "ButtonOK");
		Dialog<ExtendFieldDialog>("DialogExtendField", null, "CloseButton", "ConsumeButton");
		Dialog<ExtendField2Dialog>("DialogExtendField2", null, "CloseButton", "ConsumeButton");
		RockStarItems();
		Dialog<ShopAkindoCDPDialog>("DialogSHOPAkindoCDP", CDPParts);
		// A custom deco item's base, under its parts.
		foreach (var item in DataRows("cdp").Select(r => r["item"]).Distinct())
		{
			string name = item + "_BASE";
			EngineLoop.RegisterResource(name, () => EngineLoop.BuildAsset(() => Add<exSprite>("Sprite", new GameObject(name).transform).transform.parent.gameObject));
		}
		// A star rock's present from the server: its icon and count; the open clip's event lets the close button work.
		Dialog<RockStarItemDialog>("DialogRockStarItem", d =>
		{
			d.m_ItemSprite = ItemIcon("Item", d.transform);
			d.m_ItemCountBg = At(d.transform, "CountBg").AddComponent<exSpriteBorder>();
			d.m_ItemCountFont = Text(At(d.transform, "CountBg/Count"));
			d.m_CloseButton = d.transform.Find("CloseButton").GetComponent<BoxCollider>();
			Set(d, "m_LoadSprites", new exSprite[0]);
			OnClipEnd(d.gameObject, "OpenRockStarItemDialog", false, "FinishEffects");
		}, "CloseButton");
		// The level-up: the level and its text, six slots for the unlocked items (the first in its own box, which the layout
		// moves, beside the others), the box of an animal's three icons; the close button's clip gives it back its collider.
		Dialog<LvUpDialog>("DialogLevelUp", d =>
		{
			d.gameObject.AddComponent<exSpriteBorder>();
			var icons = At(d.transform, "ItemIconBox").transform;
			At(icons, "Box_0").AddComponent<exSpriteBorder>();
			d.m_UnlockItemList = Enumerable.Range(0, 6).Select(i =>
			{
				var slot = At(i == 0 ? icons.Find("Box_0") : icons, "UnlockItem_" + i).transform;
				slot.gameObject.AddComponent<exSpriteBorder>();
				AddChildren(slot, "Item:I New BackLight Name:T Name_r:T");
				return slot;
			}).ToArray();
			AddChildren(d.transform, "AnimalBox/MainItem:S AnimalBox/SubItem_0:S AnimalBox/SubItem_1:S AnimalBox/New AnimalBox/BackLight AnimalBox/Name:T AnimalBox/Name_r:T");
			d.m_AnimalBox = d.transform.Find("AnimalBox");
			d.m_CloseButton = d.transform.Find("CloseButton");
			OnClipEnd(d.m_CloseButton.gameObject, "CloseButtonAnimation", false, "SetEnableCollider");
			d.m_LevelBackLight = Add<BackLightAnimation>("LevelBackLight", d.transform);
		}, "CloseButton");
		// Placing again what was just bought: its icon and price, buy and close.
		Dialog<SuccessionBuyDialog>("DialogSuccessionBuy", d => Set(d, "m_ItemIcon", ItemIcon("ItemIcon", d.transform)), "BuyButton", "CloseButton");
		// An item pack sold for coins: its items laid out (the pack's materials), its title and price; buy and cancel.
		Dialog<ShopItemPackCoinDialog>("DialogShopItemPackCoin", d => Set(d, "m_itemPrefab", EngineLoop.BuildAsset(() =>
		{
			var item = new GameObject("PackItem").AddComponent<ShopPackItem>();
			Set(item, "m_itemIcon", Add<exSprite>("Icon", item.transform));
			item.transform.Find("Icon").gameObject.AddComponent<ItemIconSprite>();
			Set(item, "m_iconOptions", new exSprite[0]);
			return Wire(item, false).gameObject;
		})), "PurchaseButton", "CancelButton");
		// A facility deco's hint: the main deco, the products and the sub decos that raise its level.
		Dialog<FacilityDecoHintDialog>("DialogFacilityDecoHint", d =>
		{
			Set(d, "m_MainIcon", ItemIcon("MainIcon", d.transform));
			Set(d, "m_ProductIcon", ItemIcon("ProductIcon", d.transform));
			Set(d, "m_SubIcons", Enumerable.Range(0, 3).Select(i => ItemIcon("SubIcon_" + i, d.transform)).ToList());
		}, "CloseButton");
		// A facility deco's level-up (the second from level 3): its name, the time it saves, one mark a level (0-3).
		foreach (var name in new[] { "DialogFacilityDecoLevelUp1", "DialogFacilityDecoLevelUp2" })
			Dialog<DialogFacilityDecoLevelUp>(name, d => d.m_LevelObj = Enumerable.Range(0, 4).Select(i => At(d.transform, "Level_" + i)).ToArray(), "CloseButton");
	}

	// ---- the star rocks' presents (Data/rockstar*.tsv: item, count, weight), which the server draws from or lists.
	static void RockStarItems()
	{
		s_Server.rockstarItems = DataRows("rockstar").Select(r => new[] { (int)(ItemList)Enum.Parse(typeof(ItemList), r["item"]), int.Parse(r["count"]), int.Parse(r["weight"]) }).ToList();
		s_Server.rockstarServerItems = new[] { (int)ItemList.RUBY, (int)ItemList.COIN };
	}

	static partial void BuildIslandBuild()
	{
		// The decide, cancel and turn buttons shown while an object moves.
		var assist = Object.FindObjectOfType<ObjectMoveAssistButtons>();
		for (int i = 0; i < 3; i++)
		{
			var button = FieldValue<GameObject>(assist, new[] { "m_DecideButton", "m_CancelButton", "m_TurnButton" }[i]);
			button.transform.localPosition = new Vector3(i * 150f + 200f, -100f, 0f);
			var copy = Button(button.name, button.transform.parent, button.transform.localPosition, assist.gameObject);
			Set(assist, new[] { "m_DecideButton", "m_CancelButton", "m_TurnButton" }[i], copy.gameObject);
			Object.DestroyImmediate(button);
		}

		// Put-away mode: the HUD's button starts it; its bar holds the close, put-back-one and put-back-all buttons (the
		// controller's ButtonNo 100-102, each a sprite and an icon) and the box icon.
		var putAway = Object.FindObjectOfType<PutAwayModeController>();
		var hud = GameObject.Find("UI/DefaultUI").transform;
		Button("PutAway", hud, new Vector3(440f, 400f, 0f), putAway.gameObject).GetComponent<ButtonManager>().MethodToEnded = "StartMode";
		var bar = Object.FindObjectOfType<UIWindowInGameSceneSwitcher>().m_PutAwayModeUIBox;
		Button("CloseButton", bar, new Vector3(440f, 400f, 0f), putAway.gameObject).GetComponent<ButtonManager>().ButtonNo = 100;
		foreach (var name in new[] { "One", "All" })
		{
			var button = Button(name + "Button", bar, new Vector3(name == "One" ? -440f : -320f, -400f, 0f), putAway.gameObject).GetComponent<ButtonManager>();
			button.ButtonNo = name == "One" ? 101 : 102;
			Set(putAway, "m_" + name, new PutAwayModeController.ReverseButton { button = button, sprite = button.gameObject.AddComponent<exSprite>(), iconSprite = Add<exSprite>("Icon", button.transform) });
		}
		Object.FindObjectOfType<UIController>().m_PutAwayModeBoxIcon.transform.SetParent(bar, false);

		var game = GameObject.Find("Game").transform;

		// The tram to the other island; island 1's is repaired by its builder first.
		bool second = GameController.LoadMapNo == (int)MAP_TYPE.SECOND_MAP;
		var tram = Add<TramController>("Tram", game);
		tram.gameObject.tag = "GameObject";
		tram.gameObject.AddComponent<BoxCollider>();
		tram.transform.localPosition = new Vector3(-60f, 0f, 0f);
		Set(tram, "m_destination", second ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP);
		Set(tram, "m_tapAnim", tram.gameObject.AddComponent<Animation>());
		tram.m_tram = At(tram.transform, "TramBody").transform;
		if (!second) Set(tram, "m_builder", Building(Add<ExtendBuildingObject>("TramBuilder", tram.transform)));
		// The apron cat that a finished island-2 build or a new customer summons: its cat and apron sprites play their clips.
		Set(tram, "m_apronTramPrefab", EngineLoop.BuildAsset(() =>
		{
			var apronCat = Wire(new GameObject("ApronTram").AddComponent<TramCatController>());
			foreach (var sprite in apronCat.GetComponentsInChildren<exSprite>(true)) sprite.gameObject.AddComponent<exSpriteAnimation>();
			return apronCat.gameObject;
		}));
		Object.FindObjectOfType<MapController>().m_tramObject = Wire(tram, false);

		// Island 1's land to open: the broken bridge, staircase and beach and the bushes' signboards, each with its sign
		// id, kind, prices and the fields it opens, from Data/extendfields*.tsv.
		if (!second)
		{
			var firstMap = Object.FindObjectOfType<FirstMapManager>();
			// The broken bridge and staircase stand in the background, as the debug tools and the staircase's cat find them.
			var background = new GameObject("BackGround").transform;
			firstMap.GetBrokenBridge().name = "BrokenBridgeBase";
			firstMap.GetBrokenBridge().transform.SetParent(background, false);
			var staircase = FieldValue<ExtendFieldManager>(firstMap, "m_BrokenStaircase");
			staircase.name = "BrokenStaircaseBase";
			staircase.transform.SetParent(background, false);
			At(staircase.transform, "BrokenStaircaseSprite");
			var bushes = Add<BushManager>("BushBox(Clone)", game);
			var signs = new List<ExtendFieldManager>();
			foreach (var row in DataRows("extendfields"))
			{
				string name = row["name"];
				var sign = name.StartsWith("Broken") ? FieldValue<ExtendFieldManager>(firstMap, "m_" + name) : Add<ExtendFieldManager>(name, bushes.transform);
				if (sign.transform.parent == bushes.transform) signs.Add(sign);
				foreach (var rect in new[] { "FieldPos", "FieldSize" })
				{
					Set(sign, "m_" + rect, row[rect].Split(',').Select(c => new Vector2Int(int.Parse(c.Split(':')[0]), int.Parse(c.Split(':')[1]))).ToArray());
					row.Remove(rect);
				}
				row.Remove("name");
				Fill(sign, row);
				var first = FieldValue<Vector2Int[]>(sign, "m_FieldPos")[0];
				sign.transform.position = Object.FindObjectOfType<MapController>().GetPositionByCoord(first);
				sign.gameObject.tag = "GameObject";
				sign.gameObject.AddComponent<BoxCollider>();
			}
			Set(bushes, "m_signBoardList", signs);
			Set(Object.FindObjectOfType<MapController>(), "m_BushManager", bushes);
			Set(firstMap, "m_KanbanList", signs.ToArray());
		}

		// Island 2's bushes, one prefab a bush type of ExtendAreaManager's table (0-20): the ground the player taps (a
		// "BushCollider" over its 5x3 cells) asks the price; its cats clear it (ExtendCat2). The manager
		// stands in the island's scene, made anew (with its bushes) for each island.
		var areas = Add<ExtendAreaManager>("ExtendAreaManager", game);
		Set(areas, "m_bushPrefabList", Enumerable.Range(0, 21).Select(i => (Object)EngineLoop.BuildAsset(() =>
		{
			var bush = new GameObject("Bush" + i, typeof(Animation)).AddComponent<ExtendAreaObject>();
			var ground = Add<BoxCollider>("BushCollider", bush.transform);
			// (the ground lies behind what stands on and around it: the tram, the trees and rocks)
			ground.transform.localPosition = new Vector3(-2f, 3f, 50f);
			ground.size = new Vector3(16f, 8f, 1f);
			ground.tag = "GameObject";
			return bush.gameObject;
		})).ToList());
		Set(areas, "m_extendCatPrefab", CharaPrefab());
		Set(areas, "m_particlePrefab", EngineLoop.BuildAsset(() => new GameObject("ExtendParticle")));

		// The first map's trees and rocks stand under Game (the debug tools find them there); a new star rock is the
		// ROCKSTAR item; the axe and pickaxe pop-ups hold the tools the player drags onto a tree or a rock.
		var gc = Object.FindObjectOfType<GameController>();
		gc.m_TreeBox.transform.SetParent(game, false);
		gc.m_RockBox.transform.SetParent(game, false);
		gc.m_RockStar = (GameObject)Resources.Load("ROCKSTAR");
		// The price that rises over what a succession buys.
		Set(gc, "m_FieldText", EngineLoop.BuildAsset(() => Wire(new GameObject("FieldText").AddComponent<FieldText>()).gameObject));
		var uic = Object.FindObjectOfType<UIController>();
		Tools(uic.m_AXPopUp, "AX");
		Tools(uic.m_PickaxPopUp, "PICKAX");

		// The cat's pickaxe swing: the clip's event at its sixth frame (the rock's dust, then its crush).
		var chara = Object.FindObjectOfType<CatController>().characterPrefab;
		var swing = new[] { Character.DIRECTION.Front, Character.DIRECTION.Back }.Select(d => CharacterAnimeManager.GetAnimeName(CharaAnime.Pickaxe, d)).ToList();
		foreach (var clip in chara.GetComponent<exSpriteAnimation>().animations.Where(c => swing.Contains(c.name) && c.eventInfos.Count == 0))
		{
			var frame = clip.frameInfos[0];
			clip.frameInfos.Clear();
			for (int i = 0; i < 8; i++) clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { atlas = frame.atlas, index = frame.index, length = 1f / 12f });
			clip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = 6f / 12f, methodName = "AnimeEvent", intParam = 6 });
		}

		// The facility decos (Data/facilitydeco*.tsv): a main deco, its product, the sub decos that raise its level, and by
		// level (0 to the number of subs) the production time (seconds) and how many it holds.
		Set(gc, "m_FacilityDecoCsv", Table<FacilityDecoCsv>(DataRows("facilitydeco").Select(r => new FacilityDecoCsv.InnerClass
		{
			MainDeco = (ItemList)Enum.Parse(typeof(ItemList), r["MainDeco"]), ProductItem = (ItemList)Enum.Parse(typeof(ItemList), r["ProductItem"]),
			SubDeco = r["SubDeco"].Split(',').Select(i => (ItemList)Enum.Parse(typeof(ItemList), i)).ToArray(),
			Levels = r["ProductionTime"].Split(',').Zip(r["StackCount"].Split(','), (t, c) => new FacilityDecoCsv.LevelParam { ProductionTime = int.Parse(t), StackCount = int.Parse(c) }).ToArray()
		}).ToArray()));

		// The buildings repaired or built for coins: price, build time and kind from Data/buildings*.tsv, by object name.
		foreach (var building in Object.FindObjectsOfType<ExtendBuildingObject>())
			if (building.name != "TramBuilder") Building(building);
	}

	// A tool pop-up: five of the tool (one shown for a single tool), each dragged as the item it is named after.
	static void Tools(ToolPopUp popUp, string tool)
	{
		var icons = new List<exSprite>();
		for (int i = 0; i < 5; i++)
		{
			var icon = Add<exSprite>(tool, popUp.transform);
			icon.gameObject.AddComponent<BoxCollider>();
			icon.gameObject.AddComponent<Animation>();
			icon.tag = "UIObject";
			icons.Add(icon);
		}
		Set(popUp, "m_Sprites", icons);
		// (in front of the shutter's clip collider)
		Set(popUp, "m_SpritePositionsSingle", new List<Vector3> { new Vector3(0f, 0f, -1f) });
		Set(popUp, "m_SpritePositionsPenta", Enumerable.Range(0, 5).Select(i => new Vector3(i * 120f - 240f, 0f, -1f)).ToList());
		popUp.gameObject.SetActive(false);
	}

	// A tree's, a rock's, a (facility) decoration's or the goddess statue's blank art: the touch code reads the touch texture under a
	// tap; its middle fifth (the trunk, the stone, the figure) is touchable, the sides (where the neighbours' rects
	// overlap) let taps through to what stands behind.
	static Texture2D s_ObstacleTouchTexture;

	static partial void BuildItemBuild(GameObject item, ItemListParam.InnerClass row)
	{
		// A custom deco item: its parts' genres (Data/cdp*.tsv), the object that holds the parts and their manager.
		if (row.ShopType == ShopType.CDP_MAIN)
		{
			var genres = DataRows("cdp").Where(r => r["item"] == row.ObjectName.ToString())
				.Select(r => new CustomDecoPartsInfo.CustomDecoPartsGenre { name = r["genre"], objects = r["parts"].Split(',').ToList() }).ToList();
			Set(item.AddComponent<CustomDecoPartsInfo>(), "m_Genres", genres);
			item.AddComponent<CustomDecoPartsObject>();
			Wire(item.AddComponent<CDPDecopartsManager>(), false);
		}
		// A facility deco: its kind, its look by level (0-3), the trace of its level-up.
		var deco = item.GetComponent<FacilityDecoMain>();
		if (deco != null)
		{
			deco.FacilityDecoID = row.ObjectName;
			deco.LevelObject = Enumerable.Range(0, 4).Select(i => Add<exSprite>("Level_" + i, item.transform)).ToArray();
			deco.TraceParticlePrefab.AddComponent<ParticleEmitter>();
			// The products it holds (up to its highest level's stack), the icon a collected one sends to the shutter, its
			// experience stars.
			deco.CompleteItemSetting.prefab = EngineLoop.BuildAsset(() => new GameObject("CompletionItem", typeof(exSprite))).GetComponent<exSprite>();
			deco.CompleteItemSetting.box = item.transform;
			deco.CompleteItemSetting.positions = Enumerable.Range(0, 10).Select(i => new Vector3(i * 0.5f, 0f, -0.1f)).ToList();
			deco.GetItemPrefab = GetItemIcon();
			deco.ExpStarList = ExpStars(item.transform);
		}
		// A star rock: its present, shown once it is broken, is the server's (a new one draws its own from the master's
		// list); the item of it that the player taps, in front of the rock.
		if (row.ObjectName == ItemList.ROCKSTAR)
		{
			var rock = item.GetComponent<RockManager>();
			rock.m_RockType = RockManager.RockType.STAR;
			rock.m_IsNetworkPresent = true;
			foreach (var present in new[] { rock.m_LocalItem.gameObject, rock.m_NetworkItem })
			{
				present.AddComponent<BoxCollider>();
				present.transform.localPosition = new Vector3(0f, 1f, -1f);
				present.SetActive(false);
			}
		}
		// The goddess statue: its tap counter (the "Counter" text, with its clip), the figure its ten taps play, the
		// caution text of a failed call (the touch code's).
		var goddess = item.GetComponent<RockStarGenerator>();
		if (goddess != null)
		{
			var counter = item.transform.Find("Counter");
			counter.gameObject.AddComponent<Animation>();
			Set(goddess, "m_CounterHelper", counter.GetComponent<TextMeshHelper>());
			Set(goddess, "m_CounterMesh", counter.GetComponent<TextMesh>());
			FieldValue<GameObject>(goddess, "m_AnimateTarget").AddComponent<Animation>();
			var touch = Object.FindObjectOfType<TouchController>();
			if (touch != null) Set(goddess, "m_FieldCautionText", touch.m_FieldCautionText);
		}
		if (item.GetComponent<ObstacleTreeManager>() == null && item.GetComponent<RockManager>() == null && goddess == null
			&& row.ShopType != ShopType.DECORATION && row.ShopType != ShopType.CDP_MAIN
			&& row.ShopType != ShopType.PRODUCT_MAIN && row.ShopType != ShopType.PRODUCT_SUB) return;
		if (s_ObstacleTouchTexture == null)
		{
			s_ObstacleTouchTexture = new Texture2D(5, 1, TextureFormat.ARGB32, false);
			Set(s_ObstacleTouchTexture, "m_Pixels", new[] { Color.clear, Color.clear, Color.white, Color.clear, Color.clear });
		}
		item.GetComponent<exSprite>().atlas.touchTexture = s_ObstacleTouchTexture;
	}

	static ExtendBuildingObject Building(ExtendBuildingObject building)
	{
		// The gate cats hammer: the nail their animation takes from the character prefab.
		var chara = Object.FindObjectOfType<CatController>().characterPrefab.transform;
		if (chara.Find("nail") == null) EngineLoop.BuildAsset(() => Add<exSprite>("nail", chara));
		foreach (var row in DataRows("buildings").Where(r => r["name"] == building.name))
		{
			row.Remove("name");
			Fill(building, row);
		}
		// The gate cats walk up, one to each of its four work points, and back.
		Vector3 at = building.transform.position;
		Set(building, "m_GateNyan_Prefab", CharaPrefab());
		Set(building, "m_ToCheckPoints", new[] { at + new Vector3(-4f, 0f, 0f) });
		Set(building, "m_WorkPoints", new[] { at + new Vector3(-2f, 1f, 0f), at + new Vector3(2f, 1f, 0f), at + new Vector3(-2f, -1f, 0f), at + new Vector3(2f, -1f, 0f) });
		Set(building, "m_BackCheckPoints", new[] { at + new Vector3(-4f, 0f, 0f), at + new Vector3(-8f, 0f, 0f) });
		Set(building, "m_ExtendParticle_Prefab", EngineLoop.BuildAsset(() => new GameObject("ExtendParticle")));
		return building;
	}

	// ---- the shop layout: the "shop" list of /parameter/get, one category a row of Data/shop*.tsv
	// (id, islandIds, partial, categoryType, badge, badgeType, label, labelType, fileName, items as item names).
	static void ShopLayout()
	{
		var parameters = JsonMapper.ToObject(s_Server.parameters);
		var shop = new JsonData();
		shop.SetJsonType(JsonType.Array);
		foreach (var row in DataRows("shop"))
		{
			var category = new JsonData();
			foreach (var cell in row)
			{
				if (cell.Key == "items" || cell.Key == "islandIds")
				{
					var list = new JsonData();
					list.SetJsonType(JsonType.Array);
					foreach (var part in cell.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (cell.Key == "islandIds") { list.Add(int.Parse(part)); continue; }
						var item = new JsonData();
						item["itemId"] = (int)(ItemList)Enum.Parse(typeof(ItemList), part.Trim());
						// A custom deco item is sold with all its parts.
						var parts = new JsonData();
						parts.SetJsonType(JsonType.Array);
						foreach (var sold in DataRows("cdp").Where(r => r["item"] == part.Trim()).SelectMany(r => r["parts"].Split(',')))
						{
							var soldPart = new JsonData();
							soldPart["itemId"] = (int)(ItemList)Enum.Parse(typeof(ItemList), sold);
							parts.Add(soldPart);
						}
						item["parts"] = parts;
						list.Add(item);
					}
					category[cell.Key] = list;
				}
				else if (cell.Key == "id") category[cell.Key] = int.Parse(cell.Value);
				else if (cell.Key == "partial") category[cell.Key] = bool.Parse(cell.Value);
				else category[cell.Key] = cell.Value;
			}
			shop.Add(category);
		}
		parameters["shop"] = shop;
		s_Server.parameters = parameters.ToJson();
		// The same categories are the bundled layout the game falls back on when /parameter/get fails.
		var bundled = new List<ShopLayoutParam.InnerClass>();
		foreach (JsonData category in shop)
		{
			var row = new ShopLayoutParam.InnerClass { id = (int)category["id"], partial = (bool)category["partial"], categoryType = (string)category["categoryType"], badge = (string)category["badge"],
				badgeType = (string)category["badgeType"], label = (string)category["label"], labelType = (string)category["labelType"], fileName = (string)category["fileName"] };
			foreach (JsonData island in category["islandIds"]) row.islandIds.Add((int)island);
			foreach (JsonData item in category["items"])
				row.items.Add(new Drarivan.Models.StoreBuildingCategoryItemModel((int)item["itemId"], item["parts"].Cast<JsonData>().Select(part => new Drarivan.Models.StoreBuildingCategoryItemPartModel((int)part["itemId"])).ToList()));
			bundled.Add(row);
		}
		EngineLoop.RegisterResource("Parameter/ShopLayoutParam.param", () => Table<ShopLayoutParam>(bundled.ToArray()));
	}

	// ---- the shop dialog: the main and the detail shelf controllers (each lays out shelves from the shelf prefab),
	// the main and the detail header with their sign boards, the merchant cat.
	static void ShopParts(ShopDialog shop)
	{
		var shelf = ShelfPrefab();
		var controllers = new List<ShopShelfController>();
		foreach (var name in new[] { "ShelfController", "DetailShelfController" })
		{
			var controller = Add<ShopShelfController>(name, shop.transform);
			Set(controller, "m_shopShelfPrefab", shelf);
			controllers.Add(controller);
		}
		Set(shop, "m_shopShelfController", controllers);
		var headers = new List<GameObject>();
		foreach (var name in new[] { "Header", "DetailHeader" })
		{
			var header = new GameObject(name);
			header.transform.SetParent(shop.transform, false);
			var board = Add<ShopDialogSignBoard>("SignBoard", header.transform);
			Set(board, "m_dialog", shop);
			headers.Add(header);
			// The main header's tab scrolls back to the first shelf; the detail header's back button returns to the main shelves.
			if (name == "Header") Button(board.gameObject, board.gameObject).transform.localPosition = new Vector3(-300f, 420f, 0f);
			else Button("BackButton", header.transform, new Vector3(-300f, 420f, -1f), shop.gameObject, "CloseDetailShelfs");
		}
		Set(shop, "m_shopHeader", headers);
		Set(shop, "m_NyasuRightPrefab", EngineLoop.BuildAsset(() => new GameObject("NyasuRight")));
		FishingShopSpeech(shop);
		// A drag on the shelves scrolls them up and down, and the background with them: a quad whose texture offset moves.
		shop.m_ScrollState = ScrollState.HEIGHT;
		var background = Add<ShopBackground>("ShopBackground", shop.transform);
		var quad = background.gameObject.AddComponent<MeshRenderer>();
		quad.sharedMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
		Set(background, "m_BackgroundRenderer", quad);
		Set(shop, "m_shopBackground", background);
	}

	// A shelf: its category button and the prefab of the items it lays out.
	static GameObject ShelfPrefab()
	{
		return EngineLoop.BuildAsset(() =>
		{
			var shelf = new GameObject("Shelf").AddComponent<ShopShelf>();
			Set(shelf, "m_categoryButton", Wire(Add<ShopShelfCategoryButton>("CategoryButton", shelf.transform)));
			Set(shelf, "m_shopItemPrefab", ShopItemPrefab());
			// Its board, which the player drags to scroll (behind the items and the dialog's buttons).
			var board = Add<BoxCollider>("Board", shelf.transform);
			board.size = new Vector3(960f, 350f, 1f);
			board.transform.localPosition = new Vector3(0f, 0f, 3f);
			board.gameObject.tag = "Scroller";
			return WireSettings(shelf).gameObject;
		});
	}

	// An item on a shelf: its icon is the button the player taps.
	static GameObject ShopItemPrefab()
	{
		var item = WireSettings(new GameObject("ShopItem").AddComponent<ShopItem>());
		foreach (var level in new[] { "m_NextUnlockLevelIcon", "m_NextUnlockFishingLevelIcon" })
			Text(At(FieldValue<Component>(item, level).transform, "NextUnlockLevelText"));
		Set(item, "m_setOptionPrefab", SetOptionPrefab());
		// The shop extension's icon, the button it shows in place of the item's.
		var extend = ExtendShopIcon();
		extend.tag = "Button";
		extend.GetComponent<ButtonManager>().MethodToEnded = "ButtonReleased";
		Set(item, "m_ExtendShopIconPrefab", extend);
		var icon = FieldValue<exSprite>(item, "m_unlockedItemIcon").gameObject;
		icon.AddComponent<BoxCollider>();
		icon.tag = "Button";
		var button = icon.AddComponent<ButtonManager>();
		button.CallBackClass = item.gameObject;
		button.MethodToEnded = "ButtonReleased";
		return item.gameObject;
	}

	// The shop extension's icon: its sprite and one option part a shop level.
	static ExtendShopIconManager ExtendShopIcon()
	{
		return EngineLoop.BuildAsset(() =>
		{
			var icon = Wire(new GameObject("ExtendShopIcon", typeof(exSprite), typeof(BoxCollider), typeof(ButtonManager)).AddComponent<ExtendShopIconManager>());
			Set(icon.GetComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			Set(icon, "m_OptionPartsPrefab", Enumerable.Range(0, 5).Select(l => new GameObject("OptionParts" + l)).ToList());
			return icon;
		});
	}

	// ---- the merchant's confirmation: buy and don't-buy buttons, the price boards.
	static void AkindoParts(ShopAkindoDialog akindo)
	{
		akindo.m_BuyButton = Button("BuyButton", akindo.transform, new Vector3(150f, -300f, -1f), akindo.gameObject).gameObject;
		akindo.m_BuyButton.GetComponent<ButtonManager>().MethodToEnded = "OnTappedAcceptButton";
		akindo.m_NotBuyButton = Button("NotBuyButton", akindo.transform, new Vector3(-150f, -300f, -1f), akindo.gameObject).gameObject;
		akindo.m_NotBuyButton.GetComponent<ButtonManager>().MethodToEnded = "OnTappedCancelButton";
		At(akindo.transform, "Purchase");
		Set(akindo, "m_ExtendShopIconPrefab", ExtendShopIcon());
		akindo.m_ExtendCruiseShipIcon = Wire(Add<ExtendCruiseShipIconManager>("ExtendCruiseShipIcon", akindo.transform));
		// A facility deco's part: the main's product and time, the sub's saving, each with the help button (on its press).
		var deco = Wire(Add<FacilityDecoBuyDialog>("FacilityDeco", akindo.transform), false);
		Set(akindo, "m_FacilityDecoBuyDialog", deco);
		foreach (var panel in new[] { "UIMain", "UISub" })
			Button("HelpButton", deco.transform.Find(panel), new Vector3(300f, 100f, -1f), deco.gameObject, "").GetComponent<ButtonManager>().MethodToInvoke = "ButtonPressed";
		foreach (var icon in new[] { "MainItemIcon", "SubItemIcon" }) deco.transform.Find(icon).gameObject.AddComponent<MeshRenderer>();
		At(deco.transform, "MainSpecText/Text1");
		At(deco.transform, "MainProductNameText/Text2");
		WireSettings(akindo);
	}

	// ---- the custom deco merchant: the genre tabs, the parts' buttons (four a page), the chosen parts shown on the base,
	// the parts to buy with their ruby prices, and the buttons of its three modes (choose, the price, use ruby).
	const int CDP_GENRES = 3, CDP_PAGE = 4;

	static void CDPParts(ShopAkindoCDPDialog d)
	{
		var select = At(d.transform, "SelectMode").transform;
		var result = At(d.transform, "ResultMode").transform;
		var useRuby = At(d.transform, "UseRubyMode").transform;
		Set(d, "m_SelectMode", select.gameObject);
		Set(d, "m_ResultMode", result.gameObject);
		Set(d, "m_UseRubyMode", useRuby.gameObject);
		var tabs = new List<ShopAkindoCDPDialog.TabButtonParts>();
		for (int i = 0; i < CDP_GENRES; i++)
		{
			var tab = Button(i.ToString(), At(select, "Tabs").transform, new Vector3(i * 200f - 200f, 300f, -1f), d.gameObject, "OnGenreButtonTapped").GetComponent<ButtonManager>();
			tabs.Add(new ShopAkindoCDPDialog.TabButtonParts { parent = tab.transform, button = tab, text = Text(At(tab.transform, "Text")), color = At(tab.transform, "Color").AddComponent<exSpriteBorder>(), stamp = At(tab.transform, "Stamp").AddComponent<Animation>() });
		}
		Set(d, "m_TabButtonList", tabs);
		Set(d, "m_ItemButtonParent", At(select, "Items").transform);
		Set(d, "m_ItemButtonPrefab", EngineLoop.BuildAsset(() =>
		{
			var button = Button("ItemButton", null, Vector3.zero, d.gameObject, "OnPartsButtonTapped").GetComponent<ButtonManager>();
			CDPItemParts(button.transform);
			return button.gameObject;
		}));
		Set(d, "m_ItemButtonPosition", Enumerable.Range(0, CDP_PAGE).Select(i => new Vector3(i * 150f - 225f, 100f, -1f)).ToList());
		Set(d, "m_ResultItemList", Enumerable.Range(0, CDP_GENRES).Select(i => CDPItemParts(At(result, "Item_" + i).transform)).ToList());
		Set(d, "m_ResultPriceList", Enumerable.Range(0, CDP_GENRES).Select(i =>
		{
			var price = At(result, "Price_" + i).transform;
			return new ShopAkindoCDPDialog.PriceParts { parent = price, name = Text(At(price, "Name")), price = Text(At(price, "Price")) };
		}).ToList());
		var shown = At(select, "Result").transform;
		Set(d, "m_SelectItemResult", shown);
		Set(d, "m_SelectItemResultParam", Enumerable.Range(0, 4).Select(i => new ShopAkindoCDPDialog.SelectItemResultParam { position = new Vector3(0f, -100f, -1f), scale = 1f / (i + 1) }).ToList());
		Set(d, "m_ResultBox", At(shown, "Box").transform);
		// (the right arrow, button 0, turns to the next page; the left one back)
		var left = Button("LeftArrow", select, new Vector3(-350f, 100f, -1f), d.gameObject, "OnPageButtonTapped").GetComponent<ButtonManager>();
		left.ButtonNo = 1;
		Set(d, "m_SelectItemLeftArrow", left);
		Set(d, "m_SelectItemRightArrow", Button("RightArrow", select, new Vector3(350f, 100f, -1f), d.gameObject, "OnPageButtonTapped").GetComponent<ButtonManager>());
		var info = At(select, "Info").transform;
		Set(d, "m_SelectModeParts", new ShopAkindoCDPDialog.SelectModeParts
		{
			name = Text(At(info, "Name")), price = Text(At(info, "Price")), priceLabel = At(info, "PriceLabel").AddComponent<exSpriteBorder>(),
			priceIcon = CDPSprite(At(info, "PriceIcon")), selected = At(info, "Selected"), totalPrice = Text(At(info, "TotalPrice"))
		});
		Set(d, "m_ResultModeParts", new ShopAkindoCDPDialog.ResultModeParts { totalPrice = Text(At(result, "TotalPrice")) });
		Set(d, "m_UseRubyModeParts", new ShopAkindoCDPDialog.UseRubyModeParts { totalPrice = Text(At(useRuby, "TotalPrice")) });
		foreach (var mode in new[] { select, result, useRuby })
		{
			string method = mode == select ? "OnMainButtonTapped" : mode == result ? "OnResultButtonTapped" : "OnUseRubyButtonTapped";
			Button(mode == select ? "YesButton" : "BuyButton", mode, new Vector3(150f, -300f, -1f), d.gameObject, method);
			Button(mode == select ? "NoButton" : "CancelButton", mode, new Vector3(-150f, -300f, -1f), d.gameObject, method);
		}
	}

	// A part's icon, frame, count and "now" mark.
	static ShopAkindoCDPDialog.ItemButtonParts CDPItemParts(Transform parent)
	{
		var sprite = At(parent, "Sprite");
		sprite.AddComponent<MeshRenderer>();
		return new ShopAkindoCDPDialog.ItemButtonParts
		{
			parent = parent, item = CDPSprite(sprite), frame = At(parent, "Frame").AddComponent<exSpriteBorder>(),
			countSprite = CDPSprite(At(parent, "CountSprite")), countText = Text(At(parent, "CountSprite/CountText")), now = CDPSprite(At(parent, "Now"))
		};
	}

	// A sprite with its (blank) atlas.
	static exSprite CDPSprite(GameObject go)
	{
		var sprite = go.AddComponent<exSprite>();
		Set(sprite, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		return sprite;
	}

	// ---- helpers
	/// <summary>
	/// Wire, and the parts of the component's serializable settings (a price board's sprite and text ...): each empty
	/// object, sprite or text of them gets a blank child (under their part named parent or board, where they have one: hiding it hides them).
	/// </summary>
	static T WireSettings<T>(T c) where T : Component
	{
		for (var t = c.GetType(); t.Assembly == typeof(GameController).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
			{
				var settings = f.GetValue(c);
				if (settings == null || settings is Object || !f.FieldType.IsSerializable || f.FieldType.Assembly != t.Assembly || f.FieldType.IsValueType || f.FieldType.IsArray) continue;
				Component under = c;
				if ((settings.GetType().GetField("parent") ?? settings.GetType().GetField("board")) is FieldInfo p && p.GetValue(settings) == null)
				{
					under = Child(c, f.Name + "." + p.Name).transform;
					p.SetValue(settings, p.FieldType == typeof(GameObject) ? (object)under.gameObject : under.gameObject.AddComponent(p.FieldType));
				}
				foreach (var part in settings.GetType().GetFields(ALL))
				{
					if (part.GetValue(settings) != null) continue;
					Type pt = part.FieldType;
					if (pt == typeof(GameObject)) part.SetValue(settings, Child(under, f.Name + "." + part.Name));
					else if (typeof(Component).IsAssignableFrom(pt) && !pt.IsAbstract && pt.Assembly != t.Assembly || pt == typeof(TextMeshHelper))
					{
						var go = Child(under, f.Name + "." + part.Name);
						if (pt == typeof(TextMeshHelper)) go.AddComponent<TextMesh>();
						var v = go.AddComponent(pt);
						if (v is exSprite) Set(v, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
						part.SetValue(settings, v);
					}
				}
			}
		return Wire(c);
	}
}
