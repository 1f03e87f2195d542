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

	// ---- 27 event buildings

	[Fact]
	public void AnEventBreedTakesTheFeedAndGivesTheRewardAndScorePointsOnceGrown()
	{
		int id = (int)EventBreedManager.EventType.RASCAL;
		ScoreEvent(id, ItemList.RASCALEVENTITEM1, 5);
		PlayerController.SetItemCount(ItemList.CORN, 2);
		var breed = Make<EventBreedManager>(b =>
		{
			b.m_EventType = EventBreedManager.EventType.RASCAL;
			var sprite = new GameObject("CompletionItem", typeof(MeshRenderer), typeof(exSprite));
			sprite.transform.SetParent(b.transform, false);
			b.m_CompletionItem.Add(sprite.GetComponent<exSprite>());
		}, run: true);
		Assert.True(breed.IsBreedable());
		breed.StartBreed(ItemList.CORN);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.CORN));
		EngineLoop.RunFrame(0.1f);
		Assert.True(breed.IsBreeding());
		Assert.False(breed.HasCompletionItem());

		// The skip moves the start back by the grow time; growth ends once a further second has passed.
		breed.SkipTime();
		Thread.Sleep(1000);
		EngineLoop.RunFrame(0.1f);
		Assert.Equal(EventBreedManager.GrowState.FINISH, breed.m_GrowState);
		Assert.True(breed.HasCompletionItem());
		breed.OnTouch(breed.gameObject, Vector3.zero, Vector3.zero);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.RASCALEVENTITEM1));
		Assert.Equal(5, ScoreEventPrefsAccessor.GetTotalPoint(id));
		Assert.Equal(1, ScoreEventPrefsAccessor.GetItemCount(id, (int)ItemList.RASCALEVENTITEM1));
		Assert.False(breed.HasCompletionItem());
		Assert.Equal(EventBreedManager.GrowState.NONE, breed.m_GrowState);
	}

	// ---- 28 event currency and score events

	[Fact]
	public void EventCurrencyIsSpentOnlyWhenHeldAndScoreCountsOnlyWhileAnEventReports()
	{
		Make<EventController>();
		EventController.AddEventCurrency(7, 5);
		Assert.Equal(5, EventController.GetEventCurrency(7));
		Assert.True(EventController.HasEventCurrency(7, -5));
		Assert.False(EventController.HasEventCurrency(7, -6));
		Assert.False(EventController.HasEventCurrency(8, 0));
		EventController.AddEventCurrency(7, -3);
		Assert.Equal(2, EventController.GetEventCurrency(7));

		ScoreEvent(3, ItemList.BIRDAREAEVENTITEM1, 4);
		ScoreEventUtil.AddItemGetCount(ItemList.BIRDAREAEVENTITEM1, 2);
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 2);
		Assert.Equal(8, ScoreEventPrefsAccessor.GetTotalPoint(3));
		Assert.Equal(2, ScoreEventPrefsAccessor.GetItemCount(3, (int)ItemList.BIRDAREAEVENTITEM1));
		ScoreEventPrefsAccessor.SetEventRemaining(3, 0f);
		ScoreEventUtil.AddItemGetCount(ItemList.BIRDAREAEVENTITEM1, 2);
		Assert.Equal(8, ScoreEventPrefsAccessor.GetTotalPoint(3));
	}

	// ---- helpers

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Set(object target, string field, object value) { target.GetType().GetField(field, ALL).SetValue(target, value); }

	// A score event as the server parameters start it: running, with points for one item.
	static void ScoreEvent(int id, ItemList item, int point)
	{
		ScoreEventUtil.ClearData();
		ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(new ScoreEventMasterServerModel { scoreEventId = id, eventRemaining = 3600f, playableRemaining = 3600f });
		ScoreEventPrefsAccessor.SetScoreEventItemPointMasterServerModel(new System.Collections.Generic.List<ScoreEventItemPointMasterServerModel> { new ScoreEventItemPointMasterServerModel { scoreEventId = id, itemId = (int)item, point = point } });
	}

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
