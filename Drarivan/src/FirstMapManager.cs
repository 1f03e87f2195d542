/*
 * Holds inspector-assigned references to broken and complete bridge, staircase and beach objects
 * plus two staircase materials, and hands them out unchanged through getters and read-only
 * properties. OpenTrack moves the left and right track transforms to fixed local X and Y values
 * while each keeps its current Z.
 */
using UnityEngine;

public class FirstMapManager : MonoBehaviour
{
    [SerializeField] ExtendFieldManager[] m_KanbanList;
    [SerializeField] GameObject m_CompleteBridge;
    [SerializeField] ExtendFieldManager m_BrokenBridge;
    [SerializeField] ExtendFieldManager m_BrokenStaircase;
    [SerializeField] Material m_BrokenStaircaseMat;
    [SerializeField] GameObject m_CompleteStaircase;
    [SerializeField] Material m_CompleteStaircaseMat;
    [SerializeField] ExtendFieldManager m_BrokenSandyBeach;

    [SerializeField] Transform m_trackLeft;
    [SerializeField] Transform m_trackRight;


    public Material BrokenStaircaseMat { get { return m_BrokenStaircaseMat; } }
    public Material CompleteStaircaseMat { get { return m_CompleteStaircaseMat; } }

   
    public ExtendFieldManager GetBrokenBridge()
    {
        return m_BrokenBridge;
    }

    public ExtendFieldManager GetBrokenSandyBeach()
    {
        return m_BrokenSandyBeach;
    }

    public GameObject GetBridgeObj()
    {
        return m_CompleteBridge;
    }

    public ExtendFieldManager GetBrokenStaircase()
    {
        return m_BrokenStaircase;
    }

    public GameObject GetCompleteStaircase()
    {
        return m_CompleteStaircase;
    }

    /// <summary>
    /// The positions are absolute, not offsets from the current place, so calling this more than
    /// once leaves the tracks where the first call put them.
    /// </summary>
    public void OpenTrack()
    {
        m_trackLeft.localPosition = new Vector3(60.5f, 26.4f, m_trackLeft.localPosition.z);
        m_trackRight.localPosition = new Vector3(72.3f, 32.7f, m_trackRight.localPosition.z);
    }
}
