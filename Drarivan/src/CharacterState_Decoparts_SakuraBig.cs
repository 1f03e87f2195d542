/*
 * Runs one visit to the large cherry tree. The entry index chooses one of four behaviours: sit
 * under the tree, jump up and sit on it, hop along its points and bounce, or run around its
 * points. Each behaviour coroutine sets actionType to END when it finishes, which lets the loop in
 * DecopartsRoutine exit. Offsets in the param are relative to the tree and are turned into
 * positions by adding its localPosition. OnDecopartsMoving snaps the character back to the entry
 * point and releases the entry slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/***************************************************
 *	インスタンス主体は遊具(decoparts)
 *	訪問者(character)は遊具をリファレンスして
 *	on～系の処理をするのが基本設計
 *
 ***************************************************/

public class CharacterState_Decoparts_SakuraBig : CharacterState_DecopartsBase
{
	SakuraBig.RoutineParam routineParam = null;
	Vector3 defaultPosition = Vector3.zero;
	
	SakuraBig.ActionType actionType;

	public CharacterState_Decoparts_SakuraBig(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SakuraBig)
	{
	}
	//本州中間破棄の場合
	public override void OnFinished()
	{
		base.OnFinished();
		//ロード直前以外に移動状態へ移った場合
		if (decoparts != null && routineParam != null)
		{
			((SakuraBig)decoparts).Finish(routineParam.entryIndex);
		}

		//影を復元
		RestoreShadow();
	}
	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			// Puts the character back on the tree's entry point when the state is left mid-action.
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if (routineParam != null)
			{
				((SakuraBig)decoparts).Finish(routineParam.entryIndex);
			}

		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());


		yield return null;
	}
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SakuraBig.RoutineParam)param_;

		defaultPosition = GetPosition();

		//加味する事
		//遊具交点
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		//遊具の開始点	＋評価した一番近い地点
		List<Vector3> actionPosition = routineParam.actionPoint;
		int actionNum = actionPosition.Count;
		// Offsets the list in place, so routineParam.actionPoint itself now holds positions that
		// include the tree's localPosition.
		for (int i = 0; i < actionNum; ++i)
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		//遊具終了点
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		//0:木の下か1:木の下の分岐路は座る
		switch(routineParam.entryIndex)
		{
		case 0:
		case 1:
			actionType = SakuraBig.ActionType.SIT_UNDER_TREE;
			break;
		//2:木の右の道か3.木の左の道から来たら[木の上]で座る
		case 2:
		case 3:
			actionType = SakuraBig.ActionType.SIT_TOP_TREE;
			break;
		case 4:
			actionType = SakuraBig.ActionType.JUMP_TOP_TREE;
			break;
		default:
			actionType = SakuraBig.ActionType.RUNNING;
			break;

		}

		// Each iteration runs the chosen action to completion; the action then sets END, so the
		// next pass breaks.
		while(true)
		{
			if(actionType == SakuraBig.ActionType.SIT_UNDER_TREE)
			{
				//曲線で木の下に行って座る
				RunAsyncAndBlockedResume(_ActionSitUnderTree(entryPosition, actionPosition, exitPosition));
			}
			else if(actionType == SakuraBig.ActionType.SIT_TOP_TREE)
			{
				//ジャンプで木の上に行って座る
				RunAsyncAndBlockedResume(_ActionSitTopTree(entryPosition, actionPosition, exitPosition));
			}
			else if(actionType == SakuraBig.ActionType.JUMP_TOP_TREE)
			{
				RunAsyncAndBlockedResume(_ActionJumpTopTree(entryPosition, actionPosition, exitPosition));
			}
			else if(actionType == SakuraBig.ActionType.RUNNING)
			{
				RunAsyncAndBlockedResume(_ActionRunning(entryPosition, actionPosition, exitPosition));
			}
			else if(actionType == SakuraBig.ActionType.END)	
			{
				break;
			}
			
			
			yield return null;
			
		}

		yield break;
	}
	//木の下に座る
	protected IEnumerator _ActionSitUnderTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{

		// Needs at least two action points: index 0 is the approach point and index 1 the seat.
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false);

		yield return null;
		//アニメのダブりを防ぐ
		animeManager.PlayLoop(CharaAnime.Sit);
		
		SetLookDirection(exitPosition);
		SetPosition(actionPosition[1]);

		// The float Random.Range includes both ends, so the sit lasts 20 to 60 seconds.
		float time_sit = UnityEngine.Random.Range(20.0f , 60.0f);
		float t_sit = 0.0f;
		while( time_sit > t_sit )
		{
			t_sit += Time.deltaTime;
			yield return null;
		}
		


		SetPosition(actionPosition[0]);
		GotoWalkLinerNoNormalize(exitPosition);
		
		yield return null;
		
		actionType = SakuraBig.ActionType.END;
	}
	//木の上に座る
	protected IEnumerator _ActionSitTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Needs at least three action points: the foot of the tree, the jump landing and the seat.
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0],false);
		
		yield return null;
		
		SetLookDirection(actionPosition[1]);
		PlayJumpMotionAsync(actionPosition[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		
		SetLookDirection(exitPosition);
		SetPosition(actionPosition[2]);
		
		float time_sit = UnityEngine.Random.Range(20.0f , 60.0f);
		float t_sit = 0.0f;
		while( time_sit > t_sit )
		{
			t_sit += Time.deltaTime;
			yield return null;
		}
		
		
SetPosition(actionPosition[1]);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		
		yield return null;
		
		actionType = SakuraBig.ActionType.END;
	}
	//木の下から木の上にジャンプしながら行く
	protected IEnumerator _ActionJumpTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		//木の下に進む
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0],false);
		
		yield return null;
		
		//橋にジャンプしながら移動する
		for(int i = 0;i < (actionPosition.Count - 1);++i)
		{
			Vector3 jumpStartPosition = actionPosition[i];
			Vector3 jumpEndPosition = actionPosition[i+1];
			SetLookDirection(jumpEndPosition);
			PlayJumpMotionAsync(jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		
		//ここからループ
		
		SetDirection(true);
		character.SetFront();
		int jumpCount = UnityEngine.Random.Range(5,10);
		SetDirection(true);
		character.SetFront();
		// Bounces 5 to 9 times toward actionPosition[2], facing front.
		for (int count = 0; count < jumpCount; ++count)
		{
			PlayJumpMotionAsync(actionPosition[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		//ここまでループ
		
		
		SetLookDirection(actionPosition[0]);
		// Jumps straight back to the first point before walking to the exit.
		PlayJumpMotionAsync(actionPosition[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		
		yield return null;
		
		//遊具の出口へ移動
		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition);
		
		
		yield return null;

		
		actionType = SakuraBig.ActionType.END;
	}
	//木の下を適当に走り回る
	protected IEnumerator _ActionRunning(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		int runCount = UnityEngine.Random.Range(5,10);
		// Runs through every action point in order, repeated 5 to 9 times, then runs to the exit.
		for(int j = 0;j < runCount; ++j)
		{
			foreach(Vector3 position in actionPosition)
			{
				
				SetLookDirection(position);
				GotoRunningLinerNoNormalize(position, false);
				
				yield return null;
			}
		}
		
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false);
		
		yield return null;
		
		actionType = SakuraBig.ActionType.END;
	}
}
