/*
 * Component on a placed CDP object that holds its grid position and one part slot per genre,
 * pairing the part's item id with its spawned GameObject. The slot array is sized lazily from the
 * genre count of the CustomDecoPartsInfo for this object's own item, which is resolved once from
 * the GameObject's name.
 */
using Drarivan.Models;
using System.Collections.Generic;
using UnityEngine;

public class CustomDecoPartsObject : MonoBehaviour
{
    KeyValuePair<ItemList, GameObject>[] m_SubObjects;
    /// <summary>
    /// Stays at Vector2Int.minValue until SetPosition is called.
    /// </summary>
    Vector2Int m_Pos = Vector2Int.minValue;
    /// <summary>
    /// Looks the item up by name on first use and caches it. A lookup that yields NONE is retried
    /// on the next access.
    /// </summary>
    ItemList m_ItemList => _ItemList == ItemList.NONE
                        ? _ItemList = GameController.GetItemNameByName(name)
                        : _ItemList;
    ItemList _ItemList = ItemList.NONE;

    public void SetPosition(Vector2Int pos)
    {
        m_Pos = pos;
    }

    public Vector2Int GetPosition()
    {
        return m_Pos;
    }

    public void AddSubObjects(int index, KeyValuePair<ItemList, GameObject> param)
    {
        if (m_SubObjects == null)
        {
            // When no info exists for this item, the call is dropped and the slots stay null.
            CustomDecoPartsInfo info = CustomDecoPartsUtil.GetCustomDecoPartsInfo(m_ItemList);
            if (info == null)
            {
                return;
            }
            // Slots not yet filled hold a default pair, with the default ItemList key and a null
            // GameObject.
            m_SubObjects = new KeyValuePair<ItemList, GameObject>[info.GetGenreList().Count];
        }

        // index must be below the genre count fixed when the array was made.
        m_SubObjects[index] = param;
    }

    public void RemoveAllSubObjects()
    {
        // The next AddSubObjects call builds a fresh array.
        m_SubObjects = null;
    }

    public GameObject GetSubObject(int genreIndex)
    {
        if (m_SubObjects == null || m_SubObjects.Length <= genreIndex)
        {
            return null;
        }
        return m_SubObjects[genreIndex].Value;
    }

    public List<ItemList> GetSubObjectsItem()
    {
        List<ItemList> objects = new List<ItemList>();
        // Every slot is listed, including unfilled ones with the default key.
        for (int i = 0; i < m_SubObjects.Length; i++)
        {
            objects.Add(m_SubObjects[i].Key);
        }
        return objects;
    }

    public ItemList GetSubObjectsID(int genreIndex)
    {
        return GetSubObjectsItem()[genreIndex];
    }

    public bool IsSubObjectsContain(ItemList item)
    {
        for (int i = 0; i < m_SubObjects.Length; i++)
        {
            if (m_SubObjects[i].Key == item)
            {
                return true;
            }
        }
        return false;
    }

    // cdp内のパーツで所持数が0以下のパーツを取得するメソッド
    public List<ItemList> GetNotEnough()
    {
        List<ItemList> notEnough = new List<ItemList>();

        // A part held by two slots appears twice when its count is 0 or less.
        for (int i = 0; i < m_SubObjects.Length; i++)
        {
            ItemList item = m_SubObjects[i].Key;

            // 所持数チェック
            if (PlayerController.GetItemCount(item) <= 0)
            {
                notEnough.Add(item);
            }
        }

        return notEnough;
    }
}
