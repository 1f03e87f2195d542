/*
 * A large trampoline decoration whose slots are one bit each in used; simultaneousUse decides
 * whether one character or one per slot may be on it. IsUsable clones the slot's RoutineParam
 * template, fills in turn-adjusted points and converts its route to world space. Characters then
 * register routes through SetCurrentLastRoute, and the polling methods read their states. Finish
 * releases a slot and clears the list once every route has ended, and KillPlay resets everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToyTrampolinBig : DecopartsManager
{
    public enum ActionState
    {
        READY = 0,
        JUMPSTART,
        JUMPSTOP,
        END,
    }

    public enum ActionType
    {
        NONE = 0,
        GLAD,
        TURN
    }

    /// <summary>
    /// MemberwiseClone copies the vectors and numbers, while groundTarget stays a shared reference.
    /// </summary>
    [System.Serializable]
    public class ActionRoute:System.ICloneable
    {
        public GameObject groundTarget;
        public Vector3 point;
        public Vector3 jumpOffset;
        public ActionType type;
        public float animeTime;
        public bool end = false;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable()]
    public class RoutineParam : System.ICloneable
    {
        public ActionState cState;
        public ActionRoute[] route;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 middlePoint;
        public Vector3 turnPoint;
        public Vector3 jumpPoint;
        public int index;
        public int useFlag;
        public bool action = false;
        public bool jumping = false;

        /// <summary>
        /// ルート配列複製
        /// </summary>
        private static ActionRoute[] RoutesClone(ActionRoute[] routes)
        {
            ActionRoute[] cloneRoutes = new ActionRoute[routes.Length];
            for (int i = 0; i < cloneRoutes.Length; i++)
            {
                cloneRoutes[i] = (ActionRoute)routes[i].Clone();
            }
            return cloneRoutes;
        }

        public object Clone()
        {
            RoutineParam retRoute = (RoutineParam)this.MemberwiseClone();
            retRoute.route = RoutesClone(route);
            return retRoute;
        }
    }

	/// <summary>
	/// These arrays run in parallel, indexed by slot, and each, like m_Param, needs at least
	/// m_EntryPoints.Length elements.
	/// </summary>
	[SerializeField]protected Vector3[] m_EntryPoints;
	[SerializeField]protected Vector3[] m_MiddlePoints;
	[SerializeField]protected Vector3[] m_ActionPoints;
	[SerializeField]protected Vector3[] m_TurnPoints;
	[SerializeField]protected Vector3[] m_JumpPosition;

    [SerializeField()]
    private bool simultaneousUse = false;

	private int used;
    /// <summary>
    /// Seconds counted by GetLimitTimer; reset when every slot has registered, and by Finish and
    /// KillPlay.
    /// </summary>
    private float limitTime = 0;

	[SerializeField]			public GameObject[] m_TrampolinObjects;
	[SerializeField]			public float param1;
	[SerializeField]			public float param2;
	[SerializeField]			public float param3;
	[SerializeField]			public float param4;
	[SerializeField]			public float param5;
	[SerializeField]			public float param6;

    [SerializeField]            private RoutineParam[] m_Param;

    [SerializeField]            private List<RoutineParam> routeParam;
	[SerializeField]            private bool enableBaseRoute = false;
	[SerializeField]            private bool enableActionRoute = false;
    [SerializeField]            public CharacterState changeState = CharacterState.Decoparts_ToyTrampolinBig;
	[SerializeField]			public float m_StayAnimTime = .8f;	// 待機時間

    [SerializeField]
    private List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();

	public float JumpSpeed
	{
		get{ return jumpSpeed; }
	}
	[SerializeField] public float totalWaitTime = 7.0f;

	[SerializeField]
	private float m_MinTime = 10f;
	[SerializeField]
	private float m_MaxTime = 30f;
	[SerializeField]
	private float jumpSpeed = 7.2f;

	/// <summary>
	/// New entries are refused while it is true; this class only clears it.
	/// </summary>
	public bool Playing
	{
		set; get;
	}

	/// <summary>
	/// プレイングが終了したか
	/// </summary>
	public bool GetStateCount()
    {
        if (routeParam.Count != m_EntryPoints.Length)
        {
            return GetLimitTimer();
        }
        limitTime = 0f;
        for (int i = 0; i < routeParam.Count; i++)
        {
            if (routeParam[i] == null)
            {
                return false;
            }
            if (routeParam[i].action == true)
            {
                return true;
            }
        }
        return false;
    }

    private bool GetLimitTimer()
    {
        // The while returns on its first pass, so it acts as an if and adds one frame of time per
        // call.
        while (limitTime < totalWaitTime)
        {
            limitTime += Time.deltaTime;
            return false;
        }
        return true;
    }

	/// <summary>
	/// トランポリンの開始と終了を待機する時間を出力
	/// </summary>
    public float GetTotalTime()
    {
        return UnityEngine.Random.Range(m_MinTime, m_MaxTime);
    }

	public override Vector3[] GetEntryPoints(){ return RevisionTurn( m_EntryPoints ); }

	public override bool IsBusy(){ return used != 0; }
	public override bool IsAllBusy()
    {
        // With 3 entry points and simultaneous use, all are busy when used equals 0b111 (7).
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << m_EntryPoints.Length) - 1));
	}
	public override bool IsPlayingAnimation(){ return ( simultaneousUse == false ? IsBusy() : IsAllBusy() ); }
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            return (((1 << entryPointIndex) & used) != 0);
        }
        return IsBusy();
    }
	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="pIndex"></param>
	public void Finish( int pIndex )
    {
		// The list is cleared only once every registered route has reached END; the slot is
		// released either way, and exclusive use zeroes the whole mask.
		if(routeParam.Count > 0 && AllStateEnd())
        {
            routeParam.Clear();
            Playing = false;
        }
        limitTime = 0;
        used = simultaneousUse ? ( used & ~( 1 << pIndex ) ) : 0;
	}

    public void KillPlay()
    {
        routeParam.Clear();
        used = 0;
        limitTime = 0;
		Playing = false;
        ResetScale();
    }

	protected override void Awake()
	{
		base.Awake();
        routeParam = new List<RoutineParam>();
		used = 0;
        limitTime = 0;
	}

    public void ResetScale()
    {
        // Every element must be non-null.
        for (int i = 0; i < m_TrampolinObjects.Length; i++)
        {
            m_TrampolinObjects[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 状態の検査
    /// </summary>
    public bool GetStateJumpStart()
    {
        // An empty list counts as all at JUMPSTART, since 0 equals 0; the same holds for
        // AllStateEnd, which Finish guards with Count > 0.
        int addStateCount = 0;
        for (int i = 0; i < routeParam.Count; i++)
        {
            if(routeParam[i].cState == ActionState.JUMPSTART)
            {
                addStateCount++;
            }
        }
        return (addStateCount == routeParam.Count);
    }

    private bool AllStateEnd()
    {
        int addStateCount = 0;
        for (int i = 0; i < routeParam.Count; i++)
        {
            if (routeParam[i].cState == ActionState.END)
            {
                addStateCount++;
            }
        }
        return (addStateCount == routeParam.Count);
    }

	protected override Param IsUsable( Character chara )
    {
		// Playing blocks entry even when slots are free.
		if( IsAllBusy() || Playing ) { return null; }
		Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < m_EntryPoints.Length; i++ )
        {
			Vector3 entryPos = RevisionTurn( m_EntryPoints[i] );
			int useFlag = ( 1 << i );
			if( ( useFlag & used ) != 0 ) { continue;/* すでに使われてる */}
			// The distance here is full 3D, unlike the X/Y check in ToyTrain.
			float sqrMag = ( entryPos - diff ).sqrMagnitude;
			if( sqrMag > ENTRY_DISTANCE_LIMIT_SQR ) { continue; }
			used |= useFlag;
            RoutineParam prm = ( RoutineParam )m_Param[ i ].Clone();
            prm.entryPoint = RevisionTurn( m_EntryPoints[ i ] );
            prm.turnPoint = RevisionTurn( m_TurnPoints[ i ] );
            prm.middlePoint = RevisionTurn( m_MiddlePoints[ i ] );
            prm.actionPoint = RevisionTurn( m_ActionPoints[ i ] );
            prm.jumpPoint = RevisionTurn( m_JumpPosition[ i ] );
            prm.index = i;
            prm.useFlag = useFlag;
            // ワールド座標に
            NormalizeRoutes( prm.route );
			return CreateParam( changeState, prm );
		}
		return null;
	}

	/// <summary>
	/// Converts the points in place, so it must only receive a cloned array.
	/// </summary>
	private void NormalizeRoutes( ActionRoute[] routes )
    {
		for( int i = 0; i < routes.Length; i++ ) {
			routes[ i ].point = TransformPoint( routes[ i ].point );
		}
	}
    /// <summary>
    /// 今必要なルート(トランポリンでのジャンプなど)を入力
    /// </summary>
    public void SetCurrentLastRoute(RoutineParam route, int index)
    {
        routeParam.Add(route);
    }

	public void PlayTrampolinAnimation( int pIndex )
    {
	}

    /// <summary>
    /// ジャンプなどを行う時の音などのSE再生
    /// </summary>
    public void PlayActionSound()
    {
        if( 0 < m_ActionSE.Count )
        {
            // The int Random.Range excludes Count, so any listed sound can be picked.
            SoundManager.GetInstance().Play( m_ActionSE[ Random.Range( 0, m_ActionSE.Count ) ], -1 );
        }
    }
}
