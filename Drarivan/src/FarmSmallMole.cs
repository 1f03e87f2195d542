/*
 * One-hit mole that is shown by switching four child objects (hidden, left, front, damage) instead
 * of moving. Appear completes on the next Update, which shows the left object and enters WAIT, and
 * the wait time then runs down to DISAPPEAR. Damage shows the hit pose and, once its 0.8 s timer
 * runs out, sends the mole down as a kill. OnDisappear hides the mole and reports to the owner in
 * the same frame.
 */
using UnityEngine;

public class FarmSmallMole : FarmMoleBase
{
	[SerializeField]
	private GameObject		m_hideObject;
	[SerializeField]
	private GameObject		m_leftObject;
	[SerializeField]
	private GameObject		m_frontObject;
	[SerializeField]
	private GameObject		m_damageObject;

	private float			m_waitTime;
	private float			m_damageTime;
	private bool			m_isDie;
	private int				m_rno;
	private int				m_ctr;
	private int				m_lrCnt;
	private bool			m_isLeft = true;

	public override void Damage()
	{
		m_state = State.DAMAGE;
		m_rno = 0;
		// Counted down in step 1 of OnDamage.
		m_damageTime = 0.8f;
	}
	public override void Appear( float time )
	{
		m_state = State.APPEAR;
		m_rno = 0;
		m_ctr = 0;
		m_waitTime = time;
	}
	public override void Disappear()
	{
		// Only a mole in APPEAR or WAIT can be sent down; a mole being hit finishes its own
		// routine.
		if ( m_state == State.IDLE ||
			m_state == State.PRE_DAMAGE ||
			m_state == State.DAMAGE ||
			m_state == State.DISAPPEAR ) {
			return;
		}
		m_isDie = false;
		m_state = State.DISAPPEAR;
	}
	public override void Reset()
	{
		m_hideObject.SetActive( true );
		m_leftObject.SetActive( false );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		// Reports a non-kill exit so the owner removes the mole's id without scoring.
		OnExit( false );
	}
	protected override void OnAppear()
	{
		m_hideObject.SetActive( false );
		m_leftObject.SetActive( true );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		m_ctr = 0;
		m_lrCnt = Random.Range( 60, 120 );
		m_isLeft = true;
		// Appearing takes a single frame and has no rise.
		m_state = State.WAIT;
	}
	protected override void OnWait()
	{
		m_waitTime -= Time.deltaTime;
		if ( m_waitTime <= 0f ) {
			m_isDie = false;
			m_state = State.DISAPPEAR;
		}
	}
	protected override void OnDamage()
	{
		switch ( m_rno ) {
		case 0:
			// The hit effect is a child at a fixed offset, 0.5 up and 1 back.
			GameObject hitEffectObj = (GameObject)GameObject.Instantiate( m_hitEffectObj );
			hitEffectObj.transform.parent = transform;
			hitEffectObj.transform.localPosition = new Vector3( 0f, 0.5f, -1f );
			m_hideObject.SetActive( false );
			m_leftObject.SetActive( false );
			m_frontObject.SetActive( false );
			m_damageObject.SetActive( true );
			++m_rno;
			break;
		case 1:
			m_damageTime -= Time.deltaTime;
			if ( m_damageTime <= 0f ) {
				// Any single hit makes the exit a kill.
				m_isDie = true;
				m_state = State.DISAPPEAR;
			}
			break;
		}
	}
	protected override void OnDisappear()
	{
		m_hideObject.SetActive( true );
		m_leftObject.SetActive( false );
		m_frontObject.SetActive( false );
		m_damageObject.SetActive( false );
		OnExit( m_isDie );
	}
}
