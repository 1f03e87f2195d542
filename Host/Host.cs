// The start: does the engine's part for the scenes the game loads (builds in code what each scene holds), runs the game-server stand-in, then runs frames.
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

/// <summary>
/// Host.exe [data folder] [frames]: the save data and PlayerPrefs go in the data folder; the game runs that many frames
/// of 1/30 s (the rate GameController sets) and prints what it logs. Exit code 1 when the game logged an exception.
/// Tests boot the game in-process through the same entry points: Boot, RunFrames / RunUntil, Server, Shutdown.
/// </summary>
public static partial class Host
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static int s_Exceptions;
	static GameServer s_Server;

	static Host() { Application.logMessageReceived += (condition, stack, type) => { if (type == LogType.Exception) s_Exceptions++; }; }

	/// <summary>The game-server stand-in the game talks to (started by Boot).</summary>
	public static GameServer Server { get { return s_Server; } }

	/// <summary>The exceptions the game logged since Boot.</summary>
	public static int Exceptions { get { return s_Exceptions; } }

	/// <summary>Whether the Host plays the user's part during boot (PlayUser); a test that plays it itself turns it off.</summary>
	public static bool PlayBoot = true;

	/// <summary>Whether the island runs: its GameController is up and the boot scene is gone.</summary>
	public static bool OnIsland { get { return GameController.sInstance != null && BootController.sInstance == null; } }

	// Each area adds in its own file (Host/<Area>.cs) the resources it registers and its parts of the boot and island scenes.
	static partial void RegisterStart();
	static partial void BuildBootStart();
	static partial void BuildIslandStart();
	static partial void RegisterBuild();
	static partial void BuildBootBuild();
	static partial void BuildIslandBuild();
	static partial void RegisterFarm();
	static partial void BuildBootFarm();
	static partial void BuildIslandFarm();
	static partial void RegisterOrders();
	static partial void BuildBootOrders();
	static partial void BuildIslandOrders();
	static partial void RegisterFishing();
	static partial void BuildBootFishing();
	static partial void BuildIslandFishing();
	static partial void RegisterEvents();
	static partial void BuildBootEvents();
	static partial void BuildIslandEvents();
	static partial void RegisterFriends();
	static partial void BuildBootFriends();
	static partial void BuildIslandFriends();
	static partial void RegisterDebug();
	static partial void BuildBootDebug();
	static partial void BuildIslandDebug();
	// Each area adds to an item's prefab (built by the core's rule keyed on the item's type) the parts it needs.
	static partial void BuildItemStart(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemBuild(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemFarm(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemOrders(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemFishing(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemEvents(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemFriends(GameObject item, ItemListParam.InnerClass row);
	static partial void BuildItemDebug(GameObject item, ItemListParam.InnerClass row);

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
		// A start is a new process: the tutorial's button locks and the lasting event controller are as the game's statics begin.
		TutorialController.ButtonFlag1 = false;
		TutorialController.IsOrderLineButtonLock = false;
		EventController.sInstance = null;
		EngineLoop.SetDataFolder(Path.Combine(dataFolder, "persistent"), Path.Combine(dataFolder, "PlayerPrefs.txt"));
		// The engine's web requests run side by side, with no per-host connection cap.
		ServicePointManager.DefaultConnectionLimit = 64;
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		s_Server = new GameServer(port, Path.Combine(dataFolder, "server.dat"));
		s_Server.Start();
		// The process's first HTTP request takes longer than the game's frame-counted timeouts allow: made once here.
		try { new WebClient().DownloadString("http://127.0.0.1:" + port + "/"); } catch (WebException) { }
		EngineLoop.SetSceneLoader(LoadScene);
		// The sound prefabs SoundManager instantiates from Resources.
		foreach (var sound in new[] { "BGM", "SE", "Jingle" })
			EngineLoop.RegisterResource("Prefabs/Sound/" + sound, () => new GameObject(sound, typeof(AudioSource)));
		// The prefabs the island loads from Resources: the name plate and the dialogs its start path opens.
		Prefab<UINamePlate>("Prefabs/UINamePlate");
		Dialog<PresentBoxDialog>("DialogPresentBox", null, "AcceptMultiple", "CloseButton");
		Prefab<ShopDialog>("Dialog/DialogSHOP");
		Dialog<PresentGetDialog>("DialogPresentGet", null, "CloseButton");
		RegisterItems();
		RegisterStart();
		RegisterBuild();
		RegisterFarm();
		RegisterOrders();
		RegisterFishing();
		RegisterEvents();
		RegisterFriends();
		RegisterDebug();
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
		if (BootController.sInstance == null || !PlayBoot) return;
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

	// ---- the user's presses
	/// <summary>
	/// A press and release over target's position, one frame each, through the game's own input path: the camera that shows
	/// it (the UI camera for the UI and dialogs, the title camera at boot, else the game camera) turns it to a screen point.
	/// As the player does, it waits for the object's dialog to finish opening and scrolls an island object into view; what
	/// stands off the screen else is refused.
	/// </summary>
	public static void Press(Transform target)
	{
		// A dialog's buttons take presses once it has opened (the game drops them during its open animation): the player waits.
		var dialog = target.GetComponentInParent<DialogBase>();
		if (dialog != null && dialog.GetState() >= PanelState.START_OPEN && dialog.GetState() < PanelState.OPENED) RunUntil(() => dialog.GetState() == PanelState.OPENED, 90);
		Camera camera = CameraOf(target);
		Vector3 point = camera.WorldToScreenPoint(target.position);
		// An island object off the screen is brought into view first, as the player scrolls to it (the game camera's own move).
		if (!OnScreen(point) && BootController.sInstance == null && camera == GameCamera.Get())
		{
			GameCamera.InstantMove(new Vector3(target.position.x, target.position.y, camera.transform.position.z));
			RunFrames(1);
			point = camera.WorldToScreenPoint(target.position);
		}
		// The player presses only what the screen shows.
		if (!OnScreen(point)) throw new InvalidOperationException("Host.Press: " + target.name + " stands off the screen, at " + point);
		EngineLoop.FeedMouse(point, true, false);
		RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		RunFrames(1);
	}

	static bool OnScreen(Vector3 point) { return point.x >= 0f && point.y >= 0f && point.x <= Screen.width && point.y <= Screen.height; }

	static Camera CameraOf(Transform target)
	{
		// The camera whose ray through the object meets it first (a speech bubble stands outside the UI but is seen by
		// the UI camera); where both meet it first, the one nearer to it; else the UI camera for the UI and dialogs, the
		// title camera at boot, the game camera.
		foreach (Camera c in Object.FindObjectsOfType<Camera>().OrderBy(c => Mathf.Abs(target.position.x - c.transform.position.x)))
		{
			RaycastHit hit;
			// (Only a camera that has the object on its screen shows it: any camera's ray through it meets it.)
			if (c.enabled && c.gameObject.activeInHierarchy && OnScreen(c.WorldToScreenPoint(target.position)) && Physics.Raycast(c.ScreenPointToRay(c.WorldToScreenPoint(target.position)), out hit))
				for (var t = hit.transform; t != null; t = t.parent) if (t == target) return c;
		}
		bool ui = target.root.name == "UI" || target.GetComponentInParent<DialogBase>() != null;
		if (BootController.sInstance != null) return TitleCamera.Get();
		// What stands in the UI's place without being under it (speech bubbles) is shown by the UI camera too.
		var uiCamera = UICamera.Get();
		if (!ui && uiCamera != null) ui = Mathf.Abs(target.position.x - uiCamera.transform.position.x) < Mathf.Abs(target.position.x - GameCamera.Get().transform.position.x);
		return ui ? UICamera.Get() : GameCamera.Get();
	}

	// ---- data files: the tables the scenes held as assets, in plain form under Host/Data (copied beside Host.exe)
	// (CodeBase: where Host.exe stands, also when a test runner shadow-copies it)
	static string DataFolder { get { return Path.Combine(Path.GetDirectoryName(new Uri(typeof(Host).Assembly.CodeBase).LocalPath), "Data"); } }

	/// <summary>
	/// The rows of Data/<table>.tsv and of each Data/<table>-<area>.tsv: tab-separated, a header line of field names,
	/// lines starting with '#' skipped; each row maps a field name to its text.
	/// </summary>
	static List<Dictionary<string, string>> DataRows(string table)
	{
		var rows = new List<Dictionary<string, string>>();
		if (!Directory.Exists(DataFolder)) return rows;
		foreach (var file in Directory.GetFiles(DataFolder, "*.tsv").Where(f => Path.GetFileNameWithoutExtension(f) == table || Path.GetFileNameWithoutExtension(f).StartsWith(table + "-")).OrderBy(f => f, StringComparer.Ordinal))
		{
			string[] header = null;
			foreach (var line in File.ReadAllLines(file))
			{
				if (line.Length == 0 || line.StartsWith("#")) continue;
				var cells = line.Split('\t');
				if (header == null) { header = cells; continue; }
				var row = new Dictionary<string, string>();
				for (int i = 0; i < header.Length && i < cells.Length; i++) row[header[i]] = cells[i];
				rows.Add(row);
			}
		}
		return rows;
	}

	/// <summary>
	/// Sets the fields a data row names on target (a field may be named with or without its m_): numbers, bools and
	/// strings as written, enums by member name, arrays and lists split on ','.
	/// </summary>
	static T Fill<T>(T target, Dictionary<string, string> row)
	{
		foreach (var cell in row)
		{
			FieldInfo f = null;
			for (var t = target.GetType(); t != null && f == null; t = t.BaseType)
				f = t.GetField(cell.Key, ALL | BindingFlags.DeclaredOnly) ?? t.GetField("m_" + cell.Key, ALL | BindingFlags.DeclaredOnly);
			if (f == null) throw new MissingFieldException(target.GetType().Name, cell.Key);
			f.SetValue(target, Parse(f.FieldType, cell.Value));
		}
		return target;
	}

	static object Parse(Type type, string text)
	{
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			var parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			var array = Array.CreateInstance(element, parts.Length);
			for (int i = 0; i < parts.Length; i++) array.SetValue(Parse(element, parts[i].Trim()), i);
			return type.IsArray ? array : Activator.CreateInstance(type, array);
		}
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(string)) return text;
		return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>The rows of a data table, each a new T.</summary>
	static T[] Rows<T>(string table) where T : new()
	{
		return DataRows(table).Select(r => Fill(new T(), r)).ToArray();
	}

	// ---- dialogs
	/// <summary>
	/// Registers "Dialog/<name>" for Resources.Load: an object with its Animation and the dialog's class T; each button path
	/// gets a button (collider, ButtonManager that sends ButtonReleased to the dialog) laid out side by side, eight a row; build adds
	/// the other parts that the dialog's code finds; then its fields are wired.
	/// </summary>
	static void Dialog<T>(string name, Action<T> build, params string[] buttons) where T : Component
	{
		EngineLoop.RegisterResource("Dialog/" + name, () => EngineLoop.BuildAsset(() =>
		{
			var dialog = new GameObject(name, typeof(Animation)).AddComponent<T>();
			for (int i = 0; i < buttons.Length; i++)
			{
				int slash = buttons[i].LastIndexOf('/');
				Transform parent = slash < 0 ? dialog.transform : At(dialog.transform, buttons[i].Substring(0, slash)).transform;
				Button(buttons[i].Substring(slash + 1), parent, new Vector3(i % 8 * 150f - 400f, i / 8 * 100f - 300f, 0f), dialog.gameObject);
			}
			if (build != null) build(dialog);
			if (dialog is DialogBase) dialog.gameObject.AddComponent<CloseClip>();
			// Saved closed: a dialog the game takes from Resources without opening it stays unseen until opened.
			dialog.gameObject.SetActive(false);
			return Wire(dialog).gameObject;
		}));
	}

	/// <summary>
	/// What a dialog prefab's close clip did at its end: the dialog, once its close has finished (DialogManager took it
	/// from the front), goes inactive; so does one closed behind the dialog it opened (a caution) that no stack brings back
	/// to finish its close.
	/// </summary>
	public class CloseClip : MonoBehaviour
	{
		bool m_Front;

		void LateUpdate()
		{
			var dialog = GetComponent<DialogBase>();
			bool front = Singleton<DialogManager>.I.IsForefront(dialog);
			if (m_Front && !front && dialog.GetState() == PanelState.FINISH_CLOSE) gameObject.SetActive(false);
			else if (!front && dialog.GetState() == PanelState.START_CLOSE && !Singleton<DialogManager>.I.HasOpenedDialog(dialog)) gameObject.SetActive(false);
			m_Front = front;
		}

		// A dialog that put itself away (its FinishClose) was last seen in front: shown again, it starts unseen.
		void OnDisable() { m_Front = false; }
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

	// An item's icon: its sprite and the option sprite beside it.
	static ItemIconSprite ItemIcon(string name, Transform parent)
	{
		var sprite = Add<exSprite>(name, parent);
		sprite.gameObject.AddComponent<MeshRenderer>();
		var icon = sprite.gameObject.AddComponent<ItemIconSprite>();
		icon.sprite = sprite;
		icon.option = Add<exSprite>("Option", sprite.transform);
		return Wire(icon, false);
	}

	// A button the player presses: its collider, a ButtonManager that sends method (ButtonReleased) to callBack.
	static BoxCollider Button(string name, Transform parent, Vector3 position, GameObject callBack, string method = "ButtonReleased")
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return Button(go, callBack, method);
	}

	static BoxCollider Button(GameObject go, GameObject callBack, string method = "ButtonReleased")
	{
		var collider = go.AddComponent<BoxCollider>();
		go.tag = "Button";
		var button = go.AddComponent<ButtonManager>();
		button.CallBackClass = callBack;
		button.MethodToEnded = method;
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

	static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

	static T FieldValue<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }

	// The field of that name on the target's class or a base class.
	static FieldInfo Field(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, ALL | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// The scene's plain parts of a component: each serialized field left empty that holds a GameObject or a Transform
	/// gets a blank child object named after the field; a game component field the one in the scene, if any (not when
	/// find is false: there such fields name targets set later); an engine or sprite component or a text a new one on
	/// such a child (a text gets its TextMesh, a sprite a blank atlas; not a web view, which a dialog makes as it loads its
	/// page); a table a blank table.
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
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(WebViewObject))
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
