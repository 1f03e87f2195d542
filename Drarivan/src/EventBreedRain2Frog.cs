/*
 * Drives a small decoration character through a frame-stepped state machine: it starts hidden,
 * steps out from a hide point and jumps along a curve to a wait point. There it idles by singing
 * or hopping in place until it is told to jump back and hide. An owner queues a target state with
 * RequestAppear or RequestDisappear, which store it in m_reqState, and calls OnUpdate to run the
 * handler for m_state. Each handler walks its own sub-steps through m_rno and counts timers down
 * with Time.deltaTime, and ChangeState resets m_rno so the next handler begins at its setup step.
 * Every position passes through GetTurnPos, so the whole path mirrors when m_deco reports
 * IsTurned().
 */
using System;
using UnityEngine;

/// <summary>
/// 雨蛙模様.
/// </summary>
public class EventBreedRain2Frog : MonoBehaviour
{
	/// <summary>
	/// HIDE has value 0, so a fresh instance starts hidden because m_state defaults to 0.
	/// </summary>
	enum State
	{
		NONE = -1,
		HIDE,
		APPEAR,
		JUMP,
		WAIT,
		DISAPPEAR,
		SING,
		WAIT_JUMP,

		MAX
	};

	[SerializeField] private Rain2FrogEventReward		m_deco;
	[SerializeField] private SequencialAnime			m_anime;
	
	[SerializeField] private Vector3					m_hidePos;
	[SerializeField] private Vector3					m_appearPos;
	[SerializeField] private Vector3					m_jumpControllPos;
	[SerializeField] private Vector3					m_waitPos;


	private State m_state;
	/// <summary>
	/// Pending request, read only by Hide, by Wait once its timer runs out, and by Sing for
	/// DISAPPEAR; other states leave it queued, and a later request overwrites an earlier one.
	/// </summary>
	private State m_reqState = State.NONE;
	/// <summary>
	/// Sub-step inside the current handler; Sing's 100–103 and 200–201 are separate branches
	/// reached by assignment rather than by increment.
	/// </summary>
	private int m_rno;
	/// <summary>
	/// Countdowns in seconds: index 0 is each state's main timer, index 1 the burst and pause timer
	/// in Sing.
	/// </summary>
	private float[] m_time = new float[4];
	private float m_jumpForce;
	/// <summary>
	/// Local position at the start of the previous OnUpdate call; WaitJump subtracts it to get last
	/// frame's vertical step.
	/// </summary>
	private Vector3 m_prevPos;


	/// <summary>
	/// 外から出てくる.
	/// </summary>
	public void RequestAppear()
	{
		RequestState( State.APPEAR );
	}
	
	/// <summary>
	/// 外へ消える.
	/// </summary>
	public void RequestDisappear()
	{
		// Ignored while hidden or already leaving; otherwise Hide would pick up the queued
		// DISAPPEAR and run the exit jump again from the hide point.
		if ( m_state != State.HIDE && m_state != State.DISAPPEAR )
		{
			RequestState( State.DISAPPEAR );
		}
	}
	
	/// <summary>
	/// 状態遷移をリクエストする.
	/// </summary>
	/// <param name="_state">State.</param>
	private void RequestState( State _state )
	{
		m_reqState = _state;
	}



	/// <summary>
	/// 更新.
	/// </summary>
	public void OnUpdate()
	{
		// Taken before the handler moves the transform and stored after it, so on the next call
		// m_prevPos holds this call's starting position.
		Vector3 prevPos = transform.localPosition;

		switch( m_state )
		{
		case State.HIDE:		Hide();			break;
		case State.APPEAR:		Appear();		break;
		case State.JUMP:		Jump();			break;
		case State.WAIT:		Wait();			break;
		case State.DISAPPEAR:	Disappear();	break;
		case State.SING:		Sing();			break;
		case State.WAIT_JUMP:	WaitJump();		break;
		}

		m_prevPos = prevPos;
	}


	/// <summary>
	/// 出てくる.
	/// </summary>
	private void Appear()
	{
		switch( m_rno )
		{
		case 0:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "Wait", true, null );

			// Starts at the hide point; FlipLR gets true when the hide point lies right of
			// (greater x than) the wait point.
			transform.localPosition = GetTurnPos(m_hidePos);
			m_anime.FlipLR( GetTurnPos(m_hidePos).x > GetTurnPos(m_waitPos).x );

			m_time[0] = 1.0f;
			++m_rno;
			break;

		case 1:
			// Clamped at zero so the Lerp factor 1 - m_time[0] stops at 1; with 0.25 s left the
			// character is 75% of the way from hide to appear point.
			m_time[0] = Mathf.Max( 0.0f, m_time[0] - Time.deltaTime );

			Vector3 p0 = GetTurnPos(m_hidePos);
			Vector3 p1 = GetTurnPos(m_appearPos);
			
			transform.localPosition = Vector3.Lerp( p0, p1, 1.0f - m_time[0] );
			
			if ( m_time[0] <= 0.0f )
			{
				++m_rno;
			}
			break;
			
		// Holds three seconds at the appear point before the jump begins.
		case 2:
			m_time[0] = 3.0f;
			++m_rno;
			break;

		case 3:
			m_time[0] -= Time.deltaTime;
			
			if ( m_time[0] <= 0.0f )
			{
				ChangeState( State.JUMP );
			}
			break;
		}
	}

	/// <summary>
	/// 跳んで移動.
	/// </summary>
	private void Jump()
	{
		switch( m_rno )
		{
		case 0:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "JumpStart", true, null );

			m_time[0] = 1.5f;
			++m_rno;
			break;
			
		case 1:
			m_time[0] -= Time.deltaTime;
			
			Vector3 p0 = GetTurnPos(m_appearPos);
			Vector3 p1 = GetTurnPos(m_waitPos);
			Vector3 p2 = GetTurnPos(m_jumpControllPos);

			// The control point is passed between the two end points, bending the path from appear
			// point to wait point.
			var bez = new Bezier2( p0, p2, p1 );
			
			// Curve parameter goes from 0 to 1 over 1.5 s: with 0.75 s left it is 1 - 0.75/1.5 =
			// 0.5.
			transform.localPosition = bez.GetPointAtTime( 1.0f - m_time[0] / 1.5f );

			// After 0.5 s (1.0 s left) the start clip switches to the loop once; the IsPlaying
			// check stops it from restarting on later frames.
			if ( m_time[0] <= 1.0f && m_anime.IsPlaying("JumpStart") )
			{
				m_anime.Stop();
				m_anime.Reset();
				m_anime.Play( "JumpLoop", true, null );
			}

			if ( m_time[0] <= 0.0f )
			{
				++m_rno;
			}
			break;

		case 2:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "Wait", true, null );

			m_time[0] = 0.5f;
			++m_rno;
			break;

		case 3:
			m_time[0] -= Time.deltaTime;

			if ( m_time[0] <= 0.0f )
			{
				// Facing at the wait point follows the mirror setting, not the direction of
				// travel.
				m_anime.FlipLR( m_deco.IsTurned() );

				ChangeState( State.WAIT );
			}
			break;
		}
	}

	/// <summary>
	/// 跳んで隠れる.
	/// </summary>
	private void Disappear()
	{
		switch( m_rno )
		{
		case 0:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "JumpStart", true, null );
			// Uses the opposite test from Appear, so the character faces toward the hide point as
			// it leaves.
			m_anime.FlipLR( GetTurnPos(m_hidePos).x < GetTurnPos(m_waitPos).x );

			m_time[0] = 1.5f;
			++m_rno;
			break;

		case 1:
			m_time[0] -= Time.deltaTime;

			Vector3 p0 = GetTurnPos(m_waitPos);
			Vector3 p1 = GetTurnPos(m_hidePos);
			Vector3 p2 = GetTurnPos(m_jumpControllPos);
			
			var bez = new Bezier2( p0, p2, p1 );

			// Same 1.5 s timing as Jump, run from the wait point back to the hide point through
			// the same control point.
			transform.localPosition = bez.GetPointAtTime( 1.0f - m_time[0] / 1.5f );

			if ( m_time[0] <= 0.0f )
			{
				m_anime.Stop();
				m_anime.Reset();
				m_anime.Play( "Wait", true, null );
				// Sets the same facing that Appear's first step uses.
				m_anime.FlipLR( GetTurnPos(m_hidePos).x > GetTurnPos(m_waitPos).x );

				ChangeState( State.HIDE );
			}
			else if ( m_time[0] <= 1.0f && m_anime.IsPlaying("JumpStart") )
			{
				m_anime.Stop();
				m_anime.Reset();
				m_anime.Play( "JumpLoop", true, null );
			}
			break;
		}
	}
	
	/// <summary>
	/// 鳴く.
	/// </summary>
	private void Sing()
	{
		// Checked before the sub-steps so a DISAPPEAR request ends singing at once; an APPEAR
		// request stays queued until Wait handles it.
		if ( m_reqState == State.DISAPPEAR )
		{
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "Wait", true, null );

			ChangeState( m_reqState );
			m_reqState = State.NONE;
			return;
		}

		switch( m_rno )
		{
		case 0:
			// Ten-second budget for the session; only the singing branch (101, 103) counts it
			// down, so silent pauses in 200–201 don't use it up.
			m_time[0] = 10.0f;
			++m_rno;
			break;

		case 1:
			if ( m_time[0] <= 0.0f )
			{
				ChangeState( State.WAIT );
			}
			else
			{
				// Range(0, 100) yields 0–99, giving each branch 50%; a fresh roll happens each
				// time control returns to step 1.
				int sel = UnityEngine.Random.Range( 0, 100 );

				if ( sel < 50 )
				{
					m_rno = 100;
				}
				else
				{
					m_rno = 200;
				}
			}
			break;

		case 100:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "Sing", true, null );

			// Starts the pond sound only when it isn't already playing, so repeated bursts don't
			// stack copies.
			if ( ! SoundManager.I.IsPlayingSE( SoundManager.SE.FrogPond ) )
			{
				SoundManager.I.Play( SoundManager.SE.FrogPond, 0.5f, -1 );
			}

			// Each burst lasts a random 0.5–2 s, then 0.2 s of the Wait clip runs before the next
			// roll.
			m_time[1] = UnityEngine.Random.Range( 0.5f, 2.0f );
			++m_rno;
			break;

		case 101:
			m_time[0] -= Time.deltaTime;
			m_time[1] -= Time.deltaTime;

			if ( m_time[1] <= 0.0f )
			{
				++m_rno;
			}
			break;

		case 102:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "Wait", true, null );

			m_time[1] = 0.2f;
			++m_rno;
			break;
		
		case 103:
			m_time[0] -= Time.deltaTime;
			m_time[1] -= Time.deltaTime;

			if ( m_time[1] <= 0.0f )
			{
				m_rno = 1;
			}
			break;
		
		case 200:
			// Silent pause of 0.5–3 s; m_time[0] is not reduced in this branch.
			m_time[1] = UnityEngine.Random.Range( 0.5f, 3.0f );
			++m_rno;
			break;

		case 201:
			m_time[1] -= Time.deltaTime;

			if ( m_time[1] <= 0.0f )
			{
				m_rno = 1;
			}
			break;
		}
	}
	
	/// <summary>
	/// 待機.
	/// </summary>
	private void Wait()
	{
		switch( m_rno )
		{
		case 0:
			// Idles 3–8 s before deciding; a pending request wins, otherwise rolls 0–29 (30%) hop
			// in place and the rest sing.
			m_time[0] = UnityEngine.Random.Range( 3.0f, 8.0f );
			++m_rno;
			break;

		case 1:
			m_time[0] -= Time.deltaTime;

			if ( m_time[0] <= 0.0f )
			{
				if ( m_reqState != State.NONE )
				{
					ChangeState( m_reqState );
					m_reqState = State.NONE;
				}
				else if ( UnityEngine.Random.Range( 0, 100 ) < 30 )
				{
					ChangeState( State.WAIT_JUMP );
				}
				else
				{
					ChangeState( State.SING );
				}
			}
			break;
		}
	}

	/// <summary>
	/// 隠れている.
	/// </summary>
	private void Hide()
	{
		// Takes any pending request, so APPEAR starts the entrance and is then cleared.
		if ( m_reqState != State.NONE )
		{
			ChangeState( m_reqState );
			m_reqState = State.NONE;
		}
	}
	
	/// <summary>
	/// その場で飛び跳ねる.
	/// </summary>
	private void WaitJump()
	{
		switch( m_rno )
		{
		case 0:
			m_anime.Stop();
			m_anime.Reset();
			m_anime.Play( "WaitJump", false, null );

			// Upward step applied on the first frame of the hop.
			m_jumpForce = 0.25f;

			// Makes the first frame's previous step zero, so the first move equals m_jumpForce
			// alone.
			m_prevPos = transform.localPosition;
			
			m_time[0] = 1.0f;
			++m_rno;
			break;
			
		case 1:
			// Each frame's vertical step is last frame's step (current y minus y at the previous
			// call's start) plus m_jumpForce; at 60 fps the steps run 0.25, about 0.2417, then
			// 0.2333, shrinking by deltaTime × 0.5 each frame.
			transform.localPosition += new Vector3( 0.0f, transform.localPosition.y - m_prevPos.y + m_jumpForce, 0.0f );
			
			m_jumpForce = - ( Time.deltaTime / 1.0f ) * 0.5f;

			m_time[0] -= Time.deltaTime;
			
			if ( m_time[0] <= 0.0f )
			{
				// After one second the hop ends by snapping to the wait point, whatever height was
				// reached.
				transform.localPosition = GetTurnPos(m_waitPos);

				m_anime.Stop();
				m_anime.Reset();
				m_anime.Play( "Wait", true, null );
				
				ChangeState( State.WAIT );
			}
			break;
		}
	}



	/// <summary>
	/// 状態遷移.
	/// </summary>
	/// <param name="_state">State.</param>
	private void ChangeState( State _state )
	{
		// Resetting m_rno makes the new handler run its setup case on the next call.
		m_rno = 0;
		m_state = _state;
	}

	/// <summary>
	/// 左右を反転した座標を返す.
	/// </summary>
	/// <returns>The turn position.</returns>
	/// <param name="p">P.</param>
	private Vector3 GetTurnPos( Vector3 p )
	{
		// Mirrors x only: (2, 1, 0) becomes (-2, 1, 0) when turned, and y and z pass through.
		p.x *= ( m_deco.IsTurned() ) ? -1 : 1;
		return p;
	}
}
