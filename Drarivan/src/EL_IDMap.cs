/*
 * Dictionary filled from an array, keyed by each value's GetID(). Values whose ID equals the
 * invalid ID are skipped, and for duplicate IDs the first one is kept. Get returns default, which
 * is null for reference types, instead of throwing on a missing ID.
 */
using System;
using System.Collections.Generic;

public class EL_IDMap <T_ID , T_VALUE> : Dictionary<T_ID , T_VALUE> where T_ID : IComparable where T_VALUE : EL_IDMapValue<T_ID>
{
	readonly T_ID mInvalidID;
	public EL_IDMap(T_VALUE[] iArray, T_ID iInvalidID)
	{
		this.mInvalidID = iInvalidID;
		
		for(int i = 0 ; i < iArray.Length ; ++i)
		{
			T_VALUE iValue = iArray[i];
			if (iValue.GetID().CompareTo(this.mInvalidID) == 0)
			{
				continue;
			}
			if (this.ContainsKey(iValue.GetID()))
			{
				continue;
			}
			
			this.Add(iValue.GetID(), iArray[i]);
		}
	}
	
	public T_VALUE Get(T_ID iID)
	{
		T_VALUE iResult;
		if (!this.TryGetValue(iID, out iResult))
		{
			iResult = default(T_VALUE);
		}
		
		return iResult;
	}
}
