/*
 * Lets up to m_MaxEnteringCount characters use a goal post through a single entry point, counting
 * admitted users in m_EnteringCount. IsUsable checks the character's distance to that point,
 * raises the count, and returns a RoutineParam under changeState holding the entry, threshold,
 * stay and exit points, each passed through RevisionTurn. Finish lowers the count again.
 */
using UnityEngine;

public class GoalPost : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 exitPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
    }


    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_ThresholdPoint;
    [SerializeField]
    private Vector3 m_StayPoint;
    [SerializeField]
    private Vector3 m_ExitPoint;
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;
    /// <summary>
    /// Capacity; IsAllBusy, IsBusyByEntryPoint and IsPlayingAnimation all compare the user count
    /// against it.
    /// </summary>
    [SerializeField]
    private int m_MaxEnteringCount = 1;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_GoalPost;

    /// <summary>
    /// Raised by IsUsable and lowered by Finish, so each admission needs exactly one Finish.
    /// </summary>
    private int m_EnteringCount;
    private int m_LockRequestCount;
    private float m_LastExitTime;
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(
            new Vector3[]
            {
                m_EntryPoint,
            }
        );
    }

    /// <summary>
    /// Busy means at least one user, and all-busy means capacity is reached; for example, with
    /// capacity 2 and one user, IsBusy is true and IsAllBusy is false.
    /// </summary>
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }
    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }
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
        m_EnteringCount--;
    }

    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true)
        {
            return null;
        }

        var diff = chara.transform.localPosition - transform.localPosition;

        var entry = RevisionTurn(m_EntryPoint);
        // The first pass either rejects on distance or claims a slot and returns, so each call
        // admits at most one character.
        for (int i = 0; i < m_MaxEnteringCount; ++i)
        {
            if ((entry - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            m_EnteringCount++;
            var param = new RoutineParam {
                entryPoint = entry,
                thresholdPoint = RevisionTurn(m_ThresholdPoint),
                stayPoint = RevisionTurn(m_StayPoint),
                exitPoint = RevisionTurn(m_ExitPoint),
                thresholdPointReachTime = m_ThresholdPointReachTime,
            };

            return CreateParam(changeState, param);
        }

        return null;
    }

    /// <summary>
    /// アニメーション再生しているのかどうか
    /// </summary>
    public bool IsAnimating()
    {
        // jenkins対策で追加
        if (this == null)
        {
            return true;
        }
        var animation = GetComponent<Animation>();
        // データがまだ入ってない時はとりあえずtrue した方が良さそう.
        if (animation == null)
        {
            return true;
        }
        // Otherwise reports whether any clip on this object's Animation is playing.
        return animation.isPlaying;
    }
}
