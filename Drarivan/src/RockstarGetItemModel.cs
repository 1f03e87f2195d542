/*
 * Result model holding a type code and a count.
 */
using System;

[Serializable]
public class RockstarGetItemModel : BaseModel<RockstarGetItemModel>
{
	public int type;

	public int count;

	public RockstarGetItemModel()
	{
	}

	/// <summary>
	/// Type 1 gives RUBY, type 2 gives COIN, and any other value gives NONE.
	/// </summary>
	public ItemList GetItemType()
	{
		switch (type)
		{
		case 1:
			return ItemList.RUBY;
		case 2:
			return ItemList.COIN;
		default:
			return ItemList.NONE;
		}
	}
}
