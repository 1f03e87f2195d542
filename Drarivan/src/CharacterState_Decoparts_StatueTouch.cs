/*
 * Drives a character through one use of a StatueTouch decoration as a coroutine state.
 * DecopartsRoutine stores the routine parameter and the statue component, then runs LeftRoutine or
 * RightRoutine to its end. Each of these routines runs to the entry point, then to the first path
 * point, and loops the paint animation for a random time. It ends with a glad reaction. OnFinished
 * releases the statue, and OnDecopartsMoving resets the decoration's transform before the base
 * move.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Statue touch routine: LEFT and RIGHT differ only in the facing while painting, which is swapped
/// between them.
/// </summary>
public class CharacterState_Decoparts_StatueTouch : CharacterState_DecopartsBase
{
	private StatueTouch nyankoStatue;
	private StatueTouch.RoutineParam routineParam;
	private StatueTouch.RouteParam routeParam;
	private StatueTouch.ActionType actionType = StatueTouch.ActionType.NUM;

	public CharacterState_Decoparts_StatueTouch( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StatueTouch )
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored before the statue is released, and the release uses the same
		// useFlag and index it was reserved with.
		RestoreShadow();

		if( decoparts != null && routineParam != null )
		{
			((StatueTouch)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			// Scale and rotation are reset before the base move routine runs, so a half-played
			// pose is not carried along.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (StatueTouch.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent< StatueTouch >();

		// Only LEFT and RIGHT start a routine; any other action type leaves the switch, and the
		// state ends at once.
		switch( routineParam.actionType )
		{
		case StatueTouch.ActionType.LEFT:
			RunAsyncAndBlockedResume(LeftRoutine( routineParam, resumed ));
			yield return null;
			break;
		case StatueTouch.ActionType.RIGHT:
			RunAsyncAndBlockedResume(RightRoutine( routineParam, resumed ));
			yield return null;
			break;
		}
	}
	
	private IEnumerator LeftRoutine(StatueTouch.RoutineParam param, bool resumed )
	{
		//	ドキドキ触りに行くだね
		GotoRunningLinerNoNormalize( param.entryPoint, true );
		yield return null;

		//	ドキドキ的な顔で走っていく
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[0] ), true );
		yield return null;

		//	ドキドキ的な顔で絵を描くね
		if( nyankoStatue.reversFlag == false )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}

		PlayLoop( CharaAnime.PaintNonBlush );
		yield return null;

		// The paint loop runs for a random time in seconds counted down by frame delta, and then
		// the glad reaction plays.
		var time = Random.Range( param.timeMin, param.timeMax );
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		//	安心して嬉しい感じなってくるらしい
		PlayAnimeAsync( CharaAnime.GladMute2, false );

		yield return null;
	}
	
	/// <summary>
	/// This has the same steps as LeftRoutine and differs only in the facing table below, so a
	/// change to the approach or the timing has to be made in both.
	/// </summary>
	private IEnumerator RightRoutine(StatueTouch.RoutineParam param, bool resumed )
	{
		//	ドキドキ触りに行くだね
		GotoRunningLinerNoNormalize( param.entryPoint, true );
		yield return null;

		//	ドキドキ的な顔で走っていく
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[0] ), true );
		yield return null;

		//	ドキドキ的な顔で絵を描くね
		if( nyankoStatue.reversFlag == false )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		else
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}

		PlayLoop( CharaAnime.PaintNonBlush );
		yield return null;

		// As in LeftRoutine, a random time of zero or less skips the paint wait, and the glad
		// reaction then plays straight away.
		var time = Random.Range( param.timeMin, param.timeMax );
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		//	安心して嬉しい感じなってくるらしい
		PlayAnimeAsync( CharaAnime.GladMute2, false );

		yield return null;
	}
}
