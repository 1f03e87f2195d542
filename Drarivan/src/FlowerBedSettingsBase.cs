/*
 * Holds built-in flower bed tuning as mutable static fields. These include seed drop tables for
 * orders, moles, crabs and butterflies, and the butterfly spawn limits. Lookup tables map seeds to
 * weighted flowers, flowers to their variety, seed and rank, and florist goods to their materials.
 * The nested classes are plain holders for table entries, and the three dictionaries start empty.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Built-in flower bed tuning, used while no server parameters are enabled (FlowerBedSettings).
/// Drop lists use per on the scale 10000 = 100%.
/// これを変更したら、FlowerBedSettingsUtil.I.ClearCache()を忘れずに
/// </summary>
public class FlowerBedSettingsBase
{
	/// <summary>
	/// 花の品種
	/// </summary>
	public enum VARIETY
	{
		/// <summary>
		/// A goods material slot with NONE draws no flower, and LotFloristGoods records such a slot
		/// under ItemList.NONE.
		/// </summary>
		NONE = -1,
		FLORIST_ROSE,
		FLORIST_TULIP,
		FLORIST_PANSY,
		FLORIST_VIOLET,
		FLORIST_SWEETPEA,
		FLORIST_NARCISSUS,
		FLORIST_CARNATION,
		FLORIST_HIBISCUS,
		FLORIST_LILY,
		FLORIST_HYDRANGEA,
		FLORIST_MARUGOLD,
		FLORIST_MORNINGGLORY,
		FLORIST_SUNFLOWER,
		FLORIST_POINSETTIA,
		FLORIST_CATTLEYA,
		FLORIST_COSMOS,
		FLORIST_CHRISTMASROSE,
		FLORIST_CAMELLIA,
		FLORIST_DAISY,
		FLORIST_THISTLE,
		FLORIST_CYCLAMEN,
		FLORIST_MUM,
	}

	/// <summary>
	/// 花のランク (季節ごとに 普通・やや珍しい・珍しい)
	/// </summary>
	public enum RANK
	{
		/// <summary>
		/// Unsuffixed ranks form the first group of three, followed by the summer and autumn
		/// groups.
		/// </summary>
		NORMAL,
		HIGH_NORMAL,
		RARE,
		NORMAL_SUMMER,
		HIGH_NORMAL_SUMMER,
		RARE_SUMMER,
		NORMAL_AUTUMN,
		HIGH_NORMAL_AUTUMN,
		RARE_AUTUMN,
	}

	/// <summary>
	/// 花の素性: 品種、咲いた種、ランク
	/// </summary>
	public class FlowerMaterial
	{
		public VARIETY Variety;
		public ItemList Seed;
		public RANK Rank;

		public FlowerMaterial(VARIETY variety, ItemList seed, RANK rank)
		{
			Variety = variety;
			Seed = seed;
			Rank = rank;
		}
	}

	/// <summary>
	/// 花屋の商品の材料: 品種と本数
	/// </summary>
	public class GoodsMaterial
	{
		public VARIETY Variety;
		public int Count;

		public GoodsMaterial(VARIETY variety, int count)
		{
			Variety = variety;
			Count = count;
		}
	}

	// 注文でもらえる種の内訳
	public static List<DropPerItem> ORDER_SEED_TYPE_RATE = new List<DropPerItem> {
		new DropPerItem(7000, ItemList.FLORISTSEEDSPRINGNORMAL, 1),
		new DropPerItem(2500, ItemList.FLORISTSEEDSPRINGGOOD, 1),
		new DropPerItem(500, ItemList.FLORISTSEEDSPRINGBEST, 1),
	};

	// 普通のモグラ出現率と種内訳
	public static float NORMAL_MOLE_SEED_RATE = 0.05f;
	/// <summary>
	/// Weights 8000 and 2000 sum to 10000, so a normal mole gives the normal seed 80% of the time
	/// and the good seed 20%.
	/// </summary>
	public static List<DropPerItem> NORMAL_MOLE_PARAM = new List<DropPerItem> {
		new DropPerItem(8000, ItemList.FLORISTSEEDSPRINGNORMAL, 1),
		new DropPerItem(2000, ItemList.FLORISTSEEDSPRINGGOOD, 1),
	};
	// 大きいモグラの種内訳
	public static List<DropPerItem> BIG_MOLE_PARAM = new List<DropPerItem> {
		new DropPerItem(7000, ItemList.FLORISTSEEDSPRINGGOOD, 1),
		new DropPerItem(3000, ItemList.FLORISTSEEDSPRINGBEST, 1),
	};

	// 普通のカニ出現率と種内訳
	public static float NORMAL_CRAB_SEED_RATE = 0.05f;
	/// <summary>
	/// Same 80/20 split as the mole table, over the summer seeds.
	/// </summary>
	public static List<DropPerItem> NORMAL_CRAB_PARAM = new List<DropPerItem> {
		new DropPerItem(8000, ItemList.FLORISTSEEDSUMMERNORMAL, 1),
		new DropPerItem(2000, ItemList.FLORISTSEEDSUMMERGOOD, 1),
	};
	// 大きいカニの種内訳
	public static List<DropPerItem> BIG_CRAB_PARAM = new List<DropPerItem> {
		new DropPerItem(7000, ItemList.FLORISTSEEDSUMMERGOOD, 1),
		new DropPerItem(3000, ItemList.FLORISTSEEDSUMMERBEST, 1),
	};

	// チョウチョ
	public static float BUTTERFLY_APPER_RATE = 0.1f;
	/// <summary>
	/// Drawn by LotButterfly: the autumn normal seed 80% of the time and the good seed 20%.
	/// </summary>
	public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = new List<DropPerItem> {
		new DropPerItem(8000, ItemList.FLORISTSEEDAUTUMNNORMAL, 1),
		new DropPerItem(2000, ItemList.FLORISTSEEDAUTUMNGOOD, 1),
	};
	public static int BUTTERFLY_APPER_SEED_COUNT = 1;	// 出現に要る種数
	public static int MAX_BUTTERFLY_COUNT = 3;			// 同時表示数
	public static int MAX_BUTTERFLY_COUNT_IN_TERM = 10;	// 期間内の出現数
	public static int BUTTERFLY_REAPPER_TIME = 60;		// 再出現までの秒数
	/// <summary>
	/// GetButterflyTerm divides the minute of the day by this value. With 1440 the index is 0 all
	/// day, so a term is one calendar day. A value of 360 would split the day into four terms.
	/// </summary>
	public static int BUTTERFLY_TERM_OF_MIN = 1440;		// 期間(分)

	// 種ごとに咲く花とその重み。花のアイテムはテーブルの行とともに入る
	public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = new Dictionary<ItemList, Dictionary<ItemList, int>>();

	// 花ごとの品種・種・ランク
	public static Dictionary<ItemList, FlowerMaterial> FLOWER_MATERIAL = new Dictionary<ItemList, FlowerMaterial>();

	// 花屋の商品ごとの材料
	public static Dictionary<ItemList, List<GoodsMaterial>> FLORIST_GOODS_MATERIAL = new Dictionary<ItemList, List<GoodsMaterial>>();
}
