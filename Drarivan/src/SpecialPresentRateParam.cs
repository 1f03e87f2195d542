using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Table of the special presents that order cats bring: the item, how many, and its draw weight by shop level
/// (Rate[shopLevel], the last entry for higher levels).
/// </summary>
public class SpecialPresentRateParam : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		public ItemList ItemName = ItemList.NONE;
		public int Count;
		public List<float> Rate = new List<float>();

		public InnerClass()
		{
		}

		public InnerClass(ItemList itemName, int count, List<float> rate)
		{
			ItemName = itemName;
			Count = count;
			Rate = rate;
		}
	}

	[SerializeField]
	private List<InnerClass> m_Param = new List<InnerClass>();

	public List<InnerClass> Param
	{
		get
		{
			return m_Param;
		}
	}
}
