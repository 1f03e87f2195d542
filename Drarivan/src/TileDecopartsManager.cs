/*
 * Keeps a per-scene map from tile coordinate to ice rink, so other code can look up the rink on a
 * given tile and get null when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileDecopartsManager : Singleton<TileDecopartsManager>
{
    [SerializeField]
    private Dictionary<Vector2Int, IceRink> m_IceRinks = new Dictionary<Vector2Int, IceRink>();

    protected override void Initialize()
    {
        // なし
    }

    public void UpdateIceRink(Vector2Int coord, IceRink iceRink)
    {
        // 既に登録されている場合は差し替える
        if (m_IceRinks.ContainsKey(coord))
        {
            m_IceRinks.Remove(coord);
        }

        m_IceRinks.Add(coord, iceRink);
    }

    public void UnregisterIceRink(Vector2Int coord, IceRink iceRink)
    {
        m_IceRinks.Remove(coord);
    }

    public IceRink GetIceRink(Vector2Int coord)
    {
        if (m_IceRinks.ContainsKey(coord))
        {
            return m_IceRinks[coord];
        }

        return null;
    }
}
