/*
 * Read-only event settings: island ids, a remaining time, a rate and the item ids the event
 * covers, filled through SerializableField keys.
 */
using System.Collections.Generic;
using Drarivan;

namespace Drarivan.Models
{
	public class OrderExpUpModel
	{
		[SerializableField("islandIds", "島IDリスト")]
		protected List<int> m_islandIds;

		/// <summary>
		/// This field alone is public, so callers can write it directly, while the getter only
		/// reads it.
		/// </summary>
		[SerializableField("remainingTime", "イベント残り時間")]
		public float m_remainingTime;

		[SerializableField("rate", "倍率")]
		protected float m_rate;

		[SerializableField("itemIdList", "対応するアイテム")]
		protected List<int> m_itemIdList;

		public List<int> islandIds
		{
			get
			{
				return m_islandIds;
			}
		}

		public float remainingTime
		{
			get
			{
				return m_remainingTime;
			}
		}

		public float rate
		{
			get
			{
				return m_rate;
			}
		}

		/// <summary>
		/// Builds a new list on every read by mapping each id through objectsItemList, so edits to
		/// the result are not kept. It is empty when no GameController instance exists.
		/// </summary>
		public List<ItemList> itemIdList
		{
			get
			{
				List<ItemList> items = new List<ItemList>();
				if (GameController.sInstance != null)
				{
					for (int i = 0; i < m_itemIdList.Count; i++)
					{
						items.Add(GameController.sInstance.objectsItemList[m_itemIdList[i]]);
					}
				}
				return items;
			}
		}
	}
}
