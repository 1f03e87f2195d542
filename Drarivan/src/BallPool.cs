/*
 * Admits characters into a ball pool decoration, up to m_MaxEnteringCount at once. IsUsable admits
 * a nearby character by incrementing m_EnteringCount, randomly picks a dive or a jump routine, and
 * returns a RoutineParam with mirrored points and timings. Finish must be called once for each
 * admitted character to free its slot. The busy queries are derived from that counter, while
 * IsAnimating and PlaySE report the pool's animation and play its sound.
 */
#pragma warning disable 0067
using UnityEngine;

public class BallPool : DecopartsManager
{
	/// <summary>
	/// Filled by IsUsable: only the fields of the chosen ActionType and the shared points are set,
	/// and the others stay at zero or null.
	/// </summary>
	public class RoutineParam
	{
		public Vector3    entryPoint;
		public Vector3    jumpPoint;
		public Vector3    stayPoint;
		public Vector3    exitPoint;
		public float      thresholdPointReachTime;
		public float      sitTime;
		public float      stayPointReachTime;
		public float      stayAnimTime;
		public GameObject particle;
		public Vector3    particlePoint;
		public Vector3    jumpPointHigh;
		public int        jumpCountMax;
		public int        jumpCountMin;
		public int        termCountMin;
		public int        termCountMax;
		public float      actionStartTiming;
		public float      action2StartTiming;
		public float      diveJumpHeight;
		public Vector3    diveLandingOffset;
		public ActionType actionType;
		public float      actionTime;
		public Vector3    actionPoint;
		public float      situpTime;
		public float      minSitTime;
		public float      maxSitTime;
	}

	public enum ActionType
	{
		Jump,
		Dive,
	}

	public override Vector3[] GetEntryPoints()
	{
		// The single entry point, mirrored for the turned state.
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}

	public    override bool IsBusy()                 { return m_EnteringCount > 0; }
	/// <summary>
	/// With m_MaxEnteringCount 1, one admitted character makes the pool both busy and all busy.
	/// </summary>
	public    override bool IsAllBusy()              { return m_EnteringCount >= m_MaxEnteringCount;}
	/// <summary>
	/// The index is ignored because every character uses the same entry point.
	/// </summary>
	public    override bool IsBusyByEntryPoint( int i ){ return IsAllBusy();}

	public    override bool IsPlayingAnimation()     { return IsAllBusy();}

	// BallPool内での処理が終わったことを通知します
	public void Finish(){
		// Balances the increment in IsUsable; calling it more often than characters were admitted
		// drives the count below zero.
		m_EnteringCount--;
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_JumpPoint;
	[SerializeField] private Vector3 m_ExitPoint;

	[SerializeField] private float   m_ThresholdPointReachTime = 0.05f;
	[SerializeField] private float   m_SitTime = 0.05f;
	[SerializeField] private int     m_MaxEnteringCount      = 1;

	[SerializeField] private GameObject m_BallParticle = null;
	[SerializeField] private Vector3    m_ParticlePoint;
	[SerializeField] private Vector3    m_JumpPositionHigh;
	[SerializeField] private int        m_JumpCountMAX = 3;
	[SerializeField] private int        m_JumpCountMIN = 3;
	[SerializeField] private int        m_TermCountMIN = 1;
	[SerializeField] private int        m_TermCountMAX = 4;

	/// <summary>
	/// Percent chance of a dive: 0 never dives, and values above 100 always dive.
	/// </summary>
	[SerializeField]                     private float diveParsent;
	[SerializeField]                     private float diveTime;
	[SerializeField]                     private float diveStartTiming;
	[SerializeField]                     private float diveJumpHeight;
	[SerializeField]                     private float diveAnimeSwitchTiming;
	[SerializeField]                     private float diveSitupTime;
	[SerializeField]                     private Vector3 diveLandingOffset;
	[SerializeField]                     public Vector3 divePoint;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PlasticPool;	// 状態

	[SerializeField]
	private float minSitTime = 5.0f;                // 給仕中の最小値
	[SerializeField]
	private float maxSitTime = 10.0f;               // 給仕中の最大値

	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

	protected override Param IsUsable( Character chara )
	{
		// Full pools admit no one.
		if( IsAllBusy() ) return null;

		// Character position relative to the pool, compared with the mirrored entry point.
		var offset   = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn( m_EntryPoint );

		// A maximum of zero or less admits no one.
		if( 0 < m_MaxEnteringCount )
		{
			// Characters farther than the squared limit from the entry point are turned away.
			if( (entryPoint - offset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) return null;

			// Counted before the routine starts, so Finish must follow even if the routine ends
			// early.
			++m_EnteringCount;

			// With diveParsent 30, a roll in [0, 100) below 30 picks the dive, about three times
			// in ten.
			var isDive = UnityEngine.Random.Range(0f, 100f) < diveParsent;

			var param = new RoutineParam{
				entryPoint              = entryPoint,
				jumpPoint               = RevisionTurn( m_JumpPoint ),
				exitPoint               = RevisionTurn( m_ExitPoint ),
			};

			if(isDive) {
				param.actionStartTiming     = diveStartTiming;
				param.actionTime            = diveTime;
				param.actionPoint           = RevisionTurn( divePoint );
				param.situpTime           = diveSitupTime;
				param.action2StartTiming    = diveAnimeSwitchTiming;
				param.diveJumpHeight        = diveJumpHeight;
				param.diveLandingOffset     = diveLandingOffset;
				param.minSitTime            = minSitTime;
				param.maxSitTime            = maxSitTime;
				param.particle              = m_BallParticle;
				param.particlePoint         = m_ParticlePoint;
				param.actionType = ActionType.Dive;
			} else {
				param.thresholdPointReachTime = m_ThresholdPointReachTime;
				param.sitTime                 = m_SitTime;
				param.particle                = m_BallParticle;
				param.particlePoint           = m_ParticlePoint;
				param.jumpPointHigh           = m_JumpPositionHigh;
				param.jumpCountMax            = m_JumpCountMAX;
				param.jumpCountMin            = m_JumpCountMIN;
				param.termCountMax            = m_TermCountMAX;
				param.termCountMin            = m_TermCountMIN;
				param.actionType = ActionType.Jump;
			}

			// The built RoutineParam goes into CreateParam together with changeState.
			return CreateParam( changeState, param );
		}

		return null;
	}

	protected override void Awake()
	{
		base.Awake();
		// Starts with no characters admitted.
		m_EnteringCount = 0;
	}

	/// <summary>
	/// ボールプールがアニメーションを再生中か
	/// </summary>
	public bool IsAnimating()
	{
		// Destroyed objects compare equal to null here, and they count as still animating, as does
		// a pool with no Animation component.
		if( this == null ) return true;
		var animation = GetComponent<Animation>();
		if( animation == null ) return true;
		return animation.isPlaying;
	}

	public void PlaySE()
	{
		// The sound plays only while the pool's renderer is visible to some camera.
		bool isVisible = GetComponent<Renderer>().isVisible;

		if( isVisible == true ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.BallPool,-1 );
		}
	}

}
