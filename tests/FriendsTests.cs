using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Friend islands, invites, island decorations, travelers and missions, on the shared booted island.</summary>
[Collection("Island")]
public class FriendsTests
{
	readonly int m_exceptions = Host.Exceptions;

	public FriendsTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	// A request from another device, by the session cookie it keeps (none at first).
	static string Post(string path, ref string cookie, params string[] form)
	{
		using (var web = new WebClient())
		{
			web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
			if (cookie != null) web.Headers[HttpRequestHeader.Cookie] = cookie;
			var pairs = Enumerable.Range(0, form.Length / 2).Select(i => form[2 * i] + "=" + Uri.EscapeDataString(form[2 * i + 1]));
			string body = web.UploadString("http://127.0.0.1:" + Host.Server.port + path, string.Join("&", pairs));
			cookie = cookie ?? web.ResponseHeaders[HttpResponseHeader.SetCookie].Split(';')[0];
			return body;
		}
	}

	// A friend on another device: made by the server's create path, its island named and backed up from this island's
	// save as it stood with the given coins.
	internal static int Friend(string name, long money) { string cookie; return Friend(name, money, out cookie); }

	static int Friend(string name, long money, out string cookie)
	{
		PlayerController.SetMoney(money);
		GameController.SaveAll();
		var save = SaveDataManager.GetAllSaveData();
		cookie = null;
		string my = Post("/ajax/user/create", ref cookie, "agreement", "1", "d", Guid.NewGuid().ToString("N"));
		Post("/ajax/friendisland/create", ref cookie, "name", name, "shopLevel", "1", "extendFieldLevel", "0");
		Post("/ajax/save/backupdivided", ref cookie, "common", save["CMM"], "island1", save["LAND1"], "island2", save["LAND2"] ?? string.Empty, "isEnableOnlyAdvanced", "0");
		return int.Parse(Regex.Match(my, "\"id\":(\\d+)").Groups[1].Value);
	}

	// ---- The way to another island, as the player goes: the ship at the anchorage tapped, it sails off and the island map opens.
	internal static MoveFriendIslandDialog IslandMap()
	{
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.Press(ShipController.I.transform);
		var map = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		Assert.True(Host.RunUntil(() => map != null && map.GetState() == PanelState.OPENED, 300), "island map" + State());
		return map;
	}

	// An island on the map, once the map has laid out its islands (the own one, the friends' and the recommended ones)
	// and keeps them still.
	internal static FriendIslandIcon Island(MoveFriendIslandDialog map, Func<FriendIslandIcon, bool> which)
	{
		FriendIslandIcon icon = null;
		int still = 0;
		Assert.True(Host.RunUntil(() =>
		{
			var found = map.GetComponentsInChildren<FriendIslandIcon>().FirstOrDefault(i => which(i) && i.gameObject.activeInHierarchy);
			still = found != null && found == icon && Idle(map) ? still + 1 : 0;
			icon = found;
			return still >= 30;
		}, 900), "no island" + State());
		return icon;
	}

	/// <summary>The friend's island visited: its island on the island map pressed, then its menu's visit; arrived.</summary>
	internal static void Visit(int friend)
	{
		Host.Press(Island(IslandMap(), i => i.userId == friend).transform);
		var menu = UIController.GetDialog<FriendIslandMenuDialog>("DialogFriendIslandMenu");
		Assert.True(Host.RunUntil(() => menu.GetState() == PanelState.OPENED, 60), "menu " + menu.GetState() + State());
		Host.RunFrames(30);
		Host.Press(menu.transform.Find("VisitButton"));
		Assert.True(Host.RunUntil(() => FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900), IslandFixture.Log);
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.RunFrames(30);
	}

	// ---- visit, like, follow: the friend's island is picked on the island map and visited; a like and a follow
	// reach the server; home again, the own island is as it was
	[Fact]
	public void VisitingAFriendSwitchesTheIslandAndTheOwnIslandComesBackAsItWas()
	{
		int friend = Friend("Nekojima", 111);
		PlayerController.SetMoney(222);
		GameController.SaveAll();
		Visit(friend);
		// The friend's save is loaded; the coins shown stay the own ones.
		Assert.Equal(111, SaveDataManager.GetSaveData().m_commonData.user.money);
		Assert.Equal(222, PlayerController.GetMoney());
		Assert.Equal(friend, FriendIslandController.GetFriendUserId());

		var ui = UIController.sInstance;
		Host.Press(ui.m_LikeButton.transform);
		Assert.True(Host.RunUntil(() => FriendIslandController.FriendIslandDetail != null && FriendIslandController.FriendIslandDetail.likeCount == 1, 300), IslandFixture.Log);
		Host.Press(ui.m_FavoriteButton.transform);
		SailorYesNoDialog sailor = null;
		Assert.True(Host.RunUntil(() => (sailor = UnityEngine.Object.FindObjectOfType<SailorYesNoDialog>()) != null, 30));
		Host.RunFrames(30);
		Host.Press(sailor.transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => ui.m_FavoriteButton.transform.Find("Friend_After_Icon").gameObject.activeSelf, 300), IslandFixture.Log);

		Assert.True(Host.RunUntil(() => Idle(null) && !sailor, 300), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(ui.transform.Find("HomeButton"));
		Assert.True(Host.RunUntil(() => !FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag() && UIController.sInstance != ui, 900), IslandFixture.Log);
		// Home again, the game shows the island map: the friend, removed from its menu there through the yes/back dialog's
		// yes, is no follow on the server; the map closed by its own button.
		var map = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		Assert.True(Host.RunUntil(() => map.GetState() == PanelState.OPENED, 300), IslandFixture.Log);
		Host.Press(Island(map, i => i.userId == friend).transform);
		Host.Press(InFront("DialogFriendIslandMenu").Find("RemoveButton"));
		Host.Press(InFront("DialogYesBack").Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => !UIController._GetDialog("DialogFriendIslandMenu").activeSelf, 300), "removed" + State());
		FriendFollowListModel follows = null;
		WebRequest.sInstance.GetFriendFollowList(r => follows = r, null);
		Assert.True(Host.RunUntil(() => follows != null, 300), IslandFixture.Log);
		Assert.DoesNotContain(follows.friends, f => f.friendDetail.userId == friend);
		Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !map.gameObject.activeSelf && Singleton<DialogManager>.I.ForefrontPanel == null, 300), IslandFixture.Log);
		Assert.Equal(222, PlayerController.GetMoney());
		Assert.False(FriendIslandController.FaildLoad);
		NoExceptions();
	}

	// The game waits for no input but the given dialog's: nothing else in front, the island taking touches, the camera still.
	static bool Idle(DialogBase front)
	{
		return Singleton<DialogManager>.I.ForefrontPanel == front && (front == null ? TouchController.m_TouchableFlag : front.GetState() == PanelState.OPENED) && (!GameCamera.IsMoved() || GameCamera.IsTrackingFinish());
	}

	// What stands in the way of input, for a failure's message.
	static string State()
	{
		return " front " + Singleton<DialogManager>.I.ForefrontPanel + " touchable " + TouchController.m_TouchableFlag + " camera moving " + GameCamera.IsMoved() + IslandFixture.Log;
	}

	// The own island as the server keeps it.
	static FriendListInfoModel MyIsland()
	{
		FriendListInfoModel mine = null;
		WebRequest.sInstance.GetMyIsland(r => mine = r.myIsland, null);
		Assert.True(Host.RunUntil(() => mine != null, 300), IslandFixture.Log);
		return mine;
	}

	// The own island's menu: the own island pressed on the island map.
	static Transform MyIslandMenu()
	{
		Host.Press(Island(IslandMap(), i => i.MyIsland).transform);
		return InFront("DialogMyIslandMenu");
	}

	// ---- invite and match: the island map's add-friend button, past the parental gate, offers the LINE invitation
	// (no LINE app here: its share does nothing); the invitation another player sent, opened on this device, brings up
	// the matching menu: its OK makes the inviter a follow on the server, and the island map opens; the same invitation
	// opened and taken again leaves the inviter following the player once; a declined or refused link's menu stays closed
	[Fact]
	public void AnInvitationOpenedOnTheDeviceMakesTheInviterAFollowFromTheMatchingMenu()
	{
		string cookie;
		int friend = Friend("Inviter", 100, out cookie);
		var map = IslandMap().transform;
		Host.Press(map.Find("AddFriendButton"));
		var gate = InFront("DialogParentalGate");
		string[] question = gate.Find("QuestionText").GetComponent<TextMeshHelper>().text.TrimEnd('=').Split('x');
		string answer = (int.Parse(question[0]) * int.Parse(question[1])).ToString();
		EngineLoop.FeedKeyboard(answer);
		Host.Press(gate.Find("InputAnswer"));
		Assert.True(Host.RunUntil(() => gate.Find("InputAnswer").GetComponent<Keyboard>().GetText() == answer, 90), "typed " + gate.Find("InputAnswer").GetComponent<Keyboard>().GetText() + " for " + answer + State());
		Host.Press(gate.Find("OKButton"));
		Host.Press(InFront("DialogConnectMethodSelect").Find("LineButton"));
		var line = InFront("DialogConnectMethodLINE");
		Assert.True(Host.RunUntil(() => line.Find("LineObjects").gameObject.activeSelf, 300), State());
		Host.Press(line.Find("LineObjects/LINEButton"));
		Host.Press(line.Find("CloseButton"));
		Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));

		Func<bool> menu = () => Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogLineMatchingMenu"
			&& Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED;
		for (int taken = 0; taken < 2; taken++)
		{
			Assert.True(Host.RunUntil(() => Idle(null), 300), State());
			Host.OpenLink(LINEMatching.GetInvitationUrl(friend.ToString()));
			ClosingOthers(menu);
			Host.Press(InFront("DialogLineMatchingMenu").Find("OKButton"));
			Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));
		}
		// The inviter's follows, as its device asks for them (its own island after them): the player once.
		var theirs = Regex.Matches(Post("/ajax/friend/followlist", ref cookie, "shopLevel", "1", "extendFieldLevel", "0"), "\"userId\":(\\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
		Assert.Equal(2, theirs.Count);
		Assert.Equal(2, theirs.Distinct().Count());
		FriendFollowListModel follows = null;
		WebRequest.sInstance.GetFriendFollowList(r => follows = r, null);
		Assert.True(Host.RunUntil(() => follows != null, 300), IslandFixture.Log);
		Assert.Contains(follows.friends, f => f.friendDetail.userId == friend);
		// A link declined by the menu's close, and one whose sender the server refuses (its error closed): the menu
		// does not come back, and the HUD's SHOP opens the shop.
		foreach (string sender in new[] { friend.ToString(), "99999" })
		{
			Assert.True(Host.RunUntil(() => Idle(null), 300), State());
			Host.OpenLink(LINEMatching.GetInvitationUrl(sender));
			ClosingOthers(menu);
			Host.Press(InFront("DialogLineMatchingMenu").Find(sender == "99999" ? "OKButton" : "CloseButton"));
			if (sender == "99999") Host.Press(InFront("DialogNetworkError").Find("OKButton"));
			Assert.False(Host.RunUntil(menu, 120), "the menu came back" + State());
			Host.Press(OrdersTests.PressFor<ShopDialog>(GameObject.Find("UI/DefaultUI/SHOP").transform, "DialogSHOP").transform.Find("CloseButton"));
		}
		Assert.False(LINEMatching.CheckLineMatchingToken());
		NoExceptions();
	}

	// Coming back to the front the game may show its other dialogs first: closed by the player until done.
	static void ClosingOthers(Func<bool> done)
	{
		Assert.True(Host.RunUntil(() =>
		{
			if (done()) return true;
			var front = Singleton<DialogManager>.I.ForefrontPanel;
			if (front != null && front.GetState() == PanelState.OPENED)
				Host.Press(front.GetComponentsInChildren<ButtonManager>().First(b => b.name == "CloseButton" || b.name == "ButtonClose").transform);
			return false;
		}, 900), State());
	}

	// The dialog once it is in front and takes presses.
	static Transform InFront(string dialog)
	{
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == dialog
			&& Singleton<DialogManager>.I.ForefrontPanel.GetState() == PanelState.OPENED, 300), dialog + State());
		Host.RunFrames(10);
		return Singleton<DialogManager>.I.ForefrontPanel.transform;
	}

	// ---- island fireworks and name: a firework bought in the decoration shop for coins is kept on the server and the
	// coins drop by its price; the name typed in the island name dialog is the server's
	[Fact]
	public void AFireworkBoughtForCoinsIsKeptOnTheServerAndTheIslandNameChanges()
	{
		PlayerController.SetMoney(1000);
		BuyFirework("Button1");
		Assert.Equal(800, PlayerController.GetMoney());
		var fireworks = MyIsland().fireworks;
		Assert.True(fireworks.on && fireworks.typeId == 1);

		Host.Press(InFront("DialogMyIslandMenu").Find("IslandName"));
		InFront("DialogIslandName");
		EngineLoop.FeedKeyboard("Nyanjima");
		var input = UIController._GetDialog("DialogIslandName").transform.Find("InputName");
		Host.Press(input);
		Assert.True(Host.RunUntil(() => input.GetComponent<Keyboard>().GetText() == "Nyanjima", 90), "typed " + input.GetComponent<Keyboard>().GetText() + State());
		Host.Press(UIController._GetDialog("DialogIslandName").transform.Find("OKButton"));
		Assert.True(Host.RunUntil(() => !UIController._GetDialog("DialogIslandName").activeSelf, 900), "named" + State());
		Assert.Equal("Nyanjima", MyIsland().friendDetail.name);
		Host.Press(InFront("DialogMyIslandMenu").Find("CloseButton"));
		Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		NoExceptions();
	}

	// A firework bought in the decoration shop from the own island's menu on the island map: its button, then the
	// preview's OK; the shop closes over the menu.
	static void BuyFirework(string button)
	{
		Host.Press(MyIslandMenu().Find("IslandDecoShop"));
		var shop = InFront("DialogIslandDecoShop");
		Assert.True(Host.RunUntil(() => shop.Find(button).gameObject.activeSelf, 300), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(shop.Find(button));
		Assert.True(Host.RunUntil(() => UIController.GetDialog<DialogBase>("DialogPreviewIslandDeco").GetState() == PanelState.OPENED, 90), "preview" + State());
		Host.RunFrames(30);
		Host.Press(UIController._GetDialog("DialogPreviewIslandDeco").transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => !shop.gameObject.activeSelf, 900), "bought" + State());
	}

	// ---- traveler cats: the base, once its ground is open, is repaired (its time skipped with ruby on the grow meter);
	// the own traveler, tapped, is dressed by its dialog's pages (an accessory and a colour) and sent off for the shortest
	// trip (its menu shows the nices it got): the server keeps it away, in what it was dressed in; its timer skipped, it
	// comes home with a treasure of the book (the dictionary's tutorial then shows the dictionary, whose tap lists the book,
	// a held treasure's icon its detail) and a letter in the mailbox (its hint shown and hidden), which a press locks on the
	// server; once the book's items are all home, a trip brings a plain item, whose notice opens, into the present box
	[Fact]
	public void TheOwnTravelerSentOffByItsDialogIsAwayOnTheServerAndComesHomeWithAPresent()
	{
		var basePoint = RepairedBase();
		Assert.True(Host.RunUntil(() => basePoint.GetMyTraveler() != null && basePoint.GetMyTraveler().State == CharacterState.MyTraveler, 300), State());

		// A trip: sent off, back by the ruby on its travel timer's meter, it lands with its present, tapped for it: the
		// present's notice, closed.
		Func<string> trip = () =>
		{
			var dialog = PressFor(basePoint.transform, "DialogMyTraveler").transform;
			// Its menu shows the nices the traveler got, as the server counts them.
			Assert.Equal(Refresh().self.goodCount.ToString(), dialog.Find("menu/likeCountText").GetComponent<TextMeshHelper>().text);
			Host.Press(dialog.Find("menu/Button0"));
			Assert.True(Host.RunUntil(() => dialog.Find("setTime").gameObject.activeSelf, 60), State());
			Host.RunFrames(10);
			Host.Press(dialog.Find("setTime/Button0"));
			Assert.True(Host.RunUntil(() => !dialog.gameObject.activeSelf && basePoint.IsDeparture(), 300), "departed" + State());
			Assert.InRange(Refresh().self.leaveTime, 3000, 3600);
			Skip(basePoint.transform, () => basePoint.GetMyTraveler() != null && basePoint.GetMyTraveler().State == CharacterState.MyTravelerPresent, 1500);
			Host.Press(basePoint.transform);
			DialogBase notice = null;
			Assert.True(Host.RunUntil(() => (notice = Singleton<DialogManager>.I.ForefrontPanel) != null && notice.name.StartsWith("DialogGet") && notice.GetState() == PanelState.OPENED, 300), "present" + State());
			Host.Press(notice.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => basePoint.GetMyTraveler().State == CharacterState.MyTraveler, 300), "home" + State());
			return notice.name;
		};
		// Dressed by its dialog (an accessory held): on the dressing pages an accessory and a colour pressed, each page's
		// button 0 saves them; the trip after leaves in them, as the server keeps it.
		PlayerController.AddItemCount(ItemList.CLBODYCINDERELLAPRINCE, 1);
		var dress = PressFor(basePoint.transform, "DialogMyTraveler").transform;
		Func<string, Transform> page = name =>
		{
			Assert.True(Host.RunUntil(() => dress.Find(name).gameObject.activeSelf && dress.Find(name).localScale == Vector3.one, 60), name + State());
			return dress.Find(name);
		};
		Host.Press(dress.Find("menu/Button1"));
		Host.Press(page("customMenu").Find("Button0"));
		Host.Press(page("customAcc").GetComponentsInChildren<TravelerAccessory>().First(a => a.GetBodyName() == "CLBODYCINDERELLAPRINCE").transform);
		Host.Press(dress.Find("customAcc/Button0"));
		Host.Press(page("customMenu").Find("Button1"));
		Color colour = EL_Singleton<TravelerController>.GetInstance().GetColorList[1].color;
		Host.Press(page("customCol").Find("TravelerColorController/Shelf0").GetComponentsInChildren<TravelerColorIcon>()[1].transform);
		Host.Press(dress.Find("customCol/Button0"));
		page("customMenu");
		Host.Press(dress.Find("CloseButton"));

		Func<int> treasures = () => PlayerController.GetItemCount(ItemList.TREASURE_001) + PlayerController.GetItemCount(ItemList.TREASURE_020);
		int before = treasures();
		Assert.Equal("DialogGetTreasure", trip());
		Assert.Equal(before + 1, treasures());
		var travel = Refresh();
		Assert.Equal(0, travel.self.leaveTime);
		Assert.Equal(ItemList.CLBODYCINDERELLAPRINCE, travel.self.body);
		Assert.Equal((Color32)colour, (Color32)travel.self.bodyColor);

		// The first book item home, the dictionary's tutorial speaks and shows the dictionary at the base; tapped, the
		// dictionary opens on the server's book, and the book's reward for the items collected is given into the present box.
		int presents = Presents().Count;
		Speeches();
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.Press(basePoint.transform.Find("Dictionary"));
		// (the reward's notice comes in front of it)
		Host.Press(InFront("DialogCommonText").Find("CloseButton"));
		var book = InFront("DialogTravelerDictionary");
		Assert.Equal(TutorialLine.QUIT_TUTORIAL, TutorialSaveManager.GetCurrentTutorialName("TravelerDictionary.param"));
		List<Drarivan.Models.TravelerBookItemModel> items = null;
		new Drarivan.Models.Apis.GetTravelerBook().Request((e, r) => items = r);
		Assert.True(Host.RunUntil(() => items != null && book.GetComponentsInChildren<TravelerDictionaryIcon>().Length > 0, 300), State());
		Assert.Equal(items.Select(i => i.item), book.GetComponentsInChildren<TravelerDictionaryIcon>().Select(i => i.GetID()));
		Drarivan.Models.TravelerBookItemAchievementModel rewards = null;
		WebRequest.sInstance.ReqTravelerRewardList(r => rewards = r, null);
		Assert.True(Host.RunUntil(() => rewards != null, 300), IslandFixture.Log);
		Assert.True(rewards.total[0].accepted);
		Assert.Equal(presents + 1, Presents().Count);
		Assert.Contains(Presents(), p => p.nm == ((int)ItemList.TREASURE_001).ToString() && p.count == "1");
		// Its reward button shows the reward lists; the collect list's tab shows each collection with its accepted mark.
		Host.Press(book.Find("RewardButton"));
		var hint = book.Find("Hint");
		Assert.True(Host.RunUntil(() => hint.localScale == Vector3.one && hint.GetComponentInChildren<TravelerHintObj>() != null, 60), "hint" + State());
		Host.Press(hint.Find("KindTab"));
		Assert.True(Host.RunUntil(() => hint.Find("TravelerRewardKindController").gameObject.activeSelf, 30), "collect list" + State());
		Assert.Equal(rewards.collect.Select(c => c.accepted), hint.GetComponentsInChildren<TravelerRewardKindObj>().Select(r => r.transform.Find("acceptedObj").gameObject.activeSelf));
		Host.Press(hint.Find("BackButton"));
		Assert.True(Host.RunUntil(() => hint.localScale == Vector3.zero, 30), "hint closed" + State());
		// A held treasure's icon pressed off its middle (still on the drawn icon, 100 units wide): its reward's notice, closed,
		// and the reward in the present box; its detail shows its icon and as many stars as its rarity; the detail's button
		// closes it.
		var held = book.GetComponentsInChildren<TravelerDictionaryIcon>().First(i => PlayerController.GetItemCount(i.GetID()) > 0);
		var point = UICamera.Get().WorldToScreenPoint(held.transform.TransformPoint(new Vector3(40f, 30f, 0f)));
		presents = Presents().Count;
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Host.Press(InFront("DialogFishingAchieveAccept").Find("CloseButton"));
		Assert.Equal(presents + 1, Presents().Count);
		Assert.Equal(((int)held.GetID()).ToString(), Presents().Last().nm);
		var detail = book.Find("DetailView");
		Assert.True(Host.RunUntil(() => detail.localScale == Vector3.one, 30), "detail" + State());
		int rare = TravelerController.I.GetTreasureParam(held.GetID()).rare;
		Assert.Equal("Item" + ((int)held.GetID()).ToString("D4"), detail.Find("Detail/Icon").GetComponent<exSprite>().textureName);
		Assert.Equal(Enumerable.Repeat("rare_star_" + rare, rare), detail.GetComponentsInChildren<exSprite>().Where(s => s.name.StartsWith("RareIcon")).Select(s => s.textureName));
		InFront("DialogTravelerDictionary");
		Host.Press(detail.Find("DetailCloseButton"));
		Assert.True(Host.RunUntil(() => !detail.gameObject.activeSelf, 30), "detail closed" + State());
		Host.Press(book.Find("CloseButton"));

		// The letter it sent lies in the mailbox, newest first; opened and its lock pressed, the server's mail is locked
		// (or unlocked).
		var box = PressFor(basePoint.transform.Find("MailBox"), "DialogTravelerMailBox").transform;
		// Its hint button shows the hint, whose back button hides it.
		var mailHint = box.Find("MailMenu/hintDialog").gameObject;
		Host.Press(box.Find("MailMenu/HintButton"));
		Assert.True(mailHint.activeSelf, "mail hint" + State());
		Host.Press(mailHint.transform.Find("BackButton"));
		Assert.False(mailHint.activeSelf, "mail hint hidden" + State());
		var row = box.Find("MailMenu/MailController/Shelf0").GetComponentInChildren<TravelerMail>();
		Assert.Equal(travel.mails[0].title, row.GetComponentInChildren<TextMeshHelper>().text);
		Host.Press(row.transform);
		Assert.True(Host.RunUntil(() => box.Find("MailView").gameObject.activeSelf, 30), State());
		Host.RunFrames(15);
		Host.Press(box.Find("MailView/LockButton"));
		Assert.True(Host.RunUntil(() => Refresh().mails[0].isFavorite != travel.mails[0].isFavorite, 30), State());
		ClosingOthers(() => Idle(null));

		// The book's items all home, the next trip brings a plain item: its notice opens and the item is in the present box.
		AddRuby(100);
		string notice = "DialogGetTreasure";
		for (int i = 0; notice == "DialogGetTreasure"; i++) { Assert.InRange(i, 0, 5); presents = Presents().Count; notice = trip(); }
		Assert.Equal("DialogGetItem", notice);
		Assert.Equal(presents + 1, Presents().Count);
		NoExceptions();
	}

	// ---- a visiting traveler: another player, who follows this island, sends its traveler off; back in front, the game
	// lands it at the repaired base; tapped, it speaks, and its dialog's nice reaches the server, counted for its owner
	// once; the traveler thanks with an item, shown by the get-item dialog and put in the present box; sent off again, its
	// visit button takes the player to its owner's island, which shows its owner's name; home again, and after island 2, it
	// stands there once and its nice still thanks
	[Fact]
	public void AVisitingTravelersNiceIsCountedForItsOwnerOnceAndThanksWithAnItem()
	{
		var basePoint = RepairedBase();
		string cookie;
		int friend = Friend("Tabineko", 100, out cookie);
		Post("/ajax/friend/follow", ref cookie, "targetUserId", PlayerController.GetUserId().ToString());
		// Sent off: back in front, it lands by parachute and walks about; tapped, its speech pressed through, its dialog opens.
		Character visitor = null;
		Func<bool, Transform> meet = depart =>
		{
			if (depart) Post("/user-travel-nya/depart", ref cookie, "timeId", "3600", "colorCode", "FFFFFF", "headId", "3090", "bodyId", "3091");
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			ClosingOthers(() => (visitor = UnityEngine.Object.FindObjectsOfType<Character>().FirstOrDefault(c => c.IsTraveler() && !c.IsMyTraveler())) != null
				&& visitor.State != CharacterState.None && !visitor.IsWorking() && Idle(null));
			Host.Press(visitor.transform);
			Assert.True(Host.RunUntil(() => IslandFixture.TutorialButton() != null, 90), "speech " + visitor.State + State());
			Speeches();
			return InFront("DialogOtherTraveler");
		};
		Action<Transform> nice = dialog =>
		{
			int presents = Presents().Count;
			Host.Press(dialog.Find("LikeIcon"));
			var thanks = UIController.GetDialog<DialogBase>("DialogGetItem");
			Assert.True(Host.RunUntil(() => thanks != null && thanks.GetState() == PanelState.OPENED, 300), "thanks" + State());
			Host.Press(thanks.transform.Find("CloseButton"));
			Assert.True(Host.RunUntil(() => !thanks.gameObject.activeSelf, 60), "thanks closed" + State());
			Assert.Equal(presents + 1, Presents().Count);
			Speeches();
		};
		nice(meet(true));
		var stay = Refresh().others.Single(o => o.islandID == friend);
		Assert.False(stay.canNice);
		Assert.Equal(1, stay.goodCount);
		// A second nice: the icon shows the limit, nothing is sent.
		Host.Press(InFront("DialogOtherTraveler").Find("LikeIcon"));
		Host.RunFrames(30);
		Assert.Equal(1, Refresh().others.Single(o => o.islandID == friend).goodCount);
		Host.Press(InFront("DialogOtherTraveler").Find("CloseButton"));
		// Its owner calls it home: back in front, the game lets it leave the island.
		Action back = () =>
		{
			Post("/user-travel-nya/back", ref cookie);
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
		};
		back();
		ClosingOthers(() => visitor == null && Idle(null));
		// Sent off again, its visit button, answered yes, takes the player to its owner's island, which shows its owner's
		// name.
		Host.Press(meet(true).Find("VisitButton"));
		Host.Press(InFront("DialogYesNoText").Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900), IslandFixture.Log);
		Assert.Equal(friend, FriendIslandController.GetFriendUserId());
		Assert.Equal("Tabineko", UIController.sInstance.m_ExperienceGauge.transform.Find("FriendIslandBG/FriendName").GetComponent<TextMeshHelper>().text);
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Home();
		// Home again, and back from island 2, each traveler staying here stands there once (60 frames after the load).
		Action once = () =>
		{
			int staying = Refresh().others.Count;
			Host.RunFrames(60);
			Assert.Equal(staying, UnityEngine.Object.FindObjectsOfType<Character>().Count(c => c.IsTraveler()));
		};
		once();
		BuildTests.RepairedTram();
		BuildTests.Ride(MapController.sInstance.GetTramObject());
		BuildTests.Ride(MapController.sInstance.GetTramObject());
		once();
		nice(meet(false));
		Host.Press(InFront("DialogOtherTraveler").Find("CloseButton"));
		back();
		NoExceptions();
	}

	// The speech bubbles shown (a traveler's, or the dictionary tutorial's once the first book item is home) pressed through:
	// the first press ends the typing, the next the bubble.
	static void Speeches()
	{
		for (int i = 0; i < 20 && Host.RunUntil(() => IslandFixture.TutorialButton() != null, 30); i++) Host.Press(IslandFixture.TutorialButton());
	}

	// The traveler base, its ground opened and the base repaired (its time skipped with ruby on the grow meter).
	static TravelerBasePoint RepairedBase()
	{
		if (PlayerController.GetLevel() < 2) BuildTests.LevelUp(2 - PlayerController.GetLevel());
		AddRuby(100);
		// The base stands on field 2: the first signboard's third field, opened field by field.
		var sign = MapController.sInstance.GetBushManager().GetSignBoards().First(b => b.m_SignboardId == 0);
		while (!MapController.sInstance.HasExtendedArea(2))
		{
			PlayerController.SetMoney(sign.GetPrice() + 100);
			int id = sign.GetNextExtendId();
			PressFor(sign.transform, "DialogExtendField");
			Host.Press(UIController._GetDialog("DialogExtendField").transform.Find("ConsumeButton"));
			Skip(sign.transform, () => ExtendFieldManager.IsExtendNum(id));
		}
		var basePoint = UnityEngine.Object.FindObjectOfType<TravelerBasePoint>();
		var travelers = EL_Singleton<TravelerController>.GetInstance();
		if (!travelers.IsRepair())
		{
			PlayerController.SetMoney(5000);
			PressFor(basePoint.transform, "DialogRepairTraveler");
			Host.Press(UIController._GetDialog("DialogRepairTraveler").transform.Find("ConsumeButton"));
			Skip(basePoint.transform, travelers.IsRepair);
		}
		return basePoint;
	}

	// A press on an island object that opens the dialog: the dialog once it takes presses.
	static DialogBase PressFor(Transform target, string dialog)
	{
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.Press(target);
		var d = UIController.GetDialog<DialogBase>(dialog);
		// (what the press met there, for a failure's message)
		var camera = GameCamera.Get();
		string met = string.Join(",", Physics.RaycastAll(camera.ScreenPointToRay(camera.WorldToScreenPoint(target.position))).Select(h => h.transform.name));
		Assert.True(Host.RunUntil(() => d != null && d.GetState() == PanelState.OPENED, 90), dialog + " met " + met + State());
		Host.RunFrames(10);
		return d;
	}

	// The time of what target waits for, skipped: its grow meter's ruby button, then the ruby dialog's OK.
	static void Skip(Transform target, Func<bool> done, int frames = 300)
	{
		if (Host.RunUntil(done, 90)) return;
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.Press(target);
		var meter = UIController.sInstance.m_GrowMeter;
		Assert.True(Host.RunUntil(() => meter.gameObject.activeSelf, 30), "meter" + State());
		Host.Press(meter.m_ShortageButton.transform);
		var ruby = UIController.GetDialog<DialogBase>("DialogUseRuby");
		Assert.True(Host.RunUntil(() => ruby.GetState() == PanelState.OPENED, 90), "ruby" + State());
		Host.Press(ruby.transform.Find("NormalButtonList/ButtonOK"));
		Assert.True(Host.RunUntil(done, frames), "skipped" + State());
	}

	// Ruby held on the server, given through the debug command.
	static void AddRuby(int count)
	{
		int ruby = -1;
		new Drarivan.Models.Apis.AddGold { itemCount = count }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300), IslandFixture.Log);
		bool done = false;
		WebRequest.sInstance.GetUserData(m => done = true);
		Assert.True(Host.RunUntil(() => done, 300));
	}

	// The travelers as the server keeps them.
	static Drarivan.Models.UserTravelerModel Refresh()
	{
		Drarivan.Models.UserTravelerModel travel = null;
		new Drarivan.Models.Apis.Refresh().Request((e, r) => travel = r.traveler);
		Assert.True(Host.RunUntil(() => travel != null, 300), IslandFixture.Log);
		return travel;
	}

	// A tap on the island where the game camera shows target clear of what walks or stands over it (a point of its ground
	// that the ray meets alone), pressed one frame and released the next.
	static void Tap(Transform target)
	{
		var camera = GameCamera.Get();
		Vector3 point = Vector3.zero;
		Assert.True(Host.RunUntil(() => Enumerable.Range(0, 25).Select(i => camera.WorldToScreenPoint(target.position + new Vector3(i % 5 - 2, i / 5 - 2, 0f) * 0.4f))
			.Any(p => Physics.RaycastAll(camera.ScreenPointToRay(point = p)).All(h => h.transform == target) && Physics.RaycastAll(camera.ScreenPointToRay(p)).Length > 0), 90), "no clear point on " + target.name);
		EngineLoop.FeedMouse(point, true, false);
		Host.RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		Host.RunFrames(1);
	}

	// ---- butterflies: a friend whose island has a flower bed (backed up with one) is visited by a player past the
	// flower bed's level: a butterfly flies there; its tap has the server give the day's seed, which the player takes from
	// the present box at home; a second visit the same day finds no butterfly
	[Fact]
	public void AFriendsButterflyGivesItsSeedOnceADayToThePresentBox()
	{
		Put(ItemList.FLOWERBED);
		int level = PlayerController.GetLevel();
		PlayerController.SetLevel(Math.Max(level, FlowerBedSettings.FLOWERBED_UNLOCK_LV));
		int friend = Friend("Hanajima", PlayerController.GetMoney()), boxed = Presents().Count;
		Visit(friend);
		ButterflyAnimationManager butterfly = null;
		Assert.True(Host.RunUntil(() => (butterfly = AnimalController.sInstance.m_ButterflyBox.GetComponentInChildren<ButterflyAnimationManager>()) != null, 300), "no butterfly" + State());
		GameCamera.InstantMove(new Vector3(butterfly.transform.position.x, butterfly.transform.position.y, GameCamera.Get().transform.position.z));
		Host.RunFrames(2);
		Tap(butterfly.transform);
		Assert.True(Host.RunUntil(() => GameController.sInstance.m_FlowerSeedBox.GetComponentInChildren<FlowerSeed>() != null, 300), "no seed" + State());
		Home();
		var presents = Presents();
		Assert.Equal(boxed + 1, presents.Count);
		var seed = (ItemList)int.Parse(presents.Last().nm);
		int seeds = PlayerController.GetItemCount(seed);
		AcceptAll();
		Assert.Equal(seeds + 1, PlayerController.GetItemCount(seed));
		Visit(friend);
		Host.RunFrames(60);
		Assert.Null(AnimalController.sInstance.m_ButterflyBox.GetComponentInChildren<ButterflyAnimationManager>());
		Home();
		// The level the other tests found.
		PlayerController.SetLevel(level);
		NoExceptions();
	}

	// The presents taken all at once from the HUD's present box; their notice closed.
	static void AcceptAll()
	{
		Host.Press(GameObject.Find("UI").transform.Find("DefaultUI/PresentBox"));
		StartTests.Shown("DialogPresentBox", "AcceptMultiple");
		StartTests.Press("DialogPresentBox", "AcceptMultiple");
		Assert.True(Host.RunUntil(() => UIController._GetDialog("DialogPresentGet").activeSelf, 300), State());
		StartTests.Close("DialogPresentGet");
		StartTests.Close("DialogPresentBox");
	}

	// Home by the HUD's home button; the island map the game shows on the way closed.
	static void Home()
	{
		var ui = UIController.sInstance;
		Host.Press(ui.transform.Find("HomeButton"));
		Assert.True(Host.RunUntil(() => !FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag() && UIController.sInstance != ui, 900), IslandFixture.Log);
		Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
	}

	// ---- missions: the board placed on the island and tapped opens the mission board, each row with its mission's
	// description and progress; a row short of its goal has no complete button; a firework bought counts the daily
	// mission, and at its goal its row's complete button completes it on the server: the accept notice shows, the row
	// leaves the board and the reward is in the present box
	[Fact]
	public void AMissionCountedByAFireworkIsCompletedByItsRowsButtonAndRewarded()
	{
		Put(ItemList.MISSIONBOARD);
		Assert.Equal(1, GameController.sInstance.MissionBoardBox.transform.childCount);
		Assert.True(Host.RunUntil(() => MissionController.I.GetMissionList(MissionModel.Category.DAILY) != null, 900), "missions" + State());

		// The player looks at the board and taps it: the board opens on its daily list, its row (the fireworks mission) in
		// view once the board has scrolled to it.
		var board = GameController.sInstance.MissionBoardBox.transform.GetChild(0);
		var dialog = UIController.GetDialog<MissionDialog>("DialogMissionBoard");
		MissionObject row = null;
		Action open = () =>
		{
			Assert.True(Host.RunUntil(() => Idle(null), 300), State());
			GameCamera.InstantMove(new Vector3(board.position.x, board.position.y, GameCamera.Get().transform.position.z));
			Host.RunFrames(2);
			Tap(board);
			Assert.True(Host.RunUntil(() => dialog.GetState() == PanelState.OPENED, 60), "board " + dialog.GetState() + State());
			row = dialog.GetComponentsInChildren<MissionObject>().Single();
			Vector3 at = Vector3.zero;
			int still = 0;
			Assert.True(Host.RunUntil(() => { still = row.transform.position == at ? still + 1 : 0; at = row.transform.position; return still > 10; }, 120), "scrolled" + State());
		};
		open();
		Assert.Equal(3, row.mission.mid);
		// Its text is the mission's description, as the server sends it.
		Assert.NotEmpty(row.transform.Find("Description").GetComponent<TextMeshHelper>().text);
		Assert.Equal(ServerMission(3).description, row.transform.Find("Description").GetComponent<TextMeshHelper>().text);
		Assert.Equal("0/1", row.transform.Find("Progress").GetComponent<TextMeshHelper>().text);
		// Short of its goal, the row has no complete button.
		Assert.False(row.transform.Find("CompleteButton").gameObject.activeSelf);
		Host.Press(dialog.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !dialog.gameObject.activeSelf, 60), "board closed" + State());

		// A firework bought (one not in use) counts the daily mission.
		var fireworks = MyIsland().fireworks;
		BuyFirework(fireworks.on && fireworks.typeId == 0 ? "Button1" : "Button0");
		Host.Press(InFront("DialogMyIslandMenu").Find("CloseButton"));
		Host.Press(InFront("DialogMoveFriendIsland").Find("CloseButton"));
		int presents = Presents().Count;
		// Coins earned count the default coin mission (m1) to its goal.
		PlayerController.AddMoney(100);

		// The board again: the row at its goal shows its complete button. The board's open sends the count, which the
		// server holds before the player presses.
		open();
		Assert.Equal("1/1", row.transform.Find("Progress").GetComponent<TextMeshHelper>().text);
		for (int i = 0; i < 30 && ServerMission(3).progressCount < 1; i++) Host.RunFrames(10);
		Assert.Equal(1, ServerMission(3).progressCount);
		Host.Press(row.transform.Find("CompleteButton"));
		var accept = InFront("DialogMissionAccept");
		Assert.True(accept.Find("AchieveAccept").gameObject.activeSelf && !accept.Find("AchieveNetworkError").gameObject.activeSelf);
		Assert.Empty(dialog.GetComponentsInChildren<MissionObject>());
		Assert.Null(ServerMission(3));
		var reward = Presents();
		Assert.Equal(presents + 1, reward.Count);
		Assert.Contains(reward, p => p.nm == ((int)ItemList.CORN).ToString() && p.count == "3");
		Host.Press(accept.Find("CloseButton"));

		// The default tab shows the default missions; m1's complete button completes it, which raises the mission level:
		// the level-up dialog follows the accept notice and closes by its button.
		Host.Press(InFront("DialogMissionBoard").Find("normalTabRoot"));
		Assert.True(Host.RunUntil(() => dialog.GetComponentsInChildren<MissionObject>().Length == 2, 60), "default tab" + State());
		var rows = dialog.GetComponentsInChildren<MissionObject>().OrderBy(r => r.mission.mid).ToList();
		Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.mission.mid));
		for (int i = 0; i < 30 && ServerMission(1).progressCount < 100; i++) Host.RunFrames(10);
		Host.Press(rows[0].transform.Find("CompleteButton"));
		Host.Press(InFront("DialogMissionAccept").Find("CloseButton"));
		var levelUp = InFront("DialogMissionLevelUp");
		Assert.NotEmpty(levelUp.Find("TitleText").GetComponent<TextMeshHelper>().text);
		Host.Press(levelUp.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !levelUp.gameObject.activeSelf, 60), "level-up closed" + State());
		Assert.Equal(2, MissionController.I.GetLevel());
		Assert.Null(ServerMission(1));
		Assert.Equal(presents + 2, Presents().Count);
		// The completed tab lists the completed missions in place of the list; the back button brings the list back.
		var boardShown = InFront("DialogMissionBoard");
		Host.Press(boardShown.Find("CompletedTab"));
		Assert.True(Host.RunUntil(() => boardShown.Find("NormalTab").gameObject.activeSelf, 300), "completed" + State());
		Assert.Equal(new[] { 1, 3 }, dialog.GetComponentsInChildren<MissionObject>().Select(r => r.mission.mid).OrderBy(i => i));
		Host.Press(boardShown.Find("NormalTab"));
		Assert.True(Host.RunUntil(() => dialog.GetComponentsInChildren<MissionObject>().Length == 1, 60), "list" + State());
		Host.Press(boardShown.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !dialog.gameObject.activeSelf && Idle(null), 300), "board closed" + State());
		// The rewards, accepted from the HUD's present box, reach the items.
		int corn = PlayerController.GetItemCount(ItemList.CORN) + Presents().Where(p => p.nm == ((int)ItemList.CORN).ToString()).Sum(p => int.Parse(p.count));
		AcceptAll();
		Assert.Equal(corn, PlayerController.GetItemCount(ItemList.CORN));

		// From level 10 the HUD's screenshot icon captures the screen into the screenshot dialog; its tweet, which a
		// development build cannot send, shows the failure view; back to the capture, and closed.
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		var icon = GameObject.Find("UI/ScreenShotIcon");
		Assert.True(icon != null, "no screenshot icon shown" + State());
		Host.Press(icon.transform);
		var shot = InFront("DialogScreenShot");
		Assert.Equal(Screen.width, shot.Find("Frame/ScreenShot").GetComponent<MeshRenderer>().material.mainTexture.width);
		Host.Press(shot.Find("ButtonTweet"));
		Assert.True(shot.Find("tweetFailedView").gameObject.activeSelf && !shot.Find("captureView").gameObject.activeSelf);
		Host.Press(shot.Find("ButtonBack"));
		Assert.True(shot.Find("captureView").gameObject.activeSelf);
		Host.Press(shot.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !shot.gameObject.activeSelf && Idle(null), 60), "screenshot closed" + State());
		NoExceptions();
	}

	// Bought in the shop (past the first levels the HUD shows it) and put down where it comes: the player first scrolls to
	// open ground where nothing stands round it (away from the ship), and back after.
	static void Put(ItemList what)
	{
		if (PlayerController.GetLevel() < 10) BuildTests.LevelUp(10 - PlayerController.GetLevel());
		PlayerController.SetMoney(1000);
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		var map = MapController.sInstance;
		Vector3 view = GameCamera.Get().transform.position;
		Vector3 ship = ShipController.I.transform.position;
		var free = map.GetAllGridCoords().First(c => map.IsSpaced(c - new Vector2Int(1, 1), 3, null) && !ObjectManager.m_AllObject.Any(o => Mathf.Abs(o.m_Coord.x - c.x) <= 1 && Mathf.Abs(o.m_Coord.y - c.y) <= 1)
			&& Mathf.Abs(map.GetPositionByCoord(c).x - ship.x) + Mathf.Abs(map.GetPositionByCoord(c).y - ship.y) > 12f);
		GameCamera.InstantMove(new Vector3(map.GetPositionByCoord(free).x, map.GetPositionByCoord(free).y, GameCamera.Get().transform.position.z));
		Host.Press(GameObject.Find("UI/DefaultUI/SHOP").transform);
		var shop = InFront("DialogSHOP").GetComponent<ShopDialog>();
		Assert.True(Host.RunUntil(() => shop.GetState() == PanelState.OPENED, 60), State());
		// (its shelf scrolled into the laid-out shelves, as the player drags them)
		var akindo = OrdersTests.PressFor<ShopAkindoDialog>(OrdersTests.Shelved(shop, what).GetComponentInChildren<ButtonManager>().transform, "DialogSHOPAkindo");
		Host.Press(akindo.m_BuyButton.transform);
		Assert.True(Host.RunUntil(() => TouchController.IsMovingMode() && Singleton<DialogManager>.I.ForefrontPanel == null, 90), State());
		Host.Press(ObjectMoveAssistButtons.sInstance.GetDecideTransform());
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 30), "placed" + State());
		// One more of the same, which the game offers the next frame (a flower bed), is turned down by the cancel button.
		Host.RunFrames(5);
		if (TouchController.IsMovingMode()) Host.Press(ObjectMoveAssistButtons.sInstance.transform.Find("CancelButton"));
		Assert.True(Host.RunUntil(() => !TouchController.IsMovingMode(), 60), "still moving" + State());
		GameCamera.InstantMove(view);
	}

	static List<PresentDetailModel> Presents()
	{
		PresentListModel list = null;
		WebRequest.sInstance.GetPresentList(r => list = r);
		Assert.True(Host.RunUntil(() => list != null, 300), IslandFixture.Log);
		return list.list;
	}

	// A mission on the server's board (null once completed), asked as another request would.
	static Drarivan.Models.MissionModel ServerMission(int id)
	{
		Drarivan.Models.Apis.Responses.ChallengeBoardModel kept = null;
		new Drarivan.Models.Apis.GetMissions(PlayerController.GetLevel(), 0, FacilityUtil.CountFacilityBits()).Request((e, d) => kept = d);
		Assert.True(Host.RunUntil(() => kept != null, 300), IslandFixture.Log);
		return kept.missions.FirstOrDefault(m => m.id == id);
	}
}
