/*
 * Moves a character through a chair decoration. It runs to the entry point, then to path[0] and
 * path[1] in front of the seat, and faces left unless the chair reports IsTurned. It then sits
 * while moving onto path[2], stays seated for a random time, stands back to path[1] and runs out
 * to path[0]. DecopartsRoutine stores the routine parameters that OnFinished later hands to the
 * chair's Finish. OnDecopartsMoving resets the decoration's transform before deferring to the base
 * handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Chair2 : CharacterState_DecopartsBase {
	private Chair2 nyankoStatue;
	private Chair2.RoutineParam routineParam;
	private Chair2.RouteParam routeParam;
	private Chair2.ActionType actionType = Chair2.ActionType.NUM;

	public CharacterState_Decoparts_Chair2( Character chara, CharacterAnimeManager anime, object param, bool resume )
			: base( chara, anime, CharacterState.Decoparts_Chair2 )
	{ }

	/// <summary>
	/// Restores the shadow first because the sitting steps hide it, then reports to the chair only
	/// once DecopartsRoutine has stored routineParam.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		if( decoparts != null && routineParam != null ) {
			((Chair2)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(decoparts != null)
		{
			// そのままでは不自然な動きになる可能性があるので初期化処理
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// ブロック処理
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Chair2.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Chair2>();
		// Only action type 0 is handled; any other value ends the routine before the character
		// moves at all.
		if (routineParam.actionType != 0) {
			yield break;
		}
		RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
		yield return null;
	}

	private IEnumerator InRoutine(Chair2.RoutineParam param, bool resumed)
	{

		// 入口へ移動
		GotoRunningLiner( param.entryPoint );	// 入口へ移動
		yield return null;

		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ 0 ] ) );	// 椅子の手前
		yield return null;

		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ 1 ] ) );	// 椅子の前
		yield return null;

		if (!nyankoStatue.IsTurned()) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		HideShadow();
		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.param.path[ 2 ] ), 0.5f );	// 椅子の上へ座る
		yield return null;

		HideShadow();
		animeManager.PlayLoop( CharaAnime.Sit ); // 座る
		yield return null;

		// 椅子の上で一定時間待つ
		for( float time = UnityEngine.Random.Range( param.timeMin, param.timeMax );
				time > 0.0f; time -= Time.deltaTime ) {
			yield return null;
		}
		// 立ち上がって

		HideShadow();
		PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint( param.param.path[ 1 ] ), 0.5f );
		yield return null;
		RestoreShadow();

		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ 0 ] ) );	// 椅子の手前
		yield return null;
	}

}
