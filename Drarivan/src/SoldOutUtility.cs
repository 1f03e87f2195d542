/*
 * Decides whether shop items have hit their purchase limit by counting the copies the player
 * already owns in the storage box, in the loaded map's scene and in the other map's save data. For
 * fields and flower beds, that owned total is compared against a limit. The limit is built by
 * walking every level up to the player's current one and summing the unlock counts that
 * GenerateUnlockItem reports for each level. Single-ownership items count as sold out as soon as
 * any one copy turns up in any of those three places.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sold out utility.
/// </summary>
public static class SoldOutUtility
{
    /// <summary>
    /// Whether the item put on in other map..
    /// </summary>
    /// <param name="item">Item.</param>
    public static bool IsItemPutOnInOtherMap(ItemList item)
    {
        // The other map is the one not currently loaded: on the first map this reads the second
        // map's saved objects, and on the second map it reads the first's.
        MAP_TYPE tType = PlayerController.I.IsFirstMap() ? MAP_TYPE.SECOND_MAP : MAP_TYPE.FIRST_MAP;

        // Saved objects map a grid coordinate to an item id stored as an int, so the enum is cast
        // to compare; a null list means nothing is saved there, which gives false.
        Dictionary<Vector2Int, int> inst = SaveDataManager.GetObjectList(tType);
        if (inst != null)
        {
            foreach (KeyValuePair<Vector2Int, int> i in inst)
            {
                if ((int)item == i.Value) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the field sold out..
    /// </summary>
    public static bool IsFieldSoldOut()
    {
        // まだ置かれていないものをカウント
        int inBoxCount = PlayerController.GetCountInBox(ItemList.FIELD);
        // On the loaded map, fields are counted from live scene children under the field
        // container, while the other map's fields come from its saved coordinates.
        int inWorldCount = 0;
        int otherWorldCount = 0;
        if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
        {
            inWorldCount = GameController.sInstance.FieldBox.transform.childCount;
            // The second island may have no save data yet, and then it adds nothing to the count.
            if (SaveDataManager.GetSaveData().m_secondIslandData != null)
            {
                otherWorldCount = SaveDataManager.GetSaveData().m_secondIslandData.field.coords.Count;
            }
        }
        else
        {
            otherWorldCount = SaveDataManager.GetSaveData().m_firstIslandData.field.coords.Count;
            inWorldCount = GameController.sInstance.FieldBox.transform.childCount;
        }

        // 解放済みの総数
        int limit = GetBuyableLevelUnlockItemCount(ItemList.FIELD, 4);

        // Example: the limit starts at 4; if level 0 unlocks 2 and level 2 unlocks 1 more, the
        // limit is 7, and 3 in the box plus 2 placed here plus 2 on the other map makes 7, so
        // fields are sold out.
        return limit <= inBoxCount + inWorldCount + otherWorldCount;
    }

    /// <summary>
    /// Whether the flower bed sold out..
    /// </summary>
    public static bool IsFlowerBedSoldOut()
    {
        // まだ置かれていないものをカウント
        int inBoxCount = PlayerController.GetCountInBox(ItemList.FLOWERBED);
        int inWorldCount = 0;
        int otherWorldCount = 0;
        if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
        {
            inWorldCount = GameController.sInstance.m_FlowerBedBox.transform.childCount;
            if (SaveDataManager.GetSaveData().m_secondIslandData != null)
            {
                otherWorldCount = SaveDataManager.GetSaveData().m_secondIslandData.flowerBed.coords.Count;
            }
        }
        else
        {
            otherWorldCount = SaveDataManager.GetSaveData().m_firstIslandData.flowerBed.coords.Count;
            inWorldCount = GameController.sInstance.m_FlowerBedBox.transform.childCount;
        }

        // 解放済みの総数
        int limit = GetBuyableLevelUnlockItemCount(ItemList.FLOWERBED);

        // Counting works as for fields, but there is no starting allowance, so if no reached level
        // unlocks flower beds the limit is 0 and they are sold out at once.
        return limit <= inBoxCount + inWorldCount + otherWorldCount;
    }

    /// <summary>
    /// 一度だけ持っていることが条件の物用
    /// </summary>
    /// <param name="item">Item.</param>
    public static bool IsOnceSoldOut(ItemList item, Transform parent)
    {
        // The checks stop at the first copy found: first the box, then a child of parent whose
        // name equals the item's cached name string, then the other map's saved objects.
        string chgItem = ItemNameCache.ToStringCache(item);
        int boxCount = PlayerController.GetCountInBox(item);
        if (0 < boxCount) { return true; }
        foreach (Transform child in parent)
        {
            if (child.name == chgItem) { return true; }
        }

        if (IsItemPutOnInOtherMap(item)) { return true; }

        return false;
    }

    /// <summary>
    /// Gets the buyable level unlock item count.
    /// </summary>
    /// <returns>The buyable level unlock item count.</returns>
    /// <param name="item">Item.</param>
    /// <param name="initVal">Init value.</param>
    private static int GetBuyableLevelUnlockItemCount(ItemList item, int initVal = 0)
    {
        // initVal is the allowance before any unlocks; fields pass 4 and flower beds use the
        // default 0.
        var ret = initVal;

        // 現在のランクまでに解放されたアンロックアイテム + initをカウント
        var rank = PlayerController.GetLevel();
        // Covers levels 0 through the current level inclusive, so a player at level 0 still gets
        // level 0's unlocks.
        for (int i = 0; i < rank + 1; i++)
        {
            var li = GenerateUnlockItem(i);
            if (li.ContainsKey(item))
            {
                ret += li[item];
            }
        }
        return ret;
    }

    /// <summary>
    /// (initメソッドのみがコピー)
    /// </summary>
    /// <param name="level">Level.</param>
    private static Dictionary<ItemList, int> GenerateUnlockItem(int level)
    {
        // Reads up to six unlock slots from the level's row, skipping empty slots and items whose
        // facility function is still locked; the item's enum value indexes the item parameter
        // table to find that function. Each level must name an item in at most one slot, since a
        // repeated key makes Add throw.
        Dictionary<ItemList, int> values = new Dictionary<ItemList, int>();
        LevelController prm = GameController.sInstance.m_LevelController;
        ItemListParam itemList = GameController.sInstance.m_ItemList;

        // 以下、levelのみを指定してるので、あとついでにその lv で解放する施設 (funcType) を追加
        if (prm.Param[level].LevelUnLockItem_0 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_0].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_0, prm.Param[level].LevelUnLockItemCount_0);
            }
        }
        if (prm.Param[level].LevelUnLockItem_1 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_1].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_1, prm.Param[level].LevelUnLockItemCount_1);
            }
        }
        if (prm.Param[level].LevelUnLockItem_2 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_2].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_2, prm.Param[level].LevelUnLockItemCount_2);
            }
        }
        if (prm.Param[level].LevelUnLockItem_3 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_3].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_3, prm.Param[level].LevelUnLockItemCount_3);
            }
        }
        if (prm.Param[level].LevelUnLockItem_4 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_4].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_4, prm.Param[level].LevelUnLockItemCount_4);
            }
        }
        if (prm.Param[level].LevelUnLockItem_5 != ItemList.NONE)
        {
            if (FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)prm.Param[level].LevelUnLockItem_5].FunctionType))
            {
                values.Add(prm.Param[level].LevelUnLockItem_5, prm.Param[level].LevelUnLockItemCount_5);
            }
        }

        return values;
    }
}
