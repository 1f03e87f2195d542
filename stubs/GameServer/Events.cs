// Stand-in for the game's server, events part: the events held on in events.json (beside this assembly) and the paths of the event buildings, point, score and collection events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

public partial class GameServer
{
	// What a user did in the events.
	partial class User
	{
		// Seeks used by hide-and-seek event and island; trades made by exchange trade id; points sent and presents given by
		// point event key.
		public Dictionary<string, int> seeks = new Dictionary<string, int>();
		public Dictionary<int, int> trades = new Dictionary<int, int>();
		public Dictionary<string, int> eventPoints = new Dictionary<string, int>(), eventPresents = new Dictionary<string, int>();
		// Event upgrades started, by eventUpgradeItemId.
		public Dictionary<int, DateTime> upgrades = new Dictionary<int, DateTime>();
	}

	/// <summary>The events held on (events.json), read at the start.</summary>
	public readonly JsonData events = ReadEvents();

	static JsonData ReadEvents()
	{
		string file = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "events.json");
		return JsonMapper.ToObject(string.Join("\n", File.ReadAllLines(file).Where(l => !l.StartsWith("#"))));
	}

	partial void AddEventsPaths()
	{
		// The events' parameters go into the /parameter/get reply (and so into the score points /scoreevent/addpoint counts).
		JsonData param = JsonMapper.ToObject(parameters);
		foreach (var key in events["parameters"].Keys) param[key] = events["parameters"][key];
		parameters = param.ToJson();
		// The hide-and-seek events go with the login and the refresh.
		var login = m_api["/user/login"];
		m_api["/user/login"] = c =>
		{
			JsonData reply = JsonMapper.ToObject(JsonMapper.ToJson(login(c)));
			reply["user"]["hideSeeks"] = HideSeeks(c.user);
			return reply.ToJson();
		};
		var refresh = m_api["/user/refresh"];
		m_api["/user/refresh"] = c =>
		{
			JsonData reply = JsonMapper.ToObject(JsonMapper.ToJson(refresh(c)));
			reply["hideSeeks"] = HideSeeks(c.me);
			return reply.ToJson();
		};
		m_api["/user-hide-seek/seek"] = Seek;
		m_api["/exchange/show"] = c => Exchange(c.I("exchangeId"), c.me).ToJson();
		m_api["/exchange/reward"] = Trade;
		m_ajax["/flower/seteventparam"] = c => new { key = c.S("key"), alreadyGotPresentNum = PointEvent(c, "FLOWER_POINT_EVENT") };
		m_ajax["/explorer/seteventparam"] = c => new { key = c.S("key"), alreadyGotPresentNum = PointEvent(c, "EXPLORER_POINT_EVENT") };
		// json: the counts made since the last send, {"<List>":[{"eid","c"}]}.
		m_ajax["/ordercountevent/seteventparam"] = c => new { countedEventList = Counts(c, "OrderCountEventList", "order").Select(x => new { eid = x.Key, alreadyGotPresentNum = x.Value[0] }).ToList() };
		m_ajax["/itemgetcountevent/seteventparam"] = c => new { recevedList = Counts(c, "ItemGetCountEventList", "itemget").Select(x => new { eventId = x.Key, newPresentCount = x.Value[1], hasAchieved = x.Value[0] == events["countPoints"].Count }).ToList() };
		// No evolution is held: a rascal or a deco evolves when its score event's total reaches the last present point.
		m_ajax["/rascalevent/hasevolved"] = c => new { hasEvolved = Evolved(c.me, 1) };
		m_ajax["/evolveevent/hasevolved"] = c => new { hasEvolved = Evolved(c.me, c.I("scoreEventId")), point = Points(c.me, c.I("scoreEventId")) };
		m_ajax["/user-event-upgrade/start"] = c =>
		{
			int id = c.I("eventUpgradeItemId");
			if (UpgradeTarget(id) == null) throw new Refusal(5002, "no upgrade " + id);
			c.me.upgrades[id] = DateTime.UtcNow;
			return "{}";
		};
		m_ajax["/user-event-upgrade/complete"] = c =>
		{
			int id = c.I("eventUpgradeItemId");
			DateTime start;
			if (!c.me.upgrades.TryGetValue(id, out start)) throw new Refusal(5003, "upgrade not started " + id);
			if ((DateTime.UtcNow - start).TotalSeconds < (int)UpgradeTarget(id)["time"]) throw new Refusal(5004, "upgrade not done " + id);
			c.user.upgrades.Remove(id);
			return "{}";
		};
	}

	// The step of the upgrade events with this id (eventUpgradeItemId), or null.
	JsonData UpgradeTarget(int id)
	{
		return events["parameters"]["upgradeEvent"].Cast<JsonData>().SelectMany(e => e["targets"].Cast<JsonData>()).FirstOrDefault(t => (int)t["id"] == id);
	}

	static int Points(User u, int scoreEventId)
	{
		int total;
		u.scorePoints.TryGetValue(scoreEventId, out total);
		return total;
	}

	bool Evolved(User u, int scoreEventId)
	{
		var points = events["presentPoints"];
		return Points(u, scoreEventId) >= (int)points[points.Count - 1];
	}

	// Adds a count event's count; gives a present for each of countPoints that its total has reached; answers the presents
	// given in all and now.
	int[] AddCount(User u, string key, int count)
	{
		int total, given;
		u.eventPoints.TryGetValue(key, out total);
		u.eventPoints[key] = total += count;
		u.eventPresents.TryGetValue(key, out given);
		int before = given;
		for (int due = events["countPoints"].Cast<JsonData>().Count(p => (int)p <= total); given < due; given++) EventPresent(u);
		u.eventPresents[key] = given;
		return new[] { given, given - before };
	}

	// The present of a point or count event (pointEventPresent) into the user's present box.
	void EventPresent(User u)
	{
		u.presents.Add(new Present { id = m_nextPresentId++, itemId = (int)events["pointEventPresent"]["itemId"], count = (int)events["pointEventPresent"]["itemCount"], createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
	}

	// A point event's (flower, explorer) total as the client counts it (point, under its key): a present for each of the
	// event's targets it has reached; answers the presents given.
	int PointEvent(Call c, string name)
	{
		User u = c.me;
		string key = name + "/" + c.S("key");
		int points, given;
		u.eventPoints.TryGetValue(key, out points);
		u.eventPoints[key] = points = Math.Max(points, c.I("point"));
		u.eventPresents.TryGetValue(key, out given);
		JsonData e = events["parameters"].Keys.Contains(name) ? events["parameters"][name] : null;
		for (int due = e == null || (string)e["key"] != c.S("key") ? 0 : e["targets"].Cast<JsonData>().Count(t => (int)t <= points); given < due; given++)
			EventPresent(u);
		return u.eventPresents[key] = given;
	}

	// The count events' counts (each event's count since the last send), answered with the presents each has given.
	Dictionary<string, int[]> Counts(Call c, string list, string key)
	{
		JsonData counts = JsonMapper.ToObject(c.S("json"))[list];
		return counts.Cast<JsonData>().ToDictionary(x => x["eid"].ToString(), x => AddCount(c.me, key + x["eid"], (int)x["c"]));
	}

	// UserHideSeekEventModel of each event: the seeks the user has left on each island.
	JsonData HideSeeks(User u)
	{
		var list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (JsonData e in events["hideSeeks"])
		{
			var model = JsonMapper.ToObject(e.ToJson());
			model.Remove("reward");
			model["seeks"] = JsonMapper.ToObject(JsonMapper.ToJson(new[] { 1, 2 }.Select(island => new { islandId = island, remainingCount = SeeksLeft(u, e, island) }).ToList()));
			list.Add(model);
		}
		return list;
	}

	static int SeeksLeft(User u, JsonData e, int island)
	{
		int used;
		u.seeks.TryGetValue(e["id"] + "/" + island, out used);
		return Math.Max(0, (int)e["seeks"] - used);
	}

	// hideSeekObjectId, islandId: a seek of the object's event on that island, while the user has seeks left there.
	object Seek(Call c)
	{
		int objectId = c.I("hideSeekObjectId"), island = c.I("islandId");
		JsonData e = events["hideSeeks"].Cast<JsonData>().FirstOrDefault(x => x["objects"].Cast<JsonData>().Any(o => (int)o["id"] == objectId));
		if (e == null) throw new Refusal(5005, "no hide-and-seek object " + objectId);
		if (SeeksLeft(c.me, e, island) <= 0) throw new Refusal(5006, "no seeks left");
		string key = e["id"] + "/" + island;
		int used;
		c.user.seeks.TryGetValue(key, out used);
		c.user.seeks[key] = used + 1;
		var reply = new JsonData();
		reply["id"] = (int)e["id"];
		reply["reward"] = JsonMapper.ToObject("{\"type\":\"ITEM\",\"itemId\":" + e["reward"]["itemId"] + ",\"itemCount\":" + e["reward"]["itemCount"] + "}");
		reply["seeks"] = JsonMapper.ToObject(JsonMapper.ToJson(new[] { 1, 2 }.Select(i => new { islandId = i, remainingCount = SeeksLeft(c.user, e, i) }).ToList()));
		return reply.ToJson();
	}

	JsonData Exchange(int id, User u)
	{
		JsonData exchange = events["exchanges"].Cast<JsonData>().FirstOrDefault(x => (int)x["id"] == id);
		if (exchange == null) throw new Refusal(5007, "no exchange " + id);
		exchange = JsonMapper.ToObject(exchange.ToJson());
		foreach (JsonData trade in Trades(exchange)) trade["limitCount"] = TradesLeft(u, trade);
		return exchange;
	}

	static IEnumerable<JsonData> Trades(JsonData exchange)
	{
		return exchange["categories"].Cast<JsonData>().SelectMany(g => g["lines"].Cast<JsonData>()).SelectMany(l => l["trades"].Cast<JsonData>());
	}

	// A trade's limit (-1: none) less the trades the user made.
	static int TradesLeft(User u, JsonData trade)
	{
		int limit = (int)trade["limitCount"], made;
		u.trades.TryGetValue((int)trade["id"], out made);
		return limit < 0 ? -1 : Math.Max(0, limit - made);
	}

	// exchangeId, items (the trade's source items as JSON): the trade with those items, while its limit lasts.
	object Trade(Call c)
	{
		string items = JsonMapper.ToObject(c.S("items")).ToJson();
		JsonData trade = Trades(Exchange(c.I("exchangeId"), c.me)).FirstOrDefault(t => t["trade"]["items"].ToJson() == items);
		if (trade == null) throw new Refusal(5008, "no such trade");
		if ((int)trade["limitCount"] == 0) throw new Refusal(5009, "trade limit reached");
		int made;
		c.user.trades.TryGetValue((int)trade["id"], out made);
		c.user.trades[(int)trade["id"]] = made + 1;
		var reply = new JsonData();
		reply["rewards"] = trade["trade"]["rewards"];
		reply["limitCount"] = TradesLeft(c.user, trade);
		return reply.ToJson();
	}
}
