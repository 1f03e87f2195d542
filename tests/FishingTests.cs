using System;
using System.Linq;
using Drarivan.Models.Apis;
using UnityEngine;
using Xunit;

/// <summary>
/// Fishing, fishery boats and digging on the booted island (the "Island" collection's fixture), through the
/// user's presses on what the Host built and the game's own handlers.
/// </summary>
[Collection("Island")]
public class FishingTests
{
	public FishingTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
		// Each test starts on a free island: no dialog in front (an earlier test's leftover would take the presses).
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
	}

	static Transform Game(string path) { return GameObject.Find("Game").transform.Find(path); }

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

	// A repair as the player makes it: a tap on the broken building opens its repair dialog, whose OK pays the price in
	// coins and starts it; it ends once its build time has passed.
	static void Repair(string path, string dialog)
	{
		var broken = Game(path).GetComponent<ExtendBuildingObject>();
		if (broken.HasExtended()) return;
		if (!broken.IsExtending())
		{
			PlayerController.SetMoney(Math.Max(PlayerController.GetMoney(), broken.Price));
			Host.Press(broken.transform);
			Assert.True(Host.RunUntil(() => Shown(dialog), 60), dialog + IslandFixture.Log);
			Host.Press(GameObject.Find("UI").transform.Find(dialog + "/ConsumeButton"));
			Assert.True(broken.IsExtending(), "repair started");
		}
		Assert.True(Host.RunUntil(() => broken.HasExtended(), 30 * (broken.BuildTime + 2)), "repair");
	}

	// The shop opened from the HUD (its button shows from the second level), and the item pressed on its shelf once the
	// player has scrolled the shelves to it.
	static ShopDialog PressInShop(ItemList item)
	{
		if (PlayerController.GetLevel() < 2) BuildTests.LevelUp(2 - PlayerController.GetLevel());
		var shop = OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI").transform.Find("DefaultUI/SHOP"), "DialogSHOP");
		Host.Press(OrdersTests.Shelved(shop, item).GetComponentInChildren<ButtonManager>().transform);
		return shop;
	}

	// The price a merchant's offer shows.
	static int Price(Transform offer) { return int.Parse(offer.Find("PriceIcon/PriceText").GetComponent<TextMesh>().text.Replace(",", "")); }

	// A rod as the player gets it where none is held (its fishing level reached): pressed on the shop's shelf, the shop's
	// speech offers it; its buy button takes the price in coins and brings the rod's dialog, whose button equips it.
	static void Rod(ItemList rod)
	{
		if (FishingController.GetRodBuyStatus(rod.ToString())) return;
		FishingLevel(FishingController.GetRodParam(rod).UnlockFishingLevel);
		PlayerController.SetMoney(Math.Max(PlayerController.GetMoney(), 100000));
		var shop = PressInShop(rod);
		var speech = shop.transform.Find("FishingShopSpeech/Info");
		Assert.True(speech.gameObject.activeInHierarchy, "rod speech" + IslandFixture.Log);
		var coins = PlayerController.GetMoney();
		Host.Press(speech.Find("FishingBuyButton"));
		Assert.True(FishingController.GetRodBuyStatus(rod.ToString()), "bought" + IslandFixture.Log);
		Assert.Equal(coins - Price(speech), PlayerController.GetMoney());
		Assert.True(Host.RunUntil(() => Shown("DialogGetFishingRod"), 90), "rod dialog" + IslandFixture.Log);
		Host.Press(GameObject.Find("UI").transform.Find("DialogGetFishingRod/EquipButton"));
		Assert.Equal(rod, FishingController.sInstance.m_UsingRod);
		Assert.True(Host.RunUntil(() => !Shown("DialogGetFishingRod"), 90), "rod dialog closed");
		Host.Press(shop.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogSHOP"), 90), "shop closed" + IslandFixture.Log);
	}

	// ---- the harbour's next boat, pressed on the shop's shelf, is offered by the merchant; bought, it takes its price in
	// coins and is the boat at the harbour
	[Fact]
	public void TheShopsNextBoatBoughtForItsPriceIsTheBoatAtTheHarbour()
	{
		FishingLevel(FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL);
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		Repair("FisheryLocater/BrokenFisheryHarbor", "DialogExtendFishery");
		var fishery = FisheryController.sInstance;
		var boat = fishery.m_FisheryBoatParam.Params.Select(p => p.Name).First(b => !FisheryController.GetBoatBuyStatus(b.ToString()));
		FishingLevel(fishery.GetBoatParamByName(boat).UnlockFishingLevel);
		PlayerController.SetMoney(Math.Max(PlayerController.GetMoney(), 100000));
		PressInShop(boat);
		Assert.True(Host.RunUntil(() => Shown("DialogSHOPAkindoFisheryBoat"), 60), "offer" + IslandFixture.Log);
		var offer = GameObject.Find("UI").transform.Find("DialogSHOPAkindoFisheryBoat/Purchase");
		var coins = PlayerController.GetMoney();
		Host.Press(offer.Find("FisheryBoatBuyButton"));
		Assert.True(FisheryController.GetBoatBuyStatus(boat.ToString()), "bought" + IslandFixture.Log);
		Assert.Equal(coins - Price(offer), PlayerController.GetMoney());
		Assert.Equal(boat, fishery.m_UsingBoat);
		Assert.True(FisheryController.GetUsingBoatTransform().gameObject.activeInHierarchy);
		Assert.True(Host.RunUntil(() => !Shown("DialogSHOPAkindoFisheryBoat") && !Shown("DialogSHOP"), 90), "shop closed " + Singleton<DialogManager>.I.ForefrontPanel);
	}

	// ---- dig: the cave waits for its repair; a scoop dragged onto it sends a cat; once its time is up, a tap
	// collects the haul into the items and shows it in the collect dialog; once it is closed, the next scoop digs again
	[Fact]
	public void ARepairedCaveDigsWithAScoopAndATapCollectsTheHaulThenDigsAgain()
	{
		var digger = Cave();
		// The scoops are made at the cave's workshop.
		Make(ItemList.EXPLORERSCOOP);
		Make(ItemList.EXPLORERSCOOPGOOD);
		// The player scrolls the cave into the lower middle of the screen, where its taps and drags leave the camera.
		var camera = GameCamera.Get();
		GameCamera.InstantMove(new Vector3(digger.transform.position.x, digger.transform.position.y + camera.orthographicSize / 2f, camera.transform.position.z));
		var view = camera.transform.position;
		// (the digging cat's helmet is found)
		int missing = 0;
		Application.LogCallback count = (c, s, t) => { if (c.Contains("prefab isn't found") || c.Contains("Not Registry")) missing++; };
		Application.logMessageReceived += count;
		int exceptions = Host.Exceptions;
		Dig(digger, ItemList.EXPLORERSCOOP, true);
		Dig(digger, ItemList.EXPLORERSCOOPGOOD);
		Application.logMessageReceived -= count;
		Assert.Equal(0, missing);
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
		Assert.Equal(view, camera.transform.position);
	}

	// The cave as the player reaches it: over the bridge, opened first, and repaired.
	public static ExplorerManager Cave()
	{
		var digger = Game("ExplorerLocater/ExplorerCave/ExplorerManager").GetComponent<ExplorerManager>();
		if (!Game("ExplorerLocater/BrokenCave").GetComponent<ExtendBuildingObject>().HasExtended()) Assert.False(digger.gameObject.activeInHierarchy);
		// The cave is reached over the bridge: the player opens it first.
		var bridge = MapController.sInstance.GetFirstMapManager().GetBrokenBridge();
		if (!bridge.HasOpenedBridge())
		{
			PlayerController.SetMoney(Math.Max(PlayerController.GetMoney(), bridge.GetPrice()));
			Host.Press(bridge.transform);
			Assert.True(Host.RunUntil(() => Shown("DialogExtendField"), 60), "bridge" + IslandFixture.Log);
			Host.Press(GameObject.Find("UI").transform.Find("DialogExtendField/ConsumeButton"));
			Assert.True(Host.RunUntil(bridge.HasOpenedBridge, bridge.GetExtendTime() * 30 + 60), "bridge opened");
		}
		Repair("ExplorerLocater/BrokenCave", "DialogExtendCave");
		Assert.True(digger.gameObject.activeInHierarchy, "digger " + IslandFixture.Log);
		return digger;
	}

	// A dig as the player makes it: the cave pressed, a scoop dragged from its pop-up onto it (waited on for a round of its
	// cat in the truck), its time skipped with rubies from the meter, and the haul collected with a tap and its dialog closed.
	public static void Dig(ExplorerManager digger, ItemList scoop, bool round = false)
	{
		if (PlayerController.GetItemCount(scoop) == 0) Make(scoop);
		int scoops = PlayerController.GetItemCount(scoop);
		// (the cave takes a scoop once the last dig's cat is home: its run to the cave's entry, the truck and back, at the
		// cat's own speed and round what stands in its way, has taken up to 860 frames)
		Assert.True(Host.RunUntil(() => !digger.IsWorkingCat, 2400), "cat home");
		Host.Press(digger.transform);
		var popup = UIController.sInstance.m_ExplorerPopUp;
		Assert.True(popup.activeSelf, "pop-up " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Drag(popup.transform.Find(scoop.ToString()), digger.transform);
		Assert.Equal(ExplorerManager.ExplorerState.EXPLORING, digger.m_ExplorerState);
		Assert.Equal(scoops - 1, PlayerController.GetItemCount(scoop));
		// (a round: the cat takes the truck into the cave and out, and the truck's sandbag, thrown, is put away)
		if (round) Assert.True(Host.RunUntil(() => !digger.GetComponentInChildren<ExplorerTruck>().sandbag.activeSelf, 2400), "sandbag thrown" + IslandFixture.Log);

		// A tap on the digging cave shows its time meter; the meter's ruby button, confirmed, skips the rest of the dig.
		int ruby = -1;
		new AddGold { itemCount = 10 }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300), "ruby" + IslandFixture.Log);
		var ui = GameObject.Find("UI").transform;
		Host.Press(digger.transform);
		Assert.True(UIController.sInstance.m_GrowMeter.gameObject.activeSelf, "meter" + IslandFixture.Log);
		Host.Press(UIController.sInstance.m_GrowMeter.m_ShortageButton.transform);
		Assert.True(Host.RunUntil(() => Shown("DialogUseRuby"), 60), "use ruby" + IslandFixture.Log);
		Host.Press(ui.Find("DialogUseRuby/NormalButtonList/ButtonOK"));
		Assert.True(Host.RunUntil(() => digger.m_ExplorerState == ExplorerManager.ExplorerState.FINISH, 300), "finish" + IslandFixture.Log);
		var haul = digger.m_DeliverableItems.GroupBy(i => i).ToDictionary(g => g.Key, g => g.Count());
		var before = haul.Keys.ToDictionary(i => i, PlayerController.GetItemCount);
		Host.Press(digger.transform);
		Assert.True(Host.RunUntil(() => Shown("DialogExplorerItem"), 300), "dialog " + digger.m_ExplorerState + IslandFixture.Log);
		foreach (var item in haul) Assert.Equal(before[item.Key] + item.Value, PlayerController.GetItemCount(item.Key));
		Assert.True(Host.RunUntil(() => digger.m_ExplorerState == ExplorerManager.ExplorerState.NONE, 300), "collected");
		Assert.True(ExplorerController.GetRequestFinished(), "lottery");
		Host.Press(ui.Find("DialogExplorerItem/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogExplorerItem"), 300), "closed");
	}

	// An item made as the player makes it at its workshop (found as the tutorials' arrows find it) from the crops the player
	// holds: a tap on the workshop opens its panel, the item's menu button and the cook button take the crops; once its time
	// is up, a tap collects it.
	static void Make(ItemList item)
	{
		var row = GameController.GetItemParam(item);
		var workshop = GameController.GetFacilityTransform(FacilityUtil.FacilityId2ItemList((FACILITY_ID)row.FacilityId).ToString()).GetComponent<ProcessingFacilityManager>();
		PlayerController.AddItemCount(row.Material_0, row.MaterialCount_0);
		int held = PlayerController.GetItemCount(item), crops = PlayerController.GetItemCount(row.Material_0);
		FarmTests.Tap(workshop);
		var panel = ProcessingFacilityUI.sInstance;
		Assert.True(panel.gameObject.activeSelf, "workshop " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.Press(panel.m_MenuItemButton[workshop.m_ItemMenuList.IndexOf(item)].transform);
		Host.Press(panel.transform.Find("CookButton"));
		Assert.Equal(crops - row.MaterialCount_0, PlayerController.GetItemCount(row.Material_0));
		Assert.True(Host.RunUntil(() => workshop.GetCompletionItemCount() > 0 && !panel.gameObject.activeSelf, (int)(row.WaitTime * 30) + 600), item + " made" + IslandFixture.Log);
		FarmTests.Tap(workshop);
		Assert.Equal(held + 1, PlayerController.GetItemCount(item));
		// (its cat goes back to the island, free for the next job)
		Assert.True(Host.RunUntil(() => CatController.sInstance.GetFreeCat().Count > 0, 2400), "a free cat");
	}

	// Fishing experience up to the start of the level, through the game's own AddExp (its level-up dialog shows after the
	// next catch or trip, where the player closes it).
	static void FishingLevel(int level)
	{
		while (FishingController.GetLevel() < level)
			FishingController.sInstance.AddExp(FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp - FishingController.GetExp());
	}

	// The notices that come one after another once a result closes (a level-up, a broken rod or boat), closed by the player
	// until done holds; their names.
	static string[] CloseNotices(Func<bool> done, int frames)
	{
		var seen = new System.Collections.Generic.List<string>();
		var ui = GameObject.Find("UI").transform;
		for (int i = 0; i < 10 && !done(); i++)
		{
			var notice = new[] { "DialogFishingLevelUp", "DialogFishingBroken", "DialogFisheryBoatBroken" }.FirstOrDefault(Shown);
			if (notice == null) { Host.RunUntil(() => done() || new[] { "DialogFishingLevelUp", "DialogFishingBroken", "DialogFisheryBoatBroken" }.Any(Shown), frames); continue; }
			// (a notice takes the close once it has opened and its close button has come in)
			var close = ui.Find(notice + "/CloseButton");
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == notice && Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED && close.GetComponent<BoxCollider>().enabled, 300), notice + " opened" + IslandFixture.Log);
			Host.Press(close);
			Assert.True(Host.RunUntil(() => !Shown(notice), 300), notice + " closed" + IslandFixture.Log);
			seen.Add(notice);
		}
		Assert.True(done(), "after the notices " + string.Join(",", seen) + " in front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		return seen.ToArray();
	}

	// ---- fishery boats: the repaired harbour gives its first boat; a route chosen in the boat's pop-up and
	// started sends it out; back after the route's time, a tap brings its catch (the route's fish, a rarer one with its
	// stars), its experience and its records
	[Fact]
	public void ABoatSentOnARouteBringsItsCatchAndFishingExperience()
	{
		FishingLevel(FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL);
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		Repair("FisheryLocater/BrokenFisheryHarbor", "DialogExtendFishery");
		var fishery = FisheryController.sInstance;
		Assert.NotEqual(ItemList.NONE, fishery.m_UsingBoat);
		if (FisheryManager.IsBrokenUsingBoat())
		{
			Host.Press(FisheryController.GetUsingBoatTransform());
			Host.Press(UIController.sInstance.m_FisheryPopUp.transform.Find("Menu/FrontPage/Button_0"));
			Host.Press(UIController.sInstance.m_FisheryPopUp.transform.Find("Info/RepairButton"));
			Assert.True(Host.RunUntil(() => !FisheryManager.IsUsingBoatRepairing() && !UIController.sInstance.m_FisheryPopUp.activeSelf, 30 * ((int)fishery.GetUsingBoatParamByName().RepairTime + 5)), "repaired" + IslandFixture.Log);
		}
		int trips = FisheryController.GetUsingBoatCount(), exceptions = Host.Exceptions;
		string[] notices;
		// The second route's fish are rarer than the first's (their experience flies to the gauge as stars).
		var catchOf = Trip(1, out notices);
		Assert.Contains(catchOf.Keys, f => FishingController.GetFishParam(f).Rare == FishRare.B);
		Assert.Equal(trips - 1, FisheryController.GetUsingBoatCount());
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// A trip as the player sends it: the boat pressed, the route's button in its pop-up and its start; back after the
	// route's time, a tap on the boat brings the catch into the items and records and shows it; its dialog closed (and the
	// notices after it), the crew comes ashore. The catch; the notices closed.
	static System.Collections.Generic.Dictionary<ItemList, int> Trip(int route, out string[] notices)
	{
		var fishery = FisheryController.sInstance;
		var manager = fishery.m_FisheryManager;
		var boat = FisheryController.GetUsingBoatTransform();
		Host.Press(boat);
		var popup = UIController.sInstance.m_FisheryPopUp.transform;
		Assert.True(popup.gameObject.activeSelf, IslandFixture.Log);
		var button = popup.Find("Menu/FrontPage/Button_" + route);
		var routeItem = button.GetComponent<FacilityButtonExtend>().GetItem();
		Host.Press(button);
		Host.Press(popup.Find("Info/StartButton"));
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
		// (its catch shown one by one and its experience flown to the gauge as stars, the result takes the close)
		Assert.True(Host.RunUntil(() => GameObject.Find("UI").transform.Find("FisheryResultDialog/Menu/FrontPage").Cast<Transform>().Count(r => r.gameObject.activeSelf && r.Find("Stars").localScale == Vector3.one) == catchOf.Count, 300), "catch shown" + IslandFixture.Log);
		var gauge = GameObject.Find("UI").transform.Find("UIFishingFight/FishingExp/FishIcon");
		Assert.True(Host.RunUntil(() => gauge.GetComponentsInChildren<UIExpFishingAnimation>(true).Length > 0, 300), "stars" + IslandFixture.Log);
		Assert.True(Host.RunUntil(() => gauge.GetComponentsInChildren<UIExpFishingAnimation>(true).Length == 0, 300), "stars arrived" + IslandFixture.Log);
		// A catch pressed is shown on its own, its fish and its size, until its close.
		var one = GameObject.Find("UI").transform.Find("UIFisheryResult");
		var first = catchOf.Keys.First();
		Host.Press(GameObject.Find("UI").transform.Find("FisheryResultDialog/Menu/FrontPage/Result_0"));
		Assert.True(one.gameObject.activeSelf, "catch opened" + IslandFixture.Log);
		Assert.Equal(GameString.GetString(first.ToString()), one.Find("DetailContents/FishName").GetComponent<TextMeshHelper>().text);
		Assert.Contains(manager.m_DeliverableData[first].ToString(), one.Find("RecordSizeBaseText/RecordSizeText").GetComponent<TextMeshHelper>().text);
		Host.Press(one.Find("CloseButton"));
		Assert.False(one.gameObject.activeSelf, "catch closed");
		Host.Press(GameObject.Find("UI").transform.Find("FisheryResultDialog/Menu/CloseButton"));
		Assert.False(Shown("FisheryResultDialog"), IslandFixture.Log);
		int gained = catchOf.Sum(f => FishingController.GetFishParam(f.Key).Exp * f.Value), last = FishingController.sInstance.fishingLevelParam.Params.Max(l => l.Level);
		if (level == last) Assert.Equal(exp, FishingController.GetExp());
		else if (FishingController.GetLevel() == level) Assert.Equal(exp + gained, FishingController.GetExp());
		// Once its crew is ashore, the boat is free for the next trip.
		notices = CloseNotices(() => manager.m_FisheryState == FisheryManager.FisheryState.NONE && Singleton<DialogManager>.I.ForefrontPanel == null, 900);
		return catchOf;
	}

	// ---- fishing: the repaired point; bait from the bucket's pop-up sends a cat with its rod and summons fish
	[Fact]
	public void BaitFromTheBucketSendsACatToTheRepairedPointAndSummonsFish()
	{
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		var point = FishingController.sInstance.m_FishingPoint;
		Assert.True(point.gameObject.activeInHierarchy);
		Rod(ItemList.FISHINGROD1);
		var ui = GameObject.Find("UI").transform;
		PlayerController.AddItemCount(ItemList.FISHBAIT14, -PlayerController.GetItemCount(ItemList.FISHBAIT14));

		Host.Press(point.bucket.transform);
		Assert.True(Shown("FishingPopUp"), "bait pop-up" + IslandFixture.Log);
		// With no bait, a bait pressed brings its caution; closed by its button, it stays closed and the island takes taps, also
		// the second time (the caution made before); then the pop-up takes the bait given.
		for (int i = 0; i < 2; i++)
		{
			Host.Press(ui.Find("FishingPopUp/Bait_0"));
			Assert.True(Host.RunUntil(() => Shown("DialogCaution"), 60), "caution" + IslandFixture.Log);
			Host.Press(ui.Find("DialogCaution/CloseButton"));
			Assert.True(Host.RunUntil(() => !Shown("DialogCaution"), 90), "caution closed");
			Host.RunFrames(10);
			Assert.True(Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, "in front " + Singleton<DialogManager>.I.ForefrontPanel);
		}
		// The bait is made at the point's workshop from the player's crops, and the bucket's pop-up takes it.
		Host.Press(ui.Find("FishingPopUp/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("FishingPopUp"), 60), "bait pop-up closed");
		Make(ItemList.FISHBAIT14);
		int baits = PlayerController.GetItemCount(ItemList.FISHBAIT14);
		Host.Press(point.bucket.transform);
		Host.Press(ui.Find("FishingPopUp/Bait_0"));
		Assert.False(Shown("FishingPopUp"));
		Assert.True(point.HasCatSummoned(), "cat" + IslandFixture.Log);
		Assert.True(Host.RunUntil(() => point.transform.Find("FishManager").childCount > 0, 60), "fish" + IslandFixture.Log);
		Assert.Equal(baits, PlayerController.GetItemCount(ItemList.FISHBAIT14));
		// Once the cat waits at the point for a tap on the sea, its return button sends it home.
		var back = point.transform.Find("ReturnButton");
		Assert.True(Host.RunUntil(() => FishingPoint.IsEnabledQuitButton() && back.gameObject.activeSelf && back.localScale == Vector3.one, 900), "return button" + IslandFixture.Log);
		Host.Press(back);
		Assert.True(Host.RunUntil(() => !point.HasCatSummoned() && !FishingPoint.IsActive, 900), "back" + IslandFixture.Log);
	}

	// ---- the catch: with bait and a cat at the point, a tap on the sea casts (a bait and a use of the rod); a fish comes
	// to the float and bites, the fight's taps land it: its result shows, its dictionary record is kept and fishing
	// experience rises by the fish's, into a level-up and its dialog once the level's experience is reached
	[Fact]
	public void CastsOnTheSeaLandFishForExperienceAndARecordUntilTheFishingLevelRises()
	{
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		Rod(ItemList.FISHINGROD1);
		int level = FishingController.GetLevel(), last = FishingController.sInstance.fishingLevelParam.Params.Max(l => l.Level);
		for (int casts = 0; casts < 20 && (casts == 0 || FishingController.GetLevel() == level && level < last); casts++)
		{
			int exp = FishingController.GetExp(), baits = PlayerController.GetItemCount(ItemList.FISHBAIT14) + 1;
			var rod = FishingController.sInstance.m_UsingRod.ToString();
			int uses = FishingController.GetRodCount(rod);
			Func<ItemList, int> count = f => FishingController.GetFishRecord(f) == null ? 0 : FishingController.GetFishRecord(f).count;
			var fishes = FishingController.sInstance.fishListParam.Param.ToDictionary(f => f.Name, f => new[] { count(f.Name), PlayerController.GetItemCount(f.Name) });
			string[] notices;
			var caught = Catch(out notices);
			// (a level-up's dialog gives the level's presents)
			var presents = FishingController.GetFishingLevelParam(FishingController.GetLevel());
			int given = notices.Contains("DialogFishingLevelUp") ? presents.Present.Select((p, i) => p == ItemList.FISHBAIT14 ? presents.PresentCount[i] : 0).Sum() : 0;
			Assert.Equal(baits - 1 + given, PlayerController.GetItemCount(ItemList.FISHBAIT14));
			Assert.Equal(uses - 1, FishingController.GetRodCount(rod));
			Assert.Equal(fishes[caught][0] + 1, count(caught));
			Assert.Equal(fishes[caught][1] + 1, PlayerController.GetItemCount(caught));
			if (FishingController.GetLevel() == level)
				Assert.Equal(level == last ? exp : exp + FishingController.GetFishParam(caught).Exp, FishingController.GetExp());
			else
			{
				Assert.Equal(level + 1, FishingController.GetLevel());
				Assert.Equal(exp + FishingController.GetFishParam(caught).Exp - FishingController.GetFishingLevelParam(level).Exp, FishingController.GetExp());
				Assert.Contains("DialogFishingLevelUp", notices);
			}
		}
		Assert.True(level == last || FishingController.GetLevel() == level + 1, "level " + FishingController.GetLevel());
	}

	// A catch as the player makes it, from the point with no cat: a bait from the bucket's pop-up sends the cat, a tap on the
	// sea casts once it waits, the fight's taps while the fish is well inside the rings land it; the result closed, then the
	// notices after it, and the bait pop-up that asks again closed, the cat goes home. (A rod broken by earlier casts is
	// mended first in the rod box.) The fish landed; the notices closed.
	static ItemList Catch(out string[] notices)
	{
		var point = FishingController.sInstance.m_FishingPoint;
		var ui = GameObject.Find("UI").transform;
		if (FishingController.IsCurrentRodBroken()) RepairRod(FishingController.sInstance.m_UsingRod);
		PlayerController.AddItemCount(ItemList.FISHBAIT14, 1);
		Host.Press(point.bucket.transform);
		Assert.True(Shown("FishingPopUp"), "bait pop-up" + IslandFixture.Log);
		Host.Press(ui.Find("FishingPopUp/Bait_0"));
		Assert.True(Host.RunUntil(FishingPoint.IsEnabledQuitButton, 900), "cat at the point" + IslandFixture.Log);
		Host.Press(point.transform.Find("Sea"));
		Assert.True(Host.RunUntil(() => point.IsFighting(), 3000), "bite " + point.state + IslandFixture.Log);
		var fish = point.targetFish;
		var caught = fish.GetItemList();
		var circle = point.transform.Find("FightController/FishingCircle").GetComponent<FishingCircleController>();
		for (int i = 0; i < 200 && point.IsFighting(); i++)
		{
			if (circle.GetStarCount(fish.transform) > 1) Host.Press(ui.Find("FishingCollider"));
			Host.RunFrames(5);
		}
		Assert.True(Host.RunUntil(() => Shown("UIFishingResult"), 600), "result" + IslandFixture.Log);
		// In the fishing event the fish's size is its score: the result shows it with the event's particle and adds it to the
		// event's total; the event's first catch puts up the point's signboard.
		var signboard = FishingController.GetSignBoard().Find("Board");
		bool first = FishingController.GetFishingEventModel().length == 0f;
		float total = FishingController.GetFishingEventModel().length + fish.m_Size;
		Assert.True(ui.Find("UIFishingResult/EventParticle").gameObject.activeSelf, "event" + IslandFixture.Log);
		Assert.Contains(fish.m_Size.ToString(), ui.Find("UIFishingResult/RecordSizeBaseText/RecordSizeText").GetComponent<TextMeshHelper>().text);
		Assert.True(Host.RunUntil(() => Math.Abs(total - FishingController.GetFishingEventModel().length) < 0.01f, 90), "event score");
		Assert.True(!first || signboard.gameObject.activeInHierarchy, "signboard");
		// (its star carries the fish's experience to the fishing gauge)
		int level = FishingController.GetLevel(), exp = FishingController.GetExp();
		if (FishingController.GetFishingLevelParam(level + 1) != null)
			Assert.True(Host.RunUntil(() => FishingController.GetLevel() > level || FishingController.GetExp() > exp, 600), "experience" + IslandFixture.Log);
		// (the result takes the close once its opening has played)
		Assert.True(Host.RunUntil(() => !ui.Find("UIFishingResult").GetComponent<Animation>().isPlaying, 300), "result opened");
		Host.Press(ui.Find("UIFishingResult/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("UIFishingResult"), 300), "result closed; in front " + Singleton<DialogManager>.I.ForefrontPanel);
		Func<bool> home = () => !point.HasCatSummoned() && !FishingPoint.IsActive;
		notices = CloseNotices(() => Shown("FishingPopUp") || home(), 900);
		if (Shown("FishingPopUp")) Host.Press(ui.Find("FishingPopUp/CloseButton"));
		Assert.True(Host.RunUntil(home, 900), "back" + IslandFixture.Log);
		return caught;
	}

	// A broken rod mended as the player mends it: chosen in the rod box's dialog, its repair button sends a cat; once its
	// repair time has passed (or at once, for rubies), it has all its uses again.
	static void RepairRod(ItemList rod, bool rubies = false)
	{
		Host.Press(FishingController.sInstance.m_FishingPoint.rodBox.transform);
		Assert.True(Shown("FishingRodPopUp"), "rod dialog" + IslandFixture.Log);
		var dialog = GameObject.Find("UI").transform.Find("FishingRodPopUp");
		Host.Press(dialog.Find("Menu/FrontPage").GetComponentsInChildren<FacilityButton>().First(b => b.GetItem() == rod).transform);
		Host.Press(dialog.Find("Info/RepairButton"));
		Assert.True(FishingController.IsRodRepairing(rod.ToString()), "repairing" + IslandFixture.Log);
		if (rubies)
		{
			// The time meter's ruby button finishes the repair for the rubies it shows once the ruby dialog's OK is pressed (the
			// server takes them); with one too few on the server, it refuses with the ruby caution and the repair runs on.
			var skip = dialog.Find("Info/TimeMeter/ShortTimeBtn");
			var use = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
			int price = int.Parse(skip.Find("RubyBase/Number").GetComponent<TextMeshHelper>().text);
			for (int given = price - 1; ; given++)
			{
				BuildTests.AddGold(given - BuildTests.AddGold(0));
				Host.Press(skip);
				Assert.True(Host.RunUntil(() => use.GetState() == PanelState.OPENED, 90), "ruby dialog" + IslandFixture.Log);
				Host.Press(use.transform.Find("NormalButtonList/ButtonOK"));
				if (given == price) break;
				var caution = UIController.GetDialog<CautionDialog>("DialogCaution");
				Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == caution && caution.GetState() == PanelState.OPENED, 300), "caution" + IslandFixture.Log);
				Assert.True(caution.m_AddRubyButton.activeInHierarchy);
				Host.Press(caution.transform.Find("CloseButton"));
				Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == use && use.GetState() == PanelState.OPENED, 90), "ruby dialog" + IslandFixture.Log);
				Host.Press(use.transform.Find("CloseButton"));
				Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 90), "ruby dialog closed" + IslandFixture.Log);
				Assert.True(FishingController.IsRodRepairing(rod.ToString()), "repair runs on");
			}
			Assert.True(Host.RunUntil(() => !FishingController.IsRodRepairing(rod.ToString()) && Singleton<DialogManager>.I.ForefrontPanel == null, 90), "finished for rubies" + IslandFixture.Log);
			// (the game asks the server to take them once the repair is done: asked until its spend has landed)
			Assert.True(Enumerable.Range(0, 10).Any(i => BuildTests.AddGold(0) == 0), "rubies");
		}
		Host.Press(dialog.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !FishingController.IsRodRepairing(rod.ToString()), 30 * ((int)GameController.GetItemParam(rod).WaitTime + 2)), "repaired");
		Assert.Equal(FishingController.GetRodParam(rod).MaxCount, FishingController.GetRodCount(rod.ToString()));
		// Equipped with no cat at the point, the bait pop-up asks for bait; the player closes it.
		if (Host.RunUntil(() => Shown("FishingPopUp"), 90)) Host.Press(GameObject.Find("UI").transform.Find("FishingPopUp/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("FishingPopUp") && !Shown("FishingRodPopUp"), 90), "pop-ups closed");
	}

	// ---- rods: bought in the shop, the rod box's dialog lists them; the one chosen there and equipped is the rod in use
	[Fact]
	public void ARodChosenInTheRodBoxDialogIsEquipped()
	{
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		Rod(ItemList.FISHINGROD1);
		Rod(ItemList.FISHINGROD2);
		Host.Press(FishingController.sInstance.m_FishingPoint.rodBox.transform);
		Assert.True(Shown("FishingRodPopUp"), "rod dialog" + IslandFixture.Log);
		var dialog = GameObject.Find("UI").transform.Find("FishingRodPopUp");
		var rods = dialog.Find("Menu/FrontPage").Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.GetComponent<FacilityButton>()).ToList();
		Assert.Equal(FishingController.sInstance.m_RodList.Count(r => r.Value.isBuy), rods.Count);
		var other = rods.First(b => b.GetItem() != FishingController.sInstance.m_UsingRod);
		Host.Press(other.transform);
		Host.Press(dialog.Find("Info/EquipButton"));
		Assert.Equal(other.GetItem(), FishingController.sInstance.m_UsingRod);
		// Once the rod's info has opened, a second press on the rod clears the choice and closes the info to (0,0,1), closed
		// as the dialog reads it; a press again opens it.
		var info = dialog.Find("Info");
		Assert.True(Host.RunUntil(() => info.localScale == Vector3.one, 30), "info open");
		Host.Press(other.transform);
		Assert.True(Host.RunUntil(() => info.localScale == new Vector3(0f, 0f, 1f), 30), "info closed " + info.localScale);
		Host.Press(other.transform);
		Assert.True(Host.RunUntil(() => info.localScale == Vector3.one, 30), "info open again " + info.localScale);
		Host.Press(dialog.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("FishingRodPopUp"), 90), "rod dialog closed");
		// Equipped with no cat at the point, the bait pop-up asks for bait; the player closes it.
		Assert.True(Host.RunUntil(() => Shown("FishingPopUp"), 90), "bait pop-up" + IslandFixture.Log);
		Host.Press(GameObject.Find("UI").transform.Find("FishingPopUp/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("FishingPopUp"), 90), "bait pop-up closed");
	}

	// Whether the fish's record has an achievement reached whose reward is not yet taken (1 reached, 2 shown, 3 taken).
	static bool Pending(ItemList fish)
	{
		var record = FishingController.GetFishRecord(fish);
		return record != null && new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state }.Any(a => a == 1 || a == 2);
	}

	// ---- the fish dictionary: the book shows each fish of the table, in colour once the player has its record; a
	// fish's page takes the rewards of its reached achievements from the server, once
	[Fact]
	public void TheBookShowsEachFishInColourOnceItsRecordIsKeptAndItsPageTakesTheAchievementsRewards()
	{
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		var fishes = FishingController.sInstance.fishListParam.Param;
		// (a catch reaches its fish's first achievement, if no record has one pending)
		if (!fishes.Any(f => Pending(f.Name)))
		{
			Rod(ItemList.FISHINGROD1);
			string[] notices;
			Catch(out notices);
		}
		var fish = fishes.First(f => Pending(f.Name));
		// The event's dictionary is held: its save of the fish caught in the event has reached the server, which gives it back
		// once the app is back in front.
		var caught = EventFishDictionaryController.I.GetFishRecord(fish.Name);
		Assert.NotNull(caught);
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(Host.RunUntil(() => EventFishDictionarySettings.I.GetEventModelFromServer().record.ContainsKey(fish.Name.ToString())
			&& EventFishDictionarySettings.I.GetEventModelFromServer().record[fish.Name.ToString()].count == caught.count, 300), "event save" + IslandFixture.Log);
		// The book opens the event's dictionary, which shows the fish caught in the event in colour; its button leads to the
		// fish dictionary.
		var ui = GameObject.Find("UI").transform;
		Host.Press(FishingController.sInstance.m_FishingPoint.transform.Find("Book"));
		Assert.True(Host.RunUntil(() => Shown("DialogEventFishDictionary"), 30), "event dictionary" + IslandFixture.Log);
		var page = ui.Find("DialogEventFishDictionary/ScrollObj");
		Assert.True(Host.RunUntil(() => page.childCount == fishes.Length, 30), "event photos " + page.childCount);
		foreach (var f in fishes)
			Assert.Equal(EventFishDictionaryController.I.GetFishRecord(f.Name) != null, page.Find(f.Name + "/Photo/FishSprite").GetComponent<exSprite>().color == Color.white);
		Host.Press(ui.Find("DialogEventFishDictionary/NormalButton"));
		Assert.True(Host.RunUntil(() => Shown("DialogFishDictionary"), 30), "dictionary" + IslandFixture.Log);
		page = ui.Find("DialogFishDictionary/ScrollObj");
		Assert.True(Host.RunUntil(() => page.childCount == fishes.Length, 30), "photos " + page.childCount);
		foreach (var f in fishes)
			Assert.Equal(FishingController.GetFishRecord(f.Name) != null, page.Find(f.Name + "/Photo/FishSprite").GetComponent<exSprite>().color == Color.white);

		Host.Press(page.Find(fish.Name + "/Photo"));
		Assert.True(Host.RunUntil(() => Shown("DialogFishDictionaryDetail"), 60), "page" + IslandFixture.Log);
		Assert.True(Host.RunUntil(() => Shown("DialogFishingAchieveAccept"), 300), "reward" + IslandFixture.Log);
		Assert.True(ui.Find("DialogFishingAchieveAccept/AchieveAccept").gameObject.activeSelf);
		Assert.False(Pending(fish.Name));
		Host.Press(ui.Find("DialogFishingAchieveAccept/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogFishingAchieveAccept"), 90), "reward closed");
		Host.Press(ui.Find("DialogFishDictionaryDetail/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogFishDictionaryDetail"), 90), "page closed");
		// Its event button leads back to the event's dictionary.
		Host.Press(ui.Find("DialogFishDictionary/EventButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogFishDictionary") && Shown("DialogEventFishDictionary"), 90), "back to the event dictionary" + IslandFixture.Log);
		Host.Press(ui.Find("DialogEventFishDictionary/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogEventFishDictionary"), 90), "event dictionary closed" + IslandFixture.Log);
	}

	// ---- the rules fishing rests on: experience carries over into the next level; rods and bait unlock with the fishing
	// level
	[Fact]
	public void ExperienceCarriesOverIntoTheNextLevelAndRodsAndBaitUnlockWithTheLevel()
	{
		var fishing = FishingController.sInstance;
		Action unlocks = () =>
		{
			foreach (var rod in fishing.fishRodParam.Params) Assert.Equal(rod.UnlockFishingLevel <= FishingController.GetLevel(), FishingController.IsUnlockRod(rod.Name));
			foreach (var bait in fishing.fishBaitParam.Params) Assert.Equal(bait.UnlockLevel <= FishingController.GetLevel(), FishingController.IsUnlockBait(bait.ObjectName));
		};
		unlocks();
		int level = FishingController.GetLevel();
		fishing.AddExp(FishingController.GetFishingLevelParam(level).Exp - FishingController.GetExp() + 3);
		Assert.Equal(level + 1, FishingController.GetLevel());
		Assert.Equal(3, FishingController.GetExp());
		Assert.True(FishingController.GetLvUpFlag());
		unlocks();
	}

	// ---- a rod wears out with its casts, shows its broken notice and is whole again once its repair is finished for rubies
	// (refused with too few); a boat breaks after its trips, shows its notice and is whole again once repaired
	[Fact]
	public void ARodWearsOutWithItsCastsAndItsRepairIsFinishedForRubiesAndABoatBreaksAfterItsTrips()
	{
		Repair("FishingPointLocater/BrokenFishingPoint", "DialogBuildingExtend");
		Rod(ItemList.FISHINGROD1);
		var rod = FishingController.sInstance.m_UsingRod;
		if (FishingController.IsRodBroken(rod.ToString())) RepairRod(rod);
		// (the first catch takes the fishing level to the sushi shop's, its experience set one short of it)
		FishingLevel(LvUpFishingDialog.m_SushiShopUnlockLevel - 1);
		FishingController.sInstance.AddExp(FishingController.GetFishingLevelParam(FishingController.GetLevel()).Exp - FishingController.GetExp() - 1);
		int exceptions = Host.Exceptions;
		string[] notices = null;
		string unlocked = null;
		for (int casts = FishingController.GetRodCount(rod.ToString()); casts > 0; casts--)
		{
			Assert.False(FishingController.IsRodBroken(rod.ToString()));
			Catch(out notices);
			if (unlocked == null && notices.Contains("DialogFishingLevelUp"))
				unlocked = UIController.GetDialog<LvUpFishingDialog>("DialogFishingLevelUp").m_UnlockItemList[0].Find("Name").GetComponent<TextMeshHelper>().text;
		}
		Assert.True(FishingController.IsRodBroken(rod.ToString()));
		Assert.Contains("DialogFishingBroken", notices);
		// Its level-up named the sushi shop first and put it on the shop line; closed by its button, it left the island to the
		// next casts.
		Assert.Equal(GameString.GetString("SUSHISHOP"), unlocked);
		Assert.Contains(ItemList.SUSHISHOP, PlayerController.GetUnlockedShopLineItemList());
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
		RepairRod(rod, true);
		// The rod box tapped again after the repair opens and closes with no exception.
		exceptions = Host.Exceptions;
		Host.Press(FishingController.sInstance.m_FishingPoint.rodBox.transform);
		Assert.True(Shown("FishingRodPopUp"), "rod dialog" + IslandFixture.Log);
		Host.Press(GameObject.Find("UI").transform.Find("FishingRodPopUp/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("FishingRodPopUp"), 90) && exceptions == Host.Exceptions, "rod dialog closed" + IslandFixture.Log);

		// The harbour's boat (repaired at its fishing level): its trips used up, it breaks.
		FishingLevel(FisherySettings.FISHERY_UNLOCK_FISHING_LEVEL);
		Repair("FisheryLocater/BrokenFisheryHarbor", "DialogExtendFishery");
		var fishery = FisheryController.sInstance;
		for (int trips = FisheryController.GetUsingBoatCount(); trips > 0; trips--)
		{
			Assert.False(FisheryManager.IsBrokenUsingBoat());
			Trip(0, out notices);
		}
		Assert.True(FisheryManager.IsBrokenUsingBoat());
		Assert.Contains("DialogFisheryBoatBroken", notices);
		// Tapped, the broken boat's pop-up offers its repair, which sends a cat; once its repair time has passed, the boat
		// has all its trips again.
		Host.Press(FisheryController.GetUsingBoatTransform());
		var popup = UIController.sInstance.m_FisheryPopUp.transform;
		Assert.True(popup.gameObject.activeSelf, "pop-up" + IslandFixture.Log);
		// It takes the boat's repair materials, held through the game's own setter: short of a fish caught with bait, its
		// caution shows and no repair starts.
		var boat = fishery.GetUsingBoatParamByName();
		var row = GameController.GetItemParam(boat.Name);
		PlayerController.AddItemCount(row.Material_0, row.MaterialCount_0);
		PlayerController.AddItemCount(row.Material_1, -PlayerController.GetItemCount(row.Material_1));
		exceptions = Host.Exceptions;
		Host.Press(popup.Find("Menu/FrontPage/Button_0"));
		Host.Press(popup.Find("Info/RepairButton"));
		Assert.True(Host.RunUntil(() => Shown("DialogCaution"), 60), "caution" + IslandFixture.Log);
		Assert.False(FisheryManager.IsUsingBoatRepairing());
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
		Host.Press(GameObject.Find("UI").transform.Find("DialogCaution/CloseButton"));
		Assert.True(Host.RunUntil(() => !Shown("DialogCaution") && !popup.gameObject.activeSelf, 90), "caution closed");
		// Its ruby button makes up the missing fish for their rubies (the server takes them), and the repair takes the materials.
		int price = GameController.GetRubyPrice(row.Material_1) * row.MaterialCount_1, ruby = BuildTests.AddGold(price), held = PlayerController.GetItemCount(row.Material_0);
		Host.Press(FisheryController.GetUsingBoatTransform());
		Host.Press(popup.Find("Menu/FrontPage/Button_0"));
		Host.Press(popup.Find("Info/RepairButton"));
		Assert.True(Host.RunUntil(() => Shown("DialogCaution"), 60), "caution" + IslandFixture.Log);
		Host.Press(GameObject.Find("UI").transform.Find("DialogCaution/RubyButton"));
		Assert.True(Host.RunUntil(() => UIController.GetDialog<DialogBase>("DialogUseRuby")?.GetState() == PanelState.OPENED, 90), "ruby dialog" + IslandFixture.Log);
		Host.Press(UIController.GetDialog<DialogBase>("DialogUseRuby").GetComponentsInChildren<ButtonManager>().First(b => b.name == "ButtonOK" && b.gameObject.activeInHierarchy).transform);
		Assert.True(Host.RunUntil(FisheryManager.IsUsingBoatRepairing, 60), "repairing " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(held - row.MaterialCount_0, PlayerController.GetItemCount(row.Material_0));
		Assert.Equal(ruby - price, BuildTests.AddGold(0));
		Assert.True(Host.RunUntil(() => !FisheryManager.IsUsingBoatRepairing(), 30 * ((int)boat.RepairTime + 5)), "repaired" + IslandFixture.Log);
		Assert.Equal(boat.MaxUseCount, FisheryController.GetUsingBoatCount());
		Assert.True(Host.RunUntil(() => !popup.gameObject.activeSelf && Singleton<DialogManager>.I.ForefrontPanel == null, 90), "pop-up closed");
		// Tapped again, the whole boat's pop-up takes its close: no repair, no caution.
		Host.Press(FisheryController.GetUsingBoatTransform());
		Assert.True(popup.gameObject.activeSelf, "pop-up" + IslandFixture.Log);
		Host.Press(popup.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !popup.gameObject.activeSelf, 60), "pop-up closed");
		Assert.False(Shown("DialogCaution"), "caution after the close" + IslandFixture.Log);
	}
}
