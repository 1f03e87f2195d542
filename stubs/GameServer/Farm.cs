// Stand-in for the game's server, farm and cat paths: cat food and flower seeds found on a friend's island, the customer book's and the flower dictionary's achievements, the flower point event.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	// CatfoodGetItemModel / FlowerSeedGetItemModel types: 1 ruby, 2 coins, else an item by id.
	const int GIFT_RUBY = 1, GIFT_COIN = 2, GIFT_ITEM = 3;
	// The client's item ids of the seeds and flowers named here: FLORISTSEEDSPRINGNORMAL (blooms FLOWERRED 212 or FLOWERWHITE
	// 213), FLORISTSEEDSPRINGGOOD 202 (FLOWERPINK 223).
	const int SPRING_SEED = 1141;
	// The client's ErrorCode for what it has no other code for (unknown gift, taken today).
	const int ERR_UNKNOWN = 1001;

	/// <summary>
	/// What a can of each CatFood.Type holds: its gift type and count (coins are added by the client, rubies here).
	/// </summary>
	public Dictionary<string, int[]> catfoods = new Dictionary<string, int[]> { { "CATFOOD", new[] { GIFT_COIN, 100 } }, { "EASTEREGG2016", new[] { GIFT_RUBY, 1 } } };

	/// <summary>
	/// Each achievement's gift in rubies.
	/// </summary>
	public int achievementGold = 5;

	partial class User
	{
		// "<kind>:<friend>" → the day it was last taken; "<book>:<id>:<rank>" achievements granted.
		public Dictionary<string, DateTime> friendGifts = new Dictionary<string, DateTime>();
		public HashSet<string> achievements = new HashSet<string>();
	}

	partial void AddFarmPaths()
	{
		// The flower parameters /parameter/get gives (the client takes them only all together): which seed (item id) the
		// moles, crabs, butterflies and orders give, out of 10000, and how often; which flowers each seed blooms into, by weight.
		JsonData param = JsonMapper.ToObject(parameters);
		string seeds = "[{\"per\":10000,\"item\":" + SPRING_SEED + ",\"quantity\":1}]";
		foreach (var key in new[] { "ORDER_SEED_TYPE_RATE", "NORMAL_MOLE_PARAM", "BIG_MOLE_PARAM", "NORMAL_CRAB_PARAM", "BIG_CRAB_PARAM", "NORMAL_BUTTERFLY_PARAM" })
			param[key] = JsonMapper.ToObject(seeds);
		// A tapped mole or crab always drops its seed.
		param["NORMAL_MOLE_SEED_RATE"] = 1.0;
		param["NORMAL_CRAB_SEED_RATE"] = 1.0;
		param["FLOWER_POP_RATE"] = JsonMapper.ToObject("[{\"seedId\":" + SPRING_SEED + ",\"flowerWeight\":[{\"flowerId\":212,\"weight\":1},{\"flowerId\":213,\"weight\":1}]},"
			+ "{\"seedId\":202,\"flowerWeight\":[{\"flowerId\":223,\"weight\":1}]}]");
		parameters = param.ToJson();
		// The dressmaker's function is open: island 2's broken one may be repaired.
		functionNotes["DRESSMAKER"] = true;
		m_ajax.Add("/catfood/getitem", c =>
		{
			int[] gift;
			if (!catfoods.TryGetValue(c.S("type"), out gift)) throw new Refusal(ERR_UNKNOWN, "no cat food " + c.S("type"));
			TakeOncePerDay(c.me, c.S("type") + ":" + c.S("targetUser"));
			if (gift[0] == GIFT_RUBY) c.user.gold += gift[1];
			return new { type = gift[0], itemId = 0, count = gift[1], text = string.Empty };
		});
		// A friend's butterfly gives once a day the seed its weights draw, into the visitor's present box.
		JsonData butterfly = param["NORMAL_BUTTERFLY_PARAM"];
		m_ajax.Add("/flower/getitem", c =>
		{
			TakeOncePerDay(c.me, "flower:" + c.S("targetUser"));
			int r = m_random.Next(butterfly.Cast<JsonData>().Sum(d => (int)d["per"]));
			JsonData seed = butterfly.Cast<JsonData>().First(d => (r -= (int)d["per"]) < 0);
			Give(c.user, "product", (int)seed["item"], (int)seed["quantity"], string.Empty);
			return new { type = GIFT_ITEM, itemId = (int)seed["item"], count = (int)seed["quantity"] };
		});
		// The client sends the ranks from 1; a rank's gift is granted once.
		m_ajax.Add("/customer/getachieve", c =>
		{
			string id = "customer:" + c.I("customerId") + ":";
			int accepted = Achieve(c.me, id + c.I("rank"));
			return new { acceptCount = accepted, ranks = Enumerable.Range(1, 5).Select(r => new { hasAccepted = c.user.achievements.Contains(id + r) }).ToList() };
		});
		// achieve1/2: 0 not reached, 1 reached, 2 taken; each reached one is granted once and comes back taken.
		m_ajax.Add("/flower/getachieve", c =>
		{
			int accepted = 0;
			var states = new int[2];
			for (int i = 0; i < 2; i++)
			{
				states[i] = c.I("achieve" + (i + 1));
				if (states[i] == 0) continue;
				accepted += Achieve(c.me, "flower:" + c.I("flowerId") + ":" + i);
				states[i] = 2;
			}
			return new { acceptCount = accepted, achieve1 = states[0], achieve2 = states[1] };
		});
	}

	// Whether the visitor finds a can of cat food on the friend's island: not yet opened there today.
	static bool CatfoodLeft(User u, int friend)
	{
		DateTime last;
		return !u.friendGifts.TryGetValue("CATFOOD:" + friend, out last) || last != DateTime.UtcNow.Date;
	}

	static void TakeOncePerDay(User u, string gift)
	{
		DateTime last;
		if (u.friendGifts.TryGetValue(gift, out last) && last == DateTime.UtcNow.Date) throw new Refusal(ERR_UNKNOWN, "already taken today");
		u.friendGifts[gift] = DateTime.UtcNow.Date;
	}

	// Grants an achievement's gift the first time: 1, else 0.
	int Achieve(User u, string achievement)
	{
		if (!u.achievements.Add(achievement)) return 0;
		u.gold += achievementGold;
		return 1;
	}
}
