/*
 * Models for categories of a building store and for the items and parts shown under them; each
 * keeps raw ids in protected fields and exposes them through read-only properties. An item or part
 * turns its numeric item id into an ItemList value by looking it up in the GameController
 * singleton's objectsItemList, then derives item parameters and an event facility id from that
 * value. A category can be built from a ShopLayoutParam entry by forwarding each of its fields to
 * the full constructor, and hasByIslandId checks whether its island id list contains a given
 * island. OverwriteByIdentifier goes the other way, from an ItemList value back to an object id.
 */
namespace Drarivan.Models
{
	/// <summary>
	/// 倉庫(建築店)のカテゴリーアイテム
	/// </summary>
	[System.Serializable]
	public class StoreBuildingCategoryItemModel
	{
		[UnityEngine.SerializeField, SerializableField("id", "ID")]
		protected int m_id;

		public int id { get { return m_id; } }

		[UnityEngine.SerializeField, SerializableField("itemId", "Item ID")]
		protected int m_itemId;

		public ItemList item
		{
			get
			{
				// Returns NONE when no GameController instance exists yet, so the property can be
				// read before the game controller is set up.
				if (GameController.sInstance == null) { return ItemList.NONE; }

				ItemList result = ItemList.NONE;

				// An id missing from objectsItemList also yields NONE instead of throwing.
				if (GameController.sInstance.objectsItemList.TryGetValue(m_itemId, out result))
				{
					return result;
				}
				
				return ItemList.NONE;
			}
		}

		/// <summary>
		/// Recomputed on every read through item, so it follows the current item id and the current
		/// GameController state.
		/// </summary>
		public ItemListParam.InnerClass param { get { return GameController.GetItemParam(item); } }

		/// <summary>わくわくシアタ・オーケストラアリーナの取得</summary>
		public EVENT_FACILITY_ID eventFacility { get { return EventFacilityUtil.ItemList2EventFacilityId(item); } }
		/// <summary>わくわくシアタ・オーケストラアリーナのIDの取得</summary>
		public int eventFacilityId { get { return (int)eventFacility; } }

		[SerializableField("parts", "パーツリスト")]
		protected System.Collections.Generic.List<StoreBuildingCategoryItemPartModel> m_parts;
		public System.Collections.Generic.List<StoreBuildingCategoryItemPartModel> parts { get { return m_parts; } }

		public bool canEnhance
		{
			// A null param gives false rather than throwing, so items without parameters are never
			// enhanceable.
			get { return param != null && param.ShopType == ShopType.BUILDING; }
		}

		public StoreBuildingCategoryItemModel() { }

		public StoreBuildingCategoryItemModel(int itemId)
		{
			m_itemId = itemId;
		}

		public StoreBuildingCategoryItemModel(int itemId, System.Collections.Generic.List<StoreBuildingCategoryItemPartModel> parts)
		{
			m_itemId = itemId;
			m_parts = parts;
		}

		/// <summary>
		/// FacLoad用に識別子によって上書きする
		/// </summary>
		/// <param name="identifier"></param>
		public void OverwriteByIdentifier(ItemList identifier)
		{
			// Replaces the stored item id with the ObjectId from the identifier's parameters, so
			// later reads of item resolve through objectsItemList using that id.
			m_itemId = GameController.GetItemParam(identifier).ObjectId;
		}
	}

	/// <summary>
	/// 倉庫(建築店)のカテゴリーアイテムのパーツ
	/// </summary>
	public class StoreBuildingCategoryItemPartModel
	{
		[SerializableField("id", "ID")]
		protected int m_id;

		public int id { get { return m_id; } }

		[SerializableField("itemId", "Item ID")]
		protected int m_itemId;

		/// <summary>
		/// Unlike the category item's lookup, this uses the dictionary indexer, so an id missing
		/// from objectsItemList throws KeyNotFoundException instead of giving NONE.
		/// </summary>
		public ItemList item { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

		public ItemListParam.InnerClass param { get { return GameController.GetItemParam(item); } }

		public StoreBuildingCategoryItemPartModel() { }

		public StoreBuildingCategoryItemPartModel(int itemId)
		{
			m_itemId = itemId;
		}

		/// <summary>
		/// FacLoad用に識別子によって上書きする
		/// </summary>
		/// <param name="identifier"></param>
		public void OverwriteByIdentifier(ItemList identifier)
		{
			m_itemId = GameController.GetItemParam(identifier).ObjectId;
		}
	}

	/// <summary>
	/// 倉庫(建築店)のカテゴリー
	/// </summary>
	public class StoreBuildingCategoryModel
	{
		[SerializableField("id", "ID")]
		protected int m_id;

		public int id { get { return m_id; } }

		[SerializableField("islandIds", "販売する島IDリスト")]
		protected System.Collections.Generic.List<int> m_islandIds;

		public System.Collections.Generic.List<int> islandIds { get { return m_islandIds; } }

		[SerializableField("partial", "棚を別画面表示するか")]
		protected bool m_partial;

		public bool partial { get { return m_partial; } }

		[SerializableField("categoryType", "カテゴリータイプ")]
		protected string m_categoryType;

		public string categoryType { get { return m_categoryType; } }

		[SerializableField("badge", "バッヂ")]
		protected string m_badge;

		public string badge { get { return m_badge; } }

		[SerializableField("badgeType", "バッヂタイプ")]
		protected string m_badgeType;

		public string badgeType { get { return m_badgeType; } }

		[SerializableField("label", "ラベル")]
		protected string m_label;

		public string label { get { return m_label; } }

		[SerializableField("labelType", "ラベルタイプ")]
		protected string m_labelType;

		public string labelType { get { return m_labelType; } }

		[SerializableField("fileName", "看板のファイル名")]
		protected string m_fileName;

		public string fileName { get { return m_fileName; } }

		[SerializableField("items", "並べるアイテム")]
		protected System.Collections.Generic.List<StoreBuildingCategoryItemModel> m_items;

		public System.Collections.Generic.List<StoreBuildingCategoryItemModel> items { get { return m_items; } }

		public StoreBuildingCategoryModel() { }

		/// <summary>
		/// Forwards each field of the layout entry in the full constructor's parameter order; the
		/// islandIds and items lists are passed on as the same references.
		/// </summary>
		public StoreBuildingCategoryModel(ShopLayoutParam.InnerClass innerClass)
			: this(innerClass.id, innerClass.islandIds, innerClass.partial, innerClass.categoryType, innerClass.badge, innerClass.badgeType, innerClass.label, innerClass.labelType, innerClass.fileName, innerClass.items)
		{
		}

		public StoreBuildingCategoryModel(int id, System.Collections.Generic.List<int> islandIds, bool partial, string categoryType, string badge, string badgeType, string label, string labelType, string fileName, System.Collections.Generic.List<StoreBuildingCategoryItemModel> items)
		{
			m_id = id;
			m_islandIds = islandIds;
			m_partial = partial;
			m_categoryType = categoryType;
			m_badge = badge;
			m_badgeType = badgeType;
			m_label = label;
			m_labelType = labelType;
			m_fileName = fileName;
			m_items = items;
		}

		/// <summary>
		/// 指定の島に配置する一覧を含んでいるか？
		/// </summary>
		/// <param name="islandId"></param>
		/// <returns></returns>
		public bool hasByIslandId(int islandId) { return m_islandIds.Contains(islandId); }
	}
}
