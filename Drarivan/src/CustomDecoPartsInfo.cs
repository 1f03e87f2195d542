/*
 * Holds, on a CDP prefab, a serialized table of genres, each naming its part objects. Lookups turn
 * an item into its name through ItemNameCache and search the table by string.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CustomDecoPartsInfo : MonoBehaviour
{
    [SerializeField]
    List<CustomDecoPartsGenre> m_Genres;

    public List<CustomDecoPartsGenre> GetGenreList()
    {
        return m_Genres;
    }

    public CustomDecoPartsGenre GetGenre(int genreIndex)
    {
        return m_Genres[genreIndex];
    }

    /// <summary>
    /// The first genre that contains the item wins; -1 means no genre lists it.
    /// </summary>
    public int GetGenreIndexFromParts(ItemList item)
    {
        for (int i = 0; i < m_Genres.Count; i++)
        {
            int partsIndex = GetPartsIndexFromParts(i, item);

            if (partsIndex != -1)
            {
                return i;
            }
        }
        return -1;
    }

    // パーツが含まれるインデックスを取得
    public int GetPartsIndexFromParts(int genreIndex, ItemList item)
    {
        for (int i = 0; i < m_Genres[genreIndex].objects.Count; i++)
        {
            if (m_Genres[genreIndex].objects[i] == ItemNameCache.ToStringCache(item))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Price code in CustomDecoPartsUtil treats objects[0] as a genre's default part, so each list
    /// needs at least one entry.
    /// </summary>
    [Serializable]
    public class CustomDecoPartsGenre
    {
        public string name;
        public List<string> objects;
    }
}
