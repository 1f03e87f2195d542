using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>More jobs of the booted island (the "Island" collection's fixture), each through the game's own entry points.</summary>
[Collection("Island")]
public class IslandMoreJobTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public IslandMoreJobTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island"); }

	static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, ALL).GetValue(o); }

	// ---- 12 switch island 1 <-> 2, the way the tram and the order line do it
	static void SwitchTo(int map)
	{
		var old = GameController.sInstance;
		MapController.I.UpdateLeaveTime();
		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = map;
		Application.LoadLevel("SwitchFriendIsland");
		Assert.True(Host.RunUntil(() => Host.OnIsland && GameController.sInstance != old && SaveDataManager.LoadFinishFlag, 900));
		Host.RunFrames(10);
	}

	[Fact]
	public void SwitchingIslandsLoadsTheOtherMapAndKeepsItInTheSave()
	{
		// The prefabs island 2's first start places: its two shops and its trees and rocks.
		foreach (var item in new[] { "CATSHOP2_RED", "ACCESSORYSHOP", "TREE1", "ROCK", "TREEBIG5", "ROCKBIG5" })
			EngineLoop.RegisterResource(item, () => EngineLoop.BuildAsset(() => { var go = new GameObject(item, typeof(MeshCollider)); go.AddComponent<ObjectManager>(); return go; }));
		SwitchTo(1);
		Assert.True(PlayerController.sInstance.IsSecondMap());
		Assert.Equal(MAP_TYPE.SECOND_MAP, SaveDataManager.GetSaveData().m_commonData.user.curMap);
		SwitchTo(0);
		Assert.True(PlayerController.sInstance.IsFirstMap());
		Assert.Equal(MAP_TYPE.FIRST_MAP, SaveDataManager.GetSaveData().m_commonData.user.curMap);
	}

	// ---- 10 expand land: the signboard takes its price and, its time done, the field joins the map's extend_area
	[Fact]
	public void ExpandingLandCostsItsPriceAndTheFieldIsKeptInTheSave()
	{
		var sign = MapController.sInstance.GetFirstMapManager().GetBrokenBridge();
		int id = sign.GetNextExtendId();
		Assert.True(id >= 0);
		PlayerController.SetMoney(sign.GetPrice() + 500);
		sign.RequestStartExtend();
		Assert.Equal(500, PlayerController.GetMoney());
		Host.RunFrames(2);
		Assert.DoesNotContain(id, ExtendFieldManager.m_ExtendedFieldIds);
		sign.SkipTime();
		GameController.SaveAll();
		Assert.Contains(id, SaveDataManager.GetSaveData().m_firstIslandData.map.extend_area);
	}
}
