/*
 * Builds a slanted grid of tile objects under this transform, one for each map cell, either on
 * Awake or when GenerateGrid is called. The bounds come from MapController's current map size, or
 * from a fixed fallback rectangle when no MapController instance exists. Each spawned MapGridParts
 * is registered through Init with its column and row.
 */
using UnityEngine;

public class GridBox : MonoBehaviour
{
    [SerializeField]
    private GameObject mapGridParts;

    private int m_Left;

    private int m_Right;

    private int m_Bottom;

    private int m_Up;

    [SerializeField]
    private bool generateOnAwake;

    private int DEFAULT_START_POS_X = -60;

    private int DEFAULT_START_POS_Y;

    private int m_WidthWeight = 2;

    private int m_HeightWeight = -1;

    private void Awake()
    {
        if (this.generateOnAwake)
        {
            this.GenerateGrid();
        }
    }

    public void GenerateGrid()
    {
        MapController.MapRect mapRect = null;
        if (MapController.sInstance == null)
        {
            mapRect = new MapController.MapRect(30, 57, 0, -4);
        }
        else
        {
            mapRect = MapController.sInstance.GetCurMapSize();
        }

        this.m_Left = mapRect.minColumn;
        this.m_Right = mapRect.maxColumn;
        this.m_Bottom = mapRect.minRow;
        this.m_Up = mapRect.maxRow;

        // Both loops use exclusive upper bounds, so no tile is created at maxRow or at maxColumn
        // itself.
        for (int i = this.m_Bottom; i < this.m_Up; i++)
        {
            // Each row moves its start by (+2, +1) per row index, and each column moves the tile
            // by (+2, −1); for example, column 1 in row 1 lands at (−60 + 2 + 2, 1 − 1) = (−56,
            // 0).
            Vector2 rowStart = new Vector2((float)(this.DEFAULT_START_POS_X + i * this.m_WidthWeight), (float)(this.DEFAULT_START_POS_Y + i * this.m_HeightWeight * -1));
            for (int j = this.m_Left; j < this.m_Right; j++)
            {
                GameObject gridParts = UnityEngine.Object.Instantiate(this.mapGridParts);
                gridParts.transform.parent = base.transform;
                float x = rowStart.x + (float)(this.m_WidthWeight * j);
                float y = rowStart.y + (float)(this.m_HeightWeight * j);
                gridParts.transform.localPosition = new Vector3(x, y, -1f);
                // The clone suffix is replaced with "(column:row)", so column 3 in row 2 becomes
                // "(3:2)".
                gridParts.transform.name = gridParts.transform.name.Replace("(Clone)", "(" + j + ":" + i + ")");
                MapGridParts tile = gridParts.GetComponent<MapGridParts>();
                tile.xPos = j;
                tile.yPos = i;
                tile.Init(j, i);
                tile.SetText(string.Concat(j, ",", i));
            }
        }
    }
}
