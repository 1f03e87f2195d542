/*
 * Holds the serialized rows of a decoration shop table, each row carrying a price, a boolean flag,
 * a duration in minutes, a prefab name, a sprite name and two text keys. The class holds no logic:
 * the nested row type only exposes its serialized fields through get/set pairs, and the outer
 * asset exposes the row array read-only.
 */
using System;
using UnityEngine;

public class IslandDecoShopList : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_Price;

		[SerializeField]
		private bool m_IsRubby;

		[SerializeField]
		private int m_TimeMin;

		/// <summary>
		/// The string fields start as empty strings, so a row that never receives a value reads as
		/// "" rather than null.
		/// </summary>
		[SerializeField]
		private string m_DecoPrefabName = string.Empty;

		[SerializeField]
		private string m_DecoSpriteName = string.Empty;

		[SerializeField]
		private string m_NameKey = string.Empty;

		[SerializeField]
		private string m_DescriptionKey = string.Empty;

		public string DecoPrefabName
		{
			get
			{
				return m_DecoPrefabName;
			}
			set
			{
				m_DecoPrefabName = value;
			}
		}

		public string DecoSpriteName
		{
			get
			{
				return m_DecoSpriteName;
			}
			set
			{
				m_DecoSpriteName = value;
			}
		}

		public string NameKey
		{
			get
			{
				return m_NameKey;
			}
			set
			{
				m_NameKey = value;
			}
		}

		public string DescriptionKey
		{
			get
			{
				return m_DescriptionKey;
			}
			set
			{
				m_DescriptionKey = value;
			}
		}

		public int Price
		{
			get
			{
				return m_Price;
			}
			set
			{
				m_Price = value;
			}
		}

		public bool IsRubby
		{
			get
			{
				return m_IsRubby;
			}
			set
			{
				m_IsRubby = value;
			}
		}

		public int TimeMin
		{
			get
			{
				return m_TimeMin;
			}
			set
			{
				m_TimeMin = value;
			}
		}
	}

	[SerializeField]
	private InnerClass[] m_Param;

	/// <summary>
	/// Returns the serialized array itself rather than a copy, so writing to its elements changes
	/// the rows every other reader sees.
	/// </summary>
	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}
}
