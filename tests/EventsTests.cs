using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Event buildings, point, score and collection events and the tutorials, on the shared island.</summary>
[Collection("Island")]
public class EventsTests
{
	readonly IslandFixture m_Island;

	public EventsTests(IslandFixture island) { m_Island = island; }

	// ---- event buildings

	// The island idle: no dialog in front, touches taken, nothing in the player's hands.
	static bool Idle() { return Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag && !TouchController.IsMovingMode(); }

	static void Drag(Camera from, Vector3 start, Vector3 end)
	{
		EngineLoop.FeedMouse(from.WorldToScreenPoint(start), true, false);
		Host.RunFrames(2);
		EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(end), true, false);
		Host.RunFrames(3);
		EngineLoop.FeedMouse(GameCamera.Get().WorldToScreenPoint(end), false, false);
		Host.RunFrames(2);
	}

	// A point of the object's box that the game camera sees first (nothing stands in front of it there): where the player
	// touches it.
	static Vector3 Shown(Component item)
	{
		var camera = GameCamera.Get();
		var box = item.GetComponent<BoxCollider>();
		return Enumerable.Range(0, 45).Select(i => item.transform.TransformPoint(box.center + Vector3.Scale(box.size, new Vector3((i % 9 - 4) / 9f, (i / 9 - 2) / 5f, 0f)))).First(p =>
		{
			RaycastHit hit;
			return Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(p)), out hit) && hit.transform == item.transform;
		});
	}

	// The player's tap on the island (or, seen by another camera, the UI) at a point (as Host.Press taps an object's middle).
	static void Tap(Vector3 at, Camera camera = null)
	{
		Vector3 point = (camera ?? GameCamera.Get()).WorldToScreenPoint(at);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(1);
	}

	// A point inside the screen (where the finger can carry an object to without the view moving on).
	static bool OnScreen(Vector3 at)
	{
		Vector3 point = GameCamera.Get().WorldToScreenPoint(at);
		return point.x > Screen.width * 0.1f && point.x < Screen.width * 0.9f && point.y > Screen.height * 0.1f && point.y < Screen.height * 0.9f;
	}

	// The player slides the island along by dx screen points (the view follows the finger back).
	// (in equal strokes of at most 400 points, slow and held still before the finger lifts, so the view does not glide on;
	// a short last stroke would be a long press that lifts what lies under the finger)
	// (a slide up or down by dy is made right of the middle)
	static void Slide(float dx, float dy = 0f)
	{
		var d = new Vector2(dx, dy);
		int strokes = d.magnitude > 0.5f ? Mathf.CeilToInt(d.magnitude / 400f) : 0;
		var middle = dy == 0f ? new Vector2(568f, 600f) : new Vector2(868f, 320f);
		for (int s = 0; s < strokes; s++)
		{
			Vector2 stroke = d / strokes;
			for (int i = 0; i <= 16; i++) { EngineLoop.FeedMouse(middle + (i / 16f - 0.5f) * stroke, true, false); Host.RunFrames(1); }
			Host.RunFrames(5);
			EngineLoop.FeedMouse(middle + stroke / 2f, false, false);
			Host.RunFrames(2);
		}
		Host.RunFrames(30);
	}

	// The open cells where the game lets an object of this edge stand: its nearest point is the cell's own and the cells
	// under it are free.
	static IEnumerable<MapGridController> Free(int edge, ObjectManager self)
	{
		var map = MapController.sInstance;
		Vector2Int near;
		return map.GetAllGridCoords().Select(c => map.GetMapGrid(c)).Where(g => TouchController.sInstance.CheckNearPoint(g.m_MapPoint, out near) == g.m_MapPoint && near == g.m_Coord && map.IsSpaced(g.m_Coord, edge, self));
	}

	// An event house, an event's present waiting in the box, placed from the shop's event shelf: the player slides the island
	// along to the open ground farthest from the view (away from the other tests' taps), scrolls the shelves to it, the
	// merchant's button takes it out, the player drags it to the open cell there and sets it down, and stays there to tap it.
	static ObjectManager PlaceFromBox(ItemList item)
	{
		PlayerController.AddBoxItemList(item, 1);
		return PlaceFromShop(item);
	}

	// The same from the shop's shelf, bought (the merchant's button buys it, the decide button pays its price).
	static ObjectManager PlaceFromShop(ItemList item)
	{
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		Assert.True(Host.RunUntil(Idle, 300));
		Vector3 view = GameCamera.Get().transform.position;
		var target = Free(1, null).Where(g => OnScreen(new Vector3(view.x, g.m_MapPoint.y, 0f))).OrderByDescending(g => Vector2.Distance(g.m_MapPoint, view)).First();
		float dx = Screen.width / 2f - GameCamera.Get().WorldToScreenPoint(target.m_MapPoint).x;
		Slide(dx);
		// (and up or down until it stands a little above the middle, so that the move assist's buttons under it show too)
		Slide(0f, Screen.height * 0.6f - GameCamera.Get().WorldToScreenPoint(target.m_MapPoint).y);
		Host.Press(GameObject.Find("UI/DefaultUI/SHOP").transform);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<ShopDialog>() != null && Object.FindObjectOfType<ShopDialog>().GetState() == PanelState.OPENED, 150), "shop " + Singleton<DialogManager>.I.ForefrontPanel);
		var akindo = OrdersTests.PressFor<ShopAkindoDialog>(OrdersTests.Shelved(Object.FindObjectOfType<ShopDialog>(), item).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		Host.Press(akindo.m_BuyButton.transform);
		Assert.True(Host.RunUntil(() => TouchController.IsMovingMode() && Singleton<DialogManager>.I.ForefrontPanel == null, 90));
		var house = ObjectMoveAssistButtons.sInstance.TargetObject;
		var far = Free(house.EdgeLength(), house).Where(g => OnScreen(g.m_MapPoint)).OrderBy(g => Vector2.Distance(g.m_MapPoint, target.m_MapPoint)).First();
		Drag(GameCamera.Get(), Shown(house), (Vector3)far.m_MapPoint);
		Assert.Equal(far.m_Coord, house.m_Coord);
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 30));
		Assert.Same(house, MapController.sInstance.GetObject(far.m_Coord));
		return house;
	}

	[Fact]
	public void ARascalHouseBreedsTheDraggedFeedAndItsGrownRewardScoresTheEventsPoints()
	{
		int boxed = PlayerController.GetCountInBox(ItemList.RASCALEVENTHOUSE), exceptions = Host.Exceptions;
		var breed = PlaceFromBox(ItemList.RASCALEVENTHOUSE).GetComponent<EventBreedManager>();
		Assert.Equal(boxed, PlayerController.GetCountInBox(ItemList.RASCALEVENTHOUSE));
		Assert.True(breed.IsBreedable());
		PlayerController.SetItemCount(ItemList.CORN, 2);

		// The house's tap opens the feed pop-up; the corn dragged onto the house starts the breed.
		var house = breed.GetComponent<ObjectManager>();
		Tap(Shown(house));
		var popUp = UIController.sInstance.m_EventBreedPopUp;
		Assert.True(popUp.gameObject.activeSelf);
		Drag(UICamera.Get(), popUp.m_ItemBox.Find("CORN").position, Shown(house));
		Assert.True(breed.IsBreeding());
		Assert.False(popUp.gameObject.activeSelf);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.CORN));

		// The tap on the house at work shows its meter; its ruby button's skip, paid on the server, grows the feed at once.
		int ruby = -1;
		new Drarivan.Models.Apis.AddGold { itemCount = 50 }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300), "gold");
		Tap(Shown(house));
		var meter = UIController.sInstance.m_GrowMeter;
		Assert.True(meter.gameObject.activeSelf);
		Host.Press(meter.m_ShortageButton.transform);
		UseRubyDialog skip = null;
		Assert.True(Host.RunUntil(() => (skip = Object.FindObjectOfType<UseRubyDialog>()) != null && skip.GetState() == PanelState.OPENED, 90), "front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.Press(skip.transform.Find("NormalButtonList/ButtonOK"));
		Assert.True(Host.RunUntil(() => breed.HasCompletionItem(), 300), IslandFixture.Log);
		Assert.True(PlayerController.GetRuby() < ruby);
		// Grown, the tap collects the rascal item; its points go to the server and come back as the total.
		int items = PlayerController.GetItemCount(ItemList.RASCALEVENTITEM1), points = ScoreEventPrefsAccessor.GetTotalPoint(1);
		Tap(Shown(house));
		Assert.Equal(items + 1, PlayerController.GetItemCount(ItemList.RASCALEVENTITEM1));
		Assert.True(Host.RunUntil(() => ScoreEventPrefsAccessor.GetTotalPoint(1) == points + 5 && ScoreEventPrefsAccessor.GetItemCount(1, (int)ItemList.RASCALEVENTITEM1) == 0, 150));
		Assert.False(breed.IsBreeding());
		Assert.True(Host.RunUntil(Idle, 300));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// The server's upgrade event: its first step turns the first pumpkin into the second for 2 corn after a second.
	[Fact]
	public void AnUpgradeStartedFromItsPopUpAndCollectedWhenDoneTurnsTheBuildingIntoItsNextStep()
	{
		int exceptions = Host.Exceptions;
		var building = PlaceFromBox(ItemList.UPGRADE_HW17PUMPKIN_1);
		var upgrade = building.GetComponent<UpgradeEventManager>();
		Vector2Int coord = building.m_Coord;
		PlayerController.SetItemCount(ItemList.CORN, 1);

		// The tap shows the event's steps; the press on the building's own step starts it for its corn, on the server too.
		// With 1 corn it starts nothing: the caution shows the corn the step asks.
		Tap(Shown(building));
		var popUp = UIController.sInstance.m_UpgradeEventPopUpHelper;
		Assert.True(popUp.gameObject.activeSelf);
		Host.Press(popUp.m_ItemBox.GetComponentsInChildren<BoxCollider>().Single(c => c.enabled).transform);
		var caution = UIController.GetDialog<CautionDialog>("DialogCaution");
		Assert.True(Host.RunUntil(() => caution.GetState() == PanelState.OPENED, 90), IslandFixture.Log);
		Assert.False(upgrade.IsUpgrading());
		Assert.Equal("2", caution.m_FacilityMaterialItems.Find("Item_0/CounterBorder/CounterText").GetComponent<TextMesh>().text);
		Host.Press(caution.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 90));
		PlayerController.SetItemCount(ItemList.CORN, 5);
		if (!popUp.gameObject.activeSelf) Tap(Shown(building));
		Host.Press(popUp.m_ItemBox.GetComponentsInChildren<BoxCollider>().Single(c => c.enabled).transform);
		Assert.True(Host.RunUntil(() => upgrade.IsUpgrading(), 120), IslandFixture.Log);
		Assert.False(popUp.gameObject.activeSelf);
		Assert.Equal(3, PlayerController.GetItemCount(ItemList.CORN));

		// Its time up, the tap collects it once the server agrees: the next step's building stands in its place.
		Assert.True(Host.RunUntil(() => upgrade.IsUpgradable(), 600));
		Tap(Shown(building));
		Assert.True(Host.RunUntil(() => building == null, 120), IslandFixture.Log);
		Assert.Equal(ItemList.UPGRADE_HW17PUMPKIN_2, MapController.sInstance.GetObject(coord).m_Item);
		Assert.True(Host.RunUntil(Idle, 300));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- the event facility: the server's event facility makes the item chosen on its panel from its corn; a ticket
	// bought for ruby and used on the item in work makes it a fever item, which comes out twice; a tap collects an item's points.
	[Fact]
	public void AnEventFacilityMakesTheChosenItemAndATicketBoughtForItMakesItTwice()
	{
		int exceptions = Host.Exceptions;
		var shop = PlaceFromBox(ItemList.LAWSONSHOP);
		var facility = shop.GetComponent<EventFacilityManager>();
		PlayerController.SetItemCount(ItemList.CORN, 3);
		PlayerController.SetItemCount(ItemList.WELSATEC_TICKET, 0);
		int ruby = -1;
		new Drarivan.Models.Apis.AddGold { itemCount = 5 }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300), "gold");

		Tap(Shown(shop));
		Assert.True(Host.RunUntil(() => EventFacilityUI.isActive(), 60), IslandFixture.Log);
		var panel = EventFacilityUI.sInstance;
		Host.Press(panel.m_MenuItemButton[0].transform.Find("Button_0"));
		Assert.Equal(ItemList.LAWSONNYANKOTILE1, panel.m_TargetItem);
		Host.Press(panel.m_CookButton.transform);
		Assert.True(Host.RunUntil(() => facility.IsCreating(), 60), IslandFixture.Log);
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.CORN));
		Assert.False(facility.IsCreatingFever());

		Host.Press(panel.transform.Find("Ticket"));
		UseEventFacilityTicketDialog use = null;
		Assert.True(Host.RunUntil(() => (use = Object.FindObjectOfType<UseEventFacilityTicketDialog>()) != null && use.GetState() == PanelState.OPENED, 90), "front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		// (no ticket held: the offer goes on to buy one for its 5 ruby, taken on the server)
		Host.Press(use.transform.Find("ButtonOK"));
		BuyEventFacilityTicketDialog buy = null;
		Assert.True(Host.RunUntil(() => (buy = Object.FindObjectOfType<BuyEventFacilityTicketDialog>()) != null && buy.GetState() == PanelState.OPENED, 90), "front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.Press(buy.transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => facility.IsCreatingFever(), 300), IslandFixture.Log);
		Assert.Equal(ruby - 5, PlayerController.GetRuby());
		Assert.True(Host.RunUntil(() => facility.GetCompletionItemList().Count == 2, 1500), IslandFixture.Log);
		Assert.True(Host.RunUntil(Idle, 300));

		// A tap on it collects a finished item: its points go to the event's point item, which the HUD's counter counts.
		int points = PlayerController.GetItemCount(ItemList.WELSATEC_POINT);
		Tap(Shown(shop));
		Assert.Equal(points + 5, PlayerController.GetItemCount(ItemList.WELSATEC_POINT));
		Assert.Single(facility.GetCompletionItemList());
		var counter = GameObject.Find("UI/DefaultUI/EventFacilityPoint/Objects/Count").GetComponent<TextMeshHelper>();
		Assert.True(Host.RunUntil(() => counter.text == Util.Number2StringComma(points + 5), 150), counter.text + IslandFixture.Log);
		Assert.True(Host.RunUntil(Idle, 300));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- the puzzle: the easel's book opens the dictionary; the pieces held beyond those put go into the puzzle.
	static int PiecesPut(int puzzle)
	{
		var put = SaveDataManager.GetSaveData().m_commonData.puzzleData.puzzleList.FirstOrDefault(p => p.id == puzzle);
		return put == null ? 0 : Enumerable.Range(0, 24).Count(i => new Bits(put.pieces)[i]);
	}

	[Fact]
	public void ATapOnTheEaselsBookOpensThePuzzleDictionaryWhichPutsInThePiecesTheUserHolds()
	{
		int exceptions = Host.Exceptions;
		// (bought and placed, on a save whose frame is still its first)
		var easel = PlaceFromShop(ItemList.EASEL_WOOD);
		int put = PiecesPut(1);
		PlayerController.SetItemCount(ItemList.VALENTINE17EVENTITEM1, put + 2);

		Tap(Shown(easel.transform.Find("Book")));
		PuzzleDictionaryDialog dictionary = null;
		Assert.True(Host.RunUntil(() => (dictionary = Object.FindObjectOfType<PuzzleDictionaryDialog>()) != null && dictionary.GetComponentInChildren<PuzzleDictionaryIcon>() != null, 120), "front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal((put + 2).ToString(), dictionary.GetComponentInChildren<PuzzleDictionaryIcon>().transform.Find("pieceCountText").GetComponent<TextMeshHelper>().text);
		// (the dictionary opens the puzzle with new pieces by itself and puts them in, one by one)
		Assert.True(Host.RunUntil(() => PiecesPut(1) == put + 2, 600), IslandFixture.Log);
		var detail = dictionary.GetComponentInChildren<PuzzleDictionaryDetail>();
		Assert.True(Host.RunUntil(() => !detail.IsBlocking(), 300));
		Host.Press(detail.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !detail.gameObject.activeInHierarchy, 120));
		// A press on puzzle 2's icon opens its detail (its event not running, bonus pieces buy its pieces, 3 for 1): with 2 the
		// use-one button opens the caution of their shortage; with 3 its yes/no, whose yes trades them for a piece, put in.
		int put2 = PiecesPut(2);
		Host.Press(dictionary.GetComponentsInChildren<PuzzleDictionaryIcon>().First(i => i.GetID() == 2).transform);
		Assert.True(Host.RunUntil(() => detail.gameObject.activeInHierarchy, 120));
		// (an unfinished picture shows its hint, not a comment; a finished one its comment alone)
		System.Func<string, bool> shown = text => detail.GetComponentsInChildren<TextMeshHelper>(true).First(t => t.name == text).gameObject.activeInHierarchy;
		Assert.True(shown("helpGetText") && !shown("commentText"));
		var useOne = detail.transform.Find("IncompleteUI/UseBonusPieceButton");
		PlayerController.SetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE, 2);
		var caution = Open<CautionDialog>(useOne, "DialogCaution");
		// (the hint of the bonus piece: its key shown, each _ a line break)
		Assert.Equal("SHORTAGE_EXCHANGE_PIECE_HINT", caution.m_HintText.text.Replace("\r\n", "_"));
		Host.Press(caution.transform.Find("CloseButton"));
		PlayerController.SetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE, 3);
		Host.Press(Open<YesNoDialog>(useOne, "DialogYesNoText").transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => PiecesPut(2) == put2 + 1 && !detail.IsBlocking(), 300), IslandFixture.Log);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE));
		// The use-all button's yes buys every missing piece (3 bonus pieces each): the picture is finished; its photo zooms in
		// and out, and the finished picture is hung on the easel.
		PlayerController.SetItemCount(ItemList.PUZZLE_EXCHANGE_PIECE, 3 * (23 - put2));
		Host.Press(Open<YesNoDialog>(detail.transform.Find("IncompleteUI/UseBonusPieceAllButton"), "DialogYesNoText").transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => PiecesPut(2) == 24 && !detail.IsBlocking(), 900), IslandFixture.Log);
		Assert.True(shown("commentText") && !shown("helpGetText"));
		var photo = detail.transform.Find("PhotoRoot");
		Host.Press(photo.Find("PhotoCollider"));
		Assert.Equal(2.4f, photo.localScale.x, 3);
		Host.Press(photo.Find("PhotoCollider"));
		Assert.Equal(0.8f, photo.localScale.x, 3);
		Host.Press(detail.transform.Find("CompleteUI/SetPictureButton"));
		Assert.True(Host.RunUntil(() => !detail.gameObject.activeInHierarchy, 120));
		Assert.True(easel.transform.Find("Picture").gameObject.activeSelf);
		Assert.Equal((int)ItemList.VALENTINE17EVENTREWARD, SaveDataManager.GetSaveData().m_commonData.puzzleData.selectedPuzzle);
		// The easel button shows the frames held, the placed wood one checked (the save's first frame); the select button applies
		// the frame picked.
		Host.Press(dictionary.transform.Find("EaselButton"));
		var frame = dictionary.GetComponentInChildren<EaselIcon>();
		Assert.True(frame != null && frame.ItemID == ItemList.EASEL_WOOD && frame.transform.Find("checkIcon").gameObject.activeSelf, IslandFixture.Log);
		Host.Press(frame.transform.Find("Unlocked/Button"));
		Host.Press(dictionary.transform.Find("EaselView/SelectButton"));
		Assert.True(Host.RunUntil(() => !frame.gameObject.activeInHierarchy, 60) && SaveDataManager.GetSaveData().m_commonData.puzzleData.selectedEasel == (int)ItemList.EASEL_WOOD);
		// (the hint button shows the hint window, the close button closes it)
		Host.Press(dictionary.transform.Find("HintButton"));
		Assert.True(dictionary.transform.Find("HintDialog").gameObject.activeSelf);
		Host.Press(dictionary.transform.Find("CloseButton"));
		Host.Press(dictionary.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- event currency and score events

	[Fact]
	public void EventCurrencyIsSpentOnlyWhenHeldAndTheScoreEventCountsOnlyItsOwnItems()
	{
		int held = EventController.GetEventCurrency(7);
		EventController.AddEventCurrency(7, 5);
		Assert.Equal(held + 5, EventController.GetEventCurrency(7));
		Assert.True(EventController.HasEventCurrency(7, -(held + 5)));
		Assert.False(EventController.HasEventCurrency(7, -(held + 6)));
		EventController.AddEventCurrency(7, -3);
		Assert.Equal(held + 2, EventController.GetEventCurrency(7));

		// The server's score event 1 gives its rascal items 5 and 10 points; corn is none of its items.
		int total = ScoreEventPrefsAccessor.GetTotalPoint(1);
		ScoreEventUtil.AddItemGetCount(ItemList.RASCALEVENTITEM2, 2);
		ScoreEventUtil.AddItemGetCount(ItemList.CORN, 2);
		Assert.Equal(total + 20, ScoreEventPrefsAccessor.GetTotalPoint(1));
	}

	// The player presses the button until the dialog it opens is in front (a press in a busy frame is dropped), opened.
	static T Open<T>(Transform button, string dialog) where T : Component
	{
		System.Func<bool> front = () => Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == dialog;
		for (int i = 0; i < 3 && !front(); i++) { Host.Press(button); Host.RunUntil(front, 60); }
		Assert.True(front() && Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED, 90), dialog + " not opened by " + button.name + ", in front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		return Singleton<DialogManager>.I.ForefrontPanel.GetComponent<T>();
	}

	// The player serves the order of a customer waiting at the shop: the HUD's order list, the card's OK, each asked item
	// pressed into the basket until the order pays; then waits until the order dialog has closed.
	static void ServeOrder()
	{
		Assert.True(Host.RunUntil(() => Idle() && ShopLineManager.sInstance.m_VisitCats.Any(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP), 3000), IslandFixture.Log);
		var list = Open<OrderLineDialog>(GameObject.Find("UI/DefaultUI/OrderLine").transform, "DialogOrderLine");
		var card = list.m_Island1List[ShopLineManager.sInstance.m_VisitCats.FindIndex(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP)];
		var order = Open<ShopOrderDialog>(card.GetComponentsInChildren<ButtonManager>(true).First(b => b.name == "ButtonOK").transform, "DialogShopOrder");
		long money = PlayerController.GetMoney();
		var slots = order.m_ShopItemCount.Where(c => c.transform.parent.gameObject.activeSelf).ToList();
		for (int i = 0; i < 12 && PlayerController.GetMoney() == money; i++)
			foreach (var slot in slots) Host.Press(slot.transform);
		Assert.True(Host.RunUntil(() => PlayerController.GetMoney() > money, 300), "the order did not pay" + IslandFixture.Log);
		Assert.True(Host.RunUntil(Idle, 600), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
	}

	// ---- event currency: during the order reward event an island-1 order asking for a carrot gives the event's currency
	// as its special reward (event 2's, held as an item); the shop's event item priced in it is refused with the caution
	// while too little is held, and with enough it is bought and placed, which takes its price.
	// (The order present event shows on the HUD's order line; the item get count event counts the currency got, and the
	// server's present for its first target reaches the present box; the order count event counts the carrots asked, sent
	// with the next news.)
	[Fact]
	public void TheEventsCurrencyIsEarnedByOrdersAndSpentOnTheShopsEventItem()
	{
		int exceptions = Host.Exceptions;
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		// (an order gives a special reward from shop level 1: the player buys the shop's first extension on its shelf, for coins)
		if (ShopLevelController.GetShopLevel() < 1)
		{
			Assert.True(Host.RunUntil(Idle, 300), "in front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
			int level = ShopLevelController.GetShopLevel(), fee = GameController.GetCoinPrice(ItemList.EXTENDSHOP);
			PlayerController.SetMoney(fee + 100);
			Host.Press(GameObject.Find("UI/DefaultUI/SHOP").transform);
			Assert.True(Host.RunUntil(() => Object.FindObjectOfType<ShopDialog>() != null && Object.FindObjectOfType<ShopDialog>().GetState() == PanelState.OPENED, 150), "shop " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
			var extend = OrdersTests.PressFor<ShopAkindoDialog>(OrdersTests.Shelved(Object.FindObjectOfType<ShopDialog>(), ItemList.EXTENDSHOP).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
			Host.Press(extend.m_BuyButton.transform);
			Assert.True(Host.RunUntil(() => ShopLevelController.GetShopLevel() == level + 1 && Idle(), 400), "shop level " + ShopLevelController.GetShopLevel() + " front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
			Assert.True(fee > 0 && PlayerController.GetMoney() == 100);
		}
		PlayerController.AddItemCount(ItemList.WHEAT, 30);
		PlayerController.AddItemCount(ItemList.CARROT, 30);
		PlayerController.SetItemCount(ItemList.PEARFUNASSYI, 0);
		Assert.Equal("order_btnBaseGold", GameObject.Find("UI/DefaultUI/OrderLine").GetComponent<exSprite>().textureName);
		var box = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		System.Func<int> presents = () => box.m_PresentList.list.Count(p => p.type == "product" && p.nm == ((int)ItemList.CORN).ToString());
		Assert.True(Host.RunUntil(() => box.m_PresentList != null, 300));
		int presented = presents();
		int price = GameController.GetEventCurrencyPrice(ItemList.FUNASSYICHAIR);
		for (int i = 0; i < 10 && PlayerController.GetItemCount(ItemList.PEARFUNASSYI) == 0; i++) ServeOrder();
		int held = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
		Assert.True(held > 0 && held < price, "held " + held + IslandFixture.Log);
		Assert.True(Host.RunUntil(() => presents() > presented, 300), IslandFixture.Log);

		// Too little: the merchant's buy shows the caution, and nothing comes into the player's hands.
		Host.Press(GameObject.Find("UI/DefaultUI/SHOP").transform);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<ShopDialog>() != null && Object.FindObjectOfType<ShopDialog>().GetState() == PanelState.OPENED, 150));
		var akindo = Open<ShopAkindoDialog>(OrdersTests.Shelved(Object.FindObjectOfType<ShopDialog>(), ItemList.FUNASSYICHAIR).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		var caution = Open<CautionDialog>(akindo.m_BuyButton.transform, "DialogCaution");
		Assert.False(TouchController.IsMovingMode());
		Host.Press(caution.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == akindo && akindo.GetState() == PanelState.OPENED, 90));
		Host.Press(akindo.m_NotBuyButton.transform);
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel is ShopDialog && Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED, 90));
		Host.Press(Object.FindObjectOfType<ShopDialog>().transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300), "in front " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.Equal(held, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));

		for (int i = 0; i < 10 && PlayerController.GetItemCount(ItemList.PEARFUNASSYI) < price; i++) ServeOrder();
		held = PlayerController.GetItemCount(ItemList.PEARFUNASSYI);
		Assert.True(held >= price, "held " + held);
		var placed = PlaceFromShop(ItemList.FUNASSYICHAIR);
		Assert.Equal(ItemList.FUNASSYICHAIR, placed.m_Item);
		Assert.Equal(held - price, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));

		// The order count event: the carrots the served orders asked for wait until the player opens newer news. The server's
		// calendar comes to the day of the first news not read; back in the game the player closes the day's login bonus, and
		// the news that follows sends the counts: the present of the first count point reaches the box.
		Assert.NotEmpty(OrderCountEventController.I.getSendCountData().OrderCountEventList);
		presented = presents();
		Host.Server.clock = Host.Server.news.Where(n => n.id > PlayerController.GetLatestNewsId()).Min(n => n.date) - System.DateTime.Now.Date;
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Assert.True(Host.RunUntil(() => UIController._GetDialog("DialogLoginBonus").activeSelf, 300), IslandFixture.Log);
		StartTests.Close("DialogLoginBonus");
		Assert.True(Host.RunUntil(() => UIController._GetDialog("DialogNews").activeSelf && presents() > presented, 300), IslandFixture.Log);
		Assert.Empty(OrderCountEventController.I.getSendCountData().OrderCountEventList);
		StartTests.Close("DialogNews");
		Assert.True(Host.RunUntil(Idle, 300), "in front " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- the shop's events: the discount's price on the banana tree's shelf and in the merchant's dialog (the price
	// before and after); the short building event's badge on the bakery, on its shelf and in the merchant's dialog.
	[Fact]
	public void TheShopShowsTheDiscountedPriceAndTheShortBuildingBadge()
	{
		int exceptions = Host.Exceptions;
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		Assert.True(Host.RunUntil(Idle, 300), "in front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.Press(GameObject.Find("UI/DefaultUI/SHOP").transform);
		ShopDialog shop = null;
		Assert.True(Host.RunUntil(() => (shop = Object.FindObjectOfType<ShopDialog>()) != null && shop.GetState() == PanelState.OPENED, 150), IslandFixture.Log);
		var tree = OrdersTests.Shelved(shop, ItemList.BANANATREE);
		// On sale, its shelf shows the sale's price and not its normal price.
		var after = tree.transform.Find("SalePrice.board/SalePrice.priceAfter");
		Assert.Equal("10", after.GetComponent<TextMeshHelper>().text);
		Assert.True(after.gameObject.activeInHierarchy);
		Assert.False(tree.transform.Find("NormalPrice.board/NormalPrice.price").gameObject.activeInHierarchy);
		var akindo = OrdersTests.PressFor<ShopAkindoDialog>(tree.GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		Assert.Equal(GameController.GetItemParam(ItemList.BANANATREE).BuyMoney.ToString(), akindo.transform.Find("SalePrice.parent/SalePrice.priceBefore").GetComponent<TextMeshHelper>().text);
		Assert.Equal("10", akindo.transform.Find("SalePrice.parent/SalePrice.priceAfter").GetComponent<TextMeshHelper>().text);
		Assert.False(akindo.transform.Find("OptionShortBuilding").gameObject.activeSelf);
		Host.Press(akindo.m_NotBuyButton.transform);
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == shop && shop.GetState() == PanelState.OPENED, 90));
		var bakery = OrdersTests.Shelved(shop, ItemList.BAKERY);
		Assert.True(bakery.transform.Find("BuildingOption.shortTime").gameObject.activeSelf);
		akindo = OrdersTests.PressFor<ShopAkindoDialog>(bakery.GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		Assert.True(akindo.transform.Find("OptionShortBuilding").gameObject.activeSelf);
		Host.Press(akindo.m_NotBuyButton.transform);
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == shop && shop.GetState() == PanelState.OPENED, 90));
		Host.Press(shop.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- coin and experience up: an island-1 order asking for azuki beans (the flower bed order, which a new visitor draws
	// at level 40 while none holds it) shows its coins and experience on its card in the events' colour; served, it pays both
	// twice.
	[Fact]
	public void AnOrderForTheCoinAndExperienceUpsBeansPaysTwiceItsCoinsAndExperience()
	{
		int exceptions = Host.Exceptions;
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		int level = PlayerController.GetLevel();
		PlayerController.AddItemCount(ItemList.WHEAT, 10);
		PlayerController.AddItemCount(ItemList.CARROT, 10);
		PlayerController.AddItemCount(ItemList.ADZUKI, 2);
		System.Func<OrderIsland1CatManager, bool> beans = c => GameController.sInstance.m_OrderList.IsFlowerBedOrder(c.m_OrderId);
		long money = 0, shown = 0;
		int exp = 0;
		OrderList.InnerClass order;
		// (the level back once it is served, before the next customer comes)
		PlayerController.SetLevel(40);
		try
		{
			// (where none comes as the line settles, every customer at her place and none about to come, one served makes room)
			var line = ShopLineManager.sInstance;
			Host.RunUntil(() => line.m_VisitCats.Any(beans) || line.m_VisitCats.Count > 0 && line.m_VisitCats.All(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP) && line.m_CatWaitTimeList.All(t => GameController.GetDiffTime(t) < -60), 3000);
			if (!line.m_VisitCats.Any(beans)) ServeOrder();
			Assert.True(Host.RunUntil(() => Idle() && line.m_VisitCats.Any(c => beans(c) && c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP), 3000), IslandFixture.Log);
			order = GameController.sInstance.m_OrderList.Param[line.m_VisitCats.First(beans).m_OrderId];
			var list = OrdersTests.PressFor<OrderLineDialog>(GameObject.Find("UI/DefaultUI/OrderLine").transform, "DialogOrderLine");
			var card = list.m_Island1List.First(c => OrdersTests.Showing(c, order.OrderId));
			Assert.Equal(order.Money.ToString(), card.m_UI.m_Money.text);
			Assert.Equal(ColorTable.ORDERLINE.INCREASE_MONEY, card.m_UI.m_Money.Color);
			Assert.Equal(order.ExperiencePoint.ToString(), card.m_UI.m_Exp.text);
			Assert.Equal(ColorTable.ORDERLINE.INCREASE_EXP, card.m_UI.m_Exp.Color);
			money = PlayerController.GetMoney();
			shown = PlayerController.GetDummyMoney();
			exp = PlayerController.GetExperience();
			var shop = OrdersTests.PressFor<ShopOrderDialog>(OrdersTests.OnCard(card, "ButtonOK"), "DialogShopOrder");
			OrdersTests.HandOver(shop.m_ShopItemCount.Where(s => s.transform.parent.gameObject.activeSelf).Select(s => s.m_Counter).ToList());
			Assert.True(Host.RunUntil(() => PlayerController.GetMoney() > money, 300), "no coins " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		}
		finally
		{
			PlayerController.SetLevel(level);
		}
		// (the events' rate 1 adds the figure once more)
		Assert.Equal(money + 2 * order.Money, PlayerController.GetMoney());
		Assert.Equal(exp + 2 * order.ExperiencePoint, PlayerController.GetExperience());
		// The money shown (the HUD's count) takes the pay as well.
		Assert.True(Host.RunUntil(() => PlayerController.GetDummyMoney() == shown + 2 * order.Money, 300), "shown " + shown + " -> " + PlayerController.GetDummyMoney());
		Assert.True(Host.RunUntil(Idle, 600), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- coin and experience up: the server sends both with the same time left, which runs down alike on the island (so
	// that the experience up ends with the coin up).
	[Fact]
	public void TheExperienceUpsTimeRunsDownWithTheCoinUps()
	{
		var coin = EventController.sInstance.GetCoinUpEvent()[0];
		var exp = EventController.sInstance.GetExpUpEvent()[0];
		float left = exp.remainingTime;
		Host.RunFrames(10);
		Assert.True(exp.remainingTime < left, "still " + exp.remainingTime);
		Assert.Equal(coin.remainingTime, exp.remainingTime);
	}

	// ---- the order present event: an island-2 order (no order reward event takes it) served brings its present, drawn
	// by the event's rates (azuki beans 2): its tile on the order's dialog, the beans in the player's items.
	[Fact]
	public void AnIsland2OrderServedDuringTheOrderPresentEventGivesItsPresent()
	{
		int exceptions = Host.Exceptions, level = PlayerController.GetLevel();
		try
		{
			BuildTests.RepairedTram();
			BuildTests.Ride(MapController.sInstance.GetTramObject());
			PlayerController.AddItemCount(ItemList.WHEAT, 5);
			PlayerController.AddItemCount(ItemList.CARROT, 5);
			System.Func<Customer, bool> waiting = c => c.IsWaiting() && c.State == CharacterState.Customer_WaitLine && CustomerManager.sInstance.GetCustomerID(c.CustomerId) == c && !Singleton<WelComeManager>.I.CheckNewCustomer();
			Assert.True(Host.RunUntil(() => CustomerManager.sInstance.GetCustomer().Any(waiting) && Idle(), 3000), "no customer" + IslandFixture.Log);
			var list = OrdersTests.PressFor<OrderLineDialog>(GameObject.Find("UI/DefaultUI/OrderLine").transform, "DialogOrderLine");
			var data = CustomerManager.m_CustomerData.First(c => CustomerManager.sInstance.GetCustomerID(c.CustomerId) != null && waiting(CustomerManager.sInstance.GetCustomerID(c.CustomerId)));
			var card = list.m_Island2List.First(c => OrdersTests.Showing(c, data.OrderId));
			var shop = OrdersTests.PressFor<ShopOrderIsland2Dialog>(OrdersTests.OnCard(card, "ButtonOK"), "DialogShopOrderIsland2");
			int beans = PlayerController.GetItemCount(ItemList.ADZUKI);
			OrdersTests.HandOver(shop.m_ShopItemCount.Where(s => s.transform.parent.gameObject.activeSelf).Select(s => s.m_Counter).ToList());
			Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.ADZUKI) > beans, 300), "no present" + IslandFixture.Log);
			Assert.Equal(beans + 2, PlayerController.GetItemCount(ItemList.ADZUKI));
			Assert.Contains(shop.m_SpecialItems.Where(s => s.gameObject.activeInHierarchy), s => s.GetComponent<UISpecialItemManager>().m_ItemCountText.text == "2");
			Assert.True(Host.RunUntil(Idle, 600), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);
		}
		finally
		{
			Host.RunUntil(Idle, 300);
			// (the level back even where the ride home fails: a level past the table's top would break every later save)
			try { if (PlayerController.sInstance.IsSecondMap()) BuildTests.Ride(MapController.sInstance.GetTramObject()); }
			finally { PlayerController.SetLevel(level); }
		}
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- bonus drops: a ripe field's harvest drops the bonus drop event's item (azuki beans), which flies to the
	// shutter and is put in the player's items. The puzzle's drop names corn fields, which it takes over: a harvested
	// corn field drops a puzzle piece in the beans' place.
	[Fact]
	public void AHarvestedFieldDropsTheBonusDropEventsItemAndACornFieldThePuzzlesPiece()
	{
		int exceptions = Host.Exceptions;
		var field = Object.FindObjectsOfType<FieldManager>().OrderBy(f => f.m_State == FieldManager.FieldState.FINISH ? 0 : f.m_State == FieldManager.FieldState.GROWING ? 1 : 2).ThenBy(f => f.transform.position.z).First();
		if (field.m_State == FieldManager.FieldState.NONE) FarmTests.Plant(field);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(GameController.GetItemParam(field.m_GrowItem).WaitTime * 30) + 60), IslandFixture.Log);
		int beans = PlayerController.GetItemCount(ItemList.ADZUKI);
		FarmTests.Tap(field);
		Assert.Equal(FieldManager.FieldState.NONE, field.m_State);
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.ADZUKI) > beans, 90), "no drop" + IslandFixture.Log);
		Assert.Equal(beans + 1, PlayerController.GetItemCount(ItemList.ADZUKI));

		PlayerController.AddItemCount(ItemList.CORN, 1);
		FarmTests.Tap(field);
		Drag(UICamera.Get(), UIController.sInstance.m_HarvestPopUp.transform.Find("CORN").position, field.GetComponent<Collider>().bounds.center);
		Assert.Equal(ItemList.CORN, field.m_GrowItem);
		Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(GameController.GetItemParam(ItemList.CORN).WaitTime * 30) + 60), IslandFixture.Log);
		int pieces = PlayerController.GetItemCount(ItemList.VALENTINE17EVENTITEM1);
		FarmTests.Tap(field);
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.VALENTINE17EVENTITEM1) > pieces, 90), "no piece" + IslandFixture.Log);
		Assert.Equal(pieces + 1, PlayerController.GetItemCount(ItemList.VALENTINE17EVENTITEM1));
		Assert.Equal(beans + 1, PlayerController.GetItemCount(ItemList.ADZUKI));
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- the exchange: the HUD's button opens the server's exchange; a shelf item's trade takes its price in the
	// exchange's currency and gives its reward, once the server has counted it off the trade's limit.
	[Fact]
	public void TheExchangeTradesItsCurrencyForTheShelfItemsReward()
	{
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		PlayerController.SetItemCount(ItemList.PANDACOIN, 5);
		// (the button shows once the HUD has taken the server's exchange)
		var button = GameObject.Find("UI/DefaultUI/UIExchange");
		Assert.True(Host.RunUntil(() => Idle() && button.GetComponent<BoxCollider>().enabled, 300), "front " + Singleton<DialogManager>.I.ForefrontPanel + " shows " + button.GetComponent<BoxCollider>().enabled + " level " + PlayerController.GetLevel() + IslandFixture.Log);
		Host.Press(button.transform);
		ExchangeDialog exchange = null;
		CommonIcon icon = null;
		Assert.True(Host.RunUntil(() => (exchange = Object.FindObjectOfType<ExchangeDialog>()) != null && exchange.GetState() == PanelState.OPENED && (icon = exchange.GetComponentsInChildren<CommonIcon>().FirstOrDefault()) != null, 120), IslandFixture.Log);
		int held = PlayerController.GetItemCount(icon.ItemID);
		// (the icon tapped off its middle, where a finger lands on what it sees)
		Tap(icon.transform.Find("Unlocked/Button").position + new Vector3(24f, 30f, 0f), UICamera.Get());
		var detail = exchange.transform.Find("Detail");
		Assert.True(Host.RunUntil(() => detail.gameObject.activeSelf && detail.localScale == Vector3.one, 60), IslandFixture.Log);
		// (the detail's backdrop covers the money's icon: a press there opens no shop)
		Host.Press(exchange.transform.Find("Money/ShopButton"));
		Host.RunFrames(30);
		Assert.True(detail.gameObject.activeSelf && exchange.GetState() == PanelState.OPENED, "exchange " + exchange.GetState() + IslandFixture.Log);
		Host.Press(detail.Find("ExchangeButton"));
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(icon.ItemID) == held + 3, 300), IslandFixture.Log);
		Assert.Equal(3, PlayerController.GetItemCount(ItemList.PANDACOIN));
		Assert.True(Host.RunUntil(() => !detail.gameObject.activeSelf, 60));
		var notice = UIController.GetDialog<CommonTextDialog>("DialogCommonText");
		Assert.True(Host.RunUntil(() => notice.GetState() == PanelState.OPENED, 120), IslandFixture.Log);
		Host.Press(notice.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !notice.gameObject.activeSelf, 120));
		// (the money's icon jumps to the shop, closing the exchange)
		Host.Press(exchange.transform.Find("Money/ShopButton"));
		ShopDialog shop = null;
		Assert.True(Host.RunUntil(() => (shop = Object.FindObjectOfType<ShopDialog>()) != null && shop.GetState() == PanelState.OPENED && !exchange.gameObject.activeSelf, 150), IslandFixture.Log);
		Host.Press(shop.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300));
		// (the next exchange closes by its button)
		Host.Press(button.transform);
		Assert.True(Host.RunUntil(() => (exchange = Object.FindObjectOfType<ExchangeDialog>()) != null && exchange.GetState() == PanelState.OPENED, 120), IslandFixture.Log);
		Host.Press(exchange.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300), "exchange " + exchange.GetState());
	}

	// ---- the season deco parts campaign: the server's shop list and its campaign make the black bench, a decoration in
	// the item table, a season part; the shop's season parts' purchase (no event currency held to it) sells it from its
	// shelf for its coins, and it stands where the player sets it down.
	[Fact]
	public void TheSeasonCampaignsBenchIsSoldFromItsShelfForItsCoins()
	{
		int exceptions = Host.Exceptions;
		Assert.Equal(ShopType.SEASON, GameController.GetItemParam(ItemList.BLACKBENCH).ShopType);
		int price = GameController.GetCoinPrice(ItemList.BLACKBENCH);
		PlayerController.SetMoney(price + 100);
		Assert.Equal(ItemList.BLACKBENCH, PlaceFromShop(ItemList.BLACKBENCH).m_Item);
		Assert.True(price > 0 && PlayerController.GetMoney() == 100, "money " + PlayerController.GetMoney());
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- the explorer point event (the server's, from level 35): a dig's ores count as its points, shown on the HUD;
	// the first target reached shows its notice; the board's tap sends the points, and the server, holding them, answers
	// the present their target gives.
	[Fact]
	public void ADigsOresCountAsTheExplorerEventsPointsWhichTheBoardSendsToTheServerForItsPresent()
	{
		int level = PlayerController.GetLevel(), exceptions = Host.Exceptions;
		PlayerController.SetLevel(ExplorerParameterSettings.EXPLORER_UNLOCK_LV);
		var ores = new[] { ItemList.EXPLORERSILVER, ItemList.EXPLORERGOLD, ItemList.EXPLORERDIAMOND };
		var held = ores.Select(PlayerController.GetItemCount).ToArray();
		var saved = ExplorerPointEventController.I.m_SaveData;
		int points = saved.point, presents = saved.presentNum;
		// (a dig as the player makes it: the fishing test's)
		FishingTests.Dig(FishingTests.Cave(), ItemList.EXPLORERSCOOP);
		int dug = new[] { 1, 2, 10 }.Select((p, i) => p * (PlayerController.GetItemCount(ores[i]) - held[i])).Sum();
		Assert.True(dug > 0);
		Assert.Equal(points + dug, saved.point);
		Assert.Equal(saved.point.ToString(), EventCurrencyCounterManager.sInstance.GetComponent<TextMeshHelper>().text);
		ExplorerPointEventDialog notice = null;
		Assert.True(Host.RunUntil(() => (notice = Object.FindObjectOfType<ExplorerPointEventDialog>()) != null && notice.GetState() == PanelState.OPENED, 120), IslandFixture.Log);
		Host.Press(notice.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(Idle, 300));

		Host.Press(GameController.sInstance.m_EventBoard.transform.Find("Collider"));
		EventNewsDialog news = null;
		Assert.True(Host.RunUntil(() => (news = Object.FindObjectOfType<EventNewsDialog>()) != null && news.m_WebViewObject != null && saved.presentNum == presents + 1, 300), "front " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(presents + 1, saved.presentNum);
		// (the answer had the present box fetched anew: it holds the target's present, the server's corn)
		var box = UIController.GetDialog<PresentBoxDialog>("DialogPresentBox");
		Assert.True(Host.RunUntil(() => box.m_PresentList != null && box.m_PresentList.list.Any(p => p.type == "product" && p.nm == ((int)ItemList.CORN).ToString()), 300), IslandFixture.Log);
		Host.Press(news.transform.Find("CloseButton"));
		// (the tap moved the view to the board)
		Assert.True(Host.RunUntil(() => Idle() && !GameCamera.IsMoved(), 300));
		PlayerController.SetLevel(level);
		Assert.True(exceptions == Host.Exceptions, IslandFixture.Log);
	}

	// ---- tutorials

	[Fact]
	public void AFreshIslandRunsTheFirstTutorialThroughThePlayersPressesAndRecordsItsEnd()
	{
		Assert.True(m_Island.Booted);
		// Begun from no saved step at level 1, it keeps the HUD's SHOP button hidden (TutorialController.Start).
		Assert.False(m_Island.ShopShownAtStart);
		// Its bubble and its panel each went on at a press.
		Assert.True(m_Island.TutorialPressed >= 2);
		Assert.True(TutorialController.IsTutorialEnd("TwiceCrop"));
		Assert.Equal(TutorialLine.QUIT_TUTORIAL, TutorialSaveManager.GetCurrentTutorialName("Opening.param"));
		Assert.True(SaveDataManager.IsTutorialEnd("Opening"));
		Assert.Equal(0, m_Island.BootExceptions);
	}

	// ---- point, score and collection events

	[Fact]
	public void AHideAndSeekCharacterComesOnTheIslandAndATapOnItSeeksItForTheEventsReward()
	{
		int level = PlayerController.GetLevel();
		PlayerController.SetLevel(HideSeekEventConfig.MIN_LEVEL);
		int coins = PlayerController.GetItemCount(ItemList.PANDACOIN);
		HideSeekEventObjectManager seek = null;
		Assert.True(Host.RunUntil(() => (seek = Object.FindObjectOfType<HideSeekEventObjectManager>()) != null, 1500), "no cell free for it: " + MapController.sInstance.GetTransientPuttableCoords(true).Count);
		int left = HideSeekEventController.GetInstance().GetModel()[0].seeks.First(x => x.islandId == 1).remainingCount;
		// (the player scrolls it to the middle, clear of the HUD's buttons, and presses it where nothing stands in front of
		// it, a walking cat gone by)
		GameCamera.InstantMove(new Vector3(seek.transform.position.x, seek.transform.position.y, GameCamera.Get().transform.position.z));
		Assert.True(Host.RunUntil(() => { var camera = GameCamera.Get(); var at = camera.WorldToScreenPoint(seek.transform.position); return !Physics.RaycastAll(camera.ScreenPointToRay(at)).Any(h => h.transform.tag == "Chara") && Physics.RaycastAll(UICamera.Get().ScreenPointToRay(at)).Length == 0; }, 600));
		Host.Press(seek.transform);
		// The server gives the reward (a panda coin icon counts 10) and counts the seek off the island's seeks.
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.PANDACOIN) > coins, 300), seek.m_State + " " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(coins + 10, PlayerController.GetItemCount(ItemList.PANDACOIN));
		Assert.Equal(left - 1, HideSeekEventController.GetInstance().GetModel()[0].seeks.First(x => x.islandId == 1).remainingCount);
		// Seeked, it leaves the island.
		Assert.True(Host.RunUntil(() => seek == null, 600), seek.m_State.ToString());
		PlayerController.SetLevel(level);
	}
}
