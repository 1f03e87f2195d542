/*
 * Translates between facility ids and item ids, builds cached name tables from the FACILITY_ID
 * enum, and answers whether the player owns a facility. FACILITY_ID values double as indexes into
 * the ordered item list, so the enum and the list must stay in step. Ownership is checked in three
 * places in turn: the player's box, facility objects in the current scene, and the saved object
 * layout of the other map.
 */
using System.Collections.Generic;
using System;

public static class FacilityUtil
{
    /// <summary>
    /// Order matters: position i is the item for FACILITY_ID value i, used in both directions by
    /// FacilityId2ItemList and ItemList2FacilityId, so inserting or reordering entries changes
    /// every mapping.
    /// </summary>
    private static List<ItemList> FacilityItems = new List<ItemList>(){
        ItemList.FEEDMILL,          //飼料工場
        ItemList.BAKERY,            //ケーキ屋
        ItemList.DAIRY,             //酪農場
        ItemList.FRYER,             //揚げ物機
        ItemList.SMOKING,           //燻製器
        ItemList.GRILL,             //焼き鳥工場
        ItemList.BLENDER,           //ミキサー
        ItemList.POT,               //アイスクリーマー
        ItemList.ICECREAMMAKER,     //高級ジェラート機
        ItemList.KITCHEN,           //鍋
        ItemList.CAKEOVEN,          //ケーキ焼き器
        ItemList.TOFUFACTORY,       //豆腐工場
        ItemList.STEAMER,           //蒸し器
        ItemList.HAMBURGERSHOP,     //ハンバーガーショップ
        ItemList.PANCAKESHOP,       //パンケーキショップ
        ItemList.SMOOTHIE,          //スムージーショップ
        ItemList.FISHBAITFACTORY,   //釣りエサ工場
        ItemList.BREADFACTORY,      //パン工場
        ItemList.BBQGRILL,          //BBQグリル
        ItemList.SUSHISHOP,         //寿司屋
        ItemList.SANDWICHFACTORY,   //サンドイッチ屋
        ItemList.ODENSTAND,         //おでんの屋台
        ItemList.CHOCOLATEFACTORY,  //チョコレート工場
        ItemList.FLORIST,           //花屋
        ItemList.SCOOPFACTORY,      //金魚すくい
        ItemList.JEWELRYSTUDIO,     //工房
        ItemList.RYOTEI,            //割烹料亭
        ItemList.FLOURSHOP,         //小麦粉屋
        ItemList.CANDYMAKER,        //アメ屋
        // 追加施設ここから
        ItemList.DONUTSHOP,         //ドーナツ屋さん
        ItemList.SOUPSHOP,          //スープ屋さん
        ItemList.CREPESHOP,         //クレープ屋さん
        ItemList.RAMENSHOP,         //ラーメン屋さん
        ItemList.DRESSMAKER,        //洋裁屋さん
        ItemList.BENTOLUNCHER,      //アンデスのお弁当屋さん
        ItemList.PASTASHOP,      //サヘラントロプスのパスタ屋さん
        ItemList.GELATOSHOP,        //ハイプのジェラート屋さん
        ItemList.MUSHROOMSHOP,      //ペンタのきのこ屋
        ItemList.WOODWORKNEW,       //ペンタのなんか作る
        ItemList.CAFESHOP,          //ウモウモのカフェ屋さん
    };

    /// <summary>
    /// Both caches are built on first request and then reused; nothing here ever clears them.
    /// </summary>
    private static Dictionary<int,string> m_FacilityLoadTable = null;
    private static HashSet<string> m_FacilityNames = null;

    public static bool IsSecondIslandFacility( ItemList itemId )
    {
        // Returns true for eight of the entries at the end of the list; BENTOLUNCHER, PASTASHOP
        // and MUSHROOMSHOP are not among them and report false.
        switch( itemId )
        {
        case ItemList.DONUTSHOP:
        case ItemList.SOUPSHOP:
        case ItemList.CREPESHOP:
        case ItemList.RAMENSHOP:
        case ItemList.DRESSMAKER:
        case ItemList.GELATOSHOP:
        case ItemList.WOODWORKNEW:
        case ItemList.CAFESHOP:
            return true;
        }
        return false;
    }

    /// <summary>
    /// 施設アイテムリストの取得
    /// </summary>
    public static List<ItemList> GetFacilityList()
    { 
        // Returns the shared list itself, so a caller that modifies it changes the id mapping for
        // every other method here.
        return FacilityItems;
    }

    /// <summary>
    /// FACILITY_IDな施設アイテムをItemListにして返す
    /// </summary>
    public static ItemList FacilityId2ItemList(FACILITY_ID id)
    {
        //IDがNoneならArrayOutOfRangeが起きるのをNoneチェック
        if (id==FACILITY_ID.NONE ||  id == FACILITY_ID.MAX)
        {
            return ItemList.NONE;
        }
        // Any other id is used directly as an index; an id at or beyond the list length throws.
        return FacilityItems[(int)id];
    }

    /// <summary>
    /// ItemListなアイテムをFACILITY_IDにして返す
    /// </summary>
    public static FACILITY_ID ItemList2FacilityId(ItemList item)
    {
        // Linear search that returns the first match's position as an id, e.g. ItemList.BAKERY at
        // index 1 gives (FACILITY_ID)1; items not in the list give NONE.
        for (int i = 0; i < FacilityItems.Count; ++i)
        {
            if (FacilityItems[i]==item)
            {
                return (FACILITY_ID)i;
            }
        }
        return FACILITY_ID.NONE;
    }

    public static Bits CountFacilityBits()
    {
        // Bits is sized by the number of enum values, including NONE and MAX, and indexed by each
        // id's integer value; ids that map to ItemList.NONE are skipped and their bit is never
        // written.
        var facilityIds = Enum.GetValues(typeof(FACILITY_ID));
        var bits = new Bits(facilityIds.Length);

        foreach (FACILITY_ID i in facilityIds)
        {
            ItemList itemlist = FacilityUtil.FacilityId2ItemList(i);
            if (itemlist != ItemList.NONE)
            {
                bool isHave = (PlayerController.GetCountInBox(itemlist) > 0);
                if (isHave == false)
                {
                    // If the item is not in the box, a placed facility counts when a scene
                    // object's name equals the item's cached name string.
                    foreach (var facility in GameController.GetFacilityTransforms())
                    {
                        if (facility.name == ItemNameCache.ToStringCache(itemlist))
                        {
                            isHave = true;
                            break;
                        }
                    }
                    if (isHave == false)
                    {
                        Dictionary<UnityEngine.Vector2Int, int> objectList = null;
                        {
                            // Reads the saved layout of the map the player is not on, whose values
                            // are item ids, so a facility placed on the other island still counts
                            // as owned.
                            var mapType = (PlayerController.I.IsFirstMap() == true) ? MAP_TYPE.SECOND_MAP : MAP_TYPE.FIRST_MAP;
                            objectList = SaveDataManager.GetObjectList(mapType );

                        }
                        if (objectList != null)
                        {
                            foreach (var item in objectList)
                            {
                                if ((int)itemlist == item.Value)
                                {
                                    isHave = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                bits[(int)i] = isHave;
            }
        }
        return bits;
    }

    /// <summary>
    /// Collects every FACILITY_ID name except MAX; IsFacilityItem depends on these names being
    /// spelled the same as the matching ItemList names.
    /// </summary>
    public static HashSet<string> GetFacilityNames()
    {
        if (m_FacilityNames == null)
        {
            m_FacilityNames = new HashSet<string>();

            var facilityIds = Enum.GetValues(typeof(FACILITY_ID));
            foreach (FACILITY_ID i in facilityIds)
            {
                if (i != FACILITY_ID.MAX)
                {
                    m_FacilityNames.Add(i.ToString());
                }
            }
        }
        return m_FacilityNames;
    }
    public static bool IsFacilityItem(ItemList item)
    {
        var names = GetFacilityNames();
        return (names.Contains(ItemNameCache.ToStringCache(item)));
    }

    /// <summary>
    /// 施設にするものを列挙して返す
    /// </summary>
    public static Dictionary<int,string> GetFacilityTable()
    {
        if (m_FacilityLoadTable == null)
        {
            // Keys are each id's integer value and values are its enum name, with MAX left out;
            // built once and reused.
            m_FacilityLoadTable = new Dictionary<int, string>();

            var facilityIds = Enum.GetValues(typeof(FACILITY_ID));
            foreach (FACILITY_ID i in facilityIds)
            {
                if (i != FACILITY_ID.MAX)
                {
                   m_FacilityLoadTable.Add((int)i,i.ToString());
                }
            }
        }

            return m_FacilityLoadTable;
    }
    /// <summary>
    /// この施設を保有しているかどうか (持っている　建てている　箱庭にある）
    /// </summary>
    public static bool HasFacility( ItemList facility )
    {
        // Checks the same three sources as CountFacilityBits, but for one item and stopping at the
        // first hit; the scene lookup here uses the plain enum name.
        if( PlayerController.InBox( facility ) )
        {
            return true;
        }
        if( GameController.GetFacilityTransform( facility.ToString() ) != null )
        {
            return true;
        }

        Dictionary<UnityEngine.Vector2Int, int> saveDataList = null;
        // Only the two known maps are handled; on any other map the saved-layout check is skipped
        // and the result rests on the box and scene alone.
        if( PlayerController.sInstance.IsFirstMap() )
        {
            saveDataList = SaveDataManager.GetObjectList( MAP_TYPE.SECOND_MAP );
        }
        else if( PlayerController.sInstance.IsSecondMap() )
        {
            saveDataList = SaveDataManager.GetObjectList( MAP_TYPE.FIRST_MAP );
        }
        if( saveDataList != null && saveDataList.ContainsValue( (int)facility ) )
        {
            return true;
        }

        return false;
    }
}
