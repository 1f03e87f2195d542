/*
 * One trade of the exchange shop read from JSON: the items it consumes and the items it gives.
 * Each is an ItemData that maps a server item id to an ItemList and holds a count.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// 交換元
/// </summary>
public class ExchangeItem
{
	/// <summary>
	/// 交換元(消費)
	/// </summary>
	[SerializableField("items", "交換元アイテム")]
	protected List<ItemData> m_items;

	/// <summary>
	/// 交換先(報酬)
	/// </summary>
	[SerializableField("rewards", "交換先アイテム")]
	protected List<ItemData> m_rewards;

	public ExchangeItem() { }

	public List<ItemData> sourceItems { get { return m_items; } }

	/// <summary>
	/// Returns the reward list itself, not a copy.
	/// </summary>
	public List<ItemData> destinationItem { get { return m_rewards; } }

	/// <summary>
	/// アイテム情報
	/// </summary>
	public class ItemData
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		[SerializableField("itemId", "アイテム")]
		protected int m_itemId;

		/// <summary>
		/// アイテム個数
		/// </summary>
		[SerializableField("itemCount", "アイテム数")]
		protected int m_count;

		public ItemData() { }

		/// <summary>
		/// Maps the server item id through objectsItemList, and gives ItemList.NONE while no
		/// GameController exists.
		/// </summary>
		public ItemList itemID { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

		/// <summary>
		/// Looked up from itemID on every read, so it relies on the same mapping and gives whatever
		/// GetItemParam returns for NONE.
		/// </summary>
		public ItemListParam.InnerClass param { get { return GameController.GetItemParam(itemID); } }

		public int count { get { return m_count; } }
	}
}
