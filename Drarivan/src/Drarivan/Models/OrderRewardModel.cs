/*
 * Describes a weighted reward table. OrderRewardModel holds the item ids that qualify, an
 * appearRate percentage and weighted OrderRewardItemModel entries, each with a count range.
 * GetOrderRewardsWithNone gives that table plus a NONE entry, sized so that real rewards take
 * appearRate percent of the total weight. The result is cached for later calls.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Drarivan;

namespace Drarivan.Models
{
	public class OrderRewardItemModel
	{
		[SerializableField("itemId", "アイテムID")]
		protected int m_itemId;

		[SerializableField("minItemCount", "最小アイテム数")]
		protected int m_minItemCount;

		[SerializableField("maxItemCount", "最大アイテム数")]
		protected int m_maxItemCount;

		[SerializableField("weight", "ウェイト")]
		protected float m_weight;

		public OrderRewardItemModel()
		{
		}

		/// <summary>
		/// Stores the ObjectId from GameController.GetItemParam, or -1 for ItemList.NONE;
		/// GetOrderRewardsWithNone builds its NONE padding entries this way.
		/// </summary>
		public OrderRewardItemModel(ItemList _item, int _minItemCount, int _maxItemCount, float _weight)
		{
			m_itemId = ((_item != ItemList.NONE) ? GameController.GetItemParam(_item).ObjectId : (-1));
			m_minItemCount = _minItemCount;
			m_maxItemCount = _maxItemCount;
			m_weight = _weight;
		}

		public int itemId
		{
			get
			{
				return m_itemId;
			}
		}

		public ItemList item
		{
			get
			{
				return (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
			}
		}

		public int minItemcount
		{
			get
			{
				return m_minItemCount;
			}
		}

		public int maxItemcount
		{
			get
			{
				return m_maxItemCount;
			}
		}

		public float weight
		{
			get
			{
				return m_weight;
			}
		}
	}

	public class OrderRewardModel
	{
		[SerializableField("itemIds", "報酬付与対象になるアイテムID( OR条件 ) ")]
		protected List<int> m_itemIds;

		protected List<ItemList> m_items;

		[SerializableField("appearRate", "報酬発生率")]
		protected int m_appearRate;

		[SerializableField("items", "報酬抽選テーブル")]
		protected List<OrderRewardItemModel> m_rewards;

		private List<OrderRewardItemModel> m_rewardCache;

		/// <summary>
		/// Built once from m_itemIds and then reused. NONE results are kept in place rather than
		/// dropped. It returns null while m_itemIds is empty.
		/// </summary>
		public List<ItemList> items
		{
			get
			{
				if (m_items == null && m_itemIds.Count() > 0)
				{
					m_items = new List<ItemList>();
					foreach (int itemId in m_itemIds)
					{
						ItemList item = (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[itemId];
						m_items.Add(item);
					}
				}
				return m_items;
			}
		}

		public int appearRate
		{
			get
			{
				return m_appearRate;
			}
		}

		/// <summary>
		/// The NONE weight is the sum of the real weights divided by appearRate, times (100 -
		/// appearRate). For example, weights summing to 3 with appearRate 25 give 3 / 25 * 75 = 9.
		/// NONE then holds 9 of the total 12, leaving 25% for real rewards. At appearRate 100 the
		/// weight is 0 and no NONE entry is added. An empty table becomes a single NONE entry with
		/// weight 1.
		/// </summary>
		public List<OrderRewardItemModel> GetOrderRewardsWithNone()
		{
			if (m_rewardCache == null)
			{
				List<OrderRewardItemModel> list = m_rewards;
				if (list.Count() <= 0)
				{
					list = new List<OrderRewardItemModel>();
					list.Add(new OrderRewardItemModel(ItemList.NONE, 0, 0, 1f));
				}
				else
				{
					float noneWeight = (float)m_rewards.Sum((OrderRewardItemModel x) => x.weight) / (float)appearRate * (float)(100 - appearRate);
					if (noneWeight > 0f)
					{
						list.Add(new OrderRewardItemModel(ItemList.NONE, 0, 0, noneWeight));
					}
				}
				m_rewardCache = list;
			}
			return m_rewardCache;
		}
	}
}
