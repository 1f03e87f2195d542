/*
 * Holds mission data read through SerializableField keys. MissionModel describes one mission,
 * MissionRewardModel one item reward, and MissionTitleModel a named set of rewards. Item ids are
 * stored as ints and turned into ItemList values on read through
 * GameController.sInstance.objectsItemList. Each of these lookups falls back to ItemList.NONE when
 * no GameController instance exists. MissionModel converts its condition items once and caches
 * them, while displayCategory and isSocial are worked out from the category on each read.
 */
using System.Collections.Generic;
using Drarivan;

namespace Drarivan.Models
{
	public class MissionModel
	{
		[SerializableField("id")]
		protected int m_id;

		/// <summary>
		/// The "type" key fills the category, while the separate "missionType" key fills
		/// m_missionType.
		/// </summary>
		[SerializableField("type")]
		protected MissionCategory m_category;

		[SerializableField("iconName")]
		protected string m_iconName;

		[SerializableField("missionType")]
		protected MissionType m_missionType;

		[SerializableField("description")]
		protected string m_description;

		[SerializableField("point")]
		protected int m_point;

		/// <summary>
		/// The "count" key holds progress; the goal comes from "targetCount" in m_completeCount.
		/// </summary>
		[SerializableField("count")]
		protected long m_progressCount;

		[SerializableField("othersTotalCount")]
		protected long m_othersCount;

		[SerializableField("targetList")]
		protected List<int> m_conditionItemIds;

		/// <summary>
		/// Has no SerializableField attribute, so it is never read from data; conditionItems fills
		/// it from m_conditionItemIds on first access.
		/// </summary>
		protected List<ItemList> m_conditionItems;

		[SerializableField("targetCount")]
		protected long m_completeCount;

		[SerializableField("remainingTime")]
		protected float m_remainingTime;

		[SerializableField("remainingDisplayTime")]
		protected float m_remainingDisplayTime;

		[SerializableField("rewards")]
		protected List<MissionRewardModel> m_rewards;

		[SerializableField("force")]
		protected bool m_force;

		public int id
		{
			get
			{
				return m_id;
			}
		}

		public MissionCategory category
		{
			get
			{
				return m_category;
			}
		}

		/// <summary>
		/// Reports SOCIAL missions as DEFAULT and passes every other category through unchanged, so
		/// SOCIAL missions are grouped with DEFAULT ones.
		/// </summary>
		public MissionCategory displayCategory
		{
			get
			{
				return (m_category != MissionCategory.SOCIAL) ? m_category : MissionCategory.DEFAULT;
			}
		}

		public string iconName
		{
			get
			{
				return m_iconName;
			}
		}

		public MissionType missionType
		{
			get
			{
				return m_missionType;
			}
		}

		public string description
		{
			get
			{
				return m_description;
			}
		}

		public int point
		{
			get
			{
				return m_point;
			}
		}

		public long progressCount
		{
			get
			{
				return m_progressCount;
			}
		}

		public long othersCount
		{
			get
			{
				return m_othersCount;
			}
		}

		public List<int> conditionItemIds
		{
			get
			{
				return m_conditionItemIds;
			}
		}

		/// <summary>
		/// Built once and then reused on later reads. Each id is mapped through objectsItemList,
		/// and entries that come out as ItemList.NONE are left out. When no GameController instance
		/// exists, every id maps to NONE, so the cached list holds none of them. For example, ids
		/// that map to NONE, then an item, then NONE give a one-entry list.
		/// </summary>
		public List<ItemList> conditionItems
		{
			get
			{
				if (m_conditionItems != null)
				{
					return m_conditionItems;
				}
				m_conditionItems = new List<ItemList>();
				foreach (int conditionItemId in m_conditionItemIds)
				{
					ItemList itemList = (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[conditionItemId];
					if (itemList != ItemList.NONE)
					{
						m_conditionItems.Add(itemList);
					}
				}
				return m_conditionItems;
			}
		}

		public long completeCount
		{
			get
			{
				return m_completeCount;
			}
		}

		public float remainingTime
		{
			get
			{
				return m_remainingTime;
			}
		}

		public float remainingDisplayTime
		{
			get
			{
				return m_remainingDisplayTime;
			}
		}

		public List<MissionRewardModel> rewards
		{
			get
			{
				return m_rewards;
			}
		}

		public bool force
		{
			get
			{
				return m_force;
			}
		}

		public bool isSocial
		{
			get
			{
				return m_category == MissionCategory.SOCIAL;
			}
		}

	}

	/// <summary>
	/// An item reward stored as an item id and a count, under the short keys "id" and "c".
	/// </summary>
	public class MissionRewardModel
	{
		[SerializableField("id", "アイテムID")]
		protected int m_itemId;

		[SerializableField("c", "アイテム数")]
		protected int m_itemCount;

		public MissionRewardModel()
		{
		}

		public MissionRewardModel(int itemId, int itemCount)
		{
			m_itemId = itemId;
			m_itemCount = itemCount;
		}

		/// <summary>
		/// Turns the enum into an id by using its value as an index into m_ItemList.Param and
		/// taking that entry's ObjectId. The item getter later maps the id back through
		/// objectsItemList. Unlike the getters, this constructor throws KeyNotFoundException when
		/// no GameController instance exists, rather than falling back to NONE.
		/// </summary>
		public MissionRewardModel(ItemList item, int itemCount)
		{
			if (GameController.sInstance == null)
			{
				throw new KeyNotFoundException("Not Found GameController Instance.");
			}
			m_itemId = GameController.sInstance.m_ItemList.Param[(int)item].ObjectId;
			m_itemCount = itemCount;
		}

		public int itemId
		{
			get
			{
				return m_itemId;
			}
		}

		/// <summary>
		/// Gives ItemList.NONE without a GameController instance; param is looked up from this
		/// result on each read.
		/// </summary>
		public ItemList item
		{
			get
			{
				return (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
			}
		}

		public ItemListParam.InnerClass param
		{
			get
			{
				return GameController.GetItemParam(item);
			}
		}

		public int itemCount
		{
			get
			{
				return m_itemCount;
			}
		}
	}

	/// <summary>
	/// Named reward set with an id, name, text and its list of MissionRewardModel entries.
	/// </summary>
	public class MissionTitleModel
	{
		[SerializableField("id", "ID")]
		protected int m_id;

		[SerializableField("name", "名称")]
		protected string m_name;

		[SerializableField("text", "説明")]
		protected string m_text;

		[SerializableField("rewards", "報酬")]
		protected List<MissionRewardModel> m_rewards;

		public int id
		{
			get
			{
				return m_id;
			}
		}

		public string name
		{
			get
			{
				return m_name;
			}
		}

		public string text
		{
			get
			{
				return m_text;
			}
		}

		public List<MissionRewardModel> rewards
		{
			get
			{
				return m_rewards;
			}
		}
	}
}
