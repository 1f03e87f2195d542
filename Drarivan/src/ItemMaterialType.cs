/*
 * Material kind of an item: Default is 0, SimpleColor 1.
 */
using UnityEngine;

public enum ItemMaterialType
{
	Default,
	SimpleColor,
}
