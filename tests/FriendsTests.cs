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
			string body = web.UploadString("http://127.0.0.1:" + Host.Server.port + "/ajax" + path, string.Join("&", pairs));
			cookie = cookie ?? web.ResponseHeaders[HttpResponseHeader.SetCookie].Split(';')[0];
			return body;
		}
	}

	// A friend on another device: made by the server's create path, its island named and backed up from this island's
	// save as it stood with the given coins.
	static int Friend(string name, long money)
	{
		PlayerController.SetMoney(money);
		GameController.SaveAll();
		var save = SaveDataManager.GetAllSaveData();
		string cookie = null;
		string my = Post("/user/create", ref cookie, "agreement", "1", "d", Guid.NewGuid().ToString("N"));
		Post("/friendisland/create", ref cookie, "name", name, "shopLevel", "1", "extendFieldLevel", "0");
		Post("/save/backupdivided", ref cookie, "common", save["CMM"], "island1", save["LAND1"], "island2", save["LAND2"] ?? string.Empty, "isEnableOnlyAdvanced", "0");
		return int.Parse(Regex.Match(my, "\"id\":(\\d+)").Groups[1].Value);
	}

	// ---- I30 visit, like, follow: the friend's island is picked on the island map and visited; a like and a follow
	// reach the server; home again, the own island is as it was
	[Fact]
	public void VisitingAFriendSwitchesTheIslandAndTheOwnIslandComesBackAsItWas()
	{
		int friend = Friend("Nekojima", 111);
		PlayerController.SetMoney(222);
		GameController.SaveAll();
		UIController.OpenDialog("DialogMoveFriendIsland");
		var map = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		// The friend's island, once the map has laid out its islands (its own and the recommended ones) and keeps them still.
		FriendIslandIcon icon = null;
		int still = 0;
		Assert.True(Host.RunUntil(() =>
		{
			var found = map.GetComponentsInChildren<FriendIslandIcon>().FirstOrDefault(i => i.userId == friend && i.gameObject.activeInHierarchy);
			still = found != null && found == icon && Idle(map) ? still + 1 : 0;
			icon = found;
			return still >= 30;
		}, 900), State());
		Host.Press(icon.transform);
		var menu = UIController.GetDialog<FriendIslandMenuDialog>("DialogFriendIslandMenu");
		Assert.True(Host.RunUntil(() => menu.GetState() == PanelState.OPENED, 60), "menu " + menu.GetState() + State());
		Host.RunFrames(30);
		Host.Press(menu.transform.Find("VisitButton"));
		Assert.True(Host.RunUntil(() => FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900), IslandFixture.Log);
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Host.RunFrames(30);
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
		// Home again, the game shows the island map: closed by its own button.
		map = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		Assert.True(Host.RunUntil(() => map.GetState() == PanelState.OPENED, 300), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(map.transform.Find("CloseButton"));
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

	static void Open(string dialog)
	{
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		UIController.OpenDialog(dialog);
		Assert.True(Host.RunUntil(() => UIController.GetDialog<DialogBase>(dialog).GetState() == PanelState.OPENED, 90), dialog + State());
		Host.RunFrames(30);
	}

	// ---- I32 island fireworks and name: a firework bought in the decoration shop for coins is kept on the server and the
	// coins drop by its price; the name typed in the island name dialog is the server's
	[Fact]
	public void AFireworkBoughtForCoinsIsKeptOnTheServerAndTheIslandNameChanges()
	{
		PlayerController.SetMoney(1000);
		Open("DialogIslandDecoShop");
		var shop = UIController._GetDialog("DialogIslandDecoShop").transform;
		Assert.True(Host.RunUntil(() => shop.Find("Button1").gameObject.activeSelf, 300), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(shop.Find("Button1"));
		Assert.True(Host.RunUntil(() => UIController.GetDialog<DialogBase>("DialogPreviewIslandDeco").GetState() == PanelState.OPENED, 90), "preview" + State());
		Host.RunFrames(30);
		Host.Press(UIController._GetDialog("DialogPreviewIslandDeco").transform.Find("ButtonOK"));
		Assert.True(Host.RunUntil(() => !shop.gameObject.activeSelf, 900), "bought" + State());
		Assert.Equal(800, PlayerController.GetMoney());
		var fireworks = MyIsland().fireworks;
		Assert.True(fireworks.on && fireworks.typeId == 1);

		Open("DialogIslandName");
		EngineLoop.FeedKeyboard("Nyanjima");
		var input = UIController._GetDialog("DialogIslandName").transform.Find("InputName");
		Host.Press(input);
		Assert.True(Host.RunUntil(() => input.GetComponent<Keyboard>().GetText() == "Nyanjima", 90), "typed " + input.GetComponent<Keyboard>().GetText() + State());
		Host.Press(UIController._GetDialog("DialogIslandName").transform.Find("OKButton"));
		Assert.True(Host.RunUntil(() => !UIController._GetDialog("DialogIslandName").activeSelf, 900), "named" + State());
		Assert.Equal("Nyanjima", MyIsland().friendDetail.name);
		NoExceptions();
	}

	// ---- I33 traveler cats: a tap on the base not yet repaired shows its hint on the field; a traveler the server
	// sends joins the island's visitors and leaves when kicked out
	[Fact]
	public void AReceivedTravelerJoinsTheVisitorsAndLeavesWhenKickedOut()
	{
		var basePoint = UnityEngine.Object.FindObjectOfType<TravelerBasePoint>();
		// The player looks at the base and taps its ground, twice: the hint is copied each time.
		Vector3 view = GameCamera.Get().transform.position;
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		GameCamera.InstantMove(new Vector3(basePoint.transform.position.x, basePoint.transform.position.y, view.z));
		Host.RunFrames(2);
		Host.Press(basePoint.transform);
		Assert.True(Host.RunUntil(() => GameController.sInstance.m_GameTextBox.GetComponentInChildren<FieldText>() != null, 30), IslandFixture.Log);
		Host.RunFrames(100);
		Host.Press(basePoint.transform);
		Assert.NotNull(GameController.sInstance.m_GameTextBox.GetComponentInChildren<FieldText>());
		GameCamera.InstantMove(view);

		var travelers = EL_Singleton<TravelerController>.GetInstance();
		Func<int> staying = () => travelers.GetServerData().comeList.Count;
		int before = staying();
		NyankoDebugCommands.ReceiveTraveler();
		Assert.True(Host.RunUntil(() => staying() == before + 1, 300));
		NyankoDebugCommands.KickOutTraveler();
		Assert.True(Host.RunUntil(() => staying() == 0, 300));
		NoExceptions();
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

	// ---- J34 missions: the board placed on the island and tapped opens the mission board, each row with its mission's
	// progress; on the server's board each mission counts its own type and target up to its goal; counted and sent, a
	// mission at its goal is completed and leaves the board, one short of it is refused
	[Fact]
	public void TheTappedMissionBoardListsEachMissionsCountAndOnlyAMissionAtItsGoalIsCompleted()
	{
		var map = MapController.sInstance;
		var cell = map.GetAllGridCoords().First(c => map.GetMapGrid(c).m_ObjectType == MAP_ID.NONE && map.GetObject(c) == null
			&& map.GetMapGrid(c).m_TileType == MAP_ID.NONE_TILE && !map.GetTransientPuttableCoords(false).Contains(c) && !ObjectManager.m_AllObject.Any(o => o.m_Coord == c));
		map.ExtendMap(cell, new Vector2Int(1, 1));
		PlayerController.SetMoney(1000);
		UIController.GetDialog<ShopDialog>("DialogSHOP");
		GameController.sInstance.ItemPurchase(ItemList.MISSIONBOARD, false, false, cell);
		TouchController.sInstance.OnPushDecideButton();
		Host.RunFrames(2);
		Assert.Equal(1, GameController.sInstance.MissionBoardBox.transform.childCount);

		var facilities = FacilityUtil.CountFacilityBits();
		Func<Dictionary<int, long>> counts = () => MissionController.I.GetMissionList(MissionModel.Category.DEFAULT).Concat(MissionController.I.GetMissionList(MissionModel.Category.DAILY)).ToDictionary(m => m.mid, m => m.count);
		bool got = false;
		WebRequest.sInstance.ReqGetMissions(facilities, d => got = true);
		Assert.True(Host.RunUntil(() => got, 900), "missions fetched" + State());
		var before = counts();
		PlayerController.AddMoney(30);
		MissionController.I.AddCount(MissionType.FIREWORKS, 1, 3);
		MissionController.I.AddCount(MissionType.FIREWORKS, 1, 3);
		var after = counts();
		Assert.Equal(Math.Min(100, before[1] + 30), after[1]);
		Assert.Equal(before[2], after[2]);
		Assert.Equal(1, after[3]);

		// The player looks at the board and taps it: the board opens on its daily list, the fireworks mission at 1/1.
		var board = GameController.sInstance.MissionBoardBox.transform.GetChild(0);
		Assert.True(Host.RunUntil(() => Idle(null), 300), State());
		Vector3 view = GameCamera.Get().transform.position;
		GameCamera.InstantMove(new Vector3(board.position.x, board.position.y, view.z));
		Host.RunFrames(2);
		Tap(board);
		var dialog = UIController.GetDialog<MissionDialog>("DialogMissionBoard");
		Assert.True(Host.RunUntil(() => dialog.GetState() == PanelState.OPENED, 60), "board " + dialog.GetState() + State());
		var row = dialog.GetComponentsInChildren<MissionObject>().Single();
		Assert.Equal(3, row.mission.mid);
		Assert.Equal("1/1", row.transform.Find("Progress").GetComponent<TextMeshHelper>().text);
		// The board scrolls to the mission at its goal (one second) before it takes presses again.
		Host.RunFrames(60);
		Host.Press(dialog.transform.Find("CloseButton"));
		Assert.True(Host.RunUntil(() => !dialog.gameObject.activeSelf, 60), "board closed" + State());
		GameCamera.InstantMove(view);

		got = false;
		WebRequest.sInstance.ReqUpdateMissions(MissionController.I.GetMissionList(MissionModel.Category.DAILY), facilities, d => got = true);
		Assert.True(Host.RunUntil(() => got, 900), "missions sent" + State());
		bool done = false, refused = false;
		WebRequest.sInstance.ReqCompleteMission(facilities, MissionController.I.GetMissionList(MissionModel.Category.DAILY).First(m => m.mid == 3), () => done = true);
		WebRequest.sInstance.ReqCompleteMission(facilities, MissionController.I.GetMissionList(MissionModel.Category.DEFAULT).First(m => m.mid == 2), null, () => refused = true);
		Assert.True(Host.RunUntil(() => done && refused, 900), "completed and refused" + State());
		Assert.False(counts().ContainsKey(3));
		NoExceptions();
	}
}
