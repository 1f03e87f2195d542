/*
 * Runs a cloud-house prop whose single entry point admits characters either to enter the house or
 * to ride it. Separate counters cap the number entering and riding. `IsUsable` picks the action at
 * random, builds a `RoutineParam` from the serialized settings and returns the matching character
 * state; `Finish` and `FinishRiding` undo the counts. A counted door-open request, driven by
 * `OpenDoor` and `CloseDoor`, fades a sprite between its default colour and a transparent copy in
 * `Update`. Tap and house animations are suppressed while a clip is playing or while lock requests
 * are outstanding.
 */
using UnityEngine;
public class CloudHouse : DecopartsManager {

    [SerializeField]
    Vector3 m_EntryPoint;

    [SerializeField]
    Vector3 m_ThresholdPoint;
    
    [SerializeField]
    float m_StayAnimTime = 0.8f;

    [SerializeField]
    float m_JumpSpeed = 0.8f;
    [SerializeField]
    float m_JumpHeight = 0.8f;

    [SerializeField]
    Vector3 m_LandingPoint;

    [SerializeField]
    Vector3 m_JumpPoint;

    [SerializeField]
    Vector3[] m_StayPoints;

    [SerializeField]
    Vector3[] m_Stairs;

    [SerializeField]
    int m_MaxEnteringCount = 2;
    [SerializeField]
    int m_MinStayCount = 3;
    [SerializeField]
    int m_MaxStayCount = 4;

    [SerializeField]
    GameObject m_CloseDoorObject;

    [SerializeField]
    float m_ExitRoomInterval = 1.0f;

    [SerializeField]
    int m_enterProbability = 50;

    [SerializeField]
    float m_LookAroundMinTime = 1.5f;
    [SerializeField]
    float m_LookAroundMaxTime = 5.0f;

    [SerializeField]
    float m_SitParsent = 0.5f;
    [SerializeField]
    float m_MinSitTime = 5.0f;

    [SerializeField]
    Vector3 m_StepPoint;
    [SerializeField]
    Vector3 m_SitPoint;
    [SerializeField]
    float m_MaxSitTime;


    [SerializeField]
    private float m_param1;
    [SerializeField]
    private float m_param2;
    [SerializeField]
    private float m_param3;
    [SerializeField]
    private float m_param4;
    [SerializeField]
    private float m_param5;
    [SerializeField]
    private float m_param6;
    [SerializeField]
    int m_MaxRidingCount = 1;
    
    [SerializeField]
    exSprite invisiableSprite;
    public float Param1
    {
        get { return m_param1; }
    }
    public float Param2
    {
        get { return m_param2; }
    }
    public float Param3
    {
        get { return m_param3; }
    }
    public float Param4
    {
        get { return m_param4; }
    }
    public float Param5
    {
        get { return m_param5; }
    }
    public float Param6
    {
        get { return m_param6; }
    }

    Animation animation;
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public float  stayAnimTime;
        public float  jumpSpeed;
        public float  jumpHeight;
        public int    minStayCount;
        public int    maxStayCount;
        public Vector3 stepPoint;
        public Vector3 sitPoint;

        public float lookAroundMinTime;
        public float lookAroundMaxTime;

        public float sitParsent;
        public float minSitTime;
        public float maxSitTime; 
    }

    /// <summary>
    /// Door-open and lock requests are counters, so each `true` request needs a matching `false`
    /// one.
    /// </summary>
    int m_OpenDoorRequestCount = 0;
    public bool Jumping=false;
    int m_EnteringCount = 0;

    int m_RidingCount = 0;

    enum VisiableState
    {
        Visiable,
        Invisiable,
    }
    VisiableState state=VisiableState.Visiable;
    int m_LockRequestCount = 0;
    Color defaultColor;
    Color targetColor;
    /// <summary>
    /// This is the blend factor for `invisiableSprite`: 1 gives the default colour and 0 gives the
    /// transparent copy. `Update` only advances it while it is within 0..1.
    /// </summary>
    public float time = 0;
    float m_LastExitTime = 0;
    private enum ActionType {
        ENTER,
        RIDE,
        NONE,
    }
    /// <summary>
    /// Finds the first `Animation` in the children on first use and caches it for later calls.
    /// </summary>
    public Animation m_Animation
    {
        get
        {
            if (animation != null) return animation;
            animation = GetComponentInChildren<Animation>();
            return animation;
        }
    }
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn( new Vector3[] { m_EntryPoint } );
    }

    public override bool IsBusy() {
        return m_EnteringCount > 0 || m_RidingCount > 0;
    }

    /// <summary>
    /// This needs both counters at their caps. If only one side is full, `IsUsable` still runs and
    /// `SelectActionType` picks the other side.
    /// </summary>
    public override bool IsAllBusy() {
        return m_EnteringCount >= m_MaxEnteringCount && m_RidingCount >= m_MaxRidingCount;
    }

    public override bool IsBusyByEntryPoint( int i ) {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// Undoes the count added by `IsUsable` for an entering character; a riding character must call
    /// `FinishRiding` instead.
    /// </summary>
    public void Finish() {
        --m_EnteringCount;
    }

    public void FinishRiding()
    {
        --m_RidingCount;
    }

    protected override void Awake() {
        base.Awake();
        m_EnteringCount = 0;
        m_RidingCount = 0;
        time = 0;
        {
            var rend = this.invisiableSprite;
            state = VisiableState.Visiable;
            var col = rend.color;
            defaultColor = col;
            // The target keeps the default RGB with alpha set to zero, so fading only changes
            // transparency.
            col.a =
                col.a * 0;
            targetColor = col;
        }
    }

    public Vector3[] getStairsPos()
    {
        Vector3[] pos = new Vector3[m_Stairs.Length];
        for(int i=0; i < pos.Length; i++)
        {
            pos[i] = TransformPoint(m_Stairs[i]);
        }

        return pos;
    }

    //着陸地点取得
    public Vector3 getLandingPosition()
    {
        return TransformPoint( m_LandingPoint );
    }

    //ジャンプ地点取得
    public Vector3 getJumpPosition()
    {
        return TransformPoint( m_JumpPoint );
    }

    protected override DecopartsManager.Param IsUsable( Character chara ) {
        if( IsAllBusy() ) {
            return null;
        }

        Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;

		Vector3 entryPoint = RevisionTurn( m_EntryPoint );
        // The distance test doesn't depend on i, so a far character leaves at once; an entrant's
        // stay point is chosen by the entering count, so m_StayPoints needs m_MaxEnteringCount entries.
        for( int i=0; i<m_MaxEnteringCount; ++i ) {
            if( (entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
                return null;
            }

            ActionType type = SelectActionType();
            if (type == ActionType.ENTER )
            {
                m_EnteringCount++;
            }else if(type == ActionType.RIDE)
            {
                m_RidingCount++;
            }else
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn( m_ThresholdPoint );
			// An entrant takes the stay slot matching its new count, so the first entrant uses
			// slot 0 and the second uses slot 1. A rider uses the loop index instead.
			param.stayPoint = RevisionTurn( m_StayPoints[ type == ActionType.ENTER ? m_EnteringCount - 1 : i ] );
            param.stayAnimTime = m_StayAnimTime;
            param.jumpSpeed = m_JumpSpeed;
            param.jumpHeight = m_JumpHeight;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            param.stepPoint = RevisionTurn(m_StepPoint);
            param.sitPoint = RevisionTurn(m_SitPoint);
            param.lookAroundMinTime = m_LookAroundMinTime;
            param.lookAroundMaxTime = m_LookAroundMaxTime;

            param.sitParsent = m_SitParsent;
            param.minSitTime = m_MinSitTime;
            param.maxSitTime = m_MaxSitTime;
            return CreateParam( ChangeState( type ), param );
        }
        return null;
    }

    public void RequestLockAnimation( bool isLock ) {
        if( isLock ) {
            ++m_LockRequestCount;
        } else {
            --m_LockRequestCount;
        }
    }

    /// <summary>
    /// Starting at 1 with state Invisiable, `Update` lowers `time` by about 0.1 per frame, so the
    /// sprite reaches transparent in roughly ten frames.
    /// </summary>
    public void OpenDoor()
    {
        state = VisiableState.Invisiable;
        time = 1.0f;
    }

    /// <summary>
    /// This is ignored while any open request is outstanding. Otherwise `time` is restarted at 0
    /// and `Update` raises it back to the default colour.
    /// </summary>
    public void CloseDoor()
    {
        if ( m_OpenDoorRequestCount == 0)
        {
            state = VisiableState.Visiable;
            time = 0;
        }
    }
    public void RequestOpenDoor( bool open ) {
        if( open ) {
            ++m_OpenDoorRequestCount;
        } else {
            --m_OpenDoorRequestCount;
        }
    }
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
    }
    /// <summary>
    /// This rate-limits exits: it returns true at most once per `m_ExitRoomInterval` seconds, and
    /// only a successful call stamps the time.
    /// </summary>
    public bool CanExitRoom()
    {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    private const string TAP_ANIMATION = "DecopartsTap";
	private const string TAP_ANIMATION2 = "DecopartsTap2";
    private const string HOUSE_ANIMATION = "DecoTreeHouse3";

    public void PlayTapAnimation() {
        if( IsAnimating() || IsLockingAnimation() ) {
            return;
        }
        if( m_Animation.GetClip( TAP_ANIMATION ) != null ) {
            m_Animation.Play( TAP_ANIMATION );
        }
		// With Unity's default play mode, a second `Play` stops the first clip in the same layer,
		// so when both clips exist the second one plays.
		if (m_Animation.GetClip(TAP_ANIMATION2) != null)
		{
			m_Animation.Play(TAP_ANIMATION2);
		}
    }

	public bool IsAnimating() {
		// A destroyed Unity object compares equal to null, so this reports busy, and the animation
		// callers then skip their work.
		if (this == null) return true;
        return m_Animation.isPlaying;
    }

    private bool IsLockingAnimation() {
        return m_LockRequestCount > 0;
    }
    
    private ActionType SelectActionType() {
        
        // Both arguments are ints, so this yields a whole number from 0 to 99.
        float random = Random.Range(0, 100);
        //もし入室していない場合は入る
        ActionType type;
        // An empty house always gets an entrant; otherwise m_enterProbability percent, while
        // below m_MaxEnteringCount.
        if (m_EnteringCount == 0 || (random < m_enterProbability && m_EnteringCount < m_MaxEnteringCount))
        {
            // For example, with `m_enterProbability` 50, one entrant and a cap of 2, a roll of 30
            // picks ENTER. A roll of 70 picks RIDE if a riding slot is free, and otherwise ENTER
            // while room remains.
            type = ActionType.ENTER;
        }else
        if (m_RidingCount < m_MaxRidingCount) {
            type = ActionType.RIDE;
        }else
        if (m_EnteringCount < m_MaxEnteringCount)
        {
            type = ActionType.ENTER;
        }else
        {
            type = ActionType.NONE;
        }

        return type;
    }

    private CharacterState ChangeState(ActionType type) {
        // Every type other than ENTER, including NONE, maps to the riding state.
        if (type == ActionType.ENTER) return CharacterState.Decoparts_EnterCloudHouse;
        return CharacterState.Decoparts_RideCloudHouse;
    }

	void _SetDefaultColor()
	{
		var renderer = this.invisiableSprite;
		renderer.color = defaultColor;
	}
	void _SetColor( float a )
	{
		var rend = this.invisiableSprite;
		rend.color = Color.Lerp (targetColor, defaultColor, a);
	}

	protected override void Update()
	{
		base.Update ();
        // While the prop is not fixed in place, the sprite is forced back to its default colour
        // and the fade is paused.
        if (!objManager.IsFixed())
        {
            _SetDefaultColor();
            state = VisiableState.Visiable;
            return;
        }
        float delta = Time.deltaTime;  

        if (time > 1.0f || time < 0.0f)
            return;

        // The step is a fixed 0.1 plus a tiny frame-time term, so the fade speed depends mostly on
        // the frame rate.
        if (state == VisiableState.Invisiable)
            time -= 0.1f + delta / 100;
        else
            time += 0.1f + delta / 100;
        time = Mathf.Clamp01( time );
        _SetColor( time );
	}
    /// <summary>
    /// The house animation only plays while someone is inside or riding and no clip or lock is
    /// active.
    /// </summary>
    public void PlayAnimation() {
        if (IsBusy() && !IsAnimating() && !IsLockingAnimation())
        {
            m_Animation.Play(HOUSE_ANIMATION);
        }
    }
}
