using UnityEngine;

/// <summary>
/// Animal sheds in save order (the category written with each animal): CHICKEN 0, HONEY_BEE 1, COW 2, PIG 3;
/// MAXNUM is the count. The products of the sheds are the items 47 to 50 in the same order.
/// </summary>
public enum ANIMAL_SHED_TYPE
{
	CHICKEN,	// 鶏小屋
	HONEY_BEE,	// 養蜂場
	COW,		// 牛の牧場
	PIG,		// 豚小屋
	MAXNUM,
}
