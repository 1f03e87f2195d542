/*
 * Maps the changing event facilities between EVENT_FACILITY_ID and ItemList, using each item's
 * position in EventFacilityItems as its ID. It also answers whether the player owns each one.
 * Ownership is checked in three places in turn: the box, the facilities placed on the current map,
 * and the saved object list of the other map. The name set and the load table are built from the
 * enum names on first request and cached in static fields.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EventFacilityUtil
{
    // 変わりつづけるイベントの施設リスト
    private static List<ItemList> EventFacilityItems = new List<ItemList>
    {
        ItemList.LAWSONSHOP,
    };
    // ロード用テーブル
    private static Dictionary<int, string> m_EventFacilityLoadTable = null;
    // イベント施設名のハッシュセット
    private static HashSet<string> m_EventFacilityNames = null;

    /// <summary>
    /// 二番目の島のイベント施設かどうかを調べます。
    /// </summary>
    /// <param name="itemId">施設に対応するアイテムのID</param>
    /// <returns>常にfalse。</returns>
    public static bool IsSecondIslandEventFacility(ItemList itemId)
    {
        return false;
    }

    public static List<ItemList> GetEventFacilityList()
    {
        // Returns the live static list, so a caller that changes it changes the mapping for every
        // other method here.
        return EventFacilityItems;
    }

    /// <summary>
    /// 変わりつづける施設のIDを変わりつづける施設のItemListに変換します。
    /// </summary>
    /// <param name="id">変わりつづける施設のID</param>
    /// <returns>変わりつづける施設のItemList。IDがNONEかMAXならItemList.NONE</returns>
    public static ItemList EventFacilityId2ItemList(EVENT_FACILITY_ID id)
    {
        if (id == EVENT_FACILITY_ID.NONE || id == EVENT_FACILITY_ID.MAX)
        {
            return ItemList.NONE;
        }

        // Any other value is used directly as a list index, and List throws if it is past the end.
        return EventFacilityItems[(int)id];
    }

    /// <summary>
    /// 変わりつづける施設のItemListを変わりつづける施設のIDに変換します。
    /// </summary>
    /// <param name="item">変わりつづける施設のItemList</param>
    /// <returns>変わりつづける施設のID</returns>
    public static EVENT_FACILITY_ID ItemList2EventFacilityId(ItemList item)
    {
        // Linear search; an item that is not in the list maps to NONE.
        for (int i = 0; i < EventFacilityItems.Count; ++i)
        {
            if (EventFacilityItems[i] == item)
            {
                return (EVENT_FACILITY_ID)i;
            }
        }

        return EVENT_FACILITY_ID.NONE;
    }

    /// <summary>
    /// ゲーム内でもっている/おいてある/おいたことのある変わりつづける施設のビットセットを返します。
    /// </summary>
    public static Bits CountEventFacilityBits()
    {
        System.Array enums = System.Enum.GetValues(typeof(EVENT_FACILITY_ID));
        // The bit count follows the enum member count, rounded up to whole bytes; bits for NONE
        // and MAX are never assigned here.
        Bits bits = new Bits(enums.Length);
        foreach (EVENT_FACILITY_ID eventFacility in enums)
        {
            ItemList item = EventFacilityId2ItemList(eventFacility); // ItemId型に変換
            if (item != ItemList.NONE) // NONEとMAXを除く
            {
                // 箱の中を調べて数取得
                bool isHave = (PlayerController.GetCountInBox(item) > 0);
                if (!isHave)
                {
                    // 場に出てるかを探索
                    var eventFacilityList = GameController.GetEventFacilityTransforms();
                    foreach (EventFacilityManager obj in eventFacilityList)
                    {
                        if (obj.name == ItemNameCache.ToStringCache(item))
                        {
                            isHave = true;
                            break;
                        }
                    }

                    if (!isHave)
                    {
                        // 場になかった場合は、もう一方のマップのセーブデータをみておいたことがあるか調べる。
                        var objectList = SaveDataManager.GetObjectList(PlayerController.I.IsFirstMap() ? MAP_TYPE.SECOND_MAP : MAP_TYPE.FIRST_MAP);
                        if (objectList != null)
                        {
                            // オブジェクトリストを回してイベント施設が探しだせたら所持していると扱う
                            foreach (KeyValuePair<Vector2Int, int> kv in objectList)
                            {
                                // The saved list maps grid cells to item IDs, so a match in any
                                // cell counts as owned.
                                if ((int)item == kv.Value)
                                {
                                    isHave = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // Writes both true and false, indexed by the facility's ID value.
                bits[(int)eventFacility] = isHave;
            }
        }

        return bits;
    }

    /// <summary>
    /// イベント施設の名前リストを作成して取得します。リストはキャッシュされます。
    /// </summary>
    public static HashSet<string> GetEventFacilityNames()
    {
        if (m_EventFacilityNames == null)
        {
            m_EventFacilityNames = new HashSet<string>();

            // The set holds every EVENT_FACILITY_ID name except MAX; NONE is included.
            foreach (EVENT_FACILITY_ID id in System.Enum.GetValues(typeof(EVENT_FACILITY_ID)))
            {
                if (id == EVENT_FACILITY_ID.MAX)
                {
                    continue;
                }

                string strIndex = id.ToString();
                m_EventFacilityNames.Add(strIndex);
            }
        }

        return m_EventFacilityNames;
    }

    /// <summary>
    /// 施設かどうかを調べます。
    /// </summary>
    /// <returns>施設ならtrue。施設でない場合はfalse。</returns>
    public static bool IsEventFacilityItem(ItemList item)
    {
        HashSet<string> itemIds = GetEventFacilityNames();
        // True when the item's name string equals an EVENT_FACILITY_ID member name, so the result
        // depends on the two enums sharing names.
        return itemIds.Contains(ItemNameCache.ToStringCache(item));
    }

    /// <summary>
    /// ロード用テーブルを返します。
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, string> GetEventFacilityTable()
    {
        if (m_EventFacilityLoadTable == null)
        {
            m_EventFacilityLoadTable = new Dictionary<int, string>();

            // Keyed by the numeric ID, with the member name as the value; MAX is left out and NONE
            // is kept.
            foreach (EVENT_FACILITY_ID id in System.Enum.GetValues(typeof(EVENT_FACILITY_ID)))
            {
                if (id == EVENT_FACILITY_ID.MAX)
                {
                    continue;
                }

                string strIndex = id.ToString();
                m_EventFacilityLoadTable.Add((int)id, strIndex);
            }
        }

        return m_EventFacilityLoadTable;
    }

    /// <summary>
    /// 施設系を持っているかどうかを返します。
    /// </summary>
    /// <returns>施設系を持っていればtrue</returns>
    public static bool HasEventFacility(ItemList eventFacility)
    {
        // 箱に一つでもあるなら
        if (PlayerController.InBox(eventFacility))
        {
            return true;
        }
        
        // 場に一つでもあるなら
        if (GameController.GetEventFacilityTransform(eventFacility.ToString()) != null)
        {
            return true;
        }

        // 裏マップのセーブデータに該当施設のIDをもつ配置物を持っていたらtrue。それ以外はfalse
        Dictionary<Vector2Int, int> backList = null;
        // When the player is on neither map, backList stays null, the save check is skipped, and
        // the result is false.
        if (PlayerController.sInstance.IsFirstMap())
        {
            backList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
        }
        else if (PlayerController.sInstance.IsSecondMap())
        {
            backList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
        }

        if (backList != null && backList.ContainsValue((int)eventFacility))
        {
            return true;
        }

        return false;
    }
}
