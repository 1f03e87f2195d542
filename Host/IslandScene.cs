// The start: what the island scene held, built in code, and the tables it held as assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	// Where the UI stands, the title's and the island's alike: a dialog kept from the title keeps its place on the island.
	static readonly Vector3 UI_PLACE = new Vector3(100000f, 0f, 0f);

	// ---- game_newIsland (SwitchFriendIsland reloads the same island scene)
	static void BuildIsland()
	{
		// The UI stands apart from the island (Unity keeps them on their own layers): a ray of one camera meets only its own.
		var ui = new GameObject("UI");
		ui.transform.position = UI_PLACE;
		var uiCamera = Add<Camera>("UICamera");
		uiCamera.gameObject.AddComponent<UICamera>();
		// The UI counts in pixels: the scene's UI camera takes its size from the screen's aspect (500 on a wide screen).
		uiCamera.gameObject.AddComponent<CameraSizeSwitch>();
		uiCamera.transform.position = UI_PLACE + new Vector3(0f, 0f, -1000f);
		var gameCamera = Add<Camera>("GameCamera");
		gameCamera.tag = "MainCamera";
		gameCamera.gameObject.AddComponent<GameCamera>();
		// Where the scene held it: in front of the whole map (objects stand at z = y - 10).
		gameCamera.transform.position = GameCamera.POSITION_DEFAULT;
		Add<exSpriteBorder>("Bg", new GameObject("BgParent").transform);
		var game = new GameObject("Game");

		// The parts of the UI prefab the code finds by path.
		foreach (var path in new[] { "DefaultUI/Ruby", "DefaultUI/EventCurrency", "DefaultUI/UIUpgradeEvent" })
			At(ui.transform, path);
		Wire(Text(At(ui.transform, "DefaultUI/Money")).gameObject.AddComponent<MoneyCounterManager>());
		Wire(Text(At(ui.transform, "DefaultUI/CatCoin")).gameObject.AddComponent<CatCoinCounterManager>());
		// The event currency's frame (UIController.m_EventCurrency) with its counter and, below, its icon: the game shows, hides
		// and fills it while an event runs and flies the flower points into it. It stands beside the HUD's buttons, whose
		// settings show DefaultUI/EventCurrency for the PKids trade alone.
		var eventCurrency = Text(At(ui.transform, "EventCurrencyFrame")).gameObject;
		Wire(eventCurrency.AddComponent<EventCurrencyCounterManager>());
		Wire(At(ui.transform, "UIFishingFight").AddComponent<FishingFightUI>());
		Wire(At(ui.transform, "FishingPopUp").AddComponent<FishingPopup>());
		At(ui.transform, "FishingCollider").AddComponent<ButtonManager>();
		var fishery = At(ui.transform, "FisheryPopup");
		At(fishery.transform, "Info/TimeMeter/MeterBtm/MeterMid").AddComponent<exSpriteBorder>();
		Text(At(fishery.transform, "Info/TimeMeter/MeterBtm/Count"));
		Text(At(fishery.transform, "Info/TimeMeter/ShortTimeBtn/RubyBase/Number"));
		At(fishery.transform, "Menu/FrontPage");
		At(fishery.transform, "Count").AddComponent<FisheryBoatCountPopUp>();
		Wire(fishery.AddComponent<FisheryBoatDialog>());
		Wire(Add<SailorCatLoopAnimation>("SailorCat", game.transform));

		var chara = CharaPrefab();
		var tables = new { items = ItemTable(), prices = PriceTable(), levels = LevelTable() };
		var gc = Add<GameController>("GameController");
		gc.m_ItemList = tables.items;
		gc.m_ItemPriceListParam = tables.prices;
		gc.m_LevelController = tables.levels;
		gc.m_Game = game;
		gc.m_UI = ui;
		gc.m_MainCamera = gameCamera;
		gc.m_ConnectDecoPart = Add<DecoPartConnectManager>("ConnectDecoPart", game.transform);
		gc.m_UnderConnectDecoPart = Add<DecoPartConnectManager>("UnderConnectDecoPart", game.transform);
		gc.m_ConnectTileDecoPart = Add<DecoPartConnectManager>("ConnectTileDecoPart", game.transform);
		gc.m_BalloonCat = EngineLoop.BuildAsset(() => new GameObject("BalloonCat", typeof(CatBalloonAnimationManager)));
		Wire(gc);
		// The EL_Singletons of the island: they read the tables and the save from here on and outlive the scene.
		foreach (var t in new[] { typeof(AccessoryManager), typeof(TravelerController) })
			Wire(new GameObject(t.Name).AddComponent(t));
		Wire(Add<BackGroundAnimation>("DialogBackGround", ui.transform));
		var uic = Add<UIController>("UIController", ui.transform);
		uic.m_UICamera = uiCamera;
		uic.m_GrowMeter = Wire(Add<GrowMeter>("GrowMeter", ui.transform), false);
		// A facility deco's part of it: an icon for each of its subs on the islands (three at most), shown by the meter; each a
		// button to it (its press brings the camera to that sub), in a row above the ruby button.
		uic.m_GrowMeter.m_FacilityDecoIcon = Enumerable.Range(1, 3).Select(i => Button("SubDeco" + i, uic.m_GrowMeter.m_FacilityDecoRoot.transform, new Vector3(i * 60f - 20f, 80f, 0f), uic.m_GrowMeter.gameObject, "ButtonPressed").gameObject.AddComponent<exSprite>()).ToArray();
		// Its ruby button skips the time of what the meter shows. The meter comes up 100 to the left of the tap and 20 below
		// it (UI units): the button stands where the player tapped.
		Button(uic.m_GrowMeter.m_ShortageButton, uic.m_GrowMeter.gameObject, "ButtonPressed").transform.localPosition = new Vector3(100f, 20f, 0f);
		uic.m_TreeSignPopup = Wire(Add<ToolPopUp>("TreeSignPopUp", ui.transform));
		uic.m_AXPopUp = Wire(Add<ToolPopUp>("AXPopUp", ui.transform));
		uic.m_PickaxPopUp = Wire(Add<ToolPopUp>("PickaxPopUp", ui.transform));
		uic.m_EventBreedPopUp = Wire(Add<EventBreedPopUp>("EventBreedPopUp", ui.transform), false);
		uic.m_UpgradeEventPopUpHelper = Wire(Add<UpgradeEventPopUpHelper>("UpgradeEventPopUp", ui.transform), false);
		// The item shutter: its frame, its clip collider and the shelf list with its header line. It rests shut 600 pixels
		// left of its open place, off the screen's left edge but for its grip; it lies behind the HUD's other buttons.
		var shutterRoot = At(ui.transform, "Shutter").transform;
		shutterRoot.localPosition = new Vector3(-800f, 0f, 1f);
		var shutter = Add<ShutterParentManager>("ShutterParent", shutterRoot);
		shutter.transform.localPosition = new Vector3(-600f, 0f, 0f);
		At(Wire(Add<ShutterNormalManager>("NormalShutter", shutter.transform)).transform, "HeaderLine");
		shutter.m_ItemInformation = Wire(Add<ShutterItemInfomation>("ItemInformation", shutter.transform), false);
		uic.m_ShutterParent = Wire(shutter).gameObject;
		uic.m_ExperienceNum = Add<Animation>("ExperienceNum", uic.transform).gameObject;
		uic.m_EventCurrency = eventCurrency.AddComponent<exSpriteBorder>();
		// The screenshot icon, shown from level 10: a HUD button whose custom action (UIController.Open runs it) captures the
		// screen by its TweetShare into the screenshot dialog.
		var shot = Button("ScreenShotIcon", ui.transform, new Vector3(320f, 400f, 0f), uic.gameObject, "Open").gameObject.AddComponent<ScreenShotAction>();
		Set(shot.GetComponent<ButtonManager>(), "m_customAction", shot);
		Set(shot, "m_captureCtrl", shot.gameObject.AddComponent<TweetShare>());
		Wire(uic);
		uic.m_EventCurrencyIcon.transform.SetParent(eventCurrency.transform, false);
		// The HUD: buttons that UIController.Open turns into "Dialog" + their name, and the shutter's Config button.
		var hud = At(ui.transform, "DefaultUI").transform;
		string[] huds = { "SHOP", "PresentBox", "OrderLine", "MyIslandMenu", "Ruby/AddRuby", "Money/AddMoney" };
		for (int i = 0; i < huds.Length; i++)
		{
			int slash = huds[i].IndexOf('/');
			var parent = slash < 0 ? hud : At(hud, huds[i].Substring(0, slash)).transform;
			Button(huds[i].Substring(slash + 1), parent, new Vector3(i * 120f - 400f, 400f, 0f) - (parent == hud ? Vector3.zero : parent.localPosition), uic.gameObject)
				.GetComponent<ButtonManager>().MethodToEnded = "Open";
		}
		// The SHOP button is the one the game hides and shows, with its badges (one a BadgeType, each with its count's text).
		var shop = hud.Find("SHOP");
		uic.m_ShopButton = shop.gameObject.AddComponent<exSpriteBorder>();
		uic.m_ShopBadges = Enumerable.Range(0, (int)UIController.BadgeType.Max).Select(i =>
		{
			var badge = Add<exSprite>("Badge_" + i, shop);
			badge.gameObject.SetActive(false);
			return new UIController.BadgeContainer { badge = badge, text = Text(At(badge.transform, "Text")) };
		}).ToArray();
		// The shutter's grip (tapped or pulled, it slides the shutter open or shut) on its right edge, and its Config button
		// above the shelves (the top row's boxes reach up to 192.5), over no box.
		var grip = Add<BoxCollider>("Grip", shutter.transform);
		grip.tag = "UI";
		grip.transform.localPosition = new Vector3(620f, 0f, 0f);
		grip.size = new Vector3(40f, 200f, 1f);
		Button("Config", shutter.transform, new Vector3(300f, 260f, 0f), shutter.gameObject).size = new Vector3(80f, 80f, 1f);
		// The explorer pop-up's count line for each scoop.
		foreach (var tool in new[] { "EXPLORERSCOOP", "EXPLORERSCOOPGOOD", "EXPLORERSCOOPBEST", "EXPLORERSCOOPSTAR" })
			Text(At(At(uic.m_ExplorerPopUp.transform, tool + "/Counter").AddComponent<exSpriteBorder>().transform, "Count"));
		// The touch controller's move-assist arrow and buttons and the caution text prefabs it copies onto fields and the UI.
		var touch = Add<TouchController>("TouchController");
		touch.m_GameCamera = gameCamera;
		touch.m_UICamera = uiCamera;
		// The camera that turns the player's drags on the island into the game camera's moves: it keeps the game camera's
		// size and draws nothing.
		touch.m_TouchAssistCamera = Add<Camera>("TouchAssistCamera");
		touch.m_TouchAssistCamera.enabled = false;
		touch.m_TouchAssistCamera.gameObject.AddComponent<TouchAssist>();
		touch.m_ObjectMoveAssist = Wire(Add<Animation>("ObjectMoveAssist", ui.transform).gameObject.AddComponent<AssistArrow>());
		Wire(Add<Animation>("ObjectMoveAssistButtons", ui.transform).gameObject.AddComponent<ObjectMoveAssistButtons>());
		// An asset: a copy in the scene animates and destroys itself.
		touch.m_FieldCautionText = EngineLoop.BuildAsset(() => Wire(new GameObject("FieldCautionText").AddComponent<FieldText>()).gameObject);
		touch.m_UICautionText = EngineLoop.BuildAsset(() => { var text = Text(new GameObject("UICautionText")); text.gameObject.AddComponent<UICautionText>().m_TextMeshHelper = text; return text.gameObject; });
		gc.m_TouchController = Wire(touch);
		var pc = Add<PlayerController>("PlayerController");
		pc.m_ItemList = tables.items;
		Set(pc, "m_LvController", tables.levels);
		Wire(pc);
		var map = Add<MapController>("MapController", game.transform);
		var firstMap = Add<FirstMapManager>("FirstMap", map.transform);
		foreach (var part in new[] { "m_BrokenBridge", "m_BrokenStaircase", "m_BrokenSandyBeach" })
			Set(firstMap, part, Wire(Add<ExtendFieldManager>(part.Substring(2), firstMap.transform)));
		Set(map, "m_FirstMapManager", Wire(firstMap));
		Wire(map);
		var basePoint = Add<TravelerBasePoint>("TravelerBasePoint", game.transform);
		Set(basePoint, "m_builder", Wire(Add<ExtendBuildingObject>("Builder", basePoint.transform)));
		Set(basePoint, "m_mailBox", Add<Animation>("MailBox", basePoint.transform).gameObject);
		Set(basePoint, "m_travelTimerObj", Add<CommonTimer>("TravelTimer", basePoint.transform));
		Set(basePoint, "m_travelTimeMetor", Wire(Add<TravelerTravelTimer>("TravelTimeMeter", basePoint.transform)));
		Wire(basePoint);
		var cats = Add<CatController>("CatController", game.transform);
		cats.characterPrefab = chara;
		Set(cats, "m_travelerParachutePrefab", EngineLoop.BuildAsset(() => new GameObject("TravelerParachute")));
		Wire(cats);
		var customers = Add<CustomerManager>("CustomerManager", game.transform);
		// Island 2's customers: the character prefab with the Customer kind of character.
		customers.characterPrefab = CharaPrefab(typeof(Customer));
		Wire(Add<CustomerLotController>("CustomerLotController", customers.transform));
		Wire(customers);
		// The ship starts before the tutorial, which decides whether it shows (the island named).
		Wire(Add<ShipController>("ShipController"));
		// The tutorial stands at the UI's place as a root: it makes its speech bubbles at its local position.
		var tutorial = Add<TutorialController>("TutorialController");
		tutorial.transform.position = ui.transform.position;
		tutorial.m_UICamera = uiCamera;
		Wire(Object.FindObjectOfType<TutorialController>());
		Add<AchievementController>("AchievementController");
		Wire(Add<PutAwayModeController>("PutAwayModeController"));
		var switcher = Add<UIWindowInGameSceneSwitcher>("UIWindowInGameSceneSwitcher", ui.transform);
		switcher.m_DefaultUIBox = hud;
		Wire(switcher);
		Add<ServerStatusController>("ServerStatusController");
		Add<AutoSave>("AutoSave");
		Wire(Add<FriendIslandController>("FriendIslandController"));
		foreach (var t in new[] { typeof(TileDecopartsManager), typeof(WelComeManager), typeof(ShopLevelController),
			typeof(CruiseShipManager), typeof(ShopLineManager), typeof(OrderShopPositionManager), typeof(ShopOrderManager), typeof(AnimalController), typeof(CustomerBookManager) })
			Wire(new GameObject(t.Name).AddComponent(t));
		Object.FindObjectOfType<OrderShopPositionManager>().m_waitCharaPrefab = chara;
		// The order shop's per-level parts (blank art): an option parts prefab and a texture name for each shop level.
		Set(Object.FindObjectOfType<OrderShopPositionManager>(), "m_OptionPartsPrefab", Enumerable.Range(0, 7).Select(l => EngineLoop.BuildAsset(() => new GameObject("OptionParts" + l))).ToList());
		Set(Object.FindObjectOfType<OrderShopPositionManager>(), "m_TextureName", Enumerable.Range(0, 7).Select(l => "OrderShop" + l).ToArray());
		// It stands on the island as Game/CATHOUSE, where the shop's extension and its icon find it.
		Object.FindObjectOfType<OrderShopPositionManager>().name = "CATHOUSE";
		Object.FindObjectOfType<OrderShopPositionManager>().transform.SetParent(game.transform, false);
		// Its collider (m_Collider, which its level turns on once the shop is open) stands on it over its counter and mat
		// (blank art), and a tap on it goes to ShopOrderManager: the order of the cat waiting in front, or CAUTION4.
		var house = Object.FindObjectOfType<OrderShopPositionManager>();
		Object.DestroyImmediate(house.m_Collider.gameObject);
		var shape = new Mesh();
		shape.SetVertices(new List<Vector3> { new Vector3(-1f, 0f, 0f), new Vector3(5f, 6f, 0f) });
		(house.m_Collider = house.gameObject.AddComponent<MeshCollider>()).sharedMesh = shape;
		house.tag = "GameObject";
		var tap = house.gameObject.AddComponent<ButtonManager>();
		tap.CallBackClass = Object.FindObjectOfType<ShopOrderManager>().gameObject;
		tap.MethodToEnded = "ButtonReleased";
		// The ship rides on a parent that island 2 moves; the cruise ship comes from a prefab per level.
		Object.FindObjectOfType<ShipController>().transform.SetParent(At(game.transform, "Ship").transform, false);
		var cruise = Object.FindObjectOfType<CruiseShipManager>();
		cruise.cruiseShipPrefab = Enumerable.Range(1, 5).Select(l => "Prefabs/CruiseShip" + l).ToArray();
		foreach (var path in cruise.cruiseShipPrefab) Prefab<CruiseShip>(path);
		Add<WebRequest>("WebRequest");
		// A switch of islands loads the scene alone: the boot scene's dialog manager is gone with it.
		if (Object.FindObjectOfType<DialogManager>() == null) Add<DialogManager>("DialogManager");
		// Fishing first: it builds the fishing point, harbour and cave that the building area prices.
		BuildIslandFishing();
		BuildIslandStart();
		BuildIslandBuild();
		BuildIslandFarm();
		BuildIslandOrders();
		BuildIslandEvents();
		BuildIslandFriends();
		BuildIslandDebug();
	}

	// The character prefab: the sprite and its animation with a clip (one blank frame, played once) for each name the
	// character code asks for, the collider tagged "Chara" that taps hit, the animation and accessory managers, the character.
	static GameObject CharaPrefab(Type kind = null)
	{
		return EngineLoop.BuildAsset(() =>
		{
			var go = new GameObject("Character");
			go.tag = "Chara";
			go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
			// Its frames show one element of a blank atlas, named as the accessories that follow it look it up.
			var atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements.Add(new exAtlas.Element { name = "cat" });
			go.AddComponent<exSprite>().SetSprite(atlas, 0);
			var clips = go.AddComponent<exSpriteAnimation>();
			var names = new HashSet<string>();
			foreach (CharaAnime anime in Enum.GetValues(typeof(CharaAnime)))
				foreach (var direction in new[] { Character.DIRECTION.Front, Character.DIRECTION.Back })
					try { names.Add(CharacterAnimeManager.GetAnimeName(anime, direction)); }
					catch (KeyNotFoundException) { }
			foreach (var name in names.Where(n => n != null))
			{
				var clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
				clip.name = name;
				clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { atlas = atlas, index = 0, length = 1f / 3f });
				clips.animations.Add(clip);
			}
			go.AddComponent<CharacterAnimeManager>().shadow = Add<exSprite>("Shadow", go.transform).gameObject;
			go.AddComponent<CharacterAccessoryManager>();
			Wire((Character)go.AddComponent(kind ?? typeof(Character)));
			return go;
		});
	}

	// ---- tables the scene held as assets (Host/Data): one item row per id (0..ItemListCount.N - 1), as the code indexes
	// them, with each row of items*.tsv applied onto its item; the price list; the level table, one row per level.
	static ItemListParam s_ItemTable;

	static ItemListParam ItemTable()
	{
		if (s_ItemTable != null) return s_ItemTable;
		var rows = Enumerable.Range(0, (int)ItemListCount.N).Select(i =>
		{
			var row = new ItemListParam.InnerClass();
			Set(row, "m_ObjectId", i);
			Set(row, "m_ObjectName", (ItemList)i);
			return row;
		}).ToArray();
		foreach (var cells in DataRows("items"))
			Fill(rows[(int)(ItemList)Enum.Parse(typeof(ItemList), cells["ObjectName"])], cells);
		return s_ItemTable = Table<ItemListParam>(rows);
	}

	static ItemPriceList PriceTable()
	{
		var rows = Rows<ItemPriceList.InnerClass>("prices");
		foreach (var row in rows) row.ObjectId = (int)row.ObjectName;
		return Table<ItemPriceList>(rows);
	}

	static LevelController LevelTable()
	{
		var rows = Enumerable.Range(0, 101).Select(l => new LevelController.InnerClass()).ToArray();
		foreach (var cells in DataRows("levels"))
		{
			int level = int.Parse(cells["Level"]);
			cells.Remove("Level");
			Fill(rows[level], cells);
		}
		return Table<LevelController>(rows);
	}

	// ---- item prefabs: Resources.Load of an item's name answers its object, built by one rule from its row
	static void RegisterItems()
	{
		foreach (var row in ItemTable().Param)
		{
			var item = row;
			EngineLoop.RegisterResource(item.ObjectName.ToString(), () => ItemPrefab(item));
		}
	}

	/// <summary>
	/// An item's object: named after the item, tagged "GameObject" with a collider over its diamond (DiamondSide cells) for
	/// the touch code's ray casts, an exSprite, its ObjectManager, the managers its kind needs (ItemManagers) with the
	/// children and parts their fields name, then what each area adds (BuildItem hooks).
	/// </summary>
	static GameObject ItemPrefab(ItemListParam.InnerClass row)
	{
		var go = new GameObject(row.ObjectName.ToString());
		go.tag = "GameObject";
		int side = Math.Max(1, row.DiamondSide);
		var mesh = new Mesh();
		mesh.SetVertices(new List<Vector3> { new Vector3(-2f * side, 0f, 0f), new Vector3(2f * side, 2f * side, 0f) });
		go.AddComponent<MeshCollider>().sharedMesh = mesh;
		var sprite = go.AddComponent<exSprite>();
		Set(sprite, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		// The blank sprite's quad is that rect too: the collider the touch code makes anew on a placed object
		// (TouchController.ColliderChange) takes the sprite's mesh.
		sprite.customSize = true;
		sprite.anchor = exPlane.Anchor.LowerCenter;
		sprite.width = 4f * side;
		sprite.height = 2f * side;
		var manager = go.AddComponent<ObjectManager>();
		manager.m_Item = row.ObjectName;
		manager.m_SideDiamond = side;
		foreach (var type in ItemManagers(row))
			Wire(go.AddComponent(type), false);
		// The children the managers find by path.
		if (go.GetComponent<FieldManager>() != null || go.GetComponent<FlowerBedManager>() != null) At(go.transform, "Texture").AddComponent<Animation>();
		if (go.GetComponent<FlowerBedManager>() != null) At(go.transform, "fountain");
		if (go.GetComponent<RockStarGenerator>() != null) Text(At(go.transform, "Counter"));
		if (go.GetComponent<ProcessingFacilityManager>() != null)
		{
			foreach (var path in new[] { "Bg", "isBuilding", "isPresent" }) At(go.transform, path);
			At(go.transform, "CoverLeft/Panel/BuildingIcon").AddComponent<exSprite>();
		}
		BuildItemStart(go, row);
		BuildItemBuild(go, row);
		BuildItemFarm(go, row);
		BuildItemOrders(go, row);
		BuildItemFishing(go, row);
		BuildItemEvents(go, row);
		BuildItemFriends(go, row);
		BuildItemDebug(go, row);
		return go;
	}

	/// <summary>
	/// The managers an item's kind needs, keyed as the code keys on them: the item itself where the code names it (the
	/// field, the flower bed, the animal pens, the fruit trees, the first island's obstacles), else its ShopType and
	/// facility columns.
	/// </summary>
	static IEnumerable<Type> ItemManagers(ItemListParam.InnerClass row)
	{
		ItemList item = row.ObjectName;
		if (item == ItemList.FIELD) yield return typeof(FieldManager);
		else if (item == ItemList.FLOWERBED) yield return typeof(FlowerBedManager);
		else if (ItemUtility.IsAnimalFrameItem(item)) yield return typeof(DomesticAnimalManager);
		else if (ItemUtility.IsTreeItem(item)) yield return typeof(TreeManager);
		else if (item == ItemList.TREE1 || item == ItemList.TREE2 || item == ItemList.TREE3 || item == ItemList.TREEBIG5) yield return typeof(ObstacleTreeManager);
		else if (item == ItemList.ROCK || item == ItemList.ROCKBIG5 || item == ItemList.ROCKSTAR) yield return typeof(RockManager);
		else if (item == ItemList.GODDESSSTATUES) yield return typeof(RockStarGenerator);
		else if (item == ItemList.SLOPE) yield return typeof(Slope);
		else if (row.ShopType == ShopType.BUILDING && row.FacilityId >= 0) yield return typeof(ProcessingFacilityManager);
		else if (row.ShopType == ShopType.EVENT_FACILITY) yield return typeof(EventFacilityManager);
		else if (row.ShopType == ShopType.EVENTBREED) yield return typeof(EventBreedManager);
		else if (row.ShopType == ShopType.UPGRADEEVENT) yield return typeof(UpgradeEventManager);
		else if (row.ShopType == ShopType.PRODUCT_MAIN) yield return typeof(FacilityDecoMain);
		else if (row.ShopType == ShopType.PRODUCT_SUB) yield return typeof(FacilityDecoSub);
	}

	static T Table<T>(Array rows) where T : ScriptableObject
	{
		var table = ScriptableObject.CreateInstance<T>();
		Set(table, "m_Param", rows);
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}
}
