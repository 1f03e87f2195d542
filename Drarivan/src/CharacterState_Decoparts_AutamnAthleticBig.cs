/*
 * Runs one character through the large autumn athletic course. DecopartsRoutine sends the
 * character to the entry point, waits according to its actor type, then runs the route list
 * through _GoRoutes. When a route is a slide point, the character queues at the top, waits until
 * the decoration allows sliding and runs the slide routes. _GoRoutes reports how a run ended
 * through the public exit, slideTurn and interruption fields, which DecopartsRoutine reads once
 * the nested coroutine returns, while beforeActionType carries the previous step's action between
 * routes. OnFinished and OnDecopartsMoving restore rotation and shadow and hand the decoration
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

//=----------------------------------------------------------------------------
/// <summary>
/// 秋装飾：運動場（大会場）
/// </summary>
public class CharacterState_Decoparts_AutamnAthleticBig : CharacterState_DecopartsBase
{
	/// <summary>
	/// Action of the last completed route; starting at JUMP means the first jump gets no
	/// m_JumpOffset and the first SLIDE plays the sit-down transition.
	/// </summary>
	private AutamnAthleticBig.ActionType beforeActionType = AutamnAthleticBig.ActionType.JUMP;  //!< 前回の動き
	private AutamnAthleticBig.RoutineParam m_Param;			//!< パラメータ
	private AutamnAthleticBig m_Decoparts;

	/// <summary>
	/// Set by _GoRoutes on a route marked end or interruption; DecopartsRoutine then leaves the
	/// course toward endPoint.
	/// </summary>
	public bool exit;				//!< 完了フラグ
	/// <summary>
	/// Set by _GoRoutes on a slide point and cleared by DecopartsRoutine before it queues for the
	/// slide.
	/// </summary>
	public bool slideTurn;			//!< 途中降りフラグ
	/// <summary>
	/// Rolled from CanTumble when sliding starts; makes the slide use Jumping4 and m_TumbleOffset
	/// instead of the seated slide.
	/// </summary>
	public bool tumble;
	public bool interruption;		//!< 中断フラグ

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public CharacterState_Decoparts_AutamnAthleticBig( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base(chara,anime,CharacterState.Decoparts_AutamnAthleticBig)
	{
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate( 0.0f );
		// Finish receives the use flag and this character's index, releasing its slot on the
		// decoration.
		if( decoparts != null && m_Param != null ) ( decoparts as AutamnAthleticBig ).Finish( m_Param.useFlag, m_Param.index );
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate( 0.0f );
		animeManager.SetActiveShadow(true);

		if(decoparts != null)
		{
			( decoparts as AutamnAthleticBig ).OnMove();
		}
		return base.OnDecopartsMoving();
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts = decoparts as AutamnAthleticBig;
        m_Param = param_ as AutamnAthleticBig.RoutineParam;
		// Playing stays true until the character reaches the exit branch below.
		m_Param.Playing = true;
		GotoRunningLiner( m_Param.entryPoint, false, true );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait, false );
		// Each actor type idles for a random time only if the decoration reports a state of that
		// kind: crawl visitors for 1 to waitTime/2 seconds, rope visitors for waitTime/1.5 to 4
		// seconds.
		if( m_Param.Ctype == AutamnAthleticBig.ActorType.CRAWL_VISITOR )
		{
			if( m_Decoparts.HasStateCrawl() )
			{
				LookAround( Random.Range( 1.0f, m_Decoparts.waitTime / 2.0f ), true, 1.0f );
				yield return null;
			}
		}
		else if( m_Param.Ctype == AutamnAthleticBig.ActorType.ROPE_VISITOR_LEFT )
		{
			if( m_Decoparts.HasStateRopeLeft() )
			{
				LookAround( Random.Range( m_Decoparts.waitTime / 1.5f, 4.0f), true, 1.0f );
				yield return null;
			}
		}
		else if( m_Param.Ctype == AutamnAthleticBig.ActorType.ROPE_VISITOR_RIGHT )
		{
			if( m_Decoparts.HasStateRopeRight() )
			{
				LookAround( Random.Range( m_Decoparts.waitTime / 1.5f, 4.0f), true, 1.0f );
				yield return null;
			}
		}
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop / 2.0f);

		RunAsyncAndBlockedResume( _GoRoutes( m_Param.routes ) );
		yield return null;

		// Everything after the course is skipped when the state was aborted during _GoRoutes.
		if(RequestingAbort() == false)
		{
			if( slideTurn )
			{
				slideTurn = false;
				// Queueing at the top: while waiting is allowed, the character poses through
				// _WaitRoutes when others are waiting, or looks around, each time for half of
				// waitTime.
				while( m_Decoparts.CanStateWait() )
				{
					if( m_Decoparts.GetWaitCharacterCount() > 0 )
					{
						RunAsyncAndBlockedResume( _WaitRoutes(m_Param.routes, m_Decoparts.waitTime / 2.0f) );
					}
					else
					{
						LookAround( m_Decoparts.waitTime / 2.0f, true, 1.0f );
					}
					yield return null;
				}
				m_Param.State = AutamnAthleticBig.State.WAIT;
				animeManager.PlayLoop( CharaAnime.Wait, false );
				yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop );

				// The character keeps looking around for as long as CanStateSlide returns true,
				// and only then faces endPoint and starts.
				while(m_Decoparts.CanStateSlide())
				{
					LookAround( m_Decoparts.waitTime / 2.0f, true, 1.0f);
					yield return null;
				}
 
				SetLookDirection( m_Param.endPoint );

				PlayAnimeAsync( CharaAnime.Glad, 1, false ); // きっかけエモ
				// State and tumble are set before the slide routes run, because _GoRoutes reads
				// tumble for the animation and moves State to END past the halfway route.
				m_Param.State = AutamnAthleticBig.State.SLIDE;
				tumble = m_Decoparts.CanTumble();
				yield return null;

				RunAsyncAndBlockedResume( this._GoRoutes( m_Param.slide, true ) );
				yield return null;
			}

			// A course that ended without exit hands the character over to GotoDecoparts and calls
			// Exit.
			if( !exit )
			{
				character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null), false );
				yield return null;

				Exit();
				yield return null;
			}

			// Applies the mirrored slide-end offset, then reacts: Angry after a tumble, otherwise
			// Surprise or FarmCare with equal chance from Random.Range(0,2).
			Vector3 position = character.transform.localPosition;
			position += m_Decoparts.RevisionTurn( m_Decoparts.m_SlideEndOffset );
			character.transform.localPosition = position;
			if( tumble )
			{
				PlayAnimeAsync( CharaAnime.Angry, 1, false); // きっかけエモ
				yield return null;
			}
			else
			{
				switch(Random.Range(0,2))
				{
					case 0 : PlayAnimeAsync( CharaAnime.Surprise, 1, false); yield return null; break;
					case 1 : PlayAnimeAsync( CharaAnime.FarmCare, 1, false); yield return null; break;
				}
			}

			if( exit )
			{
				m_Param.Playing = false;

				// An interrupted run first jumps down to half a unit in front of endPoint (z minus
				// 0.5) before walking to it.
				if( interruption )
				{
					animeManager.SetActiveShadow(true);
					SetLookDirection( m_Param.entryPoint );
					var p = m_Param.endPoint; p.z -= 0.5f;
					PlayJumpMotionAsync( p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
					yield return null;
				}

				m_Param.State = AutamnAthleticBig.State.END;
				animeManager.SetActiveShadow(true);
				SetLookDirection( m_Param.endPoint );
				GotoWalkLinerNoNormalize( m_Param.endPoint );
				yield return null;
			}

		}
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _GoRoutes( AutamnAthleticBig.Route[] routes , bool slide = false)
	{
		// Each target is route.point plus m_BaseOffset; JUMP and SLIDE move the character
		// themselves and set moved, while the other types only choose speed and animation for the
		// timed move below.
		for (int index = 0; index < routes.Length; index++)
		{
			var route = routes[index];
			// 移動タイプ
            AutamnAthleticBig.ActionType moveType = route.actionType;

            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.point + m_Decoparts.m_BaseOffset;
            float moveSpeed = character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			character.Direction = _GetDirection( fromPosition, toPosition );
			bool moved = false;

			switch (moveType)
			{
				case AutamnAthleticBig.ActionType.CRAWL:
					moveSpeed = route.runningSpeed;
					// Climbs when the target is above the current local y, descends otherwise,
					// using route.runningSpeed as an absolute speed.
					animeType = (character.transform.localPosition.y < toPosition.y) ? CharaAnime.Climbing : CharaAnime.Descending;
					break;

				case AutamnAthleticBig.ActionType.ROPE:
					animeType = CharaAnime.RopeClimbing;
					moveSpeed = route.runningSpeed;
					if( m_Decoparts.IsTurned() ) character.Direction = Character.DIRECTION.Right;
					break;

				case AutamnAthleticBig.ActionType.RUN:
					// RUN scales the running speed, e.g. 2.0 × 1.5 = 3.0 units per second; ACTION
					// does the same after a pose and a look-around, each half of waitTime.
					moveSpeed = character.RunningSpeed * route.runningSpeed;
					animeType = CharaAnime.Run;
					break;

				case AutamnAthleticBig.ActionType.ACTION:
					moveSpeed = character.RunningSpeed * route.runningSpeed;
					animeType = CharaAnime.Run;
					RunAsyncAndBlockedResume( _WaitRoutes(m_Param.routes, m_Decoparts.waitTime / 2.0f) );
					LookAround( m_Decoparts.waitTime / 2.0f, true, 1.0f );
					break;

				case AutamnAthleticBig.ActionType.JUMP:
					// The offset applies only when the previous route was not a jump, so chained
					// jumps land on the route points; route.jumpHeight lowers the arc.
					Vector3 jOffset = (beforeActionType == AutamnAthleticBig.ActionType.JUMP) ? Vector3.zero : m_Decoparts.RevisionTurn( m_Decoparts.m_JumpOffset );
					PlayJumpMotionAsync( toPosition + jOffset, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT - route.jumpHeight );
					yield return null;
					moved = true;
					break;

				case AutamnAthleticBig.ActionType.SLIDE:
					// During the slide routes, once index passes half the count (index 3 of 5,
					// since 5/2 is 2 in integer division), State moves from SLIDE to END.
					if( slide && routes.Length / 2 < index )
					{
						if( m_Param.State == AutamnAthleticBig.State.SLIDE ) m_Param.State = AutamnAthleticBig.State.END;
					}
					character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
					// The first slide segment hides the shadow and sits down (or plays Jumping4)
					// at m_SitdownOffset over sitdownTime; later consecutive slides skip this.
					if( beforeActionType != AutamnAthleticBig.ActionType.SLIDE )
					{
						animeManager.SetActiveShadow(false);
						PlayAnimeAndTransformAsync( !tumble ? CharaAnime.Sitdown : CharaAnime.Jumping4,
													fromPosition + m_Decoparts.RevisionTurn( m_Decoparts.m_SitdownOffset ) , 0.0f, m_Decoparts.sitdownTime );
						yield return null;
					}
					// Duration is the XY distance over slideSpeed, ignoring z; 3 units at speed 6
					// takes 0.5 seconds.
					PlayLoopAnimeAndTransformAsync(	!tumble ? CharaAnime.Sit :  CharaAnime.Jumping4,
													 !tumble ? toPosition  : toPosition + m_Decoparts.RevisionTurn( m_Decoparts.m_TumbleOffset), 0.0f,
													((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed );

					yield return null;
					moved = true;
					break;
			}
			if( !moved )
			{
				// Leaving a slide for a normal move shows Situp frame 1 for one frame and turns
				// the shadow back on.
				if( beforeActionType == AutamnAthleticBig.ActionType.SLIDE )
				{
					animeManager.SetFrame(CharaAnime.Situp, 1);
					yield return null;
					animeManager.SetActiveShadow(true);
				}
				// Duration is the XY distance over moveSpeed; 4 units at speed 2 takes 2 seconds.
				PlayLoopAnimeAndTransformAsync( animeType, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed );

				yield return null;
			}

			// A slidePoint, interruption or end flag stops the run at once, so beforeActionType is
			// updated and the final shadow reset reached only when the run goes on.
			if( route.slidePoint )
			{
				slideTurn = true;
				yield break;
			}
			else if( route.interruption )
			{
				interruption = true;
				exit = true;
				yield break;
			}
			else if( route.end )
			{
				exit = true;
				yield break;
			}
			else
			{
				beforeActionType = moveType;
			}
		}

		animeManager.SetActiveShadow(true);
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _WaitRoutes( AutamnAthleticBig.Route[] routes ,float interval)
	{
		// Picks one of four poses and loops it for interval seconds.
		float p_time = interval;
		float t = 0;
		int type = Random.Range(0,4);
		while(t < p_time)
		{
			t += Time.deltaTime;
			switch(type)
			{
				case 0 : animeManager.PlayLoop( CharaAnime.FastTurn, false ); break;
				case 1 : animeManager.PlayLoop( CharaAnime.SigPose, false ); break;
				case 2 : animeManager.PlayLoop( CharaAnime.FishingSuccess, false ); break;
				case 3 : animeManager.PlayLoop( CharaAnime.Dance, false ); break;
			}
			yield return null;
		}
		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	Character.DIRECTION _GetDirection( Vector3 from, Vector3 to )
	{
		// ORs a horizontal and a vertical DIRECTION value as bit flags; the target counts as Back
		// unless it is at least 0.3 lower, e.g. from y 1.0 to 0.8 gives Back, to 0.6 gives Front.
		Character.DIRECTION direction = (Character.DIRECTION)( (from.x < to.x   ? (int)Character.DIRECTION.Right : (int)Character.DIRECTION.Left) |
															   (from.y < to.y+0.3f ? (int)Character.DIRECTION.Back  : (int)Character.DIRECTION.Front ));
		return direction;
	}
}
