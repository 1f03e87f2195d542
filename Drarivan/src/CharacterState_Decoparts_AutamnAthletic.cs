/*
 * Drives one character through the autumn athletic decoration. DecopartsRoutine walks the
 * landing-point routes, acts at the action point, jumps to the exit point and, when the parameter
 * asks for it, returns the swing to its start. The route, swing and jump steps run as nested
 * coroutines through RunAsyncAndBlockedResume, and they share the routineParam and athletic fields
 * that DecopartsRoutine sets first. The decoration's WaitPoint1, WaitPoint2 and Swing flags work
 * as gates between characters using the equipment in turn. OnFinished and OnDecopartsMoving
 * release those gates and call Finish with the use flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

//=----------------------------------------------------------------------------
/// <summary>
/// 秋装飾：運動場
/// </summary>
public class CharacterState_Decoparts_AutamnAthletic : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine; OnFinished and OnDecopartsMoving skip Finish while it
	/// is still null, so a routine that never started releases nothing.
	/// </summary>
	AutamnAthletic.RoutineParam routineParam;

	/// <summary>
	/// AutamnAthletic component read by the route and swing coroutines for flags and points, so
	/// DecopartsRoutine must assign it before starting them.
	/// </summary>
	AutamnAthletic athletic;

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public CharacterState_Decoparts_AutamnAthletic( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base(chara,anime,CharacterState.Decoparts_AutamnAthletic)
	{
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow( true );
		RestoreShadow( );
		if( decoparts != null && routineParam != null ) ( decoparts as AutamnAthletic ).Finish( routineParam.useFlag );
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow( true );
		RestoreShadow( );
		// When the decoration is moved mid-use, the swing is put back at rest and all three gate
		// flags are cleared before Finish, so no waiting character stays blocked on a flag nobody
		// will change.
		if( decoparts != null && routineParam != null )
		{
			( decoparts as AutamnAthletic ).ResetSwingPosition( );
			( decoparts as AutamnAthletic ).Swing = false;
			( decoparts as AutamnAthletic ).WaitPoint1 = false;
			( decoparts as AutamnAthletic ).WaitPoint2 = false;
			( decoparts as AutamnAthletic ).Finish( routineParam.useFlag );
		}
		return base.OnDecopartsMoving();
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = param_ as AutamnAthletic.RoutineParam;

		// Route offsets are relative to the decoration, so adding this base turns actionPoint and
		// exitPoint into positions in the character's parent space.
		Vector3 basePosition = decoparts.transform.localPosition;
		athletic = decoparts.GetComponent<AutamnAthletic>();
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;

		//=-------------------------------------
		// AI アクションルート最後の位置へ行くために起動
		//=-------------------------------------
		RunAsyncAndBlockedResume(_GoActionRoute());
		yield return null;

		// Snaps to the action point, then plays FarmCare when Random.value is below 0.7 (about 70%
		// of runs), otherwise GladMute2 with argument 5.
		SetPosition( toPosition );
		if( Random.value < 0.7f )
		{
			PlayAnimeAsync( CharaAnime.FarmCare , false );
			yield return null;
		}
		else
		{
			PlayAnimeAsync( CharaAnime.GladMute2 , 5, false );
			yield return null;
		}

		SetLookDirection( exitPosition );
		PlayJumpMotionAsync( exitPosition , DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT );
		yield return null;
	
		// Only a character that rode the swing returns it: it stands in Wait while _SwingReturn
		// pulls the seat back and clears Swing for the next rider.
		if( routineParam.swing )
		{
			animeManager.PlayLoop( CharaAnime.Wait, false );
			RunAsyncAndBlockedResume( _SwingReturn( ) );
			yield return null;
		}

		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _GoActionRoute()
	{
		// Copies the landing points so reversing them for the reverse direction leaves the
		// parameter's own collection in order.
		List<AutamnAthletic.Route> routes = new List<AutamnAthletic.Route>( routineParam.landingPoints );
		if(routineParam.reverse) routes.Reverse();

		foreach( var route in routes )
		{
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p;

			// 左向き、右向きを切替
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.turn);
			// 表示についている順番を切替
			character.SetFrontOrBack(route.front);

			// Finish runs as soon as a route marked end is reached, before that route's move, so
			// the decoration is released while the character is still travelling.
			if( route.end ) athletic.Finish( routineParam.useFlag );
			// At a wait point the character idles until the user ahead clears the gate flag or the
			// state is aborted; this character sets the flags only after its own move below, so it
			// holds back the next one.
			if( route.waitPoint1 )
			{
				animeManager.PlayLoop(CharaAnime.Wait, false);
				while (!RequestingAbort() && athletic.WaitPoint1)
				{
					LookAround( 2.0f, true, 1.0f );
					yield return null;
				}
			}
			if( route.waitPoint2 )
			{
				animeManager.PlayLoop(CharaAnime.Wait, false);
				while (!RequestingAbort() && athletic.WaitPoint2)
				{
					LookAround( 2.0f, true, 1.0f );
					yield return null;
				}
			}

			// The action type picks how route.p is reached; Jump and Swing run their own
			// coroutines, and SitUp moves with the sit-up animation over routineParam.sitTime.
			switch(route.type)
			{
				case AutamnAthletic.ActionType.Walk:
					GotoWalkLinerNoNormalize( toPosition );
					break;

				case AutamnAthletic.ActionType.Run:
					GotoRunningLinerNoNormalize( toPosition, false );
					break;

				case AutamnAthletic.ActionType.Jump:
					RunAsyncAndBlockedResume( _Jump(route) );
					break;

				case AutamnAthletic.ActionType.Swing:
					RunAsyncAndBlockedResume( _Swing(toPosition) );
					break;

				case AutamnAthletic.ActionType.SitUp:
					PlayAnimeAndMoveAsync( CharaAnime.Situp, toPosition, routineParam.sitTime );
					break;
			}
			yield return null;

			// Leaving the first wait point raises WaitPoint1 so the next character stops there;
			// passing the second lowers WaitPoint1 and raises WaitPoint2, moving the gate forward.
			if( route.waitPoint1 )
			{
				athletic.WaitPoint1 = true;
			}
			if( route.waitPoint2 )
			{
				athletic.WaitPoint1 = false;
				athletic.WaitPoint2 = true;
			}
		}

		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _Swing( Vector3 target )
	{
		// Seat points and the rider offset are mirrored by RevisionTurn; the character then waits
		// in Wait while another rider's Swing flag is still set.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 charaOffset = athletic.RevisionTurn(athletic.charaOffset);
		Vector3 fromPosition = athletic.RevisionTurn(athletic.swingFromPoint);
		Vector3 toPosition = athletic.RevisionTurn(athletic.swingToPoint);
		SetLookDirection( toPosition + basePosition );
		animeManager.PlayLoop(CharaAnime.Wait, false);
		while( !RequestingAbort() && athletic.Swing)
		{
			yield return null;
		}

		// After sitting down, WaitPoint2 is cleared so the queued character can advance, and Swing
		// is raised to block other riders until _SwingReturn clears it.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, target, routineParam.sitTime);
		yield return null;
		athletic.WaitPoint2 = false;
		athletic.Swing = true;
		animeManager.PlayLoop( CharaAnime.Sit , false );

		// Each frame t grows by frame time plus acceleration, and acceleration grows 20% per frame
		// once t passes a seventh of swingSpeed; with swingSpeed 7 and acceleration 0.01, steps
		// after t reaches 1 add 0.012, 0.0144 and so on, so the ride speeds up toward its end.
		float t = 0;
		float time = athletic.swingSpeed;
		float acceleration = athletic.acceleration;
		while( t < time )
		{
			
			if(t >= time / 7) acceleration *= 1.2f;
			t += Time.deltaTime + acceleration;
			Vector3 swingPos = Vector3.Lerp(fromPosition, toPosition, t / time);
			athletic.SetSwingPosition(swingPos);
			SetPosition( swingPos + basePosition + charaOffset );
			yield return null;
		}
		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _Jump( AutamnAthletic.Route route )
	{
		SetLookDirection( route.p );
		bool jumpTurn = false;
		// Copies movePath so reversing it leaves the route's list intact; a turning jump is rolled
		// only when the path has points, with chance jumpTurnRate.
		List<Vector3> path = new List<Vector3>(route.movePath);
		if(routineParam.reverse)
		{
			path.Reverse();
		}
		if(path != null && path.Count > 0)
		{
			jumpTurn = Random.value < route.jumpTurnRate;
		}
		// ジャンプ方向
		if(jumpTurn)
		{
			// Each point goes through the decoration's TransformPoint and is reached with FastTurn
			// in length / route.speed seconds, e.g. 2 units at speed 4 takes 0.5 seconds.
			for(int jumpPointIndex = 0 ; jumpPointIndex < path.Count ; jumpPointIndex++)
			{
				var target = athletic.TransformPoint(path[jumpPointIndex]);
				float length = (GetPosition() - target).magnitude;
				PlayLoopAnimeAndMoveAsync( CharaAnime.FastTurn, target, length / route.speed );
				yield return null;
			}
		} 
		else
		{
			PlayJumpMotionAsync( route.p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
			yield return null;
		}
	
		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _SwingReturn()
	{
		// Moves the empty seat from its end point back to its start six times faster than a ride;
		// with swingSpeed 3 the return takes 0.5 seconds, after which Swing is cleared.
		Vector3 fromPosition = athletic.RevisionTurn(athletic.swingToPoint);
		Vector3 toPosition = athletic.RevisionTurn(athletic.swingFromPoint);
		float t = 0;
		float time = athletic.swingSpeed;
		while( t < time )
		{
			t += Time.deltaTime * 6;
			Vector3 swingPos = Vector3.Lerp(fromPosition, toPosition, t / time);
			athletic.SetSwingPosition(swingPos);
			yield return null;
		}
		athletic.Swing = false;
		yield return null;
	}
}
