// Stand-in for the game's server, start area: advanced (e-mail) accounts for moving a user to another device, the daily login bonus and serial codes.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameServer
{
	/// <summary>
	/// A day of the login-bonus sheet: the client's bonus id (1 ruby, 2 experience, 3 coins, 4 axes, 5 pickaxes,
	/// 1000 + ObjectId an item) and count, and what it grants: ruby ("gold") at once, else a present of its type
	/// (money, catcoin, or product with the item's ObjectId).
	/// </summary>
	public class LoginBonusDay { public int id, count, itemId; public string type; }

	/// <summary>
	/// A serial code of a campaign and one present it grants (type and itemId as for presents); a code may have several rows.
	/// </summary>
	public class SerialCode { public string code, type; public int campaign, itemId, count; }

	/// <summary>The login-bonus sheet, one row a day (the client draws 30).</summary>
	public List<LoginBonusDay> loginBonus = new List<LoginBonusDay>();

	/// <summary>The serial codes the server takes.</summary>
	public List<SerialCode> serialCodes = new List<SerialCode>();

	/// <summary>A news item and the day it is published.</summary>
	public class News { public int id; public DateTime date; }

	/// <summary>The news; the login bonus's reply points to the latest one published by the server's calendar.</summary>
	public List<News> news = new List<News>();

	public int latestNewsId { get { DateTime today = (DateTime.Now + clock).Date; return news.Where(n => n.date <= today).Select(n => n.id).DefaultIfEmpty(0).Max(); } }

	/// <summary>How far this server's calendar runs ahead of the machine's clock (the login bonus counts its days).</summary>
	public TimeSpan clock;

	// An advanced account: what /register/createnyankoaccount kept, and the user it signs in to.
	[Serializable]
	class Account { public string email, password, secretQuestionType, secretQuestionAnswer; public int userId; }

	readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();

	partial class User
	{
		// The login-bonus mark reached (1-based; 0 before the first bonus) and the day of the last login that counted.
		public int bonusMark;
		public DateTime bonusDay;
		public List<string> serials = new List<string>();
	}

	partial void AddStartPaths()
	{
		m_ajax["/register/createnyankoaccount"] = CreateAccount;
		m_ajax["/register/authnyanko"] = AuthAccount;
		m_ajax["/advanced/checkstatus"] = AdvancedStatus;
		m_ajax["/advanced/changepassword"] = ChangePassword;
		m_ajax["/loginBonus/list"] = LoginBonus;
		m_ajax["/serial/input"] = InputSerial;
	}

	/// <summary>
	/// email, password, confirmPassword, secretQuestionType, secretQuestionAnswer: the session's user gets the account.
	/// </summary>
	object CreateAccount(Call c)
	{
		User u = c.me;
		if (c.S("password") != c.S("confirmPassword")) throw new Refusal(14004, "the passwords differ");
		Account held;
		if (m_accounts.TryGetValue(c.S("email"), out held) && held.userId != u.id) throw new Refusal(14002, "the address is taken");
		foreach (var old in m_accounts.Where(a => a.Value.userId == u.id).Select(a => a.Key).ToList()) m_accounts.Remove(old);
		m_accounts[c.S("email")] = new Account { email = c.S("email"), password = c.S("password"), secretQuestionType = c.S("secretQuestionType"), secretQuestionAnswer = c.S("secretQuestionAnswer"), userId = u.id };
		return new { result = "ok", userId = u.id };
	}

	/// <summary>
	/// email, password, uniqueId: the right password signs this device in to the account's user, whose backup the
	/// following forced login returns.
	/// </summary>
	object AuthAccount(Call c)
	{
		Account account;
		if (!m_accounts.TryGetValue(c.S("email"), out account) || account.password != c.S("password")) throw new Refusal(14005, "wrong address or password");
		User u = Find(account.userId);
		u.deviceId = c.S("uniqueId");
		c.Sign(u);
		return new { result = "ok", userId = u.id };
	}

	/// <summary>
	/// Open to a signed-in user, and before sign-in once any account exists; the user's own account as a guest user of type 3.
	/// </summary>
	object AdvancedStatus(Call c)
	{
		Account account = c.user == null ? null : m_accounts.Values.FirstOrDefault(a => a.userId == c.user.id);
		return new
		{
			isNotOpen = c.user == null && m_accounts.Count == 0,
			account = account == null ? null : new { email = account.email, password = account.password, secretQuestionType = int.Parse(account.secretQuestionType), secretQuestionAnswer = account.secretQuestionAnswer },
			guestUser = account == null ? null : new { userId = account.userId, userType = 3 },
		};
	}

	/// <summary>
	/// currentPassword, newPassword, newPasswordConfirm of the session user's account.
	/// </summary>
	object ChangePassword(Call c)
	{
		Account account = m_accounts.Values.FirstOrDefault(a => a.userId == c.me.id);
		if (account == null || account.password != c.S("currentPassword")) throw new Refusal(14005, "wrong password");
		if (c.S("newPassword") != c.S("newPasswordConfirm")) throw new Refusal(14004, "the passwords differ");
		account.password = c.S("newPassword");
		return "{}";
	}

	/// <summary>
	/// The first login of a later day than the last one that counted moves the mark on and grants its day; the first
	/// login of all only starts the count. The reply points to the latest news either way.
	/// </summary>
	object LoginBonus(Call c)
	{
		User u = c.user;
		DateTime today = (DateTime.Now + clock).Date;
		bool add = u != null && u.bonusDay != DateTime.MinValue && today > u.bonusDay && loginBonus.Count > 0;
		if (u != null) u.bonusDay = today;
		if (!add)
		{
			return new { isAdd = false, itemList = new object[0], latestNewsId = latestNewsId, my = u == null ? null : My(u) };
		}
		u.bonusMark = u.bonusMark % loginBonus.Count + 1;
		LoginBonusDay day = loginBonus[u.bonusMark - 1];
		if (day.type == "gold") u.gold += day.count;
		else Give(u, day.type, day.itemId, day.count, "LOGINBONUS");
		return new
		{
			isAdd = true,
			mark = u.bonusMark,
			itemList = loginBonus.Select(d => new { id = d.id, count = d.count }).ToList(),
			addItem = new { id = day.id, count = day.count },
			latestNewsId = latestNewsId,
			my = My(u),
		};
	}

	/// <summary>
	/// id (the campaign) and code: a code of that campaign, once per user, puts its presents in the box.
	/// </summary>
	object InputSerial(Call c)
	{
		User u = c.me;
		string code = c.S("code");
		List<SerialCode> rows = serialCodes.Where(s => s.code == code && s.campaign == c.I("id")).ToList();
		if (rows.Count == 0) throw new Refusal(1001, "no such serial code");
		if (u.serials.Contains(code)) throw new Refusal(1001, "this serial code was used");
		u.serials.Add(code);
		foreach (SerialCode row in rows) Give(u, row.type, row.itemId, row.count, code);
		return new { pageNum = 0, hasNext = false, list = Details(u), my = My(u) };
	}

	void Give(User u, string type, int itemId, int count, string text)
	{
		u.presents.Add(new Present { id = m_nextPresentId++, type = type, itemId = itemId, count = count, text = text, createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
	}
}
