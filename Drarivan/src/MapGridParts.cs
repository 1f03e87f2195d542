/*
 * A debug tile for one cell that shows its coordinates and the live tile type of the matching map
 * grid. Static collections are shared by all tiles. GridDic maps coordinates to tiles for
 * colouring, tileCache holds the last displayed tile type per "x,y" key, and gridCache maps the
 * same keys to MapGridController objects. Init must register a tile before Update can compare
 * types. The static SetColor records each tinted tile in GridChangeList so that DefaultColor can
 * later reset it to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapGridParts : MonoBehaviour
{
    [SerializeField]
    private TextMeshHelper m_Text;
    [SerializeField]
    private TextMeshHelper m_TileText;

    /// <summary>
    /// This dictionary is static and is never cleared here, so its entries outlive destroyed tiles,
    /// and the first tile registered at a coordinate keeps that slot.
    /// </summary>
    public static Dictionary<Vector2Int, MapGridParts> GridDic = new Dictionary<Vector2Int, MapGridParts>();

    public static List<MapGridParts> GridChangeList = new List<MapGridParts>();

    public int xPos;

    public int yPos;

    private exSprite sprite;

    /// <summary>
    /// Every key starts at 0, so a grid whose tile type is 0 never triggers a text update.
    /// </summary>
    private static Dictionary<string, int> tileCache = new Dictionary<string, int>();

    private static Dictionary<string, MapGridController> gridCache = new Dictionary<string, MapGridController>();

    public int x
    {
        get
        {
            return this.xPos;
        }
        set
        {
            this.xPos = value;
        }
    }

    public int y
    {
        get
        {
            return this.yPos;
        }
        set
        {
            this.yPos = value;
        }
    }

    /// <summary>
    /// Repeated calls keep the first GridDic entry and the first tileCache value, because both adds
    /// are guarded by a key check.
    /// </summary>
    public void Init(int ax, int ay)
    {
        Vector2Int key = new Vector2Int(ax, ay);
        if (!MapGridParts.GridDic.ContainsKey(key))
        {
            MapGridParts.GridDic.Add(key, this);
        }

        if (this.sprite == null)
        {
            this.sprite = base.transform.GetComponent<exSprite>();
        }

        this.xPos = ax;
        this.yPos = ay;
        string tileKey = string.Concat(this.xPos, ",", this.yPos);
        if (!MapGridParts.tileCache.ContainsKey(tileKey))
        {
            MapGridParts.tileCache.Add(tileKey, 0);
        }
    }

    private void Update()
    {
        // A tile that reaches Update without having been initialised registers itself from its
        // serialized xPos and yPos.
        if (this.sprite == null)
        {
            this.Init(this.xPos, this.yPos);
        }
        else
        {
            string cellKey = string.Concat(this.xPos, ",", this.yPos);
            // The first tile that misses its key fills gridCache from all grids in one pass; a
            // tile whose key still has no grid repeats that scan every frame.
            if (MapController.sInstance != null && !MapGridParts.gridCache.ContainsKey(cellKey))
            {
                MapGridController[] allGrids = new List<MapGridController>(MapController.sInstance.GetAllGrids()).ToArray();
                for (int i = 0; i < allGrids.Length; i++)
                {
                    MapGridController mapGridController = allGrids[i];
                    string key = string.Concat(mapGridController.m_Coord.x, ",", mapGridController.m_Coord.y);
                    if (!MapGridParts.gridCache.ContainsKey(key))
                    {
                        MapGridParts.gridCache.Add(key, mapGridController);
                    }
                }
            }

            int tileType;


            {
                tileType = 0;
                MapGridController grid;
                // Both lookups must succeed; after Init tileCache always holds the key, so this
                // branch depends on a MapGridController existing at the same coordinates.
                if (MapGridParts.tileCache.TryGetValue(cellKey, out tileType) && MapGridParts.gridCache.TryGetValue(cellKey, out grid))
                {
                    // The text is rewritten only when the type changes; for example, a cached 0
                    // and a grid type of 3 set the text to "3" once, and later frames skip the
                    // update.
                    if (grid.m_TileType != MapGridParts.tileCache[cellKey])
                    {
                        MapGridParts.tileCache[cellKey] = grid.m_TileType;
                        this.SetTileText(string.Empty + MapGridParts.tileCache[cellKey]);
                    }
                }
            }
        }
    }

    public void SetText(string text)
    {
        this.m_Text.text = text;
    }

    public void SetTileText(string text)
    {
        this.m_TileText.text = text;
    }

    public void SetColor(Color col)
    {
        this.m_Text.Color = col;
        this.sprite.color = col;
    }

    public static void DefaultColor()
    {
        // Every recorded tile has its text and sprite reset to white, then the list is emptied so
        // the next round of SetColor calls starts fresh.
        for (int i = 0; i < MapGridParts.GridChangeList.Count; i++)
        {
            MapGridParts.GridChangeList[i].SetColor(Color.white);
        }

        MapGridParts.GridChangeList.Clear();
    }

    /// <summary>
    /// Coordinates with no registered tile are ignored and nothing is recorded for them.
    /// </summary>
    public static void SetColor(Vector2Int p, Color color)
    {
        if (!MapGridParts.GridDic.ContainsKey(p))
        {
            return;
        }

        MapGridParts value;
        if (MapGridParts.GridDic.TryGetValue(p, out value))
        {
            // The Contains check keeps each tile in the list only once, so DefaultColor resets it
            // once; the check is a linear scan of the list.
            if (!MapGridParts.GridChangeList.Contains(value))
            {
                MapGridParts.GridChangeList.Add(value);
            }

            value.SetColor(color);
        }
    }
}
