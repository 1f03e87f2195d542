// Stand-in for the game's server, orders and currency area: spending ruby (gold), the ruby store's list, the age and purchase limits, the user's settings and push device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

public partial class GameServer
{
	const int ERR_USERAGE_EMPTY_BIRTH = 5001;
	const int ERR_USERAGE_INVALID_BIRTH = 5002;
	const int ERR_USERAGE_ALREADY_SET_BIRTH = 5003;
	const int ERR_GOLD_INVALID_TYPE = 6001;
	const int ERR_GOLD_LACK_GOLD = 6002;
	const int ERR_USERSETTING_EMPTY_PASSWORD = 14001;
	const int ERR_USERSETTING_ALREADY_SET_PASSWORD = 14002;
	const int ERR_USERSETTING_INPUT_CURRENT_PASSWORD = 14003;
	const int ERR_USERSETTING_INVALID_PASSWORD = 14004;
	const int ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD = 14005;

	partial class User
	{
		// The birthday as yyyy-MM-dd, null until set.
		public string birthday;
		public bool unlockLimit;
		public string password;
		public string deviceToken;
	}

	/// <summary>
	/// A ruby pack of the store (PurchaseItemModel): its store id, the ruby it holds, its price with tax and a description.
	/// </summary>
	public class Product
	{
		public string productId, description = string.Empty;
		public int goldCount, priceTaxInclude;
	}

	/// <summary>
	/// An age band (AgeLimitModel): from/to age, whether it may buy and its monthly limit in yen.
	/// </summary>
	public class AgeLimit
	{
		public string name;
		public int fromAge, toAge, chargeLimit;
		public bool community, charge;
	}

	/// <summary>/product/index: the ruby packs the store offers (the client lays out six).</summary>
	public List<Product> products = new List<Product>();

	/// <summary>/userage/my: the bands by age; a user with no birthday is in "notset".</summary>
	public List<AgeLimit> ageLimits = new List<AgeLimit>();

	/// <summary>The monthly limit in yen once an adult has unlocked it (/userage/unlocklimit).</summary>
	public int unlockLimitYen = 50000;

	/// <summary>
	/// The accessories on sale (item ids): heads CLHEADCINDERELLAPRINCE, CLHEADFUNASSYI1, bodies CLBODYAPRON1BLUE,
	/// CLBODYCINDERELLAPRINCE; the seconds each stays on sale.
	/// </summary>
	public int[] accessoryHeads = { 100, 102 }, accessoryBodies = { 95, 97 };
	public int accessorySaleSeconds = 365 * 24 * 3600;

	partial void AddOrdersPaths()
	{
		// /parameter/get: SHOP_ACCESSORY (what may be bought, for how long) and the head and body shelves of the accessory shop.
		JsonData param = JsonMapper.ToObject(parameters);
		param["SHOP_ACCESSORY"] = JsonMapper.ToObject(JsonMapper.ToJson(accessoryHeads.Concat(accessoryBodies).Select(id => new { id = id, isBuyable = true, rem = accessorySaleSeconds }).ToList()));
		param["ACCESSORY_HEAD_SPACE"] = JsonMapper.ToObject(JsonMapper.ToJson(new[] { new { items = accessoryHeads } }));
		param["ACCESSORY_BODY_SPACE"] = JsonMapper.ToObject(JsonMapper.ToJson(new[] { new { items = accessoryBodies } }));
		parameters = param.ToJson();
		for (int i = 1; i <= 6; i++)
			products.Add(new Product { productId = "ruby" + i, goldCount = i * 10, priceTaxInclude = i * 100 });
		ageLimits.Add(new AgeLimit { name = "notset", fromAge = 0, toAge = 0 });
		ageLimits.Add(new AgeLimit { name = "child", fromAge = 0, toAge = 15, charge = true, chargeLimit = 5000 });
		ageLimits.Add(new AgeLimit { name = "teen", fromAge = 16, toAge = 19, charge = true, chargeLimit = 10000, community = true });
		ageLimits.Add(new AgeLimit { name = "adult", fromAge = 20, toAge = 200, charge = true, chargeLimit = 30000, community = true });
		m_ajax.Add("/gold/check", CheckGold);
		m_ajax.Add("/gold/use", UseGold);
		m_ajax.Add("/userage/my", c => new { userAge = UserAge(c.me), ageLimit = AgeBand(c.user), noPayment = false, thisMonthYen = ThisMonthYen(c.user), unlockLimit = c.user.unlockLimit, unlockLimitYen = unlockLimitYen });
		m_ajax.Add("/userage/unlocklimit", c => { c.me.unlockLimit = true; return "{}"; });
		m_ajax.Add("/userage/updatebirthday", UpdateBirthday);
		m_ajax.Add("/usersetting/my", c => new { setting = new { stopper = OnOff(c.me.useStopper), safety = OnOff(c.user.useFamilySafety) }, password = c.user.password != null });
		m_ajax.Add("/usersetting/setstopper", c => { c.me.useStopper = true; return "{}"; });
		m_ajax.Add("/usersetting/resetstopper", c => { c.me.useStopper = false; return "{}"; });
		m_ajax.Add("/usersetting/setpassword", SetPassword);
		m_ajax.Add("/usersetting/resetpassword", ResetPassword);
		m_ajax.Add("/usersetting/checkpassword", c => new { status = c.me.password != null && c.me.password == c.S("nowpassword") ? "OK" : "NG" });
		m_ajax.Add("/pushnotification/device/post", c =>
			{
				c.me.deviceToken = c.S("deviceToken");
				c.user.useNotify = c.S("useNotify") == "1";
				return "{}";
			});
		m_api.Add("/product/index", c => products);
	}

	static string OnOff(bool on) { return on ? "on" : "off"; }

	/// <summary>
	/// type (a UseRubyType), amount, itemName: whether the user holds that much gold; a shortage is refused with the count
	/// asked and the gold held, which the client shows as the ruby it lacks.
	/// </summary>
	object CheckGold(Call c)
	{
		int amount = Amount(c);
		var my = My(c.me);
		if (c.user.gold < amount)
			return new { error = Error(ERR_GOLD_LACK_GOLD, "lack of gold"), useRubyCount = amount, my = my };
		return new { useRubyCount = amount, my = my };
	}

	/// <summary>
	/// type, amount (itemname): takes the gold from the user's; the reply nests the count and the gold left in useRuby.
	/// </summary>
	object UseGold(Call c)
	{
		int amount = Amount(c);
		if (c.me.gold < amount)
			return new { error = Error(ERR_GOLD_LACK_GOLD, "lack of gold"), useRuby = new { useRubyCount = amount, my = My(c.user) } };
		c.user.gold -= amount;
		return new { useRuby = new { useRubyCount = amount, my = My(c.user) }, my = My(c.user) };
	}

	static int Amount(Call c)
	{
		int amount;
		if (c.S("type").Length == 0 || !int.TryParse(c.S("amount"), NumberStyles.None, CultureInfo.InvariantCulture, out amount))
			throw new Refusal(ERR_GOLD_INVALID_TYPE, "no type or amount");
		return amount;
	}

	static string[] Error(int code, string message) { return new[] { code.ToString(CultureInfo.InvariantCulture), message }; }

	static object UserAge(User u)
	{
		return new
		{
			agreement = 1,
			birthday = u.birthday == null ? null : new { date = u.birthday + " 00:00:00.000000", timezone_type = 3, timezone = "UTC" },
		};
	}

	AgeLimit AgeBand(User u)
	{
		if (u.birthday == null) return ageLimits.First(a => a.name == "notset");
		DateTime b = DateTime.ParseExact(u.birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture), today = DateTime.UtcNow.Date;
		int age = today.Year - b.Year - (today < b.AddYears(today.Year - b.Year) ? 1 : 0);
		return ageLimits.First(a => a.name != "notset" && a.fromAge <= age && age <= a.toAge);
	}

	// The yen paid this month: the store stand-in takes no payment, so nothing has been paid.
	static int ThisMonthYen(User u) { return 0; }

	/// <summary>
	/// birthday "year-month-day" (no padding): kept once; a second one is refused.
	/// </summary>
	object UpdateBirthday(Call c)
	{
		string text = c.S("birthday");
		if (text.Length == 0) throw new Refusal(ERR_USERAGE_EMPTY_BIRTH, "no birthday");
		DateTime birthday;
		if (!DateTime.TryParseExact(text, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday) || birthday > DateTime.UtcNow)
			throw new Refusal(ERR_USERAGE_INVALID_BIRTH, "invalid birthday");
		if (c.me.birthday != null) throw new Refusal(ERR_USERAGE_ALREADY_SET_BIRTH, "birthday already set");
		c.user.birthday = birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		return new { userAge = UserAge(c.user), ageLimit = AgeBand(c.user) };
	}

	/// <summary>
	/// newpassword, confirmpassword: the family-safety password, set once, both the same; it turns safety on.
	/// </summary>
	object SetPassword(Call c)
	{
		string password = c.S("newpassword");
		if (password.Length == 0) throw new Refusal(ERR_USERSETTING_EMPTY_PASSWORD, "no password");
		if (c.me.password != null) throw new Refusal(ERR_USERSETTING_ALREADY_SET_PASSWORD, "password already set");
		if (password != c.S("confirmpassword")) throw new Refusal(ERR_USERSETTING_INVALID_PASSWORD, "passwords differ");
		c.user.password = password;
		c.user.useFamilySafety = true;
		return "{}";
	}

	/// <summary>
	/// nowpassword: the password held; it is dropped and safety turned off.
	/// </summary>
	object ResetPassword(Call c)
	{
		string password = c.S("nowpassword");
		if (password.Length == 0) throw new Refusal(ERR_USERSETTING_INPUT_CURRENT_PASSWORD, "no current password");
		if (password != c.me.password) throw new Refusal(ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD, "wrong password");
		c.user.password = null;
		c.user.useFamilySafety = false;
		return "{}";
	}
}
