/*
 * Shared base for moles: it holds the state, runs the routine for that state from Update and
 * reports exits to its owner. Initialize must run first, because it stores the id, owner and exit
 * callback, caches the transform and records which of the owner's path nodes are near. Subclasses
 * implement Appear, Damage, Disappear and Reset, advance the state in the On hooks, and end with
 * OnExit. OnExit sets IDLE and calls the callback with whether the mole was killed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class FarmMoleBase : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_rangeOffset;
	[SerializeField]
	private float m_nodeRange;
	[SerializeField]
	protected UnityEngine.Object m_hitEffectObj;

	protected Transform m_cacheTrans;
	/// <summary>
	/// FarmWhackAMole passes the list index for small moles and -1 for the big one.
	/// </summary>
	private int m_id;
	private Action<FarmMoleBase, bool> m_onExit;
	protected enum State
	{
		IDLE,
		APPEAR,
		WAIT,
		DISAPPEAR,
		PRE_DAMAGE,
		DAMAGE,
	}
	protected State m_state;
	protected FarmWhackAMole m_parent;
	private List<int> m_nearNodeIndex = new List<int>();

	public void Initialize( int _id, FarmWhackAMole _parent, Action<FarmMoleBase, bool> _onExit )
	{
		m_id = _id;
		m_parent = _parent;
		m_onExit = _onExit;
		m_cacheTrans = transform;
		SearchNodeList();
	}
	public virtual Vector3 GetTreadPos()
	{
		return m_cacheTrans.localPosition;
	}
	public int GetID()
	{
		return m_id;
	}
	private void SearchNodeList()
	{
		// Stores the indices into the owner's node list whose world positions lie within
		// m_nodeRange of this position plus m_rangeOffset; a distance equal to the range counts as
		// near.
		List<TransNode> nodeList = m_parent.GetNodeList();
		m_nearNodeIndex.Clear();
		for ( int i = 0; i < nodeList.Count; ++i ) {
			float dis = Vector3.Distance( nodeList[i].transform.position, transform.position + m_rangeOffset );
			if ( dis <= m_nodeRange ) {
				m_nearNodeIndex.Add( i );
			}
		}
	}
	public List<int> GetNearNodeIndex()
	{
		return m_nearNodeIndex;
	}
	/// <summary>
	/// Every state except IDLE counts, including being hit and leaving.
	/// </summary>
	public bool IsAppear()
	{
		return m_state != State.IDLE;
	}
	public bool IsWait()
	{
		return m_state == State.WAIT;
	}
	/// <summary>
	/// Update has no routine for PRE_DAMAGE, so the mole freezes until Damage is called, and
	/// Disappear ignores it.
	/// </summary>
	public void PreDamage()
	{
		m_state = State.PRE_DAMAGE;
	}
	public abstract void Reset();
	public abstract void Damage();
	public abstract void Appear( float time );
	public abstract void Disappear();

	protected virtual void OnAppear()
	{ }
	protected virtual void OnWait()
	{ }
	protected virtual void OnDisappear()
	{ }
	protected virtual void OnDamage()
	{ }

	protected virtual void Update()
	{
		switch ( m_state ) {
			case State.APPEAR:
				OnAppear();
				break;
			case State.WAIT:
				OnWait();
				break;
			case State.DISAPPEAR:
				OnDisappear();
				break;
			case State.PRE_DAMAGE:
				break;
			case State.DAMAGE:
				OnDamage();
				break;
		}
	}
	protected virtual void OnExit( bool isDie )
	{
		// IDLE is set before the callback, so the owner already sees the mole as free when it is
		// notified.
		m_state = State.IDLE;
		if ( m_onExit != null ) {
			m_onExit( this, isDie );
		}
	}
}
