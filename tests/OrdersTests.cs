using System;
using System.Linq;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;

// Orders, buying and spending ruby, accessories and settings on the booted island.
[Collection("Island")]
public class OrdersTests
{
	readonly int m_exceptions = Host.Exceptions;

	public OrdersTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	static T Dialog<T>(string name) where T : Component
	{
		var front = Singleton<DialogManager>.I.ForefrontPanel;
		Assert.True(front != null && front.name == name, name + " is not in front but " + front + IslandFixture.Log);
		// Its buttons take presses once it has opened (the game drops them during the open animation).
		Host.RunUntil(() => front.GetState() == PanelState.OPENED, 90);
		return front.GetComponent<T>();
	}

	static Transform Button(Component dialog, string name)
	{
		return dialog.GetComponentsInChildren<ButtonManager>(true).First(b => b.name == name).transform;
	}

	// Presses a button until the dialog it opens is in front (a tap in the frame a dialog or the HUD is busy is dropped,
	// as on the device), then lets it finish opening.
	internal static T PressFor<T>(Transform button, string dialog) where T : Component
	{
		string seen = "";
		for (int i = 0; i < 3 && !InFront(dialog); i++)
		{
			// A button outside the dialogs (the HUD's, the island's) is pressed once the island takes touches again and no
			// dialog stands in front, as the player waits.
			if (button.GetComponentInParent<DialogBase>() == null)
				Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && !TouchController.IsMovingMode() && !UIController.sInstance.IsLockDialog, 300);
			seen += "\npress " + i + ": " + Blockers(button);
			Host.Press(button);
			Host.RunUntil(() => InFront(dialog), 30);
		}
		Host.RunFrames(10);
		Assert.True(InFront(dialog), dialog + " not opened by " + button.name + seen + IslandFixture.Log);
		return Dialog<T>(dialog);
	}

	// What can drop a press on the button: the game's own gates and the collider that stands first at its point.
	static string Blockers(Transform button)
	{
		var camera = button.root.name == "UI" || button.GetComponentInParent<DialogBase>() != null ? UICamera.Get() : GameCamera.Get();
		RaycastHit hit;
		string at = "nothing";
		if (Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(button.position)), out hit))
		{
			at = hit.transform.name;
			for (var t = hit.transform.parent; t != null; t = t.parent) at = t.name + "/" + at;
		}
		return "touchable " + TouchController.m_TouchableFlag + ", moving mode " + TouchController.IsMovingMode() + ", dialogs locked " + UIController.sInstance.IsLockDialog
			+ ", start blocked " + BootController.startGameBlocked + ", window " + UIWindowInGameSceneSwitcher.I.GetWindowType() + ", active " + button.gameObject.activeInHierarchy
			+ ", in front " + Singleton<DialogManager>.I.ForefrontPanel + ", at its point " + at;
	}

	// Presses a button until what it does is seen (a press in a busy frame is dropped).
	static bool PressUntil(Transform button, Func<bool> done)
	{
		for (int i = 0; i < 3 && !done(); i++)
		{
			Host.Press(button);
			Host.RunUntil(done, 100);
		}
		return done();
	}

	// The level raised to at least level through the game's setter; its level-up dialog closed by its press.
	static void Level(int level)
	{
		if (PlayerController.GetLevel() < level) BuildTests.LevelUp(level - PlayerController.GetLevel());
	}

	static bool InFront(string dialog)
	{
		var front = Singleton<DialogManager>.I.ForefrontPanel;
		return front != null && front.name == dialog;
	}

	// A button of the HUD.
	static Transform Hud(string path)
	{
		return GameObject.Find("UI").transform.Find(path);
	}

	// The dialog's close button, pressed while it is in front.
	static void Close(Component dialog)
	{
		// (once the dialog above it has closed)
		Host.RunUntil(() => InFront(dialog.name), 300);
		Dialog<DialogBase>(dialog.name);
		for (int i = 0; i < 3 && InFront(dialog.name); i++)
		{
			Host.Press(Button(dialog, "CloseButton"));
			Host.RunUntil(() => !InFront(dialog.name), 30);
		}
		Host.RunFrames(10);
	}

	// Ruby held on the server: given by the debug console's add-gold (typed, as a developer gives it), read back by /user/my.
	static int AddRuby(int count)
	{
		int before = Ruby();
		if (count == 0) return before;
		EngineLoop.FeedKey(KeyCode.Return, true);
		Host.RunFrames(1);
		EngineLoop.FeedKey(KeyCode.Return, false);
		Host.RunFrames(1);
		Host.Type("add-gold " + count);
		Assert.True(Host.PressGUI("OK"), "no debug console");
		for (int i = 0; i < 10 && Ruby() != before + count; i++) Host.RunFrames(10);
		Assert.Equal(before + count, PlayerController.GetRuby());
		return before + count;
	}

	static int Ruby()
	{
		bool done = false;
		WebRequest.sInstance.GetUserData(m => done = true);
		Assert.True(Host.RunUntil(() => done, 300), "no answer; in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		return PlayerController.GetRuby();
	}

	// ---- spending ruby
	[Fact]
	public void CoinsBoughtWithRubyTakeTheRubyOnTheServer()
	{
		int ruby = AddRuby(30);
		long money = PlayerController.GetMoney();
		var shop = PressFor<AddMoneyDialog>(Hud("DefaultUI/Money/AddMoney"), "DialogAddMoney");
		Assert.Equal("10", shop.m_RubyCountText[0].text);
		Host.Press(Button(PressFor<UseRubyDialog>(Button(shop, "Button_money01"), "DialogUseRuby"), "ButtonOK"));
		Assert.True(Host.RunUntil(() => PlayerController.GetRuby() == ruby - 10, 300), IslandFixture.Log);
		Assert.Equal(money + 10000, PlayerController.GetMoney());
		Assert.Equal(ruby - 10, AddRuby(0));
		Close(shop);
		NoExceptions();
	}

	[Fact]
	public void TooLittleRubyIsRefusedWithTheShortageCaution()
	{
		int ruby = AddRuby(0);
		Assert.True(ruby < 800);
		long money = PlayerController.GetMoney();
		var shop = PressFor<AddMoneyDialog>(Hud("DefaultUI/Money/AddMoney"), "DialogAddMoney");
		var use = PressFor<UseRubyDialog>(Button(shop, "Button_money06"), "DialogUseRuby");
		Host.Press(Button(use, "ButtonOK"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel.name == "DialogCaution", 300), IslandFixture.Log);
		Assert.False(use.m_IsPushOkButton);
		Assert.Equal(ruby, AddRuby(0));
		Assert.Equal(money, PlayerController.GetMoney());
		Close(Dialog<CautionDialog>("DialogCaution"));
		Close(use);
		Close(shop);
		NoExceptions();
	}

	// A visitor sent away leaves its place in the line waiting; the wait skipped for ruby (all the waits at once) brings
	// the next visitor and takes the ruby on the server.
	[Fact]
	public void AVisitorsWaitSkippedWithRubyTakesTheRubyAndBringsTheNextVisitor()
	{
		Level(5);
		// The line settled: every visitor at its place, none about to come (one coming after a filled order takes the place).
		Assert.True(Host.RunUntil(() => ShopLineManager.sInstance.m_VisitCats.Count > 0 && ShopLineManager.sInstance.m_VisitCats.All(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP)
			&& ShopLineManager.sInstance.m_CatWaitTimeList.All(t => GameController.GetDiffTime(t) < -60), 3000), IslandFixture.Log);
		int ruby = AddRuby(50);
		var list = PressFor<OrderLineDialog>(Hud("DefaultUI/OrderLine"), "DialogOrderLine");
		int waits = ShopLineManager.sInstance.m_CatWaitTimeList.Count, visits = ShopLineManager.sInstance.m_VisitCats.Count;
		var card = list.m_Island1List.First(c => c.gameObject.activeInHierarchy && Button(c, "ButtonByeBye").gameObject.activeInHierarchy);
		Assert.True(PressUntil(OnCard(card, "ButtonByeBye"), () => ShopLineManager.sInstance.m_CatWaitTimeList.Count > waits), "not sent away" + IslandFixture.Log);
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
		// Its place counts down; its skip asks the ruby for all the waits.
		list = PressFor<OrderLineDialog>(Hud("DefaultUI/OrderLine"), "DialogOrderLine");
		var waiting = list.m_Island1List.First(c => c.gameObject.activeInHierarchy && c.m_IsCountingTime);
		var use = PressFor<UseRubyDialog>(OnCard(waiting, "ShortageButton"), "DialogUseRuby");
		int price = int.Parse(use.m_SkipTimeCountAllFont.text);
		Assert.True(price > 0 && price <= ruby, "price " + price + " ruby " + ruby);
		Host.Press(Button(use, "ButtonOKAll"));
		Assert.True(Host.RunUntil(() => PlayerController.GetRuby() == ruby - price, 300), "ruby " + PlayerController.GetRuby() + IslandFixture.Log);
		Assert.Equal(ruby - price, AddRuby(0));
		Assert.True(Host.RunUntil(() => ShopLineManager.sInstance.m_VisitCats.Count == visits && !list.m_Island1List.Any(c => c.gameObject.activeInHierarchy && c.m_IsCountingTime), 300), "no visitor came" + IslandFixture.Log);
		Close(list);
		// The coin shop's ruby dialog after it shows none of the skip's labels nor its time.
		var shop = PressFor<AddMoneyDialog>(Hud("DefaultUI/Money/AddMoney"), "DialogAddMoney");
		use = PressFor<UseRubyDialog>(Button(shop, "Button_money01"), "DialogUseRuby");
		Assert.DoesNotContain(new[] { use.m_SkipTimeTitleSingleFont, use.m_SkipTimeCountSingleFont, use.m_SkipTimeTitleAllFont, use.m_SkipTimeCountAllFont, use.m_SkipTimeSingleTitleFont, use.m_SkipTimeSingleCountFont, use.m_Timer }, l => l.gameObject.activeInHierarchy);
		Close(use);
		Close(shop);
		NoExceptions();
	}

	// An item pack bought for ruby in the shop: confirmed, it takes its ruby on the server and puts its items in the box.
	[Fact]
	public void AnItemPackBoughtForRubyPutsItsItemsInTheBox()
	{
		// Past the first levels the HUD shows the shop.
		Level(10);
		int ruby = AddRuby(30);
		int white = PlayerController.GetCountInBox(ItemList.WHITEBENCH), red = PlayerController.GetCountInBox(ItemList.REDBENCH);
		var shop = PressFor<ShopDialog>(Hud("DefaultUI/SHOP"), "DialogSHOP");
		var shelved = Shelved(shop, ItemList.PACK_SECOND_ANI);
		// Its price tag shows what its items are worth in ruby, then its own price.
		int worth = GameController.GetItemParam(ItemList.WHITEBENCH).Ruby * 2 + GameController.GetItemParam(ItemList.REDBENCH).Ruby;
		Assert.True(worth > 20, "worth " + worth);
		Assert.Equal(Util.Number2StringComma(worth) + " 20", shelved.transform.Find("NormalPrice.board/NormalPrice.price").GetComponent<TextMeshHelper>().text);
		var pack = PressFor<ShopItemPackDialog>(shelved.GetComponentInChildren<ButtonManager>().transform, "DialogShopItemPack");
		Assert.True(PressUntil(Button(pack, "PurchaseButton"), () => pack.transform.Find("Confirm").gameObject.activeSelf));
		Host.Press(Button(pack, "ButtonYes"));
		Assert.True(Host.RunUntil(() => PlayerController.GetRuby() == ruby - 20, 300), "ruby " + PlayerController.GetRuby() + IslandFixture.Log);
		Assert.Equal(ruby - 20, AddRuby(0));
		Assert.Equal(white + 2, PlayerController.GetCountInBox(ItemList.WHITEBENCH));
		Assert.Equal(red + 1, PlayerController.GetCountInBox(ItemList.REDBENCH));
		// Its bonus comes with it.
		Assert.True(PlayerController.InBox(ItemList.SECONDANNIVAKINDOSTATUE));
		Assert.True(Host.RunUntil(() => !InFront("DialogShopItemPack"), 90), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
		Close(Dialog<ShopDialog>("DialogSHOP"));
		NoExceptions();
	}

	// The item on the shop's shelves, in view: the player drags the shelves (on a shelf's board that the screen shows, off
	// its items: the shop's own scrolling) up until the item's shelf is laid out and the item stands in the screen's middle,
	// down where it went past it.
	internal static ShopItem Shelved(ShopDialog shop, ItemList item)
	{
		Func<ShopItem> shelved = () => shop.GetComponentsInChildren<ShopItem>().FirstOrDefault(i => i.ItemId == (int)item);
		var camera = UICamera.Get();
		// (how high a point stands on the screen: 0 at its bottom, 1 at its top)
		Func<Vector3, float> height = p => camera.WorldToScreenPoint(p).y / Screen.height;
		Func<float> at = () => height(shelved().GetComponentInChildren<ButtonManager>().transform.position);
		for (int drag = 0; drag < 20 && (shelved() == null || at() < 0.25f || at() > 0.75f); drag++)
		{
			float way = shelved() == null || at() < 0.5f ? 1f : -1f;
			var board = shop.GetComponentsInChildren<ShopShelf>().Select(s => s.transform.Find("Board")).Where(b => height(b.position) > 0.15f && height(b.position) < 0.85f)
				.OrderBy(b => Mathf.Abs(height(b.position) - 0.5f + way * 0.2f)).First().position + new Vector3(420f, 100f, 0f);
			for (int step = 0; step <= 6; step++)
			{
				EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(0f, way * step * 40f, 0f)), true, false);
				Host.RunFrames(1);
			}
			// (held still before it is let go, the shelves stop with the finger)
			Host.RunFrames(1);
			EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(0f, way * 240f, 0f)), false, false);
			Host.RunFrames(1);
			Host.RunUntil(() => !shop.GetComponentsInChildren<ShopShelfController>().Any(c => c.IsAutoScroll), 90);
		}
		Assert.True(shelved() != null && at() >= 0.25f && at() <= 0.75f, item + " not in view on the shelves" + IslandFixture.Log);
		return shelved();
	}

	// An order line's card that shows the order (its OK button): a card of a customer still walking, or of the time until
	// the next comes, hides it and keeps the order id it last showed.
	internal static bool Showing(OrderLineDialogBase card, int orderId)
	{
		return card.gameObject.activeInHierarchy && card.m_OrderId == orderId && card.GetComponentsInChildren<ButtonManager>().Any(b => b.name == "ButtonOK");
	}

	// A button of a card in the order list, in view: the player drags the row of cards sideways (on the board of the card
	// nearest the screen's middle, off its buttons) until the button stands on the screen.
	internal static Transform OnCard(OrderLineDialogBase card, string name)
	{
		var camera = UICamera.Get();
		var button = Button(card, name);
		Func<Transform, float> across = t => camera.WorldToScreenPoint(t.position).x / Screen.width;
		for (int drag = 0; drag < 10 && (across(button) < 0.1f || across(button) > 0.9f); drag++)
		{
			float way = across(button) > 0.5f ? -1f : 1f;
			var board = card.transform.parent.GetComponentsInChildren<OrderLineDialogBase>().OrderBy(c => Mathf.Abs(across(c.transform) - 0.5f)).First().transform.position + new Vector3(0f, 150f, 0f);
			for (int step = 0; step <= 6; step++)
			{
				EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(way * step * 50f, 0f, 0f)), true, false);
				Host.RunFrames(1);
			}
			// (held still before it is let go, the row stops with the finger)
			Host.RunFrames(1);
			EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(way * 300f, 0f, 0f)), false, false);
			Host.RunFrames(30);
		}
		Assert.True(across(button) >= 0.1f && across(button) <= 0.9f, name + " of " + card.name + " not in view" + IslandFixture.Log);
		return button;
	}

	// Types into a dialog's text field: its button opens the device keyboard, the user types and the field takes it.
	static void Type(Component dialog, string field, string text)
	{
		var button = Button(dialog, field);
		Host.RunUntil(() => ((DialogBase)dialog).GetState() == PanelState.OPENED, 90);
		for (int i = 0; i < 3 && button.GetComponent<Keyboard>().GetText() != text; i++)
		{
			EngineLoop.FeedKeyboard(text);
			Host.Press(button);
			Host.RunUntil(() => button.GetComponent<Keyboard>().GetText() == text, 30);
		}
		Assert.True(button.GetComponent<Keyboard>().GetText() == text, field + " " + Singleton<DialogManager>.I.ForefrontPanel + " " + ((DialogBase)dialog).GetState() + IslandFixture.Log);
	}

	// The HUD's ruby button opens the quiz gate; its answer, typed, opens the ruby shop with the store's packs.
	static AddRubyDialog OpenRubyShop()
	{
		var quiz = PressFor<ChargeProtectionDialog>(Hud("DefaultUI/Ruby/AddRuby"), "DialogChargeProtection");
		var question = quiz.m_QuestionText.text.Split(new[] { " x ", "=" }, StringSplitOptions.RemoveEmptyEntries);
		Type(quiz, "InputAnswer", (int.Parse(question[0]) * int.Parse(question[1])).ToString());
		Host.Press(Button(quiz, "OKButton"));
		Assert.True(Host.RunUntil(() => InFront("DialogAddRuby"), 90), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.RunFrames(60);
		return Dialog<AddRubyDialog>("DialogAddRuby");
	}

	// ---- buying ruby
	[Fact]
	public void TheRubyShopOpensBehindItsQuizAndAgeGatesAndTheStoreGrantsNothing()
	{
		int ruby = AddRuby(0);
		var shop = OpenRubyShop();
		Assert.Equal("10", shop.GetComponentsInChildren<TextMeshHelper>(true).First(t => t.transform.parent.name == "Button_item01" && t.name == "Amount").text);
		// No birthday yet: the first pack asks for it.
		var birth = PressFor<BirthDialog>(Button(shop, "Button_item01"), "DialogBirth");
		Type(birth, "InputYear", "1990");
		Type(birth, "InputMonth", "4");
		Host.Press(Button(birth, "OKButton"));
		// Kept: the age check's message, closed by its button.
		Assert.True(Host.RunUntil(() => InFront("DialogOk"), 300), "no age message " + Singleton<DialogManager>.I.ForefrontPanel);
		Close(Dialog<OkDialog>("DialogOk"));
		UserAgeMyModel age = null;
		WebRequest.sInstance.GetUserAge(m => age = m, null);
		Assert.True(Host.RunUntil(() => age != null, 300));
		Assert.Equal("adult", age.ageLimit.name);
		Host.Press(Button(shop, "Button_item01"));
		Host.RunFrames(60);
		Assert.False(shop.m_PanalProtect2.activeSelf);
		Assert.Equal(ruby, AddRuby(0));
		Assert.Equal(ruby, PlayerController.GetRuby());
		Close(shop);
		NoExceptions();
	}

	// ---- island-1 orders
	// An order is handed over as the player does: the first slot held still (an item each 0.1 s while held, one more at the
	// release), the second dragged up into the basket. An asked item the player lacks shows the hint that opens the shortage
	// caution; the order closed and opened again from the HUD's button, back in its place, is then filled.
	[Fact]
	public void AnIsland1OrderFilledTakesItsItemsAndGivesCoinsAndExperience()
	{
		// Orders come from level 5 on (the level-up shows the order list button), once the shop is open (its tutorial
		// opened it at level 3, when the island fixture levelled up). The level-up to 5 hands out the seeds of the carrots
		// every order asks for (none held before): where a test before this one went past level 5, the level is set back to
		// 4 first, and as it was at the end.
		int before = PlayerController.GetLevel();
		PlayerController.SetItemCount(ItemList.CARROT, 0);
		if (before >= 5) PlayerController.SetLevel(4);
		Level(5);
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.CARROT));
		// Both planted on fields from the harvest pop-up grow meanwhile.
		var fields = UnityEngine.Object.FindObjectsOfType<FieldManager>().Where(f => f.m_State != FieldManager.FieldState.GROWING).OrderBy(f => f.m_State).Take(2).ToList();
		foreach (var field in fields) Sow(field);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.CARROT));
		Assert.True(Host.RunUntil(() => ShopLineManager.sInstance.m_VisitCats.Any(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP), 3000), IslandFixture.Log);
		// A tap on the shop opens the order of the cat waiting in front.
		var front = ShopLineManager.sInstance.m_VisitCats[0];
		Assert.True(Host.RunUntil(() => front.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP && TouchController.m_TouchableFlag, 3000), IslandFixture.Log);
		FarmTests.Tap(GameObject.Find("Game/CATHOUSE").transform);
		Close(Dialog<ShopOrderDialog>("DialogShopOrder"));
		Assert.Same(front, ShopLineManager.sInstance.m_SelectCat);
		var hud = Hud("DefaultUI/OrderLine");
		Vector3 place = hud.position;
		Assert.True(hud.gameObject.activeInHierarchy, "the order list button is hidden");
		var list = PressFor<OrderLineDialog>(hud, "DialogOrderLine");
		// The card of a customer standing at the shop (the list shows the line in order).
		var card = list.m_Island1List[ShopLineManager.sInstance.m_VisitCats.FindIndex(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP)];
		int orderId = card.m_OrderId;
		var order = GameController.sInstance.m_OrderList.Param[orderId];
		// Mistake: no wheat held. Its slot's hint opens the caution, whose ruby button opens the ruby dialog that names what
		// it makes up, its rubies and the item; its OK makes the wheat up for their rubies, which leave the server.
		PlayerController.SetItemCount(ItemList.WHEAT, 0);
		int price = Asked(order, ItemList.WHEAT) * GameController.GetRubyPrice(ItemList.WHEAT), ruby = AddRuby(price);
		Assert.True(price > 0);
		long money = PlayerController.GetMoney();
		var shop = PressFor<ShopOrderDialog>(OnCard(card, "ButtonOK"), "DialogShopOrder");
		var caution = PressFor<CautionDialog>(shop.m_ShopItemCount.First(s => s.m_Item == ItemList.WHEAT).m_HintButton.transform, "DialogCaution");
		Assert.Equal(price.ToString(), caution.m_RubyCountFont.text);
		var use = PressFor<UseRubyDialog>(caution.m_UseRubyButton.transform, "DialogUseRuby");
		Assert.Equal(price + " WHEAT", use.m_DescriptionFont.text);
		Host.Press(use.transform.Find("NormalButtonList/ButtonOK"));
		Assert.True(Host.RunUntil(() => PlayerController.GetItemCount(ItemList.WHEAT) == Asked(order, ItemList.WHEAT), 300), "wheat " + PlayerController.GetItemCount(ItemList.WHEAT) + IslandFixture.Log);
		Assert.Equal(ruby - price, Ruby());
		Close(shop);
		Assert.Equal(money, PlayerController.GetMoney());
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.Equal(place, hud.position);
		// The coin shop's dearest coins, dearer than the rubies held, meet the ruby shortage caution: it offers no make-up,
		// and shows no ruby count (none left from the wheat's).
		var coins = PressFor<AddMoneyDialog>(Hud("DefaultUI/Money/AddMoney"), "DialogAddMoney");
		use = PressFor<UseRubyDialog>(Button(coins, "Button_money06"), "DialogUseRuby");
		Host.Press(Button(use, "ButtonOK"));
		Assert.True(Host.RunUntil(() => InFront("DialogCaution"), 300), IslandFixture.Log);
		Assert.False(caution.m_RubyCountFont.gameObject.activeInHierarchy);
		foreach (var dialog in new Component[] { caution, use, coins }) Close(dialog);

		// The carrots, ripe, are harvested by a tap each: two each, as many as the order asks or more.
		foreach (var field in fields)
		{
			Assert.True(Host.RunUntil(() => field.m_State == FieldManager.FieldState.FINISH, (int)(GameController.GetItemParam(ItemList.CARROT).WaitTime * 30) + 60), "field " + field.m_State);
			FarmTests.Tap(field);
		}
		Assert.Equal(4, PlayerController.GetItemCount(ItemList.CARROT));
		long wheat = PlayerController.GetItemCount(ItemList.WHEAT), carrot = PlayerController.GetItemCount(ItemList.CARROT), shown = PlayerController.GetDummyMoney();
		int level = PlayerController.GetLevel(), exp = PlayerController.GetExperience();
		list = PressFor<OrderLineDialog>(hud, "DialogOrderLine");
		card = list.m_Island1List.First(c => Showing(c, orderId));
		shop = PressFor<ShopOrderDialog>(OnCard(card, "ButtonOK"), "DialogShopOrder");
		HandOver(shop.m_ShopItemCount.Where(s => s.transform.parent.gameObject.activeSelf).Select(s => s.m_Counter).ToList());
		Assert.True(Host.RunUntil(() => PlayerController.GetMoney() > money, 300), "no coins for order " + orderId + " " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(money + order.Money, PlayerController.GetMoney());
		// The money shown (the HUD's count) takes the pay as well.
		Assert.True(Host.RunUntil(() => PlayerController.GetDummyMoney() == shown + order.Money, 300), "shown " + shown + " -> " + PlayerController.GetDummyMoney());
		Assert.Equal(wheat - Asked(order, ItemList.WHEAT), PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal(carrot - Asked(order, ItemList.CARROT), PlayerController.GetItemCount(ItemList.CARROT));
		Assert.True(PlayerController.GetLevel() > level || PlayerController.GetExperience() == exp + order.ExperiencePoint, "exp " + exp + " " + PlayerController.GetExperience());
		Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300);
		NoExceptions();
		if (PlayerController.GetLevel() < before) PlayerController.SetLevel(before);
	}

	// A carrot seed planted as the player does: the empty field's tap opens the harvest pop-up (a ripe field is harvested
	// first), whose carrot is dragged onto the field.
	static void Sow(FieldManager field)
	{
		if (field.m_State == FieldManager.FieldState.FINISH) FarmTests.Tap(field);
		FarmTests.Tap(field);
		Assert.True(UIController.sInstance.m_HarvestPopUp.activeSelf, "no harvest pop-up: field " + field.m_State + IslandFixture.Log);
		EngineLoop.FeedMouse(UICamera.Get().WorldToScreenPoint(UIController.sInstance.m_HarvestPopUp.transform.Find("CARROT").position), true, false);
		Host.RunFrames(2);
		Host.RunUntil(() => !GameCamera.IsMoved(), 300);
		var point = GameCamera.Get().WorldToScreenPoint(field.GetComponent<Collider>().bounds.center);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(3);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(2);
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
	}

	// The two slots of an open order (their counters: the items left to give), handed over by the finger: the first held
	// still, which gives one item while it is held and one at the release; the second dragged up into the basket and let go
	// at once, which gives all it asks (a release alone gives one).
	internal static void HandOver(System.Collections.Generic.List<TextMeshHelper> counters)
	{
		var camera = UICamera.Get();
		int before = int.Parse(counters[0].text);
		Vector3 point = camera.WorldToScreenPoint(counters[0].transform.parent.position);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(8);
		Assert.Equal(before - 1, int.Parse(counters[0].text));
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(2);
		Assert.Equal(before - 2, int.Parse(counters[0].text));
		point = camera.WorldToScreenPoint(counters[1].transform.parent.position);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		for (int i = 1; i <= 4; i++)
		{
			EngineLoop.FeedMouse(point + Vector3.up * 40f * i, true, false);
			Host.RunFrames(1);
		}
		EngineLoop.FeedMouse(point + Vector3.up * 160f, false, false);
		Host.RunFrames(30);
	}

	// ---- island-2 orders, a new customer's welcome
	// Two orders in a row (the HUD's button back in its place after the first), each handed over by a hold and a drag;
	// then the customer book's photo of a customer who never came shows her unlock condition. Served on, PATTERN006's 4th
	// order unlocks PATTERN001: left waiting, she summons the apron tram on island 1, which rides back to her welcome show;
	// she is served, and her 2nd order brings PATTERN002, welcomed on the spot.
	[Fact]
	public void AnIsland2OrderFilledTakesItsItemsAndGivesCatCoinsAndExperience()
	{
		// Island 2 is reached by the tram (repaired for its price at its level); the test comes back to island 1 at its end.
		int level = PlayerController.GetLevel();
		try
		{
			BuildTests.RepairedTram();
			BuildTests.Ride(MapController.sInstance.GetTramObject());
			Assert.True(PlayerController.sInstance.IsSecondMap());
			var hud = Hud("DefaultUI/OrderLine");
			Vector3 place = hud.position;
			// (the first in line, the one the game finds by her id; while a new customer waits to be welcomed, the HUD's
			// button calls her in instead)
			Func<Customer, bool> waiting = c => c.IsWaiting() && c.State == CharacterState.Customer_WaitLine && CustomerManager.sInstance.GetCustomerID(c.CustomerId) == c && !Singleton<WelComeManager>.I.CheckNewCustomer();
			bool tapped = false;
			Action serve = () =>
			{
				PlayerController.AddItemCount(ItemList.WHEAT, 5);
				PlayerController.AddItemCount(ItemList.CARROT, 5);
				// A customer comes off the cruise ship and waits for the order (unless a new customer comes first, whom an
				// island-2 test before this one may have brought near: she is welcomed below).
				Assert.True(Host.RunUntil(() => Singleton<WelComeManager>.I.CheckNewCustomer() || CustomerManager.sInstance.GetCustomer().Any(waiting), 3000), "no customer" + IslandFixture.Log);
				if (Singleton<WelComeManager>.I.CheckNewCustomer()) return;
				// The first time, a tap on the cat shop opens the order of the customer in front.
				if (!tapped)
				{
					tapped = true;
					var front = CustomerManager.sInstance.CurrentCustomerData();
					Assert.True(Host.RunUntil(() => CustomerManager.sInstance.GetCustomerID(front.CustomerId).IsWaiting() && TouchController.m_TouchableFlag, 3000), IslandFixture.Log);
					FarmTests.Tap(UnityEngine.Object.FindObjectsOfType<ObjectManager>().First(o => o.m_Item == ItemList.CATSHOP2_RED));
					var opened = Dialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
					Assert.Same(front, opened.GetOrderCat());
					Close(opened);
				}
				var list = PressFor<OrderLineDialog>(hud, "DialogOrderLine");
				var data = CustomerManager.m_CustomerData.First(c => CustomerManager.sInstance.GetCustomerID(c.CustomerId) != null && waiting(CustomerManager.sInstance.GetCustomerID(c.CustomerId)));
				var card = list.m_Island2List.FirstOrDefault(c => Showing(c, data.OrderId));
				Assert.True(card != null, "no card of " + data.CustomerId + " in " + list.m_Island2List.Count + IslandFixture.Log);
				int coins = PlayerController.GetCatCoin(), shown = PlayerController.GetDisplayCatCoin(), exp = PlayerController.GetExperience(), wheat = PlayerController.GetItemCount(ItemList.WHEAT), carrot = PlayerController.GetItemCount(ItemList.CARROT);
				var shop = PressFor<ShopOrderIsland2Dialog>(OnCard(card, "ButtonOK"), "DialogShopOrderIsland2");
				// (the customer of the card pressed: another may have the same order)
				data = shop.GetOrderCat();
				var order = GameController.sInstance.OrderListIsland2.Param[data.OrderId];
				HandOver(shop.m_ShopItemCount.Where(s => s.transform.parent.gameObject.activeSelf).Select(s => s.m_Counter).ToList());
				Assert.True(Host.RunUntil(() => PlayerController.GetCatCoin() > coins, 300), "no cat coins for order " + data.OrderId + " " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
				Assert.Equal(coins + data.NyanCoinCount, PlayerController.GetCatCoin());
				Assert.True(Host.RunUntil(() => PlayerController.GetDisplayCatCoin() == shown + data.NyanCoinCount, 300), "shown " + shown + " -> " + PlayerController.GetDisplayCatCoin());
				Assert.Equal(exp + order.ExperiencePoint, PlayerController.GetExperience());
				Assert.Equal(wheat - Asked(order, ItemList.WHEAT), PlayerController.GetItemCount(ItemList.WHEAT));
				Assert.Equal(carrot - Asked(order, ItemList.CARROT), PlayerController.GetItemCount(ItemList.CARROT));
				Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 600), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);
				Assert.Equal(place, hud.position);
			};
			for (int n = 0; n < 2; n++) serve();
			// Mistake: the book's customer who never came (PATTERN002, not yet unlocked): her photo opens her detail.
			Assert.False(CustomerManager.sInstance.HasVisited(Customer.CUSTOMER_ID.PATTERN002));
			// (tapped where the screen shows it, not under the HUD, which takes the press, once the island takes touches; again
			// where a press is dropped)
			for (int i = 0; i < 3 && !InFront("DialogCustomerBook"); i++)
			{
				Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 300);
				FarmTests.Tap(CustomerBookManager.sInstance);
				Host.RunUntil(() => InFront("DialogCustomerBook"), 30);
			}
			var book = Dialog<CustomerBookDialog>("DialogCustomerBook");
			var photo = book.GetPhotoObject(Customer.CUSTOMER_ID.PATTERN002);
			var detail = PressFor<DialogBase>(photo.transform.Find("Photo"), "DialogCustomerBookDetail");
			Close(detail);
			Close(book);
			// Served on until PATTERN002 has had her first order; each new customer is welcomed as she comes.
			var lot = CustomerLotController.sInstance;
			var welcomed = new System.Collections.Generic.List<Customer.CUSTOMER_ID>();
			for (int n = 0; n < 40 && lot.GetOrderCount(Customer.CUSTOMER_ID.PATTERN002) == 0; n++)
			{
				Assert.True(Host.RunUntil(() => Singleton<WelComeManager>.I.CheckNewCustomer() || CustomerManager.sInstance.GetCustomer().Any(waiting), 3000), "no customer" + IslandFixture.Log);
				if (Singleton<WelComeManager>.I.CheckNewCustomer())
				{
					welcomed.Add(Singleton<WelComeManager>.I.GetCustomerList()[0]);
					// The first is left waiting while the player goes back to island 1, where the apron tram is summoned for
					// her; its press rides over (the tram slides away with it), and her welcome show starts by itself.
					if (welcomed.Count == 1)
					{
						var tram = MapController.sInstance.GetTramObject();
						BuildTests.Ride(tram);
						tram = MapController.sInstance.GetTramObject();
						Assert.True(Host.RunUntil(() => tram.GetComponentInChildren<TramCatController>() != null, 600), "no apron tram" + IslandFixture.Log);
						BuildTests.Ride(tram);
						Assert.True(PlayerController.sInstance.IsSecondMap());
						hud = Hud("DefaultUI/OrderLine");
						lot = CustomerLotController.sInstance;
					}
					Welcome(hud);
				}
				else serve();
			}
			Assert.True(welcomed.SequenceEqual(new[] { Customer.CUSTOMER_ID.PATTERN001, Customer.CUSTOMER_ID.PATTERN002 }), "welcomed " + string.Join(", ", welcomed));
			Assert.True(lot.GetOrderCount(Customer.CUSTOMER_ID.PATTERN006) >= 3 && lot.GetOrderCount(Customer.CUSTOMER_ID.PATTERN001) >= 2, IslandFixture.Log);
			NoExceptions();
		}
		finally
		{
			Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag, 300);
			try { if (PlayerController.sInstance.IsSecondMap()) BuildTests.Ride(MapController.sInstance.GetTramObject()); }
			finally { PlayerController.SetLevel(level); }
		}
		Assert.True(PlayerController.sInstance.IsFirstMap());
	}

	// A new customer's welcome show, called in by the HUD's order line (on island 2 it taps the cruise ship that brings
	// her) unless it has begun; her greeting's bubble pressed through (the first press ends its running letters, the next
	// the bubble); the show over.
	static void Welcome(Transform hud)
	{
		var welcome = Singleton<WelComeManager>.I;
		for (int i = 0; i < 3 && welcome.IsReady(); i++)
		{
			Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 300);
			Host.Press(hud);
			Host.RunUntil(() => !welcome.IsReady(), 30);
		}
		Assert.False(welcome.IsReady(), "no welcome show" + IslandFixture.Log);
		SpeechManager speech = null;
		Assert.True(Host.RunUntil(() => (speech = UnityEngine.Object.FindObjectsOfType<CustomerUISprite>().Select(c => c.GetComponent<SpeechManager>()).FirstOrDefault(s => s.m_SpeechBg.activeSelf)) != null, 900), "no greeting" + IslandFixture.Log);
		for (int i = 0; i < 5 && speech != null; i++)
		{
			Host.Press(speech.transform.Find("ColliderBox"));
			Host.RunFrames(10);
		}
		Assert.True(Host.RunUntil(() => welcome.IsReady() && TouchController.m_TouchableFlag, 900), "the show goes on" + IslandFixture.Log);
	}

	static int Asked(OrderListIsland2.InnerClass order, ItemList item)
	{
		return Enumerable.Range(0, order.GetItemCount()).Where(i => order.GetOrderItem(i) == item).Sum(i => order.GetOrderItemCount(i));
	}

	static int Asked(OrderList.InnerClass order, ItemList item)
	{
		return (order.Order_0 == item ? order.OrderCount_0 : 0) + (order.Order_1 == item ? order.OrderCount_1 : 0) + (order.Order_2 == item ? order.OrderCount_2 : 0);
	}

	// ---- settings
	[Fact]
	public void ConfigSwitchesKeepTheFlagsAndTheStopperOnTheUsersRecord()
	{
		bool se = PrefsAccessor.GetUseSE(), bgm = PrefsAccessor.GetUseBGM(), stopper = PrefsAccessor.GetUseStopper();
		var config = OpenConfig();
		Switch(config, "SEButton", PrefsAccessor.GetUseSE);
		Switch(config, "BGMButton", PrefsAccessor.GetUseBGM);
		Assert.Equal(!se, PrefsAccessor.GetUseSE());
		Assert.Equal(!bgm, PrefsAccessor.GetUseBGM());
		Assert.Equal(bgm, EL_Singleton<SoundManager>.GetInstance().getCurrentBGM().GetComponent<AudioSource>().mute);
		Switch(config, "StopperButton", PrefsAccessor.GetUseStopper);
		Assert.Equal(!stopper, PrefsAccessor.GetUseStopper());
		Assert.Equal(stopper ? "off" : "on", Setting().stopper);
		Host.Press(Button(config, "BackButton"));
		Switch(config, "SEButton", PrefsAccessor.GetUseSE);
		Switch(config, "BGMButton", PrefsAccessor.GetUseBGM);
		Assert.Equal(se, PrefsAccessor.GetUseSE());
		Assert.Equal(bgm, PrefsAccessor.GetUseBGM());
		Close(config);
		NoExceptions();
	}

	// The settings as the player opens them: the HUD shutter slid open by its grip, its Config button pressed.
	static ConfigDialog OpenConfig()
	{
		StartTests.OpenConfig();
		Assert.True(Host.RunUntil(() => InFront("DialogConfig"), 90), "in front: " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Host.RunFrames(10);
		return Dialog<ConfigDialog>("DialogConfig");
	}

	// Presses a switch of a dialog until the flag it keeps changes.
	static void Switch(Component dialog, string button, Func<bool> flag)
	{
		bool before = flag();
		for (int i = 0; i < 3 && flag() == before; i++) Host.Press(Button(dialog, button));
	}

	// The user's settings as the server keeps them.
	static SettingModel Setting()
	{
		UserSettingModel setting = null;
		Host.RunFrames(5);
		WebRequest.sInstance.GetUserSetting(m => setting = m, null);
		Assert.True(Host.RunUntil(() => setting != null, 300));
		return setting.setting;
	}

	// ---- family safety: a password set in the settings is asked before a ruby pack (a wrong one refused); given again
	// in the settings it turns safety off
	[Fact]
	public void AFamilySafetyPasswordSetInTheSettingsGuardsTheRubyPacksUntilItIsGivenToTurnItOff()
	{
		int ruby = AddRuby(0);
		var config = OpenConfig();
		Assert.True(PressUntil(Button(config, "SecurityButton"), () => config.m_SecurityGroup.activeSelf));
		Type(config, "NewPassword", "2468");
		Type(config, "ConfirmPassword", "2468");
		Assert.True(PressUntil(Button(config, "SetPasswordButton"), PrefsAccessor.GetUseSecurity), "not set");
		Assert.Equal("on", Setting().safety);
		Host.Press(Button(config, "BackButton"));
		Close(config);

		var shop = OpenRubyShop();
		var password = PressFor<PasswordDialog>(Button(shop, "Button_item01"), "DialogPassword");
		Type(password, "InputPassword", "1357");
		Assert.True(PressUntil(Button(password, "OKButton"), () => InFront("DialogOk")), "no refusal: " + Singleton<DialogManager>.I.ForefrontPanel);
		Close(Dialog<OkDialog>("DialogOk"));
		Type(password, "InputPassword", "2468");
		Assert.True(PressUntil(Button(password, "OKButton"), () => !InFront("DialogPassword")), "not taken");
		// Past it: the birthday is asked if none is kept yet, else the store takes the pack unpaid.
		Assert.True(Host.RunUntil(() => InFront("DialogBirth") || InFront("DialogAddRuby"), 300), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
		if (InFront("DialogBirth")) Close(Dialog<BirthDialog>("DialogBirth"));
		Assert.True(InFront("DialogAddRuby"), "in front: " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.Equal(ruby, AddRuby(0));
		Close(shop);

		config = OpenConfig();
		Assert.True(PressUntil(Button(config, "SecurityButton"), () => config.m_SecurityGroup.activeSelf));
		Type(config, "InputPassword", "2468");
		Assert.True(PressUntil(Button(config, "OKButton"), () => !PrefsAccessor.GetUseSecurity()), "not reset");
		Assert.Equal("off", Setting().safety);
		Host.Press(Button(config, "BackButton"));
		Close(config);
		NoExceptions();
	}

	// ---- accessories
	// One cat dressed in an accessory bought for coins; another renamed through its ChangeNameButton (the name typed, shown
	// on the dress-up) keeps its name, also after a restart, and is dressed in it with all the cats (the all-set button asks
	// first, its yes dresses each cat). The dress-up's own cats stay in it (the island's cats are the player's), and the
	// renamed cat dresses up again and, an apron bought to its hat, has that apron copied onto another cat by a tap on it on
	// the copy screen (a hat only tried on is not). The shop, once, and the cat in it are there after the restart.
	[Fact]
	public void AnAccessoryBoughtForCoinsIsCountedAndWorn()
	{
		// The dress-up opens from a cat's name plate once an accessory shop stands on the island (none on a fresh first
		// island): it is bought in the shop, built, and opened by a tap.
		if (GameController.GetAmuseTransform("ACCESSORYSHOP") == null) BuildAccessoryShop();
		// The opened shop, scrolled to, is lifted by a long press and put down where it stood (the move assist's decide); a
		// tap on it sends a cat near it in, whose dress-up opens.
		var amuse = GameController.GetAmuseTransform("ACCESSORYSHOP").GetComponent<AmuseBuildingManager>();
		var placed = amuse.GetComponent<ObjectManager>();
		var coord = placed.m_Coord;
		GameCamera.InstantMove(new Vector3(amuse.transform.position.x, amuse.transform.position.y, GameCamera.Get().transform.position.z));
		var point = OnShop(amuse);
		// (held until it is lifted, moved over the cell it stood on, released)
		var home = GameCamera.Get().WorldToScreenPoint(MapController.sInstance.GetMapGrid(coord).m_MapPoint);
		EngineLoop.FeedMouse(point, true, false);
		bool lifted = Host.RunUntil(TouchController.IsMovingMode, 30);
		EngineLoop.FeedMouse(home, true, false);
		Host.RunFrames(2);
		EngineLoop.FeedMouse(home, false, false);
		Host.RunFrames(2);
		Assert.True(lifted, "not lifted" + IslandFixture.Log);
		Assert.Same(placed, ObjectMoveAssistButtons.sInstance.TargetObject);
		Assert.True(PressUntil(ObjectMoveAssistButtons.sInstance.GetDecideTransform(), () => !TouchController.IsMovingMode()), "not put down at " + placed.m_Coord + IslandFixture.Log);
		Assert.Equal(coord, placed.m_Coord);
		for (int i = 0; i < 3 && !InFront("DialogAccessoryShop"); i++)
		{
			Host.RunUntil(() => TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null, 300);
			point = OnShop(amuse);
			EngineLoop.FeedMouse(point, true, false);
			Host.RunFrames(1);
			EngineLoop.FeedMouse(point, false, false);
			Host.RunUntil(() => InFront("DialogAccessoryShop"), 30);
		}
		var shop = Dialog<AccessoryShopDialog>("DialogAccessoryShop");
		PlayerController.AddMoney(1000);
		long money = PlayerController.GetMoney();
		int count = PlayerController.GetItemCount(ItemList.CLHEADFUNASSYI1), wearing = Wearing();
		TryOn(shop);
		var speech = PressFor<AccessorySpeechDialog>(Button(shop, "PositiveButton"), "DialogAccessorySpeech");
		Host.Press(Button(speech, "PurchaseButton"));
		Host.RunFrames(30);
		Assert.Equal(money - 300, PlayerController.GetMoney());
		Assert.Equal(count + 1, PlayerController.GetItemCount(ItemList.CLHEADFUNASSYI1));
		Assert.True(Wearing() > wearing, "no cat wears it");
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);

		Character cat = null;
		shop = Closet(c => !c.m_AccessoryManager.IsWearing("CLHEADFUNASSYI1") && (cat = c) != null);
		var name = PressFor<UpdateNyankoNameDialog>(Button(shop, "ChangeNameButton"), "DialogUpdateNyankoName");
		Type(name, "InputName", "Tama");
		Assert.True(PressUntil(Button(name, "OKButton"), () => !InFront("DialogUpdateNyankoName")), "not renamed" + IslandFixture.Log);
		Assert.Equal("Tama", shop.transform.Find("CharacterName").GetComponent<TextMeshHelper>().text);
		TryOn(shop);
		var all = PressFor<AccessoryAllSetDialog>(Button(shop, "AllSetButton"), "DialogAccessoryAllSet");
		Host.Press(Button(all, "PurchaseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);
		Assert.Equal(count + 1, PlayerController.GetItemCount(ItemList.CLHEADFUNASSYI1));
		Assert.True(CatController.GetAllCat().Where(c => c.IsNormal() && c.gameObject.activeInHierarchy).All(c => c.m_AccessoryManager.IsWearing("CLHEADFUNASSYI1")), "not all dressed");
		Assert.Equal("Tama", cat.m_NName);
		shop = Closet(c => c == cat);
		TryOn(shop);
		// The outfit put together in the shop (an apron bought, a ruby hat only tried on) is copied onto another cat by a tap
		// on it on the copy screen, all but the unbought hat; its finish button returns to the shop.
		TryOn(shop, "BODYPART_CLBODYAPRON1BLUE", "CLBODYAPRON1BLUE");
		Host.Press(Button(PressFor<AccessorySpeechDialog>(Button(shop, "PositiveButton"), "DialogAccessorySpeech"), "PurchaseButton"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300), "left open: " + Singleton<DialogManager>.I.ForefrontPanel);
		shop = Closet(c => c == cat);
		TryOn(shop, "HEADPART_CLHEADCINDERELLAPRINCE", "CLHEADCINDERELLAPRINCE");
		TryOn(shop, "BODYPART_CLBODYAPRON1BLUE", "CLBODYAPRON1BLUE");
		Assert.True(PressUntil(Button(shop, "CopyButton"), () => AccessoryCopyUI.sInstance.gameObject.activeSelf && !shop.gameObject.activeSelf), "no copy screen" + IslandFixture.Log);
		var copied = OnCat(c => c != cat && !c.m_AccessoryManager.IsWearing("CLBODYAPRON1BLUE"), c => c.m_AccessoryManager.IsWearing("CLBODYAPRON1BLUE"), 1);
		Assert.True(PressUntil(AccessoryCopyUI.sInstance.transform.Find("FinishButton"), () => shop.gameObject.activeSelf), "not back in the shop" + IslandFixture.Log);
		Assert.False(AccessoryCopyUI.sInstance.gameObject.activeSelf);
		Assert.True(!copied.m_AccessoryManager.IsWearing("CLHEADCINDERELLAPRINCE") && copied.m_AccessoryManager.IsWearing("CLBODYAPRON1BLUE"), "not dressed in the copied outfit");
		Close(shop);
		Assert.Equal(PlayerController.GetAllCatCount(), CatController.GetAllCat().Count);
		NoExceptions();
		// (the app sent to the background, which saves, then started again on the same data folder, the renamed cat on its
		// way out of the shop)
		EngineLoop.Pause(true);
		Host.RunFrames(30);
		Host.Shutdown();
		Host.Boot(System.IO.Path.GetDirectoryName(Application.persistentDataPath));
		Assert.True(Host.RunUntil(() => Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 1500), "no restart" + IslandFixture.Log);
		IslandFixture.Reset();
		Assert.Single(GameController.GetAmuseTransforms(), t => t.name == "ACCESSORYSHOP");
		Assert.True(AccessoryUtil.IsShopReady(), "the shop is not ready");
		Assert.Contains(CatController.GetAllCat(), c => c.IsNormal() && c.m_NName == "Tama");
		Assert.Equal(0, Host.Exceptions);
	}

	// A long press on a walking cat (the first that which takes, none standing in front of it) shows its name plate.
	static UINamePlate Plate(Func<Character, bool> which)
	{
		var plate = UIController.sInstance.NamePlate;
		OnCat(which, c => plate.gameObject.activeSelf, 15);
		Assert.True(plate.gameObject.activeSelf, "no name plate" + IslandFixture.Log);
		return plate;
	}

	// A press held up to hold frames on a walking cat (the first that which takes, none standing in front of it) until done:
	// the player scrolls to the cat first and holds still on it (a walking cat may step away).
	static Character OnCat(Func<Character, bool> which, Func<Character, bool> done, int hold)
	{
		Character cat = null;
		Func<Character, Vector3> point = c => GameCamera.Get().WorldToScreenPoint(c.transform.position + new Vector3(0f, 0.5f, 0f));
		Func<Vector3, bool> onScreen = p => p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height;
		Func<Character, bool> seen = c => Physics.RaycastAll(GameCamera.Get().ScreenPointToRay(point(c))).Where(h => !float.IsNaN(h.distance)).OrderBy(h => h.distance).Select(h => h.transform).FirstOrDefault() == c.transform;
		for (int n = 0; n < 5 && (cat == null || !done(cat)); n++)
		{
			// (the camera's own move ended first, such as the last ClosetButton's to the shop: it would undo the
			// player's scroll and leave the cat off the screen)
			Assert.True(Host.RunUntil(() => !GameCamera.IsMoved(), 900), "the camera keeps moving" + IslandFixture.Log);
			// (a cat off the screen stands still, maybe behind a rock or a tree: where none is in sight, the player scrolls to one
			// and waits for it to step out)
			Func<Character, bool> free = c => c.IsNormal() && c.gameObject.activeInHierarchy && AccessoryUtil.IsNamePlateEnableState(c.State);
			if (!CatController.GetAllCat().Any(c => free(c) && seen(c) && which(c)) && (cat = CatController.GetAllCat().FirstOrDefault(c => free(c) && which(c))) != null)
				GameCamera.InstantMove(new Vector3(cat.transform.position.x, cat.transform.position.y, GameCamera.Get().transform.position.z));
			Assert.True(Host.RunUntil(() => (cat = CatController.GetAllCat().FirstOrDefault(c => free(c) && seen(c) && which(c))) != null, 1800), "no cat" + IslandFixture.Log);
			GameCamera.InstantMove(new Vector3(cat.transform.position.x, cat.transform.position.y, GameCamera.Get().transform.position.z));
			Host.RunFrames(1);
			var at = point(cat);
			if (!onScreen(at)) continue;
			for (int i = 0; i < hold && !done(cat); i++)
			{
				EngineLoop.FeedMouse(at, true, false);
				Host.RunFrames(1);
			}
			EngineLoop.FeedMouse(at, false, false);
			Host.RunFrames(2);
			// (where the cat stepped off the point, the object behind it, such as the shop, was lifted: the player puts it back)
			if (TouchController.IsMovingMode()) PressUntil(ObjectMoveAssistButtons.sInstance.transform.Find("CancelButton"), () => !TouchController.IsMovingMode());
		}
		return cat;
	}

	// The dress-up of a cat: its name plate's ClosetButton sends the cat to the shop. The plate walks with its cat: where
	// the press missed its button and closed the plate, the player shows it again and presses once more.
	static AccessoryShopDialog Closet(Func<Character, bool> which)
	{
		for (int tries = 0; tries < 3 && !InFront("DialogAccessoryShop"); tries++)
		{
			Host.Press(Button(Plate(which), "ClosetButton"));
			Host.RunUntil(() => InFront("DialogAccessoryShop"), 30);
		}
		Host.RunFrames(10);
		Assert.True(InFront("DialogAccessoryShop"), "DialogAccessoryShop not opened by ClosetButton" + IslandFixture.Log);
		return Dialog<AccessoryShopDialog>("DialogAccessoryShop");
	}

	// The cat in the fitting room tries the accessory on (its mannequin pressed). Where its shelf stands low, the player first
	// drags the shelves up (on a shelf's board, off its mannequins) until the mannequin is laid out well in the screen.
	static void TryOn(AccessoryShopDialog shop, string mannequinName = "HEADPART_CLHEADFUNASSYI1", string accessory = "CLHEADFUNASSYI1")
	{
		var camera = UICamera.Get();
		Func<Transform> mannequin = () => shop.GetComponentsInChildren<ButtonManager>(true).Where(b => b.name == mannequinName).Select(b => b.transform).FirstOrDefault();
		Func<Vector3, float> height = p => camera.WorldToScreenPoint(p).y / Screen.height;
		for (int drag = 0; drag < 5 && (mannequin() == null || height(mannequin().position) < 0.25f); drag++)
		{
			var board = shop.GetComponentsInChildren<AccessoryShopShelf>().Select(s => s.GetComponent<BoxCollider>())
				.SelectMany(b => Enumerable.Range(0, 25).Select(i => b.transform.TransformPoint(b.center + Vector3.Scale(b.size, new Vector3(i % 5 - 2, i / 5 - 2, 0f) * 0.2f))))
				.First(p => height(p) > 0.2f && height(p) < 0.5f && Physics.Raycast(camera.ScreenPointToRay(camera.WorldToScreenPoint(p)), out RaycastHit hit) && hit.transform.GetComponent<AccessoryShopShelf>() != null);
			for (int step = 0; step <= 6; step++)
			{
				EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(0f, step * 40f, 0f)), true, false);
				Host.RunFrames(1);
			}
			// (held still before it is let go, the shelves stop with the finger)
			Host.RunFrames(1);
			EngineLoop.FeedMouse(camera.WorldToScreenPoint(board + new Vector3(0f, 240f, 0f)), false, false);
			Host.RunFrames(10);
		}
		Assert.True(mannequin() != null, mannequinName + " not on the shelves" + IslandFixture.Log);
		for (int i = 0; i < 3 && !Tried(shop, accessory); i++)
		{
			Host.Press(mannequin());
			Host.RunUntil(() => Tried(shop, accessory), 30);
		}
		Assert.True(Tried(shop, accessory), "not tried on" + IslandFixture.Log);
	}

	// Buys the accessory shop through the HUD's shop and the merchant, places it, lets the cats build it and opens it by a tap.
	static void BuildAccessoryShop()
	{
		Level(10);
		PlayerController.AddMoney(GameController.GetCoinPrice(ItemList.ACCESSORYSHOP));
		var list = PressFor<ShopDialog>(Hud("DefaultUI/SHOP"), "DialogSHOP");
		var akindo = PressFor<ShopAkindoDialog>(Shelved(list, ItemList.ACCESSORYSHOP).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		// (the shop's scrolled shelves behind,) the player then scrolls to where it comes down amid free ground (the cell the game picks under the view, with a
		// square of three free cells around it: the shop's two-cell edge).
		var map = MapController.sInstance;
		var view = GameCamera.Get().transform;
		Vector2Int near, landing = Vector2Int.zero;
		TouchController.sInstance.CheckNearPoint(view.position, out near);
		var free = map.GetAllGridCoords().OrderBy(c => Mathf.Abs(c.x - near.x) + Mathf.Abs(c.y - near.y))
			.First(c => { TouchController.sInstance.CheckNearPoint(map.GetMapGrid(c).m_MapPoint, out landing); return map.IsSpaced(landing - new Vector2Int(1, 1), 3, null); });
		GameCamera.InstantMove(new Vector3(map.GetMapGrid(free).m_MapPoint.x, map.GetMapGrid(free).m_MapPoint.y, view.position.z));
		Assert.True(PressUntil(akindo.m_BuyButton.transform, () => TouchController.IsMovingMode() && Singleton<DialogManager>.I.ForefrontPanel == null && TouchController.m_TouchableFlag), "not moving" + IslandFixture.Log);
		Assert.True(PressUntil(ObjectMoveAssistButtons.sInstance.GetDecideTransform(), () => !TouchController.IsMovingMode()), "not placed" + IslandFixture.Log);
		var amuse = GameController.GetAmuseTransform("ACCESSORYSHOP").GetComponent<AmuseBuildingManager>();
		Assert.True(Host.RunUntil(() => amuse.HasBuildingCompletion, 900), IslandFixture.Log);
		var point = OnShop(amuse);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Assert.True(Host.RunUntil(() => AccessoryUtil.IsShopReady() && TouchController.m_TouchableFlag, 600), IslandFixture.Log);
	}

	// A point of the shop on the screen where no cat stands in front of it, once the camera has come to rest.
	static Vector3 OnShop(AmuseBuildingManager amuse)
	{
		var camera = GameCamera.Get();
		Vector3 last = Vector3.zero;
		Host.RunUntil(() => { bool still = camera.transform.position == last; last = camera.transform.position; return still; }, 600);
		var bounds = amuse.GetComponent<Collider>().bounds;
		return Enumerable.Range(0, 25).Select(i => camera.WorldToScreenPoint(bounds.center + Vector3.Scale(bounds.size, new Vector3(i % 5 - 2, i / 5 - 2, 0f) * 0.2f)))
			.First(p => { var hits = Physics.RaycastAll(camera.ScreenPointToRay(p)); return hits.Where(h => !float.IsNaN(h.distance)).OrderBy(h => h.distance).Select(h => h.transform).FirstOrDefault() == amuse.transform && !hits.Any(h => h.transform.tag == "FieldAnimal"); });
	}

	// The cats wearing the accessory (the dressed one is the cat of the name plate pressed).
	static int Wearing() { return CatController.GetAllCat().Count(c => c.m_AccessoryManager.IsWearing("CLHEADFUNASSYI1")); }

	static bool Tried(AccessoryShopDialog shop, string accessory) { return shop.GetAccessoriesList().Any(a => a.name == accessory); }

}
