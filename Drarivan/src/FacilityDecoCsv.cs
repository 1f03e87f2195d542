using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Table of the facility furniture: a main furniture (MainDeco) makes ProductItem, and the sub furniture placed
/// under it (GetSubDeco) raise its level, one level each up to GetMaxLevel. Each level has its production time
/// (seconds) and how many products it can hold.
/// </summary>
public class FacilityDecoCsv : DataClassBase
{
	[Serializable]
	public class LevelParam
	{
		public int ProductionTime;	// 生産時間(秒)
		public int StackCount;		// 貯められる数

		public string GetProductionTime()
		{
			return GetTime(ProductionTime);
		}

		/// <summary>
		/// Seconds as text in the player's language, e.g. 3725 gives 1 hour 2 minutes 5 seconds; zero parts are left out.
		/// </summary>
		public static string GetTime(int time)
		{
			int h = time / 3600;
			int min = (time - h * 3600) / 60;
			int sec = time - h * 3600 - min * 60;
			string str = string.Empty;
			if (h > 0)
				str += h.ToString() + GameString.GetString("HOUR");
			if (min > 0)
				str += min.ToString() + GameString.GetString(new[] { 2, 5, 7, 9 }.Contains(min % 10) ? "MINUTES1" : "MINUTES2");
			if (sec > 0 || str.Length == 0)
				str += sec.ToString() + GameString.GetString("SECOND");
			return str;
		}
	}

	[Serializable]
	public class InnerClass
	{
		public ItemList MainDeco = ItemList.NONE;
		public ItemList ProductItem = ItemList.NONE;
		public float IconSize = 1f;
		public ItemList[] SubDeco = new ItemList[0];
		public LevelParam[] Levels = new LevelParam[0];

		public ItemList[] GetSubDeco()
		{
			return SubDeco;
		}

		public int GetMaxLevel()
		{
			return Levels.Length - 1;
		}

		/// <summary>
		/// null for a level that the table does not hold.
		/// </summary>
		public LevelParam GetLevelParam(int level)
		{
			if (level < 0 || Levels.Length <= level)
			{
				return null;
			}
			return Levels[level];
		}
	}

	[SerializeField]
	private InnerClass[] m_Param = new InnerClass[0];

	/// <summary>
	/// The row of a main furniture or of one of its sub furniture; null for other items.
	/// </summary>
	public InnerClass GetParam(ItemList item)
	{
		return m_Param.FirstOrDefault(c => c.MainDeco == item || c.SubDeco.Contains(item));
	}

	/// <summary>
	/// Width of a text mesh's text, to place a label right after it: full-width characters count two, others one,
	/// each half a character size wide.
	/// </summary>
	public static float GetByteCount(TextMesh textMesh)
	{
		if (textMesh == null || string.IsNullOrEmpty(textMesh.text))
		{
			return 0f;
		}
		int bytes = textMesh.text.Sum(c => c < 0x80 ? 1 : 2);
		return bytes * textMesh.characterSize * 0.5f;
	}
}
