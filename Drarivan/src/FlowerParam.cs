/*
 * Holds the flower dictionary settings as an array of Param rows. On enable it indexes them by
 * item for lookup. OnEnable must have built paramTable before GetParamByName is called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 花図鑑の設定ファイル
/// </summary>

public class FlowerParam : DataClassBase
{
	
	public enum FlowerAchivementType
	{
		NONE,
		COUNT
	}
	
	public enum Season
	{
		SPRING,
		SUMMER,
		AUTUMN,
		WINTER
	}
	
	[System.Serializable]
	public class Param : System.ICloneable
	{
		// 花:アイテム名
		public ItemList Name;
		// シーズン内での花図鑑の番号
		public int Number;
		// 季節
		public Season	Season;
		// 達成率
		public FlowerAchivementType	AchieveType1;
		public string				AchieveValue1;
		public FlowerAchivementType	AchieveType2;
		public string				AchieveValue2;
		// 要素増やしたい場合はここ！
		
		public object Clone()
		{
			// MemberwiseClone makes a shallow copy. Every field here is a value type or a string.
			return MemberwiseClone();
		}
	}

	public Param[]	Params;

	private Dictionary<ItemList, Param> paramTable;
	
	private void _CreateTable()
	{
		this.paramTable = new Dictionary<ItemList, Param>();
		if (this.Params != null)
		{
			foreach (Param param in this.Params)
			{
				// Dictionary.Add throws on a repeated Name, so two rows for one item would stop
				// the table from being built.
				this.paramTable.Add( param.Name, param );
			}
		}
	}
	
	private void OnEnable()
	{
		_CreateTable();
	}

	public Param GetParamByName(ItemList name)
	{
		// An item with no row returns null rather than throwing.
		if (!this.paramTable.ContainsKey(name))
		{
			return null;
		}
		return this.paramTable[name];
	}
}
