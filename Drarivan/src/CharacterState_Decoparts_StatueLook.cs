/*
 * Makes a character run to a statue's entry point, stand facing it in a looping wait for a random
 * time, then play a glad animation. Only the IN action type starts this sequence; any other type
 * ends the routine at once. OnFinished returns useFlag, the character and the index to the statue
 * once parameters are set.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StatueLook : CharacterState_DecopartsBase
{
	private StatueLook nyankoStatue;
	private StatueLook.RoutineParam routineParam;
	private StatueLook.RouteParam routeParam;
	private StatueLook.ActionType actionType = StatueLook.ActionType.NUM;

	public CharacterState_Decoparts_StatueLook( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StatueLook )
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		if( decoparts != null && routineParam != null )
		{
			((StatueLook)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	/// <summary>
	/// Resets the decoration's scale and rotation before running the base moving routine.
	/// </summary>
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
		routineParam = (StatueLook.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent< StatueLook >();

		switch( routineParam.actionType )
		{
		case StatueLook.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine( routineParam, resumed ));
			yield return null;
			break;
		}
	}
	
	private IEnumerator InRoutine(StatueLook.RoutineParam param, bool resumed )
	{
		//	ドキドキ見られてみたいだね
		GotoRunningLinerNoNormalize( param.entryPoint, true );
		yield return null;

		//	ドキドキ的な顔で見る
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

		animeManager.PlayLoop( CharaAnime.Wait, false );
		yield return null;

		var time = Random.Range( param.timeMin, param.timeMax );
		// Counts down by frame time. For example, a time of 1.5 at a steady 60 fps ends after
		// about 90 frames.
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		//	これちがうのね・・・なんか	きづいて嬉しいみたいなね。
		PlayAnimeAsync( CharaAnime.GladMute2, false );

		yield return null;
	}
}
