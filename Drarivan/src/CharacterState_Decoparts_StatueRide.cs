/*
 * Takes a character onto a statue seat and back. It runs to the entry point, runs to path[0],
 * jumps to path[1] and sits. It waits a random 5 to 10 seconds with occasional fidgeting, then
 * stands and jumps back to path[0]. Path points are in the statue's local frame and go through
 * TransformPoint. Only the IN action type runs this, and OnFinished returns useFlag, the character
 * and the index to the statue.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StatueRide : CharacterState_DecopartsBase
{
	private StatueRide nyankoStatue;
	private StatueRide.RoutineParam routineParam;
	private StatueRide.RouteParam routeParam;
	private StatueRide.ActionType actionType = StatueRide.ActionType.NUM;

	public CharacterState_Decoparts_StatueRide( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StatueRide )
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		if( decoparts != null && routineParam != null )
		{
			((StatueRide)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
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
		routineParam = (StatueRide.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent< StatueRide >();

		switch( routineParam.actionType )
		{
		case StatueRide.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine( routineParam, resumed ));
			yield return null;
			break;
		}
	}
	
	private IEnumerator InRoutine(StatueRide.RoutineParam param, bool resumed )
	{
		//	ドキドキ見られてみたいだね
		GotoRunningLinerNoNormalize( param.entryPoint, true );
		yield return null;

		// 立ち位置
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ 0 ]), true );
		yield return null;

		//	ドキドキ的な顔で見る
		if( nyankoStatue.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// 椅子に飛び乗る
		PlayJumpMotionAsync( TransformPoint( param.param.path[ 1 ]) );
		yield return null;

		//	ドキドキ的な顔で行く
		if( nyankoStatue.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		//	MEMO:普通のステートブロックと違って　しゃがみ位置決めする必要ないので、そのまま着地してMotionアニメするよ

		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.param.path[ 1 ] - Vector3.up * 0.5f ) );
		yield return null;

		// 椅子に座って後々飛び降りる
		var time = Random.Range( 5f, 10f );	// 何秒で遷移するか
		while( time > 0 )
		{
			time -= Time.deltaTime;

			// Random.Range with ints excludes 100, so only 0, 1 and 2 pass, which gives a 3 in 100
			// chance each frame.
			if(Random.Range( 0, 100 ) <= 2 )
			{
				//	急にそわそわする
				PlayAnimeAsync( CharaAnime.SitShake, 3, false );
				yield return null;
				// A fidget also takes a full second off the remaining wait, on top of frame time,
				// and then the sitting loop is restarted.
				time -= 1;
				animeManager.PlayLoop( CharaAnime.Sit , false );
			}
			yield return null;
		}

		//	何か動いて移動しそうになっていうのか	とりあえずぴょんするね
		PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint( param.param.path[ 1 ] ) );
		yield return null;

		// 別のところへジャンプ_失敗した
		PlayJumpMotionAsync( TransformPoint( param.param.path[ 0 ] ) );
		yield return null;
	}
}
