/*
 * Admits up to m_MaxEnteringCount characters to the pool through a single entry point. IsUsable
 * checks that the character stands near the turn-corrected entry point and counts it in
 * m_EnteringCount. It then gives the character's routine the jump, exit and ripple settings along
 * with the jump and term count ranges. Finish lowers the count again, and every busy query reads
 * that same counter.
 */
using UnityEngine;

//ビニールプール/PlasticPool  

public class PlasticPool : DecopartsManager
{
	[SerializeField]
	private Vector3	m_EntryPoint;				//入り位置
	[SerializeField]
	private Vector3	m_JumpPoint;				//ジャンプ位置
	[SerializeField]
	private Vector3	m_ExitPoint;				//出口位置
	[SerializeField]
	private GameObject	m_Ripple;					//波紋エフェクト
	[SerializeField]
	private Vector3		m_RipplePoint;			//波紋発生地点
	[SerializeField]
	private Vector3		m_RipplePoint1;			//波紋発生地点1
	[SerializeField]
	private Vector3		m_JumpPositionHigh;		//ジャンプ位置高度補正

	/// <summary>
	/// Characters currently in the pool; IsUsable raises it, Finish lowers it and Awake zeroes it.
	/// </summary>
	private int		m_EnteringCount;
	private int		m_LockRequestCount;
	private float	m_LastExitTime;

	[SerializeField]
	private float	m_ThresholdPointReachTime	= 0.05f;
	[SerializeField]
	private float	m_SitTime					= 0.05f;

	[SerializeField]
	private int	m_MaxEnteringCount	= 1;	//設置MAX数
	[SerializeField]
	private int m_JumpCountMAX			= 3;
	[SerializeField]
	private int m_JumpCountMIN			= 3;
	[SerializeField]
	private int m_TermCountMIN			= 1;
	[SerializeField]
	private int m_TermCountMAX			= 4;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PlasticPool;

	public class RoutineParam
	{
		public	Vector3	entryPoint;
		public	Vector3	jumpPoint;
		public	Vector3	stayPoint;
		public	Vector3	exitPoint;
		public	float	thresholdPointReachTime;
		public	float	sitTime;
		public	float	stayPointReachTime;
		public	float	stayAnimTime;

		public	GameObject	ripple;
		public	Vector3		ripplePoint;
		public	Vector3		ripplePoint1;
		public	Vector3		jumpPointHigh;
		
		public	int		jumpCountMax;
		public	int		jumpCountMin;
		public	int		termCountMin;
		public	int		termCountMax;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[] { m_EntryPoint } );
	}

	public override bool IsBusy()
	{
		return ( 0 < m_EnteringCount );
	}

	public override bool IsAllBusy()
	{
		return ( m_MaxEnteringCount <= m_EnteringCount );
	}

	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		//プールから退場
		m_EnteringCount--;	
	}

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount	= 0;
	
	}

	protected override Param IsUsable( Character chara )
	{
		//なぜコイツはスタートが全部利用中チェックなんだ。。。
		if( IsAllBusy() )	return ( null );

		Vector3 d		= chara.transform.localPosition - this.transform.localPosition;
		Vector3 point	= RevisionTurn( m_EntryPoint );

		// The body returns on its first pass, so each call admits at most one character.
		for( int i = 0; i < m_MaxEnteringCount; i++ )
		{
			// d is the character's offset from the pool, so it is compared with the entry point in
			// the same frame against the shared squared distance limit.
			if( ( point - d ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )	return( null );

			m_EnteringCount++;	

			// The entry, jump and exit points are turn-corrected here, while the ripple points and
			// jump height are passed on as stored.
			return	( CreateParam( changeState, new RoutineParam()
				{
					entryPoint				= point,
					jumpPoint				= RevisionTurn( m_JumpPoint ),
					exitPoint				= RevisionTurn( m_ExitPoint ),
					
					thresholdPointReachTime	= m_ThresholdPointReachTime,
					sitTime					= m_SitTime,
					
					ripple					= m_Ripple,
					ripplePoint				= m_RipplePoint,
					ripplePoint1			= m_RipplePoint1,
					jumpPointHigh			= m_JumpPositionHigh,
					
					jumpCountMax			= m_JumpCountMAX,
					jumpCountMin			= m_JumpCountMIN,
					termCountMax			= m_TermCountMAX,
					termCountMin			= m_TermCountMIN,

				} ) );
		}

		return	(	null );
	}

	public bool IsAnimating()
	{
		// A destroyed object or one without an Animation counts as still animating; otherwise the
		// Animation's isPlaying decides.
		if( this == null )	return	( true );

		Animation anim	= GetComponent<Animation>();
		if( anim == null ) return	( true );
		
		return	( anim.isPlaying );
	}
}
