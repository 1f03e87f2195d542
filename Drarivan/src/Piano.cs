/*
 * Lets a limited number of characters play the piano. IsUsable admits a character standing near
 * the turn-corrected entry point, counts it in m_EnteringCount and hands its routine the play
 * points and timings. Finish releases the slot and switches the sound from piano play back to the
 * game BGM. Every busy query reads the same counter, so each admission needs a matching Finish.
 */
using UnityEngine;

//ピアノ/Piano  

public class Piano : DecopartsManager
{
	[SerializeField]
	private Vector3			m_EntryPoint;					//入り位置
	[SerializeField]
	private Vector3			m_PlayPoint;					//演奏位置
	[SerializeField]
	private Vector3			m_ExitPoint;					//出口位置
	[SerializeField]
	private float			m_SitTime;
	[SerializeField]
	private float			m_SitStartTiming;
	[SerializeField]
	private ObjectManager	m_ObjectManager;

	/// <summary>
	/// Number of characters currently admitted; IsUsable raises it, Finish lowers it and Awake
	/// zeroes it.
	/// </summary>
	private int				m_EnteringCount;

	[SerializeField]
	private int	m_MaxEnteringCount	= 1;	//設置MAX数
	[SerializeField]
	private float				m_MinPlayTime		= 30f;
	[SerializeField]
	private float				m_MaxPlayTime		= 60f;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Piano;

	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			playPoint;
		public Vector3			exitPoint;
		public ObjectManager	objectManager;
		public float			minPlayTime;
		public float			maxPlayTime;
		public float			sitTime;
		public float			sitStartTimings;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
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

	/// <summary>
	/// The count is clamped at zero, so a Finish with no one inside leaves it at 0 rather than
	/// going negative.
	/// </summary>
	public void Finish()
	{
		//ピアノから退場
		m_EnteringCount = ( 1 <= m_EnteringCount ) ? ( m_EnteringCount - 1 ) : ( 0 );

		//ピアノ演奏BGMからゲーム中BGMにする
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(0f);
		EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.Piano );
	}

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount	= 0;

		//先行SEロード
		SoundDelayLoad( SoundManager.SE.Piano );
	}	
	
	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() )	return ( null );

		Vector3 d	= chara.transform.localPosition - this.transform.localPosition;
		Vector3 point	= RevisionTurn( m_EntryPoint );

		if( m_EnteringCount < m_MaxEnteringCount )
		{
			// d is the character's offset from the piano, so it is compared with the entry point
			// in the same local frame against the shared squared distance limit.
			if( ( point - d ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )	return( null );

			m_EnteringCount++;	

			return	( CreateParam( changeState, new RoutineParam()
				{
					entryPoint			= point,
					playPoint			= RevisionTurn( m_PlayPoint ),
					exitPoint			= RevisionTurn( m_ExitPoint ),
					
					minPlayTime			= m_MinPlayTime,
					maxPlayTime			= m_MaxPlayTime,

					sitTime				= m_SitTime,
					sitStartTimings		= m_SitStartTiming,
					
					objectManager		= m_ObjectManager,

				} ) );
		}

		return	(	null );
	}
	
	public bool IsAnimating()
	{
		// A destroyed object or one without an Animation component both read as still animating;
		// otherwise the Animation's isPlaying decides.
		if( this == null )	return	( true );

		Animation anim	= GetComponent<Animation>();
		if( anim == null ) return	( true );
		
		return	( anim.isPlaying );
	}
}
