/// <summary>
/// Manages seats on a cup-shaped decoration, with each bit of `sits` marking one sit point as
/// taken. IsUsable gives a Character the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of
/// its position, packed into a RoutineParam for the Decoparts_TeaCup state. When the cup is empty,
/// a random roll can instead let one character sleep in it and claim every bit at once. The routine
/// that receives the parameters releases its seats by calling Finish with the same useMask. All the
/// busy queries read that one bitmask.
/// </summary>
public class TeaCup : DecopartsManager
{
    /// <summary>
    /// Per-visit plan for the character routine. Its points are already turned by RevisionTurn, and
    /// useMask is the bit set to hand back to Finish. Only the action time range or the sleeping
    /// time range is filled, depending on sleep.
    /// </summary>
    public class RoutineParam
    {
        public UnityEngine.Vector3 entryPoint;
        public UnityEngine.Vector3 sitPoint;
        public UnityEngine.Vector3 sleepPoint;
        public UnityEngine.Vector3 exitPoint;
        public bool sleep;
        public float sitStartTiming;
        public float sitTime;
        public float actionMinTime;
        public float actionMaxTime;
        public float sleepingMinTime;
        public float sleepingMaxTime;
        public float closeMinTime;
        public float closeMaxTime;
        public int sleepLibCloseRate;
        public int jumpRate;
        public int useMask;
    }

    /// <summary>
    /// Indexed in parallel with m_ExitPoints and m_SitPoints: entry i uses exit i and, when not
    /// sleeping, sit point i, so the arrays need matching lengths.
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_EntryPoints;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_SitPoints;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3 m_SleepPoint;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_ExitPoints;

    [UnityEngine.SerializeField]
    float m_ActionMinTime = 30;

    [UnityEngine.SerializeField]
    float m_ActionMaxTime = 60;

    [UnityEngine.SerializeField]
    float m_SitTime = 0.8f;

    [UnityEngine.SerializeField]
    float m_SitStartTiming = 0.7f;

    [UnityEngine.SerializeField]
    float m_SideSitTime = 0.8f;

    [UnityEngine.SerializeField]
    float m_SideSitStartTiming = 0.7f;

    [UnityEngine.SerializeField]
    float m_SleepingMinTime = 30;

    [UnityEngine.SerializeField]
    float m_SleepingMaxTime = 60;

    [UnityEngine.SerializeField]
    int m_CloseMinTime = 10;

    [UnityEngine.SerializeField]
    int m_CloseMaxTime = 20;

    [UnityEngine.SerializeField]
    int m_JumpRate = 50;

    [UnityEngine.SerializeField]
    bool m_IsSleep = true;

    /// <summary>
    /// Occupancy bitmask, where bit i set means sit point i is taken. After a sleep claim it holds
    /// -1, which sets every bit.
    /// </summary>
    int sits;

    CharacterState changeState = CharacterState.Decoparts_TeaCup;

    public
    override UnityEngine.Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return (sits != 0);
    }

    public override bool IsAllBusy()
    {
        // Has one bit per sit point. With 3 sit points, (1<<3)-1 = 7, so the cup is full once bits
        // 0..2 are all set; the sleep claim of -1 also meets this.
        var m = (1 << m_SitPoints.Length) - 1;
        return ((sits & m) == m);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((sits & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        // Clears only the bits passed in. The useMask of -1 from a sleep visit frees every seat.
        sits &= ~useMask;
    }

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // Both positions are local, so the distance check runs in the parent's space against entry
        // points already turned by RevisionTurn.
        var charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            var entryPoint = RevisionTurn(m_EntryPoints[i]);
            var exitPoint = RevisionTurn(m_ExitPoints[i]);

            var m = 1 << i;

            if ((sits & m) != 0)
            {
                continue;
            }

            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            var decoparts = new RoutineParam();
            decoparts.entryPoint = entryPoint;
            decoparts.exitPoint = exitPoint;


            // Sleep is offered only while nobody is on the cup and m_IsSleep is on. Range(0,100)
            // yields 0..99, so a CenterSleepOnWhiteBench of 30 passes 30 times in 100.
            if (sits == 0 && UnityEngine.Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && m_IsSleep)
            {
                // Timing depends on the entry used, but the sit point is always the middle one.
                // With 3 sit points the centre index is 3/2 = 1, so entries 0 and 2 get the side
                // timings.
                var isCenter = m_SitPoints.Length / 2 == i;
                decoparts.sitStartTiming = isCenter ? m_SitStartTiming : m_SideSitStartTiming;
                decoparts.sitTime = isCenter ? m_SitTime : m_SideSitTime;
                decoparts.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);
                // -1 has every bit set, so the sleeper blocks all other seats until Finish is
                // called.
                decoparts.useMask = -1;
                decoparts.sleep = true;
                decoparts.sleepPoint = RevisionTurn(m_SleepPoint);
                decoparts.sleepingMinTime = m_SleepingMinTime;
                decoparts.sleepingMaxTime = m_SleepingMaxTime;
                decoparts.jumpRate = m_JumpRate;
                decoparts.closeMinTime = m_CloseMinTime;
                decoparts.closeMaxTime = m_CloseMaxTime;
            }
            else
            {
                decoparts.sitStartTiming = m_SitStartTiming;
                decoparts.sitTime = m_SitTime;
                decoparts.sitPoint = RevisionTurn(m_SitPoints[i]);
                decoparts.useMask = m;
                decoparts.sleep = false;
                decoparts.actionMinTime = m_ActionMinTime;
                decoparts.actionMaxTime = m_ActionMaxTime;
                decoparts.jumpRate = m_JumpRate;
                decoparts.closeMinTime = m_CloseMinTime;
                decoparts.closeMaxTime = m_CloseMaxTime;
            }

            // Seats are claimed before the param is returned, so a later call sees them as busy.
            sits |= decoparts.useMask;
            return CreateParam(changeState, decoparts);
        }

        return null;
    }

    public bool IsAnimating()
    {
        // Unity's overloaded == treats a destroyed component as null. Reporting that case, or a
        // missing Animation, as still animating stops callers from starting anything.
        if (this == null)
        {
            return true;
        }

        var anime = GetComponent<UnityEngine.Animation>();
        if (anime == null)
        {
            return true;
        }

        return anime.isPlaying;
    }
}
