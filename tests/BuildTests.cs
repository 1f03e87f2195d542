using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Drarivan.Models.Apis;

/// <summary>The build tests of the booted island, each from the player's presses in the Host-built scene.</summary>
[Collection("Island")]
public class BuildTests
{
	readonly int m_exceptions = Host.Exceptions;

	public BuildTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
		// Past the first levels the HUD shows the shop.
		if (PlayerController.GetLevel() < 10) GameController.DeBugAddLevel(10 - PlayerController.GetLevel());
	}

	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	static GameObject Dialog(string name) { var ui = GameObject.Find("UI"); var t = ui == null ? null : ui.transform.Find(name); return t == null ? null : t.gameObject; }

	// Open and taking presses.
	static bool IsOpen(string name) { var d = Dialog(name); return d != null && d.activeInHierarchy && d.GetComponent<DialogBase>().GetState() == PanelState.OPENED && Singleton<DialogManager>.I.IsForefront(d.GetComponent<DialogBase>()); }

	// The HUD's shop button, then the shelf item's icon, scrolled into view: the merchant asks.
	static void TapInShop(ItemList item, string merchant = "DialogSHOPAkindo")
	{
		Assert.True(Host.RunUntil(Idle, 150), "not idle");
		var shop = OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI/DefaultUI/SHOP").transform, "DialogSHOP");
		OrdersTests.PressFor<DialogBase>(OrdersTests.Shelved(shop, item).GetComponentInChildren<ButtonManager>().transform, merchant);
		Assert.True(Host.RunUntil(() => IsOpen(merchant), 60), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
	}

	// Nothing in front, the island taking touches.
	static bool Idle() { return Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag && !TouchController.IsMovingMode() && !UIController.sInstance.IsLockDialog; }

	// An object in the player's hands, the shop closed and the island taking touches again.
	static bool Moving() { return TouchController.IsMovingMode() && Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag; }

	// The player scrolls the island to a place where a new object comes down (the cell the game picks under the view) amid
	// free ground (a square of three free cells), the farthest from the start view (away from what the other tests place).
	static void OverFreeGround()
	{
		var map = MapController.sInstance;
		var camera = GameCamera.Get().transform;
		Vector2Int near, landing = Vector2Int.zero;
		TouchController.sInstance.CheckNearPoint(camera.position, out near);
		var free = map.GetAllGridCoords().OrderByDescending(c => Mathf.Abs(c.x - near.x) + Mathf.Abs(c.y - near.y))
			.First(c => { TouchController.sInstance.CheckNearPoint(map.GetMapGrid(c).m_MapPoint, out landing); return map.IsSpaced(landing - new Vector2Int(1, 1), 3, null); });
		var point = map.GetMapGrid(free).m_MapPoint;
		GameCamera.InstantMove(new Vector3(point.x, point.y, camera.position.z));
	}

	// Buys the item through the shop and the merchant (what the player does there first, if given); the move assist's decide
	// button places it.
	static ObjectManager BuyAndPlace(ItemList item, Action atMerchant = null)
	{
		OverFreeGround();
		TapInShop(item);
		if (atMerchant != null) atMerchant();
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_BuyButton.transform);
		Assert.True(Host.RunUntil(Moving, 90), "not moving: " + TouchController.IsMovingMode() + " " + Singleton<DialogManager>.I.ForefrontPanel + " " + TouchController.m_TouchableFlag + " money " + PlayerController.GetMoney() + IslandFixture.Log);
		var placed = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 30));
		return placed;
	}

	// ---- buy and place: the price leaves the coins and the object stands on the map; short of coins, refused. A coin
	// item pack's price leaves the coins and its items reach the box. A fruit tree placed brings another to hand, whose
	// decide asks to buy it again
	[Fact]
	public void ABoughtDecorationCostsItsPriceAndStandsOnTheMap()
	{
		int price = GameController.GetCoinPrice(ItemList.BLUEBENCH);
		Assert.True(price > 0);
		PlayerController.SetMoney(price + 50);
		var bench = BuyAndPlace(ItemList.BLUEBENCH);
		Assert.Equal(50, PlayerController.GetMoney());
		Assert.Same(bench, MapController.sInstance.GetObject(bench.m_Coord));
		NoExceptions();

		TapInShop(ItemList.BLUEBENCH);
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_BuyButton.transform);
		Host.RunFrames(10);
		Assert.False(TouchController.IsMovingMode());
		Assert.Equal(50, PlayerController.GetMoney());
		// Refused: the caution; the dialogs closed by their own buttons for the next test.
		Assert.True(Host.RunUntil(() => IsOpen("DialogCaution"), 60));
		Host.Press(Dialog("DialogCaution").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => IsOpen("DialogSHOPAkindo"), 60));
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_NotBuyButton.transform);
		Assert.True(Host.RunUntil(() => IsOpen("DialogSHOP"), 60));
		Host.Press(Dialog("DialogSHOP").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 120));

		// The coin item pack: bought, the shop shows the box, whose back button returns to the shelves.
		int pack = GameController.GetCoinPrice(ItemList.PACK_THIRD_ANNI), blue = PlayerController.GetCountInBox(ItemList.BLUEBENCH), red = PlayerController.GetCountInBox(ItemList.REDBENCH);
		PlayerController.SetMoney(pack + 50);
		TapInShop(ItemList.PACK_THIRD_ANNI, "DialogShopItemPackCoin");
		Host.Press(Dialog("DialogShopItemPackCoin").transform.Find("PurchaseButton"));
		Assert.True(Host.RunUntil(() => IsOpen("DialogSHOP"), 60), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(50, PlayerController.GetMoney());
		Assert.Equal(blue + 2, PlayerController.GetCountInBox(ItemList.BLUEBENCH));
		Assert.Equal(red + 1, PlayerController.GetCountInBox(ItemList.REDBENCH));
		var shop = Dialog("DialogSHOP").GetComponent<ShopDialog>();
		// (the box's shelves slid into view)
		Assert.True(Host.RunUntil(() => shop.GetItemFromCurrentShelf("BLUEBENCH") != null && shop.transform.Find("DetailShelfController").localPosition.x == 0f, 60), "not in the box view");
		Host.Press(shop.transform.Find("DetailHeader/BackButton"));
		Assert.True(Host.RunUntil(() => shop.GetItemFromCurrentShelf("PACK_THIRD_ANNI") != null && shop.transform.Find("ShelfController").localPosition.x == 0f, 60), "not back on the shelves");
		Host.Press(shop.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 150), "not idle");

		// A fruit tree placed brings a second to hand beside it; its decide asks to buy it again, whose buy places it.
		PlayerController.SetMoney(100000);
		OverFreeGround();
		TapInShop(ItemList.APPLETREE);
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_BuyButton.transform);
		Assert.True(Host.RunUntil(Moving, 90), "not moving" + IslandFixture.Log);
		var first = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => Moving() && ObjectMoveAssistButtons.sInstance.TargetObject != first, 60), "no second in hand" + IslandFixture.Log);
		var second = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => IsOpen("DialogSuccessionBuy"), 60), "not asked" + IslandFixture.Log);
		Host.Press(Dialog("DialogSuccessionBuy").transform.Find("BuyButton"));
		Assert.True(Host.RunUntil(() => MapController.sInstance.GetObject(second.m_Coord) == second, 60), "not placed" + IslandFixture.Log);
		Assert.Same(first, MapController.sInstance.GetObject(first.m_Coord));
		// The next one that comes to hand put back by the move assist's cancel; the shop's tab back to the first shelf.
		if (Host.RunUntil(Moving, 30)) Host.Press(ObjectMoveAssistButtons.sInstance.transform.Find("CancelButton"));
		shop = OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI/DefaultUI/SHOP").transform, "DialogSHOP");
		Host.Press(shop.transform.Find("Header/SignBoard"));
		Assert.True(Host.RunUntil(() => shop.GetComponentsInChildren<ShopShelfController>().First().TopShelf.m_shopShelfData.m_index == 0 && !shop.GetComponentsInChildren<ShopShelfController>().Any(c => c.IsAutoScroll), 90), "not on the first shelf");
		Host.Press(shop.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 150), "not idle");
		NoExceptions();
	}

	// ---- a ruby-priced decoration: placed with too few rubies on the server, it is refused with the caution and stays
	// in hand; with enough, decided again, it stands and the server's rubies drop by its price
	[Fact]
	public void ARubyPricedDecorationStandsOnlyForItsRubyOnTheServer()
	{
		int price = GameController.GetRubyPrice(ItemList.WHITEBENCH);
		Assert.Equal(-1, GameController.GetCoinPrice(ItemList.WHITEBENCH));
		Assert.True(price > PlayerController.GetRuby());
		OverFreeGround();
		TapInShop(ItemList.WHITEBENCH);
		// On no sale the merchant shows its price, and no price before and after a sale.
		var labels = Dialog("DialogSHOPAkindo").GetComponentsInChildren<TextMeshHelper>(true);
		Assert.Equal(Util.Number2StringComma(price), labels.Single(l => l.gameObject.activeInHierarchy && l.name == "NormalPrice.price").text);
		Assert.DoesNotContain(labels, l => l.gameObject.activeInHierarchy && l.name.StartsWith("SalePrice."));
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_BuyButton.transform);
		Assert.True(Host.RunUntil(Moving, 90), "not moving" + IslandFixture.Log);
		var bench = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => IsOpen("DialogCaution"), 120), "no caution" + IslandFixture.Log);
		Host.Press(Dialog("DialogCaution").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Moving, 60));
		Assert.Null(MapController.sInstance.GetObject(bench.m_Coord));

		DecidedForRuby(bench, AddGold(price), price);
		NoExceptions();
	}

	// The decide button: placed once the server has checked the rubies, which read back from the server less the price.
	static void DecidedForRuby(ObjectManager placed, int ruby, int price)
	{
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 120), "not placed" + IslandFixture.Log);
		Assert.Same(placed, MapController.sInstance.GetObject(placed.m_Coord));
		// (the game places it, then asks the server to take the rubies: read back until that request has been answered)
		for (int i = 0; i < 5 && (i == 0 || PlayerController.GetRuby() != ruby - price); i++)
		{
			bool read = false;
			WebRequest.sInstance.GetUserData(m => read = true);
			Assert.True(Host.RunUntil(() => read, 300));
		}
		Assert.Equal(ruby - price, PlayerController.GetRuby());
	}

	// ---- level-up: each level-up opens its dialog; its close (a press) clears the game's level-up flag, so the next opens it again
	[Fact]
	public void EachLevelUpOpensTheLevelUpDialogUntilItsCloseIsPressed()
	{
		int level = PlayerController.GetLevel();
		PlayerController.SetLevel(10);
		for (int i = 11; i <= 12; i++)
		{
			Assert.True(Host.RunUntil(Idle, 150), "not idle: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
			LevelUp(1);
			Assert.Equal(i.ToString(), Dialog("DialogLevelUp").GetComponent<LvUpDialog>().m_LevelFont.GetComponent<TextMesh>().text);
		}
		PlayerController.SetLevel(level);
		NoExceptions();
	}

	// Levels added by the game's level setter: the level-up dialog, once its close button has come in, closed by a press.
	internal static void LevelUp(int levels)
	{
		GameController.DeBugAddLevel(levels);
		Assert.True(Host.RunUntil(() => IsOpen("DialogLevelUp") && Dialog("DialogLevelUp").transform.Find("CloseButton").GetComponent<Collider>().enabled, 90), "no level-up dialog" + IslandFixture.Log);
		Host.Press(Dialog("DialogLevelUp").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !PlayerController.GetLvUpFlag() && Singleton<DialogManager>.I.ForefrontPanel == null, 90), "not closed" + IslandFixture.Log);
	}

	// ---- move, turn, put away: from the box through the shop, turned and placed; the save keeps it turned. In put-away
	// mode (the HUD's button) a press puts it in the box; put back one restores it turned; put away again, the mode closed,
	// it stays in the box and off the map
	[Fact]
	public void AnObjectTakenOutOfTheBoxAndTurnedStandsTurnedAndPutAwayModeReturnsIt()
	{
		PlayerController.AddBoxItemList(ItemList.REDBENCH, 2);
		int boxed = PlayerController.GetCountInBox(ItemList.REDBENCH);
		PlayerController.SetMoney(0);
		OverFreeGround();
		TapInShop(ItemList.REDBENCH);
		Host.Press(Dialog("DialogSHOPAkindo").GetComponent<ShopAkindoDialog>().m_BuyButton.transform);
		Assert.True(Host.RunUntil(Moving, 90));
		var bench = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.transform.Find("TurnButton"));
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 30));
		Assert.Equal(boxed - 1, PlayerController.GetCountInBox(ItemList.REDBENCH));
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.True(bench.HasTurned);
		var at = bench.m_Coord;
		var map = MapController.sInstance;
		Assert.Same(bench, map.GetObject(at));
		GameController.SaveAll();
		Assert.Contains(at, SaveDataManager.GetSaveData().m_firstIslandData.obj.object_turn2);

		Assert.True(Host.RunUntil(Idle, 150));
		Host.Press(GameObject.Find("UI/DefaultUI/PutAway").transform);
		Assert.True(PutAwayModeController.I.isMode);
		var bar = UIWindowInGameSceneSwitcher.I.m_PutAwayModeUIBox;
		PressOn(bench);
		Assert.True(Host.RunUntil(() => bench == null && map.GetObject(at) == null, 10), "not put away" + IslandFixture.Log);
		Assert.Equal(boxed, PlayerController.GetCountInBox(ItemList.REDBENCH));
		Host.Press(bar.Find("OneButton"));
		Assert.True(Host.RunUntil(() => !PutAwayModeController.I.isResponeLock && map.GetObject(at) != null, 60), "not put back" + IslandFixture.Log);
		bench = map.GetObject(at);
		Assert.True(bench.HasTurned);
		Assert.Equal(boxed - 1, PlayerController.GetCountInBox(ItemList.REDBENCH));
		PressOn(bench);
		Assert.True(Host.RunUntil(() => bench == null, 10));
		Host.Press(bar.Find("CloseButton"));
		Assert.False(PutAwayModeController.I.isMode);
		Assert.Equal(WindowType.DEFAULT, UIWindowInGameSceneSwitcher.I.GetWindowType());
		Assert.Null(map.GetObject(at));
		Assert.Equal(boxed, PlayerController.GetCountInBox(ItemList.REDBENCH));
		NoExceptions();
	}

	// A press on a placed object (its foot, where its art is).
	static void PressOn(ObjectManager o)
	{
		var point = GameCamera.Get().WorldToScreenPoint(o.transform.position + Vector3.up * 0.5f);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(1);
	}

	// ---- move: a placed object held down is lifted, dragged onto free ground and decided there; it leaves its cell
	[Fact]
	public void ALongPressedObjectIsDraggedOntoFreeGroundAndStandsThere()
	{
		PlayerController.AddBoxItemList(ItemList.REDBENCH, 1);
		PlayerController.SetMoney(0);
		var bench = BuyAndPlace(ItemList.REDBENCH);
		var from = bench.m_Coord;
		Assert.True(Host.RunUntil(Idle, 150));
		// The player scrolls to the bench; a point on the screen over free ground a few cells away (a cell's middle).
		var map = MapController.sInstance;
		var camera = GameCamera.Get();
		GameCamera.InstantMove(new Vector3(bench.transform.position.x, bench.transform.position.y, camera.transform.position.z));
		Host.RunFrames(1);
		Func<Vector2Int, int> away = c => Mathf.Abs(c.x - from.x) + Mathf.Abs(c.y - from.y);
		Func<Vector3, Vector2Int> under = p => map.GetNearCoord(camera.ScreenToWorldPoint(p));
		var over = map.GetAllGridCoords().Select(c => camera.WorldToScreenPoint(map.GetMapGrid(c).m_MapPoint))
			.Where(p => p.x > 0f && p.y > 0f && p.x < Screen.width && p.y < Screen.height && away(under(p)) >= 2 && map.IsSpaced(under(p), 1, null))
			.OrderBy(p => away(under(p))).FirstOrDefault();
		Assert.True(over != Vector3.zero, "no free ground on the screen");
		var to = under(over);
		// Held on the bench (its foot) until it is lifted, moved over the free cell, released; the move assist's decide button.
		EngineLoop.FeedMouse(camera.WorldToScreenPoint(bench.transform.position + Vector3.up * 0.5f), true, false);
		bool lifted = Host.RunUntil(TouchController.IsMovingMode, 30);
		if (!lifted) EngineLoop.FeedMouse(over, false, false);
		Assert.True(lifted, "not lifted" + IslandFixture.Log);
		Assert.Same(bench, ObjectMoveAssistButtons.sInstance.TargetObject);
		EngineLoop.FeedMouse(over, true, false);
		Host.RunFrames(2);
		EngineLoop.FeedMouse(over, false, false);
		Host.RunFrames(2);
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 30));
		Assert.Equal(to, bench.m_Coord);
		Assert.Same(bench, map.GetObject(to));
		Assert.Null(map.GetObject(from));
		NoExceptions();
	}

	// The server's rubies after the debug API's add (a negative one takes them away).
	internal static int AddGold(int count)
	{
		int ruby = -1;
		new AddGold { itemCount = count }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300));
		return ruby;
	}

	// ---- custom deco parts: a part chosen in each genre; with no rubies on the server the decide is refused with the
	// ruby caution and the house stays in hand, off the map; with enough, the missing parts' ruby is taken on the server
	// and it stands with them
	[Fact]
	public void ACustomDecoItemStandsWithTheChosenPartsAndTheirRubyLeavesTheServer()
	{
		AddGold(-AddGold(0));
		OverFreeGround();
		TapInShop(ItemList.EUROPEANHOUSE, "DialogSHOPAkindoCDP");
		var merchant = Dialog("DialogSHOPAkindoCDP").transform;
		for (int genre = 0; genre < 2; genre++)
		{
			Host.Press(merchant.Find("SelectMode/Tabs/" + genre));
			Host.Press(merchant.Find("SelectMode/Items/0"));
		}
		Host.Press(merchant.Find("SelectMode/YesButton"));
		Assert.True(Host.RunUntil(() => merchant.Find("ResultMode").gameObject.activeInHierarchy, 30));
		int price = int.Parse(merchant.Find("ResultMode/TotalPrice").GetComponent<TextMesh>().text);
		Assert.Equal(GameController.GetRubyPriceAfterFixed(ItemList.BRICKHOUSE) + GameController.GetRubyPriceAfterFixed(ItemList.WOODHOUSE), price);
		Host.Press(merchant.Find("ResultMode/BuyButton"));
		Assert.True(Host.RunUntil(Moving, 90), "not moving" + IslandFixture.Log);
		var house = ObjectMoveAssistButtons.sInstance.TargetObject;
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => IsOpen("DialogCaution"), 120), "no caution" + IslandFixture.Log);
		Assert.True(Dialog("DialogCaution").GetComponent<CautionDialog>().m_AddRubyButton.activeInHierarchy);
		Host.Press(Dialog("DialogCaution").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Moving, 60));
		Assert.Null(MapController.sInstance.GetObject(house.m_Coord));
		DecidedForRuby(house, AddGold(price + 20), price);
		Assert.Equal(new[] { ItemList.BRICKHOUSE, ItemList.WOODHOUSE }, house.GetComponent<CustomDecoPartsObject>().GetSubObjectsItem().ToArray());
		NoExceptions();
	}

	// ---- facility deco: its main bought and placed alone stands at level 0; a seed dragged onto a field; its first sub bought
	// (the merchant's help button shows the hint, closed by its press) and placed raises the main to level 1, whose level-up
	// dialog closes by its press; each further sub raises it a level, up to 3 with the second level-up dialog; tapped, it shows
	// its meter, whose sub icons bring the camera to their subs and whose ruby skip makes its product, collected by a tap
	[Fact]
	public void AFacilityDecoPlacedWithItsSubRisesALevelAndShowsItsLevelUpDialog()
	{
		PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.ROCKSTARDECOGOLD));
		var main = BuyAndPlace(ItemList.ROCKSTARDECOGOLD).GetComponent<FacilityDecoMain>();
		Assert.Equal(0, PlayerController.GetMoney());
		Assert.Equal(0, main.m_FacilityLevel);
		// A seed dragged from the harvest pop-up onto a field (an empty one, else a ripe one harvested first)
		FieldManager field = null;
		Assert.True(Host.RunUntil(() => (field = UnityEngine.Object.FindObjectsOfType<FieldManager>().Where(f => f.m_State != FieldManager.FieldState.GROWING).OrderBy(f => f.m_State).FirstOrDefault()) != null, 3000));
		if (field.m_State == FieldManager.FieldState.FINISH) FarmTests.Tap(field);
		FarmTests.Plant(field);
		// Three subs: the first raises it to level 1 (the first dialog), the second to 2 (the first again), the third to 3, which
		// the second dialog shows
		var subs = new ObjectManager[3];
		for (int level = 1; level <= 3; level++)
		{
			PlayerController.SetMoney(GameController.GetCoinPrice(ItemList.ROCKSTARDECOSILVER));
			subs[level - 1] = BuyAndPlace(ItemList.ROCKSTARDECOSILVER, level > 1 ? (Action)null : () =>
			{
				Host.Press(Dialog("DialogSHOPAkindo").transform.Find("FacilityDeco/UISub/HelpButton"));
				Assert.True(Host.RunUntil(() => IsOpen("DialogFacilityDecoHint"), 60), "no hint" + IslandFixture.Log);
				var hint = Dialog("DialogFacilityDecoHint").transform;
				Assert.True(hint.Find("SubIcon_0").gameObject.activeSelf && !hint.Find("SubIcon_1").gameObject.activeSelf);
				Host.Press(hint.Find("CloseButton"));
				Assert.True(Host.RunUntil(() => IsOpen("DialogSHOPAkindo"), 60));
			});
			Assert.Equal(0, PlayerController.GetMoney());
			string name = "DialogFacilityDecoLevelUp" + (level < 3 ? 1 : 2);
			// (the camera first travels from the sub to the main)
			Assert.True(Host.RunUntil(() => IsOpen(name), 1200), "no level-up " + level + IslandFixture.Log);
			Assert.Equal(level, main.m_FacilityLevel);
			var levelUp = Dialog(name).transform;
			Assert.True(Host.RunUntil(() => levelUp.Find("Level_" + level).gameObject.activeSelf, 60));
			Host.Press(levelUp.Find("CloseButton"));
			Assert.True(Host.RunUntil(Idle, 150), "not idle" + IslandFixture.Log);
		}
		// Tapped, it shows its meter with an icon a sub; each icon's press brings the camera to its sub (the three in turn)
		var meter = UIController.sInstance.m_GrowMeter;
		var camera = GameCamera.Get().transform;
		var seen = new System.Collections.Generic.HashSet<ObjectManager>();
		for (int i = 0; i < 3; i++)
		{
			FarmTests.Tap(main);
			Assert.True(meter.gameObject.activeSelf && meter.m_FacilityDecoMain == main, "no meter" + IslandFixture.Log);
			Assert.Equal(3, meter.m_FacilityDecoIcon.Count(c => c.gameObject.activeSelf));
			Host.Press(meter.m_FacilityDecoIcon[i].transform);
			ObjectManager sub = null;
			Assert.True(Host.RunUntil(() => (sub = subs.FirstOrDefault(s => Vector2.Distance(camera.position, s.transform.position + Vector3.up * 3f) < 0.5f)) != null, 1200), "camera at " + camera.position + " subs " + string.Join(",", subs.Select(s => s.transform.position)));
			seen.Add(sub);
		}
		Assert.Equal(3, seen.Count);
		// The meter's ruby button and the ruby dialog's OK make its product at once (for ruby the server takes), which a further
		// tap collects, with its experience
		FarmTests.Tap(main);
		Assert.True(meter.gameObject.activeSelf && meter.m_FacilityDecoMain == main, "no meter" + IslandFixture.Log);
		int ruby = AddGold(20);
		Host.Press(meter.m_ShortageButton.transform);
		var skip = UIController.GetDialog<DialogBase>("DialogUseRuby");
		Assert.True(Host.RunUntil(() => skip.GetState() == PanelState.OPENED, 90), "no ruby dialog" + IslandFixture.Log);
		Host.Press(skip.GetComponentsInChildren<ButtonManager>().First(b => b.name == "ButtonOK" && b.gameObject.activeInHierarchy).transform);
		Assert.True(Host.RunUntil(() => main.GetCompletionItemCount() == 1, 120), "not made" + IslandFixture.Log);
		// (the game spends them on the server once the product is made: the server is asked until its spend has landed)
		Assert.True(Enumerable.Range(0, 10).Any(i => AddGold(0) < ruby));
		Assert.True(Host.RunUntil(Idle, 150), "not idle" + IslandFixture.Log);
		int cookies = PlayerController.GetItemCount(ItemList.COOKIE), exp = PlayerController.GetExperience();
		FarmTests.Tap(main);
		Assert.Equal(cookies + 1, PlayerController.GetItemCount(ItemList.COOKIE));
		Assert.Equal(0, main.GetCompletionItemCount());
		Assert.True(PlayerController.GetExperience() > exp);
		NoExceptions();
	}

	// ---- expand land: the bridge's sign asks its price; once its time is done its field is open and saved
	[Fact]
	public void ExpandingLandCostsItsPriceAndTheFieldIsKeptInTheSave()
	{
		// The bridge, else the staircase or the beach (what is still closed).
		var firstMap = MapController.sInstance.GetFirstMapManager();
		var sign = new[] { firstMap.GetBrokenBridge(), firstMap.GetBrokenStaircase(), firstMap.GetBrokenSandyBeach() }.First(s => s.GetNextExtendId() >= 0);
		var field = MapController.sInstance.GetNearCoord(sign.transform.position);
		int id = sign.GetNextExtendId();
		Assert.True(id >= 0);
		PlayerController.SetMoney(sign.GetPrice() + 500);
		Assert.True(Host.RunUntil(Idle, 150), "not idle" + IslandFixture.Log);
		Host.Press(sign.transform);
		Assert.True(Host.RunUntil(() => IsOpen("DialogExtendField"), 60), "no extend dialog" + IslandFixture.Log);
		Host.Press(Dialog("DialogExtendField").transform.Find("ConsumeButton"));
		Assert.Equal(500, PlayerController.GetMoney());
		Assert.True(sign.m_IsExtending);
		Assert.True(Host.RunUntil(() => ExtendFieldManager.IsExtendNum(id), sign.GetExtendTime() * 30 + 60));
		Assert.True(MapController.sInstance.GetMapGrid(field).m_IsExtended);
		GameController.SaveAll();
		Assert.Contains(id, SaveDataManager.GetSaveData().m_firstIslandData.map.extend_area);
		NoExceptions();
	}

	// ---- trees and rocks: a tapped tree shows the axe; dragged onto it, the axe is spent and a cat fells it, freeing its cell
	// and raising the experience
	[Fact]
	public void AnAxeDraggedOntoATreeIsSpentAndTheTreeIsFelled()
	{
		// The tree nearest the view that the camera's ray through it meets first (nothing in front, not on its edge, no critter
		// behind: a critter takes the press wherever it stands under the point).
		var camera = GameCamera.Get();
		var tree = UnityEngine.Object.FindObjectsOfType<ObstacleTreeManager>().OrderBy(t => ((Vector2)(t.transform.position - camera.transform.position)).sqrMagnitude)
			.First(t => { var hits = Physics.RaycastAll(camera.ScreenPointToRay(camera.WorldToScreenPoint(t.transform.position))); return hits.OrderBy(h => h.distance).Select(h => h.transform).FirstOrDefault() == t.transform && !hits.Any(h => h.transform.tag == "FieldAnimal"); });
		var coord = tree.GetComponent<ObjectManager>().m_Coord;
		// The tree tapped, the pop-up's axe pressed, moved over the tree, released.
		Action dragged = () =>
		{
			Assert.True(Host.RunUntil(Idle, 150));
			Host.Press(tree.transform);
			var ax = UIController.sInstance.m_AXPopUp.transform.Find("AX");
			Assert.True(ax.gameObject.activeInHierarchy);
			EngineLoop.FeedMouse(UICamera.Get().WorldToScreenPoint(ax.position), true, false);
			Host.RunFrames(2);
			EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(tree.transform.position), true, false);
			Host.RunFrames(3);
			EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(tree.transform.position), false, false);
			Host.RunFrames(2);
		};
		// With no axe, the caution offers the missing ones for their ruby price.
		PlayerController.AddItemCount(ItemList.AX, -PlayerController.GetItemCount(ItemList.AX));
		dragged();
		Assert.True(Host.RunUntil(() => IsOpen("DialogCaution"), 60), "no caution" + IslandFixture.Log);
		int need = tree.m_NecessaryAxCount;
		Assert.Equal((GameController.GetRubyPrice(ItemList.AX) * need).ToString(), Dialog("DialogCaution").GetComponent<CautionDialog>().m_RubyCountFont.GetComponent<TextMesh>().text);
		Assert.True(GameController.GetRubyPrice(ItemList.AX) > 0);
		Host.Press(Dialog("DialogCaution").transform.Find("CloseButton"));
		PlayerController.AddItemCount(ItemList.AX, need);
		int level = PlayerController.GetLevel(), exp = PlayerController.GetExperience();
		dragged();
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.AX));
		Assert.True(Host.RunUntil(() => tree == null && MapController.sInstance.GetObject(coord) == null, 900), IslandFixture.Log);
		// (its stars bring the experience of a felled tree)
		Assert.True(PlayerController.GetLevel() > level || PlayerController.GetExperience() > exp, "experience " + exp + " -> " + PlayerController.GetExperience());
		NoExceptions();
	}

	// ---- star rocks: the star rock crushed with a pickaxe holds the server's present; its tap shows it, the close takes it in
	[Fact]
	public void AStarRocksPresentIsTheServersAndItsDialogShowsIt()
	{
		var rock = GameController.sInstance.m_StarRockBox.GetComponentsInChildren<RockManager>().First(r => r.m_IsNetworkPresent);
		if (!rock.m_IsBroken)
		{
			PlayerController.AddItemCount(ItemList.PICKAX, 1);
			Assert.True(Host.RunUntil(Idle, 150));
			Host.Press(rock.transform);
			var pickax = UIController.sInstance.m_PickaxPopUp.transform.Find("PICKAX");
			Assert.True(pickax.gameObject.activeInHierarchy);
			EngineLoop.FeedMouse(UICamera.Get().WorldToScreenPoint(pickax.position), true, false);
			Host.RunFrames(2);
			EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(rock.transform.position), true, false);
			Host.RunFrames(3);
			EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(rock.transform.position), false, false);
			Host.RunFrames(2);
			Assert.True(Host.RunUntil(() => rock.m_IsBroken, 900), "not crushed " + rock.GetState() + IslandFixture.Log);
		}
		int ruby = PlayerController.GetRuby();
		Host.Press(rock.m_NetworkItem.transform);
		Assert.True(Host.RunUntil(() => IsOpen("DialogRockStarItem"), 120), "no present" + IslandFixture.Log);
		int count = int.Parse(Dialog("DialogRockStarItem").GetComponent<RockStarItemDialog>().m_ItemCountFont.GetComponent<TextMesh>().text);
		Assert.True(count > 0);
		Host.Press(Dialog("DialogRockStarItem").transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => PlayerController.GetRuby() == ruby + count && rock == null, 300), "ruby " + PlayerController.GetRuby() + IslandFixture.Log);

		// The star rocks' clock runs from then: after the server's interval (hours) away, back in the game, one comes back.
		var box = GameController.sInstance.m_StarRockBox.transform;
		int rocks = box.childCount;
		Assert.True(GameController.GetStarRockTime() > 0);
		GameController.SetStarRockTime(GameController.GetStarRockTime() - TimeSpan.FromHours(GameController.sInstance.ROCKSTAR_RESPAWN_TIME).Ticks);
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(Host.RunUntil(() => box.childCount == rocks + 1, 150), "no star rock came back" + IslandFixture.Log);

		// The goddess statue tapped ten times calls down another.
		var statue = UnityEngine.Object.FindObjectOfType<RockStarGenerator>();
		Assert.True(Host.RunUntil(Idle, 150));
		for (int i = 0; i < 10; i++) Host.Press(statue.transform);
		Assert.True(Host.RunUntil(() => box.childCount == rocks + 2 && TouchController.m_TouchableFlag, 600), "no star rock from the statue" + IslandFixture.Log);
		NoExceptions();
	}

	// ---- switch island: the tram is repaired for its price, rides to island 2 and back; the save keeps the map
	[Fact]
	public void SwitchingIslandsLoadsTheOtherMapAndKeepsItInTheSave()
	{
		int level = PlayerController.GetLevel();
		try
		{
			RepairedTram();
			Ride(MapController.sInstance.GetTramObject());
			Assert.True(PlayerController.sInstance.IsSecondMap());
			Assert.Equal(MAP_TYPE.SECOND_MAP, SaveDataManager.GetSaveData().m_commonData.user.curMap);
			Ride(MapController.sInstance.GetTramObject());
			Assert.True(PlayerController.sInstance.IsFirstMap());
			Assert.Equal(MAP_TYPE.FIRST_MAP, SaveDataManager.GetSaveData().m_commonData.user.curMap);
			Assert.True(MapController.sInstance.GetTramObject().HasExtended());
			Assert.NotNull(SaveDataManager.GetSaveData().m_secondIslandData);
		}
		// The level the other tests found, even where a ride fails.
		finally { PlayerController.SetLevel(level); }
	}

	// ---- expand land on island 2: a bush next to open ground asks its price; paid, its clearing starts, kept in the save
	[Fact]
	public void ABushOnTheSecondIslandIsClearedForItsPrice()
	{
		int level = PlayerController.GetLevel();
		try
		{
			RepairedTram();
			Ride(MapController.sInstance.GetTramObject());
			var bush = UnityEngine.Object.FindObjectsOfType<ExtendAreaObject>().First(b => b.CanExtend() == ExtendAreaObject.Type.Enable);
			PlayerController.SetMoney(30000000);
			Assert.True(Host.RunUntil(Idle, 150));
			// The player taps its ground where nothing else stands (the touch code leaves the ground to what stands on it, and a
			// critter, tagged FieldAnimal, takes the press wherever it stands under the point).
			var ground = bush.transform.Find("BushCollider").GetComponent<Collider>();
			var camera = GameCamera.Get();
			GameCamera.InstantMove(new Vector3(ground.bounds.center.x, ground.bounds.center.y, camera.transform.position.z));
			Host.RunFrames(1);
			var b = ground.bounds;
			var spot = Enumerable.Range(0, 64).Select(i => camera.WorldToScreenPoint(new Vector3(b.min.x + b.size.x * (i % 8 + 0.5f) / 8f, b.min.y + b.size.y * (i / 8 + 0.5f) / 8f, b.center.z)))
				.FirstOrDefault(p => Physics.RaycastAll(camera.ScreenPointToRay(p)).All(h => !(h.collider is MeshCollider) && h.transform.tag != "FieldAnimal"));
			Assert.True(spot != Vector3.zero, "no bare ground on the bush");
			EngineLoop.FeedMouse(spot, true, false);
			Host.RunFrames(1);
			EngineLoop.FeedMouse(spot, false, false);
			Host.RunFrames(1);
			Assert.True(Host.RunUntil(() => IsOpen("DialogExtendField2"), 60), "no extend dialog" + IslandFixture.Log);
			int price = int.Parse(Dialog("DialogExtendField2").transform.Find("PriceFont").GetComponent<TextMesh>().text.Replace(",", ""));
			Host.Press(Dialog("DialogExtendField2").transform.Find("ConsumeButton"));
			Assert.True(price > 0);
			Assert.Equal(30000000 - price, PlayerController.GetMoney());
			Assert.True(bush.IsExtending());
			GameController.SaveAll();
			var saved = SaveDataManager.GetSaveData().m_secondIslandData.map;
			Assert.Equal(bush.GetExtendStartTime().ToString(), saved.extend_time[saved.extend_area.IndexOf(bush.GetID())]);
			Ride(MapController.sInstance.GetTramObject());
		}
		finally { PlayerController.SetLevel(level); }
		NoExceptions();
	}

	// The tram to island 2, repaired for the price its dialog shows where it is still broken (at the level it opens).
	internal static void RepairedTram()
	{
		LevelUp(Island2Settings.TRAM_UNLOCK_LEVEL - PlayerController.GetLevel());
		var tram = MapController.sInstance.GetTramObject();
		if (!tram.HasExtended())
		{
			PlayerController.SetMoney(100000);
			Host.Press(tram.transform);
			Assert.True(Host.RunUntil(() => IsOpen("DialogRepairTram"), 60), "no repair dialog" + IslandFixture.Log);
			// The price the dialog shows is what the repair takes.
			int price = int.Parse(Dialog("DialogRepairTram").GetComponent<ExtendBuildingDialog>().m_PriceFont.GetComponent<TextMesh>().text.Replace(",", ""));
			Host.Press(Dialog("DialogRepairTram").transform.Find("ConsumeButton"));
			Assert.True(price > 0);
			Assert.Equal(100000 - price, PlayerController.GetMoney());
			Assert.True(Host.RunUntil(() => tram.HasExtended(), 150));
		}
	}

	internal static void Ride(TramController tram)
	{
		var old = GameController.sInstance;
		Assert.True(Host.RunUntil(Idle, 150), "not idle" + IslandFixture.Log);
		Host.Press(tram.transform);
		Assert.True(Host.RunUntil(() => Host.OnIsland && GameController.sInstance != old && SaveDataManager.LoadFinishFlag, 900), IslandFixture.Log);
		Host.RunFrames(10);
	}
}
