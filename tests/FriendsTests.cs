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
		FriendIslandIcon icon = null;
		Assert.True(Host.RunUntil(() => (icon = map.GetComponentsInChildren<FriendIslandIcon>().FirstOrDefault(i => i.userId == friend)) != null, 300), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(icon.transform);
		var menu = UIController.GetDialog<FriendIslandMenuDialog>("DialogFriendIslandMenu");
		Assert.True(Host.RunUntil(() => menu.GetState() == PanelState.OPENED, 60), IslandFixture.Log);
		Host.RunFrames(30);
		Host.Press(menu.transform.Find("VisitButton"));
		Assert.True(Host.RunUntil(() => FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag(), 900), IslandFixture.Log);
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

		Host.RunFrames(30);
		Host.Press(ui.transform.Find("HomeButton"));
		Assert.True(Host.RunUntil(() => !FriendIslandController.In() && Host.OnIsland && SaveDataManager.GetLoadFinishFlag() && UIController.sInstance != ui, 900), IslandFixture.Log);
		Host.RunFrames(30);
		Assert.Equal(222, PlayerController.GetMoney());
		Assert.False(FriendIslandController.FaildLoad);
		NoExceptions();
	}
}
