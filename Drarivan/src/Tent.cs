/*
 * Manages a tent that at most m_MaxEnteringCount characters can use at once, through one entry
 * point. IsUsable checks capacity and the character's distance to the turned entry point, then
 * counts the character in. It returns a CreateParam result built from a RoutineParam holding every
 * turned path point and timing. Finish counts a character back out, and the door methods switch
 * between the closed-door and open-door objects.
 */
using UnityEngine;

public class Tent : DecopartsManager
{
    /// <summary>
    /// Per-use snapshot handed to CreateParam. Every point is taken through RevisionTurn, so the
    /// character routine gets coordinates that already match the tent's turned state.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 slidingEndPoint;
        public Vector3 stayPoint;
        public Vector3 tentExitPoint;
        public Vector3 exitPoint;
        public Vector3 crouchPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public float crouchTime;
        public float crouchWaitTime;
    }

    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_ThresholdPoint;
    [SerializeField]
    private Vector3 m_SlidingEndPoint;
    [SerializeField]
    private Vector3 m_StayPoint;
    [SerializeField]
    private Vector3 m_TentExitPoint;
    [SerializeField]
    private Vector3 m_CrouchPoint;
    [SerializeField]
    private Vector3 m_ExitPoint;
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;
    [SerializeField]
    private float m_CrouchTime = 0.05f;
    [SerializeField]
    private float m_CrouchWaitTime = 0.05f;
    [SerializeField]
    private float m_StayAnimTime = 2.0f;
    [SerializeField]
    private int m_MaxEnteringCount = 1;
    [SerializeField]
    private GameObject m_CloseDoorObject;
    [SerializeField]
    private GameObject m_OpenDoorObject;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_Tent;

    /// <summary>
    /// Number of characters currently counted in. IsUsable raises it and Finish lowers it, and all
    /// the busy queries are derived from it.
    /// </summary>
    private int m_EnteringCount;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public override bool IsBusy()
    {
        return (m_EnteringCount > 0);
    }

    /// <summary>
    /// With the default m_MaxEnteringCount of 1, a single successful IsUsable makes this true, and
    /// further IsUsable calls return null until Finish runs.
    /// </summary>
    public override bool IsAllBusy()
    {
        return (m_EnteringCount >= m_MaxEnteringCount);
    }

    /// <summary>
    /// The tent has only one entry point, so the index is ignored and the answer is the same as
    /// IsAllBusy.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Must be called once for each successful IsUsable, or the tent stays busy.
    /// </summary>
    public void Finish()
    {
        m_EnteringCount--;
    }

    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
    }

    /// <summary>
    /// Returns null when the tent is full, when capacity is zero or below, or when the character is
    /// farther from the entry point than ENTRY_DISTANCE_LIMIT_SQR allows. Otherwise it reserves a
    /// place and builds the routine parameters.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // Character position relative to the tent, so it can be compared with the tent-relative
        // entry point.
        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        Vector3 entryPoint = RevisionTurn(m_EntryPoint);
        if (0 < m_MaxEnteringCount)
        {
            if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The count is raised before the parameters are returned, so a second character asking
            // in the same frame already sees the tent as full.
            m_EnteringCount++;

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = entryPoint;
            routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            routineParam.slidingEndPoint = RevisionTurn(m_SlidingEndPoint);
            routineParam.stayPoint = RevisionTurn(m_StayPoint);
            routineParam.exitPoint = RevisionTurn(m_ExitPoint);
            routineParam.tentExitPoint = RevisionTurn(m_TentExitPoint);
            routineParam.crouchPoint = RevisionTurn(m_CrouchPoint);
            routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
            routineParam.stayAnimTime = m_StayAnimTime;
            routineParam.crouchTime = m_CrouchTime;
            routineParam.crouchWaitTime = m_CrouchWaitTime;
            return CreateParam(changeState, routineParam);
        }
        return null;
    }

    /// ドアを表示状態にする
    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
    }

    /// ドアを非表示状態にする
    public void CloseDoor()
    {
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
    }

    /// ドアを初期状態にする
    public void ResetDoor()
    {
        // The reset state is the open-door object shown and the closed one hidden, the same visual
        // state OpenDoor sets.
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
    }

    /// アニメーション再生中かどうか
    public bool IsAnimating()
    {
        // このオブジェクトが存在していないかチェック
        if (this == null)
        {
            // 存在しないと言うことは処理を受け付けないと言うことなので、
            // とりあえずアニメーション中に変更しておく
            return true;
        }

        // Unity's overloaded == treats a destroyed object as null, which is why the this == null
        // check above can be true.
        Animation animation = GetComponent<Animation>();
        if (animation == null)
        {
            // アニメーションが見つからなければ無視できないので、
            // とりあえずアニメーション中に変更しておく
            return true;
        }

        return animation.isPlaying;
    }
}
