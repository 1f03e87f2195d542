/*
 * Runs a circus tightrope prop that admits characters at several entry points, each claiming one
 * bit of a shared `used` mask. `IsUsable` clones the per-entry `RoutineParam` template, converts
 * its route points to world space and hands it to a character state. Those routines are gathered
 * in `m_HasRoute`, and the state queries over that list decide when the cycle act may start and
 * when it has ended. `Finish` and `KillPlay` release the bits and reset the ropes, the bar, the
 * cycle sprites and the wait timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CircusTightRope : DecopartsManager {

    public CharacterState changeState = CharacterState.Decoparts_CircusTightRope;
    public Vector3 BaseOffset = new Vector3(0f, 0f, 0.012f);
    public Vector3 SitdownOffset;
    public Vector3 CycleOffset;
    public float jumpSpeed = 7.2f;
	public float waitTimeOnTop = 0.5f;

    public float minPlayTime = 10.0f;
    public float maxPlayTime = 20.0f;
    public float tumblePercent = 20.0f;
    public string AnimeName = "CIRCUSTIGHTROPE_CYCLE";

    public Vector3[] cycleRoute = {
             new Vector3 (-0.85f, 3.6f, -0.02f),
             new Vector3 (-0.85f, 3.6f, -0.02f),
             new Vector3 (-0.85f, 3.6f, -0.02f),
             new Vector3 (-0.85f, 3.6f, -0.02f),
             new Vector3 (-0.85f, 3.6f, -0.02f)
        };

    //サーカス
    public enum ActionState : int {
        /// <summary>
        /// Per-character progress through the act; `GetStateCycleStart` counts CYCLEMOVE and
        /// VISITOR entries, and `GetAllEndedRoute` counts CYCLEEND and VISITOR entries.
        /// </summary>
        ROUTE = 0,
        CYCLESTART,
        CYCLEMOVE,
        CYCLESTOP,
        CYCLEEND,
        VISITOR,
    }

    public enum ActionType : int {
        RUN = 0,
        JUMP,
        CYCLE,
        ACTION
    }

    public enum CharacterType : int {
        ACTOR = 0,
        WAITVISITOR,
        END,
    }

    [System.Serializable]
    public class Route : System.ICloneable {
        /// <summary>
        /// One waypoint of a routine; `point` is given in local prop space and is rewritten to
        /// world space on the clone made in `IsUsable`.
        /// </summary>
        public ActionType type;
        public Vector3 point;
        public bool IsSetFront;
        public bool end;

        public bool canTihgtRope;
        public bool canTumble;
        public bool cycleTurn;
        public bool barHidden;
        public bool ropeReset;
        public float cycleSpeed = 2;
        public float runningSpeed = 1f;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    [System.Serializable]
    public class RoutineParam : System.ICloneable {
        /// <summary>
        /// Per-character routine built from the `m_param` template of the chosen entry point.
        /// </summary>
        public CharacterType Ctype;
        public ActionState State;
        public Route[] routes;
        public Route[] slides;

        public Vector3[] cyclePoints;
        public Vector3 entryPoint;
        public Vector3 tumblePoint;
        public Vector3 visitPoint;
        public int index;
        public int useFlag;
		public bool ready;
        /// <summary>
        /// Calls `Clone` on each element, so the array and each element must be non-null.
        /// </summary>
        static Route[] RoutesClone(Route[] routes)
        {
            Route[] clone = new Route[routes.Length];
            for (int i = 0; i < clone.Length; ++i)
            {
                clone[i] = (Route)routes[i].Clone();
            }
            return clone;
        }
        public object Clone()
        {
            // `MemberwiseClone` copies the fields shallowly, so `cyclePoints` is still the same
            // array afterwards; only `routes` and `slides` are replaced with element-by-element
            // copies, so normalizing them leaves the serialized template untouched.
            RoutineParam param = (RoutineParam)MemberwiseClone();
            param.routes = RoutesClone(routes);
            param.slides = RoutesClone(slides);
            return param;
        } 
    }

    /// <summary>
    /// Templates indexed by entry point; `m_TumblePoints`, `m_VisitPoints` and `m_Ctype` are read
    /// with the same index, so each needs at least as many entries as `m_EntryPoints`.
    /// </summary>
    public RoutineParam[] m_param;

    public Animation GetAnimeComponent;

	[SerializeField]
	Vector3[] m_EntryPoints;

	[SerializeField]
	Vector3[] m_TumblePoints;

	[SerializeField]
	Vector3[] m_VisitPoints;

	[SerializeField]
	CharacterType[] m_Ctype;

    [SerializeField]
    exSpriteAnimation m_Anime;

    [SerializeField]
    exSprite[] m_CycleList;

    [SerializeField]
    private GameObject[] m_RopeList;
    
    [SerializeField]
    private GameObject m_Bar;

    [SerializeField]
    private float m_PlayingTime;

    [SerializeField]
    private bool simultaneousUse;

    [SerializeField]
    private float minTumbleTime = 2.0f;
    [SerializeField]
    private float maxTumbleTime = 8.0f;

    [SerializeField]
    private float waitTime = 10.0f;
    private float limitTime;
    [SerializeField]
    private int maxCharacterCount = 3;
    private Color transparent = new Color(1, 1, 1, 0);

    /// <summary>
    /// Bit i is set while entry point i is occupied: `IsUsable` sets it and `Finish` clears it
    /// through the routine's `useFlag`.
    /// </summary>
    private int used;
    public bool Playing
    {
        get;
        set;
    }

    public Character ActorChara {
        get;
        set;
    }

    public float PlayingTime {
        get { 
			return m_PlayingTime; 
		}
    }

    [SerializeField]
    List<RoutineParam> m_HasRoute;

    public List<RoutineParam> HasRoute {
        get { return m_HasRoute; }
    }

    public void AddHasRoute(RoutineParam pRoute)
    {
        m_HasRoute.Add(pRoute);
    }

    /// <summary>
    /// While fewer than `maxCharacterCount` routines are registered, this returns the wait-timer
    /// result, which turns true once `waitTime` seconds of calls have accumulated. When the list is
    /// full it resets the timer and scans in order: a null entry met before any ready one gives
    /// false, and the first ready one gives true.
    /// </summary>
    public bool CanReadyCycleRoute()
    {
        if (m_HasRoute.Count != maxCharacterCount)
        {
            return _GetLimitTimer();
        }
        else limitTime = 0;
        for (int i = 0; i < m_HasRoute.Count; i++)
        {
            if (m_HasRoute[i] == null) return false;
            if (m_HasRoute[i].ready) return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one frame's `deltaTime` per call and returns false until `limitTime` reaches
    /// `waitTime`; with `waitTime` 10 and 60 fps, that is about 600 calls.
    /// </summary>
    bool _GetLimitTimer()
    {
        while (limitTime < waitTime)
        {
            limitTime += Time.deltaTime;
            return false;
        }
        return true;
    }

    /// <summary>
    /// An empty list gives true, since 0 equals 0.
    /// </summary>
    public bool GetAllEndedRoute()
    {
        int endCount = 0;
        for (int i = 0; i < m_HasRoute.Count; i++)
        {
            if (m_HasRoute[i].State == ActionState.CYCLEEND || m_HasRoute[i].State == ActionState.VISITOR) endCount++;
        }
        return (endCount == m_HasRoute.Count);
    }

    /// <summary>
    /// Also true for an empty list, since 0 equals 0.
    /// </summary>
    public bool GetStateCycleStart()
    {
        int count = 0;
        for (int i = 0; i < m_HasRoute.Count; i++)
        {
            if (m_HasRoute[i].State == ActionState.CYCLEMOVE ||
                m_HasRoute[i].State == ActionState.VISITOR) count++;
        }
        return (count == m_HasRoute.Count);
    }

    public Transform CycleTransform {
        get { return m_CycleList[0].transform; }
    }

    public int MaxCharacterCount {
        get { return maxCharacterCount; }
    }

    public exSprite[] CycleList {
        get { return m_CycleList; }
    }
    public void SetNull() {
        ActorChara = null;
    }
    public void VisibleBar(bool visible)
    {
        m_Bar.SetActive(visible);
    }

    public void PlayCycleAnime()
    {
        if(GetAnimeComponent != null ) {
        }
    }

    public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_EntryPoints );
    }

    public override bool IsBusy() {
        return (used != 0);
    }

    public override bool IsAllBusy() {
        // When `Playing` is set, the prop is always all-busy. In simultaneous mode every entry bit
        // must be set, so with 3 entry points `used` must equal (1<<3)-1 = 7. Otherwise any
        // occupied entry counts as all-busy.
        return (Playing) ? true : simultaneousUse ? (used == (1 << m_EntryPoints.Length) - 1) : ((used != 0) ? true : false);
    }

    public override bool IsPlayingAnimation() {
        return simultaneousUse ? (IsAllBusy()) : (IsBusy());
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // In simultaneous mode only the bit for this entry is tested; otherwise any use makes
        // every entry busy.
        return simultaneousUse ? ((1 << entryPointIndex & used) != 0) : (used != 0);
    }

    /// <summary>
    /// `pFlag` is the routine's `useFlag`. Only the character with index 0 ends the whole act by
    /// clearing `Playing` and the route list.
    /// </summary>
    public void Finish(int pFlag,int pIndex)
    {
        used &= ~pFlag;
        _InitRope();
        limitTime = 0;
        CycleAnime(false);
        VisibleBar(false);
        if(pIndex == 0)
        {
            Playing = false;
            m_HasRoute.Clear();
        }
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
        Playing = false;
        limitTime = 0;
        VisibleBar(Playing);
        m_HasRoute = new List<RoutineParam>();
        
    }

    public void KillPlay()
    {
        CycleAnime(false);
        _InitRope();
        _InitCycleList();
        Playing = false;
        limitTime = 0;
        m_HasRoute.Clear();
    }

    /// <summary>
    /// Leaves only the first rope visible, which is the rope's starting look.
    /// </summary>
    void _InitRope()
    {
        for (int i = 0; i < m_RopeList.Length; i++)
        {
            m_RopeList[i].SetActive(i == 0 ? true : false);
        }
    }

    void _InitCycleList()
    {
        foreach(exSprite i in CycleList)
        {
            i.color = transparent;
            i.enabled = false;
        }
        CycleTransform.localPosition = RevisionTurn(CycleInitPosition);
    }

    /// <summary>
    /// The clip name is taken from the game object's name, so the `exSpriteAnimation` needs a clip
    /// with that name.
    /// </summary>
    public void CycleAnime(bool playing)
    {
       
        m_Anime.enabled = (playing) ? (true) : (false);
        m_Anime.playAutomatically = (playing) ? (true) : (false);
        if (playing)
        {
            m_Anime.Play(gameObject.name.ToString());
        }else
        {
            m_Anime.Stop();
        }
    }  

    /// <summary>
    /// Without `reset`, this hides rope pIndex-1 and shows rope pIndex, so it expects pIndex of at
    /// least 1. An index past the list is ignored.
    /// </summary>
    public void SetRope(int pIndex, bool reset = false)
    {
        if (!reset)
        {
            if (pIndex < m_RopeList.Length)
            {
                m_RopeList[pIndex - 1].SetActive(false);
                m_RopeList[pIndex].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < m_RopeList.Length; i++)
            {
                m_RopeList[i].SetActive(i == 0);
            }
        }
    }

    public bool CanTumble()
    {
        // The int overload returns 0..99, so with `tumblePercent` 20 the values 0..19 pass, giving
        // 20 of 100 outcomes.
        return (Random.Range(0, 100) < tumblePercent);
    }

    public void VisibleAnimeCycle(bool visible = false)
    {
        for(int i = 0; i < m_CycleList.Length; i++)
        {
            m_CycleList[i].color = (!visible) ? transparent:Color.white;
            m_CycleList[i].enabled = visible;
        }
    }

    void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; ++i)
        {
            routes[i].point = TransformPoint(routes[i].point);
        }
    }

    /// <summary>
    /// Claims the first free entry point within `ENTRY_DISTANCE_LIMIT_SQR` of the character,
    /// measured in the prop's local offset space. It returns null when the prop is busy or playing,
    /// or when no entry is free and close enough.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara) {
        if(IsAllBusy() || Playing) {
            return null;
        }
        Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;
        for ( int i=0; i<m_EntryPoints.Length; ++i ) {
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[ i ] );
            int useFlag = 1 << i;
            if( (useFlag & used) != 0 ) {
                continue;
            }
            if( (entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
                continue;
            }
            used |= useFlag;

            // The act length is redrawn on every admission, so the last admitted character sets
            // `PlayingTime`.
            m_PlayingTime = Random.Range(minTumbleTime, maxTumbleTime);

            RoutineParam param = (RoutineParam)m_param[i].Clone();
			param.entryPoint = RevisionTurn( m_EntryPoints[i] );
            param.tumblePoint = RevisionTurn(m_TumblePoints[i]);
            param.visitPoint = RevisionTurn(m_VisitPoints[i]);
            param.Ctype = m_Ctype[i];
            param.useFlag = useFlag;
            param.index = i;
            //独自計算方式
            if (param.Ctype == CharacterType.ACTOR)
            {
                param.cyclePoints = cycleRoute;
                // Only the actor's character is remembered; `SetNull` clears it.
                ActorChara = chara;
            }

            param.State = ActionState.ROUTE;

			// The points are converted on the clone, which stays unchanged in the serialized
			// `m_param` array.
			_NormalizeRoutes( param.routes );
            _NormalizeRoutes(param.slides);
			return CreateParam( changeState, param );
        }
        return null;
    }

    [SerializeField] bool enableBaseRoute = false;

	[SerializeField] bool enableRouteEdit = false;

    [SerializeField] bool enableCycleEdit = false;

    [SerializeField] bool enableSlideEdit = false;

    [SerializeField]
    public Vector3 CycleInitPosition = new Vector3(-1.2f, 4.8f, -0.04f);
}
