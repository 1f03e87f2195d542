using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// ネコ交換所のデータ行
/// </summary>
public class ExchangeLine
{
	/// <summary>
	/// 行の項目データ
	/// </summary>
	public class Layout
	{
		/// <summary>
		/// 編成種類
		/// </summary>
		public enum AlignType
		{
			LEFT,
			CENTER,
			RIGHT,
		}

		/// <summary>
		/// 棚の配置タイプ
		/// </summary>
		[SerializableField("align", "align")]
		protected AlignType m_align;

		public Layout() { }

		/// <summary>
		/// Exposes the align enum as its ordinal: LEFT 0, CENTER 1, RIGHT 2; reordering the enum
		/// changes these numbers.
		/// </summary>
		public int layoutType { get { return (int)m_align; } }
	}

	/// <summary>
	/// 棚の配置データ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 棚の配置で表示するオブジェクトの配置リスト
	/// </summary>
	[SerializableField("trades", "カテゴリリスト")]
	protected List<ExchangeObject> m_objList;

	public ExchangeLine() { }

	/// <summary>
	/// 棚の配置データ
	/// </summary>
	public Layout layout { get { return m_layout; } }

	/// <summary>
	/// 棚の配置で表示するオブジェクトの配置リスト
	/// </summary>
	public List<ExchangeObject> objList { get { return m_objList; } }
}
