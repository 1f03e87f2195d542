/*
 * One shelf of the exchange shop read from JSON: a Layout of texture names, texts and web color
 * codes, and the ExchangeLine rows placed on it. Each color property of Layout puts '#' before its
 * stored code and parses it. It uses one fixed fallback color when parsing fails, whether the code
 * is null, empty or malformed, and then forces alpha to 1. Nothing is cached, so every read parses
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

public class ExchangeGroup
{
	/// <summary>
	/// Display settings for the shelf, its badge and its label; the texts are returned as they were
	/// sent.
	/// </summary>
	public class Layout
	{
		/// <summary>
		/// 棚のUIテクスチャ名
		/// </summary>
		[SerializableField("fileName", "棚のテクスチャ名(UI Atlas)")]
		protected string m_shelfName;

		/// <summary>
		/// 棚のカラー(web色指定のString)
		/// </summary>
		[SerializableField("color", "棚の色")]
		protected string m_color;

		/// <summary>
		/// バッジのUIテクスチャ名
		/// </summary>
		[SerializableField("badgeFileName", "バッジのテクスチャ名(UI Atlas)")]
		protected string m_badgeName;

		/// <summary>
		/// バッジのカラー(web色指定のString)
		/// </summary>
		[SerializableField("badgeColor", "バッジの色")]
		protected string m_badgeColorCode;

		/// <summary>
		/// バッジのアイコンのUIテクスチャ名
		/// </summary>
		[SerializableField("badgeIconName", "バッジのアイコンテクスチャ名(UI Atlas)")]
		protected string m_badgeIconName;

		/// <summary>
		/// バッジのテキスト
		/// </summary>
		[SerializableField("badgeText", "バッジのテキスト")]
		public string badgeText;

		/// <summary>
		/// バッジのテキストカラー(web色指定のString)
		/// </summary>
		[SerializableField("badgeTextColor", "バッジのテキスト色")]
		protected string m_badgeTextColorCode;

		/// <summary>
		/// 棚上に描かれるラベルテキスト
		/// </summary>
		[SerializableField("labelText", "ラベルのテキスト")]
		protected string m_labelText;

		/// <summary>
		/// ラベルテキストの色(web色指定のString)
		/// </summary>
		[SerializableField("labelTextColor", "ラベルのテキスト色")]
		protected string m_labelTextColorCode;

		public Layout() { }

		public string shelfName { get { return m_shelfName; } }

		public Color color
		{
			get
			{
				// For example "ff0000" is parsed as "#ff0000", which is red; a null m_color gives
				// just "#", which fails and takes the fallback.
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_color, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				// Alpha is set after either branch, so an 8-digit code such as "ff000080" still
				// gives an opaque color.
				color.a = 1.0f;
				return color;
			}
		}

		public string badgeName { get { return m_badgeName; } }

		public Color badgeColor
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_badgeColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}

		public string badgeIconName { get { return m_badgeIconName; } }

		public Color badgeTextColor
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_badgeTextColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}

		public string labelText { get { return m_labelText; } }

		public Color labelTextColor
		{
			get
			{
				// labelText is returned raw, but this color always gives a value.
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_labelTextColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}
	}

	/// <summary>
	/// 棚のデータ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 棚に並ぶ行のリスト
	/// </summary>
	[SerializableField("lines", "交換リスト")]
	protected List<ExchangeLine> m_lineList;

	public ExchangeGroup() { }

	/// <summary>
	/// Returns the stored object itself, so a caller's changes reach this group.
	/// </summary>
	public Layout layout { get { return m_layout; } }

	/// <summary>
	/// Returns the list itself rather than a copy, so adding or removing rows changes this group.
	/// </summary>
	public List<ExchangeLine> lineList { get { return m_lineList; } }
}
