/*
 * Lazily created singleton that reads per-tool exploring values and draws random results through
 * ExplorerParameterSettings. Each draw expands a weight table into a dictionary of consecutive
 * integer slots, one per unit of weight, builds it on first use and then picks a uniform random
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplorerParameterSettingsUtil
{
	private static ExplorerParameterSettingsUtil m_Instance = null;
	public static ExplorerParameterSettingsUtil I { get { return GetInstance(); } }
	private static ExplorerParameterSettingsUtil GetInstance()
	{
		if(m_Instance == null)
		{
			m_Instance = new ExplorerParameterSettingsUtil();
		}
		return m_Instance;
	}

	/// <summary>
	/// Built once per tool and kept in a static, so later changes to MINERAL_POP_RATE or IsEnable
	/// do not reach tools already drawn for.
	/// </summary>
	private static Dictionary<ItemList, Dictionary<int, ItemList>> m_CacheMineralLot = new Dictionary<ItemList, Dictionary<int, ItemList>>();
	private Dictionary<int, Pair<ItemList, int>> m_CacheOrderScoopLot;

	// Private Constructor
	private ExplorerParameterSettingsUtil()
	{}

	public float SetExploringTime(ItemList tool)
	{
		return ExplorerParameterSettings.EXPLORING_TIME[tool];
	}

	public int SetExploringMinDeliverablesAtOneTime(ItemList tool)
	{
		return ExplorerParameterSettings.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME[tool];
	}

	public int SetExploringMaxDeliverablesAtOneTime(ItemList tool)
	{
		return ExplorerParameterSettings.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME[tool];
	}

	public ItemList LotMineral(ItemList tool)
	{
		if(!m_CacheMineralLot.ContainsKey(tool))
		{
			m_CacheMineralLot.Add(tool, new Dictionary<int, ItemList>());

			int index = 0;
			foreach(KeyValuePair<ItemList, int> itemAndRate in ExplorerParameterSettings.MINERAL_POP_RATE[tool])
			{
				// Each item takes as many consecutive slots as its weight; with the basic scoop
				// that gives 1000 slots, 90 of them gold.
				for(int i = 0; i < itemAndRate.Value; i++)
				{
					m_CacheMineralLot[tool].Add(index, itemAndRate.Key);
					index++;
				}
			}
		}

		// Integer Random.Range excludes the maximum, so every slot from 0 to Count-1 can be drawn;
		// an empty table leaves no slot for the returned index.
		return m_CacheMineralLot[tool][Random.Range(0, m_CacheMineralLot[tool].Count)];
	}

	public Pair<ItemList, int> LotOrderScoop()
	{
		if(m_CacheOrderScoopLot == null)
		{
			m_CacheOrderScoopLot = new Dictionary<int, Pair<ItemList, int>>();
			
			int index = 0;
			foreach(DropPerItem i in ExplorerParameterSettings.ORDER_SCOOP_TYPE_RATE)
			{
				for(int j = 0; j < i.Per; j++)
				{
					// The slot stores both the scoop item and its quantity, so one draw yields the
					// pair.
					m_CacheOrderScoopLot.Add(index, new Pair<ItemList, int>(i.Item, i.Qua));
					index++;
				}
			}
		}

		return m_CacheOrderScoopLot[Random.Range(0, m_CacheOrderScoopLot.Count)];
	}
}
