// Stand-in for the game's server, friends area: follows, friend islands (from each user's backup), likes, island names and fireworks, invites and nearby search.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;

public partial class GameServer
{
	const int ERR_FRIEND_ALREADY_FOLLOW = 18014;
	const int ERR_FRIENDISLAND_ALREADY_REGISTERED = 20004;
	const int ERR_FRIENDISLAND_LACK_GOLD = 20009;
	const int ERR_FRIENDISLAND_ALREADY_LIKE = 20013;
	// A search finds the islands whose geohash shares this many leading characters (about 20 km).
	const int GEO_PREFIX = 4;

	/// <summary>
	/// /friendisland/setislanddeco: by islandDecoType, its price in ruby (0 where the client pays it in coins) and how many
	/// seconds it lasts.
	/// </summary>
	public Dictionary<int, int[]> islandDecos = new Dictionary<int, int[]> { { 0, new[] { 0, 3600 } }, { 1, new[] { 0, 7200 } } };

	/// <summary>
	/// The mission table: by id, its category (DEFAULT, DAILY, EVENT, SOCIAL), what it counts, its goal, the items it
	/// counts (empty: any; the client's item ids, here WHEAT 0) and its reward (an item id and count, put in the present box
	/// on completion; an item above 0, as the client takes an item present's type, 1000 + its id, only above 1000). Each
	/// default mission completed raises the board's title (the mission level). Its description is its row's text.
	/// </summary>
	public List<Mission> missions = new List<Mission>
	{
		new Mission { id = 1, category = "DEFAULT", description = "Earn 100 coins", missionType = "COIN", targetCount = 100, reward = new[] { 109, 5 } },
		new Mission { id = 2, category = "DEFAULT", description = "Harvest 3 wheat", missionType = "HARVEST", targetCount = 3, targetList = new[] { 0 }, reward = new[] { 109, 5 } },
		new Mission { id = 3, category = "DAILY", description = "Set off a firework", missionType = "FIREWORKS", targetCount = 1, reward = new[] { 109, 3 } },
	};
	const int DEFAULT_PER_TITLE = 1;
	const int MISSION_SECONDS = 24 * 3600;

	public class Mission { public int id, targetCount; public string category, description, missionType; public int[] targetList = new int[0], reward; }

	partial class User
	{
		public Dictionary<int, long> missionCounts = new Dictionary<int, long>();
		public List<int> missionsDone = new List<int>();
		public string islandName, geoHash;
		public int shopLv, extendFieldLv, decoType;
		public DateTime decoEnd;
		public List<int> follows = new List<int>(), likedBy = new List<int>();
		// The own traveler: away for departSeconds from departedAt (0: at home), in the colour and clothes it left in; the
		// nices it got on the islands it visited, the book items it brought home, the achievements and items' rewards taken,
		// its mails.
		public DateTime departedAt;
		public int departSeconds, travelHeadId, travelBodyId, travelNice, assignedAction = -1;
		public string travelColor = string.Empty;
		public List<int> bookItems = new List<int>(), bookRewarded = new List<int>(), bookCollected = new List<int>(), bookItemsRewarded = new List<int>(), nicedTravelers = new List<int>();
		public List<TravelMail> travelMails = new List<TravelMail>();
	}

	[Serializable]
	public class TravelMail { public long id; public bool isLock; public string subject, body; }

	/// <summary>
	/// The traveler book (/data/travel-nya-book): the items (the client's item ids) a traveler brings home, one a trip, in
	/// this order. Its achievements: by id, how many book items reach it and the item id and count it rewards; its
	/// collections the same, by how many book items the traveler has brought home in all. Once all are home, a trip brings
	/// travelItem (MILK 49), put in the present box (the client adds only the treasures it brings).
	/// </summary>
	public List<int> travelerBook = new List<int> { 490, 491 };
	public int travelItem = 49;
	public Dictionary<int, int[]> bookAchievements = new Dictionary<int, int[]> { { 1, new[] { 1, 490, 1 } }, { 2, new[] { 2, 491, 1 } } };
	public Dictionary<int, int[]> bookCollections = new Dictionary<int, int[]> { { 1, new[] { 2, 490, 1 } } };
	long m_nextMailId = 1;

	partial void AddFriendsPaths()
	{
		m_ajax["/friend/follow"] = c => Follow(c, false);
		m_ajax["/friend/unfollow"] = c => { c.me.follows.Remove(Find(c.I("targetUserId")).id); return new { alreadyFriend = false }; };
		m_ajax["/friend/remove"] = c => { c.me.follows.Remove(Find(c.I("targetUserId")).id); return "{}"; };
		m_ajax["/friend/quickpermit"] = c =>
		{
			Follow(c, true);
			User inviter = Find(c.I("targetUserId"));
			if (!inviter.follows.Contains(c.me.id)) inviter.follows.Add(c.me.id);
			return "{}";
		};
		m_ajax["/friend/followlist"] = c =>
		{
			c.me.shopLv = c.I("shopLevel");
			c.me.extendFieldLv = c.I("extendFieldLevel");
			return new { friends = c.user.follows.Select(id => Island(m_users[id])).ToList(), myIsland = Island(c.user) };
		};
		// Islands with a name and a backup that the user does not follow yet.
		m_ajax["/recommenduser/list"] = c => new { randomUsers = Visitable(c.me).Where(u => !c.user.follows.Contains(u.id)).Take(c.I("limit")).Select(u => Island(u)).ToList() };
		m_ajax["/friendisland/myisland"] = c => new { myIsland = Island(c.me) };
		m_ajax["/friendisland/create"] = c =>
		{
			if (c.me.islandName != null) throw new Refusal(ERR_FRIENDISLAND_ALREADY_REGISTERED, "already registered");
			c.user.islandName = c.S("name");
			c.user.shopLv = c.I("shopLevel");
			c.user.extendFieldLv = c.I("extendFieldLevel");
			return new { success = true };
		};
		m_ajax["/friendisland/changename"] = c => { c.me.islandName = c.S("name"); return new { myIsland = Island(c.user) }; };
		m_ajax["/friendisland/addlike"] = c =>
		{
			User friend = Find(c.I("friendUserId"));
			if (friend.likedBy.Contains(c.me.id)) throw new Refusal(ERR_FRIENDISLAND_ALREADY_LIKE, "already liked");
			friend.likedBy.Add(c.user.id);
			return new { friendIsland = Island(friend) };
		};
		m_ajax["/friendisland/getfriendislandinformation"] = c => new { friendIsland = Island(Find(c.I("friendUserId"))) };
		m_ajax["/friendisland/getfriendislanddivided"] = c =>
		{
			User friend = Find(c.I("id"));
			if (friend.common == null) throw new Refusal(2003, "no island data");
			string island1, island2;
			friend.islands.TryGetValue(1, out island1);
			friend.islands.TryGetValue(2, out island2);
			// The client unescapes this reply's text once before it reads it, so the saves inside keep their quotes.
			return Regex.Escape(JsonMapper.ToJson(new { common = friend.common, island_1 = island1, island_2 = island2, alreadyLike = friend.likedBy.Contains(c.me.id), alreadyFriend = c.user.follows.Contains(friend.id), isCatfood = CatfoodLeft(c.me, friend.id),
				isButterfly = FlowerBed(island1) && ButterflyLeft(c.me, friend.id) }));
		};
		// The backups hold the divided save only; a single-file save is not kept.
		m_ajax["/friendisland/getisland"] = c => { throw new Refusal(2003, "no single-file save"); };
		m_ajax["/friendisland/setislanddeco"] = c =>
		{
			int[] deco;
			if (!islandDecos.TryGetValue(c.I("islandDecoType"), out deco)) throw new Refusal(2003, "no deco " + c.S("islandDecoType"));
			if (c.me.gold < deco[0]) throw new Refusal(ERR_FRIENDISLAND_LACK_GOLD, "lack gold");
			c.user.gold -= deco[0];
			c.user.decoType = c.I("islandDecoType");
			c.user.decoEnd = DateTime.UtcNow.AddSeconds(deco[1]);
			return new { my = My(c.user), myIsland = Island(c.user) };
		};
		m_ajax["/geo/createfriend"] = c => { c.me.geoHash = c.S("hash"); return new { success = true }; };
		m_ajax["/geo/searchfriend"] = c => new { userList = Visitable(c.me).Where(u => u.geoHash != null && c.S("hash").Length >= GEO_PREFIX
			&& u.geoHash.StartsWith(c.S("hash").Substring(0, GEO_PREFIX), StringComparison.Ordinal)).Select(u => Island(u)).ToList() };
		AddTravelerPaths();
		functionNotes["MISSION"] = true;
		// The screenshot share (its HUD icon from level 10 and the config's SNS button).
		functionNotes["SNS_TWITTER"] = true;
		m_api["/mission/index"] = c => Board(c.me);
		// missions: [{"id","type","count"}], the counts the client has reached; a count never goes back.
		m_api["/mission/update"] = c =>
		{
			foreach (JsonData m in JsonMapper.ToObject(c.S("missions")).Cast<JsonData>())
			{
				long count;
				c.me.missionCounts.TryGetValue((int)m["id"], out count);
				c.user.missionCounts[(int)m["id"]] = Math.Max(count, long.Parse(m["count"].ToString()));
			}
			return Board(c.user);
		};
		foreach (var category in new[] { "level", "daily", "event", "social" })
			m_api["/mission/complete-" + category] = c =>
			{
				Mission m = missions.FirstOrDefault(x => x.id == c.I("missionId") && !c.me.missionsDone.Contains(x.id));
				long count;
				c.user.missionCounts.TryGetValue(c.I("missionId"), out count);
				if (m == null || count < m.targetCount) throw new Refusal(2003, "mission " + c.S("missionId") + " not completable");
				c.user.missionsDone.Add(m.id);
				Give(c.user, "product", m.reward[0], m.reward[1], "MISSION " + m.id);
				return Board(c.user);
			};
		m_api["/mission/archive"] = c => missions.Where(m => c.me.missionsDone.Contains(m.id)).Select(m => MissionModel(m, c.user)).ToList();
	}

	void AddTravelerPaths()
	{
		// The traveler visits the island of a user it follows (else of anyone with an island), where it stays.
		m_api["/user-travel-nya/depart"] = c =>
		{
			if (c.me.departSeconds > 0) throw new Refusal(2003, "already away");
			c.user.departedAt = DateTime.UtcNow;
			c.user.departSeconds = c.I("timeId");
			c.user.travelColor = c.S("colorCode");
			c.user.travelHeadId = c.I("headId");
			c.user.travelBodyId = c.I("bodyId");
			User host = c.user.follows.Select(id => m_users[id]).Concat(Visitable(c.user)).FirstOrDefault();
			if (host != null) host.travelers.Add(new Traveler { id = m_nextTravelerId++, userId = c.user.id, headId = c.user.travelHeadId, bodyId = c.user.travelBodyId, arrivedAt = DateTime.UtcNow });
			return "{}";
		};
		// Home again (the client asks once its timer is done, skipped with ruby or not): the next book item (once all are home,
		// the plain item) as its present and a mail.
		m_api["/user-travel-nya/back"] = c =>
		{
			if (c.me.departSeconds == 0) throw new Refusal(2003, "not away");
			c.user.departSeconds = 0;
			int item = BookItem(c.user);
			c.user.travelMails.Insert(0, new TravelMail { id = m_nextMailId++, subject = "TRAVELER_MAIL", body = item.ToString() });
			foreach (var u in m_users.Values) u.travelers.RemoveAll(t => t.userId == c.user.id);
			return TravelNya(c.user, new[] { new { type = "ITEM", itemId = item, itemCount = 1 } });
		};
		// A nice for a traveler staying here, once: counted for its owner; the traveler thanks with an item (not of the book:
		// EGG 47), put in the present box.
		m_api["/user-travel-nya/nice"] = c =>
		{
			Traveler t = c.me.travelers.FirstOrDefault(x => x.id == c.I("userTravelNyaId"));
			if (t == null || c.user.nicedTravelers.Contains(t.id)) throw new Refusal(2003, "no traveler to nice " + c.S("userTravelNyaId"));
			c.user.nicedTravelers.Add(t.id);
			Find(t.userId).travelNice++;
			Give(c.user, "product", 47, 1, "TRAVELER");
			return new[] { new { type = "ITEM", itemId = 47, itemCount = 1 } };
		};
		// A traveler that did its work here leaves and counts as cared for.
		m_api["/user-travel-nya-port/receive"] = c =>
		{
			if (c.me.travelers.RemoveAll(t => t.id == c.I("userTravelNyaId")) == 0) throw new Refusal(2003, "no traveler " + c.S("userTravelNyaId"));
			c.user.visitedCount++;
			return "{}";
		};
		m_api["/user-travel-nya-port/assign"] = c => { c.me.assignedAction = c.I("actionType"); return "{}"; };
		m_api["/user-travel-nya-message/lock"] = c => LockMail(c, true);
		m_api["/user-travel-nya-message/unlock"] = c => LockMail(c, false);
		var book = travelerBook.Select((item, i) => new { id = i + 1, itemId = item }).ToList();
		m_api["/data/travel-nya-book"] = c => book;
		// The traveler is open from the start; /parameter/get carries the book as above (the entries the dictionary lists).
		functionNotes["TRAVELER"] = true;
		JsonData param = JsonMapper.ToObject(parameters);
		param["travelNya"] = JsonMapper.ToObject(JsonMapper.ToJson(new { colors = new object[0], bookItems = book }));
		parameters = param.ToJson();
		m_api["/user-travel-nya-book-achievement/index"] = c => new
		{
			total = bookAchievements.Select(a => new { id = a.Key, itemCount = a.Value[0], description = string.Empty, accepted = c.me.bookRewarded.Contains(a.Key),
				rewards = new[] { new { type = "ITEM", itemId = a.Value[1], itemCount = a.Value[2] } } }).ToList(),
			collect = bookCollections.Select(a => new { id = a.Key, collectCount = a.Value[0], description = string.Empty, accepted = c.me.bookCollected.Contains(a.Key),
				rewards = new[] { new { type = "ITEM", itemId = a.Value[1], itemCount = a.Value[2] } } }).ToList(),
		};
		// The rewards of the achievements and collections the book items reach, each once, put in the present box.
		m_api["/user-travel-nya-book/reward"] = c =>
		{
			var reached = bookAchievements.Where(a => c.me.bookItems.Distinct().Count() >= a.Value[0] && !c.user.bookRewarded.Contains(a.Key)).ToList();
			var collected = bookCollections.Where(a => c.me.bookItems.Count >= a.Value[0] && !c.user.bookCollected.Contains(a.Key)).ToList();
			c.user.bookRewarded.AddRange(reached.Select(a => a.Key));
			c.user.bookCollected.AddRange(collected.Select(a => a.Key));
			foreach (var a in reached.Concat(collected)) Give(c.user, "product", a.Value[1], a.Value[2], "TRAVELER BOOK");
			return reached.Concat(collected).Select(a => new { type = "ITEM", itemId = a.Value[1], itemCount = a.Value[2] }).ToList();
		};
		// An item's achievement: the count the client holds of a book item; once it holds one, the item is rewarded once, put
		// in the present box.
		m_api["/user-travel-nya-book-item-achievement/reward"] = c =>
		{
			if (!c.me.bookItems.Contains(c.I("itemId")) || c.I("itemCount") < 1) throw new Refusal(2003, "item " + c.S("itemId") + " not collected");
			if (c.user.bookItemsRewarded.Contains(c.I("itemId"))) throw new Refusal(2003, "item " + c.S("itemId") + " already rewarded");
			c.user.bookItemsRewarded.Add(c.I("itemId"));
			Give(c.user, "product", c.I("itemId"), 1, "TRAVELER BOOK");
			return new { type = "ITEM", itemId = c.I("itemId"), itemCount = 1 };
		};
	}

	// The book item the user has not yet, now held; else the plain item, given into the present box.
	int BookItem(User u)
	{
		int item = travelerBook.FirstOrDefault(i => !u.bookItems.Contains(i));
		if (item == 0) Give(u, "product", item = travelItem, 1, "TRAVELER");
		else u.bookItems.Add(item);
		return item;
	}

	object LockMail(Call c, bool isLock)
	{
		TravelMail mail = c.me.travelMails.FirstOrDefault(m => m.id == long.Parse(c.S("userTravelNyaMessageId")));
		if (mail == null) throw new Refusal(2003, "no mail " + c.S("userTravelNyaMessageId"));
		mail.isLock = isLock;
		return "{}";
	}

	/// <summary>
	/// UserTravelerCharacterModel of the own traveler: away (its time left) or at home, with the presents it brought.
	/// </summary>
	object TravelSelf(User u, object presents)
	{
		double left = u.departSeconds == 0 ? 0 : Math.Max(0, u.departSeconds - (DateTime.UtcNow - u.departedAt).TotalSeconds);
		return new { id = u.id, userId = u.id, remainingTime = left, canNice = false, niceCount = u.travelNice, travelNyaColorCode = u.travelColor, headId = u.travelHeadId,
			bodyId = u.travelBodyId, comment = string.Empty, presents = presents ?? new object[0] };
	}

	object Follow(Call c, bool force)
	{
		User friend = Find(c.I("targetUserId"));
		if (c.me.follows.Contains(friend.id))
		{
			if (!force) throw new Refusal(ERR_FRIEND_ALREADY_FOLLOW, "already followed");
		}
		else c.user.follows.Add(friend.id);
		return new { alreadyFriend = true };
	}

	// Whether an island's save has a flower bed (FLOWERBED 1135) among its grids, where a friend's butterflies fly.
	static bool FlowerBed(string island)
	{
		try { return JsonMapper.ToObject(island)["map"]["grid2"]["type"].Cast<JsonData>().Any(t => (int)t == 1135); } catch (Exception) { return false; }
	}

	// Whether the visitor finds butterflies on the friend's island: the flower gift there not yet taken today (kept as
	// "flower:<friend>" with the cat food's days).
	static bool ButterflyLeft(User u, int friend)
	{
		DateTime last;
		return !u.friendGifts.TryGetValue("flower:" + friend, out last) || last != DateTime.UtcNow.Date;
	}

	IEnumerable<User> Visitable(User me)
	{
		return m_users.Values.Where(u => u != me && u.islandName != null && u.common != null);
	}

	/// <summary>
	/// FriendListInfoModel: the island's detail (the level from its backup) and its fireworks.
	/// </summary>
	object Island(User u)
	{
		int lv = 0;
		try { lv = (int)JsonMapper.ToObject(u.common)["user"]["lv"]; } catch (Exception) { }
		int left = (int)Math.Max(0, (u.decoEnd - DateTime.UtcNow).TotalSeconds);
		return new
		{
			friendDetail = new { userId = u.id, name = u.islandName ?? string.Empty, likeCount = u.likedBy.Count, lv = lv, shopLv = u.shopLv, extendFieldLv = u.extendFieldLv, titleLevel = 1 + DefaultsDone(u) / DEFAULT_PER_TITLE, address = u.id.ToString("D13") },
			fireworks = new { typeId = u.decoType, on = left > 0, limit = left },
		};
	}

	/// <summary>
	/// ChallengeBoardModel: the missions not yet completed, and the title the completed default missions reach.
	/// </summary>
	object Board(User u)
	{
		int done = DefaultsDone(u);
		return new
		{
			title = new { id = 1 + done / DEFAULT_PER_TITLE, name = "TITLE_" + (1 + done / DEFAULT_PER_TITLE), text = "TITLE_TEXT_" + (1 + done / DEFAULT_PER_TITLE), rewards = new object[0] },
			nextCount = DEFAULT_PER_TITLE - done % DEFAULT_PER_TITLE,
			missions = missions.Where(m => !u.missionsDone.Contains(m.id)).Select(m => MissionModel(m, u)).ToList(),
		};
	}

	int DefaultsDone(User u)
	{
		return missions.Count(m => m.category == "DEFAULT" && u.missionsDone.Contains(m.id));
	}

	static object MissionModel(Mission m, User u)
	{
		long count;
		u.missionCounts.TryGetValue(m.id, out count);
		return new { id = m.id, type = m.category, iconName = string.Empty, missionType = m.missionType, description = m.description, point = 0, count = count,
			othersTotalCount = 0, targetList = m.targetList, targetCount = m.targetCount, remainingTime = MISSION_SECONDS, remainingDisplayTime = MISSION_SECONDS, rewards = new[] { new { id = m.reward[0], c = m.reward[1] } }, force = false };
	}
}
