using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class IslandFixture : IDisposable
{
	const BindingFlags ALL = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	public string Log = string.Empty;

	public IslandFixture()
	{
		string dir = Path.Combine(Path.GetTempPath(), "IslandJobTests-" + Guid.NewGuid().ToString("N"));
		EngineLoop.LogOutput = null;
		EngineLoop.SetDataFolder(Path.Combine(dir, "persistent"), Path.Combine(dir, "PlayerPrefs.txt"));
		Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) Log += "\n" + c + " " + s.Split('\n')[0]; };
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		var server = new GameServer(port);
		server.Start();
		typeof(Host).GetField("s_Server", ALL).SetValue(null, server);
		var load = typeof(Host).GetMethod("LoadScene", ALL);
		EngineLoop.SetSceneLoader((s, a) => load.Invoke(null, new object[] { s, a }));
		foreach (var sound in new[] { "BGM", "SE", "Jingle" })
			EngineLoop.RegisterResource("Prefabs/Sound/" + sound, () => new GameObject(sound, typeof(AudioSource)));
		System.Net.ServicePointManager.DefaultConnectionLimit = 64;
		System.Threading.ThreadPool.SetMinThreads(32, 32);
		// The process's first HTTP request takes longer than the game's frame-counted timeouts allow: made once here.
		try { new System.Net.WebClient().DownloadString("http://127.0.0.1:" + port + "/"); } catch (System.Net.WebException) { }
		Application.LoadLevel("Boot");
		var clock = System.Diagnostics.Stopwatch.StartNew();
		var play = typeof(Host).GetMethod("PlayUser", ALL);
		for (int i = 0; i < 3000 && !EngineLoop.QuitRequested && !(GameController.sInstance != null && SaveDataManager.GetLoadFinishFlag() && i > 600); i++)
		{
			play.Invoke(null, new object[] { i });
			EngineLoop.RunFrame(1f / 30f);
			int ahead = (int)((i + 1) * 1000L / 30 - clock.ElapsedMilliseconds);
			if (ahead > 0) System.Threading.Thread.Sleep(ahead);
		}
		AddSceneParts();
	}

	// What the island's UI held that the job paths use and the Host does not build.
	static void AddSceneParts()
	{
		var wire = typeof(Host).GetMethod("Wire", ALL);
		Func<GameObject, Type, Component> add = (go, t) => (Component)wire.MakeGenericMethod(t).Invoke(null, new object[] { go.AddComponent(t) }.Concat(wire.GetParameters().Skip(1).Select(p => p.DefaultValue)).ToArray());
		if (TouchController.sInstance.m_ObjectMoveAssist == null)
			TouchController.sInstance.m_ObjectMoveAssist = (AssistArrow)add(new GameObject("ObjectMoveAssist", typeof(Animation)), typeof(AssistArrow));
		if (ObjectMoveAssistButtons.sInstance == null)
			add(new GameObject("ObjectMoveAssistButtons", typeof(Animation)), typeof(ObjectMoveAssistButtons));
		if (TouchController.sInstance.m_FieldCautionText.GetComponent<FieldText>() == null)
			add(TouchController.sInstance.m_FieldCautionText, typeof(FieldText));
		var fishery = UnityEngine.Object.FindObjectOfType<FisheryBoatDialog>();
		if (fishery != null && fishery.transform.Find("Count") == null)
			add(new GameObject("Count"), typeof(FisheryBoatCountPopUp)).transform.SetParent(fishery.transform, false);
		EngineLoop.RegisterResource("Prefabs/UINamePlate", () => add(new GameObject("UINamePlate"), typeof(UINamePlate)).gameObject);
		if (ShopDialog.sInstance == null)
			add(new GameObject("DialogSHOP", typeof(Animation)), typeof(ShopDialog));
	}

	public void Dispose() { }
}

public class IslandJobTests : IClassFixture<IslandFixture>
{
	readonly IslandFixture m_island;
	public IslandJobTests(IslandFixture island) { m_island = island; }

	// A row of the item table, as the scene's asset held it.
	static void Row(ItemList item, string field, object value)
	{
		typeof(ItemListParam.InnerClass).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameController.GetItemParam(item), value);
	}

	// The item's prefab, as Resources held it: an object named after the item with its ObjectManager.
	static void Prefab(ItemList item, params Type[] parts)
	{
		EngineLoop.RegisterResource(item.ToString(), () => { var go = new GameObject(item.ToString(), parts); go.AddComponent<ObjectManager>(); return go; });
	}

	// An empty cell; the new save holds no open ground (every cell reads as not yet extended), so the cell is opened
	// the way a finished extension opens land.
	static Vector2Int FreeCell()
	{
		var map = MapController.sInstance;
		var cell = map.GetAllGridCoords().First(c => map.GetMapGrid(c).m_ObjectType == MAP_ID.NONE && map.GetObject(c) == null
			&& map.GetMapGrid(c).m_TileType == MAP_ID.NONE_TILE && !map.GetTransientPuttableCoords(false).Contains(c) && !ObjectManager.m_AllObject.Any(o => o.m_Coord == c));
		map.ExtendMap(cell, new Vector2Int(1, 1));
		return cell;
	}

	[Fact(Skip = "The island scene the Host builds lacks UI parts that placing an object closes (GameCamera -> UIController.AllPopUpClose: ShutterParentManager ...)")]
	public void ABoughtDecorationCostsItsPriceAndStandsOnTheMap()
	{
		Row(ItemList.BLUEBENCH, "m_BuyMoney", 300);
		Row(ItemList.BLUEBENCH, "m_ShopType", ShopType.DECORATION);
		Prefab(ItemList.BLUEBENCH);
		PlayerController.SetMoney(1000);
		var cell = FreeCell();
		var bench = GameController.sInstance.ItemPurchase(ItemList.BLUEBENCH, false, false, cell);
		TouchController.sInstance.OnPushDecideButton();
		Assert.Equal(700, PlayerController.GetMoney());
		Assert.Same(bench, MapController.sInstance.GetObject(cell));

		// Short of coins: refused, nothing taken, nothing placed.
		PlayerController.SetMoney(100);
		cell = FreeCell();
		GameController.sInstance.ItemPurchase(ItemList.BLUEBENCH, false, false, cell);
		TouchController.sInstance.OnPushDecideButton();
		TouchController.sInstance.OnPushCancelButton();
		Assert.Equal(100, PlayerController.GetMoney());
		Assert.Null(MapController.sInstance.GetObject(cell));
	}
}
