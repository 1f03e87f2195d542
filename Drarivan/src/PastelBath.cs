/*
 * Runs a bath decoration with several seats, tracked by one flag per sit point. IsUsable gives the
 * lowest free seat to a character near the entry point and returns world-space route points.
 * Finish frees a seat, and the bubble sprites fade back in once no seat is taken. Taking seat 0
 * fades them out and raises the particle cap. The fades run over one second in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class PastelBath : DecopartsManager
{
	[SerializeField]
	private float m_SitTime = 0.05f;

	[SerializeField]
    private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_StairPoint;

	[SerializeField]
	private Vector3[]	m_SitPoints;

	[SerializeField]
	private Vector3 m_ExitPoint;

	[SerializeField]
	private GameObject	m_Ripple;

	[SerializeField]
	public List<Vector3>	m_RipplePoint;

	[SerializeField]
	private List<exSprite>	m_HideBubble;

	[SerializeField]
	private ParticleSystem	m_BubbleParticle;

	/// <summary>
	/// Same length as m_SitPoints, allocated in Awake; true means that seat is taken.
	/// </summary>
	private bool[] m_Sits;
    
	public class RoutineParam
    {
		public int index;
        public Vector3 entryPoint;
		public Vector3 stairPoint;
		public Vector3 sitPoint;
		public Vector3 exitPoint;
		public float sitTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public GameObject ripple;
	}
    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(
			new Vector3[]
			{
				m_EntryPoint
			}
		);
    }

	protected override void OnChangePosition()
	{

	}

	protected override void OnChangeTurn()
	{

	}

	public override bool IsBusy()
	{
		for( int i=0; i<m_SitPoints.Length; i++ )
		{
		    if( m_Sits[i] == true )
		        return true;
		}

		return false;

	}

	public override bool IsAllBusy()
	{
		for( int i=0; i<m_SitPoints.Length; i++ )
		{
		    if( m_Sits[i] == false )
		        return false;
		}

		return true;
	}

	/// <summary>
	/// Ignores the index and answers for the whole bath.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int n)
	{
		// An index out of range or a null array is ignored, but the bubble check below still runs.
		if( m_Sits != null && n >= 0 && m_Sits.Length > n )
		{
			m_Sits[ n ] = false;
		}
		if( !IsBusy() )
		{
			ShowBubble();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_Sits = new bool[ m_SitPoints.Length ];
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
	    if( this.IsAllBusy() ) return null;

	    Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPos = this.RevisionTurn(m_EntryPoint);
	
		// The distance test does not depend on i, so a far character gets null at the first free
		// seat.
		for( int i=0; i<m_SitPoints.Length; i++ )
		{
		    if( m_Sits[i] == true ) continue;

			if( ( entryPos - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
	    	{
	        	return null;
	    	}

			// The lowest free seat is claimed, so seat 0 is taken whenever it was free, and that
			// is the moment the bubbles start to hide.
			if( i == 0 )
			{
				HideBubble();
			}

			m_Sits[i] = true;
		    PastelBath.RoutineParam param = new PastelBath.RoutineParam();

			param.index    = i;
		    param.entryPoint = this.TransformPoint( m_EntryPoint );
			param.stairPoint = this.TransformPoint( m_StairPoint );
			param.sitPoint   = this.TransformPoint( m_SitPoints[ i ] );
			param.exitPoint  = this.TransformPoint( m_ExitPoint );

			param.sitTime    = m_SitTime;

			param.ripple     = m_Ripple;

		    return this.CreateParam( CharacterState.Decoparts_PastelBath, param );
		}

	    return null;
	}

	private void HideBubble()
	{
		// Fades the bubble sprites from opaque to transparent over m_MaxTime and raises the
		// particle cap to 40; ShowBubble does the reverse with a cap of 10.
		m_FromColor = new Color(1,1,1,1);
		m_NextColor = new Color(1,1,1,0);
		m_NowTime  = 0;

		m_BubbleParticle.maxParticles = 40;
	}

	private void ShowBubble()
	{
		m_FromColor = new Color(1,1,1,0);
		m_NextColor = new Color(1,1,1,1);
		m_NowTime  = 0;

		m_BubbleParticle.maxParticles = 10;
	}

	private Color m_FromColor = new Color( 1, 1, 1, 0 );
	private Color m_NextColor = new Color( 1, 1, 1, 1 );
	
	private float m_MaxTime  = 1.0f;
	/// <summary>
	/// Starts equal to m_MaxTime so no fade runs until HideBubble or ShowBubble resets it to 0.
	/// </summary>
	private float m_NowTime  = 1.0f;

	protected override void Update()
	{
		base.Update();

		m_NowTime += Time.deltaTime;

		if( m_NowTime < m_MaxTime )
		{
			for( int i=0; i<m_HideBubble.Count; i++ )
			{
				// Alpha follows elapsed time over the fade length; for example 0.5 seconds into a
				// hide gives alpha 0.5.
				m_HideBubble[ i ].color = Color.Lerp( m_FromColor, m_NextColor, m_NowTime / m_MaxTime );
			}
		}

	}

	public bool IsAnimating()
	{
		// Returns true when the object is destroyed or has no Animation component; otherwise it
		// reports whether that Animation is playing.
		if (this == null)
			return true;

		Animation animation = this.GetComponent<Animation>();
        if (animation == null)
			return true;

		return animation.isPlaying;
    }

}
