/*
 * Runs a bubble decoration for one customer slot, tracked in the bit mask m_useBit. IsUsable
 * checks the entry distance and a free action, sets that action's bit, and returns world-space
 * entry and target points with the active time. Finish clears the bit and stops the bubble
 * emission. EnableBubble turns the emitter to face the character's side. Init runs on Awake and on
 * every enable.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class PastelBubble : DecopartsManager
{
	[SerializeField]
	private Transform	m_Main;

	[SerializeField]
	private GameObject  m_Lever;

	[SerializeField]
	public ParticleSystem m_Particle;

	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3	m_TargetPoint;

	[SerializeField]
	private float	m_activeTime = 18.0f;	

	/// <summary>
	/// Bit 1&lt;&lt;n set means action n is in use; with one customer only bit 0 (value 1) is ever
	/// set.
	/// </summary>
	private int			m_useBit = 0;

	private float m_timer;

	public enum CharaType
	{
	    TURN=0,
	}

	/// <summary>
	/// CUSTOMER_00 is the action index 0, while BIT_CUSTOMER_00 and BIT_ALL are both the mask value
	/// 1; MAX (2) means no free action.
	/// </summary>
	public enum ActionType
	{
		CUSTOMER_00,
        BIT_CUSTOMER_00,
        BIT_ALL = BIT_CUSTOMER_00 ,
        MAX,
	}

	protected override void Awake()
	{
	    base.Awake();
	    m_useBit = 0;
		Init();
	}

	private void OnEnable()
	{
		Init();
	}

	private void Init()
	{
		ResetAll();
		DisableBubble();

		// Stopping by name first keeps a re-enable from leaving two copies running; OnUpdate
		// yields one frame and then ends.
		StopCoroutine( "OnUpdate" );
		StartCoroutine( "OnUpdate" );
	}
	
	public override bool IsBusy()
	{
	    return !(m_useBit == 0);
	}

	public override bool IsAllBusy()
	{
		return ( m_useBit & (int)ActionType.BIT_ALL ) == (int)ActionType.BIT_ALL;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry index 0 maps to bit 1, the same bit as CUSTOMER_00.
		int bit = 1 << entryPointIndex;
		return ( m_useBit & bit ) == bit;
	}

	public void DisableLever()
	{
		if  ( m_Lever != null)
		{
			m_Lever.SetActive(false);
		}
	}

	public void EnableLever()
	{
		if  ( m_Lever != null)
		{
			m_Lever.SetActive(true);
		}
	}

	private IEnumerator OnUpdate()
	{
		yield return null;
	}

	private void ResetAll()
	{
	    return;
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

	public void Finish(ActionType _type)
	{
		// Clears only this action's bit, for example CUSTOMER_00 clears 1, but the bubble emission
		// stops whatever the other bits hold.
		m_useBit &= ~(1 << (int)_type);

		DisableBubble();
		
		if ( m_useBit == 0 )
		{
			ResetAll();
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
	    if( this.IsAllBusy() ) return null;

	    Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPos = this.RevisionTurn(m_EntryPoint);
		if( ( entryPos - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return null;
		}

		ActionType reqType = this.GetFreeAction();
		if ( reqType == ActionType.MAX )
		{
			return null;
		}

	    // Setting the bit before returning makes IsAllBusy true, so later callers get null until
	    // Finish.
	    m_useBit |= 1<< (int)reqType;

	    PastelBubble.RoutineParam param = new PastelBubble.RoutineParam();
	    param.type   = reqType;

		param.activeTime = m_activeTime;

		param.entryPoint = this.TransformPoint( m_EntryPoint );
		param.targetPoint = this.TransformPoint( m_TargetPoint );
	    return this.CreateParam( CharacterState.Decoparts_PastelBubble, param );
	}

	public ActionType GetFreeAction()
	{
        // Returns MAX at once when the customer bit is taken; otherwise the shuffled single-entry
        // map yields CUSTOMER_00.
        if( !IsFreeAction( ActionType.BIT_CUSTOMER_00 ) ) return ActionType.MAX;

		Dictionary<ActionType,ActionType>	keydirpair = new Dictionary<ActionType, ActionType>();
		keydirpair.Add( ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00 );

		//ランダムでキーと要素をシャッフルしリスト化
		var shuffKeys =  keydirpair.Keys.OrderBy( key => Guid.NewGuid() ).ToList();

		foreach( var key in shuffKeys )
		{
			if ( IsFreeAction( key ) )
			{
				return keydirpair[key];
			}
		}
		return ActionType.MAX;
	}
	
	private bool IsFreeAction( ActionType _typeBit )
	{
		return !( ( m_useBit & (int)_typeBit ) == (int)_typeBit );
	}

	public void EnableBubble( bool isTurn = false )
	{
		// Turns the emitter to z 90 normally and to -90 when turned, then enables emission.
		m_Particle.transform.localRotation = ( !isTurn ) ?  Quaternion.Euler( new Vector3(0,0, 90 ) ) : Quaternion.Euler( new Vector3(0,0, -90 ) );

		m_Particle.enableEmission = true;
	}

	public void DisableBubble()
	{
		m_Particle.enableEmission = false;
	}

	public class RoutineParam
	{
	    public ActionType type;
	    public Vector3 targetPoint;
		public Vector3 entryPoint;
		public float activeTime;
	}
}
