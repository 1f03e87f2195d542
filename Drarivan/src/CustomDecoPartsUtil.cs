/*
 * Static helpers for CDP items, backed by lazily built static caches of info components, total
 * prices and the list of CDP_MAIN items. Info comes from the item prefab's CustomDecoPartsInfo.
 * The price adds up the default part of each genre, and the shop count is how many full sets the
 * inventory can build. GetInBoxCDP pairs each CDP_MAIN item with that count.
 */
using Drarivan.Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CustomDecoPartsUtil
{
    static Dictionary<ItemList, CustomDecoPartsInfo> m_CachedInfo;
    static Dictionary<ItemList, int> m_CachedPrice;
    static List<ItemList> m_CachedCustomDecoparts;

    /// <summary>
    /// Only successful lookups are cached. NONE, a missing prefab or a missing component return
    /// null and are retried on each call.
    /// </summary>
    public static CustomDecoPartsInfo GetCustomDecoPartsInfo(ItemList item)
    {
        if (m_CachedInfo == null)
        {
            m_CachedInfo = new Dictionary<ItemList, CustomDecoPartsInfo>();
        }

        CustomDecoPartsInfo info = null;
        if (!m_CachedInfo.TryGetValue(item, out info))
        {
            if (item == ItemList.NONE)
            {
                return null;
            }

            GameObject itemObject = GameController.sInstance.GetItemPrefab(ItemNameCache.ToStringCache(item));
            if (itemObject == null)
            {
                return null;
            }

            info = itemObject.GetComponent<CustomDecoPartsInfo>();

            if (info == null)
            {
                return null;
            }

            m_CachedInfo.Add(item, info);
        }
        return info;
    }

    /// <summary>
    /// Returns -1 without caching when no info exists. For example, genre defaults priced 100, 50
    /// and 0 give 150, which is then cached.
    /// </summary>
    public static int GetTotalPrice(ItemList item)
    {
        if (m_CachedPrice == null)
        {
            m_CachedPrice = new Dictionary<ItemList, int>();
        }

        int price = 0;
        if (!m_CachedPrice.TryGetValue(item, out price))
        {
            CustomDecoPartsInfo info = GetCustomDecoPartsInfo(item);

            if (info == null)
            {
                return -1;
            }

            for (int i = 0; i < info.GetGenreList().Count; i++)
            {
                // 配列の1番目に入っているオブジェクトが、種別ごとのデフォルトオブジェクトでその値段をたすのが無駄ないいかたをしています。
                price += GameController.GetRubyPriceAfterFixed(GameController.GetItemNameByName(info.GetGenre(i).objects[0]));
            }

            m_CachedPrice.Add(item, price);
        }
        return price;
    }

    // パーツが足りているかチェックして各ジャンルごとの最小数を返す
    public static int GetShopItemCount(ItemList item)
    {
        if (item == ItemList.NONE)
        {
            return 0;
        }

        GameObject itemObject = GameController.sInstance.GetItemPrefab(ItemNameCache.ToStringCache(item));
        if (itemObject == null)
        {
            return 0;
        }

        CustomDecoPartsInfo info = itemObject.GetComponent<CustomDecoPartsInfo>();
        if (info == null)
        {
            return 0;
        }

        int count = int.MaxValue;
        for (int i = 0; i < info.GetGenreList().Count; i++)
        {
            int genreCount = 0;
            for (int j = 0; j < info.GetGenre(i).objects.Count(); j++)
            {
                genreCount += PlayerController.GetItemCount(GameController.GetItemNameByName(info.GetGenre(i).objects[j]));
            }
            count = Mathf.Min(count, genreCount);
        }
        return count;
    }

    // CDPに売られているパーツかどうか返す
    public static bool IsSell(ItemList item, ItemList parts)
    {
        List<StoreBuildingCategoryItemPartModel> buildingModelList = ShopData.GetItemPartModel(item);

        if (buildingModelList == null)
        {
            return false;
        }

        for (int i = 0; i < buildingModelList.Count; i++)
        {
            if (buildingModelList[i].item == parts)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Built once from the item param table, and the same list instance is returned on every call,
    /// so changes made by a caller persist in the cache.
    /// </summary>
    public static List<ItemList> GetCDPMain()
    {
        if (m_CachedCustomDecoparts == null)
        {
            m_CachedCustomDecoparts = new List<ItemList>();
            ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
            for (int i = 0; i < param.Length; i++)
            {
                if (param[i].ShopType == ShopType.CDP_MAIN)
                {
                    m_CachedCustomDecoparts.Add(param[i].ObjectName);
                }
            }
        }
        return m_CachedCustomDecoparts;
    }

    public static List<KeyValuePair<ItemList, int>> GetInBoxCDP()
    {
        List<KeyValuePair<ItemList, int>> dic = new List<KeyValuePair<ItemList, int>>();
        List<ItemList> cdp = GetCDPMain();
        for (int i = 0; i < cdp.Count; i++)
        {
            int count = GetShopItemCount(cdp[i]);

            // Only items with at least one full set are listed, in CDP_MAIN table order.
            if (0 < count)
            {
                dic.Add(new KeyValuePair<ItemList, int>(cdp[i], count));
            }
        }
        return dic;
    }
}
