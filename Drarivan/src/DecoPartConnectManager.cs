/*
 * Re-runs the connection check on every DecoPartConnect child while such an object is being
 * dragged in moving mode, but only on frames where its grid coordinate changes. When nothing is
 * being dragged it runs one more check, which covers the frame the object is put down, then idles
 * until the next drag.
 */
using UnityEngine;

public class DecoPartConnectManager : MonoBehaviour
{
    /// <summary>
    /// Marks "no drag in progress"; coordinates this extreme are not expected from the grid.
    /// </summary>
    static readonly Vector2Int invalidCoord = new Vector2Int(int.MinValue, int.MinValue);
    /// <summary>
    /// Starts different from invalidCoord so the first Update with nothing moving still runs one
    /// full check.
    /// </summary>
    Vector2Int beforeCoord = new Vector2Int(int.MaxValue, int.MaxValue);

    DecoPartConnect _GetMovingObject()
    {
        // Outside moving mode, or with no TouchController, nothing counts as moving.
        if(TouchController.sInstance == null || !TouchController.IsMovingMode())
        {
            return null;
        }
        var movingObject = TouchController.sInstance.GetMovingObject();
        if(movingObject == null)
        {
            return null;
        }
        return movingObject.GetComponent<DecoPartConnect>();
    }

    private void Update()
    {
        var moving = _GetMovingObject();
        if(moving == null)
        {
            //置いた瞬間も必要なためコード記述レベルで分離
            if(beforeCoord != invalidCoord)
            {
                AllDecoPartCheck();
            }
            beforeCoord = invalidCoord;
            return;
        }
        // The moving object's current grid cell; the check reruns only when this differs from the
        // last frame's cell.
        Vector2Int nowCoord = moving.objManager.m_Coord;
        if(nowCoord == beforeCoord)
        {
            return;
        }
        beforeCoord = nowCoord;
        AllDecoPartCheck();
    }

    public void AllDecoPartCheck()
    {
        var moving = _GetMovingObject();
        // Only direct children are checked; each receives the moving part, or null when nothing is
        // dragged.
        foreach(Transform child in transform)
        {
            DecoPartConnect connect = child.GetComponent<DecoPartConnect>();
            if(connect == null)
            {
                continue;
            }
            connect.CheckConnect(moving);
        }
    }
}
