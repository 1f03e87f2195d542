using System;
using System.Collections.Generic;
using Drarivan.Models;
using UnityEngine;

/// <summary>
/// The bundled shop layout (Resources "Parameter/ShopLayoutParam.param"), used until the server sends its own:
/// one row per shop category, with the islands it stands on and the items it shows.
/// </summary>
public class ShopLayoutParam : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		public int id;
		public List<int> islandIds = new List<int>();
		public bool partial;
		public string categoryType;
		public string badge;
		public string badgeType;
		public string label;
		public string labelType;
		public string fileName;
		public List<StoreBuildingCategoryItemModel> items = new List<StoreBuildingCategoryItemModel>();
	}

	[SerializeField]
	private InnerClass[] m_Param = new InnerClass[0];

	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}
}
