/*
 * Holds serialized route rows, each tying a route and boat to a crew need and fishing time, with
 * an Id index built when enabled; lookups go by Id or by route and boat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FisheryRouteParam : DataClassBase
{
	public Param[] Params;
	
	[Serializable]
	public class Param : System.ICloneable
	{
		// Fields
		public int Id;
		public ItemList Name;
		public ItemList BoatName;
		public int NeedPeople;
		public int FisheryTime;
		
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		
		public void Copy(Param _param)
		{
			Id = _param.Id;
			Name = _param.Name;
			BoatName = _param.BoatName;
			NeedPeople = _param.NeedPeople;
			FisheryTime = _param.FisheryTime;
		}
	}
	
	private Dictionary<int, Param> paramTable;
	
	private void _CreateTable()
	{
		paramTable = new Dictionary<int, Param>();
		
		if( Params != null )
		{
			foreach(Param each in Params)
			{
				// Dictionary.Add throws if two rows share an Id.
				paramTable.Add (each.Id, each);	
			}
		}
	}
	
	void OnEnable()
	{
		_CreateTable();
	}
	
	/// <summary>
	/// Returns null for an Id with no row.
	/// </summary>
	public Param GetParamById( int id)
	{
		if(paramTable.ContainsKey(id) == false)
		return null;
		
		return paramTable[id];
	}
	
	/// <summary>
	/// Linear scan that returns the first row matching both route and boat, or null if none does.
	/// </summary>
	public Param GetParamByRoutAndBoatName(ItemList routeName,ItemList boatName)
	{
		foreach(Param param in Params)
		{
			if(param.Name == routeName && param.BoatName == boatName)
				return param;
		}
		
		return null;
	}
}
