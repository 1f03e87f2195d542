// Stand-in for the game's server, area Fishing: the fish dictionary's achievement rewards, the event dictionary's save (given back in the parameters) and the explorer's ruby lottery.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class GameServer
{
	/// <summary>
	/// The present an achievement of the fish dictionary gives when its reward is taken: item id (159, a bait) and count.
	/// </summary>
	public int fishingAchieveRewardItem = 159, fishingAchieveRewardCount = 1;

	/// <summary>
	/// The explorer's ruby lottery: the chance that a collected haul wins, and the rubies it wins.
	/// </summary>
	public double explorerRubyRate = 0.1;
	public int explorerRubyCount = 1;

	readonly Random m_random = new Random();

	// An achievement's state as the client keeps it: 0 not reached, 1 reached, 2 shown in the catch's result, 3 its reward taken.
	const int ACHIEVE_REACHED = 1, ACHIEVE_TAKEN = 3;

	partial class User
	{
		// By dictionary ("" the fish dictionary, else the event's name) and fish id: the achievements whose reward was taken.
		public Dictionary<string, Dictionary<int, int[]>> fishAchieves = new Dictionary<string, Dictionary<int, int[]>>();
		public Dictionary<string, string> fishDictionaries = new Dictionary<string, string>();
	}

	partial void AddFishingPaths()
	{
		m_ajax.Add("/fishing/getachieve", c => TakeAchieves(c, string.Empty));
		m_ajax.Add("/fishing/geteventachieve", c => TakeAchieves(c, c.S("eventName")));
		m_ajax.Add("/fishing/setsavedata", c =>
		{
			c.me.fishDictionaries[c.S("eventName")] = c.S("saveData");
			return new { success = true };
		});
		// The event fish dictionary's record in the parameters is the user's, as last saved.
		var parameters = m_ajax["/parameter/get"];
		m_ajax["/parameter/get"] = c =>
		{
			JsonData reply = JsonMapper.ToObject((string)parameters(c));
			string saved;
			if (c.user != null && reply.Keys.Contains("EVENT_FISH_DICTIONARY") && c.user.fishDictionaries.TryGetValue((string)reply["EVENT_FISH_DICTIONARY"]["EventName"], out saved))
				reply["EVENT_FISH_DICTIONARY"]["record"] = JsonMapper.ToObject(saved);
			return reply.ToJson();
		};
		m_ajax.Add("/explorer/rubylottery", c =>
		{
			bool win = m_random.NextDouble() < explorerRubyRate;
			if (win) c.me.gold += explorerRubyCount;
			return new { IS_WIN = win, RUBY_COUNT = win ? explorerRubyCount : 0 };
		});
	}

	// Each reached achievement of the fish whose reward is not yet taken gives its present; the reply has the states after.
	object TakeAchieves(Call c, string dictionary)
	{
		Dictionary<int, int[]> fishes;
		if (!c.me.fishAchieves.TryGetValue(dictionary, out fishes)) c.user.fishAchieves[dictionary] = fishes = new Dictionary<int, int[]>();
		int fish = c.I("fishId");
		int[] taken;
		if (!fishes.TryGetValue(fish, out taken)) fishes[fish] = taken = new int[3];
		int accepted = 0;
		for (int i = 0; i < 3; i++)
		{
			if (c.I("achieve" + (i + 1)) >= ACHIEVE_REACHED && taken[i] != ACHIEVE_TAKEN)
			{
				taken[i] = ACHIEVE_TAKEN;
				c.user.presents.Add(new Present { id = m_nextPresentId++, itemId = fishingAchieveRewardItem, count = fishingAchieveRewardCount, createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
				accepted++;
			}
		}
		return new { acceptCount = accepted, achieve1 = Math.Max(taken[0], c.I("achieve1")), achieve2 = Math.Max(taken[1], c.I("achieve2")), achieve3 = Math.Max(taken[2], c.I("achieve3")) };
	}
}
