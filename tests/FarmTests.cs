using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The cat and farm tests on the one booted island, through the player's presses.</summary>
[Collection("Island")]
public class FarmTests
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	readonly int m_exceptions = Host.Exceptions;

	public FarmTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
		// The tutorial that still runs the player presses through (a bubble where its own camera shows it), and closes what the
		// start opened over the island.
		for (int i = 0; i < 100 && !TutorialController.IsEnded(); i++)
		{
			var target = IslandFixture.TutorialButton();
			var speech = target == null ? null : target.GetComponentInParent<SpeechManager>();
			if (speech == null) { IslandFixture.PassTutorial(); break; }
			var camera = (Camera)typeof(SpeechManager).GetField("m_UICamera", ALL).GetValue(speech);
			EngineLoop.FeedMouse(camera.WorldToScreenPoint(target.position), true, false);
			Host.RunFrames(1);
			EngineLoop.FeedMouse(camera.WorldToScreenPoint(target.position), false, false);
			Host.RunFrames(5);
		}
		Close();
	}

	// The dialogs in front closed by their close (the merchant's: not buy) buttons, front first, until the island takes touches;
	// then a dialog left open under a closed one (the merchant and the shop under the short-of-coins caution), the shop last.
	static void Close()
	{
		Func<DialogBase, Transform> button = d => new[] { "NotBuyButton", "CloseButton" }.Select(n => d.transform.Find(n)).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy && t.GetComponent<Collider>() != null);
		for (int i = 0; i < 10; i++)
		{
			Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null || Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED, 90);
			var front = new[] { Singleton<DialogManager>.I.ForefrontPanel }.Where(d => d != null).Concat(UnityEngine.Object.FindObjectsOfType<DialogBase>()
				.Where(d => d.gameObject.activeInHierarchy && d.GetState() == PanelState.OPENED).OrderBy(d => d is ShopDialog)).FirstOrDefault(d => button(d) != null);
			if (front == null) break;
			Host.Press(button(front));
		}
		Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 150);
	}

	// What stands in front of the island: for the messages of failed waits.
	static string s_Hits;
	static string Front()
	{
		return " hits " + s_Hits + " cam " + GameCamera.Get().transform.position + " touchable " + TouchController.m_TouchableFlag + " moving " + TouchController.IsMovingMode() + " front " + Singleton<DialogManager>.I.ForefrontPanel
			+ " active " + string.Join(",", UnityEngine.Object.FindObjectsOfType<DialogBase>().Where(d => d.gameObject.activeInHierarchy).Select(d => d.name + ":" + d.GetState()))
			+ " panel " + (ProcessingFacilityUI.sInstance != null && ProcessingFacilityUI.sInstance.gameObject.activeInHierarchy) + IslandFixture.Log;
	}

	// The HUD's shop button (shown past the first levels), the item's shelf icon (the shelves scrolled to it), the merchant's
	// buy button.
	static void Buy(ItemList item, Action scroll = null)
	{
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		Host.RunUntil(() => GameObject.Find("UI/DefaultUI/SHOP") != null && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 150);
		var shop = OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI/DefaultUI/SHOP").transform, "DialogSHOP");
		var merchant = OrdersTests.PressFor<ShopAkindoDialog>(OrdersTests.Shelved(shop, item).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		// (where the object comes down where the view looks, the player scrolls the island there once the shelves are scrolled)
		if (scroll != null) scroll();
		Host.Press(merchant.m_BuyButton.transform);
	}

	// Bought and set down: the camera brought over free ground once the shelves are scrolled (the nearest square of three
	// free cells, away from the start view), the object
	// comes down where it looks; where it came down elsewhere, the player drags it onto the square; the move assist's decide
	// button places it.
	static T BuyAndPlace<T>(ItemList item) where T : Component
	{
		var map = MapController.sInstance;
		var camera = GameCamera.Get().transform;
		Vector2Int near;
		TouchController.sInstance.CheckNearPoint(GameCamera.POSITION_DEFAULT, out near);
		// (the cell the touch code snaps the camera's point to is where it comes down: that one free; the ground round the
		// start view is left to what the other tests buy there)
		Vector2Int free = near;
		Vector3 point = Vector3.zero;
		Func<Vector2Int, int> away = c => Mathf.Abs(c.x - near.x) + Mathf.Abs(c.y - near.y);
		Func<Vector2Int, bool> spaced = c => map.IsSpaced(c - new Vector2Int(1, 1), 3, null);
		Buy(item, () =>
		{
			foreach (var c in map.GetAllGridCoords().Where(spaced).OrderBy(c => away(c) < 6 ? 1000 + away(c) : away(c)))
			{
				point = map.GetMapGrid(c).m_MapPoint;
				GameCamera.InstantMove(new Vector3(point.x, point.y, camera.position.z));
				TouchController.sInstance.CheckNearPoint(camera.position, out free);
				point = map.GetMapGrid(free).m_MapPoint;
				if (spaced(free) && (away(free) >= 6 || away(c) < 6)) break;
			}
		});
		Assert.True(Host.RunUntil(() => TouchController.IsMovingMode() && Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 150), "not moving" + Front());
		var placed = ObjectMoveAssistButtons.sInstance.TargetObject;
		string landed = " landed " + placed.m_Coord + " cam " + camera.position + " spaced " + map.IsSpaced(placed.m_Coord, (int)Mathf.Sqrt(placed.m_SideDiamond), placed) + " side " + placed.m_SideDiamond;
		if (placed.m_Coord != free)
		{
			var from = Seen(placed);
			var to = GameCamera.Get().WorldToScreenPoint(point);
			EngineLoop.FeedMouse(from, true, false);
			Host.RunFrames(2);
			for (int i = 1; i <= 5; i++) { EngineLoop.FeedMouse(Vector3.Lerp(from, to, i / 5f), true, false); Host.RunFrames(1); }
			EngineLoop.FeedMouse(to, false, false);
			Host.RunFrames(2);
		}
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		if (!Host.RunUntil(() => !TouchController.IsMovingMode(), 60))
		{
			// Not placed: the purchase is called off by the cancel button (the island as it was) before the test fails.
			string state = "still moving at " + placed.m_Coord + " free " + free + landed + Front();
			Host.Press(ObjectMoveAssistButtons.sInstance.transform.Find("CancelButton"));
			Host.RunUntil(() => !TouchController.IsMovingMode(), 60);
			Close();
			Assert.True(false, state);
		}
		// What the game offers next to it (one more of the same, a free one) is turned down by the cancel button.
		Host.RunFrames(5);
		if (TouchController.IsMovingMode()) Host.Press(ObjectMoveAssistButtons.sInstance.transform.Find("CancelButton"));
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 60), "still moving" + Front());
		Close();
		return placed.GetComponent<T>();
	}

	// No exception logged since the test started.
	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	// A drag as the player makes it: pressed on a pop-up's item (UI camera), moved over the target (game camera), released.
	static void Drag(Transform item, Component target)
	{
		var from = UICamera.Get().WorldToScreenPoint(item.position);
		Assert.True(from.x >= 0f && from.y >= 0f && from.x <= Screen.width && from.y <= Screen.height, item.name + " stands off the screen, at " + from);
		EngineLoop.FeedMouse(from, true, false);
		Host.RunFrames(2);
		var point = Seen(target);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(3);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(2);
	}

	// A tap where the player sees the object.
	internal static void Tap(Component target)
	{
		var point = Seen(target);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(1);
	}

	// The screen point of a part of the object's collider that nothing (a passing cat) covers, the nearest its middle; taken
	// once the camera rests (it glides to what was tapped or bought).
	static Vector3 Seen(Component target)
	{
		var camera = Rest();
		var seen = Points(target).Take(1).ToList();
		// Out of sight (under the HUD), the player brings it to the middle of the screen.
		if (seen.Count == 0)
		{
			GameCamera.InstantMove(new Vector3(target.transform.position.x, target.transform.position.y, camera.position.z));
			Host.RunFrames(2);
			seen = Points(target).Take(1).ToList();
		}
		Assert.True(seen.Count == 1, target.name + " at " + target.transform.position + " unseen:" + string.Join(",", Hits(GameCamera.Get().WorldToScreenPoint(target.transform.position)).Select(h => h.transform.name + "/" + h.distance)) + Front());
		var point = seen[0];
		s_Hits = string.Join(",", Hits(point).Select(h => h.transform.name + "/" + h.transform.tag));
		return point;
	}

	// The game camera once it rests.
	static Transform Rest()
	{
		var camera = GameCamera.Get().transform;
		Vector3 last = Vector3.zero;
		Host.RunUntil(() => { bool still = camera.position == last; last = camera.position; return still; }, 600);
		return camera;
	}

	// Whether the player sees the object on the screen, once brought to its middle where it stood off it.
	static bool InSight(Component target)
	{
		if (Points(target).Any()) return true;
		GameCamera.InstantMove(new Vector3(target.transform.position.x, target.transform.position.y, GameCamera.Get().transform.position.z));
		return Points(target).Any();
	}

	// The cats' states, animations and places, for a message.
	static string Cats() { return " (" + string.Join(", ", CatController.GetAllCat().Select(c => c.State + " " + c.GetComponent<CharacterAnimeManager>().CurrentAnime + " " + c.transform.position)) + ")"; }

	static RaycastHit[] Hits(Vector3 point) { return Physics.RaycastAll(GameCamera.Get().ScreenPointToRay(point)); }

	// The points of the object on the screen where no cat or HUD button covers it, then those where it stands in front.
	static System.Collections.Generic.IEnumerable<Vector3> Points(Component target)
	{
		var bounds = target.GetComponent<Collider>().bounds;
		var points = Enumerable.Range(0, 25).Select(i => new Vector3(i % 5 - 2, i / 5 - 2, 0f)).OrderBy(o => o.sqrMagnitude).Select(o => GameCamera.Get().WorldToScreenPoint(bounds.center + Vector3.Scale(bounds.size, o * 0.2f))).ToList();
		// (the player taps only what the screen shows; a HUD button over it takes the press, and so does a critter, tagged
		// FieldAnimal, wherever it stands under the point)
		points = points.Where(p => p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height && Physics.RaycastAll(UICamera.Get().ScreenPointToRay(p)).Length == 0
			&& !Hits(p).Any(h => h.transform.tag == "FieldAnimal" && h.transform != target.transform)).ToList();
		return points.Where(p => Hits(p).Select(h => h.transform).FirstOrDefault(t => t.GetComponent<Character>() == null) == target.transform && !Hits(p).Any(h => h.transform.GetComponent<Character>() != null))
			.Concat(points.Where(p => Hits(p).Where(h => !float.IsNaN(h.distance)).OrderBy(h => h.distance).Select(h => h.transform).FirstOrDefault() == target.transform));
	}

	// ---- crops: a ripe start field is harvested by a tap; a seed dragged from the pop-up grows for its grow time; the grow
	// meter's ruby skip ripens it at once
	[Fact]
	public void ATappedRipeFieldGivesTwoCropsAndADraggedSeedGrowsForItsTime()
	{
		// A ripe field (the front one: the start fields overlap on the screen), else one that grows and ripens in its time, else
		// an empty one, planted first as below.
		var field = UnityEngine.Object.FindObjectsOfType<FieldManager>().OrderBy(f => f.m_State == FieldManager.FieldState.FINISH ? 0 : f.m_State == FieldManager.FieldState.GROWING ? 1 : 2).ThenBy(f => f.transform.position.z).FirstOrDefault();
		Assert.True(field != null, "no field" + Front());
		if (field.m_State == FieldManager.FieldState.NONE) Plant(field);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(GameController.GetItemParam(field.m_GrowItem).WaitTime * 30) + 60), Front());
		var crop = field.m_GrowItem;
		// The experience (and the meter's) one short of the next level: the harvest crosses it, and once its stars have reached
		// the meter the level-up opens and the level shown rises.
		int level = PlayerController.GetLevel(), next = PlayerController.GetNextLevelExperience();
		PlayerController.SetExperience(next - 1);
		PlayerController.SetDummyExperience(PlayerController.GetDummyNextLevelExperience() - 1);
		int crops = PlayerController.GetItemCount(crop), exp = PlayerController.GetExperience();
		Tap(field);
		Assert.True(crops + 2 == PlayerController.GetItemCount(crop), Front());
		// (a lucky harvest, past level 10, shows its fountain and gives five times the experience)
		bool lucky = field.transform.Find("CropFountain").gameObject.activeSelf;
		Assert.Equal(level + 1, PlayerController.GetLevel());
		Assert.Equal(exp + GameController.GetItemParam(crop).ExperiencePoint * (lucky ? 5 : 1) - next, PlayerController.GetExperience());
		Assert.Equal(FieldManager.FieldState.NONE, field.m_State);
		var levelUp = UIController.GetDialog<DialogBase>("DialogLevelUp");
		Assert.True(Host.RunUntil(() => levelUp != null && levelUp.GetState() == PanelState.OPENED && levelUp.transform.Find("CloseButton").GetComponent<Collider>().enabled, 300), "no level-up" + Front());
		Assert.Equal((level + 1).ToString(), UIController.sInstance.Level.text);
		Host.Press(levelUp.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !PlayerController.GetLvUpFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 150), Front());
		// Growing right after the planting; ripe only once its grow time has passed since before the drag (however slowly the
		// frames run).
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Plant(field);
		float grow = GameController.GetItemParam(ItemList.WHEAT).WaitTime;
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(grow * 30) + 60), field.m_State + Front());
		Assert.True(clock.Elapsed.TotalSeconds >= grow, "ripe after " + clock.Elapsed.TotalSeconds + " s");

		// Planted again, its tap shows the grow meter; the meter's ruby button and the ruby dialog's OK ripen it at once, for
		// ruby the server takes (given first through the debug command).
		int given = -1;
		new Drarivan.Models.Apis.AddGold { itemCount = 50 }.Request((e, r) => given = r);
		Assert.True(Host.RunUntil(() => given >= 0, 300));
		int ruby = Ruby();
		Tap(field);
		Plant(field);
		Tap(field);
		var meter = UIController.sInstance.m_GrowMeter;
		Assert.True(meter.gameObject.activeSelf, Front());
		Host.Press(meter.m_ShortageButton.transform);
		var skip = UIController.GetDialog<DialogBase>("DialogUseRuby");
		Assert.True(Host.RunUntil(() => skip.GetState() == PanelState.OPENED, 90), Front());
		// (the OK of the button row the dialog shows for this skip)
		Host.Press(skip.GetComponentsInChildren<ButtonManager>().First(b => b.name == "ButtonOK").transform);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, 90), Front());
		Assert.True(Ruby() < ruby, "ruby " + ruby);
		Close();

		// The shutter opened by the HUD grip, with eight stored items (three rows): a press held on the top shelf's first box, then
		// on the third shelf's middle one, pops the item information, which names the box's item; the grip shuts it again.
		var stored = new[] { ItemList.WHEAT, ItemList.CORN, ItemList.CARROT, ItemList.APPLE, ItemList.EGG, ItemList.HONEY, ItemList.MILK, ItemList.PORK };
		var counts = stored.Select(PlayerController.GetItemCount).ToArray();
		foreach (var item in stored) PlayerController.SetItemCount(item, PlayerController.GetItemCount(item) + 1);
		var shutter = ShutterParentManager.sInstance;
		if (shutter.transform.localPosition.x != 0f) Host.Press(shutter.transform.Find("Grip"));
		ShutterShelf[] shelves = null;
		Func<ShutterShelf, bool> shown = s => s.gameObject.activeInHierarchy && UICamera.Get().WorldToScreenPoint(s.transform.position).x >= 0f;
		Assert.True(Host.RunUntil(() => shutter.transform.localPosition.x == 0f && (shelves = UnityEngine.Object.FindObjectsOfType<ShutterShelf>().Where(shown).OrderByDescending(s => s.transform.position.y).ToArray()).Length >= 3, 120), Front());
		foreach (var box in new[] { shelves[0].transform.Find("Box0"), shelves[2].transform.Find("Box1") })
		{
			var point = UICamera.Get().WorldToScreenPoint(box.position);
			EngineLoop.FeedMouse(point, true, false);
			Host.RunFrames(20);
			var info = shutter.m_ItemInformation;
			string name = info.gameObject.activeSelf ? info.transform.Find("ItemName").GetComponent<TextMesh>().text : "(not shown)";
			EngineLoop.FeedMouse(point, false, false);
			Host.RunFrames(2);
			Assert.Equal(box.parent.GetComponent<ShutterShelf>().GetItemInfo(box.gameObject).item.ToString(), name);
		}
		Host.Press(shutter.transform.Find("Grip"));
		Assert.True(Host.RunUntil(() => shutter.transform.localPosition.x == -600f, 120), Front());
		for (int i = 0; i < stored.Length; i++) PlayerController.SetItemCount(stored[i], counts[i]);
		NoExceptions();
	}

	// The empty field's tap opens the pop-up; the seed of the crop (wheat, else the one given) dragged onto it is planted.
	internal static void Plant(FieldManager field, ItemList crop = ItemList.WHEAT)
	{
		PlayerController.AddItemCount(crop, 1);
		int seeds = PlayerController.GetItemCount(crop);
		// The empty field's tap opens the pop-up; the seed dragged onto it is planted.
		Tap(field);
		Assert.True(UIController.sInstance.m_HarvestPopUp.activeSelf, "field " + field.m_State + Front());
		Drag(UIController.sInstance.m_HarvestPopUp.transform.Find(crop.ToString()), field);
		Assert.Equal(seeds - 1, PlayerController.GetItemCount(crop));
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
	}

	// ---- cats: the shop's accept takes the price (it counts the cats); the cat lands by balloon, is glad, then goes about its work
	[Fact]
	public void ABoughtCatCostsItsPriceArrivesByBalloonAndLeavesItsPurchaseState()
	{
		int cats = PlayerController.GetAllCatCount();
		int price = GameController.GetCoinPrice(ItemList.NYANKO);
		Assert.True(price > 0);
		PlayerController.SetMoney(price + 10);
		var before = UnityEngine.Object.FindObjectsOfType<Character>();
		Buy(ItemList.NYANKO);
		Assert.Equal(10, PlayerController.GetMoney());
		Assert.True(Host.RunUntil(() => PlayerController.GetAllCatCount() == cats + 1, 150));
		Assert.True(GameController.GetCoinPrice(ItemList.NYANKO) > price, "price " + price + " now " + GameController.GetCoinPrice(ItemList.NYANKO));
		Character cat = null;
		Assert.True(Host.RunUntil(() => (cat = UnityEngine.Object.FindObjectsOfType<Character>().Except(before).FirstOrDefault(c => c.State == CharacterState.Purchase)) != null, 300), "new " + string.Join(",", UnityEngine.Object.FindObjectsOfType<Character>().Except(before).Select(c => c.State)));
		Assert.True(Host.RunUntil(() => cat.State != CharacterState.Purchase, 300), IslandFixture.Log);

		// Short of coins: refused, nothing taken, no cat.
		Buy(ItemList.NYANKO);
		Host.RunFrames(150);
		Assert.Equal(10, PlayerController.GetMoney());
		Assert.Equal(cats + 1, PlayerController.GetAllCatCount());
		// The caution, the merchant (its not-buy button) and the shop closed by their buttons.
		Close();
		Assert.False(UnityEngine.Object.FindObjectsOfType<DialogBase>().Any(d => d.gameObject.activeInHierarchy && d.GetState() == PanelState.OPENED), "left open" + Front());
		NoExceptions();
	}

	// ---- taps: a tap on a walking cat stops it for the reaction the player sees (glad, a tumble, angry or surprised; once
	// the accessory shop stands, it turns to the player). The cats out of the house walk on: one stands on more than one cell
	// within a minute, and no position is set invalid.
	[Fact]
	public void TappingACatPlaysTheReactionOfItsState()
	{
		int invalid = 0;
		Application.LogCallback count = (c, s, t) => { if (c.Contains("is not valid")) invalid++; };
		Application.logMessageReceived += count;
		var cells = new System.Collections.Generic.Dictionary<Character, System.Collections.Generic.HashSet<Vector2Int>>();
		int frames = 0;
		bool walked = Host.RunUntil(() =>
		{
			var free = CatController.GetAllCat().Where(c => c.IsNormal() && CatController.IsFree(c)).ToList();
			// (a free cat off the screen stands still: the player scrolls to another cat every five seconds)
			var next = ++frames % 150 == 0 && free.Count > 0 ? free[frames / 150 % free.Count].transform.position : (Vector3?)null;
			if (next != null) GameCamera.InstantMove(new Vector3(next.Value.x, next.Value.y, GameCamera.Get().transform.position.z));
			foreach (var c in free)
				(cells.ContainsKey(c) ? cells[c] : cells[c] = new System.Collections.Generic.HashSet<Vector2Int>()).Add(MapController.sInstance.Position2NearCoord(c.transform.position));
			// (ten seconds at least, for the positions' errors)
			return frames > 300 && cells.Values.Any(v => v.Count > 1);
		}, 1800);
		Application.logMessageReceived -= count;
		Assert.True(walked, "no cat walks" + Cats());
		Assert.Equal(0, invalid);
		// (chosen where the camera rests, brought to the middle of the screen where it walks off it, and tapped at once: the cats
		// walk; one on its way, not jumping, and not behind a building, as the player waits for one; the message names the cats'
		// states where none comes)
		Rest();
		// (a free cat off the screen stands still until the camera comes near: where none walks in sight, the player scrolls to
		// another cat every five seconds)
		Character cat = null;
		int frame = 0;
		Assert.True(Host.RunUntil(() =>
		{
			var cats = CatController.GetAllCat().Where(c => c.IsNormal() && c.gameObject.activeInHierarchy).ToList();
			var next = ++frame % 150 == 0 && cats.Count > 0 ? cats[frame / 150 % cats.Count].transform.position : (Vector3?)null;
			if (next != null) GameCamera.InstantMove(new Vector3(next.Value.x, next.Value.y, GameCamera.Get().transform.position.z));
			return (cat = cats.FirstOrDefault(c => c.State == CharacterState.Walk && c.GetComponent<CharacterAnimeManager>().CurrentAnime == CharaAnime.Walk && InSight(c))) != null;
		}, 1800), "no cat" + Cats() + Front());
		var point = Points(cat).First();
		var anime = cat.GetComponent<CharacterAnimeManager>();
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		var reactions = new[] { CharaAnime.Glad, CharaAnime.Tumble, CharaAnime.Angry, CharaAnime.Surprise };
		Assert.True(Host.RunUntil(() => AccessoryUtil.IsShopReady() ? cat.State == CharacterState.Focus : reactions.Contains(anime.CurrentAnime), 30), cat.State + " " + anime.CurrentAnime + Front());
		NoExceptions();
	}

	// ---- critters: a mole that pops up on open ground (past level 4), tapped, drops the seed the server's weights draw
	// and goes
	[Fact]
	public void ATappedMoleDropsItsSeedAndGoes()
	{
		if (PlayerController.GetLevel() < 5) BuildTests.LevelUp(5 - PlayerController.GetLevel());
		Close();
		MoleAnimationManager mole = null;
		Assert.True(Host.RunUntil(() => (mole = UnityEngine.Object.FindObjectsOfType<MoleAnimationManager>().FirstOrDefault(m => !m.m_IsBigAnimal && InSight(m))) != null, 30 * 120), "no mole" + Front());
		const ItemList seed = ItemList.FLORISTSEEDSPRINGNORMAL;
		int seeds = PlayerController.GetItemCount(seed);
		Tap(mole);
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(seed) == seeds + 1, 150), Front());
		Assert.True(Host.RunUntil(() => mole == null, 300));
		NoExceptions();
	}

	// ---- cat food: on a friend's island the visitor finds a can the server has not given today; a tap opens it and its
	// coins come to the player; the can is gone, and the next visit finds none
	[Fact]
	public void ACatFoodOnAFriendsIslandGivesItsCoinsOnce()
	{
		int friend = FriendsTests.Friend("Nekomura", PlayerController.GetMoney());
		// The can comes down on a random free cell, at times hidden behind a tree or rock: the player, finding none to tap, comes
		// back (a can not yet opened is set down again).
		CatFood can = null;
		for (int visit = 0; visit < 4 && (can == null || !Points(can).Any()); visit++)
		{
			if (visit > 0) Home();
			FriendsTests.Visit(friend);
			Assert.True(Host.RunUntil(() => (can = UnityEngine.Object.FindObjectOfType<CatFood>()) != null, 300), "no can" + Front());
			GameCamera.InstantMove(new Vector3(can.transform.position.x, can.transform.position.y, Rest().position.z));
			Host.RunFrames(2);
		}
		long money = PlayerController.GetMoney();
		Tap(can);
		var nekocan = UIController.GetDialog<DialogBase>("DialogNekocan");
		Assert.True(Host.RunUntil(() => nekocan.GetState() == PanelState.OPENED, 300), Front());
		Assert.Equal(money + Host.Server.catfoods["CATFOOD"][1], PlayerController.GetMoney());
		Host.Press(nekocan.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => can == null && TouchController.m_TouchableFlag, 300), Front());
		Home();
		FriendsTests.Visit(friend);
		Host.RunFrames(60);
		Assert.Null(UnityEngine.Object.FindObjectOfType<CatFood>());
		Home();
		NoExceptions();
	}

	// Home by the HUD's home button; the island map the game shows on the way closed.
	static void Home()
	{
		Host.Press(UIController.sInstance.transform.Find("HomeButton"));
		Assert.True(Host.RunUntil(() => !FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900), Front());
		var map = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		Assert.True(Host.RunUntil(() => map.GetState() == PanelState.OPENED, 300), Front());
		Host.Press(map.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 300), Front());
	}

	// ---- animals: the start coop's hungry hen opens the pop-up; its food dragged onto her grows an egg, collected by a tap
	[Fact]
	public void AHenFedFromThePopUpLaysAnEggThatATapCollects()
	{
		Assert.True(GameController.GetCoinPrice(ItemList.CHICKENCOOP) > 0);
		var coop = UnityEngine.Object.FindObjectsOfType<DomesticAnimalManager>().FirstOrDefault(d => d.m_AnimalType == DomesticAnimalManager.AnimalType.CHICKEN);
		Assert.True(coop != null, "no coop" + Front());
		AnimalManager hen = null;
		Assert.True(Host.RunUntil(() => (hen = coop.m_AnimalsObject.GetComponentsInChildren<AnimalManager>().FirstOrDefault(a => a.m_State == AnimalManager.AnimalState.NONE)) != null, 300), "no hungry hen" + Front());
		// The next hen costs more than the one before.
		Assert.True(GameController.GetCoinPrice(ItemList.CHICKEN) > GameController.GetCoinPriceAfterFixed(ItemList.CHICKEN));
		PlayerController.AddItemCount(ItemList.WHEAT, 1);
		int wheat = PlayerController.GetItemCount(ItemList.WHEAT), eggs = PlayerController.GetItemCount(ItemList.EGG);
		// (the coop's pop-up opens six units over the coop: the player scrolls the island until both stand on the screen, the
		// view's middle halfway between them)
		GameCamera.InstantMove(new Vector3(coop.transform.position.x, coop.transform.position.y + 3f, Rest().position.z));
		Host.RunFrames(2);
		Tap(hen);
		var popUp = UIController.sInstance.m_AnimalPopUp;
		Assert.True(popUp.activeSelf, Front());
		Drag(popUp.transform.Find("Dialog"), hen);
		Assert.Equal(wheat - 1, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.NotEqual(AnimalManager.AnimalState.NONE, hen.m_State);
		Assert.True(Host.RunUntil(() => coop.GetCompletionItemCount() > 0, (int)(GameController.GetItemParam(ItemList.EGG).WaitTime * 30) + 60), Front());
		int exp = PlayerController.GetExperience();
		Tap(hen);
		Assert.Equal(eggs + 1, PlayerController.GetItemCount(ItemList.EGG));
		Assert.Equal(exp + GameController.GetItemParam(ItemList.EGG).ExperiencePoint, PlayerController.GetExperience());
		Assert.Equal(AnimalManager.AnimalState.NONE, hen.m_State);
		// (the egg's experience star fades and frees its place for the next egg's)
		Assert.True(Host.RunUntil(() => coop.m_ExpStarList.All(s => !s.activeSelf), 150), "the star stays");
		NoExceptions();
	}

	// ---- flowers: a bought bed, a seed dragged from its pop-up blooms into a flower the server's weights draw; a tap harvests it into the dictionary;
	// a kind's first harvest shows its notice. While the flower point event runs (from the flower beds' level) each harvest
	// counts its flower's points (its notice at a target reached, its HUD counter), and the event board's tap sends them to the
	// server, which gives the present of the target they reached.
	[Fact]
	public void ASeededBedBloomsIntoADrawnFlowerThatTheHarvestGives()
	{
		// (a level-up to the flower beds' level, or past it, shows the event on the HUD)
		int level = PlayerController.GetLevel();
		BuildTests.LevelUp(Math.Max(1, FlowerBedSettings.FLOWERBED_UNLOCK_LV - level));
		// (the event's record, new at its first harvest)
		var saved = FlowerPointEventController.I.m_SaveData;
		bool held = saved.key == EventController.FLOWER_POINT_EVENT.key;
		int counted = held ? saved.count : 0, points = held ? saved.point : 0, presents = held ? saved.presentNum : 0;
		var bed = BuyAndPlace<FlowerBedManager>(ItemList.FLOWERBED);
		const ItemList seed = ItemList.FLORISTSEEDSPRINGNORMAL;
		PlayerController.AddItemCount(seed, 1);
		int seeds = PlayerController.GetItemCount(seed);
		Tap(bed);
		var popUp = UIController.sInstance.m_FlowerBedPopUp;
		Assert.True(popUp.activeSelf, Front());
		Assert.True(popUp.activeSelf, bed.m_GrowState + " hit " + typeof(TouchController).GetField("m_HitObj", ALL).GetValue(TouchController.sInstance) + " cats " + PlayerController.GetFreeCatCount() + Front());
		Drag(popUp.transform.Find(seed.ToString()), bed);
		Assert.Equal(seeds - 1, PlayerController.GetItemCount(seed));
		Assert.Equal(FlowerBedManager.GrowState.GROWING, bed.m_GrowState);
		Assert.True(Host.RunUntil(() => bed.m_GrowState == FlowerBedManager.GrowState.FINISH, (int)(GameController.GetItemParam(seed).WaitTime * 30) + 60), Front());
		var flower = bed.m_GrowItem;
		Assert.Contains(flower, new[] { ItemList.FLOWERRED, ItemList.FLOWERWHITE });
		int count = PlayerController.GetItemCount(flower), exp = PlayerController.GetExperience();
		Tap(bed);
		Assert.Equal(count + 1, PlayerController.GetItemCount(flower));
		// (a lucky harvest, past level 10, shows its fountain and gives five times the experience)
		bool lucky = bed.GetComponentsInChildren<CropFountainManager>(true).Any(f => f.gameObject.activeSelf);
		Assert.Equal(exp + GameController.GetItemParam(flower).ExperiencePoint * (lucky ? 5 : 1), PlayerController.GetExperience());
		Assert.False(FlowerBedController.I.IsFirstGet(flower));
		Assert.Equal(FlowerBedManager.GrowState.NONE, bed.m_GrowState);
		NewFlower(flower);
		// (its point reaches the first target, 1: the event's notice, closed by its button)
		var notice = UIController.GetDialog<DialogBase>("DialogFlowerPointEvent");
		Assert.True(Host.RunUntil(() => notice.GetState() == PanelState.OPENED, 300), "no notice at " + saved.point + Front());
		Host.Press(notice.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !notice.gameObject.activeSelf && TouchController.m_TouchableFlag, 300), Front());
		// The good seed blooms into the pink flower (the server's one weight for it).
		const ItemList good = ItemList.FLORISTSEEDSPRINGGOOD;
		PlayerController.AddItemCount(good, 1);
		Tap(bed);
		Assert.True(popUp.activeSelf, Front());
		Drag(popUp.transform.Find(good.ToString()), bed);
		Assert.True(Host.RunUntil(() => bed.m_GrowState == FlowerBedManager.GrowState.FINISH, (int)(GameController.GetItemParam(good).WaitTime * 30) + 60), Front());
		Assert.Equal(ItemList.FLOWERPINK, bed.m_GrowItem);
		int pink = PlayerController.GetItemCount(ItemList.FLOWERPINK);
		Tap(bed);
		Assert.Equal(pink + 1, PlayerController.GetItemCount(ItemList.FLOWERPINK));
		NewFlower(ItemList.FLOWERPINK);
		// (a normal flower counts 1 point, the pink 3; the first target is 1)
		Assert.True(Host.RunUntil(() => saved.count == counted + 2, 150), "counted " + saved.count + Front());
		Assert.Equal(points + 4, saved.point);
		var box = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		string present = Host.Server.events["pointEventPresent"]["itemId"].ToString();
		int boxed = box.m_PresentList.list.Count(p => p.nm == present);
		Host.Press(GameController.sInstance.m_EventBoard.transform.Find("Collider"));
		var news = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
		Assert.True(Host.RunUntil(() => news.GetState() == PanelState.OPENED && saved.presentNum == presents + 1, 300), Front());
		Assert.True(Host.RunUntil(() => box.m_PresentList.list.Count(p => p.nm == present) > boxed, 300), Front());
		Host.Press(news.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !news.gameObject.activeSelf && TouchController.m_TouchableFlag, 300), Front());
		// The HUD's event frame, refreshed by the next level-up, shows the points on its counter.
		BuildTests.LevelUp(1);
		var frame = UIController.sInstance.m_EventCurrency;
		Assert.True(frame.gameObject.activeInHierarchy);
		Assert.Equal(saved.point.ToString(), frame.GetComponentInChildren<EventCurrencyCounterManager>().GetComponent<TextMesh>().text);
		PlayerController.SetLevel(level);

		// The dictionary, bought and tapped, shows the flower; its photo opens the detail, which takes the first harvest's
		// achievement gift from the server once (the rubies come with it); opened again, nothing more comes.
		Close();
		PlayerController.SetMoney(PlayerController.GetMoney() + GameController.GetCoinPrice(ItemList.FLORISTFLOWERBOOK));
		var book = BuyAndPlace<FlowerDictionary>(ItemList.FLORISTFLOWERBOOK);
		int ruby = Ruby();
		Tap(book);
		var dictionary = UIController.GetDialog<FlowerDictionaryDialog>("DialogFlowerDictionary");
		Transform photo = null;
		Assert.True(Host.RunUntil(() => dictionary.GetState() == PanelState.OPENED && (photo = dictionary.m_ScrollObj.transform.Find(flower.ToString())) != null, 150), Front());
		Assert.Equal(Color.white, photo.Find("ImageSprite").GetComponent<exSprite>().color);
		Host.Press(photo.Find("Photo"));
		var accept = UIController.GetDialog<DialogBase>("DialogFishingAchieveAccept");
		Assert.True(Host.RunUntil(() => accept.gameObject.activeInHierarchy && accept.GetState() == PanelState.OPENED, 300), Front());
		Assert.Equal(ruby + Host.Server.achievementGold, Ruby());
		Host.Press(accept.transform.Find("CloseButton"));
		var detail = UIController.GetDialog<DialogBase>("DialogFlowerDictionaryDetail");
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == detail, 90), Front());
		Host.Press(detail.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == dictionary, 90), Front());
		Host.Press(photo.Find("Photo"));
		Assert.True(Host.RunUntil(() => detail.GetState() == PanelState.OPENED, 90), Front());
		Host.RunFrames(60);
		Assert.False(accept.gameObject.activeInHierarchy, Front());
		Assert.Equal(ruby + Host.Server.achievementGold, Ruby());
		Close();
		// With the dictionary standing, the bed's pop-up shows its button to it, which closes the pop-up and moves the camera to it.
		Tap(bed);
		var toBook = popUp.transform.Find("DictionaryButton");
		Assert.True(popUp.activeSelf && toBook.gameObject.activeSelf, Front());
		Host.Press(toBook);
		Assert.True(Host.RunUntil(() => !popUp.activeSelf && !GameCamera.IsMoved(), 150), Front());
		Assert.True(Vector2.Distance(GameCamera.Get().transform.position, book.transform.position + Vector3.up * 2) < 0.01f, Front());
		NoExceptions();
	}

	// A free cat for a job: one is bought when none is free.
	static void FreeCat()
	{
		if (PlayerController.GetFreeCatCount() > 0) return;
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.NYANKO));
		Buy(ItemList.NYANKO);
		Assert.True(Host.RunUntil(() => PlayerController.GetFreeCatCount() > 0, 300), "no free cat" + Front());
	}

	// ---- fruit: a bought apple tree, the pop-up's watering can dragged onto it, is watered by a free cat, is not ripe before
	// its grow time and hangs its fruits once it has grown for it; its taps cut them
	[Fact]
	public void AWateredFruitTreeRipensForItsGrowTimeAndItsTapsCutItsFruits()
	{
		FreeCat();
		PlayerController.SetMoney(PlayerController.GetMoney() + GameController.GetCoinPrice(ItemList.APPLETREE));
		var tree = BuyAndPlace<TreeManager>(ItemList.APPLETREE);
		Tap(tree);
		var popUp = UIController.sInstance.m_TreePopUp;
		Assert.True(popUp.activeSelf, tree.m_State + Front());
		// Not ripe right after the watering; ripe only once its grow time has passed since before the watering, on the clock
		// the tree counts (however slowly the frames run).
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Drag(popUp.transform.Find("WateringCan"), tree);
		Assert.Equal(TreeManager.TreeState.Step2, tree.m_State);
		float grow = GameController.GetItemParam(ItemList.APPLE).WaitTime;
		Assert.True(Host.RunUntil(() => tree.m_State == TreeManager.TreeState.FINISH, (int)(grow * 30) + 60), Front());
		Assert.True(clock.Elapsed.TotalSeconds >= grow, "ripe after " + clock.Elapsed.TotalSeconds + " s");
		int apples = PlayerController.GetItemCount(ItemList.APPLE), exp = PlayerController.GetExperience();
		int fruits = tree.m_Fruits.Count(f => f.gameObject.activeSelf);
		Assert.True(fruits > 0);
		// Each tap, late (past the few seconds a star's flight to the meter takes), cuts a fruit into the player's items with its
		// experience; cut bare, the release on it opens its pop-up: it waits for water again (the can dragged onto it, which also
		// closes the pop-up, else left over the screen's middle)
		Host.RunFrames(90);
		for (int i = 0; i < fruits; i++) Tap(tree);
		Assert.Equal(apples + fruits, PlayerController.GetItemCount(ItemList.APPLE));
		Assert.Equal(exp + fruits * GameController.GetItemParam(ItemList.APPLE).ExperiencePoint, PlayerController.GetExperience());
		Assert.DoesNotContain(tree.m_Fruits, f => f.gameObject.activeSelf);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);
		Assert.True(popUp.activeSelf, Front());
		FreeCat();
		Drag(popUp.transform.Find("WateringCan"), tree);
		Assert.Equal(TreeManager.TreeState.Step2, tree.m_State);
		Assert.False(popUp.activeSelf);
		Close();
		NoExceptions();
	}

	// The notice of a flower kind's first harvest, once nothing else is in front: its name; closed by its button.
	static void NewFlower(ItemList flower)
	{
		var notice = UIController.GetDialog<NewFlowerDialog>("DialogNewFlower");
		Assert.True(Host.RunUntil(() => notice.GetState() == PanelState.OPENED, 150), flower + Front());
		Assert.Equal(flower.ToString(), notice.transform.Find("FlowerName").GetComponent<TextMesh>().text);
		Host.Press(notice.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !notice.gameObject.activeSelf && TouchController.m_TouchableFlag, 90), Front());
	}

	// A bakery bought, built and opened (a tap on the finished building); experience is what the player had before the opening.
	static ProcessingFacilityManager OpenedBakery(out int experience)
	{
		// A cat builds it.
		FreeCat();
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.BAKERY));
		var bakery = BuyAndPlace<ProcessingFacilityManager>(ItemList.BAKERY);
		Assert.True(Host.RunUntil(() => !bakery.IsBuilding && bakery.IsWrapping(), (int)(GameController.GetItemParam(ItemList.BAKERY).WaitTime * 30) + 900), IslandFixture.Log);
		// Its opening gives ten times its experience, then the show runs with touches blocked.
		experience = PlayerController.GetExperience();
		Tap(bakery);
		Assert.False(bakery.IsWrapping());
		Host.RunFrames(30);
		Assert.True(Host.RunUntil(() => TouchController.m_TouchableFlag, 300));
		return bakery;
	}

	// ---- processing: a bought bakery is built; its panel's menu chooses bread, the cook button takes the wheat, and after
	// the bread's time a tap on the bakery collects it; short of inputs, its caution shows them
	[Fact]
	public void ABakeryTurnsWheatIntoBreadThatATapCollects()
	{
		int opened;
		var bakery = OpenedBakery(out opened);
		Assert.Equal(opened + GameController.GetItemParam(ItemList.BAKERY).ExperiencePoint * 10, PlayerController.GetExperience());

		// A cookie takes wheat and an egg: with neither, the cook button cooks nothing and the caution shows both short.
		PlayerController.SetItemCount(ItemList.WHEAT, 0);
		PlayerController.SetItemCount(ItemList.EGG, 0);
		int bread = PlayerController.GetItemCount(ItemList.BREAD);
		Tap(bakery);
		var panel = ProcessingFacilityUI.sInstance;
		Assert.True(panel.gameObject.activeSelf, IslandFixture.Log);
		Host.Press(panel.m_MenuItemButton[bakery.m_ItemMenuList.IndexOf(ItemList.COOKIE)].transform);
		Host.Press(panel.transform.Find("CookButton"));
		var caution = UIController.GetDialog<CautionDialog>("DialogCaution");
		Assert.True(Host.RunUntil(() => caution.GetState() == PanelState.OPENED, 90), Front());
		Assert.True(caution.m_FacilityMaterialItems.Find("Item_1").gameObject.activeSelf && !caution.m_FacilityMaterialItems.Find("Item_2").gameObject.activeSelf);
		Host.Press(caution.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 90), Front());
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT) + PlayerController.GetItemCount(ItemList.EGG));

		// Bread takes 2 wheat: with 1 the cook button cooks nothing and the caution shows the wheat short, with its count.
		PlayerController.SetItemCount(ItemList.WHEAT, 1);
		Host.Press(panel.m_MenuItemButton[bakery.m_ItemMenuList.IndexOf(ItemList.BREAD)].transform);
		Assert.Equal(ItemList.BREAD, panel.m_TargetItem);
		Host.Press(panel.transform.Find("CookButton"));
		Assert.True(Host.RunUntil(() => caution.GetState() == PanelState.OPENED, 90), Front());
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.WHEAT));
		var short0 = caution.m_FacilityMaterialItems.Find("Item_0");
		Assert.True(short0.gameObject.activeSelf && !caution.m_FacilityMaterialItems.Find("Item_1").gameObject.activeSelf);
		Assert.Equal("1", short0.Find("CounterBorder/CounterText").GetComponent<TextMesh>().text);
		Host.Press(caution.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 90), Front());
		PlayerController.AddItemCount(ItemList.WHEAT, 1);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Host.Press(panel.transform.Find("CookButton"));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT));
		float time = GameController.GetItemParam(ItemList.BREAD).WaitTime;
		Assert.True(bakery.GetCompletionItemCount() == 0, bakery.GetCompletionItemCount() + " done at once" + Front());
		Assert.True(Host.RunUntil(() => bakery.GetCompletionItemCount() > 0, (int)(time * 30) + 60), Front());
		Assert.True(clock.Elapsed.TotalSeconds >= time, "done after " + clock.Elapsed.TotalSeconds + " s");
		Assert.False(panel.gameObject.activeSelf);
		int exp = PlayerController.GetExperience();
		Tap(bakery);
		Assert.Equal(bread + 1, PlayerController.GetItemCount(ItemList.BREAD));
		Assert.Equal(exp + GameController.GetItemParam(ItemList.BREAD).ExperiencePoint, PlayerController.GetExperience());

		// The cookie's caution makes up the wheat and the egg for their rubies (its ruby button, the ruby dialog's icons and
		// OK): with one ruby too few the server refuses and, that caution and the ruby dialog closed, the island takes taps;
		// with enough, the rubies leave the server and the cookie is made.
		int price = GameController.GetRubyPrice(ItemList.WHEAT) + GameController.GetRubyPrice(ItemList.EGG), cookie = PlayerController.GetItemCount(ItemList.COOKIE);
		Assert.True(price > 0);
		var use = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
		for (int given = price - 1; ; given++)
		{
			int held = -1;
			new Drarivan.Models.Apis.AddGold { itemCount = given - Ruby() }.Request((e, r) => held = r);
			Assert.True(Host.RunUntil(() => held >= 0, 300) && held == given, "rubies " + held);
			Tap(bakery);
			Assert.True(panel.gameObject.activeSelf, Front());
			Host.Press(panel.m_MenuItemButton[bakery.m_ItemMenuList.IndexOf(ItemList.COOKIE)].transform);
			Host.Press(panel.transform.Find("CookButton"));
			Assert.True(Host.RunUntil(() => caution.GetState() == PanelState.OPENED, 90), Front());
			Assert.Equal(price.ToString(), caution.m_RubyCountFont.GetComponent<TextMesh>().text);
			Host.Press(caution.m_UseRubyButton.transform);
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == use && use.GetState() == PanelState.OPENED, 90), Front());
			Assert.Equal(2, use.m_ShortageItemSprites.GetComponentsInChildren<ItemIconSprite>().Count(i => i.gameObject.activeSelf));
			Host.Press(use.transform.Find("NormalButtonList/ButtonOK"));
			if (given == price) break;
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == caution && caution.GetState() == PanelState.OPENED, 300), Front());
			Assert.False(caution.m_UseRubyButton.activeSelf);
			Host.Press(caution.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == use && use.GetState() == PanelState.OPENED, 90), Front());
			Host.Press(use.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 90), Front());
			Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT) + PlayerController.GetItemCount(ItemList.EGG));
		}
		// (the caution, closed behind the ruby dialog it opened, is gone with it)
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && !caution.gameObject.activeSelf && bakery.GetCompletionItemCount() > 0, (int)(GameController.GetItemParam(ItemList.COOKIE).WaitTime * 30) + 300), Front());
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT) + PlayerController.GetItemCount(ItemList.EGG));
		Assert.Equal(0, Ruby());
		Tap(bakery);
		Assert.Equal(cookie + 1, PlayerController.GetItemCount(ItemList.COOKIE));
		NoExceptions();
	}

	// ---- enhancing: a tap on the enhancer lists the bakery; its icon opens its detail; an ability chosen and taken by OK
	// raises its level and takes its coins
	[Fact]
	public void AFacilityEnhancedThroughItsDialogRaisesItsLevelAndTakesItsCost()
	{
		int opened;
		var bakery = UnityEngine.Object.FindObjectsOfType<ProcessingFacilityManager>().FirstOrDefault(f => f.m_ProcessingFacilityItemList == ItemList.BAKERY && f.IsOpening) ?? OpenedBakery(out opened);
		PlayerController.SetMoney(PlayerController.GetMoney() + GameController.GetCoinPrice(ItemList.FACILITYENHANCER));
		var enhancer = UnityEngine.Object.FindObjectOfType<FacilityEnhancer>() ?? BuyAndPlace<FacilityEnhancer>(ItemList.FACILITYENHANCER);
		var model = new FacilityEnhanceDataModel((FACILITY_ID)bakery.m_ProcessingFacilityId);
		int cost = model.GetUpgradeCoin(FacilityEnhanceUtil.ABILITY.COINUP), level = model.GetAbilityLevel(FacilityEnhanceUtil.ABILITY.COINUP);
		Assert.True(cost > 0);
		PlayerController.SetMoney(cost + 10);
		Tap(enhancer);
		var list = UIController.GetDialog<FacilityEnhanceDialog>("DialogFacilityEnhance");
		FacilityEnhanceDetailDialogObject cell = null;
		Assert.True(Host.RunUntil(() => list.GetState() == PanelState.OPENED && (cell = list.GetComponentsInChildren<FacilityEnhanceDetailDialogObject>().FirstOrDefault(c => c.m_FacilityId == model.m_FacilityId)) != null, 150), Front());
		Host.Press(cell.transform.Find("ItemIcon"));
		var detail = UIController.GetDialog<FacilityEnhanceDetailDialog>("DialogFacilityEnhanceDetail");
		Assert.True(Host.RunUntil(() => detail.GetState() == PanelState.OPENED, 90), Front());
		// Its hint opens over it and closes by its button.
		Host.Press(detail.transform.Find("Hint"));
		var hint = UIController.GetDialog<FacilityEnhanceHintDialog>("DialogFacilityEnhanceHint");
		Assert.True(Host.RunUntil(() => hint.GetState() == PanelState.OPENED, 90), Front());
		Host.Press(hint.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !hint.gameObject.activeSelf && Singleton<DialogManager>.I.ForefrontPanel == detail, 90), Front());
		Host.Press(detail.transform.Find("SelectContents/COINUP"));
		Host.Press(detail.transform.Find("PowerUpContents/PowerUpOKButton"));
		Assert.Equal(level + 1, model.GetAbilityLevel(FacilityEnhanceUtil.ABILITY.COINUP));
		Assert.Equal(10, PlayerController.GetMoney());
		// (both dialogs close; the level-up show runs with touches blocked)
		Assert.True(Host.RunUntil(() => !list.gameObject.activeInHierarchy && !detail.gameObject.activeInHierarchy && TouchController.m_TouchableFlag, 600), Front());
		NoExceptions();
	}

	// ---- repair: island 2's dressmaker stands broken in area 13, its tap only cautions until the area is cleared (bushes
	// 3, 7 and 13 in turn, each paid and its clearing skipped for rubies); then its tap opens its repair, whose button takes its
	// price (the short building event's badge shown); a cat rebuilds it in the event's shorter time and it opens
	[Fact]
	public void TheBrokenDressmakerIsRepairedForItsPriceOnceItsAreaIsCleared()
	{
		int level = PlayerController.GetLevel();
		try
		{
			BuildTests.RepairedTram();
			BuildTests.Ride(MapController.sInstance.GetTramObject());
			var dressmaker = UnityEngine.Object.FindObjectsOfType<ProcessingFacilityManager>().Single(f => f.m_ProcessingFacilityItemList == ItemList.DRESSMAKER);
			Assert.True(dressmaker.m_HadBroken);
			foreach (int id in new[] { 3, 7 }) ClearArea(id);
			// (its area still in bushes, its tap only cautions)
			var repair = UIController.GetDialog<RepairFacilityDialog>("DialogRepairFacility");
			Tap(dressmaker);
			Assert.True(GameController.sInstance.m_GameTextBox.GetComponentsInChildren<FieldText>().Any(t => (Vector2)t.transform.position == (Vector2)dressmaker.transform.position), "no caution" + Front());
			Host.RunFrames(30);
			Assert.False(repair.gameObject.activeInHierarchy, Front());
			ClearArea(13);
			FreeCat();
			int price = GameController.GetCoinPrice(ItemList.DRESSMAKER);
			PlayerController.SetMoney(price + 10);
			Tap(dressmaker);
			Assert.True(Host.RunUntil(() => repair.GetState() == PanelState.OPENED, 90), Front());
			// (the short building event shows its badge, and the rebuild takes half the building's time)
			Assert.True(repair.transform.Find("OptionShortBuilding").gameObject.activeSelf);
			Host.Press(repair.transform.Find("ConsumeButton"));
			Assert.Equal(10, PlayerController.GetMoney());
			Assert.False(dressmaker.m_HadBroken);
			Assert.True(dressmaker.GetBuildingRemainingTime() <= GameController.GetItemParam(ItemList.DRESSMAKER).WaitTime / 2, "remaining " + dressmaker.GetBuildingRemainingTime());
			Assert.True(Host.RunUntil(() => !dressmaker.IsBuilding && dressmaker.IsWrapping(), (int)(GameController.GetItemParam(ItemList.DRESSMAKER).WaitTime * 30) + 900), Front());
			Tap(dressmaker);
			Assert.False(dressmaker.IsWrapping());
			Assert.True(Host.RunUntil(() => TouchController.m_TouchableFlag, 300));
		}
		finally
		{
			try { Close(); if (PlayerController.sInstance.IsSecondMap()) BuildTests.Ride(MapController.sInstance.GetTramObject()); }
			finally { PlayerController.SetLevel(level); }
		}
		NoExceptions();
	}

	// An island-2 bush cleared as the player clears it: its ground tapped, the price paid in its dialog; tapped again while
	// its cats work, its meter's ruby button and the ruby dialog's OK end the clearing.
	static void ClearArea(int id)
	{
		var bush = UnityEngine.Object.FindObjectsOfType<ExtendAreaObject>().First(b => b.GetID() == id);
		var ground = bush.transform.Find("BushCollider");
		Assert.True(bush.CanExtend() == ExtendAreaObject.Type.Enable, "bush " + id + " " + bush.CanExtend() + "; open: " + string.Join(",", UnityEngine.Object.FindObjectsOfType<ExtendAreaObject>().Where(b => b.CanExtend() == ExtendAreaObject.Type.Enable).Select(b => b.GetID())));
		PlayerController.SetMoney(30000000);
		Tap(ground);
		var dialog = UIController.GetDialog<DialogBase>("DialogExtendField2");
		Assert.True(Host.RunUntil(() => dialog.GetState() == PanelState.OPENED, 90), "bush " + id + Front());
		Host.Press(dialog.transform.Find("ConsumeButton"));
		Assert.True(bush.IsExtending(), "bush " + id + Front());
		Close();
		Tap(ground);
		var meter = UIController.sInstance.m_GrowMeter;
		Assert.True(meter.gameObject.activeSelf, "bush " + id + Front());
		Host.Press(meter.m_ShortageButton.transform);
		var skip = UIController.GetDialog<DialogBase>("DialogUseRuby");
		Assert.True(Host.RunUntil(() => skip.GetState() == PanelState.OPENED, 90), Front());
		// (the rubies the skip asks for, given on the server)
		int given = -1;
		new Drarivan.Models.Apis.AddGold { itemCount = int.Parse(skip.GetComponent<UseRubyDialog>().m_NormalCountFont.text) }.Request((e, r) => given = r);
		Assert.True(Host.RunUntil(() => given >= 0, 300));
		Host.Press(skip.GetComponentsInChildren<ButtonManager>().First(b => b.name == "ButtonOK").transform);
		Assert.True(Host.RunUntil(() => EL_Singleton<ExtendAreaManager>.GetInstance().IsExtended(id), 300), "bush " + id + Front());
		Close();
	}

	// ---- customer book: on island 2 (the tram rides there), a customer's served orders clear her first two ranks; the
	// book's tap opens it, her photo the detail, which takes each rank's gift from the server (the rubies come with it, each
	// answer shown in front of the detail, the second as the first closes); opened again, nothing more comes, and its rank
	// tabs show each rank's comment; the island takes taps and the tram rides back
	[Fact]
	public void AClearedCustomerRankIsTakenThroughTheBooksDetailOnce()
	{
		int level = PlayerController.GetLevel();
		try
		{
			BuildTests.RepairedTram();
			BuildTests.Ride(MapController.sInstance.GetTramObject());
			Assert.True(PlayerController.sInstance.IsSecondMap(), Front());
			var book = CustomerBookManager.sInstance;
			var customer = Serve();
			for (int i = 0; i < 4 && book.GetNotReceiveAchievement(customer) == CustomerCatBookSetting.RANK.RANK1; i++) Serve();
			Assert.Equal(CustomerCatBookSetting.RANK.RANK2, book.GetNotReceiveAchievement(customer));
			int ruby = Ruby();
			Tap(book);
			var dialog = UIController.GetDialog<CustomerBookDialog>("DialogCustomerBook");
			Assert.True(Host.RunUntil(() => dialog.GetState() == PanelState.OPENED, 90), Front());
			var photo = dialog.GetPhotoObject(customer);
			Host.Press(photo.transform.Find("Photo"));
			// The server's answers show over the detail (a rank taken each), each closed by its button.
			var detail = UIController.GetDialog<DialogBase>("DialogCustomerBookDetail");
			var accept = UIController.GetDialog<DialogBase>("DialogCustomerBookAchieveAccept");
			for (int i = 0; i < 2 && book.GetNotReceiveAchievement(customer) != CustomerCatBookSetting.RANK.LOCK; i++)
			{
				Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == accept && accept.GetState() == PanelState.OPENED, 300), Front());
				Assert.True(accept.transform.Find("AchieveAccept").gameObject.activeSelf);
				Assert.True(accept.transform.position.z < detail.transform.position.z, accept.transform.position.z + " behind " + detail.transform.position.z);
				Host.Press(accept.transform.Find("CloseButton"));
				Assert.True(Host.RunUntil(() => accept.GetState() != PanelState.OPENED, 90), Front());
			}
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == detail && detail.GetState() == PanelState.OPENED, 90), Front());
			Assert.Equal(CustomerCatBookSetting.RANK.LOCK, book.GetNotReceiveAchievement(customer));
			Assert.Equal(ruby + 2 * Host.Server.achievementGold, Ruby());

			// The detail closed by its button, the photo pressed again.
			Host.Press(detail.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == dialog, 90), Front());
			Host.Press(photo.transform.Find("Photo"));
			Assert.True(Host.RunUntil(() => detail.GetState() == PanelState.OPENED, 90), Front());
			Assert.True(Host.RunUntil(() => Ruby() == ruby + 2 * Host.Server.achievementGold, 300), "rubies " + Ruby());
			// Its rank tabs: a reached rank's (Free1) and a rank's not yet reached (Close3) each show that rank's comment (the
			// not-yet rank's: the orders it needs).
			var ui = ((CustomerBookDetailDialog)detail).m_UI;
			Assert.Equal(customer + "_COMMENT_2", ui.m_Comment.text);
			Host.Press(ui.m_CommentFreeList[0].transform);
			Assert.Equal(customer + "_COMMENT_1", ui.m_Comment.text);
			Assert.True(ui.m_CommentSelectList[0].activeSelf && ui.m_CommentFreeList[1].activeSelf && !ui.m_CommentSelectList[1].activeSelf);
			Host.Press(ui.m_CommentCloseList[2].transform);
			Assert.Equal(book.GetRemaining(customer, CustomerCatBookSetting.RANK.RANK3).ToString(), ui.m_Comment.text);
			Assert.True(ui.m_CommentSelectCloseList[2].activeSelf && !ui.m_CommentSelectList[0].activeSelf);
			// A customer not yet come (PATTERN001, who comes after 4 orders of the customer served above): her detail's hint names
			// that customer and the count.
			Host.Press(detail.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == dialog, 90), Front());
			Host.Press(dialog.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN001).transform.Find("Photo"));
			Assert.True(Host.RunUntil(() => detail.GetState() == PanelState.OPENED, 90), Front());
			string name = GameString.GetString(customer + "_NAME");
			Assert.True(!string.IsNullOrEmpty(name) && ui.m_Comment.text.Contains(name) && ui.m_Comment.text.Contains("4"), "hint '" + ui.m_Comment.text + "'");
			Close();
			Assert.True(Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, Front());
		}
		finally
		{
			// (back on island 1, at the level the other tests found)
			try { Close(); if (PlayerController.sInstance.IsSecondMap()) BuildTests.Ride(MapController.sInstance.GetTramObject()); }
			finally { PlayerController.SetLevel(level); }
		}
		Assert.True(PlayerController.sInstance.IsFirstMap());
		NoExceptions();
	}

	// An island-2 order served as the player serves it: a customer waits off the cruise ship; the HUD's order line shows her
	// card, whose OK opens her order; each asked item is pressed into the basket until she pays. The customer served.
	static Customer.CUSTOMER_ID Serve()
	{
		foreach (var crop in new[] { ItemList.WHEAT, ItemList.CARROT }) PlayerController.AddItemCount(crop, 5);
		OrderShopModel.CustomerData data = null;
		Assert.True(Host.RunUntil(() => (data = CustomerManager.m_CustomerData.FirstOrDefault(c => CustomerManager.sInstance.GetCustomerID(c.CustomerId) != null && CustomerManager.sInstance.GetCustomerID(c.CustomerId).IsWaiting())) != null, 3000), "no customer" + Front());
		Host.Press(GameObject.Find("UI").transform.Find("DefaultUI/OrderLine"));
		var list = UIController.GetDialog<OrderLineDialog>("DialogOrderLine");
		Assert.True(Host.RunUntil(() => list.GetState() == PanelState.OPENED, 90), Front());
		var card = list.m_Island2List.First(c => OrdersTests.Showing(c, data.OrderId));
		Host.Press(card.GetComponentsInChildren<ButtonManager>(true).First(b => b.name == "ButtonOK").transform);
		var order = UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
		Assert.True(Host.RunUntil(() => order.GetState() == PanelState.OPENED, 90), Front());
		// (the customer of the card pressed: another may have the same order)
		data = order.GetOrderCat();
		int coins = PlayerController.GetCatCoin();
		for (int i = 0; i < 12 && PlayerController.GetCatCoin() == coins; i++)
			foreach (var slot in order.m_ShopItemCount.Where(c => c.transform.parent.gameObject.activeSelf)) Host.Press(slot.transform);
		Assert.True(Host.RunUntil(() => PlayerController.GetCatCoin() > coins && Singleton<DialogManager>.I.ForefrontPanel == null, 600), Front());
		return data.CustomerId;
	}

	// The rubies the server holds, as the client reads them back.
	static int Ruby()
	{
		bool done = false;
		WebRequest.sInstance.GetUserData(m => done = true);
		Assert.True(Host.RunUntil(() => done, 300));
		return PlayerController.GetRuby();
	}
}
