/*
 * Drives a character through one use of a StatueSit decoration as a coroutine state.
 * DecopartsRoutine stores the routine parameter and the statue component, then runs InRoutine to
 * its end when the action is IN. OnFinished gives the same useFlag and index back to the statue
 * through Finish. OnDecopartsMoving puts the decoration back to unit scale and zero rotation
 * before the base move runs.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Statue sit routine: walk to the statue, sit with the shadow hidden for a random time, stand up
/// and walk back to the entry point.
/// </summary>
public class CharacterState_Decoparts_StatueSit : CharacterState_DecopartsBase
{
	private StatueSit nyankoStatue;
	private StatueSit.RoutineParam routineParam;
	private StatueSit.RouteParam routeParam;
	private StatueSit.ActionType actionType = StatueSit.ActionType.NUM;

	public CharacterState_Decoparts_StatueSit( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StatueSit )
	{
	}

	public override void OnFinished()
	{
		// The shadow is turned back on here because an aborted InRoutine can stop between
		// HideShadow and its own RestoreShadow.
		RestoreShadow();

		if( decoparts != null && routineParam != null )
		{
			((StatueSit)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (StatueSit.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent< StatueSit >();

		switch( routineParam.actionType )
		{
		// Any action type other than IN falls through the switch, so the state ends with no
		// movement.
		case StatueSit.ActionType.IN:
            {
                RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                yield return null;
                break;
            }
		}
	}
	
	private IEnumerator InRoutine(StatueSit.RoutineParam param, bool resumed )
	{
		//	遠くに行く
		GotoRunningLinerNoNormalize( param.entryPoint, true );
		yield return null;

		//	立ち位置
		GotoWalkLinerNoNormalize( TransformPoint( param.param.path ) );
		yield return null;

		//	後々顔の向き変える
		if( nyankoStatue.reversFlag == false )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		else
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
		}

		// The sitting spot is the last point on the path, and the sit-down target is 0.4 below it.
		var sitPos = param.param.path[param.param.path.Length-1];
		// 腰掛ける
		////isMyRoomと同じ　キャラ見切れなくていやなの
		//	影あり演出おかしい
		HideShadow();
		// Sitdown moves the character to the lowered spot while it plays, and Situp later returns
		// it to sitPos itself.
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, TransformPoint( sitPos - Vector3.up * 0.4f ) );
		yield return null;
		PlayLoop( CharaAnime.Sit );

		// 待機
		var time = Random.Range( param.timeMin, param.timeMax );
		// The random seconds are counted down by frame time, so a result of zero or less skips the
		// wait and the character stands up at once.
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		//	立ち上がる
		PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint( sitPos ) );
		yield return null;

		//	反応より前に呼んどかないとおかしい
		RestoreShadow();

		//	帰る
		GotoWalkLinerNoNormalize( param.entryPoint );
		yield return null;
	}
}
