/*
 * Lets characters take one seat each at this part, storing taken seats as bits in sits, one bit
 * per entry-point index. IsUsable gives a character the first free entry within
 * ENTRY_DISTANCE_LIMIT_SQR, sets its bit and fills a RoutineParam with turn-adjusted entry, jump,
 * sit and exit points and timing values; Finish later releases that bit. Each frame Update fades
 * the lid sprite according to m_ColorFlag, which the lid open and close methods switch, and
 * LidSetDefault returns the lid to the position captured by the last Clear.
 */
using UnityEngine;


public class DiveFuta : DecopartsManager
{
	[SerializeField] private Vector3[] m_EntryPoints;

	[SerializeField] private Vector3[] m_JumpPoints;

	[SerializeField] private Vector3[] m_SitPoints;

	[SerializeField] private Vector3 m_PlayPoint;

	[SerializeField] private Vector3[] m_ExitPoints;

	[SerializeField]
	private float						m_ActionMinTime	= 30.0f;

	[SerializeField]
	private float						m_ActionMaxTime	= 60.0f;
	[SerializeField]
	private float						m_SitTime		= 0.8f;
	[SerializeField]
	private float						m_SitStartTiming = 0.7f;
	[SerializeField]
	private int							m_CloseMinTime	= 10;
	[SerializeField]
	private int							m_CloseMaxTime	= 20;

	[SerializeField]
	private exSprite					m_GoemonLid		= null;
	[SerializeField]
	private exSprite					m_GoemonBath	= null;
	private float						m_ColorTime		= 1.0f;
	private Color						ColorAlpha		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	private Color						ColorDef		= new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	private bool						m_ColorFlag;

	private CharacterState				changeState		= CharacterState.Decoparts_DiveFuta;

	private int							sits			= 0;

	//蓋のデフォルトのpotition
	private Vector3						m_LidDefaultPosition;

	protected override void Update()
	{
		base.Update();

		//蓋のalpha
		if( m_ColorFlag == true ){
			// Both branches lerp only the alpha between 0 and 1 by m_ColorTime and keep the lid's
			// current RGB. While open, m_ColorTime falls toward 0, so the lid fades out over one
			// second; otherwise it climbs back to 1. For example, 0.4 s after closing from 0, the
			// alpha is 0.4.
			m_ColorTime -= Time.deltaTime;
			if( m_ColorTime < 0.0f ){
				m_ColorTime = 0.0f;
			}
			Color from = m_GoemonLid.color;
			Color to = m_GoemonLid.color;
			from.a = ColorAlpha.a;
			to.a = ColorDef.a;
			m_GoemonLid.color = Color.Lerp(from,to,m_ColorTime / 1.0f );
		}else{
			m_ColorTime += Time.deltaTime;
			if( m_ColorTime > 1.0f ){
				m_ColorTime = 1.0f;
			}
			Color from = m_GoemonLid.color;
			Color to = m_GoemonLid.color;
			from.a = ColorAlpha.a;
			to.a = ColorDef.a;
			m_GoemonLid.color = Color.Lerp(from,to,m_ColorTime / 1.0f );
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	public override bool IsBusy()
	{
		return ( sits != 0 );
	}
	public override bool IsAllBusy()
	{
		// With three sit points all is 0b111, and every one of those bits must be set. The bits
		// come from entry indices, so the entry and sit arrays have to line up.
		int all = ( 1 << m_SitPoints.Length ) - 1;
		return ( sits & all ) == all;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	/// <summary>
	/// Clear also sets sits to 0, so the bits outside useMask are restored after it.
	/// </summary>
	public void Finish( int useMask )
	{
		// Example: sits 0b101 and useMask 0b001 give remain 0b100. The lid is still reset and its
		// default position re-captured even though seat 2 stays taken.
		int remain = sits & ~useMask;
		Clear();
		sits = remain;
	}

	private void Clear()
	{
		m_ColorFlag = false;
		m_ColorTime = 1.0f;
		PlayLidCloseAnimation();
		if( m_GoemonLid != null ){
			m_GoemonLid.color = ColorDef;
		}
		sits = 0;
		// The lid's current local position becomes the one LidSetDefault restores, so it is
		// captured again on Awake and on every Finish.
		m_LidDefaultPosition = m_GoemonLid.transform.localPosition;
	}

	public void PlayLidOpenAnimation()
	{
		m_ColorFlag = true;
	}
	public void PlayLidCloseAnimation()
	{
		m_ColorFlag = false;
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	protected override Param IsUsable( Character chara )
	{
		if( IsAllBusy() ){
			return null;
		}
		// Offsets are measured from this object's local position. The jump, sit and exit arrays
		// are read at the entry index, so they need at least as many elements as m_EntryPoints.
		// playPoint and bath are not set and keep their defaults.
		Vector3 localPosition = chara.transform.localPosition - transform.localPosition;
		for( int i = 0 ; i < m_EntryPoints.Length ; i++ )
		{
			Vector3 p = RevisionTurn( m_EntryPoints[i] );
			Vector3 exitPosition = RevisionTurn( m_ExitPoints[i] );

			int useMask = (1 << i);
			if( ( sits & useMask ) != 0 ){
				continue;
			}
			if( ( p - localPosition ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = p;
			param.exitPoint = exitPosition;
			param.sitStartTiming = m_SitStartTiming;
			param.sitTime = m_SitTime;
			param.jumpPoint = RevisionTurn( m_JumpPoints[i] );
			param.sitPoint = RevisionTurn( m_SitPoints[i] );
			param.useMask = useMask;
			param.actionMinTime = m_ActionMinTime;
			param.actionMaxTime = m_ActionMaxTime;
			param.closeMinTime = m_CloseMinTime;
			param.closeMaxTime = m_CloseMaxTime;
			param.index = i;

			sits |= param.useMask;
			return CreateParam( changeState, param );
		}

		return null;
	}

	public bool IsAnimating()
	{
		// A destroyed component compares equal to null under Unity's overloaded operator. Both
		// that case and a missing Animation report true, as if still animating.
		if( this == null ){
			return true;
		}
		var animation = GetComponent<Animation>();
		if( animation == null ){
			return true;
		}
		return animation.isPlaying;
	}

	public void LidSetDefault()
	{
		//位置をデフォルトにして、回転もさせない
		m_GoemonLid.transform.localPosition = m_LidDefaultPosition;
		m_GoemonLid.transform.rotation = Quaternion.Euler( Vector3.zero );
	}

	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	jumpPoint;
		public Vector3	sitPoint;
		public Vector3	playPoint;
		public Vector3	exitPoint;
		public bool		bath;
		public float	sitStartTiming;
		public float	sitTime;

		public float	actionMinTime;
		public float	actionMaxTime;
		public float	closeMinTime;
		public float	closeMaxTime;

		public int		index;
		public int		useMask;
	}
}
