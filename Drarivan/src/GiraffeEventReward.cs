/*
 * Runs a giraffe reward decoration whose looks and availability follow the reward state, which is
 * read from GiraffeEventUtil on every access. Update compares that state with last frame's value.
 * When the state first becomes LEVEL4 or LEVEL5 it resets the thicket, body, head and tail
 * visuals, and on LEVEL5 it also starts the head's random animation loop. Only at LEVEL5, and
 * while m_IsUsing is false, does the part expose an entry point and accept one nearby character;
 * m_IsUsing then stays set until Finish clears it. GetNextAction picks weighted random actions,
 * and GetActionParam hands out copies of the per-action settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiraffeEventReward : DecopartsManager
{
    /// <summary>
    /// One weighted entry for GetNextAction: actionPercent is how many table slots actionType gets,
    /// so weights are relative to the sum over m_ParamList and need not total 100.
    /// </summary>
    [System.Serializable]
    public class RoutineParam
    {
        public int actionPercent;
        public ACTION_TYPE actionType;
    }
    /// <summary>
    /// Per-action settings; GetActionParam looks these up by the ACTION_TYPE value, so the order of
    /// m_ActionParamList must follow the enum numbering.
    /// </summary>
    [System.Serializable]
    public class ActionParam : System.ICloneable
    {
        public ACTION_TYPE actionType;
        public List<Vector3> actionPointList;
        public float minActionTime;
        public float maxActionTime;

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// Deep copy: MemberwiseClone copies the enum and the times, then the point list is rebuilt
        /// so that editing the copy's points leaves the serialized list untouched.
        /// </summary>
        public object Clone()
        {
            var clone = ((ActionParam)this.MemberwiseClone());
            clone.actionPointList = new List<Vector3>();
            foreach (var pos in actionPointList)
                clone.actionPointList.Add(PosClone(pos));
            return clone;
        }
    }

    /// <summary>
    /// Numbering starts at -2, so WAIT is -1, RIDE 0, SING 1, TREE 2 and CIRCUIT 3; those numbers
    /// are the list indices GetActionParam reads.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -2,
        WAIT,
        RIDE,
        SING,
        TREE,
        CIRCUIT,
        MAX
    }

    [SerializeField]
    public Vector3 m_EntryPoint;
    [SerializeField]
    public exSprite m_GiraffeBody;
    [SerializeField]
    public exSpriteAnimation m_GiraffeHead;
    [SerializeField]
    public exSpriteAnimation m_GiraffeTail;
    [SerializeField]
    public UnityEngine.Animation m_Thicket;

    /// <summary>
    /// Set by a successful IsUsable and cleared by Finish or Initialize; every busy query here
    /// reduces to it, so at most one character uses the part at a time.
    /// </summary>
    private bool m_IsUsing;
    /// <summary>
    /// Last frame's reward state, so Update reacts only on the frame the state changes.
    /// </summary>
    private GiraffeEventUtil.STATE m_PrevState;

    [SerializeField]
    private List<RoutineParam> m_ParamList;
    [SerializeField]
    public List<ActionParam> m_ActionParamList;

    /// <summary>
    /// Weight table mapping slot index to action, built on the first GetNextAction call and never
    /// rebuilt afterwards.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, ACTION_TYPE> m_CachedActionPer = null;
    /// <summary>
    /// Running head and tail loops, kept so that a later Play or Reset can stop the old loop first.
    /// </summary>
    IEnumerator m_GiraffeHeadRandomPlay;
    IEnumerator m_GiraffeTailRandomPlay;

    /// <summary>
    /// Not cached: each read calls GiraffeEventUtil.GetRewardState.
    /// </summary>
    private GiraffeEventUtil.STATE m_NowState
    {
        get
        {
            return GiraffeEventUtil.GetRewardState();
        }
    }
    private GiraffeEventUtil.STATE LEVEL4
    {
        get
        {
            return GiraffeEventUtil.STATE.LEVEL4;
        }
    }

    private GiraffeEventUtil.STATE LEVEL5
    {
        get
        {
            return GiraffeEventUtil.STATE.LEVEL5;
        }
    }
    /// <summary>
    /// Returns null, meaning no entry point, unless the state is LEVEL5 and nobody is using the
    /// part; otherwise returns the single m_EntryPoint passed through RevisionTurn.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        if (m_IsUsing == true || m_NowState != GiraffeEventUtil.STATE.LEVEL5)
        {
            return null;
        }

        return RevisionTurn(
            new Vector3[]
            {
                m_EntryPoint,
            }
        );
    }
    /// <summary>
    /// Converted with TransformPoint, whereas GetEntryPoints applies RevisionTurn.
    /// </summary>
    public Vector3 GetEntryPoint()
    {
        return TransformPoint(m_EntryPoint);
    }
    public ObjectManager GetObjectManager()
    {
        return objManager;
    }
    /// <summary>
    /// All four busy queries collapse to m_IsUsing, so the entry point index is ignored.
    /// </summary>
    public override bool IsBusy()
    {
        return m_IsUsing;
    }
    public override bool IsAllBusy()
    {
        return IsBusy();
    }
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Frees the part for the next character; apart from Initialize, nothing else in this class
    /// clears m_IsUsing.
    /// </summary>
    public void Finish()
    {
        m_IsUsing = false;
    }

    protected override void Awake()
    {
        base.Awake();
        // At startup this clears m_IsUsing and sets the visuals to match the current state.
        Initialize();
    }

    protected override void Update()
    {
        base.Update();
        // While objManager reports not fixed, the part is reinitialized every frame, which also
        // drops any current user.
        if (objManager != null && objManager.IsFixed() == false)
            Initialize();
        // Edge detection: only the frame on which the state becomes LEVEL5 resets the objects and
        // restarts the head loop; staying in LEVEL5 triggers nothing further.
        if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
        {
            ObjectReset();
            GiraffeHeadPlay();
        }
        if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
        {
            ObjectReset();
        }
        // Stored after both checks, so each change is acted on exactly once.
        m_PrevState = m_NowState;
    }
    /// <summary>
    /// Moving or turning the part resets it, which also clears m_IsUsing.
    /// </summary>
    protected override void OnChangePosition()
    {
        Initialize();
    }
    protected override void OnChangeTurn()
    {
        Initialize();
    }

    private void Initialize()
    {
        m_IsUsing = false;
        ObjectReset();
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Same gate as GetEntryPoints: the part must be idle and at LEVEL5.
        if (IsAllBusy() == true || m_NowState != GiraffeEventUtil.STATE.LEVEL5)
        {
            return null;
        }

        var diff = chara.transform.localPosition - transform.localPosition;
        // diff is the character's local offset from the part; squared lengths avoid a square root.
        // For example, a character 0.3 from the entry point gives 0.09 and passes only if
        // ENTRY_DISTANCE_LIMIT_SQR is at least that.
        if ((RevisionTurn(m_EntryPoint) - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }
        // Claimed before the param is built, so later calls in the same frame are refused.
        m_IsUsing = true;
        var param = new Param(this, this, CharacterState.EventBreedGiraffe_Free);
        return CreateParam(CharacterState.EventBreedGiraffe_Free, param);
    }
    private void _NormalizePositions(Vector3 pos)
    {
        pos = TransformPoint(pos);
    }
    private void _NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; ++i)
        {
            poses[i] = TransformPoint(poses[i]);
        }
    }
    public override bool IsAnimationEnable() { return !IsBusy(); }
    // AIでアニメーションを動かさない場合はこちら.
    public void PlayTapAnimation()
    {
        // The tap clip on this object's own Animation plays only when the part is idle and at
        // LEVEL5.
        if (m_IsUsing == false && m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            var animation = GetComponent<UnityEngine.Animation>();
            animation.Play("DecopartsTap");
        }
    }

    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        // Built once from m_ParamList; for example, RIDE with 30 and SING with 70 fill slots 0 to
        // 29 with RIDE and slots 30 to 99 with SING.
        if (m_CachedActionPer == null)
        {
            m_CachedActionPer = new System.Collections.Generic.Dictionary<int, ACTION_TYPE>();
            int totalIndex = 0;
            m_ParamList.ForEach(o =>
                {
                    for (int i = 0; i < o.actionPercent; i++)
                    {
                        m_CachedActionPer.Add(totalIndex, o.actionType);
                        totalIndex++;
                    }
                }
            );
        }
        int actionIndex = 0;
        do
        {
            // The int Random.Range excludes its max, so any slot from 0 to Count-1 can be drawn.
            // Draws repeat until the action differs from prevActionType; with the table above and
            // a previous action of RIDE, the result is always SING.
            actionIndex = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        }
        while (m_CachedActionPer[actionIndex] == prevActionType);
        return m_CachedActionPer[actionIndex];
    }


    /// <summary>
    /// Each reset reads the current state itself.
    /// </summary>
    public void ObjectReset()
    {
        ThicketsReset();
        GiraffeBodyReset();
        GiraffeHeadReset();
        GiraffeTailReset();
    }
    public ActionParam GetActionParam(ACTION_TYPE type)
    {
        // Indexed by enum value, so RIDE reads entry 0; the returned clone can be altered freely.
        return (ActionParam)m_ActionParamList[(int)type].Clone();
    }
    public void GiraffeBodyReset()
    {
        // The body is hidden at LEVEL4 and shown at LEVEL5 and in every other state.
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4)
        {
            m_GiraffeBody.gameObject.SetActive(false);
        }
        else if (m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            m_GiraffeBody.gameObject.SetActive(true);
        }
        else
        {
            m_GiraffeBody.gameObject.SetActive(true);
        }
    }
    public void GiraffeBodyPlay()
    {
    }
    public void GiraffeHeadReset()
    {
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4)
        {
            m_GiraffeHead.gameObject.SetActive(false);
        }
        else if (m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            m_GiraffeHead.gameObject.SetActive(true);
        }
        else
        {
            // Outside LEVEL4 and LEVEL5, the head loop is stopped and the reset clip is played.
            m_GiraffeHead.gameObject.SetActive(true);
            if (m_GiraffeHeadRandomPlay != null)
                StopCoroutine(m_GiraffeHeadRandomPlay);
            m_GiraffeHead.Play("GiraffeEventRewardGiraffeHeadReset");
        }
    }
    /// <summary>
    /// Stops any earlier loop and creates a fresh enumerator; at LEVEL4 the enumerator is stored
    /// but not started.
    /// </summary>
    public void GiraffeHeadPlay()
    {
        if (m_GiraffeHeadRandomPlay != null)
            StopCoroutine(m_GiraffeHeadRandomPlay);
        m_GiraffeHeadRandomPlay = _GiraffeHeadRandomPlay();
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4)
        {
        }
        else
        {
            StartCoroutine(m_GiraffeHeadRandomPlay);
        }
    }
    IEnumerator _GiraffeHeadRandomPlay()
    {
        while (true)
        {
            m_GiraffeHead.Play("GiraffeEventRewardGiraffeHeadAction");
            // Replays the head action at random intervals of 10 to 20 seconds until stopped.
            yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 20.0f));
        }
    }
    public void GiraffeTailReset()
    {
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4)
        {
            m_GiraffeTail.gameObject.SetActive(false);
        }
        else if (m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            m_GiraffeTail.gameObject.SetActive(true);
        }
        else
        {
            // Outside LEVEL4 and LEVEL5, the tail loop is stopped and the reset clip is played.
            m_GiraffeTail.gameObject.SetActive(true);
            if (m_GiraffeTailRandomPlay != null)
                StopCoroutine(m_GiraffeTailRandomPlay);
            m_GiraffeTail.Play("GiraffeEventRewardGiraffeTailReset");
            
        }
    }
    public void GiraffeTailPlay()
    {
        if (m_GiraffeTailRandomPlay != null)
            StopCoroutine(m_GiraffeTailRandomPlay);
        m_GiraffeTailRandomPlay = _GiraffeTailRandomPlay();
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4)
        {
        }
        else
        {
            StartCoroutine(m_GiraffeTailRandomPlay);
        }
    }
    IEnumerator _GiraffeTailRandomPlay()
    {
        while (true)
        {
            m_GiraffeTail.Play("GiraffeEventRewardGiraffeTailAction");
            // The tail action repeats every 5 to 10 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 10.0f));
        }
    }

    public void ThicketsReset()
    {
        // The thicket is hidden only at LEVEL5; in other states it is shown, any running clip is
        // stopped, and the reset clip is played.
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            m_Thicket.gameObject.SetActive(false);
        }
        else
        {
            m_Thicket.gameObject.SetActive(true);
            m_Thicket.Stop();
            m_Thicket.Play("GiraffeEventRewardThicketReset");
        }
    }

    public void ThicketsFadeout()
    {
        // The fadeout plays only outside LEVEL4 and LEVEL5; in those states the thicket stays as
        // ThicketsReset left it.
        if (m_NowState == GiraffeEventUtil.STATE.LEVEL4 || m_NowState == GiraffeEventUtil.STATE.LEVEL5)
        {
            
        }
        else
        {
            m_Thicket.Stop();
            m_Thicket.Play("GiraffeEventRewardThicketFadeout");
        }
    }
}
