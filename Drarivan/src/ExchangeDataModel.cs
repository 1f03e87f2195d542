/*
 * An exchange shop read from JSON: an id, the ExchangeGroup shelves, and a background Layout. The
 * Layout turns its icon id into an ItemList and its font code into a Color each time they are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

/// <summary>
/// ねこ交換所の交換データ
/// </summary>
public class ExchangeDataModel
{
	public class Layout
	{
		/// <summary>
		/// 背景のアイコンアイテム
		/// </summary>
		[SerializableField("iconId", "iconId")]
		protected int m_srcItemID;

		/// <summary>
		/// フォントのカラー
		/// </summary>
		[SerializableField("fontColor", "font色")]
		protected string m_fontColor;

		public Layout() { }

		/// <summary>
		/// Without a GameController this gives ItemList.NONE, so srcItemID then gives NONE's
		/// number.
		/// </summary>
		public ItemList srcItem { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_srcItemID] : ItemList.NONE; } }

		/// <summary>
		/// Gives the mapped ItemList cast to int, which can differ from the raw m_srcItemID.
		/// </summary>
		public int srcItemID { get { return (int)srcItem; } }

		public Color fontColor
		{
			get
			{
				// For example "ff0000" is parsed as "#ff0000"; a null code leaves just "#", which
				// fails and takes the fixed fallback.
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_fontColor, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				// An 8-digit code such as "ff000080" still comes out opaque.
				color.a = 1.0f;
				return color;
			}
		}
	}

	public ExchangeDataModel() { }

	/// <summary>
	/// id
	/// </summary>
	[SerializableField("id", "ID")]
	protected int m_id;

	/// <summary>
	/// ねこ交換所の交換データ
	/// </summary>
	[SerializableField("categories", "交換リスト")]
	protected List<ExchangeGroup> m_groupList;

	public int id { get { return m_id; } }

	public List<ExchangeGroup> groupList { get { return m_groupList; } }

	/// <summary>
	/// ねこ交換所の背景のデータ
	/// </summary>
	public Layout layout;
}
