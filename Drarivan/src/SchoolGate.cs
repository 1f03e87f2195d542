/*
 * Models a school gate that one character walks through along one of several serialized routes.
 * IsUsable refuses while anyone is entering, picks a random route and checks that the character is
 * near its entry point. It then marks the route in isEntry and enteringCount and returns the
 * turn-adjusted route. Finish clears all flags and moves the gate back to its closed position.
 * GateOpen and GateClose place the gate object, mirroring x when the part is turned.
 */
using UnityEngine;
using System.Collections.Generic; 

public class SchoolGate : DecopartsManager {

    public enum ActionType
    {
        WALK,
        END,
    }

    [System.Serializable]
    public class ActionRoute
    {
        public Vector3 entryPoint = Vector3.zero;
        public List<Vector3> actionPoint = null;
        public Vector3 exitPoint = Vector3.zero;
    }

    public class RoutineParam
    {
        public int entryIndex = 0;
        public Vector3 entryPoint = Vector3.zero;
        public List<Vector3> actionPoint = null;
        public Vector3 exitPoint = Vector3.zero;
    };


    [SerializeField]
    private List<ActionRoute> actionRoute = null;

    public GameObject m_gate = null;
    [SerializeField]
    private Vector3 gateClosePosition = Vector3.zero;
    [SerializeField]
    private Vector3 gateOpenPosition = Vector3.zero;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_SchoolGate;

    int enteringCount = 0;
    
    /// <summary>
    /// Entry points follow actionRoute order, so index i here matches actionRoute[i] and
    /// isEntry[i].
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        List<Vector3> points = new List<Vector3>();

        foreach (ActionRoute ar in actionRoute)
        {
            points.Add(ar.entryPoint);
        }

        return RevisionTurn(points.ToArray());
    }

    public override bool IsBusy()
    {
        return (enteringCount > 0);
    }

    public override bool IsAllBusy()
    {
        return (enteringCount >= actionRoute.Count);
    }

    /// <summary>
    /// One flag per route, filled in Awake from actionRoute.Count.
    /// </summary>
    List<bool> isEntry = new List<bool>();

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return isEntry[entryPointIndex];
    }

    /// <summary>
    /// Clears every route flag and the count, and puts the gate at its closed position.
    /// </summary>
    public void Finish()
    {
        enteringCount = 0;

        for (int i = 0; i < actionRoute.Count; ++i)
        {
            isEntry[i] = false;
            this.GateClose();
        }
    }

    /// <summary>
    /// The index is not used here: every route flag and the count are cleared, then the gate is
    /// closed.
    /// </summary>
    public void Finish(int index)
    {
        enteringCount = 0;

        for (int i = 0; i < actionRoute.Count; ++i)
            isEntry[i] = false;

        this.GateClose();
    }

    protected override void Awake()
    {
        base.Awake();

        enteringCount = 0;

        for (int i = 0; i < actionRoute.Count; ++i)
            isEntry.Add(false);

        this.GateClose();
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsBusy())
            return null;

        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;

        // Only one random route is tested per call, so a character near a different route gets
        // null this time.
        int i = UnityEngine.Random.Range(0, actionRoute.Count);

        Vector3 entryPos = GetEntryPoints()[i];
        List<Vector3> actionPos = actionRoute[i].actionPoint;
        Vector3 exitPos = RevisionTurn(actionRoute[i].exitPoint);

        if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            return null;

        isEntry[i] = true;
        ++enteringCount;

        RoutineParam r = new RoutineParam();
        r.entryIndex = i;
        r.entryPoint = entryPos;
        // A fresh list holds the turned points, so the serialized actionPoint list is left
        // unchanged.
        r.actionPoint = new List<Vector3>();
        for (int c = 0; c < actionPos.Count; ++c)
            r.actionPoint.Add(RevisionTurn(actionPos[c]));
        r.exitPoint = exitPos;

        return CreateParam(changeState, r);
    }

    public bool IsAnimating()
    {
        if(this == null)
            return true;

        Animation animation = this.GetComponent<Animation>();

        if(animation == null)
            return true;

        return animation.isPlaying;
    }

    public void GateOpen() 
    {
        Vector3 position = gateOpenPosition;

        // When turned, the x coordinate is mirrored; an open position of (2, 0, 0) becomes (-2, 0,
        // 0).
        if (IsTurned())
            position.x = position.x * -1.0f;

        m_gate.SetlocalPosition(position);
    }

    public void GateClose()
    {
        Vector3 position = gateClosePosition;

        if (IsTurned())
            position.x = position.x * -1.0f;

        m_gate.SetlocalPosition(position);
    } 

}
