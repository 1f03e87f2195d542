using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lotteries and lists worked out from FlowerBedSettings. The lists are cached: call ClearCache when the settings change.
/// </summary>
public class FlowerBedSettingsUtil
{
	private static FlowerBedSettingsUtil m_Instance = null;
	private FlowerBedSettingsUtil() {}

	public static FlowerBedSettingsUtil I {
		get {
			if (m_Instance == null) {
				m_Instance = new FlowerBedSettingsUtil();
			}
			return m_Instance;
		}
	}

	private List<ItemList> m_FlowerSeedList;
	private List<ItemList> m_FlowerList;

	public void ClearCache() {
		m_FlowerSeedList = null;
		m_FlowerList = null;
	}

	/// <summary>
	/// 花壇に植えられる種 (FLOWER_POP_RATE の種)
	/// </summary>
	public List<ItemList> FlowerSeedList {
		get {
			if (m_FlowerSeedList == null) {
				m_FlowerSeedList = FlowerBedSettings.FLOWER_POP_RATE.Keys.ToList();
			}
			return m_FlowerSeedList;
		}
	}

	/// <summary>
	/// 咲く花 (FLOWER_MATERIAL の花)
	/// </summary>
	public List<ItemList> FlowerList {
		get {
			if (m_FlowerList == null) {
				m_FlowerList = FlowerBedSettings.FLOWER_MATERIAL.Keys.ToList();
			}
			return m_FlowerList;
		}
	}

	/// <summary>
	/// Draws one entry by its per weight.
	/// </summary>
	private Pair<ItemList, int> Lot(List<DropPerItem> table) {
		int r = Random.Range(0, table.Sum(x => x.Per));
		foreach (DropPerItem item in table) {
			r -= item.Per;
			if (r < 0) {
				return new Pair<ItemList, int>(item.Item, item.Qua);
			}
		}
		return new Pair<ItemList, int>(table[table.Count - 1].Item, table[table.Count - 1].Qua);
	}

	public Pair<ItemList, int> LotOrderSeed() { return Lot(FlowerBedSettings.ORDER_SEED_TYPE_RATE); }
	public Pair<ItemList, int> LotNormalMole() { return Lot(FlowerBedSettings.NORMAL_MOLE_PARAM); }
	public Pair<ItemList, int> LotBigMole() { return Lot(FlowerBedSettings.BIG_MOLE_PARAM); }
	public Pair<ItemList, int> LotNormalCrab() { return Lot(FlowerBedSettings.NORMAL_CRAB_PARAM); }
	public Pair<ItemList, int> LotBigCrab() { return Lot(FlowerBedSettings.BIG_CRAB_PARAM); }
	public Pair<ItemList, int> LotButterfly() { return Lot(FlowerBedSettings.NORMAL_BUTTERFLY_PARAM); }

	/// <summary>
	/// 種から咲く花を重みで抽選. A seed with no table blooms as itself.
	/// </summary>
	public ItemList LotFlower(ItemList seed) {
		Dictionary<ItemList, int> rate;
		if (!FlowerBedSettings.FLOWER_POP_RATE.TryGetValue(seed, out rate) || rate.Count == 0) {
			return seed;
		}
		int r = Random.Range(0, rate.Values.Sum());
		foreach (KeyValuePair<ItemList, int> pair in rate) {
			r -= pair.Value;
			if (r < 0) {
				return pair.Key;
			}
		}
		return rate.Keys.Last();
	}

	/// <summary>
	/// 品種の花の一覧
	/// </summary>
	public List<ItemList> GetTargetVariety(FlowerBedSettingsBase.VARIETY variety) {
		return FlowerBedSettings.FLOWER_MATERIAL.Where(x => x.Value.Variety == variety).Select(x => x.Key).ToList();
	}

	/// <summary>
	/// 花屋の商品の材料を抽選: each material slot takes flowers of its variety, drawn among those in stock for
	/// the whole count (any of the variety when none is). A slot with no variety gives NONE.
	/// </summary>
	public Dictionary<ItemList, int> LotFloristGoods(ItemList goods) {
		Dictionary<ItemList, int> lot = new Dictionary<ItemList, int>();
		List<FlowerBedSettingsBase.GoodsMaterial> materials;
		if (!FlowerBedSettings.FLORIST_GOODS_MATERIAL.TryGetValue(goods, out materials)) {
			return lot;
		}
		foreach (FlowerBedSettingsBase.GoodsMaterial material in materials) {
			ItemList flower = ItemList.NONE;
			List<ItemList> varieties = GetTargetVariety(material.Variety);
			if (material.Variety != FlowerBedSettingsBase.VARIETY.NONE && varieties.Count > 0) {
				List<ItemList> stock = varieties.Where(x => PlayerController.GetItemCount(x) >= material.Count).ToList();
				if (stock.Count == 0) {
					stock = varieties;
				}
				flower = stock[Random.Range(0, stock.Count)];
			}
			int count;
			lot.TryGetValue(flower, out count);
			lot[flower] = count + material.Count;
		}
		return lot;
	}

	public void SaveLotFloristGoods(ItemList goods, Dictionary<ItemList, int> lot) {
		PrefsAccessor.SetLotFloristGoods(goods, string.Join(",", lot.Select(x => (int)x.Key + ":" + x.Value).ToArray()));
	}

	/// <summary>
	/// The materials last drawn for goods; drawn and saved now if it never was.
	/// </summary>
	public Dictionary<ItemList, int> LoadLotFloristGoods(ItemList goods) {
		string saved = PrefsAccessor.GetLotFloristGoods(goods);
		if (string.IsNullOrEmpty(saved)) {
			Dictionary<ItemList, int> lot = LotFloristGoods(goods);
			SaveLotFloristGoods(goods, lot);
			return lot;
		}
		Dictionary<ItemList, int> loaded = new Dictionary<ItemList, int>();
		foreach (string entry in saved.Split(',')) {
			string[] kv = entry.Split(':');
			loaded[(ItemList)int.Parse(kv[0])] = int.Parse(kv[1]);
		}
		return loaded;
	}

	/// <summary>
	/// The current term as date + term number, BUTTERFLY_TERM_OF_MIN minutes a term.
	/// </summary>
	private string GetButterflyTerm() {
		System.DateTime now = System.DateTime.Now;
		return now.ToString("yyyyMMdd") + ((now.Hour * 60 + now.Minute) / FlowerBedSettings.BUTTERFLY_TERM_OF_MIN);
	}

	/// <summary>
	/// 今のタームに現れた蝶々の数. The count starts again at 0 in a new term.
	/// </summary>
	public int GetButterflyDayCount() {
		if (GetButterflyTerm() != PrefsAccessor.GetButterflyTerm()) {
			PrefsAccessor.SetButterflyTerm(GetButterflyTerm());
			PrefsAccessor.SetButterflyCount(0);
		}
		return PrefsAccessor.GetButterflyCount();
	}

	public void AddButterflyDayCount() {
		PrefsAccessor.SetButterflyCount(GetButterflyDayCount() + 1);
	}
}
