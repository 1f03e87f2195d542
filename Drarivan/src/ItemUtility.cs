/*
 * Static lookups that classify items by their shop type or by fixed item sets, and route granted
 * items to the right player store. Most checks consult GameController's item parameters, while the
 * sets below are matched by HashSet membership. AddItem depends on IsDecopart to decide between
 * box storage and counted inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ItemUtility
{

    /// <summary>
    /// Maps an object id to its item enum, returning NONE when no parameter exists for the id.
    /// </summary>
    public static ItemList GetItemListById(int itemId)
    {

        var item = GameController.GetItemParamByObjectId(itemId);
        if (item == null)
        {
            return ItemList.NONE;
        }
        return item.ObjectName;
    }

    /// <summary>
    /// Coins and cat coins go to their currencies. Any other item goes to the box list when its
    /// shop type is a decoration type, and to item counts otherwise. An unknown item fails
    /// IsDecopart, which logs an error, and so lands in AddItemCount.
    /// </summary>
    public static void AddItem(ItemList item, int count)
    {
        switch (item)
        {
            case ItemList.COIN:
                PlayerController.AddMoney(count, false, "ItemUtility::AddItem");
                break;

            case ItemList.CATCOIN:
                PlayerController.AddCatCoin(count, "specialPresent");
                break;

            default:
                if (IsDecopart(item))
                {
                    PlayerController.AddBoxItemList(item, count);
                }
                else
                {
                    PlayerController.AddItemCount(item, count);
                }
                break;
        }
    }

    /// <summary>
    /// Item set checked by IsSecondIslandCatShop.
    /// </summary>
    private static HashSet<ItemList> m_SecondIslandCatShop = new HashSet<ItemList>() {
        // 神殿ショップ
        ItemList.CATSHOP2_RED ,
        ItemList.CATSHOP2_PINK,
        ItemList.CATSHOP2_GREEN,
        ItemList.CATSHOP2_BLUE,
    };

    public static bool IsSecondIslandCatShop(ItemList item) {
        return m_SecondIslandCatShop.Contains(item);
    }

    private static HashSet<ShopType> m_DecopartsShopType = new HashSet<ShopType>()
    {
        ShopType.DECORATION,
        ShopType.SEASON,
        ShopType.NONSEASON
    };

    /// <summary>
    /// True when the item's shop type is DECORATION, SEASON or NONSEASON. Logs an error and returns
    /// false when the item has no parameters.
    /// </summary>
    public static bool IsDecopart(ItemList item)
    {
        var param = GameController.GetItemParam(item);

        if (param == null)
        {
            Debug.LogError("Invalid Item");
            return false;
        }

        return m_DecopartsShopType.Contains(param.ShopType);
    }

    /// <summary>
    /// Only CDP_MAIN counts; the null handling matches IsDecopart.
    /// </summary>
    public static bool IsCustomDecopart(ItemList item)
    {
        var param = GameController.GetItemParam(item);

        if (param == null)
        {
            Debug.LogError("Invalid Item");
            return false;
        }

        return param.ShopType == ShopType.CDP_MAIN;
    }

    private static HashSet<ItemList> m_AnimalItem = new HashSet<ItemList>(){
        ItemList.BEE,
        ItemList.CHICKEN,
        ItemList.COW,
        ItemList.PIG
    };

    private static HashSet<ItemList> m_AnimalFrameItem = new HashSet<ItemList>(){
        ItemList.APIARY,
        ItemList.CHICKENCOOP,
        ItemList.COWPASTURE,
        ItemList.PIGPEN
    };

    /// <summary>
    /// True for either an animal or its housing, for example COW or COWPASTURE.
    /// </summary>
    public static bool IsAnimalAllItem(ItemList item){
        return m_AnimalItem.Contains(item) || m_AnimalFrameItem.Contains(item);
    }

    public static bool IsAnimalItem(ItemList item)
    {
        return m_AnimalItem.Contains(item);
    }

    public static bool IsAnimalFrameItem(ItemList item)
    {
        return m_AnimalFrameItem.Contains(item);
    }

    private static HashSet<ItemList> m_TreeItem = new HashSet<ItemList>(){
        ItemList.BANANATREE,
        ItemList.APPLETREE,
        ItemList.CACAOTREE,
        ItemList.COCONUTTREE,
        ItemList.PEARTREE,
        ItemList.ALMONDTREE,
        ItemList.COFFEETREE
    };

    public static bool IsTreeItem(ItemList item)
    {
        return m_TreeItem.Contains(item);
    }

    /// <summary>
    /// Holds the same three shop types as m_DecopartsShopType, so
    /// IsShopTypeDecoparts(param.ShopType) agrees with IsDecopart for an item that has parameters.
    /// </summary>
    private static HashSet<ShopType> m_ShopTypeDecoparts = new HashSet<ShopType>()
    {
        ShopType.DECORATION,
        ShopType.SEASON,
        ShopType.NONSEASON
    };

    public static bool IsShopTypeDecoparts(ShopType type)
    {
        return m_ShopTypeDecoparts.Contains(type);
    }

    private static HashSet<ItemList> m_EventItem = new HashSet<ItemList>() { 
        ItemList.NYANOVAL, 
        ItemList.FISHBAIT14, 
        ItemList.EASTER17COIN,
        ItemList.FISHBAIT15 ,
        ItemList.HIDESEEKSTARFESPOINT,
        ItemList.UPGRADE_CONSTELLATIONDOME_ITEM,
        ItemList.UPGRADE_HW17_ITEM,
        ItemList.PANDACOIN
    };
    public static bool IsEventItem(ItemList item)
    {
        return m_EventItem.Contains(item);
    }

    private static HashSet<ItemList> m_EventFacilityItem = new HashSet<ItemList>()
    {
        ItemList.WELSATEC_POINT
    };
    public static bool IsEventFacilityItem(ItemList item)
    {
        return m_EventFacilityItem.Contains(item);
    }

    //期間限定施設(総称)アクティブではないかどうか
    public static bool IsEventFacilityActive(ObjectManager obj){
        // Returns true only when all of these hold: the object's item is an EVENT_FACILITY, the
        // object has an EventFacilityManager, the EventController exists, and that controller
        // reports the facility id as not active. Every other case, including a null object,
        // returns false.
        EventFacilityManager _eventFacility = null;
        if (obj == null)
        {
            return false;
        }
        var param = GameController.GetItemParam(obj.m_Item);
        if (param == null)
        {
            return false;
        }
        if (param.ShopType != ShopType.EVENT_FACILITY)
        {
            return false;
        }
        //アイテムが期間限定施設コンポーネント取得
        _eventFacility = obj.GetComponent<EventFacilityManager>();
        if (_eventFacility == null)
        {
            return false;
        }
        if (EventController.sInstance == null)
        {
            return false;
        }
        // An active facility yields false, so the result is true only for an inactive one.
        if (EventController.sInstance.isActiveEventFacility(_eventFacility.eventFacilityId))
        {
            return false;
        }
        return true;
    }



    public static bool IsAccessories(ItemList item)
    {
        // Scans the whole item parameter list and accepts only ACCESSORIES_BUYABLE and
        // ACCESSORIES_NONBUYABLE. This is a narrower test than the ShopType overload below, which
        // also accepts ACCESSORIES and ACCESSORIESSET.
        return GameController.sInstance.m_ItemList.Param.Any(c =>
        {
            return c.ObjectName == item &&
                (c.ShopType == ShopType.ACCESSORIES_BUYABLE || c.ShopType == ShopType.ACCESSORIES_NONBUYABLE);
        });
    }

    private static HashSet<ShopType> m_AccessoryShopType = new HashSet<ShopType>()
    {
        ShopType.ACCESSORIES,
        ShopType.ACCESSORIESSET,
        ShopType.ACCESSORIES_BUYABLE,
        ShopType.ACCESSORIES_NONBUYABLE
    };

    public static bool IsAccessories(ShopType type)
    {
        return m_AccessoryShopType.Contains(type);
    }
}
