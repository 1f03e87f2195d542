/*
 * A toy piano decoration that admits characters up to m_MaxEnteringCount, through one entry point.
 * IsUsable accepts a character standing close enough to the turn-adjusted entry point, raises the
 * entering count and packs turn-adjusted route points and timings into a RoutineParam for the
 * piano character state. Finish lowers the count and restores the BGM volume and sound. Every busy
 * query derives from that count.
 */
using UnityEngine;

public class ToyPiano : DecopartsManager
{
    /// <summary>
    /// Points are offsets from the piano's local position, already flipped by RevisionTurn;
    /// middlePoint comes from the standing play point and playPoint from the sitting one.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 playPoint;
        public Vector3 exitPoint;
        public ObjectManager objectManager;
        public float minPlayTime;
        public float maxPlayTime;
        public float sitTime;
        public float sitStartTimings;
    }

    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_StandPlayPoint;
    [SerializeField]
    private Vector3 m_SitPlayPoint;
    [SerializeField]
    private Vector3 m_ExitPoint;
    [SerializeField]
    private float m_SitTime;
    [SerializeField]
    private float m_SitStartTiming;
    [SerializeField]
    private ObjectManager m_ObjectManager;

    /// <summary>
    /// Raised by IsUsable and lowered by Finish, never below 0.
    /// </summary>
    private int m_EnteringCount;

    [SerializeField]
    private int m_MaxEnteringCount = 1;
    [SerializeField]
    private float m_MinPlayTime = 30f;
    [SerializeField]
    private float m_MaxPlayTime = 60f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ToyPiano;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public override bool IsBusy()
    {
        return (m_EnteringCount > 0);
    }

    public override bool IsAllBusy()
    {
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    /// <summary>
    /// There is only one entry point, so the index is ignored.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        // The floor at 0 keeps extra Finish calls from driving the count negative.
        m_EnteringCount = (m_EnteringCount >= 1) ? (m_EnteringCount - 1) : 0;
        SoundManager.GetInstance().FadeToDefaultVolumeBGM(0f, false, null);
        SoundManager.GetInstance().StopSE(bgm);
    }

    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
    }

    /// <summary>
    /// Example: with count 0 and max 1, a character within ENTRY_DISTANCE_LIMIT_SQR raises the
    /// count to 1, and the next call returns null through IsAllBusy.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // Both positions are taken relative to the piano, so the squared distance compares them
        // without a square root.
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        if (m_EnteringCount < m_MaxEnteringCount)
        {
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            ++m_EnteringCount;

            RoutineParam prm = new RoutineParam();
            prm.entryPoint = entryPoint;
            prm.middlePoint = RevisionTurn(m_StandPlayPoint);
            prm.playPoint = RevisionTurn(m_SitPlayPoint);
            prm.exitPoint = RevisionTurn(m_ExitPoint);
            prm.minPlayTime = m_MinPlayTime;
            prm.maxPlayTime = m_MaxPlayTime;
            prm.sitTime = m_SitTime;
            prm.sitStartTimings = m_SitStartTiming;
            prm.objectManager = m_ObjectManager;

            return CreateParam(changeState, prm);
        }
        return null;
    }

    /// <summary>
    /// A destroyed object or a missing Animation component reports true.
    /// </summary>
    public bool IsAnimating()
    {
        if( this == null )
        {
            return true;
        }
        Animation anim = this.GetComponent<Animation>();
        if( anim == null )
        {
            return true;
        }
        return anim.isPlaying;
    }

    public SoundManager.SE GetSE()
    {
        return bgm;
    }

}
