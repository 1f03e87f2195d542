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

// The island collection boots the game once and runs on the fresh state of the process as a start of the app has it,
// after the library's own tests (they read its pages empty).
[assembly: TestCollectionOrderer("IslandLastOrderer", "Tests")]
// Each island test starts on the island as the player leaves it between tests (IslandFixture.Reset).
[assembly: IslandReset]

public class IslandLastOrderer : ITestCollectionOrderer
{
	public IslandLastOrderer(IMessageSink sink) { }

	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName.Contains("DynamicAtlas") ? 0 : c.DisplayName == "Island" ? 1 : 2).ThenBy(c => c.DisplayName, StringComparer.Ordinal);
	}
}

/// <summary>The game booted once through the Host, from a fresh data folder to the island.</summary>
public class IslandFixture : IDisposable
{
	public readonly bool Booted;
	public readonly int BootExceptions;
	public static string Log = string.Empty;
	/// <summary>The data folder the game was booted on.</summary>
	public readonly string Folder;

	public IslandFixture()
	{
		EngineLoop.LogOutput = null;
		Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) Log += "\n" + c + " " + string.Join(" < ", s.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Take(4).Select(l => l.Split('(')[0].Trim())); };
		// What the earlier collections left, kept across loads too (their Credentials point at their stopped servers), goes first.
		foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
		Host.Boot(Folder = Path.Combine(Path.GetTempPath(), "IslandJobTests-" + Guid.NewGuid().ToString("N")));
		Booted = Host.RunUntil(() => Host.OnIsland, 1500);
		Host.RunFrames(30);
		ShopShownAtStart = UIController.sInstance.m_ShopButton.gameObject.activeSelf;
		// A fresh island starts in the first tutorial: the player presses through it.
		TutorialPressed = PassTutorial();
		s_View = GameCamera.Get().transform.position;
		// The player's shop opens through its tutorial (ShopOpen goes on at level 3 or once Seed2, which no line here holds, has
		// ended: so already in the first tutorial); level 3 (the game's level setter, its level-up dialog closed by its press), any bubble of it pressed, the opening
		// (which moves the camera to the shop) waited for.
		BuildTests.LevelUp(3 - PlayerController.GetLevel());
		for (int i = 0; i < 30 && !Host.RunUntil(() => TutorialController.IsTutorialEnd("ShopOpen") && TouchController.m_TouchableFlag, 30); i++)
			if (TutorialButton() != null) Host.Press(TutorialButton());
		Host.RunFrames(30);
		BootExceptions = Host.Exceptions;
	}

	// Where the game camera looked once the island had started.
	static Vector3 s_View;

	/// <summary>
	/// Brings the island back to where the player starts a test, through the game's own paths: home from a friend's island,
	/// an object in the hands put back (the move assist's cancel), the dialogs in front closed one by one (a close button
	/// pressed, else the game's close), the pop-ups closed, the tram home from the second island, the camera back at the
	/// start view; then waits for touch.
	/// </summary>
	public static void Reset()
	{
		if (FriendIslandController.In())
		{
			FriendIslandController.BackToHome();
			Host.RunUntil(() => !FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900);
			Host.RunFrames(30);
		}
		if (TouchController.IsMovingMode())
		{
			TouchController.sInstance.OnPushCancelButton();
			Host.RunFrames(2);
		}
		// (A dialog in front that went inactive before its close finished cannot be closed by the game: that test's fault stays.)
		for (int i = 0; i < 10 && Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.gameObject.activeInHierarchy; i++)
		{
			var front = Singleton<DialogManager>.I.ForefrontPanel;
			var close = front.GetComponentsInChildren<ButtonManager>().FirstOrDefault(b => new[] { "CloseButton", "ButtonClose", "CancelButton", "ButtonCancel", "ButtonNO", "NoButton" }.Contains(b.name));
			if (close != null)
			{
				Host.Press(close.transform);
				Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != front, 30);
			}
			if (Singleton<DialogManager>.I.ForefrontPanel == front) UIController.CloseDialog(front.name);
			if (!Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != front, 90)) break;
		}
		UIController.AllPopUpClose();
		// (a test that stopped on the second island leaves the player there: the tram takes her home, at the level it asks)
		if (PlayerController.sInstance.IsSecondMap())
		{
			int level = PlayerController.GetLevel();
			PlayerController.SetLevel(Mathf.Max(level, Island2Settings.TRAM_UNLOCK_LEVEL));
			try { BuildTests.Ride(MapController.sInstance.GetTramObject()); }
			finally { PlayerController.SetLevel(level); }
		}
		if (GameCamera.Get().transform.position != s_View) GameCamera.InstantMove(s_View);
		Host.RunUntil(() => TouchController.m_TouchableFlag, 150);
		Host.RunFrames(2);
		Log = string.Empty;
	}

	public readonly int TutorialPressed;
	/// <summary>Whether the HUD's SHOP button showed on the fresh island, its first tutorial just begun.</summary>
	public readonly bool ShopShownAtStart;

	/// <summary>Presses through the first tutorial (its speech bubbles and panels) until it has ended; returns the presses.</summary>
	public static int PassTutorial()
	{
		int presses = 0;
		for (int i = 0; i < 100 && !TutorialController.IsTutorialEnd("TwiceCrop"); i++)
		{
			var target = TutorialButton();
			if (target == null) { Host.RunFrames(5); continue; }
			Host.Press(target);
			presses++;
		}
		Host.RunFrames(10);
		return presses;
	}

	/// <summary>The button the running tutorial waits for: the shown bubble's box or the panel's close button.</summary>
	public static Transform TutorialButton()
	{
		var speech = UnityEngine.Object.FindObjectsOfType<SpeechManager>().FirstOrDefault(s => s.m_SpeechBg.activeSelf);
		if (speech != null) return speech.transform.Find("ColliderBox");
		var close = TutorialController.sInstance.m_CloseButton;
		return close.gameObject.activeInHierarchy ? close.transform : null;
	}

	public void Dispose() { Host.Shutdown(); }
}

[CollectionDefinition("Island")]
public class IslandCollection : ICollectionFixture<IslandFixture> { }

/// <summary>Runs IslandFixture.Reset before each test of the "Island" collection (on the booted island, when it still runs).</summary>
public class IslandResetAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
	public override void Before(MethodInfo test)
	{
		bool island = test.DeclaringType.GetCustomAttributesData().Any(a => a.AttributeType == typeof(CollectionAttribute) && (string)a.ConstructorArguments[0].Value == "Island");
		if (island && Host.OnIsland && !EngineLoop.QuitRequested) IslandFixture.Reset();
	}
}
