/*
 * Serializable model of an item received, as a type code, an item id and a count. GetItemType
 * turns these into an ItemList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

[Serializable]
public class FlowerSeedGetItemModel : BaseModel<FlowerSeedGetItemModel>
{

    public int type;
    public int itemId;
    public int count;

    /// <summary>
    /// 商品アイテムのタイプを取得する
    /// </summary>
    public ItemList GetItemType()
    {

        // Type 1 gives RUBY and type 2 gives COIN, with itemId unused. Any other type looks itemId
        // up by ObjectId in the game's item table.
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
            var itemData = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
            return itemData.ObjectName;
        }
    }
}
