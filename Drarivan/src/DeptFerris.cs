/*
 * Runs a Ferris wheel that characters board in groups through a QueueSystem. The Routine coroutine
 * repeats one cycle. It picks a waiting pattern by weight, accepts characters into its wait points
 * through Accept, and closes when the points are full or the wait time has passed. It then waits
 * for an empty gondola inside the boarding angle window, gives that gondola a random lap count,
 * and starts each waiter boarding. The next cycle begins only after every waiter reports that
 * boarding is done. Update spins the wheel while the placement is fixed and publishes whether any
 * gondola carries a character, or a glad one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DeptFerris : DecopartsManager
{
    [Serializable]
    public class WaitInfo
    {
        public int ratio;
        public Vector3[] points;
    }

    [Serializable]
    public class Action
    {
        public int ratio;
        public ActionType type;
    }

    [Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public int index;
    }

    [Serializable]
    public class ExitInfo
    {
        public bool front;
        public bool left;
        public int minAngle;
        public int maxAngle;
        public Vector3[] exitPoints;
    }

    public enum ActionType
    {
        Glad,
        Turn,
        Move,
        Sit,
    }

    /// <summary>
    /// Entry points, busy checks and usability are all handed to this component, taken from the
    /// same GameObject.
    /// </summary>
    private QueueSystem queue;

    public float waitActionInterval = 1.5f;
	public int minWaitTime = 3;
	public int maxWaitTime = 5;
    public float actionIntervalOnGondola = 1.0f;
    
    public Vector3[] returnPath;

    public WaitInfo[] waitInfos;

    public bool acceptable;

    private float angle;
    private DeptFerrisView deptFerrisView;
    private DeptFerrisGondola[] gondolas;

    [SerializeField]
    public Vector3[] pointsOnGondora;

    [SerializeField]
    public Character.DIRECTION[] sitDirection;

    [SerializeField]
    public Vector3 sitdownOffset;

    private WaitInfo currentWaitInfo;

    /// <summary>
    /// Deadline for closing the group; each successful Accept pushes it forward again.
    /// </summary>
    private long waitLimitTime;

    [SerializeField]
    private float angularSpeed = 30;

    [SerializeField]
    public float minSitTime = 10;
    [SerializeField]
    public float maxSitTime = 20;

    [SerializeField]
    public Action[] actions;

    /// <summary>
    /// Boarding window, compared against each gondola's stored Angle.
    /// </summary>
    [SerializeField]
    private float minGetOnAngle = -100;

    [SerializeField]
    private float maxGetOnAngle = -90;

    [SerializeField]
    private float minGetOffAngle = 260;

    [SerializeField]
    private float maxGetOffAngle = 265;

    /// <summary>
    /// Characters currently waiting for the next gondola, in arrival order; the order picks their
    /// wait points.
    /// </summary>
    private List<CharacterState_Decoparts_DeptFerris> waitChara = new List<CharacterState_Decoparts_DeptFerris>();

    private bool onChara;

    [SerializeField]
    public ExitInfo[] exitInfos;

    [SerializeField]
    public int[] lapRatio;

    public override Vector3[] GetEntryPoints()
    {	
		return queue.GetEntryPoints();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
		return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem()
    {
        return true;
    }

    protected override Param IsUsable(Character chara)
    {
		return queue.IsUsable(chara);
    }

    public override bool AcceptableFromQueue()
    { 
        return acceptable;
    }

    public override bool IsBusy()
    {
        return false;
    }

    public override bool IsAllBusy()
    {
        return false;
    }

    public override bool IsPlayingAnimation()
    {
        return false;
    }

    /// <summary>
    /// The decoration's own animation is allowed only while no gondola carries a character.
    /// </summary>
    public override bool IsAnimationEnable()
    {
        return !onChara;
    }

    public Vector3[] GetReturnPath()
    {
        return TransformPoint(returnPath);
    }

    protected override void Awake()
    {
        base.Awake();

        queue = GetComponent<QueueSystem>();

        deptFerrisView = GetComponent<DeptFerrisView>();
    }

    /// <summary>
    /// Gondolas are fetched in Start rather than Awake because DeptFerrisView builds its array in
    /// its own Awake, and every Awake runs before any Start.
    /// </summary>
    void Start()
    {
        gondolas = deptFerrisView.GetGondolas();

        StartCoroutine(Routine());
    }
    
    public bool Accept(CharacterState_Decoparts_DeptFerris chara, out Vector3 waitPosition)
    { 
        // Refuses before the first pattern is picked and once every wait point of the current
        // pattern is taken. Otherwise the waiter count before the Add selects the point, so the
        // first waiter gets points[0].
        if ((currentWaitInfo == null) || (waitChara.Count >= currentWaitInfo.points.Length))
        {
            waitPosition = Vector3.zero;
            return false;
        }

        waitPosition = TransformPoint(currentWaitInfo.points[waitChara.Count]);

        waitChara.Add(chara);

		waitLimitTime = GameController.GetAfterTime(UnityEngine.Random.Range(minWaitTime, maxWaitTime));

        return true;
    }

    public void CancelGetOn(CharacterState_Decoparts_DeptFerris chara)
    {
        waitChara.Remove(chara);
    }

    public CharacterState_Decoparts_DeptFerris[] GetOtherWaitChara(CharacterState_Decoparts_DeptFerris chara)
    {
		return waitChara.Where(c => c != chara).ToArray();
    }

    /// <summary>
    /// A null gondola counts as able to get off. Otherwise the window is inclusive at both ends,
    /// 260 to 265 degrees by default.
    /// </summary>
    public bool EnabledGetOff(DeptFerrisGondola gondola)
    {
        if (gondola == null)
        {
            return true;
        }
        
        float angle = gondola.Angle;
        return minGetOffAngle <= angle && angle <= maxGetOffAngle;
    }

    /// <summary>
    /// Returns the first gondola in array order that is both empty and inside the boarding window.
    /// </summary>
    private DeptFerrisGondola _GetEmptyGondola()
    {
        foreach (DeptFerrisGondola gondola in gondolas)
        {
            if (!gondola.IsEmpty())
            {
                continue;
            }

            float angle = gondola.Angle;
            if (angle < minGetOnAngle || maxGetOnAngle < angle)
            {
                continue;
            }

            return gondola;
        }

        return null;
    }

    IEnumerator Routine()
    {
        while (true)
        {
            // 配置を受け付ける配置パターンを決める.
            int total = 0;
            foreach (WaitInfo waitInfo in waitInfos)
            {
                total += waitInfo.ratio;
            }
            // Weighted pick: with ratios 1 and 3 the total is 4, so random is 0 to 3. 0 selects
            // the first pattern; 1 to 3 become 0 to 2 after subtracting 1 and select the second.
            int random = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < waitInfos.Length; i++)
            {
                if (random < waitInfos[i].ratio)
                {
                    currentWaitInfo = waitInfos[i];
                    break;
                }
                random -= waitInfos[i].ratio;
            }

            acceptable = true;

            // Holds the group open until someone has arrived and then until the points are full or
            // the deadline passes.
            while ((waitChara.Count == 0) || (waitChara.Count < currentWaitInfo.points.Length && GameController.GetNowTime() < waitLimitTime))
            {
                yield return null;
            }

            acceptable = false;
            
            DeptFerrisGondola gondola = null;
			while( (gondola = _GetEmptyGondola()) == null && waitChara.Count > 0 )
			{
				// 誰かいるのに乗るゴンドラがない場合はゴンドラ空くまで待つ.
				yield return null;
			}

            if (waitChara.Count > 0)
            {
                int finishedGetOn = 0;
                gondola.SetGetOffLaps(_GetRandomLaps());
                foreach (CharacterState_Decoparts_DeptFerris chara in waitChara)
                {
                    // Each character calls back once boarding is done, and the wait below counts
                    // those callbacks against the group size.
                    chara.GetOn(gondola, () => finishedGetOn++);
                }
                while (finishedGetOn < waitChara.Count)
                {
                    yield return null;
                }
                
                waitChara.Clear();
            }
        }
    }

    public bool ExistGladChara
    {
        get;
        private set;
    }

    protected override void Update()
    {
        base.Update();
        // While the wheel is being moved it stops turning and is redrawn at its current angle.
        if (!objManager.IsFixed())
        {
            ExistGladChara = false;
            onChara = false;
            deptFerrisView.SetRotate(angle);
            return;
        }

        bool gladcharaPresence = false;
        foreach (DeptFerrisGondola gondola in gondolas)
        {
            gladcharaPresence |= gondola.ExistGladChara;
            if (gladcharaPresence)
            {
                break;
            }
        }
        ExistGladChara = gladcharaPresence;

        bool onCharaCheck = false;
        foreach (DeptFerrisGondola gondola in gondolas)
        {
            onCharaCheck |= gondola.OnChara;
            if (onCharaCheck)
            {
                break;
            }
        }
        onChara = onCharaCheck;

        // At 30 degrees per second the wheel makes one turn every 12 seconds.
        angle += angularSpeed * Time.deltaTime;
        angle %= 360f;

        deptFerrisView.SetRotate(angle);
    }

    public ExitInfo GetExitPoints(DeptFerrisGondola gondola)
    {
        // The angle is truncated to an int and matched against the inclusive ranges in array
        // order; null means no range fits.
        int angle = (int)gondola.Angle % 360;
        foreach (ExitInfo exitPoint in exitInfos)
        {
            if (exitPoint.minAngle <= angle && angle <= exitPoint.maxAngle)
            {
                return exitPoint;
            }
        }

        return null;
    }

    private int _GetRandomLaps()
    {
        int total = 0;
        foreach (int ratio in lapRatio)
        {
            total += ratio;
        }

        // With lapRatio 2 and 1, random values 0 and 1 give one lap and 2 gives two laps; the
        // result is the chosen index plus one.
        int random = UnityEngine.Random.Range(0, total);
        int i;
        for (i = 0; i < lapRatio.Length; i++)
        {
            if (random < lapRatio[i])
            {
                break;
            }
            random -= lapRatio[i];
        }

        return i + 1;
    }
}
