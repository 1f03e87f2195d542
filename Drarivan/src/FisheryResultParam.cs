/*
 * Holds serialized rows that link a name to a fish and its rate, with an Id index built when the
 * object is enabled; GetParamById reads the index and GetFishListByName scans the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FisheryResultParam : DataClassBase
{
	public Param[] Params;
	
	[Serializable]
	public class Param : System.ICloneable
	{
		// Fields
		public int Id;
		public ItemList Name;
		public ItemList FishName;
		public float Rate;
		public int Sea;
		
		/// <summary>
		/// Shallow copy; every field is a value type, so the clone shares no state with the
		/// original.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		
		public void Copy(Param _param)
		{
			Id = _param.Id;
			Name = _param.Name;
			FishName = _param.FishName;
			Rate = _param.Rate;
			Sea = _param.Sea;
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
	
	public Param GetParamById( int id)
	{
		if(paramTable.ContainsKey(id) == false)
		return null;
		
		return paramTable[id];
	}
	
	/// <summary>
	/// Collects fish and rate for rows with the given name, or an empty map if none match; a fish
	/// listed twice under one name makes Add throw.
	/// </summary>
	public Dictionary<ItemList,float> GetFishListByName(ItemList name)
	{
		Dictionary<ItemList,float> list = new Dictionary<ItemList, float>();
		foreach(Param param in Params)
		{
			if(param.Name == name)
			{
				list.Add(param.FishName,param.Rate);
			}
		}
		
		return list;
	}
}
