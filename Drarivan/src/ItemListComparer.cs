/*
 * Equality comparer for ItemList that matches values with == and hashes each value by its integer
 * cast.
 */
using System.Collections.Generic;

internal class ItemListComparer : IEqualityComparer<ItemList>
{
	public static ItemListComparer Default = new ItemListComparer();

	public bool Equals(ItemList x, ItemList y)
	{
		return x == y;
	}

	public int GetHashCode(ItemList x)
	{
		return (int)x;
	}
}
