/*
 * Runs a bench decoration where a character can start a marmot interaction, and plays the marmot
 * animations for that character's routine. A character is admitted only when the marmot house
 * state is LEVEL5, nobody holds the bench, and it stands within one unit of the turn-adjusted
 * entry point. The claim stays in m_IsUsing until Finish, a position or turn change, or hiding the
 * marmots clears it. Every frame the marmot group is shown or hidden from the house state and the
 * friend-island check. GetNextAction draws weighted random actions from the serialized routine
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 第２イベント(3420)「旬イベント」建物２「マーモテール座ベンチ」
/// </summary>
public class MarmotEventBench : DecopartsManager
{
    /// <summary>
    /// One weight entry for GetNextAction: actionPercent copies of actionType go into the lookup
    /// table, so weights are relative counts and need not sum to 100.
    /// </summary>
    [System.Serializable]
    public class RoutineParam
    {
        public int actionPercent;
        public ACTION_TYPE actionType;
    }
    [System.Serializable]
    public class WaitParam
    {
        public float minTime;
        public float maxTime;
        public Vector3 position;
    }
    [System.Serializable]
    public class BenchCommonParam
    {
        public Vector3 onBenchPosition;
        public Vector3 underBenchPosition;
        public Vector3 lookPoint;
        public float halfSitTime;
    }
    [System.Serializable]
    public class BenchSitParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
        public Vector3 sitPosition;
    }
    [System.Serializable]
    public class BenchSleepParam
    {
        public float minTime;
        public float maxTime;
        public Vector3 lookPoint;
    }
    [System.Serializable]
    public class BenchGladParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
    }
    [System.Serializable]
    public class FrontStrokeParam
    {
        public int minCount;
        public int maxCount;
        public int minLoopCount;
        public int maxLoopCount;
        public float minTime;
        public float maxTime;
        public Vector3 position;
        public Vector3 waitLookPoint;
        public Vector3 strokeLookPoint;
    }

    #region SERIALIZE

    /// <summary>
    /// The list order sets the table indices built in GetNextAction.
    /// </summary>
    [SerializeField] private List<RoutineParam> m_ParamList;
    [SerializeField] public WaitParam m_WaitParam;
    [SerializeField] public BenchCommonParam m_BenchCommonParam;
    [SerializeField] public BenchSitParam m_BenchSitParam;
    [SerializeField] public BenchSleepParam m_BenchSleepParam;
    [SerializeField] public BenchGladParam m_BenchGladParam;
    [SerializeField] public FrontStrokeParam m_FrontStrokeParam;

    [SerializeField] public GameObject m_Marmots;
    [SerializeField] public List<Animation> m_MarmotAnimeList;
    [SerializeField] private Vector3 m_EntryPoint;

    #endregion SERIALIZE

    /// <summary>
    /// Bench actions are numbered from 100 and the front action from 200, which keeps the groups
    /// apart by value.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -1,
        WAIT,
        BENCH_SIT = 100,
        BENCH_SLEEP,
        BENCH_GLAD,
        FRONT_STROKE = 200,
        MAX,
    }

    const string MARMOT_ANIME = "3420_MARMOTEEVENTBENCH";
    /// <summary>
    /// Appended when objManager.HasTurned, so every clip needs a matching variant with this suffix
    /// for turned placements.
    /// </summary>
    const string TURN_SUFFIX = "___turn";
    private RoutineParam m_RoutineParam;
    private bool m_IsUsing;
    /// <summary>
    /// Built on the first GetNextAction call and never rebuilt, so later edits to m_ParamList do
    /// not change the draws.
    /// </summary>
    private Dictionary<int, ACTION_TYPE> m_CachedActionPer;

    protected override void Awake()
    {
        base.Awake();
        InitializeParam();
        UpdasteMarmotsActive();
    }

    public override Vector3[] GetEntryPoints()
    {
        // Returning null offers no entry point while the bench is held or the house is not at
        // LEVEL5.
        if (m_IsUsing)
        {
            return null;
        }

        var state = MarmotEventUtil.GetMarmotHouseState();
        if (state != MarmotEventUtil.STATE.LEVEL5)
        {
            return null;
        }
        return RevisionTurn(new Vector3[]{m_EntryPoint});
    }

    protected override void OnChangePosition()
    {
        InitializeParam();
    }

    protected override void OnChangeTurn()
    {
        InitializeParam();
    }

    protected override Param IsUsable(Character chara)
    {
        if (m_IsUsing)
        {
            return null;
        }
        var state = MarmotEventUtil.GetMarmotHouseState();
        if (state != MarmotEventUtil.STATE.LEVEL5)
        {
            return null;
        }
        // The character's offset from this decoration is compared with the turn-adjusted entry
        // point in squared units. For example, an offset gap of (0.6, 0, 0.8) gives 1.0 and is
        // accepted, because only values above 1.0 are rejected.
        var charaPos = chara.transform.localPosition - transform.localPosition;
        if ((RevisionTurn(m_EntryPoint) - charaPos).sqrMagnitude > 1.0f)
        {
            return null;
        }
        // The claim is set before the param is returned, so any second character is refused until
        // Finish or InitializeParam clears it.
        m_IsUsing = true;
        var param = new Param(this, this, CharacterState.EventBreedMarmot_Free);
        return CreateParam(CharacterState.EventBreedMarmot_Free, param);
    }

    protected override void Update()
    {
        base.Update();
        UpdasteMarmotsActive();
    }

    public void Finish()
    {
        m_IsUsing = false;
    }

    private void UpdasteMarmotsActive()
    {
        var state = MarmotEventUtil.GetMarmotHouseState();
        // The marmots are shown unless the house is at LEVEL4 or the friend island is active.
        // Hiding them also clears the usage claim, and the activeInHierarchy checks keep SetActive
        // from being called every frame.
        if (state != MarmotEventUtil.STATE.LEVEL4 && !FriendIslandController.In())
        {
            if (!m_Marmots.gameObject.activeInHierarchy)
            {
                m_Marmots.gameObject.SetActive(true);                
            }
        }
        else
        {
            if (m_Marmots.gameObject.activeInHierarchy)
            {
                m_Marmots.gameObject.SetActive(false);
                InitializeParam();
            }
        }
    }

    #region ANIMATION

    #region COMMON

    public void MarmotReset()
    {
        // Stops any animation coroutine still running on this component before the reset clips
        // play.
        StopAllCoroutines();

        m_MarmotAnimeList.ForEach(anim =>
        {
            // For example, an Animation object named A on a turned decoration plays
            // 3420_MARMOTEEVENTBENCH_MOVE_RESET_A___turn.
            var clipName = MARMOT_ANIME + "_MOVE_RESET_" + anim.name;
            if (objManager.HasTurned)
            {
                clipName += TURN_SUFFIX;
            }
            anim.Stop();
            anim.Play(clipName);
        });
    }

    public void MarmotReady()
    {
        StartCoroutine(_MarmotReady());
    }

    private IEnumerator _MarmotReady()
    {
        yield return null;
    }

    public void MarmotWaitToBench()
    {
        // none
    }

    public void MarmotWaitToStroke()
    {
        // none
    }

    public void MarmotBenchToWait()
    {
        // none
    }

    public void MarmotStrokeToWait()
    {
        // none
    }

    public void MarmotBenchToStroke()
    {
        // none
    }

    public void MarmotStrokeToBench()
    {
        // none
    }

    #endregion COMMON

    #region BENCH

    public void MarmotBenchGlad()
    {
        StartCoroutine(_MarmotBenchGlad());
    }

    /// <summary>
    /// Starts the glad clip on every marmot in the same frame, unlike _MarmotStroke.
    /// </summary>
    private IEnumerator _MarmotBenchGlad()
    {
        foreach (var anim in m_MarmotAnimeList)
        {
            var clipName = MARMOT_ANIME + "_MOVE_SIT_GLAD_" + anim.name;
            if (objManager.HasTurned)
            {
                clipName += TURN_SUFFIX;
            }
            anim.Stop();
            anim.Play(clipName);
        }
        yield return null;
    }

    public void MarmotBenchSit()
    {
        StartCoroutine(_MarmotBenchSit());
    }

    private IEnumerator _MarmotBenchSit()
    {
        foreach (var anim in m_MarmotAnimeList)
        {
            var clipName = MARMOT_ANIME + "_MOVE_SIT_MOVE_" + anim.name;
            if (objManager.HasTurned)
            {
                clipName += TURN_SUFFIX;
            }
            anim.Stop();
            anim.Play(clipName);
        }
        yield return null;
    }

    #endregion BENCH

    #region FRONT

    public void MarmotStroke()
    {
        StartCoroutine(_MarmotStroke());
    }

    private IEnumerator _MarmotStroke()
    {
        foreach (var anim in m_MarmotAnimeList)
        {
            var clipName = MARMOT_ANIME + "_WORK_STROKE_" + anim.name;
            if (objManager.HasTurned)
            {
                clipName += TURN_SUFFIX;
            }

            // Marmots without a stroke clip are skipped. Each clip is rewound to time 0 at normal
            // speed, and the coroutine waits one frame after each start, so the marmots begin one
            // frame apart.
            if (anim.GetClip(clipName) != null)
            {
                anim[clipName].time = 0;
                anim[clipName].speed = 1;
                anim.Play(clipName);
                yield return null;
            }
        }

        yield return null;
    }

    #endregion FRONT

    #endregion ANIMATION

    #region UTIL

    /// <summary>
    /// Only clears the usage claim. It runs on Awake, on position and turn changes, and when the
    /// marmots are hidden.
    /// </summary>
    private void InitializeParam()
    {
        m_IsUsing = false;
    }

    public Vector3 GetEntryPoint()
    {
        // Converts the local entry point with the base class TransformPoint, unlike
        // GetEntryPoints, which returns it through RevisionTurn.
        return TransformPoint(m_EntryPoint);
    }

    public List<RoutineParam> GetParam()
    {
        return m_ParamList;
    }

    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        if (m_CachedActionPer == null)
        {
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();

            int totalIndex = 0;
            m_ParamList.ForEach(o =>
            {
                for (int i = 0; i < o.actionPercent; i++)
                {
                    m_CachedActionPer.Add(totalIndex, o.actionType);
                    totalIndex++;
                }
            });
        }


        // Redraws until the result differs from prevActionType. For example, with WAIT 30 and
        // BENCH_SIT 70, indices 0 to 29 map to WAIT. With prevActionType set to WAIT, only indices
        // 30 to 99 are accepted, so BENCH_SIT is always returned. Random.Range with int bounds
        // excludes the upper bound, so every drawn index exists in the table.
        int randomNum = 0;
        do
        {
            randomNum = Random.Range(0, m_CachedActionPer.Count);
        }
        while (m_CachedActionPer[randomNum] == prevActionType);

        return m_CachedActionPer[randomNum];
    }

    #endregion UTIL
}
