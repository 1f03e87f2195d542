using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Fishing, fishery boats and digging (jobs F24-F26) on the booted island (the "Island" collection's fixture), through the
/// user's presses on what the Host built and the game's own handlers.
/// </summary>
[Collection("Island")]
public class FishingTests
{
	public FishingTests(IslandFixture island) { Assert.True(island.Booted, "the boot did not reach the island"); }

	static Transform Game(string path) { return GameObject.Find("Game").transform.Find(path); }

	static string Probe(Transform t)
	{
		var cam = GameCamera.Get();
		var sp = cam.WorldToScreenPoint(t.position);
		var hits = Physics.RaycastAll(cam.ScreenPointToRay(sp));
		var tc = TouchController.sInstance; var f = typeof(TouchController).GetField("m_HitObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
		var uh = Physics.RaycastAll(UICamera.Get().ScreenPointToRay(sp));
		return "uihits " + string.Join(",", uh.Select(h => h.transform.name + ":" + h.transform.tag)) + " hit " + f.GetValue(tc) + " win " + UIWindowInGameSceneSwitcher.I.GetWindowType() + " en " + tc.enabled + " " + Singleton<DialogManager>.I.ForefrontPanel + " pos " + t.position + " cam " + cam.transform.position + " sp " + sp + " hits " + string.Join(",", hits.Select(h => h.transform.name + "@" + h.distance));
	}

	// A button's press; one that its dialog's open animation would scale up or enable (the stand-in plays none) gets its
	// release from its ButtonManager, as a press would send it.
	static void Press(Transform button)
	{
		if (button.lossyScale.x != 0f && button.GetComponent<Collider>().enabled) { Host.Press(button); return; }
		var manager = button.GetComponent<ButtonManager>();
		manager.CallBackClass.SendMessage(manager.MethodToEnded, manager);
		Host.RunFrames(2);
	}

	// Whether the UI shows the dialog (or pop-up) of that name.
	static bool Shown(string name) { var t = GameObject.Find("UI").transform.Find(name); return t != null && t.gameObject.activeInHierarchy; }

	// A drag of the UI object onto the island object, through the game's input path, a frame a step.
	static void Drag(Transform from, Transform onto)
	{
		Vector3 start = UICamera.Get().WorldToScreenPoint(from.position), end = GameCamera.Get().WorldToScreenPoint(onto.position);
		EngineLoop.FeedMouse(start, true, false);
		Host.RunFrames(1);
		for (int i = 1; i <= 4; i++)
		{
			EngineLoop.FeedMouse(Vector3.Lerp(start, end, i / 4f), true, false);
			Host.RunFrames(1);
		}
		EngineLoop.FeedMouse(end, false, false);
		Host.RunFrames(2);
	}

	// A repair as the repair dialog's OK starts it; it ends once its build time has passed.
	static void Repair(string path)
	{
		var broken = Game(path).GetComponent<ExtendBuildingObject>();
		if (broken.HasExtended()) return;
		broken.StartExtend();
		Assert.True(Host.RunUntil(() => broken.HasExtended(), 30 * (broken.BuildTime + 2)));
	}

	// ---- F26 dig: the cave waits for its repair; a scoop dragged onto it sends a cat; once its time is up, a tap
	// collects the haul into the items and shows it in the collect dialog
	[Fact]
	public void ARepairedCaveDigsWithAScoopAndATapCollectsTheHaul()
	{
		var digger = Game("ExplorerLocater/ExplorerCave/ExplorerManager").GetComponent<ExplorerManager>();
		Repair("ExplorerLocater/BrokenCave");
		Assert.True(digger.gameObject.activeInHierarchy, "digger " + IslandFixture.Log);
		PlayerController.AddItemCount(ItemList.EXPLORERSCOOP, 1);
		int scoops = PlayerController.GetItemCount(ItemList.EXPLORERSCOOP);

		Host.Press(digger.transform);
		var popup = UIController.sInstance.m_ExplorerPopUp;
		Assert.True(popup.activeSelf, IslandFixture.Log);
		Drag(popup.transform.Find("EXPLORERSCOOP"), digger.transform);
		Assert.Equal(ExplorerManager.ExplorerState.EXPLORING, digger.m_ExplorerState);
		Assert.Equal(scoops - 1, PlayerController.GetItemCount(ItemList.EXPLORERSCOOP));

		digger.SkipTime();
		Assert.True(Host.RunUntil(() => digger.m_ExplorerState == ExplorerManager.ExplorerState.FINISH, 90), "finish" + IslandFixture.Log);
		var haul = digger.m_DeliverableItems.GroupBy(i => i).ToDictionary(g => g.Key, g => g.Count());
		var before = haul.Keys.ToDictionary(i => i, PlayerController.GetItemCount);
		Host.Press(digger.transform);
		Assert.True(Host.RunUntil(() => Shown("DialogExplorerItem"), 300), "dialog " + digger.m_ExplorerState + IslandFixture.Log);
		foreach (var item in haul) Assert.Equal(before[item.Key] + item.Value, PlayerController.GetItemCount(item.Key));
		Assert.True(Host.RunUntil(() => digger.m_ExplorerState == ExplorerManager.ExplorerState.NONE, 300));
		Assert.True(ExplorerController.GetRequestFinished());
	}

	// Fishing experience up to the start of the level, through the game's own AddExp.
	static void FishingLevel(int level)
	{
		while (FishingController.GetLevel() < level)
			FishingController.sInstance.AddExp(FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp - FishingController.GetExp());
	}

	// ---- F25 fishery boats: the repaired harbour gives its first boat; a route chosen in the boat's pop-up and
	// started sends it out; back after the route's time, a tap brings its catch, its experience and its records
	[Fact]
	public void ABoatSentOnARouteBringsItsCatchAndFishingExperience()
	{
		FishingLevel(FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL);
		Repair("FisheryLocater/BrokenFisheryHarbor");
		var fishery = FisheryController.sInstance;
		var manager = fishery.m_FisheryManager;
		Assert.NotEqual(ItemList.NONE, fishery.m_UsingBoat);
		var boat = FisheryController.GetUsingBoatTransform();
		int trips = FisheryController.GetUsingBoatCount();

		Host.Press(boat);
		var popup = UIController.sInstance.m_FisheryPopUp.transform;
		Assert.True(popup.gameObject.activeSelf, IslandFixture.Log);
		var route = popup.Find("Menu/FrontPage/Button_0");
		var routeItem = route.GetComponent<FacilityButtonExtend>().GetItem();
		Host.Press(route);
		Press(popup.Find("Info/StartButton"));
		Assert.Equal(routeItem, fishery.m_UsingRoute);
		Assert.True(manager.FisheryFlag, IslandFixture.Log);
		Assert.True(Host.RunUntil(() => manager.m_FisheryState == FisheryManager.FisheryState.FINISH, 30 * ((int)manager.m_FisheryTime + 5)), manager.m_FisheryState + IslandFixture.Log);

		var catchOf = manager.m_DeliverableItems.ToDictionary(p => p.Key, p => p.Value);
		Assert.NotEmpty(catchOf);
		Assert.All(catchOf.Keys, fish => Assert.Contains(fish, fishery.GetResultItemListByUsingRoute().Keys));
		var before = catchOf.Keys.ToDictionary(i => i, PlayerController.GetItemCount);
		int level = FishingController.GetLevel(), exp = FishingController.GetExp();
		Host.Press(boat);
		Assert.True(Shown("FisheryResultDialog"), IslandFixture.Log);
		foreach (var fish in catchOf)
		{
			Assert.Equal(before[fish.Key] + fish.Value, PlayerController.GetItemCount(fish.Key));
			Assert.NotNull(FishingController.GetFishRecord(fish.Key));
		}
		Assert.Equal(trips - 1, FisheryController.GetUsingBoatCount());
		Press(GameObject.Find("UI").transform.Find("FisheryResultDialog/Menu/CloseButton"));
		Assert.False(Shown("FisheryResultDialog"), IslandFixture.Log);
		Assert.True(FishingController.GetLevel() > level || FishingController.GetExp() > exp);
		if (FishingController.GetLevel() > level)
		{
			Assert.True(Host.RunUntil(() => Shown("DialogFishingLevelUp"), 300));
			Press(GameObject.Find("UI").transform.Find("DialogFishingLevelUp/CloseButton"));
			Assert.True(Host.RunUntil(() => !Shown("DialogFishingLevelUp"), 300));
		}
	}
}
