/// <summary>
/// Runs a three-seat tea table, with one bit per seat in m_UsingBits. IsUsable claims the first
/// free seat whose turned entry point is close enough to the character and returns its plan for the
/// Decoparts_TeaPartyTableForThree state. Seat 1 is the centre seat: it also gets a jump point and
/// is tied to the teapot and tea prop animations. The character routine drives those props through
/// the PotAnimation and TeaAnimation methods and ends its visit with Finish. Finish releases the
/// seat bits and, for the centre seat, returns both props to their default clips.
/// </summary>
public class TeaPartyTableForThree : DecopartsManager
{
    /// <summary>
    /// isCenter and toJumpPoint are set only for seat 1; the other seats keep false and a zero
    /// vector.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public int useMask;
        public UnityEngine.Vector3 entryPoint;
        public UnityEngine.Vector3 sitStartPoint;
        public UnityEngine.Vector3 sitPoint;
        public bool isCenter;
        public UnityEngine.Vector3 toJumpPoint;
        public float sitSpeedTime;
        public float teaWaitTime;
        public float minSittingTime;
        public float maxSittingTime;
        public int continuancePercent;
    }

    [UnityEngine.SerializeField]
    bool m_DebugSphere;

    /// <summary>
    /// Parallel to m_SitStartPoints and m_SitPoints by seat index, so all three arrays need at
    /// least as many entries as m_EntryPoints.
    /// </summary>
    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_EntryPoints;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_SitStartPoints;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3[] m_SitPoints;

    [UnityEngine.SerializeField]
    UnityEngine.Vector3 m_ToJumpPoint;

    [UnityEngine.SerializeField]
    float m_SitSpeedTime;

    [UnityEngine.SerializeField]
    float m_TeaWaitTime;

    [UnityEngine.SerializeField]
    float m_MinSitTime;

    [UnityEngine.SerializeField]
    float m_MaxSitTime;

    [UnityEngine.SerializeField]
    int m_ContinuancePercent;

    /// <summary>
    /// Clip names looked up on the locater Animation components. The _r pot variants are used when
    /// objManager reports the object as turned.
    /// </summary>
    static string POT_ANIME_BEGIN = "PotAnimationBegin";
    static string POT_ANIME_BEGIN_R = "PotAnimationBegin_r";
    static string POT_ANIME_END = "PotAnimationEnd";
    static string POT_ANIME_END_R = "PotAnimationEnd_r";
    static string POT_ANIME_DEF = "PotAnimationDef";
    static string TEA_ANIME_BEGIN = "TeaAnimationBegin";
    static string TEA_ANIME_END = "TeaAnimationEnd";
    static string TEA_ANIME_DEF = "TeaAnimationDef";

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_PotLocater;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject m_TeaLocater;

    UnityEngine.Animation m_PotAnimation;
    UnityEngine.Animation m_TeaAnimation;

    /// <summary>
    /// Bit i set means seat i is taken. IsAllBusy compares against one bit per sit point, so 3
    /// seats give the mask 7.
    /// </summary>
    int m_UsingBits;

    public
    override UnityEngine.Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return (m_UsingBits != 0);
    }

    public override bool IsAllBusy()
    {
        var m = (1 << m_SitPoints.Length) - 1;
        return ((m_UsingBits & m) == m);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((m_UsingBits & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        m_UsingBits = 0;

        // Cached once here. The pot and tea methods and Finish use these with no null checks, so
        // both locaters need an Animation component before Awake runs.
        m_PotAnimation = m_PotLocater.GetComponent<UnityEngine.Animation>();
        m_TeaAnimation = m_TeaLocater.GetComponent<UnityEngine.Animation>();
    }

    public void Finish(int useMask, bool isCenter)
    {
        // Clears only the caller's bit, so other seated characters keep their claims.
        m_UsingBits &= ~useMask;

        if (isCenter)
        {
            // Any pot or tea clip still running is stopped before the default clip plays. This
            // puts the props back at rest when the centre guest leaves, even mid-pour.
            if (m_PotAnimation.isPlaying)
            {
                m_PotAnimation.Stop();
            }

            m_PotAnimation.Play(POT_ANIME_DEF);


            if (m_TeaAnimation.isPlaying)
            {
                m_TeaAnimation.Stop();
            }

            m_TeaAnimation.Play(TEA_ANIME_DEF);
        }
    }

    protected override Param IsUsable(Character chara)
    {
        // Local positions are subtracted so the check runs in the table's parent space against
        // turned entry points.
        var charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            var m = 1 << i;

            if ((m_UsingBits & m) != 0)
            {
                continue;
            }

            if ((RevisionTurn(m_EntryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            var decoparts = new RoutineParam();
            decoparts.index = i;
            decoparts.useMask = m;
            decoparts.entryPoint = RevisionTurn(m_EntryPoints[i]);
            decoparts.sitStartPoint = RevisionTurn(m_SitStartPoints[i]);
            decoparts.sitPoint = RevisionTurn(m_SitPoints[i]);

            // Seat 1 is the middle of the three. Only it gets the jump point and the isCenter flag
            // that the routine later passes to Finish to reset the props.
            if (i == 1)
            {
                decoparts.isCenter = true;
                decoparts.toJumpPoint = RevisionTurn(m_ToJumpPoint);
            }

            decoparts.sitSpeedTime = m_SitSpeedTime;
            decoparts.teaWaitTime = m_TeaWaitTime;
            decoparts.minSittingTime = m_MinSitTime;
            decoparts.maxSittingTime = m_MaxSitTime;
            decoparts.continuancePercent = m_ContinuancePercent;

            // The bit is set before returning, so the next IsUsable call skips this seat until
            // Finish clears it.
            m_UsingBits |= m;
            return CreateParam(CharacterState.Decoparts_TeaPartyTableForThree, decoparts);
        }

        return null;
    }

    public void PotAnimationBegin()
    {
        // Both direction variants are checked, so a repeated call does not restart the pour while
        // either one is running. The variant is chosen from objManager.HasTurned.
        if (!m_PotAnimation.IsPlaying(POT_ANIME_BEGIN) &&
            !m_PotAnimation.IsPlaying(POT_ANIME_BEGIN_R))
        {
            if (objManager.HasTurned)
            {
                m_PotAnimation.Play(POT_ANIME_BEGIN_R);
            }
            else
            {
                m_PotAnimation.Play(POT_ANIME_BEGIN);
            }
        }
    }

    public void PotAnimationEnd()
    {
        // Same guard as PotAnimationBegin, applied to the end clips.
        if (!m_PotAnimation.IsPlaying(POT_ANIME_END) &&
            !m_PotAnimation.IsPlaying(POT_ANIME_END_R))
        {
            if (objManager.HasTurned)
            {
                m_PotAnimation.Play(POT_ANIME_END_R);
            }
            else
            {
                m_PotAnimation.Play(POT_ANIME_END);
            }
        }
    }

    public void TeaAnimationBegin()
    {
        // The tea prop has no turned variant, and the call does nothing while the same clip is
        // already playing.
        if (!m_TeaAnimation.IsPlaying(TEA_ANIME_BEGIN))
        {
            m_TeaAnimation.Play(TEA_ANIME_BEGIN);
        }
    }

    public void TeaAnimationEnd()
    {
        if (!m_TeaAnimation.IsPlaying(TEA_ANIME_END))
        {
            m_TeaAnimation.Play(TEA_ANIME_END);
        }
    }
}
