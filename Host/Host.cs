// The start: does the engine's part for the scenes the game loads (builds in code what each scene holds), runs the game-server stand-in, then runs frames.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Host.exe [data folder] [frames]: the save data and PlayerPrefs go in the data folder; the game runs that many frames
/// of 1/30 s (the rate GameController sets) and prints what it logs. Exit code 1 when the game logged an exception.
/// Tests boot the game in-process through the same entry points: Boot, RunFrames / RunUntil, Server, Shutdown.
/// </summary>
public static class Host
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static int s_Exceptions;
	static GameServer s_Server;

	static Host() { Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) s_Exceptions++; }; }

	/// <summary>The game-server stand-in the game talks to (started by Boot).</summary>
	public static GameServer Server { get { return s_Server; } }

	/// <summary>The exceptions the game logged since Boot.</summary>
	public static int Exceptions { get { return s_Exceptions; } }

	/// <summary>Whether the island runs: its GameController is up and the boot scene is gone.</summary>
	public static bool OnIsland { get { return GameController.sInstance != null && BootController.sInstance == null; } }

	public static int Main(string[] args)
	{
		string data = args.Length > 0 ? args[0] : "data";
		int frames = args.Length > 1 ? int.Parse(args[1]) : 1800;
		EngineLoop.LogOutput = Console.Out;
		Boot(data);
		RunFrames(frames);
		Console.WriteLine("Host: " + (OnIsland ? "game_newIsland" : Application.loadedLevelName) + " after " + Time.frameCount + " frames, " + s_Exceptions + " exception(s)" + (EngineLoop.QuitRequested ? ", quit" : ""));
		Shutdown();
		return s_Exceptions > 0 ? 1 : 0;
	}

	/// <summary>
	/// Starts the game on a data folder (save data in persistent/, PlayerPrefs in PlayerPrefs.txt): the game-server
	/// stand-in on a free 127.0.0.1 port, the scene loader and the Resources, then loads "Boot" (it builds on the next frame).
	/// </summary>
	public static void Boot(string dataFolder)
	{
		s_Exceptions = 0;
		EngineLoop.SetDataFolder(Path.Combine(dataFolder, "persistent"), Path.Combine(dataFolder, "PlayerPrefs.txt"));
		// The engine's web requests run side by side, with no per-host connection cap.
		ServicePointManager.DefaultConnectionLimit = 64;
		System.Threading.ThreadPool.SetMinThreads(32, 32);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		s_Server = new GameServer(port);
		s_Server.Start();
		// The process's first HTTP request takes longer than the game's frame-counted timeouts allow: made once here.
		try { new WebClient().DownloadString("http://127.0.0.1:" + port + "/"); } catch (WebException) { }
		EngineLoop.SetSceneLoader(LoadScene);
		// The sound prefabs SoundManager instantiates from Resources.
		foreach (var sound in new[] { "BGM", "SE", "Jingle" })
			EngineLoop.RegisterResource("Prefabs/Sound/" + sound, () => new GameObject(sound, typeof(AudioSource)));
		// The prefabs the island loads from Resources: the name plate and the dialogs its start path opens.
		Prefab<UINamePlate>("Prefabs/UINamePlate");
		Prefab<PresentBoxDialog>("Dialog/DialogPresentBox");
		Prefab<ShopDialog>("Dialog/DialogSHOP");
		Prefab<PresentGetDialog>("Dialog/DialogPresentGet");
		Application.LoadLevel("Boot");
	}

	/// <summary>Runs n frames (see RunUntil).</summary>
	public static void RunFrames(int n) { RunUntil(() => false, n); }

	/// <summary>
	/// Runs frames of 1/30 s, with the user's presses played, until done holds (checked before each frame), maxFrames
	/// have run or the game quit; returns done(). Frames keep to the clock, as on the device: the game's request
	/// timeouts count frame time.
	/// </summary>
	public static bool RunUntil(Func<bool> done, int maxFrames)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < maxFrames && !EngineLoop.QuitRequested && !done(); i++)
		{
			PlayUser(Time.frameCount);
			EngineLoop.RunFrame(1f / 30f);
			int ahead = (int)((i + 1) * 1000L / 30 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
		return done();
	}

	/// <summary>Destroys what the scenes built (the objects kept across loads too) and stops the server stand-in.</summary>
	public static void Shutdown()
	{
		foreach (var go in Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) Object.DestroyImmediate(go);
		s_Server.Stop();
	}

	/// <summary>
	/// The user's part during boot, through the game's own input path: a mouse press on one frame and its release on the
	/// next, over the collider of the button the boot flow waits for (the agreement's check box, then its agree button,
	/// then the title's start button). Once the boot scene is gone, input is left to the caller.
	/// </summary>
	static void PlayUser(int frame)
	{
		if (BootController.sInstance == null) return;
		Transform target = null;
		var agreement = BootController.sInstance.m_AgreementDialog;
		if (agreement != null && agreement.gameObject.activeInHierarchy && !WebRequest.sInstance.m_CreateFlag)
			target = agreement.transform.Find(agreement.CheckIcon.activeSelf ? "AgreeButton" : "CheckBox");
		else if (Title.sInstance != null && !Title.sInstance.m_StartGame)
			target = Title.sInstance.transform.Find("Start");
		if (target == null) { EngineLoop.FeedMouse(Vector3.zero, false, false); return; }
		Camera camera = TitleCamera.Get();
		if (camera == null) return;
		EngineLoop.FeedMouse(camera.WorldToScreenPoint(target.position), frame % 2 == 0, false);
	}

	static void LoadScene(string scene, bool additive)
	{
		switch (scene)
		{
		case "Boot": BuildBoot(); break;
		case "game_newIsland":
		case "SwitchFriendIsland": BuildIsland(); break;
		case "CacheClear": break;
		default: Debug.LogError("Host: no scene '" + scene + "'"); break;
		}
	}

	// ---- Boot
	static void BuildBoot()
	{
		// What lasts across scenes: the server client, the sprite animation driver and the EL_Singletons.
		var lasting = new GameObject("Network");
		Object.DontDestroyOnLoad(lasting);
		var credentials = lasting.AddComponent<Credentials>();
		string host = "127.0.0.1:" + s_Server.port;
		credentials.scheme = "http";
		credentials.apiHost = credentials.toolHost = credentials.assetHost = credentials.webHost = host;
		credentials.hostType = Credentials.HostType.LOCAL;
		lasting.AddComponent<HTTP>();
		lasting.AddComponent<HTTPRequest2>();
		lasting.AddComponent<CookieManager>();
		lasting.AddComponent<ApiRequester>();
		Object.DontDestroyOnLoad(Add<UpdateManager>("UpdateManager").gameObject);
		foreach (var t in new[] { typeof(GameString), typeof(SoundManager), typeof(FunctionController), typeof(ServerParameterController),
			typeof(TutorialSkipController), typeof(ServerParamManager) })
			Wire(new GameObject(t.Name).AddComponent(t));
		foreach (var t in new[] { typeof(GameService), typeof(LocationManager), typeof(NativeReceiver), typeof(ShopReceiver) })
			Object.DontDestroyOnLoad(new GameObject(t.Name).AddComponent(t).gameObject);
		Add<WebRequest>("WebRequest");
		Add<DialogManager>("DialogManager");
		Add<ResourceManager>("ResourceManager");
		Add<TextureDownloader>("TextureDownloader");

		var titleCamera = Add<Camera>("TitleCamera");
		titleCamera.transform.position = new Vector3(0f, 0f, -10f);
		titleCamera.gameObject.AddComponent<TitleCamera>();

		var title = Add<Title>("Title");
		Set(title, "shootingStart", Add<ShootingStarManager>("ShootingStar", title.transform));
		Wire(title);
		Button("Start", title.transform, new Vector3(0f, -2f, 0f), title.gameObject);

		var agreement = Add<AgreementDialog>("DialogAgreement");
		agreement.AgreeButtonBoxCollider = Button("AgreeButton", agreement.transform, new Vector3(2f, 0f, 0f), agreement.gameObject);
		agreement.AgreeButton = agreement.AgreeButtonBoxCollider.gameObject.AddComponent<exSpriteBorder>();
		Button("CheckBox", agreement.transform, new Vector3(-2f, 0f, 0f), agreement.gameObject);
		agreement.gameObject.AddComponent<Animation>();
		Wire(agreement);

		var boot = Add<BootController>("BootController");
		Set(boot, "m_Title", title);
		boot.m_AgreementDialog = agreement;
		boot.openingCamera = titleCamera;
		Set(boot, "titleCamera", titleCamera);
		boot.m_opening = Add<Opening>("Opening");
		boot.Opening = boot.m_opening.gameObject;
		Wire(boot);
	}

	// ---- game_newIsland (SwitchFriendIsland reloads the same island scene)
	static void BuildIsland()
	{
		var ui = new GameObject("UI");
		var uiCamera = Add<Camera>("UICamera");
		uiCamera.gameObject.AddComponent<UICamera>();
		uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		var gameCamera = Add<Camera>("GameCamera");
		gameCamera.tag = "MainCamera";
		gameCamera.gameObject.AddComponent<GameCamera>();
		gameCamera.transform.position = new Vector3(0f, 0f, -10f);
		Add<exSpriteBorder>("Bg", new GameObject("BgParent").transform);
		var game = new GameObject("Game");

		// The parts of the UI prefab the code finds by path.
		foreach (var path in new[] { "DefaultUI/Ruby", "DefaultUI/UIUpgradeEvent" })
			At(ui.transform, path);
		Wire(Text(At(ui.transform, "DefaultUI/Money")).gameObject.AddComponent<MoneyCounterManager>());
		Wire(Text(At(ui.transform, "DefaultUI/CatCoin")).gameObject.AddComponent<CatCoinCounterManager>());
		Wire(Text(At(ui.transform, "DefaultUI/EventCurrency")).gameObject.AddComponent<EventCurrencyCounterManager>());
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
		Wire(Add<ScreenShotAction>("ScreenShotIcon", ui.transform));
		Wire(Add<SailorCatLoopAnimation>("SailorCat", game.transform));

		var chara = CharaPrefab();
		var tables = new { items = ItemTable(), prices = PriceTable(), levels = Table<LevelController>(Enumerable.Range(0, 100).Select(l => new LevelController.InnerClass()).ToArray()) };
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
		foreach (var t in new[] { typeof(AccessoryManager), typeof(EventController), typeof(ExtendAreaManager), typeof(TravelerController) })
			Wire(new GameObject(t.Name).AddComponent(t));
		Wire(Add<BackGroundAnimation>("DialogBackGround", ui.transform));
		var uic = Add<UIController>("UIController", ui.transform);
		uic.m_GrowMeter = Wire(Add<GrowMeter>("GrowMeter", ui.transform), false);
		uic.m_TreeSignPopup = Wire(Add<ToolPopUp>("TreeSignPopUp", ui.transform));
		uic.m_AXPopUp = Wire(Add<ToolPopUp>("AXPopUp", ui.transform));
		uic.m_PickaxPopUp = Wire(Add<ToolPopUp>("PickaxPopUp", ui.transform));
		uic.m_EventBreedPopUp = Wire(Add<EventBreedPopUp>("EventBreedPopUp", ui.transform), false);
		uic.m_UpgradeEventPopUpHelper = Wire(Add<UpgradeEventPopUpHelper>("UpgradeEventPopUp", ui.transform), false);
		// The item shutter: its frame, its clip collider and the shelf list with its header line.
		var shutter = Add<ShutterParentManager>("ShutterParent", At(ui.transform, "Shutter").transform);
		At(Wire(Add<ShutterNormalManager>("NormalShutter", shutter.transform)).transform, "HeaderLine");
		shutter.m_ItemInformation = Wire(Add<ShutterItemInfomation>("ItemInformation", shutter.transform), false);
		uic.m_ShutterParent = Wire(shutter).gameObject;
		uic.m_ExperienceNum = Add<Animation>("ExperienceNum", uic.transform).gameObject;
		Wire(uic);
		// The explorer pop-up's count line for each scoop.
		foreach (var tool in new[] { "EXPLORERSCOOP", "EXPLORERSCOOPGOOD", "EXPLORERSCOOPBEST", "EXPLORERSCOOPSTAR" })
			Text(At(At(uic.m_ExplorerPopUp.transform, tool + "/Counter").AddComponent<exSpriteBorder>().transform, "Count"));
		// The touch controller's move-assist arrow and buttons and the caution text prefab it copies onto fields.
		var touch = Add<TouchController>("TouchController");
		touch.m_ObjectMoveAssist = Wire(Add<Animation>("ObjectMoveAssist", ui.transform).gameObject.AddComponent<AssistArrow>());
		Wire(Add<Animation>("ObjectMoveAssistButtons", ui.transform).gameObject.AddComponent<ObjectMoveAssistButtons>());
		touch.m_FieldCautionText = Wire(Add<FieldText>("FieldCautionText", touch.transform)).gameObject;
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
		customers.characterPrefab = chara;
		Wire(Add<CustomerLotController>("CustomerLotController", customers.transform));
		Wire(customers);
		Wire(Add<TutorialController>("TutorialController", ui.transform));
		var fishing = Add<FishingController>("FishingController", game.transform);
		fishing.m_FishingPoint = Wire(Add<FishingPoint>("FishingPoint", game.transform));
		fishing.m_BrokenFishingPoint = Wire(Add<ExtendBuildingObject>("BrokenFishingPoint", game.transform));
		Wire(fishing);
		var fisheries = Add<FisheryController>("FisheryController", game.transform);
		var boats = Add<FisheryManager>("FisheryBoat", At(fisheries.transform, "FisheryHarbor").transform);
		boats.m_BuoyParent = Wire(Add<Buoy>("Buoy", boats.transform)).gameObject;
		fisheries.m_FisheryManager = Wire(boats);
		Set(fisheries, "m_BrokenFisheryHarbor", Wire(Add<ExtendBuildingObject>("BrokenFisheryHarbor", fisheries.transform)));
		Wire(fisheries);
		Add<AchievementController>("AchievementController");
		Wire(Add<PutAwayModeController>("PutAwayModeController"));
		Wire(Add<UIWindowInGameSceneSwitcher>("UIWindowInGameSceneSwitcher", ui.transform));
		Add<ServerStatusController>("ServerStatusController");
		var explorer = Add<ExplorerController>("ExplorerController", game.transform);
		// The digger with its truck, its sandbag and the haul's sprite.
		var digger = Add<ExplorerManager>("ExplorerManager", explorer.transform);
		digger.m_TruckParam = new ExplorerManager.TruckParam();
		digger.m_SandbagParent = Add<Animation>("SandbagParent", digger.transform).gameObject;
		digger.m_Deliverables = new[] { Add<exSprite>("Deliverable", digger.transform) };
		foreach (var part in Wire(Add<ExplorerTruck>("TruckParent", digger.transform)).GetComponentsInChildren<exSprite>())
			part.atlas.elements.AddRange(new[] { "truck_back1", "truck_front1", "truck_wheel1" }.Select(n => new exAtlas.Element { name = n }));
		Set(explorer, "m_ExplorerManager", Wire(digger));
		Set(explorer, "m_BrokenExplorerCave", Wire(Add<ExtendBuildingObject>("BrokenExplorerCave", explorer.transform)));
		Wire(explorer);
		Add<AutoSave>("AutoSave");
		Wire(Add<FriendIslandController>("FriendIslandController"));
		foreach (var t in new[] { typeof(ShipController), typeof(TileDecopartsManager), typeof(WelComeManager), typeof(ShopLevelController),
			typeof(CruiseShipManager), typeof(ShopLineManager), typeof(OrderShopPositionManager), typeof(AnimalController), typeof(CustomerBookManager) })
			Wire(new GameObject(t.Name).AddComponent(t));
		Object.FindObjectOfType<OrderShopPositionManager>().m_waitCharaPrefab = chara;
		// The ship rides on a parent that island 2 moves; the cruise ship comes from a prefab per level.
		Object.FindObjectOfType<ShipController>().transform.SetParent(At(game.transform, "Ship").transform, false);
		var cruise = Object.FindObjectOfType<CruiseShipManager>();
		cruise.cruiseShipPrefab = Enumerable.Range(1, 5).Select(l => "Prefabs/CruiseShip" + l).ToArray();
		foreach (var path in cruise.cruiseShipPrefab) Prefab<CruiseShip>(path);
		Add<WebRequest>("WebRequest");
		// A switch of islands loads the scene alone: the boot scene's dialog manager is gone with it.
		if (Object.FindObjectOfType<DialogManager>() == null) Add<DialogManager>("DialogManager");
	}

	// The character prefab: the sprite and its animation, the animation and accessory managers, the character.
	static GameObject CharaPrefab()
	{
		return EngineLoop.BuildAsset(() =>
		{
			var go = new GameObject("Character");
			go.AddComponent<exSprite>();
			go.AddComponent<exSpriteAnimation>();
			go.AddComponent<CharacterAnimeManager>().shadow = Add<exSprite>("Shadow", go.transform).gameObject;
			go.AddComponent<CharacterAccessoryManager>();
			Wire(go.AddComponent<Character>());
			return go;
		});
	}

	// ---- tables the scene held as assets: one row per item id (0..ItemListCount.N - 1), as the code indexes them.
	static ItemListParam ItemTable()
	{
		return Table<ItemListParam>(Enumerable.Range(0, (int)ItemListCount.N).Select(i =>
		{
			var row = new ItemListParam.InnerClass();
			Set(row, "m_ObjectId", i);
			Set(row, "m_ObjectName", (ItemList)i);
			return row;
		}).ToArray());
	}

	static ItemPriceList PriceTable()
	{
		return Table<ItemPriceList>(new ItemPriceList.InnerClass[0]);
	}

	static T Table<T>(Array rows) where T : ScriptableObject
	{
		var table = ScriptableObject.CreateInstance<T>();
		Set(table, "m_Param", rows);
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}

	// ---- building helpers
	// A prefab that Resources.Load finds: an object named after the path's end, with its animation and its component wired.
	static void Prefab<T>(string path) where T : Component
	{
		EngineLoop.RegisterResource(path, () => EngineLoop.BuildAsset(() => Wire(new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(Animation)).AddComponent<T>()).gameObject));
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	// A button the player presses: its collider under the title camera, a ButtonManager that sends ButtonReleased.
	static BoxCollider Button(string name, Transform parent, Vector3 position, GameObject callBack)
	{
		var collider = Add<BoxCollider>(name, parent);
		collider.transform.localPosition = position;
		collider.gameObject.tag = "Button";
		var button = collider.gameObject.AddComponent<ButtonManager>();
		button.CallBackClass = callBack;
		button.MethodToEnded = "ButtonReleased";
		return collider;
	}

	// The object at a path under root, made where missing.
	static GameObject At(Transform root, string path)
	{
		foreach (var name in path.Split('/'))
		{
			var next = root.Find(name);
			if (next == null) { next = new GameObject(name).transform; next.SetParent(root, false); }
			root = next;
		}
		return root.gameObject;
	}

	static TextMeshHelper Text(GameObject go) { go.AddComponent<TextMesh>(); return go.AddComponent<TextMeshHelper>(); }

	static void Set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, ALL | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// The scene's plain parts of a component: each serialized field left empty that holds a GameObject or a Transform
	/// gets a blank child object named after the field; a game component field the one in the scene, if any (not when
	/// find is false: there such fields name targets set later); an engine or sprite component or a text a new one on
	/// such a child (a text gets its TextMesh, a sprite a blank atlas); a table a blank table.
	/// </summary>
	static T Wire<T>(T c, bool find = true) where T : Component
	{
		for (var t = c.GetType(); t.Assembly == typeof(GameController).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(ALL | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !(f.GetValue(c) is null)) continue;
				Type ft = f.FieldType;
				bool own = ft.Assembly == typeof(GameController).Assembly;
				object v = null;
				if (ft == typeof(GameObject)) v = Child(c, f.Name);
				else if (ft == typeof(Transform)) v = Child(c, f.Name).transform;
				else if (own && typeof(Component).IsAssignableFrom(ft) && ft != typeof(TextMeshHelper)) v = find ? Object.FindObjectOfType(ft) : null;
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
				{
					var go = Child(c, f.Name);
					if (ft == typeof(TextMeshHelper)) go.AddComponent<TextMesh>();
					v = go.AddComponent(ft);
					if (v is exSprite) Set(v, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
				}
				else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract) v = ScriptableObject.CreateInstance(ft);
				if (v != null) f.SetValue(c, v);
			}
		return c;
	}

	static GameObject Child(Component parent, string field)
	{
		var go = new GameObject(field.StartsWith("m_") ? field.Substring(2) : field);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
