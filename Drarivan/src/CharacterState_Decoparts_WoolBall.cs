/*
 * Runs a character's play session with a WoolBall decoration. Only the BALL action type does
 * anything; every other type falls through and ends at once. The character runs to the entry
 * point, walks the path and sits at its last point. It swats the ball for a while, launches it six
 * to nine times with rising power, then stands up, cheers and walks back. OnFinished and
 * OnDecopartsMoving both restore the shadow, which the sit and the stand-up hide.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_WoolBall : CharacterState_DecopartsBase
{
	private WoolBall		nyankoDeco;
	private WoolBall.RoutineParam		routineParam;
	private WoolBall.RouteParam			routeParam;

	private WoolBall.ActionType actionType = WoolBall.ActionType.NUM;

	// -------------------------------------------------------
	public CharacterState_Decoparts_WoolBall( Character chara, CharacterAnimeManager anime, object param, bool resume ) 
		: base ( chara, anime, CharacterState.Decoparts_WoolBall ) {}
	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	public override void OnFinished()
	{
		// Restores the shadow first, because an exit during the sit would otherwise leave it
		// hidden.
		RestoreShadow();

		// routineParam is still null if the state ends before DecopartsRoutine runs.
		if (decoparts != null && routineParam != null)
		{
			((WoolBall)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			// Puts the decoration's scale and rotation back to identity before the base moving
			// logic runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (WoolBall.RoutineParam)param_;
		nyankoDeco = decoparts.GetComponent<WoolBall>();

		WoolBall.ActionType type = routineParam.actionType;
		switch (type)
		{
		case WoolBall.ActionType.BALL:
		{
			RunAsyncAndBlockedResume(BallRoutine(routineParam,true), null);
				yield return null;
			}break;
		default: break;
		}
	}


	// -------------------------------------------------------
	private IEnumerator BallRoutine( WoolBall.RoutineParam param, bool side )
	{
		// Runs to the entry point. The yield that follows hands control back until the move
		// request is handled.
		GotoRunningLinerNoNormalize( param.entryPoint, false, 1f, false );

		yield return null;


				// Faces Left unless the decoration reports IsTurned, in which case it faces Right.
				// The same check is repeated after the path walk.
				if( !nyankoDeco.IsTurned() )
					character.Direction = Character.DIRECTION.Left;
				else
					character.Direction = Character.DIRECTION.Right;


				GotoWalkLinerNoNormalize( TransformPoint( param.param.path ) );
				yield return null;


				if( !nyankoDeco.IsTurned() )
					character.Direction = Character.DIRECTION.Left;
				else
					character.Direction = Character.DIRECTION.Right;

				HideShadow();
				// The sit animation moves the character 0.7 units below the last path point. The
				// next step sets it back onto the point itself.
				PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.param.path[param.param.path.Length - 1] - Vector3.up * 0.7f ), -1f );


				yield return null;
				SetPosition( TransformPoint( param.param.path[param.param.path.Length - 1] ) );

				PlayLoop( CharaAnime.JyareruLoopWait );
				yield return null;


				float time = 2f;
				nyankoDeco.SetUse( true );
				PlayAnimeAsync( CharaAnime.Jyareru );

				yield return null;

				PlayLoop( CharaAnime.JyareruLoop );
				// Swats for at least two seconds, and keeps going while the ball is still active.
				while( time > 0f || nyankoDeco.IsActiveBall() )
				{
					nyankoDeco.SetActBallAngle( true );
					time -= Time.deltaTime;

					yield return null;
				}

				nyankoDeco.SetActBallAngle( false );
				float power = 0.5f;
				// The integer Random.Range excludes 10, so there are 6 to 9 launches. Power rises
				// by 0.1 per launch: 0.5, 0.6, and so on, up to 1.3 on a ninth launch.
				int count = Random.Range( 6, 10 );
				PlayLoop( CharaAnime.JyareruLoop );
				while( count > 0 )
				{
					// A new launch happens only once the previous ball is no longer active. The
					// count therefore tracks completed launches, not frames.
					if( ! nyankoDeco.IsActiveBall() )
					{
						count --;
						nyankoDeco.ActiveBall( true, power );
						power += 0.1f;
					}

					yield return null;
				}

				time = 2f;
				// This time the two-second timer only runs down while the ball is idle. Time spent
				// with an active ball does not count.
				while( time > 0f || nyankoDeco.IsActiveBall() )
				{
					if( ! nyankoDeco.IsActiveBall() )
					{
						nyankoDeco.SetActBallAngle( true );
						time -= Time.deltaTime;
					}

					yield return null;
				}

				PlayAnimeAsync( CharaAnime.Jyareru );
				yield return null;
				nyankoDeco.SetUse( false );
				nyankoDeco.SetActBallAngle( false );


				Vector3 stand = TransformPoint( param.param.path[param.param.path.Length - 1] );
				// Mirrors the sit: starts 0.4 units below the last path point and moves up onto
				// it.
				SetPosition( stand - Vector3.up * 0.4f );

					HideShadow();
				PlayAnimeAndMoveAsync( CharaAnime.Situp, stand, -1f );

				yield return null;
				SetPosition( stand );
					RestoreShadow();

				PlayLoop( CharaAnime.Wait );
				PlayAnimeAsync( CharaAnime.Glad, 3,false );
				yield return null;


				// Steps onto the stand point, then walks back to the entry point to end the
				// routine.
				GotoWalkLinerNoNormalize( stand );
				yield return null;

				GotoWalkLinerNoNormalize( param.entryPoint );
				yield return null;
	}
}
