using System;
using System.Linq;
using Drarivan;
using NyankoDebug;
using UnityEngine;
using Xunit;

// The debug tools of a development build, reached as a developer reaches them: typed commands and GUI presses.
[Collection("Island")]
public class DebugTests
{
	public DebugTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log); }

	static DebugCommandGUI Console() { return UnityEngine.Object.FindObjectOfType<DebugCommandGUI>(); }

	// Opens the console with Return (or three fingers held on the screen over two seconds), types the line and presses its OK button.
	static void RunLine(string line, bool threeFingers = false)
	{
		if (threeFingers)
			for (int frame = 0; frame < 300 && !Console().IsGUIOpen; frame++)
			{
				EngineLoop.FeedTouches(new[] { 100f, 150f, 200f }.Select(x => new Touch { position = new Vector2(x, 20f), phase = frame == 0 ? TouchPhase.Began : TouchPhase.Stationary }).ToArray());
				Host.RunFrames(1);
			}
		else
		{
			EngineLoop.FeedKey(KeyCode.Return, true);
			Host.RunFrames(1);
			EngineLoop.FeedKey(KeyCode.Return, false);
			Host.RunFrames(1);
		}
		Assert.True(Console().IsGUIOpen);
		Host.Type(line);
		Assert.True(Host.PressGUI("OK"));
		Host.RunFrames(2);
	}

	[Fact]
	public void TypedAddGoldAndAddLevelReachTheServerAndTheGameAndAnUnknownCommandChangesNothing()
	{
		int level = PlayerController.GetLevel();
		long money = PlayerController.GetMoney();
		int ruby = -1;
		WebRequest.sInstance.GetUserData(my => ruby = PlayerController.GetRuby());
		Assert.True(Host.RunUntil(() => ruby >= 0, 300));
		int before = ruby;

		RunLine("add-gold 7;add-level 1");
		Assert.Equal(level + 1, PlayerController.GetLevel());
		ruby = -1;
		WebRequest.sInstance.GetUserData(my => ruby = PlayerController.GetRuby());
		Assert.True(Host.RunUntil(() => ruby >= 0, 300));
		Assert.Equal(before + 7, ruby);
		Assert.False(Console().IsGUIOpen);

		RunLine("no-such-command 5", true);
		Assert.Equal(level + 1, PlayerController.GetLevel());
		Assert.Equal(money, PlayerController.GetMoney());

		// The land opened at once: the bridge, the staircase, the bushes' six signboards and the fishing point.
		RunLine("extend-area");
		var firstMap = MapController.sInstance.GetFirstMapManager();
		Assert.True(firstMap.GetBrokenBridge().GetNextExtendId() < 0 && firstMap.GetBrokenStaircase().GetNextExtendId() < 0);
		Assert.True(ExtendFieldManager.IsExtendNum(5 * 5 + 4));
		Assert.True(GameObject.Find("Game").transform.Find("FishingPointLocater/BrokenFishingPoint").GetComponent<ExtendBuildingObject>().HasExtended());
	}

	[Fact]
	public void TheMenusMoneyTimeAndItemButtonsAddCoinsAnHourAndItems()
	{
		int exceptions = Host.Exceptions;
		long money = PlayerController.GetMoney(), time = GameController.sInstance.m_DeltaTime;
		int adzuki = PlayerController.GetItemCount(ItemList.ADZUKI);
		Assert.True(Host.PressGUI("DebugMenu"));
		Assert.True(Host.PressGUI("1K"));
		Assert.Equal(money + 1000, PlayerController.GetMoney());
		Assert.True(Host.PressGUI("DebugMenu"));
		Assert.True(Host.PressGUI("+1h"));
		// The game's clock offset, in 100 ns ticks.
		Assert.Equal(time + 3600L * 10000000, GameController.sInstance.m_DeltaTime);
		// The item picker: the list shown, an item chosen, ten added (the last "+10" of the menu is the items' one).
		Assert.True(Host.PressGUI("DebugMenu"));
		Assert.True(Host.PressGUI("Show ItemList"));
		Assert.True(Host.PressGUI("ADZUKI"));
		Assert.True(Host.PressGUI("+10", EngineLoop.GUIControls("+10").Length - 1));
		Assert.Equal(adzuki + 10, PlayerController.GetItemCount(ItemList.ADZUKI));
		Assert.True(Host.PressGUI("Close"));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}
}
