/*
 * Serializable pair of an item id and a count.
 */
using System;

[Serializable]
public class ItemModel
{
	public int id;

	public int count;

	public ItemModel()
	{
	}
}
