/*
 * Keeps the saved list of placed custom deco parts, each record holding a grid coordinate p and a
 * list of part item ids i. Placing an object deducts its parts and adds a record, boxing it
 * refunds the parts and drops the record, and moving it replaces the record at the old coordinate
 * with one at the new. After save data loads on the player's own island, OnLoadSaveDataFinish
 * drops records whose grid cell no longer shows a CDP_MAIN object and refunds their parts.
 */
using Drarivan.Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomDecoPartsController : MonoBehaviour
{
    List<CDPModel> m_SaveData = new List<CDPModel>();

    public void SetSaveData(List<CDPModel> model)
    {
        // Stores the caller's list itself, so later edits here also change the list that was
        // passed in.
        m_SaveData = model;
    }

    public List<CDPModel> GetSaveData()
    {
        return m_SaveData;
    }

    public void OnLoadSaveDataFinish()
    {
        // 友達の島のときはなにもしない
        if (FriendIslandController.In())
        {
            return;
        }

        // 引数が自分の街だから基本的には問題ないはず
        List<CDPModel> CDPList = new List<CDPModel>();

        // Records are kept when their cell holds an object whose item param is missing or is
        // CDP_MAIN. Records on an empty cell (m_ObjectType 0 or less) or under any other object
        // type are collected for a refund.
        for (int i = 0; i < m_SaveData.Count; i++)
        {
            MapGridController mapGrid = MapController.sInstance.GetMapGrid(m_SaveData[i].p);
            if (mapGrid.m_ObjectType > 0)
            {
                ItemList item = (ItemList)mapGrid.m_ObjectType;
                ItemListParam.InnerClass localParam = GameController.GetItemParam(ItemNameCache.ToStringCache(item));
                if (localParam == null || localParam.ShopType == ShopType.CDP_MAIN)
                {
                    continue;
                }
            }

            CDPList.Add(m_SaveData[i]);
        }

        // CDPデータ分のアイテムの回収
        for (int i = 0; i < CDPList.Count; i++)
        {
            for (int j = 0; j < CDPList[i].i.Count; j++)
            {
                int itemNum = CDPList[i].i[j];

                // 不正データはカウント増やさない
                if (itemNum <= -1 || 3900 <= itemNum)
                {
                    continue;
                }

                PlayerController.AddItemCount((ItemList)itemNum, 1);
            }

            m_SaveData.Remove(CDPList[i]);
        }
    }

    void AddSaveData(Vector2Int newCoord, List<ItemList> subObjects)
    {
        Debug.Log("@@@[Add] " + newCoord);

        // At most one record per coordinate is kept on this path; a repeat is logged as an error
        // and ignored.
        if (m_SaveData.Any(c => c.p == newCoord))
        {
            Debug.LogError("@@@[Add] " + newCoord);
            return;
        }

        m_SaveData.Add(new CDPModel(newCoord, subObjects));
    }

    public void UpdateSaveData(Vector2Int oldCoord, Vector2Int newCoord, List<ItemList> subObjects)
    {
        Debug.Log("@@@[Update] Start " + oldCoord + " → " + newCoord);
        // 削除
        {
            // Only the first record at oldCoord is removed, and a missing one is just logged.
            CDPModel delete = m_SaveData.FirstOrDefault(c => c.p == oldCoord);
            if (delete == null)
            {
                Debug.LogError("@@@[Update] " + oldCoord + " " + newCoord);
            }
            else
            {
                m_SaveData.Remove(delete);
            }
        }

        // 追加
        {
            // The new record is appended even when nothing was removed, so a call with an unknown
            // oldCoord still adds a record.
            m_SaveData.Add(new CDPModel(newCoord, subObjects));
        }
    }

    public void DeleteSaveData(Vector2Int oldCoord)
    {
        Debug.Log("@@@[Delete] " + oldCoord);

        // A missing coordinate returns quietly with no log.
        CDPModel delete = m_SaveData.FirstOrDefault(c => c.p == oldCoord);

        // 配置キャンセルのときにここに来ちゃう
        if (delete == null)
        {
            return;
        }

        m_SaveData.Remove(delete);
    }

    /// <summary>
    /// Returns null both when no record sits at coord and when any stored id falls outside 0 to
    /// 3899. For example, ids {5, 4000} give null, not a one-item list.
    /// </summary>
    public List<ItemList> GetSubObjects(Vector2Int coord)
    {
        CDPModel sameCoord = null;

        for (int i = 0; i < m_SaveData.Count; i++)
        {
            if (m_SaveData[i].p == coord)
            {
                sameCoord = m_SaveData[i];
                break;
            }
        }

        if (sameCoord == null)
        {
            // 戻るボタンを押したときはここに来る
            return null;
        }

        List<ItemList> subObjects = new List<ItemList>();

        for (int i = 0; i < sameCoord.i.Count; i++)
        {
            int itemId = sameCoord.i[i];

            if (itemId <= -1 || 3900 <= itemId)
            {
                return null;
            }

            subObjects.Add((ItemList)itemId);
        }

        return subObjects;
    }

    /// <summary>
    /// Takes one unit of each listed part from the inventory before recording, so a part listed
    /// twice costs two.
    /// </summary>
    public void OnAddObjects(CustomDecoPartsObject cdp, Vector2Int newCoord, List<ItemList> subObjects)
    {
        // アイテム消費
        for (int i = 0; i < subObjects.Count; i++)
        {
            PlayerController.AddItemCount(subObjects[i], -1);
        }

        AddSaveData(newCoord, subObjects);
    }

    /// <summary>
    /// Refunds one unit per genre slot that the object holds, then drops the record found under the
    /// object's current position.
    /// </summary>
    public void OnInBoxObject(CustomDecoPartsObject cdp)
    {
        List<ItemList> cdps = cdp.GetSubObjectsItem();
        for (int i = 0; i < cdps.Count; i++)
        {
            PlayerController.AddItemCount(cdps[i], 1);
        }

        DeleteSaveData(cdp.GetPosition());
    }


}
