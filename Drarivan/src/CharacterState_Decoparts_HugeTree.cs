/*
 * Drives a cat character through one scripted visit to a HugeTree decoration. DecopartsRoutine
 * turns the route offsets in the routine parameter into positions relative to the decoration, maps
 * entryIndex to an action type, and hands the matching action coroutine to
 * RunAsyncAndBlockedResume. Each action coroutine sets actionType to END as its last step, which
 * ends the dispatch loop. The routineParam and actionType fields are shared by the routine and by
 * both cleanup paths: OnFinished and OnDecopartsMoving call Finish with the entry index, and stop
 * the BGM when the action was SING.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//ネコ
public class CharacterState_Decoparts_HugeTree : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only when DecopartsRoutine starts, so both cleanup paths test it for null and skip
	/// Finish if the routine never ran.
	/// </summary>
	private HugeTree.RoutineParam	routineParam;
	/// <summary>
	/// Chosen from entryIndex and read again during cleanup to decide whether the BGM has to be
	/// stopped.
	/// </summary>
	private HugeTree.ActionType		actionType;
	private Vector3 defaultPosition = Vector3.zero;

	//-------------------------------------------------------------
	public CharacterState_Decoparts_HugeTree(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime,  CharacterState.Decoparts_HugeTree)
	{
	}

	//-------------------------------------------------------------
	public override void OnFinished()
	{
		// Base cleanup runs first, then the tree's entry slot is released and the song is stopped.
		base.OnFinished();

		if(decoparts != null)
		{
			if(routineParam != null)
			{
				((HugeTree)decoparts).Finish(routineParam.entryIndex);
			}
			if(actionType == HugeTree.ActionType.SING)
			{
				((HugeTree)decoparts).ReqStopBGM();
			}
		}

		// 正体復帰まで時間があるので直しておく
		RestoreShadow();

	}


	//-------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// entry

		if(decoparts != null && routineParam != null)
		{
			// Puts the character back at the entry point, in the decoration's local space, before
			// the decoration moves.
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		// 強制終了
		if(decoparts != null)
		{
			// Undoes any scale or rotation on the decoration before the entry slot is released and
			// OnMove is called.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if(routineParam != null)
			{
				((HugeTree)decoparts).Finish(routineParam.entryIndex);

				// 移動開始
				((HugeTree)decoparts).OnMove();
			}
			if(actionType == HugeTree.ActionType.SING)
			{
				((HugeTree)decoparts).ReqStopBGM();
			}
		}

		// 正体復帰まで時間があるので直しておく
		RestoreShadow();

		// All of the cleanup above is done before the base move handling is started.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		yield return null;
	}

	//-------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HugeTree.RoutineParam)param_;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		// The list belongs to routineParam and is rewritten in place, so after this loop it holds
		// decoration-relative positions. For example, an offset (1,0,0) on a decoration at (5,0,2)
		// becomes (6,0,2).
		for(int actionNum = actionPosition.Count, i = 0; i < actionNum; i++)
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		// Indices 0–1 sit under the tree, 2–3 and 9–11 sit on top, 4 hops along the branches, 5–7
		// run laps and 8 sings. An index outside 0–11 matches no case and leaves actionType as it
		// was.
		switch(routineParam.entryIndex)
		{
			case 0: //ひだまり　大樹下10-15    1匹 t1x2,t2x1
			case 1: //ひだまり　大樹下10-15
				actionType = HugeTree.ActionType.SIT_UNDER_TREE;
				break;
			case 2: //木陰　大樹上20-20   1匹 t1x7
			case 3: //木陰　大樹上20-20
				actionType = HugeTree.ActionType.SIT_TOP_TREE;
				break;
			case 4: //野生　大樹上20-20   1匹 t1x1,t2x1
				actionType = HugeTree.ActionType.JUMP_TOP_TREE;
				break;
			case 5: //失明　大樹下5-15      1匹 t1x5,t3x4
			case 6: //失明　大樹下5-15      1匹 t1x2,t2x2,t3x2
			case 7: //失明　大樹下5-15      1匹 t1x1,t3x2
				actionType = HugeTree.ActionType.RUNNING;
				break;
			case 8: //ミュート　大樹下10-15   1匹
				actionType = HugeTree.ActionType.SING;
				break;
			case 9: //ミュート　大樹上20-20  1匹
			case 10: //ゴッド　大樹上20-20  1匹
			case 11: //ゴッド　大樹上20-20  1匹
				actionType = HugeTree.ActionType.SIT_TOP_TREE;
				break;
		}

		// Each pass starts the action for the current actionType and then yields a frame. Because
		// every action ends by setting END, the next pass breaks out.
		while(true)
		{
			if(actionType == HugeTree.ActionType.SIT_UNDER_TREE)
			{
				RunAsyncAndBlockedResume(_ActionSitUnderTree(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HugeTree.ActionType.SIT_TOP_TREE)
			{
				RunAsyncAndBlockedResume(_ActionSitTopTree(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HugeTree.ActionType.JUMP_TOP_TREE)
			{
				RunAsyncAndBlockedResume(_ActionJumpTopTree(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HugeTree.ActionType.SING)
			{
				RunAsyncAndBlockedResume(_ActionSingUnderTree(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HugeTree.ActionType.RUNNING)
			{
				RunAsyncAndBlockedResume(_ActionRunning(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HugeTree.ActionType.END)
			{
				break;
			}
			yield return null;
		}
	}

	//---------------------------------------------
	protected IEnumerator _ActionSitUnderTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		//入口→0→座る→exitから帰る
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, 1f, false);
		yield return null;

		// Needs at least two action points: index 1 is the seat, and index 0 is the spot the cat
		// returns to before walking to the exit.
		animeManager.PlayLoop(CharaAnime.Sit, false);
		SetLookDirection(exitPosition);
		SetPosition(actionPosition[1]);
		// Unity's float Random.Range includes both ends, so the cat sits for 20 to 60 seconds,
		// counted by summing frame times.
		float time_sit = Random.Range(20f, 60f);
		float t_sit    = 0f;
		while(time_sit > t_sit)
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

		SetPosition(actionPosition[0]);
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionSitTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		//入口→0→  1の枝に飛び移り　2に座る 1に飛び移り exitから帰る
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, 1f, false);
		yield return null;

		// Needs at least three action points: point 1 is the branch the cat jumps to and back
		// from, and point 2 is the seat.
		SetLookDirection(actionPosition[1]);
		PlayJumpMotionAsync(actionPosition[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit, false);
		SetLookDirection(exitPosition);
		SetPosition(actionPosition[2]);
		float time_sit = Random.Range(20f, 60f);
		float t_sit    = 0f;
		while(time_sit > t_sit)
		{
			t_sit += Time.deltaTime;
			yield return null;
		}

		SetPosition(actionPosition[1]);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionJumpTopTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		//入口→0→  枝を順に飛び移り　2の枝で数回跳ねたら戻る
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, 1f, false);
		yield return null;

		// Hops from each point to the next, so N points give N-1 jumps; the bounce loop below then
		// needs index 2 to exist.
		for(int i = 0; i < actionPosition.Count - 1; i++)
		{
			Vector3 jumpStartPosition = actionPosition[i];
			Vector3 jumpEndPosition   = actionPosition[i+1];
			
			SetLookDirection(jumpEndPosition);
			PlayJumpMotionAsync(jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}

		SetDirection();
		character.SetFront();

		// The int overload of Random.Range excludes its upper bound, so the cat bounces on point 2
		// five to nine times.
		int jumpCount = Random.Range(5, 10);
		SetDirection();
		character.SetFront();

		for(int i = 0; i < jumpCount; i++)
		{
			PlayJumpMotionAsync(actionPosition[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

		}

		// After bouncing, the cat jumps straight back to point 0 and then walks out.
		SetLookDirection(actionPosition[0]);
		PlayJumpMotionAsync(actionPosition[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;


		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionSingUnderTree(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		//入口→0→ぴょんぴょんして歌う→exitから帰る
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, 1f, false);
		yield return null;

		SetDirection();
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.Wait, false);
		WaitForSecond(1f);
		yield return null;

		float nowTime = 0f;
		((HugeTree)decoparts).ReqPlayBGM();
		// Sings until the decoration's BGM length has passed or an abort is requested. The Sing
		// animation is restarted whenever the previous play has stopped, so it repeats for as long
		// as the track lasts.
		while(nowTime < ((HugeTree)decoparts).m_BGMTimeLength && !RequestingAbort())
		{
			nowTime += Time.deltaTime;
			if(!animeManager.IsPlaying())
			{
				animeManager.Play(CharaAnime.Sing, null, false);
			}
			yield return null;
		}
		((HugeTree)decoparts).ReqStopBGM();

		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;

		actionType = HugeTree.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionRunning(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Runs through every action point in list order five to nine times. With 3 points and 7
		// laps, that is 21 runs before heading for the exit.
		int runCount = Random.Range(5, 10);
		for(int i = 0; i < runCount; i++)
		{
			foreach(Vector3 position in actionPosition)
			{
				SetLookDirection(position);
				GotoRunningLinerNoNormalize(position, false, 1f, false);
				yield return null;
			}
		}

		//exitに戻る
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
		yield return null;

		actionType = HugeTree.ActionType.END;
	}

}
