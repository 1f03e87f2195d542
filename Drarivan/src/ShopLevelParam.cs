/*
 * Table of experience needed per shop level, filled through Unity serialization.
 */
using UnityEngine;

public class ShopLevelParam : DataClassBase
{
	[SerializeField]
	private int[] NeedExperience;

	public int GetNeedLevelUpExperience(int level)
	{
		// Indexes directly, so level must lie between 0 and GetLimitLevel().
		return NeedExperience[level];
	}

	public int GetLimitLevel()
	{
		// The last index is the top level; for example, 5 entries give a limit of 4.
		return NeedExperience.Length - 1;
	}
}
