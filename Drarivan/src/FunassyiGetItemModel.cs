/*
 * Result model with a type, an itemId and a count. GetItemType turns these into an ItemList.
 */
using System;
using System.Linq;
using Drarivan.Models;

[Serializable]
public class FunassyiGetItemModel : BaseModel<FunassyiGetItemModel>
{
	public int type;

	public int itemId;

	public int count;

	public FunassyiGetItemModel()
	{
	}

	/// <summary>
	/// Type 1 gives RUBY and type 2 gives COIN. Any other type finds the Param entry whose ObjectId
	/// equals itemId and returns its ObjectName.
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
		{
			ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault((ItemListParam.InnerClass c) => c.ObjectId == itemId);
			return itemParam.ObjectName;
		}
		}
	}
}
