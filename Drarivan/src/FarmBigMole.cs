/*
 * A five-hit mole that rises out of the ground, waits, shakes when hit and sinks back by moving
 * its own transform. The base class Update calls OnAppear, OnWait, OnDamage or OnDisappear
 * according to the state. Each routine is stepped by m_rno and timed by m_ctr, and
 * ResetRoutineParam zeroes both on every state change. Appear restores hp and the wait time, and
 * each Damage call takes one hp. A kill sinks it with OnExit(true), while a wait timeout or
 * Disappear sinks it with OnExit(false).
 */
using UnityEngine;

public class FarmBigMole : FarmMoleBase
{
	[SerializeField]
	private GameObject		m_leftObject;
	[SerializeField]
	private GameObject		m_frontObject;
	[SerializeField]
	private Transform		m_treadTrans;
	/// <summary>
	/// Local y at which the mole is fully underground; the rise and the sink move between this and
	/// 0.
	/// </summary>
	private static readonly float HIDE_POS_Y = -1.69f;

	/// <summary>
	/// Captured when the rise starts; the shake and the sink keep its x and z.
	/// </summary>
	private Vector3			m_basePos;
	/// <summary>
	/// Appear restores this to 5, so five Damage calls are needed before OnDamage sends the mole
	/// down as a kill.
	/// </summary>
	private int				m_hp = 5;
	private float			m_waitTime;
	private float			m_damageTime;
	private bool			m_isDie;
	private int				m_rno;
	private float			m_ctr;

	public override Vector3 GetTreadPos()
	{
		return m_treadTrans.localPosition;
	}
	public override void Damage()
	{
		m_state = State.DAMAGE;
		// Damage restarts the hit sequence at step 0, and that step overwrites m_damageTime with
		// 1.
		ResetRoutineParam();
		m_damageTime = 0.8f;
	}
	public override void Appear( float time )
	{
		m_state = State.APPEAR;
		ResetRoutineParam();
		m_hp = 5;
		m_waitTime = time;
	}
	public override void Disappear()
	{
		// Only a mole in APPEAR or WAIT can be sent down; one being hit or already leaving
		// finishes its own routine.
		if ( m_state == State.IDLE ||
			m_state == State.PRE_DAMAGE ||
			m_state == State.DAMAGE ||
			m_state == State.DISAPPEAR ) {
			return;
		}
		m_isDie = false;
		ResetRoutineParam();
		m_state = State.DISAPPEAR;
	}
	public override void Reset()
	{
		// reset transform
		ResetRoutineParam();
		// Puts the mole underground at once and reports a non-kill exit so the owner drops it from
		// its lists.
		m_cacheTrans.localPosition = new Vector3( 0f, HIDE_POS_Y, 0.001f );
		OnExit( false );
	}
	protected override void OnAppear()
	{
		switch ( m_rno ) {
			case 0:
				// Step 0 only records the start position; the rise begins on the next frame.
				m_basePos = m_cacheTrans.localPosition;
				m_ctr = 0f;
				++m_rno;
				break;
			case 1: {
				m_ctr += Time.deltaTime;
				// Sideways wobble of ±0.02 at 3600 degrees per second of m_ctr, which is ten
				// cycles a second.
				float add = Mathf.Sin( Mathf.Deg2Rad * ( ( m_ctr * 180f ) * 20 ) ) * 0.02f;
				// y = (1 - m_ctr/2) * HIDE_POS_Y, giving -1.69 at 0 s, about -0.85 at 1 s and 0 at
				// 2 s.
				m_cacheTrans.localPosition = new Vector3( m_basePos.x + add, ( (m_ctr/2) - 1f )* -1 * HIDE_POS_Y, m_basePos.z );
				if ( m_ctr >= 2f ) {
					ResetRoutineParam();
					m_state = State.WAIT;
					// Snaps to exactly y 0 with no wobble, so the overshoot of the last frame
					// leaves no offset.
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, 0f, m_basePos.z );
				}
				}
				break;
		}
	}
	protected override void OnWait()
	{
		m_waitTime -= Time.deltaTime;
		if ( m_waitTime <= 0f ) {
			m_isDie = false;
			ResetRoutineParam();
			m_state = State.DISAPPEAR;
		}
	}
	protected override void OnDamage()
	{
		switch ( m_rno ) {
			case 0:
				// The hit effect is a child placed 1 unit back and 0.5 down from the tread
				// position.
				GameObject hitEffectObj = (GameObject)GameObject.Instantiate( m_hitEffectObj );
				hitEffectObj.transform.parent = transform;
				hitEffectObj.transform.localPosition = m_treadTrans.localPosition + Vector3.back*1f + Vector3.down*0.5f;

				m_damageTime = 1f;
				m_hp -= 1;
				++m_rno;
				break;
			case 1:
				// For the first 0.4 s of the 1 s timer the mole shakes by ±0.01, and after that it
				// rests centered.
				if ( m_damageTime > ( 1f - 0.4f ) ) {
					float add = Mathf.Sin( Mathf.Deg2Rad * ( ( m_damageTime * 180f ) * 20 ) ) * 0.01f;
					m_cacheTrans.localPosition = new Vector3( m_basePos.x + add, 0f, m_basePos.z );
				} else {
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, 0f, m_basePos.z );
				}
				m_damageTime -= Time.deltaTime;
				if ( m_damageTime <= 0f ) {
					// With hp left the routine parks at step 2, which does nothing until the next
					// Damage restarts it.
					if ( m_hp <= 0 ) {
						m_isDie = true;
						ResetRoutineParam();
						m_state = State.DISAPPEAR;
					} else {
						++m_rno;
					}
				}
				break;
			case 2:
				break;
		}
	}
	protected override void OnDisappear()
	{
		switch ( m_rno ) {
			case 0:
				m_ctr = 0;
				++m_rno;
				break;
			case 1:
				m_ctr += Time.deltaTime;
				float add = Mathf.Sin( Mathf.Deg2Rad * ( ( m_ctr * 180f ) * 20 ) ) * 0.02f;
				// y = (m_ctr/2) * HIDE_POS_Y, falling from 0 to -1.69 over 2 s.
				m_cacheTrans.localPosition = new Vector3( m_basePos.x + add, (m_ctr/2f)*HIDE_POS_Y, m_basePos.z );
				if ( m_ctr >= 2f ) {
					ResetRoutineParam();
					m_cacheTrans.localPosition = new Vector3( m_basePos.x, HIDE_POS_Y, m_basePos.z );
					// isDie tells the owner whether the exit counts as a kill.
					OnExit( m_isDie );
				}
				break;
		}
	}

	/// <summary>
	/// Called on each state change so the next routine starts at step 0 with a zero timer.
	/// </summary>
	private void ResetRoutineParam()
	{
		m_rno = 0;
		m_ctr = 0f;
	}
}
