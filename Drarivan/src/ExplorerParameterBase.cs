/*
 * Built-in explorer tuning tables keyed by scoop tool. ExplorerParameterSettings returns these
 * whenever ExplorerParameterModel.IsEnable is false.
 */
using System.Collections.Generic;

public static class ExplorerParameterBase
{
	// const
	public const int EXPLORER_UNLOCK_LV = 35;
	public const int DROP_TIMBER_COUNT = 1;

	// 鉱山発掘スクープの排出割合
	public const float ORDER_SCOOP_RATE = 0f;

	/// <summary>
	/// Nine weighted entries: the three scoop kinds repeated for each of three values of the last
	/// argument. LotOrderScoop expands them into one lottery slot per unit of Per.
	/// </summary>
	public static List<DropPerItem> ORDER_SCOOP_TYPE_RATE = new List<DropPerItem>{
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 1),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 1),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 1),
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 2),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 2),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 2),
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 3),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 3),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 3),
	};

	/// <summary>
	/// Exploring duration per tool, compared by Exploring against the difference from the start
	/// time. A tool missing here makes the indexer in SetExploringTime throw KeyNotFoundException.
	/// </summary>
	public static Dictionary<ItemList, int> EXPLORING_TIME = new Dictionary<ItemList, int> {
		{ ItemList.EXPLORERSCOOP, 3600 },
		{ ItemList.EXPLORERSCOOPGOOD, 7200 },
		{ ItemList.EXPLORERSCOOPBEST, 10800 },
		{ ItemList.EXPLORERSCOOPSTAR, 14400 },
	};

	/// <summary>
	/// The min and max tables hold identical values, so each expedition yields a fixed count of 6,
	/// 7, 8 or 3 minerals depending on the tool.
	/// </summary>
	public static Dictionary<ItemList, int> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME = new Dictionary<ItemList, int> {
		{ ItemList.EXPLORERSCOOP, 6 },
		{ ItemList.EXPLORERSCOOPGOOD, 7 },
		{ ItemList.EXPLORERSCOOPBEST, 8 },
		{ ItemList.EXPLORERSCOOPSTAR, 3 },
	};

	public static Dictionary<ItemList, int> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME = new Dictionary<ItemList, int> {
		{ ItemList.EXPLORERSCOOP, 6 },
		{ ItemList.EXPLORERSCOOPGOOD, 7 },
		{ ItemList.EXPLORERSCOOPBEST, 8 },
		{ ItemList.EXPLORERSCOOPSTAR, 3 },
	};

	/// <summary>
	/// Per-tool mineral weights, each inner table summing to 1000. With the basic scoop, gold is 90
	/// of 1000, a 9% chance per draw.
	/// </summary>
	public static Dictionary<ItemList, Dictionary<ItemList, int>> MINERAL_POP_RATE = new Dictionary<ItemList, Dictionary<ItemList, int>> {
		{
			ItemList.EXPLORERSCOOP,
			new Dictionary<ItemList, int>{
				{ ItemList.EXPLORERSILVER, 894	},
				{ ItemList.EXPLORERGOLD, 90		},
				{ ItemList.EXPLORERDIAMOND, 10 },
				{ ItemList.ROCKSTARDECOSILVER, 3 },
				{ ItemList.ROCKSTARDECOGOLD, 2 },
				{ ItemList.ROCKSTARDECODIAMOND, 1 },
			}
		},
		{
			ItemList.EXPLORERSCOOPGOOD,
			new Dictionary<ItemList, int>{
				{ ItemList.EXPLORERSILVER, 560	},
				{ ItemList.EXPLORERGOLD, 400	},
				{ ItemList.EXPLORERDIAMOND, 30 },
				{ ItemList.ROCKSTARDECOSILVER, 5 },
				{ ItemList.ROCKSTARDECOGOLD, 3 },
				{ ItemList.ROCKSTARDECODIAMOND, 2 },
			}
		},
		{
			ItemList.EXPLORERSCOOPBEST,
			new Dictionary<ItemList, int>{
				{ ItemList.EXPLORERSILVER, 387	},
				{ ItemList.EXPLORERGOLD, 480	},
				{ ItemList.EXPLORERDIAMOND, 120 },
				{ ItemList.ROCKSTARDECOSILVER, 6 },
				{ ItemList.ROCKSTARDECOGOLD, 4 },
				{ ItemList.ROCKSTARDECODIAMOND, 3 },
			}
		},
		{
			ItemList.EXPLORERSCOOPSTAR,
			new Dictionary<ItemList, int>{
				{ ItemList.EXPLORERTOPAZ, 550		},
				{ ItemList.EXPLORERAMETHYST, 350	},
				{ ItemList.EXPLOREREMERALD, 100 }
			}
		},
	};
}
