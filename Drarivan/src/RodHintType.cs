using UnityEngine;

/// <summary>
/// SHOP is 0, so an unset value reads as SHOP.
/// </summary>
public enum RodHintType
{
	SHOP,		// ショップから
	RODBOX,		// 釣竿BOX
}
