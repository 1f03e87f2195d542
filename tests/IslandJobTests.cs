using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Login = Drarivan.Models.Apis.Login;

[Collection("Island")]
public class IslandJobTests
{
	readonly IslandFixture m_island;
	readonly int m_exceptions = Host.Exceptions;

	public IslandJobTests(IslandFixture island)
	{
		m_island = island;
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	// No exception logged since the test started.
	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	// A row of the item table, as the scene's asset held it.
	static void Row(ItemList item, string field, object value)
	{
		typeof(ItemListParam.InnerClass).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameController.GetItemParam(item), value);
	}

	// The item's prefab, as Resources held it: an object named after the item with its ObjectManager.
	static void Prefab(ItemList item)
	{
		EngineLoop.RegisterResource(item.ToString(), () => { var go = new GameObject(item.ToString()); go.AddComponent<ObjectManager>(); return go; });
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

	static ObjectManager Bench(long money)
	{
		Row(ItemList.BLUEBENCH, "m_BuyMoney", 300);
		Row(ItemList.BLUEBENCH, "m_ShopType", ShopType.DECORATION);
		Prefab(ItemList.BLUEBENCH);
		PlayerController.SetMoney(money);
		// The purchase starts from the shop dialog (not opened here: its shelves are not built).
		UIController.GetDialog<ShopDialog>("DialogSHOP");
		var bench = GameController.sInstance.ItemPurchase(ItemList.BLUEBENCH, false, false, FreeCell());
		TouchController.sInstance.OnPushDecideButton();
		Host.RunFrames(2);
		return bench;
	}

	// ---- 7 buy and place a decoration
	[Fact]
	public void ABoughtDecorationCostsItsPriceAndStandsOnTheMap()
	{
		var bench = Bench(1000);
		Assert.Equal(700, PlayerController.GetMoney());
		Assert.Same(bench, MapController.sInstance.GetObject(bench.m_Coord));

		// Short of coins: refused, nothing taken, nothing placed; with the coins the same decision places it.
		bench = Bench(100);
		Assert.Equal(100, PlayerController.GetMoney());
		Assert.Null(MapController.sInstance.GetObject(bench.m_Coord));
		PlayerController.SetMoney(400);
		TouchController.sInstance.OnPushDecideButton();
		Host.RunFrames(2);
		Assert.Equal(100, PlayerController.GetMoney());
		Assert.Same(bench, MapController.sInstance.GetObject(bench.m_Coord));
		NoExceptions();
	}

	// ---- 8 move, turn, put away
	[Fact]
	public void AnObjectTakenOutOfTheBoxAndTurnedStandsTurnedAndLeavesTheBox()
	{
		Bench(300);
		PlayerController.AddBoxItemList(ItemList.BLUEBENCH, 2);
		int boxed = PlayerController.GetCountInBox(ItemList.BLUEBENCH);
		var cell = FreeCell();
		var bench = GameController.sInstance.ItemReposit(ItemList.BLUEBENCH, false, cell, true);
		// The assist's turn button, as the player releases it.
		var turn = ObjectMoveAssistButtons.sInstance.transform.Find("TurnButton").gameObject;
		ObjectMoveAssistButtons.sInstance.ButtonReleased(turn.GetComponent<ButtonManager>() ?? turn.AddComponent<ButtonManager>());
		TouchController.sInstance.OnPushDecideButton();
		Host.RunFrames(2);
		Assert.Equal(boxed - 1, PlayerController.GetCountInBox(ItemList.BLUEBENCH));
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.Same(bench, MapController.sInstance.GetObject(cell));
		Assert.True(bench.HasTurned);
		GameController.SaveAll();
		Assert.Contains(cell, SaveDataManager.GetSaveData().m_firstIslandData.obj.object_turn2);
		NoExceptions();
	}
}
