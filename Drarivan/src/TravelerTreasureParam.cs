using System;
using UnityEngine;

/// <summary>
/// Table of the treasures that travellers bring back: dictionary number, item, rarity (stars), the GameString key
/// of its text, and whether it starts unlocked.
/// </summary>
public class TravelerTreasureParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		public int no;
		public ItemList id = ItemList.NONE;
		public int rare;
		public string textKey;
		public bool unlocked;
	}

	[SerializeField]
	private Param[] m_Params = new Param[0];

	public Param[] Params
	{
		get
		{
			return m_Params;
		}
	}
}
