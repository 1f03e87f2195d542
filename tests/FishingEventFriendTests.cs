using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Fishing, fishery boats, event buildings, event currency and score events and flower beds, each through the game's own
/// entry points on the few scene objects its path needs (built here as the island scene holds them).
/// </summary>
public class FishingEventFriendTests : IDisposable
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	// Item ids the item table leaves free; the fishing tables name their rods by such ids.
	const ItemList ROD1 = (ItemList)16, ROD2 = (ItemList)17;

	readonly GameObject m_Scene = new GameObject("FishingEventFriendScene");
	readonly ItemListParam m_Items;

	public FishingEventFriendTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "FishingEventFriendTests-" + Guid.NewGuid().ToString("N"));
		EngineLoop.LogOutput = null;
		EngineLoop.SetDataFolder(Path.Combine(dir, "persistent"), Path.Combine(dir, "PlayerPrefs.txt"));
		int last = Enum.GetValues(typeof(ItemList)).Cast<int>().Max();
		m_Items = Rows<ItemListParam>(Enumerable.Range(0, last + 1).Select(i => new ItemListParam.InnerClass { ObjectId = i, ObjectName = (ItemList)i }).ToArray());
		var levels = Rows<LevelController>(Enumerable.Range(0, 100).Select(l => new LevelController.InnerClass { Experience = 100 }).ToArray());
		Make<GameController>(g => { g.m_ItemList = m_Items; g.m_ItemPriceListParam = Rows<ItemPriceList>(new ItemPriceList.InnerClass[0]); });
		Make<PlayerController>(p => { p.m_ItemList = m_Items; p.m_LvController = levels; });
		Make<AchievementController>();
		Make<WebRequest>();
		// The lasting objects of the boot scene (the server client, whom no server answers here: the action logs
		// fail quietly), unless a scene left them.
		foreach (var t in new[] { typeof(HTTP), typeof(HTTPRequest2), typeof(CookieManager), typeof(SoundManager), typeof(FunctionController), typeof(ResourceManager) })
			if (Object.FindObjectOfType(t) == null) ((Behaviour)Child(m_Scene, t.Name, t).GetComponent(t)).enabled = false;
		var ui = Make<UIController>(u => u.m_NetworkConnectPanel = Child(m_Scene, "NetworkConnectPanel"), awake: false);
		UIController.sInstance = ui;
	}

	public void Dispose()
	{
		Object.DestroyImmediate(m_Scene);
	}

	// ---- 24 fishing

	[Fact]
	public void FishingExpCarriesOverIntoTheNextLevelAndStopsAtTheLastRow()
	{
		var fishing = Fishing();
		fishing.AddExp(25);
		Assert.Equal(2, FishingController.GetLevel());
		Assert.Equal(15, FishingController.GetExp());
		Assert.True(FishingController.GetLvUpFlag());
		fishing.AddExp(100);
		Assert.Equal(3, FishingController.GetLevel());
		Assert.Equal(30, FishingController.GetExp());
	}

	[Fact]
	public void ABoughtRodIsEquippedWearsOutAndIsRepairedWhenItsTimeIsUp()
	{
		m_Items.Param[(int)ROD1].WaitTime = 2f;
		Fishing();
		FishingController.BuyRod("16");
		FishingController.BuyRod("17");
		Assert.Equal(ROD1, FishingController.sInstance.m_UsingRod);
		Assert.Equal(2, FishingController.GetRodCount("16"));
		for (int i = 0; i < 3; i++) FishingController.UseFishingRod("16");
		Assert.Equal(0, FishingController.GetRodCount("16"));
		Assert.True(FishingController.IsCurrentRodBroken());
		FishingController.EquipRod(ROD2);
		Assert.False(FishingController.IsCurrentRodBroken());

		FishingController.StartRepairRod(ROD1);
		Assert.True(FishingController.IsRodRepairing("16"));
		EngineLoop.RunFrame(1.5f);
		Assert.True(FishingController.IsRodBroken("16"));
		Thread.Sleep(1100);
		EngineLoop.RunFrame(1.5f);
		Assert.Equal(2, FishingController.GetRodCount("16"));
		Assert.False(FishingController.IsRodRepairing("16"));
	}

	[Fact]
	public void RodsAndBaitUnlockWithTheFishingLevel()
	{
		var fishing = Fishing();
		Assert.True(FishingController.IsUnlockRod(ROD1));
		Assert.False(FishingController.IsUnlockRod(ROD2));
		Assert.False(FishingController.IsUnlockBait(ItemList.FISHBAIT15));
		Assert.True(FishingController.IsUnlockBait(ItemList.FISHBAIT14));
		Assert.True(FishingController.IsUnlockBait(ItemList.CORN));
		Assert.Equal(ROD1, FishingController.GetBuyableRod(true, false));
		fishing.AddExp(30);
		Assert.True(FishingController.IsUnlockRod(ROD2));
		Assert.True(FishingController.IsUnlockBait(ItemList.FISHBAIT15));
		FishingController.BuyRod("16");
		Assert.Equal(ROD2, FishingController.GetBuyableRod(true, true));
	}

	// ---- 25 fishery boats

	[Fact]
	public void ABoughtBoatBreaksAfterItsTripsAndATripDrawsItsCatchFromTheRoute()
	{
		const ItemList route = (ItemList)31;
		foreach (var cache in new[] { "m_FisheryBoatParams", "m_FisheryRouteParam", "m_FisheryResultParam" })
			typeof(FisherySettingsBase).GetField(cache, ALL).SetValue(null, null);
		var fishing = Fishing();
		fishing.fishListParam = Rows<FishListParam>(new[] { new FishListParam.InnerClass { Name = ItemList.FISHFISHCLAM, MinSize = 10, MaxSize = 20 } });
		var fishery = Make<FisheryController>(f =>
		{
			f.m_FisheryBoatParam = Table<FisheryBoatParam>(t => t.Params = new[] {
				new FisheryBoatParam.Param { Name = ItemList.FISHERYBOAT1, MaxUseCount = 2, MinResultCount = 3, MaxResultCount = 3 },
				new FisheryBoatParam.Param { Name = ItemList.FISHERYBOAT2, MaxUseCount = 4, UnlockFishingLevel = 3 } });
			f.m_FisheryRouteParam = Table<FisheryRouteParam>(t => t.Params = new FisheryRouteParam.Param[0]);
			f.m_FisheryResultParam = Table<FisheryResultParam>(t => t.Params = new[] { new FisheryResultParam.Param { Name = route, FishName = ItemList.FISHFISHCLAM, Rate = 1f } });
			Child(f.gameObject, "FisheryManager", typeof(FisheryManager)).GetComponent<FisheryManager>().enabled = false;
		}, run: true);
		EngineLoop.RunFrame(0.1f);
		Assert.False(FisheryController.GetBoatBuyStatus("FISHERYBOAT1"));
		Assert.Equal(ItemList.FISHERYBOAT1, fishery.GetNextBoatInShop());
		FisheryController.BuyBoat("FISHERYBOAT1");
		fishery.ChangeUsingBoat(false);
		Assert.Equal(ItemList.FISHERYBOAT1, fishery.m_UsingBoat);
		Assert.Equal(ItemList.NONE, fishery.GetNextBoatInShop());
		FisheryController.UseUsingBoat();
		Assert.False(FisheryManager.IsBrokenUsingBoat());
		FisheryController.UseUsingBoat();
		FisheryController.UseUsingBoat();
		Assert.Equal(0, FisheryController.GetUsingBoatCount());
		Assert.True(FisheryManager.IsBrokenUsingBoat());

		fishery.m_UsingRoute = route;
		var trip = fishery.m_FisheryManager.SelectDeliverableItems();
		Assert.Equal(3, trip[ItemList.FISHFISHCLAM]);
		Assert.Single(trip);
	}

	// ---- helpers

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Set(object target, string field, object value) { target.GetType().GetField(field, ALL).SetValue(target, value); }

	// The fishing tables: three levels; rod 1 (2 uses) from level 1, rod 2 (5 uses) and bait 15 from level 3.
	FishingController Fishing()
	{
		m_Items.Param[(int)ROD2].WaitTime = 5f;
		return Make<FishingController>(f =>
		{
			f.fishingLevelParam = Table<FishingLevelParam>(t => t.Params = new[] { Level(1, 10), Level(2, 20), Level(3, 30) });
			f.fishRodParam = Table<FishingRodParam>(t => t.Params = new[] { new FishingRodParam.Param { Name = ROD1, UnlockFishingLevel = 1, MaxCount = 2 }, new FishingRodParam.Param { Name = ROD2, UnlockFishingLevel = 3, MaxCount = 5 } });
			f.fishBaitParam = Table<FishingBaitParam>(t => t.Params = new[] { new FishingBaitParam.Param { ObjectName = ItemList.FISHBAIT14, UnlockLevel = 1 }, new FishingBaitParam.Param { ObjectName = ItemList.FISHBAIT15, UnlockLevel = 3 } });
		});
	}

	static FishingLevelParam.Param Level(int level, int exp) { return new FishingLevelParam.Param { Level = level, Exp = exp }; }

	// A table asset as the scene held it: filled, then enabled (its OnEnable indexes the rows).
	static T Table<T>(Action<T> fill) where T : ScriptableObject
	{
		var table = ScriptableObject.CreateInstance<T>();
		fill(table);
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}

	static T Rows<T>(Array rows) where T : ScriptableObject
	{
		return Table<T>(t => typeof(T).GetField("m_Param", ALL).SetValue(t, rows));
	}

	// A scene object of the island: its fields set before it wakes; its Start and Update run only when asked.
	T Make<T>(Action<T> init = null, bool run = false, bool awake = true) where T : MonoBehaviour
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.SetParent(m_Scene.transform, false);
		var c = go.AddComponent<T>();
		init?.Invoke(c);
		if (!awake) return c;
		go.SetActive(true);
		c.enabled = run;
		return c;
	}
}
