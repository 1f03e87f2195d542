using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// ねこ交換のバダーリーのベース部分
/// </summary>
public class ExchangeObject
{
	/// <summary>
	/// バッジの項目データ
	/// </summary>
	public class Layout
	{
		/// <summary>
		/// バッジのアイコンアイテム
		/// </summary>
		[SerializableField("itemId", "表示用アイテム")]
		public int m_itemId;

		public Layout() { }

		/// <summary>
		/// Same guard as ItemData: NONE when no GameController exists.
		/// </summary>
		public ItemList showID { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }
	}

	/// <summary>
	/// ねこ交換所でのオブジェクトのID
	/// </summary>
	[SerializableField("id", "交換ID")]
	protected int m_id;

	/// <summary>
	/// バッジの項目データ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 交換データ
	/// </summary>
	[SerializableField("trade", "交換データ")]
	public ExchangeItem itemList;

	/// <summary>
	/// 残交換上限
	/// </summary>
	[SerializableField("limitCount", "残交換上限")]
	protected int m_limitCount;

	public ExchangeObject() { }

	/// <summary>
	/// ねこ交換所でのオブジェクトのID
	/// </summary>
	public int id { get { return m_id; } }

	public Layout layout { get { return m_layout; } }

	/// <summary>
	/// 残交換上限
	/// </summary>
	public int limitCount { get { return m_limitCount; } set { m_limitCount = value; } }

	/// <summary>
	/// 交換上限に達しているか
	/// </summary>
	public bool isLimit { get { return m_limitCount == 0; } }

	/// <summary>
	/// 交換上限が無いか
	/// </summary>
	public bool unlimited { get { return m_limitCount == -1; } }
}
