using System;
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

	// Opens the console with Return, types the line and presses its OK button.
	static void RunLine(string line)
	{
		EngineLoop.FeedKey(KeyCode.Return, true);
		Host.RunFrames(1);
		EngineLoop.FeedKey(KeyCode.Return, false);
		Host.RunFrames(1);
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

		RunLine("no-such-command 5");
		Assert.Equal(level + 1, PlayerController.GetLevel());
		Assert.Equal(money, PlayerController.GetMoney());
	}

	[Fact]
	public void TheMenusMoneyButtonAddsAThousandCoins()
	{
		long money = PlayerController.GetMoney();
		Assert.True(Host.PressGUI("DebugMenu"));
		Assert.True(Host.PressGUI("1K"));
		Assert.Equal(money + 1000, PlayerController.GetMoney());
	}
}
