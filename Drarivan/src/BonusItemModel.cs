/*
 * Holds the bonus-drop settings for one user type as serialized fields: the user type, the
 * remaining time and a list of drop conditions. Read-only properties expose these fields. Item IDs
 * are stored as ints and turned into ItemList values by indexing
 * GameController.sInstance.objectsItemList. The result falls back to ItemList.NONE when no
 * controller instance exists or the stored id is zero or negative.
 */
using Drarivan;
using System.Collections.Generic;
public class BonusItemModel
{
	public class ConditionParam
	{
		[SerializableField("dropType", "ドロップタイプ")]
		protected BonusItemController.DropType m_dropType;

		[Optional]
		[SerializableField("conditionId", "ドロップ条件として設定されるアイテムID")]
		protected int m_subType;

		[SerializableField("itemId", "アイテムID")]
		protected int m_itemId;

		[SerializableField("itemCount", "アイテム数")]
		protected int m_count;

		[SerializableField("rate", "確率")]
		protected float m_prob;

		[SerializableField("notify", "ドロップすることを伝えるか")]
		protected bool m_isSilent;

		public int dropType
		{
			get
			{
				return (int)m_dropType;
			}
		}

		public ItemList subType
		{
			get
			{
				// For example, m_subType 0 yields ItemList.NONE without touching the list, while a
				// positive id is used directly as the list index and so must lie inside
				// objectsItemList.
				return (!(GameController.sInstance != null) || m_subType <= 0) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_subType];
			}
		}

		public ItemList itemID
		{
			get
			{
				return (!(GameController.sInstance != null) || m_itemId <= 0) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
			}
		}

		public int count
		{
			get
			{
				return m_count;
			}
		}

		public float prob
		{
			get
			{
				return m_prob;
			}
		}

		public bool isSilent
		{
			get
			{
				return m_isSilent;
			}
		}
	}

	[SerializableField("type", "BonusItemController.UserType")]
	protected BonusItemController.UserType m_type;

	[SerializableField("remainingTime", "イベント残り時間")]
	public float m_remainingTime;

	[SerializableField("dropItems", "ドロップアイテム")]
	protected List<ConditionParam> m_conditionList;

	public int type
	{
		get
		{
			return (int)m_type;
		}
	}

	public float remainingTime
	{
		get
		{
			return m_remainingTime;
		}
	}

	/// <summary>
	/// Returns the deserialized list itself, so callers that change it change this model.
	/// </summary>
	public List<ConditionParam> conditionList
	{
		get
		{
			return m_conditionList;
		}
	}
}
