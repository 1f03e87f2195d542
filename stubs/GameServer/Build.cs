// Stand-in for the game's server, area Build: the star rocks' presents (/rockstar/getparameter's item list, /rockstar/getitem) and a custom deco item's missing parts bought for ruby (/building/buy).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>
	/// The star rocks' presents, {item id, count, weight} each (the Host fills it from its data). Those of the kinds the
	/// server gives (ruby, coins: type codes 1 and 2 of /rockstar/getitem) are drawn by /rockstar/getitem; the others are
	/// /rockstar/getparameter's item list, which the client draws from itself.
	/// </summary>
	public List<int[]> rockstarItems = new List<int[]>();

	/// <summary>The item ids of ruby and coins, in the order of their type codes 1 and 2.</summary>
	public int[] rockstarServerItems = new int[2];

	readonly Random m_rockstarRandom = new Random();

	partial void AddBuildPaths()
	{
		// A custom deco item's missing parts: their ruby price ("gold" of price) checked against the user's gold, and
		// taken from it when doConsume; too little is refused with the missing amount.
		m_api.Add("/building/buy", c =>
		{
			int price = (int)JsonMapper.ToObject(c.S("price"))["gold"];
			if (c.me.gold < price) throw new Refusal(ERR_GOLD_LACK_GOLD, (price - c.me.gold).ToString());
			if (c.B("doConsume")) c.me.gold -= price;
			return "{}";
		});
		m_ajax["/rockstar/getparameter"] = c => new
		{
			maxStarNum = rockstarMaxStars,
			interval = rockstarInterval,
			itemList = rockstarItems.Where(i => !rockstarServerItems.Contains(i[0])).Select(i => new { id = i[0], count = i[1], weight = i[2] }).ToList()
		};
		// A star rock's present: drawn by weight, ruby given onto the user's gold (coins the client adds itself).
		m_ajax["/rockstar/getitem"] = c =>
		{
			var rows = rockstarItems.Where(i => rockstarServerItems.Contains(i[0])).ToList();
			int r = m_rockstarRandom.Next(Math.Max(1, rows.Sum(i => i[2])));
			var row = rows.First(i => (r -= i[2]) < 0);
			int type = Array.IndexOf(rockstarServerItems, row[0]) + 1;
			if (type == 1) c.me.gold += row[1];
			return new { type = type, count = row[1] };
		};
	}
}
