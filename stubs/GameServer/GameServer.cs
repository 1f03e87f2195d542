// Stand-in for the game's server: answers the client's /ajax and Api calls over HTTP on 127.0.0.1 from a record per user, kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using LitJson;

/// <summary>
/// One user per device (/ajax/user/create), known again by the session cookie the client keeps.
/// /ajax calls (HTTPRequest2) get BaseModel replies, a refusal as "error":["code","message"]; Api
/// calls (ApiRequester) get their model or a bare number, a refusal as
/// "error":{"type":...,"message":...}. Form fields come urlencoded: strings raw, numbers as text,
/// bools as true/false. An unknown path answers 404, which both clients take as a failure.
/// The record (the users and every other non-public serializable field: id counters, an area's tables) lasts across
/// restarts in the file given to the constructor: read there, written after each answered call.
/// </summary>
public partial class GameServer
{
	// CookieManager keeps a Set-Cookie only with this domain; its MainToken is the text before "%3A".
	const string COOKIE_NAME = "nyankopt";
	const string COOKIE_DOMAIN = "game-host.example";
	const int SESSION_DAYS = 30;
	// How long a received traveler stays, in seconds; there is no time table for timeId here.
	const int TRAVELER_STAY = 24 * 3600;
	// Item presents are client-applied: the client reads the type as 1000 + the item's ObjectId.
	const int PRESENT_ITEM_TYPE = 1000;
	// The client's present types: ruby ("gold") is applied here, coins ("money") and cat coins by the client.
	const int PRESENT_GOLD_TYPE = 1, PRESENT_MONEY_TYPE = 2, PRESENT_CATCOIN_TYPE = 7;

	class Refusal : Exception
	{
		public readonly int code;
		public Refusal(int code, string message) : base(message) { this.code = code; }
	}

	[Serializable]
	class Present { public long id; public int itemId, count; public string createdAt, type = "product", text = string.Empty; }

	[Serializable]
	class Traveler { public int id, userId, headId, bodyId; public DateTime arrivedAt; }

	// Each area may add the fields it keeps (serializable, as the record is saved whole).
	[Serializable]
	partial class User
	{
		public int id, gold, visitedCount;
		public string token = Guid.NewGuid().ToString("N"), deviceId, common;
		public bool useFamilySafety, useStopper, useNotify;
		public Dictionary<int, string> islands = new Dictionary<int, string>();
		public List<Present> presents = new List<Present>();
		public List<Traveler> travelers = new List<Traveler>();
		public Dictionary<int, int> scorePoints = new Dictionary<int, int>();
	}

	/// <summary>
	/// One request: its form fields and the user its session cookie names.
	/// </summary>
	class Call
	{
		readonly Dictionary<string, string> m_form = new Dictionary<string, string>();
		readonly HttpListenerResponse m_response;
		public readonly User user;

		public Call(HttpListenerContext context, Dictionary<int, User> users)
		{
			m_response = context.Response;
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			foreach (string pair in body.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) m_form[Unescape(pair.Substring(0, eq))] = Unescape(pair.Substring(eq + 1));
			}
			// The client sends back the whole Set-Cookie line it kept: "nyankopt=<token>%3A<id>; domain=...".
			foreach (string part in (context.Request.Headers["Cookie"] ?? string.Empty).Split(';'))
			{
				string[] kv = part.Trim().Split('=');
				if (kv.Length == 2 && kv[0] == COOKIE_NAME)
				{
					string token = kv[1].Split(new[] { "%3A" }, StringSplitOptions.None)[0];
					user = users.Values.FirstOrDefault(u => u.token == token);
				}
			}
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public string S(string key) { string v; return m_form.TryGetValue(key, out v) ? v : string.Empty; }

		public int I(string key) { return int.Parse(S(key), CultureInfo.InvariantCulture); }

		public bool B(string key) { return S(key) == "true"; }

		public List<long> Ids(string key)
		{
			return S(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => long.Parse(x, CultureInfo.InvariantCulture)).ToList();
		}

		public User me { get { if (user == null) throw new Refusal(2003, "no session"); return user; } }

		public void Sign(User u)
		{
			m_response.AppendHeader("Set-Cookie", COOKIE_NAME + "=" + u.token + "%3A" + u.id + "; domain=" + COOKIE_DOMAIN
				+ "; path=/; expires=" + DateTime.UtcNow.AddDays(SESSION_DAYS).ToString("R", CultureInfo.InvariantCulture));
		}
	}

	readonly int m_port;
	readonly string m_file;
	readonly Dictionary<int, User> m_users = new Dictionary<int, User>();
	readonly Dictionary<string, Func<Call, object>> m_ajax;
	readonly Dictionary<string, Func<Call, object>> m_api;
	HttpListener m_listener;
	Thread m_thread;
	int m_nextUserId = 1;
	int m_nextTravelerId = 1;
	long m_nextPresentId = 1;

	/// <summary>
	/// The /parameter/get reply (ServerParameterModel). The lists the client iterates start empty; the shop's badge
	/// version is 1, newer than a fresh save's 0 (from level 10 the shop's NEW badge shows until the shop is opened).
	/// </summary>
	public string parameters = "{\"shop\":[],\"ui\":[],\"SHOP_ACCESSORY\":[],\"BADGE_PARAMS\":{\"badgeVersion\":1}}";

	/// <summary>
	/// /function/getfunctionnote: function key and whether it is enabled.
	/// </summary>
	public Dictionary<string, bool> functionNotes = new Dictionary<string, bool>();

	/// <summary>
	/// Asset bundles by list (texture, accessory, island, init-island, opening, sound): name and version.
	/// </summary>
	public Dictionary<string, Dictionary<string, int>> assets = new Dictionary<string, Dictionary<string, int>>();

	/// <summary>
	/// /tutorialskip/getskipnote: by tutorial name, the users who may skip it.
	/// </summary>
	public Dictionary<string, List<int>> tutorialSkips = new Dictionary<string, List<int>>();

	/// <summary>
	/// Login's "logger": whether the client sends its action logs.
	/// </summary>
	public bool logger;

	/// <summary>
	/// The client's own GameController defaults, which its comment says the server keeps in step with.
	/// </summary>
	public int rockstarMaxStars = 3;
	public int rockstarInterval = 12;

	/// <summary>
	/// What /report/nyanko and /save/errorbackuplog were sent.
	/// </summary>
	public readonly List<string> reports = new List<string>();

	public GameServer(int port, string file = null)
	{
		m_port = port;
		m_file = file;
		m_ajax = new Dictionary<string, Func<Call, object>>
		{
			{ "/user/create", CreateUser },
			{ "/user/my", c => new { my = My(c.me) } },
			{ "/present/list", ListPresents },
			{ "/present/accept", AcceptPresents },
			{ "/advanced/checkrecommendstatus", c => new { isRecommendedAdvancedUser = false } },
			{ "/function/getfunctionnote", c => new { elements = functionNotes.Select(f => new { functionKey = f.Key, isEnable = f.Value }).ToList() } },
			{ "/parameter/get", c => parameters },
			{ "/tutorialskip/getskipnote", c => new { elements = tutorialSkips.Select(t => new { tutorialName = t.Key, userIds = t.Value }).ToList() } },
			{ "/rockstar/getparameter", c => new { maxStarNum = rockstarMaxStars, interval = rockstarInterval, itemList = new object[0] } },
			{ "/asset/texture", c => new { downloadTextureList = Assets("texture") } },
			{ "/asset/accessory", c => new { downloadAccessoryList = Assets("accessory") } },
			{ "/asset/island", c => new { assetList = Assets("island") } },
			{ "/asset/init-island", c => new { assetList = Assets("init-island"), openingList = Assets("opening") } },
			{ "/asset/sound", c => new { downloadSoundList = Assets("sound") } },
			{ "/save/backupdivided", c => SetBackup(c.me, c.S("common"), new Dictionary<int, string> { { 1, c.S("island1") }, { 2, c.S("island2") } }) },
			// The save the client holds is kept as the backup; no repair is pending, so it is done.
			{ "/user-maintenance/execute", c =>
				{
					SetBackup(c.me, c.S("common"), JsonMapper.ToObject(c.S("islands")).Cast<JsonData>().ToDictionary(x => (int)x["islandId"], x => (string)x["data"]));
					return new { status = "FINISH", user = new { id = c.user.id } };
				} },
			{ "/user-maintenance/complete", c => "{}" },
			{ "/scoreevent/addpoint", AddScorePoint },
			{ "/report/nyanko", c => Report("/report/nyanko", c.S("data")) },
			{ "/save/errorbackuplog", c => Report("/save/errorbackuplog", c.S("msg") + " " + c.S("data")) },
		};
		m_api = new Dictionary<string, Func<Call, object>>
		{
			{ "/user/login", c =>
				{
					c.Sign(c.me);
					return new { user = UserModel(c.user, c.B("force")), logger = logger };
				} },
			{ "/user/refresh", c => new { travelNya = TravelNya(c.me), hideSeeks = new object[0] } },
			// The start button's action log: nothing is kept, the reply is Null.
			{ "/actionlog/pushstart", c => "{}" },
			{ "/admin/debug-command/add-gold", c => c.me.gold += c.I("itemCount") },
			{ "/admin/debug-command/get-present", c =>
				{
					var p = new Present { id = m_nextPresentId++, itemId = c.I("itemId"), count = c.I("itemCount"), createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
					c.me.presents.Add(p);
					return new { itemId = p.itemId, itemCount = p.count };
				} },
			// -1 leaves a part unspecified; there is no colour or time table, so colorId and timeId
			// are not kept and the client shows its default colour.
			{ "/admin/debug-command/receive-travel-nya", c =>
				{
					User u = c.me;
					User from = m_users.Values.FirstOrDefault(x => x != u) ?? u;
					u.travelers.Add(new Traveler { id = m_nextTravelerId++, userId = from.id, headId = c.I("headId"), bodyId = c.I("bodyId"), arrivedAt = DateTime.UtcNow });
					return u.travelers.Count;
				} },
			{ "/admin/debug-command/kick-out-travel-nya", c =>
				{
					int count = c.me.travelers.Count;
					c.user.visitedCount += count;
					c.user.travelers.Clear();
					return count;
				} },
			// No operator directory here: any username and password are taken.
			{ "/admin/copy/create", c =>
				{
					User from = Find(c.I("userId"));
					User copy = NewUser();
					copy.gold = from.gold;
					copy.useFamilySafety = from.useFamilySafety;
					copy.useStopper = from.useStopper;
					copy.useNotify = from.useNotify;
					SetBackup(copy, from.common, from.islands);
					copy.presents.AddRange(from.presents.Select(p => new Present { id = m_nextPresentId++, itemId = p.itemId, count = p.count, createdAt = p.createdAt }));
					return copy.id;
				} },
			{ "/admin/debug-command/get-backup", c =>
				{
					User from = Find(c.I("userId"));
					if (c.B("rewrite"))
					{
						SetBackup(c.me, from.common, from.islands);
					}
					return Backup(from);
				} },
		};
		AddStartPaths();
		AddBuildPaths();
		AddFarmPaths();
		AddOrdersPaths();
		AddFishingPaths();
		AddEventsPaths();
		AddFriendsPaths();
		AddDebugPaths();
		if (m_file != null && File.Exists(m_file))
		{
			using (var stream = File.OpenRead(m_file))
			{
				var record = (Dictionary<string, object>)new BinaryFormatter().Deserialize(stream);
				foreach (FieldInfo f in RecordFields())
				{
					object value;
					if (record.TryGetValue(f.Name, out value)) f.SetValue(this, value);
				}
			}
		}
	}

	// The fields the record file keeps: the non-public ones of serializable data, not the port, file, listener or path tables.
	IEnumerable<FieldInfo> RecordFields()
	{
		return GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType.IsSerializable
			&& f.Name != "m_port" && f.Name != "m_file" && f.Name != "m_ajax" && f.Name != "m_api");
	}

	void Save()
	{
		if (m_file == null) return;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_file)));
		using (var stream = File.Create(m_file + ".new"))
			new BinaryFormatter().Serialize(stream, RecordFields().ToDictionary(f => f.Name, f => f.GetValue(this)));
		File.Copy(m_file + ".new", m_file, true);
		File.Delete(m_file + ".new");
	}

	// Each area adds its paths to m_ajax and m_api in its own file (stubs/GameServer/<Area>.cs).
	partial void AddStartPaths();
	partial void AddBuildPaths();
	partial void AddFarmPaths();
	partial void AddOrdersPaths();
	partial void AddFishingPaths();
	partial void AddEventsPaths();
	partial void AddFriendsPaths();
	partial void AddDebugPaths();

	public int port { get { return m_port; } }

	public void Start()
	{
		m_listener = new HttpListener();
		m_listener.Prefixes.Add("http://127.0.0.1:" + m_port + "/");
		m_listener.Start();
		m_thread = new Thread(Serve) { IsBackground = true };
		m_thread.Start();
	}

	public void Stop()
	{
		m_listener.Close();
		m_thread.Join();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = m_listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			Answer(context);
		}
	}

	void Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		bool ajax = path.StartsWith("/ajax/");
		if (ajax)
		{
			path = path.Substring("/ajax".Length);
		}
		int status = 200;
		string body;
		Func<Call, object> handler;
		if (ajax && path.StartsWith("/actionlog/"))
		{
			// Action logs: the client ignores the reply.
			handler = c => "{}";
		}
		else if (!(ajax ? m_ajax : m_api).TryGetValue(path, out handler))
		{
			handler = null;
		}
		try
		{
			if (handler == null)
			{
				status = 404;
				body = "{}";
			}
			else
			{
				lock (m_users)
				{
					try
					{
						object reply = handler(new Call(context, m_users));
						// Api<int> takes a bare number, which JsonMapper does not write at top level.
						body = reply as string ?? (reply is int ? reply.ToString() : JsonMapper.ToJson(reply));
					}
					finally
					{
						Save();
					}
				}
			}
		}
		catch (Refusal e)
		{
			body = ajax ? JsonMapper.ToJson(new { error = new[] { e.code.ToString(), e.Message } })
				// An Api refusal of too little gold names the missing amount, which the client shows in its ruby caution.
				: JsonMapper.ToJson(new { error = new { type = e.code == ERR_GOLD_LACK_GOLD ? "SHORTAGE_GOLD" : "CRITICAL", message = e.Message } });
		}
		catch (Exception e)
		{
			status = 500;
			body = JsonMapper.ToJson(new { error = new { type = "CRITICAL", message = e.Message } });
		}
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json; charset=utf-8";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	User NewUser()
	{
		var u = new User { id = m_nextUserId++ };
		m_users.Add(u.id, u);
		return u;
	}

	User Find(int id)
	{
		User u;
		if (!m_users.TryGetValue(id, out u)) throw new Refusal(2003, "no user " + id);
		return u;
	}

	/// <summary>
	/// agreement, d (device id) and the referrer fields a, c, p. A known device gets its user's
	/// session back with 3004, which the client also takes as created.
	/// </summary>
	object CreateUser(Call c)
	{
		string device = c.S("d");
		if (device.Length == 0) throw new Refusal(3001, "no device id");
		User u = m_users.Values.FirstOrDefault(x => x.deviceId == device);
		if (u != null)
		{
			c.Sign(u);
			throw new Refusal(3004, "already registered");
		}
		u = NewUser();
		u.deviceId = device;
		c.Sign(u);
		return new { my = My(u) };
	}

	/// <summary>
	/// acceptedIds are the presents the client has applied since it accepted them: confirmed and dropped.
	/// </summary>
	object ListPresents(Call c)
	{
		List<long> applied = c.Ids("acceptedIds");
		c.me.presents.RemoveAll(p => applied.Contains(p.id));
		return new { pageNum = 0, hasNext = false, list = Details(c.user), acceptList = Accepted(applied, new List<Present>(), c.user), my = My(c.user) };
	}

	/// <summary>
	/// ids: the presents to take. Item presents are applied by the client, so they go back as
	/// acceptClientIds and counts by type; the rest follow as nextPresents.
	/// </summary>
	object AcceptPresents(Call c)
	{
		List<long> ids = c.Ids("ids");
		List<Present> taken = c.me.presents.Where(p => ids.Contains(p.id)).ToList();
		c.user.presents.RemoveAll(taken.Contains);
		c.user.gold += taken.Where(p => p.type == "gold").Sum(p => p.count);
		return new { pageNum = 0, hasNext = false, acceptList = Accepted(new List<long>(), taken, c.user), my = My(c.user) };
	}

	object Accepted(List<long> confirmed, List<Present> taken, User u)
	{
		return new
		{
			acceptedIds = confirmed,
			typeAcceptedNumMap = taken.Where(p => p.type == "gold").GroupBy(p => PRESENT_GOLD_TYPE).Select(g => new { type = g.Key, num = g.Sum(p => p.count) }).ToList(),
			acceptClientIds = taken.Where(p => p.type != "gold").Select(p => p.id).ToList(),
			typeAcceptClientNumMap = taken.Where(p => p.type != "gold").GroupBy(p => p.type == "money" ? PRESENT_MONEY_TYPE : p.type == "catcoin" ? PRESENT_CATCOIN_TYPE : PRESENT_ITEM_TYPE + p.itemId)
				.Select(g => new { type = g.Key, num = g.Sum(p => p.count) }).ToList(),
			errorMap = new object[0],
			nextPresents = Details(u),
			hasNext = false,
		};
	}

	/// <summary>
	/// PresentBoxDialog reads a numeric nm as the item's ObjectId; the other kinds are named by their type.
	/// </summary>
	static object Details(User u)
	{
		return u.presents.Select(p => new { id = p.id, text = p.text, type = p.type, nm = p.type == "product" ? p.itemId.ToString() : p.type, count = p.count.ToString(), createdAt = p.createdAt }).ToList();
	}

	/// <summary>
	/// scoreEventId, json {"datas":[{"itemId","count"}]}: each item counts the points that
	/// parameters' SCORE_EVENT_INFO_POINT_LIST gives it in that event.
	/// </summary>
	object AddScorePoint(Call c)
	{
		int eventId = c.I("scoreEventId");
		JsonData param = JsonMapper.ToObject(parameters);
		var points = param.ContainsKey("SCORE_EVENT_INFO_POINT_LIST") ? param["SCORE_EVENT_INFO_POINT_LIST"].Cast<JsonData>().ToList() : new List<JsonData>();
		var items = JsonMapper.ToObject(c.S("json"))["datas"].Cast<JsonData>().ToList();
		int total;
		c.me.scorePoints.TryGetValue(eventId, out total);
		foreach (JsonData item in items)
		{
			JsonData point = points.FirstOrDefault(p => (int)p["scoreEventId"] == eventId && (int)p["itemId"] == (int)item["itemId"]);
			total += point == null ? 0 : (int)point["point"] * (int)item["count"];
		}
		c.user.scorePoints[eventId] = total;
		return new { scoreEventId = eventId.ToString(), hasNewAchieve = false, itemIdList = items.Select(x => (int)x["itemId"]).ToList(), totalPoint = total };
	}

	object Report(string path, string data)
	{
		reports.Add(path + " " + data);
		return "{}";
	}

	static object My(User u)
	{
		return new { id = u.id, gold = u.gold };
	}

	/// <summary>
	/// UserModel; the backup goes with it only when the client asks to overwrite its save (force).
	/// </summary>
	object UserModel(User u, bool withData)
	{
		return new
		{
			id = u.id,
			data = withData && u.common != null ? Backup(u) : null,
			travelNya = TravelNya(u),
			setting = new { useFamilySafety = u.useFamilySafety, useStopper = u.useStopper, useNotify = u.useNotify },
			hideSeeks = new object[0],
		};
	}

	/// <summary>
	/// UserTravelerModel: the travelers staying on the user's island as others.
	/// </summary>
	object TravelNya(User u, object presents = null)
	{
		return new
		{
			self = TravelSelf(u, presents),
			others = u.travelers.Select(t => new
			{
				id = t.id,
				userId = t.userId,
				remainingTime = Math.Max(0, TRAVELER_STAY - (DateTime.UtcNow - t.arrivedAt).TotalSeconds),
				canNice = !u.nicedTravelers.Contains(t.id),
				niceCount = Find(t.userId).travelNice,
				travelNyaColorCode = string.Empty,
				headId = t.headId,
				bodyId = t.bodyId,
				comment = string.Empty,
				island = new { userId = t.userId, name = Find(t.userId).islandName ?? string.Empty, likeCount = Find(t.userId).likedBy.Count },
			}).ToList(),
			visitedCount = u.visitedCount,
			messages = u.travelMails.Select(m => new { id = m.id, type = 0, isLock = m.isLock, subject = m.subject, body = m.body }).ToList(),
			bookItems = u.bookItems.GroupBy(i => i).Select(g => new { travelNyaBookItemId = travelerBook.IndexOf(g.Key) + 1, itemId = g.Key, itemCount = g.Count() }).ToList(),
		};
	}

	/// <summary>
	/// UserBackupModel version 2: common data and one entry per island, counted from 1.
	/// </summary>
	static object Backup(User u)
	{
		return new { version = 2, common = u.common, islands = u.islands.OrderBy(x => x.Key).Select(x => new { islandId = x.Key, data = x.Value }).ToList() };
	}

	static string SetBackup(User u, string common, Dictionary<int, string> islands)
	{
		u.common = common;
		u.islands = islands.Where(x => !string.IsNullOrEmpty(x.Value)).ToDictionary(x => x.Key, x => x.Value);
		return "{}";
	}

	object Assets(string list)
	{
		Dictionary<string, int> held;
		return assets.TryGetValue(list, out held) ? held.Select(x => new { name = x.Key, version = x.Value }).ToList() : (object)new object[0];
	}
}
