/*
 * Each time the gate is moved or turned, it writes two ids into four map grids around its
 * coordinate: trueId, taken from the coordinate's hash, and trueId + 1. The anchor grid and the
 * (-1, +1) diagonal always get fixed ids. The two side grids swap ids depending on the turn state,
 * and m_IsSpriteTurned inverts that swap.
 */
using UnityEngine;

public class Woodgate : DecopartsManager
{
    [SerializeField]
    private bool m_IsSpriteTurned;

    protected override void OnChangePosition()
    {
        this._SetObjectId();
    }

    protected override void OnChangeTurn()
    {
        this._SetObjectId();
    }

    private void _SetObjectId()
    {
        Vector2Int coord = objManager.m_Coord;

        int trueId = coord.GetHashCode();
        int falsetId = trueId + 1;

        MapController.sInstance.GetMapGrid(coord).m_ObjectId = trueId;
        MapController.sInstance.GetMapGrid(coord + new Vector2Int(-1, 1)).m_ObjectId = falsetId;
        // Example: with neither the sprite nor the gate turned, (-1,0) gets trueId and (0,1) gets
        // trueId + 1; turning the gate swaps them.
        if (this.m_IsSpriteTurned)
        {
            MapController.sInstance.GetMapGrid(coord + new Vector2Int(-1, 0)).m_ObjectId = (!objManager.HasTurned) ? falsetId : trueId;
            MapController.sInstance.GetMapGrid(coord + new Vector2Int(0, 1)).m_ObjectId = (!objManager.HasTurned) ? trueId : falsetId;
        }
        else
        {
            MapController.sInstance.GetMapGrid(coord + new Vector2Int(-1, 0)).m_ObjectId = (!objManager.HasTurned) ? trueId : falsetId;
            MapController.sInstance.GetMapGrid(coord + new Vector2Int(0, 1)).m_ObjectId = (!objManager.HasTurned) ? falsetId : trueId;
        }
    }
}
