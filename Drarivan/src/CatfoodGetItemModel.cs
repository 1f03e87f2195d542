/*
 * Reward returned by a cat-food request: item kind, item id, count and text.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class CatfoodGetItemModel : BaseModel<CatfoodGetItemModel>
{

    public int type;
    public int itemId;
    public int count;
    public string text;

    /// <summary>
    /// 商品アイテムのタイプを取得する
    /// </summary>
    public ItemList GetItemType()
    {

        if (type == 1)
        {
            return ItemList.RUBY;
        }
        else if (type == 2)
        {
            return ItemList.COIN;
        }
        else
        {
            // Any type other than 1 (rubies) or 2 (coins) looks up the item-table entry whose
            // ObjectId equals itemId and returns its name.
            var itemData = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
            return itemData.ObjectName;
        }
    }
}
