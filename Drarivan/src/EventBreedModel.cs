/*
 * Holds one event's breeding table, where each feed item maps to a Param giving wait seconds,
 * experience granted and the reward item.
 */
using System.Collections.Generic;

public class EventBreedModel {
	public Dictionary<ItemList, Param> m_GrowTable;

	public EventBreedModel (Dictionary<ItemList, Param> param)
	{
		m_GrowTable = param;
	}

	public class Param {
		public float m_WaitTime;
		public int m_Exp;
		public ItemList m_RewardItem;

		public Param (float waitTime, int exp, ItemList rewardItem)
		{
			m_WaitTime = waitTime;
			m_Exp = exp;
			m_RewardItem = rewardItem;
		}
	};
}
