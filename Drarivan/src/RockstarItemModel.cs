/*
 * Record holding an item id, a count and an integer weight.
 */
using System;

[Serializable]
public class RockstarItemModel
{
	public int id;

	public int count;

	public int weight;

	public RockstarItemModel()
	{
	}
}
