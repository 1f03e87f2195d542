using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarivan;
using UnityEngine;
using Xunit;
using ChallengeBoardModel = Drarivan.Models.Apis.Responses.ChallengeBoardModel;
using Object = UnityEngine.Object;

/// <summary>
/// Save data and its repair, tutorials, missions, settings and presents, through the game's own entry points on the
/// few island objects each path needs (built here as the island scene holds them).
/// </summary>
public class SaveAndProgressTests : IDisposable
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	readonly GameObject m_Scene = new GameObject("SaveAndProgressScene");
	readonly ItemListParam m_Items;

	public SaveAndProgressTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "SaveAndProgressTests-" + Guid.NewGuid().ToString("N"));
		EngineLoop.LogOutput = null;
		EngineLoop.SetDataFolder(Path.Combine(dir, "persistent"), Path.Combine(dir, "PlayerPrefs.txt"));
		m_Items = Table<ItemListParam>(Enumerable.Range(0, (int)ItemListCount.N).Select(i => new ItemListParam.InnerClass { ObjectId = i, ObjectName = (ItemList)i }).ToArray());
		var game = Child(m_Scene, "Game");
		Make<GameController>(g => { g.m_ItemList = m_Items; g.m_ItemPriceListParam = Table<ItemPriceList>(new ItemPriceList.InnerClass[0]); g.m_Game = game; });
		Make<PlayerController>(p => { p.m_ItemList = m_Items; p.m_LvController = Table<LevelController>(new LevelController.InnerClass[0]); });
		Make<MapController>();
		if (FunctionController.I == null) Child(m_Scene, "FunctionController", typeof(FunctionController));
	}

	public void Dispose()
	{
		Object.DestroyImmediate(m_Scene);
	}

	// ---- 34 missions

	// The board as the server sends it: a coin mission, a harvest mission for one crop, and a coin mission that has ended.
	static ChallengeBoardModel Board(int coinCount, bool force = false)
	{
		return JSONSerializer.Deserialize<ChallengeBoardModel>("{\"title\":{\"id\":1,\"name\":\"T\"},\"nextCount\":3,\"missions\":[" +
			"{\"id\":1,\"type\":\"DEFAULT\",\"missionType\":\"COIN\",\"count\":" + coinCount + ",\"targetCount\":100,\"remainingTime\":3600,\"force\":" + (force ? "true" : "false") + "}," +
			"{\"id\":2,\"type\":\"DEFAULT\",\"missionType\":\"HARVEST\",\"count\":0,\"targetCount\":3,\"remainingTime\":3600,\"targetList\":[" + (int)ItemList.CARROT + "]}," +
			"{\"id\":3,\"type\":\"DEFAULT\",\"missionType\":\"COIN\",\"count\":0,\"targetCount\":100,\"remainingTime\":0}]}");
	}

	static Dictionary<int, long> Counts()
	{
		return MissionController.I.GetMissionList(MissionModel.Category.DEFAULT).ToDictionary(m => m.mid, m => m.count);
	}

	[Fact]
	public void MissionsCountTheirOwnTypeAndTargetUpToTheirGoalAndKeepLocalProgressOverTheServers()
	{
		FunctionController.I.m_FunctionNoteSaveData = new FunctionNoteSaveModel();
		FunctionController.I.m_FunctionNoteSaveData.data["MISSION"] = true;
		Child(GameController.sInstance.MissionBoardBox, "MissionBoard");
		MissionController.I.SetServerParam(Board(0));
		PlayerController.AddMoney(30);
		MissionController.I.AddCount(MissionType.HARVEST, 2, ItemList.CARROT);
		MissionController.I.AddCount(MissionType.HARVEST, 5, ItemList.CORN);
		Assert.Equal(new Dictionary<int, long> { { 1, 30 }, { 2, 2 } }, Counts());
		Assert.False(MissionController.I.HasCleard());
		MissionController.I.AddCount(MissionType.HARVEST, 2, ItemList.CARROT);
		Assert.Equal(3, Counts()[2]);
		Assert.True(MissionController.I.HasCleard());

		// A board from the server keeps what was counted here since, unless the server forces its count.
		MissionController.I.SetServerParam(Board(10));
		Assert.Equal(30, Counts()[1]);
		MissionController.I.SetServerParam(Board(10, true));
		Assert.Equal(10, Counts()[1]);
	}

	// ---- helpers

	static T Table<T>(Array rows) where T : ScriptableObject
	{
		var table = ScriptableObject.CreateInstance<T>();
		typeof(T).GetField("m_Param", ALL).SetValue(table, rows);
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A scene object of the island: its fields set before it wakes; its Start and Update do not run.
	T Make<T>(Action<T> init = null) where T : MonoBehaviour
	{
		var go = Child(m_Scene, typeof(T).Name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		init?.Invoke(c);
		go.SetActive(true);
		c.enabled = false;
		return c;
	}
}
