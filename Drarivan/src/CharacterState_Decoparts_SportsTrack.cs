/*
 * Drives a cat through a two-runner race on a SportsTrack decoration as a small state machine.
 * DecopartsRoutine dispatches on m_NowState, and each step coroutine runs one leg and then writes
 * the next state. The usual order is landing points, top points 3, 2 and 1, a short pause, waiting
 * for a partner, sliding along the running route, and the finish. The loop ends on ABORT, and the
 * runner then leaves by the exit point. Two instances share the track and read each other's goal
 * and win fields through GetPartner to decide who wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SportsTrack : CharacterState_DecopartsBase
{
	private SportsTrack.RoutineParam      m_RoutineParam = null;
	private SportsTrack                   m_Decoparts    = null;
	/// <summary>
	/// Next step for the dispatch loop. Step coroutines advance it, and ABORT ends the race.
	/// </summary>
	private SportsTrack.MoveState         m_NowState     = SportsTrack.MoveState.GO_LANDING_POINT;
	public  bool                          m_Exit         = false;
	public  bool                          m_GoReversePath;
	public  bool                          m_ReverseSuccess = false;

	/// <summary>
	/// Lane slot taken from the track. It scales the lane offset in _Sliding and the finish offset
	/// in _Finish, and OnFinished hands it back through SetNotUsingIndex.
	/// </summary>
	private int catIndex = 0;
	/// <summary>
	/// goal and win are read by the partner instance: goal means this runner has arrived, and win
	/// means it arrived first.
	/// </summary>
	private bool goal = false;
	private bool win = false;

	public CharacterState_Decoparts_SportsTrack(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_SportsTrack)
	{}

	/// <summary>
	/// Undoes the race pose and gives the slot back. Release, Finish and SetNotUsingIndex run only
	/// once the routine has bound a track and its parameters.
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();

		RestoreShadow();
		SetRotate( 0.0f );

		if (m_Decoparts != null && m_RoutineParam != null)
		{
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.Finish( m_RoutineParam );
			m_Decoparts.SetNotUsingIndex( catIndex );
		}
	}

	/// <summary>
	/// When the track is moved mid-race, this plays the tape animation, releases this runner and
	/// resets all slot use, not just this index, before the base behaviour runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		RestoreShadow();
		SetRotate( 0.0f );

		if (m_Decoparts != null && m_RoutineParam != null)
		{
			m_Decoparts.PlayGoalTapeAnimation(true);
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.SetResetIsUsingIndex();
		}
		animeManager.SetActiveShadow(true);

		return base.OnDecopartsMoving();
	}

	private CharacterState_Decoparts_SportsTrack _GetPartner()
	{
		return m_Decoparts.GetPartner( m_RoutineParam );
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Decoparts             = (SportsTrack) decoparts;
		m_RoutineParam          = (SportsTrack.RoutineParam) param_;
		m_NowState              = SportsTrack.MoveState.GO_LANDING_POINT;

		catIndex                = m_Decoparts.getCatIndex();
		// The slot is written into the shared parameters so that the route and finish offsets use
		// it.
		m_RoutineParam.index    = catIndex;

		// Each pass starts the current step and yields. The step sets the next state, so this loop
		// only repeats the dispatch until a step writes ABORT.
		while( true )
		{
			switch( m_NowState )
			{
			case SportsTrack.MoveState.GO_LANDING_POINT:
				RunAsyncAndBlockedResume( _GoLandingPoint() );
				yield return null;
				break;
			case SportsTrack.MoveState.WAIT_LANDING_POINT:
				RunAsyncAndBlockedResume( _WaitLandingPoint() ); 
				yield return null;
				break;
			case SportsTrack.MoveState.GO_TOP_POINT_3:
				RunAsyncAndBlockedResume( _GoTopPoint3() );
				yield return null;
				break;
			case SportsTrack.MoveState.WAIT_TOP_POINT_3:
				RunAsyncAndBlockedResume( _WaitTopPoint3() ); 
				yield return null;
				break;
			case SportsTrack.MoveState.GO_TOP_POINT_2:
				RunAsyncAndBlockedResume( _GoTopPoint2() );
				yield return null;
				break;
			case SportsTrack.MoveState.WAIT_TOP_POINT_2:
				RunAsyncAndBlockedResume( _WaitTopPoint2() ); 
				yield return null;
				break;
			case SportsTrack.MoveState.GO_TOP_POINT_1:
				RunAsyncAndBlockedResume( _GoTopPoint1() );
				yield return null;
				break;
			case SportsTrack.MoveState.WAIT_TOP_POINT_1:
				RunAsyncAndBlockedResume( _WaitTopPoint1() ); 
				yield return null;
				break;
			case SportsTrack.MoveState.FINISH:
				RunAsyncAndBlockedResume( _Finish() );
				yield return null;
				break;			
			case SportsTrack.MoveState.SLIDING:
				RunAsyncAndBlockedResume( _Sliding() );
				yield return null;
				break;
			case SportsTrack.MoveState.WAIT_PARTNER:
				RunAsyncAndBlockedResume( _Wait() ); 
				yield return null;
				break;
			default:
				Debug.Log ("@@@ In default.");
				yield return null;
				break;
			}

			if( m_NowState == SportsTrack.MoveState.ABORT )
			{
				// On abort with no partner left, the goal tape animation is played if the tape
				// object is still shown and the track animation is idle.
				if( _GetPartner() == null && m_Decoparts.decoAnimation.isPlaying == false && m_Decoparts.goalObject.activeSelf == true )
				{
					m_Decoparts.PlayGoalTapeAnimation(true);
				}
				break;
			}
		}

		// The runner leaves toward the exit point whether the race ended normally or was
		// abandoned.
		GotoRunningLinerNoNormalize( m_RoutineParam.exitPoint, false );
		yield return null;
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		// actionTimer starts at zero, so the very first frame already picks a new facing and may
		// call a free cat over.
		float actionTimer  = 0.0f;
		float limit        = m_Decoparts.maxWaitTime;
		// Registers as waiting so that a second runner can pair with it. If no partner is paired
		// yet, a spectator is summoned.
		m_Decoparts.Assign( this, m_RoutineParam );

		if( _GetPartner() == null )
		{
			m_Decoparts.SummonVisitor( character );
		}
		while( _GetPartner() == null && RequestingAbort() == false && 0 < limit )
		{
			float dt       = Time.deltaTime;
			actionTimer   -= dt;
			limit         -= dt;

			if( actionTimer < 0.0f )
			{
				// If no character is heading to the track, another free cat is sent. Otherwise the
				// wait budget shrinks by half the overshoot: an actionTimer of -0.02 takes a
				// further 0.01 off limit.
				if( decoparts.GetGotoDecopartsChara() == 0 )
				{
					character.GotoFreeCatToDecoparts( objManager , false, 1 );
				}
				else
				{
					limit += actionTimer * 0.5f;
				}

				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Decoparts.waitActionInterval;

				if( character.Direction != beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		
		// A runner that timed out or was aborted without a partner goes heartbroken and aborts.
		// With a partner, it goes on to sliding.
		if(_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			
			m_NowState = SportsTrack.MoveState.ABORT;
			yield return null;
		}
		else
		{
			m_NowState = SportsTrack.MoveState.SLIDING;
			yield return null;
		}
	}

	private IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goLandingPoints.ToArray(), false );
		yield return null;

		// The legs chain directly: the landing points lead to top point 3, then top point 2, then
		// top point 1.
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	private IEnumerator _WaitLandingPoint()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	private IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop3Points.ToArray(), false );
		yield return null;

		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _WaitTopPoint3()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop2Points.ToArray(), false );
		yield return null;

		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _WaitTopPoint2()
	{
		m_NowState = SportsTrack.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop1Points.ToArray(), false );
		yield return null;

		m_NowState = SportsTrack.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _WaitTopPoint1()
	{
		// Holds the Wait loop for about 0.1 seconds before the runner moves on to waiting for a
		// partner.
		animeManager.PlayLoop(CharaAnime.Wait);
		float waitTime = 0;
		float direction = 0;

		while( waitTime < 0.1f )
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;

			if ( 1.0f < direction )
			{
				Character.DIRECTION beforeDirection = character.Direction;
				direction = 0;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				if( character.Direction != beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		m_NowState = SportsTrack.MoveState.WAIT_PARTNER;
		yield return null;
	}

	private IEnumerator _Sliding()
	{
		HideShadow();
		// Only a runner that finds the tape hidden and the track animation idle shows the tape
		// again, so the second runner skips this.
		if (_GetPartner() != null &&
			m_Decoparts.decoAnimation.isPlaying == false &&
			m_Decoparts.goalObject.activeSelf == false )
		{
			m_Decoparts.PlayGoalTapeAnimation(false);
		}

		PlayJumpMotionAsync( GetPosition(), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );

		yield return null;
		foreach( SportsTrack.Route route in m_RoutineParam.runningPoints )
		{
			Vector3 fromPosition = GetPosition();
			// Each route point is shifted by baseOffset times the lane index, so index 2 runs
			// twice baseOffset from the index 0 line. The rotation is mirrored when the track is
			// turned.
			Vector3 toPosition   = route.p + m_Decoparts.baseOffset * m_RoutineParam.index;
			float charaRotate    = m_Decoparts.IsTurned() == false ? route.charaRotate : -route.charaRotate;

			Character.DIRECTION beforeDirection = character.Direction;
			// The x comparison picks the side from the direction of travel. reverseLR inverts that
			// choice, because ^ is applied after the comparison.
			character.SetLeftOrRight( fromPosition.x > toPosition.x ^ route.reverseLR );
			character.SetFrontOrBack( route.isFront );
			Character.DIRECTION currentDirection = character.Direction;

			// If the partner disappears mid-route, this runner sulks, the visitor leaves and the
			// race aborts.
			if( _GetPartner() == null )
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
				m_Decoparts.LeaveVisitor();
				yield return null;

				m_NowState = SportsTrack.MoveState.ABORT;
				yield break;
			}

			if( currentDirection != beforeDirection )
			{
				animeManager.UpdateImage();
			}

			// On the end segment, a runner whose partner has not yet reached the goal plays the
			// tape animation if the tape is shown and the track animation is idle.
			if( route.end == true &&
				_GetPartner().goal == false &&
				m_Decoparts.decoAnimation.isPlaying == false &&
				m_Decoparts.goalObject.activeSelf == true )
			{
				m_Decoparts.PlayGoalTapeAnimation(true);
			}

			// Jump segments hop straight to the target. Running segments pick a random animation
			// and speed, and pass the planar distance divided by that speed: 3 units at speed 1.5
			// gives 2.
			if( route.jump )
			{
				PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			}
			else
			{
				int animNum   = Random.Range( 0, route.anime.Length );
				float speed   = Random.Range( route.runningMinSpeed, route.runningMaxSpeed );

				PlayLoopAnimeAndTransformAsyncWithTapReaction( route.anime[animNum], toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset),
					charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / speed, false );
			}

			yield return null;

			// tumbleRate is the chance, per segment, of a fall that lasts 1 to 2 seconds before
			// the cat gets up.
			if( Random.value < route.tumbleRate )
			{
				animeManager.Play(CharaAnime.Tumble1);
				WaitForSecond( Random.Range( 1.0f, 2.0f ) );
				yield return null;
				PlayAnimeAsync(CharaAnime.Tumble2);
				yield return null;
			}
		}

		m_NowState = SportsTrack.MoveState.FINISH;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		Vector3 currentPos    = GetPosition();
		// The lane index spreads the finishers apart: index 2 adds (0.4, -0.4, -0.03).
		Vector3 charaOffset   = new Vector3( 0.2f, -0.2f, -0.015f ) * m_RoutineParam.index;
		SetPosition( currentPos + (charaOffset) );
		yield return null;

		if( _GetPartner() == null )
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			m_Decoparts.LeaveVisitor();
			yield return null;

			m_NowState = SportsTrack.MoveState.ABORT;
			yield break;
		}

		// The first to arrive sees the partner's win still false and claims the win. The second
		// sees it already set and loses.
		if( _GetPartner().win == false )
		{
			win      = true;
			goal     = true;
		}
		else
		{
			win      = false;
			goal     = true;   
		}

		animeManager.PlayLoop(CharaAnime.Wait);
		// Waits until the partner arrives or vanishes before reacting.
		while( _GetPartner() != null && _GetPartner().goal == false )
		{
			yield return null;
		}

		// The winner randomly plays Glad or FarmCare. The loser sulks and the visitor leaves.
		if( win )
		{
			switch(Random.Range(0, 2))
			{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3);
				yield return null;
				break;
				
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null; 
				break;
			}
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			m_Decoparts.LeaveVisitor();
			yield return null;
		}

		m_NowState = SportsTrack.MoveState.ABORT;
		yield return null;
	}
}
