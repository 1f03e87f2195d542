/*
 * Serializable model holding the list of gold purchase items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PurchaseItemListModel : BaseModel<PurchaseItemListModel>
{
	public List<PurchaseItemModel> goldItems;
}
