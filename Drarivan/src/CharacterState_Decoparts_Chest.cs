/*
 * Runs a character to a chest decoration along its path points, sits facing the chests and opens
 * each of the three chests once in shuffled order, then walks back along the path. SitRoutine
 * shuffles the chest index order at its start and uses one entry per opening, and the decoration's
 * SetActiveChest opens and closes each chest. OnFinished restores the shadow and reports useFlag,
 * the character and index to the chest, once DecopartsRoutine has stored routineParam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Chest : CharacterState_DecopartsBase {
	private Chest nyankoDeco;
	private Chest.RoutineParam routineParam;
	private Chest.RouteParam routeParam;
	private Chest.ActionType actionType = Chest.ActionType.NUM;

	public CharacterState_Decoparts_Chest( Character chara, CharacterAnimeManager anime, object param, bool resume )
			: base( chara, anime, CharacterState.Decoparts_Chest )
	{ }

	public override void OnFinished()
	{
		RestoreShadow();

		if( decoparts != null && routineParam != null ) {
			((Chest)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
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
		routineParam = (Chest.RoutineParam)param_;
		nyankoDeco = decoparts.GetComponent<Chest>();
		// Only action type 0 is handled; any other value ends the routine before the character
		// moves.
		if (routineParam.actionType != 0) {
			yield break;
		}
		RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
		yield return null;
	}

	private IEnumerator SitRoutine(Chest.RoutineParam param, bool resumed)
	{

		int[] random = new int[3];
		// Swaps each slot with a random slot, which keeps the array a permutation of 0, 1 and 2;
		// e.g. swaps with 2, 0, 2 turn [0,1,2] into [2,1,0], then [1,2,0], then leave it
		// unchanged.
		for( int i = 0; i < 3; i++ ) {
			random[ i ] = i;
		}
		for( int i = 0; i < 3; i++ ) {
			int index = UnityEngine.Random.Range( 0, 3 );
			int temp = random[ i ];
			random[ i ] = random[ index ];
			random[ index ] = temp;
		}



		GotoRunning(objManager.m_Coord + new Vector2Int (1, 0)); // 入り口に入った直後に表示されるのを防ぐ

		yield return null;
		for( int i = 0; i < param.param.path.Length; i++ ) {
			// 指定されているそれぞれの場所へ移動
			GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ i ] ) );
				yield return null;
		}

		if (!nyankoDeco.IsTurned()) {
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}

		// 座りながら、思いついたタイミングで順番に宝箱を開ける
		// 最後の一つを開けてひとしきり喜んで、歩いて後ろに戻る

		float time   = UnityEngine.Random.Range( 2.5f, 5.0f ); // 座る時間
		float timeOpen = UnityEngine.Random.Range( 1.0f, 2.0f ); // 座りながら、思いついたタイミングで宝箱を開ける時間

		PlayLoop(CharaAnime.Wait);

		int preIndex = 0;

		// preIndex counts opened chests. timeOpen falls by frame time, and each time it reaches
		// zero the next shuffled chest opens. That chest stays open for 1 to 2 seconds and closes
		// before a new 1 to 2 second delay runs, so the loop ends after the third chest.
		while( preIndex < 3 ) {

			timeOpen -= Time.deltaTime;
			if( timeOpen <= 0.0f ) {
				timeOpen = UnityEngine.Random.Range( 1.0f, 2.0f ); // 座りながら、思いついたタイミングで宝箱を開ける時間
				PlayAnimeAsync(CharaAnime.StarCake_Low_Back_01);
				yield return null;

				// 思いついたタイミングで前indexの宝箱を開ける
				nyankoDeco.SetActiveChest( random[ preIndex ], true );
				preIndex++;

				PlayLoop(CharaAnime.Wait);
				for( time = UnityEngine.Random.Range( 1.0f, 2.0f ); time > 0.0f; time -= Time.deltaTime ) {
					yield return null;
				}

				// 思いついたタイミングで後ろindexの宝箱を閉じる
				nyankoDeco.SetActiveChest( random[ preIndex - 1 ], false );
			}
			yield return null;
		}

		for( time = UnityEngine.Random.Range( 1.0f, 2.0f ); time > 0.0f; time -= Time.deltaTime ) {
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;

		// Starts at the second-to-last point because the character already stands on the last one;
		// with a one-point path nothing is walked.
		for( int i = param.param.path.Length - 2; i >= 0; i-- ) {
			// 指定されているそれぞれの場所へ移動
			GotoWalkLinerNoNormalize( TransformPoint( param.param.path[ i ] ) );
			yield return null;
		}

	}

}
