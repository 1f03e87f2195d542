/*
 * Keeps the serialized table of fishing boat parameters and builds a lookup from boat item to its
 * row when enabled. GetParamByName returns that row, or null for an unknown boat.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Stores information of a fishing boat
public class FisheryBoatParam : DataClassBase
{
	[Serializable]
	public class Param : ICloneable
	{
		public ItemList	Name;
		public int		UnlockFishingLevel;
		public int		MaxUseCount;
		public int		RepairTime;
		public int		MinResultCount;
		public int		MaxResultCount;
		public int		Rich1;
		public int		Rich2;
		public int		Rich3;

		// I wonder if it's ok that not copying.
		public object Clone()
		{
			// Shallow copy: fields are copied member by member.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Overwrites this row's fields in place, so existing references to this object see the new
		/// values.
		/// </summary>
		public void	Copy(Param _param)
		{
			this.Name				= _param.Name;
			this.UnlockFishingLevel	= _param.UnlockFishingLevel;
			this.MaxUseCount		= _param.MaxUseCount;
			this.RepairTime			= _param.RepairTime;
			this.MinResultCount		= _param.MinResultCount;
			this.MaxResultCount		= _param.MaxResultCount;
			this.Rich1				= _param.Rich1;
			this.Rich2				= _param.Rich2;
			this.Rich3				= _param.Rich3;
		}
	}
	
	public Param[]	Params;
	
	// Add table to param
	private Dictionary<ItemList, Param>	paramTable;

	private void	_CreateTable()
	{
		paramTable = new Dictionary<ItemList, Param>();
		// A null Params leaves the table empty; two rows with the same Name make Dictionary.Add
		// throw.
		if (Params!=null) {
			foreach (Param p in Params) {
				paramTable.Add(p.Name, p);
			}
		}
	}
	
	/// <summary>
	/// Rebuilt each time Unity enables the object, so lookups must come after OnEnable.
	/// </summary>
	private void	OnEnable() { _CreateTable(); }
	
	// Get param by ItemList name
	public Param	GetParamByName(ItemList name)
	{
		if (!paramTable.ContainsKey(name))
		{ return null; }

		return paramTable[name];
	}
}
