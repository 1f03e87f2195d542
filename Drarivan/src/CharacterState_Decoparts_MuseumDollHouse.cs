/*
 * Drives one character through the museum doll-house diorama as a small state machine:
 * DecopartsRoutine reads the actionType field on each pass and starts the matching private
 * coroutine, and that coroutine writes the actionType for the next pass before it ends. A
 * character enters and either takes a randomly chosen action or joins the shared wait list. Every
 * action routine ends in BACK, which picks the next action, passing the current floor, until
 * actionCount runs out and EXIT is chosen. Action flags, per-floor locks, route locks and the wait
 * list are kept on the MuseumDollHouse component and shared with the other characters using it.
 * The loop stops once routineParam is set to null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*--------------------------------------------------------------------------------

	ディオラマでキャラを動かす要素の１つです

--------------------------------------------------------------------------------*/
public class CharacterState_Decoparts_MuseumDollHouse : CharacterState_DecopartsBase
{
	// おもちゃハウスの参照
	private MuseumDollHouse nyankoDeco;

	/// <summary>
	/// Shared with the house; actionType and param are rewritten here as the character moves on,
	/// and routineParam becoming null is what ends the DecopartsRoutine loop.
	/// </summary>
	private MuseumDollHouse.RoutineParam routineParam;

	private MuseumDollHouse.RouteParam routeParam;


	/// <summary>
	/// Copied from routineParam at start so OnFinished can still hand them to
	/// MuseumDollHouse.Finish after InRoutine or ExitRoutine has set routineParam to null.
	/// </summary>
	private int useFlag;
	private int useIndex;


	/// <summary>
	/// Selects the coroutine that DecopartsRoutine starts on its next pass; the routines overwrite
	/// it to chain IN or WAIT into an action, an action into BACK, and BACK into another action or
	/// EXIT.
	/// </summary>
	private MuseumDollHouse.ActionType actionType      = MuseumDollHouse.ActionType.NUM;

	/// <summary>
	/// Seconds each timed viewing routine stays at its spot at least; every gaze takes a further
	/// 0.5 off this countdown.
	/// </summary>
	private float  actionTime       = 5.0f;
	/// <summary>
	/// Speed passed to every GotoWalkLinerNoNormalize2 walk in this state.
	/// </summary>
	private float walkSpeed = 2.0f;
	/// <summary>
	/// Budget per character, decremented once per BACK; starting at 5, the character views the
	/// first chosen action plus four more, and the fifth BACK brings it to 0 and turns to EXIT.
	/// </summary>
	private int actionCount = 5;


	/*--------------------------------------------------------------------------------
	 constructor
	--------------------------------------------------------------------------------*/
	public CharacterState_Decoparts_MuseumDollHouse(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_MuseumDollHouse)
	{
	}

	/*--------------------------------------------------------------------------------
	 finished
	--------------------------------------------------------------------------------*/
	public override void OnFinished()
	{
		// The shadow is restored before the house and the base class are told, whichever routine
		// was running.
		RestoreShadow();

		if (decoparts != null)
		{
			((MuseumDollHouse)decoparts).Finish(useFlag, character, useIndex);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// 野良はDecopartsでwalkTo処理の妨害をすると詰まる
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// false:割り込みでOnFinishedする
		yield return null;
	}

	/*--------------------------------------------------------------------------------
	 おもちゃハウス
	--------------------------------------------------------------------------------*/
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (MuseumDollHouse.RoutineParam)param_;

		// Fetched from decoparts on each start; every routine below reads and writes the shared
		// house state through nyankoDeco.
		nyankoDeco = decoparts.GetComponent<MuseumDollHouse>();

		// The loop runs off this field copy; routineParam.actionType is updated alongside it only
		// when a new action is chosen, while BACK and EXIT are written to the field alone.
		actionType = routineParam.actionType;

		if (routineParam != null)
		{
			useIndex = routineParam.index;
			useFlag = routineParam.useFlag;
		}

		// Each pass starts one routine through RunAsyncAndBlockedResume and yields a frame before
		// actionType is read again; the loop ends only when InRoutine, with a full queue, or
		// ExitRoutine sets routineParam to null.
		while (routineParam != null)
		{
			switch (actionType)
			{
				case  MuseumDollHouse.ActionType.IN:
		          RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.WAIT:
					RunAsyncAndBlockedResume(WaitRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.EXIT:
					RunAsyncAndBlockedResume(ExitRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.BACK:
					RunAsyncAndBlockedResume(BackRoutine(routineParam, resumed));
					yield return null;
				break;

				// All three dinosaur cases share Dino1Routine; the spot differs only through
				// routineParam.param, which is fetched for the chosen type.
				case  MuseumDollHouse.ActionType.FLOOR1_DINO_1:
					RunAsyncAndBlockedResume(Dino1Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR1_DINO_2:
					RunAsyncAndBlockedResume(Dino1Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR1_DINO_3:
					RunAsyncAndBlockedResume(Dino1Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR1_PANEL1:
					RunAsyncAndBlockedResume(Panel1Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR1_PANEL2:
					RunAsyncAndBlockedResume(Panel2Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR1_PANEL3:
					RunAsyncAndBlockedResume(Panel3Routine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR2_DOGU:
					RunAsyncAndBlockedResume(DoguRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR2_GENSHI:
					RunAsyncAndBlockedResume(GenshiRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR2_PAUSE:
					RunAsyncAndBlockedResume(PauseRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR2_PYRAMID:
					RunAsyncAndBlockedResume(PyramidRoutine(routineParam, resumed));
					yield return null;
				break;

				case  MuseumDollHouse.ActionType.FLOOR2_SPHINX:
					RunAsyncAndBlockedResume(SphynxRoutine(routineParam, resumed));
					yield return null;
				break;
			}
		}
	}
	
	
	/*--------------------------------------------------------------------------------
	 入場
	--------------------------------------------------------------------------------*/
	private IEnumerator InRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Runs to the entry point first, with no shortcut, before any shared house state is
		// touched.
		GotoRunningNoShortCut(objManager.m_Coord, objManager.m_SideDiamond, param.entryPoint);
		yield return null;

		// IsTurned swaps the facing pair, BackRight or Back here, so the pose mirrors with the
		// house; the other routines follow the same rule with their own pairs.
		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Asks with -1 where BackRoutine passes a floor number; NUM means no action could be
		// handed out right now.
		MuseumDollHouse.ActionType type = nyankoDeco.GetRandomNextAction(-1);

		if (type != MuseumDollHouse.ActionType.NUM)
		{
			actionType = type;
			routineParam.actionType = type;
			// Flag, param and route lock are all set in the same frame, before the walk yields, so
			// the shared state is updated before any other character's coroutine runs.
			nyankoDeco.SetActionFlag(routineParam.actionType, true);

			routineParam.param = nyankoDeco.GetActionParam(routineParam.actionType);

			// The route from the entrance (NUM) to the chosen action is locked for the walk and
			// unlocked after it; a null path skips the walk but still unlocks.
			nyankoDeco.UpdateRootPathLock(MuseumDollHouse.ActionType.NUM, routineParam.actionType, true);

			Vector3[] pathArray =  nyankoDeco.GetRootPath(MuseumDollHouse.ActionType.NUM, routineParam.actionType);

			if (pathArray != null)
			{
				// The route points go in as GetRootPath returns them, without TransformPoint.
				GotoWalkLinerNoNormalize2(pathArray, null, walkSpeed);
				yield return null;
			}

			nyankoDeco.UpdateRootPathLock(MuseumDollHouse.ActionType.NUM, routineParam.actionType, false);
		}
		else
		{
			// With no action free, at most two characters queue: with counts 0 and 1 the newcomer
			// joins as WAIT, and a third character finds 2 and ends its routine.
			if (nyankoDeco.GetWaitCharaCount() < 2)
			{
				nyankoDeco.AddWaitChara(character);
				actionType = MuseumDollHouse.ActionType.WAIT;
				routineParam.actionType = MuseumDollHouse.ActionType.WAIT;
			}
			else
			{
				// 以上ならRoutine終了
				routineParam = null;
				yield break;
			}
		}
	}


	/*--------------------------------------------------------------------------------
	 特定のキャラ待機
	--------------------------------------------------------------------------------*/
	private IEnumerator WaitRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		List<Character> waitCharas =  nyankoDeco.GetWaitCharaList();
		int index = waitCharas.IndexOf(character);

		// The character's position in the wait list picks its wait point; position 0 is the head
		// of the queue.
		GotoWalkLiner(TransformPoint(nyankoDeco.waitPoints[index]), null);

		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}

		yield return null;


		// Polls every 0.1 s until this character is at the head of the queue and an action is
		// free; the head then follows the same steps as InRoutine and leaves the queue.
		while (true)
		{
			// index holds the position seen last; when it differs the list has shifted, and the
			// else branch walks and refreshes it before checking again.
			if (index == waitCharas.IndexOf(character))
			{
				// Only the character at position 0 goes on to ask for an action; the others keep
				// polling.
				if (waitCharas.Count > 0 && waitCharas[0].Equals(character) == false)
				{
					yield return new WaitForSeconds(0.1f);
					continue;
				}	

				MuseumDollHouse.ActionType type = nyankoDeco.GetRandomNextAction(-1);

				if (type != MuseumDollHouse.ActionType.NUM)
				{
					actionType = type;
					routineParam.actionType = type;
					nyankoDeco.SetActionFlag(routineParam.actionType, true);

					routineParam.param = nyankoDeco.GetActionParam(routineParam.actionType);
					
					nyankoDeco.UpdateRootPathLock(MuseumDollHouse.ActionType.NUM, routineParam.actionType, true);

					Vector3[] pathArray =  nyankoDeco.GetRootPath(MuseumDollHouse.ActionType.NUM, routineParam.actionType);

					if (pathArray != null)
					{
						GotoWalkLinerNoNormalize2(pathArray, null, walkSpeed);
						yield return null;
					}

					nyankoDeco.UpdateRootPathLock(MuseumDollHouse.ActionType.NUM, routineParam.actionType, false);
						
					// The character leaves the queue only after its route walk, so until then it
					// still counts toward GetWaitCharaCount, which keeps viewers on both floors at
					// their spots.
					nyankoDeco.RemoveWaitCharaList(character);

					break;
				}
				else
				{
					yield return new WaitForSeconds(0.1f);
					continue;
				}
			}
			else
			{
				GotoWalkLiner(TransformPoint(nyankoDeco.waitPoints[index]), null);
				index = waitCharas.IndexOf(character);
				yield return null;
			}
		}

		yield return null;
	}
	
	

	/*--------------------------------------------------------------------------------
	 もどり
	--------------------------------------------------------------------------------*/
	private IEnumerator BackRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Stays NUM, meaning the entrance, unless a new action is picked below.
		MuseumDollHouse.ActionType previousAction = MuseumDollHouse.ActionType.NUM;

		PlayLoop(CharaAnime.Wait);
		yield return null;


		// ディオラマ内を移動する回数数を減らす
		actionCount--;

		// At zero the held action flag is cleared and EXIT is set without touching
		// routineParam.actionType, so ExitRoutine routes out from the spot just left.
		if (actionCount <= 0)
		{
			nyankoDeco.SetActionFlag(routineParam.actionType, false);
			actionType = MuseumDollHouse.ActionType.EXIT;
			yield break;
		}


		while (true)
		{
			// The floor lock is cleared only around the GetRandomNextAction call and set again
			// before any yield, so no other character's coroutine runs while it is clear.
			if (routineParam.param != null)
			{
				if (routineParam.param.floor == 1)
				{
					nyankoDeco.SetFloor1Lock(false);
				}
				if (routineParam.param.floor == 2)
				{
					nyankoDeco.SetFloor2Lock(false);
				}

			}
			MuseumDollHouse.ActionType type = nyankoDeco.GetRandomNextAction(routineParam.param.floor);

			if (routineParam.param != null)
			{
				if (routineParam.param.floor == 1)
				{
					nyankoDeco.SetFloor1Lock(true);
				}
				if (routineParam.param.floor == 2)
				{
					nyankoDeco.SetFloor2Lock(true);
				}

			}

			// A pick releases the old action's flag and claims the new one in the same frame; with
			// no pick, the loop retries every 0.1 s.
			if (type != MuseumDollHouse.ActionType.NUM)
			{
				// previousAction keeps the exhibit just left so the path and its lock run from that exhibit
				// to the new one.
				previousAction = routineParam.actionType;

				nyankoDeco.SetActionFlag(routineParam.actionType, false);

				routineParam.actionType = type;
				actionType = type;
				nyankoDeco.SetActionFlag(routineParam.actionType, true);

				routineParam.param = nyankoDeco.GetActionParam(routineParam.actionType);

				// The route lock runs from the previous action to the new one and is taken before
				// the walk; it is released afterwards even when the path is null.
				nyankoDeco.UpdateRootPathLock(previousAction, routineParam.actionType, true);

				break;
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		Vector3[] pathArray =  nyankoDeco.GetRootPath(previousAction, routineParam.actionType);

		if (pathArray != null)
		{
			GotoWalkLinerNoNormalize2(pathArray, null, walkSpeed);
			yield return null;
		}

		nyankoDeco.UpdateRootPathLock(previousAction, routineParam.actionType, false);

		yield break;
	}
	
	/*--------------------------------------------------------------------------------
	 退場
	--------------------------------------------------------------------------------*/
	private IEnumerator ExitRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Route from the last action back to the entrance (NUM), followed by two plain walks, to
		// floor1Points[0] and then to the entry point.
		Vector3[] pathArray =  nyankoDeco.GetRootPath(param.actionType, MuseumDollHouse.ActionType.NUM);

		if (pathArray != null)
		{
			GotoWalkLinerNoNormalize2(pathArray, null, walkSpeed);
			yield return null;
		}

		nyankoDeco.UpdateRootPathLock(param.actionType, MuseumDollHouse.ActionType.NUM, false);
		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.floor1Points[0]), null, walkSpeed);
		yield return null;
		// entryPoint is passed as it is, without TransformPoint, as in InRoutine's run to it.
		GotoWalkLinerNoNormalize2(param.entryPoint, null, walkSpeed);
		yield return null;

		// Clearing routineParam ends the DecopartsRoutine loop.
		routineParam = null;
	}


	/*--------------------------------------------------------------------------------
	 １階恐竜ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator Dino1Routine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// The first point of the action's path is where the character stands; like the house's
		// other stored points it goes through TransformPoint.
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}

		yield return null;

		// The character stays while actionTime has not run out, the floor 1 lock is set or anyone
		// is queued; any one of these keeps it here.
		float time = actionTime;

		while (time > 0.0f || nyankoDeco.CheckFloor1Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			// Integer Random.Range(0, 100) returns 0 to 99, so this fires on about 1 frame in 100;
			// a gaze then takes 0.5 s off the timer on top of the frame time.
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		// The floor lock is set on leaving, then the character walks to the floor centre and hands
		// over to BACK, which clears and sets the lock again around its next pick.
		nyankoDeco.SetFloor1Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor1CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 １階パネル１ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator Panel1Routine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Same flow as Dino1Routine; only the facing pair differs, Right or Left.
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Left;
		}

		yield return null;

		float time = actionTime;

		while (time > 0.0f || nyankoDeco.CheckFloor1Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor1Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor1CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 １階パネル２ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator Panel2Routine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Same flow as Panel1Routine, facing Right or Left.
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Left;
		}

		yield return null;

		float time = actionTime;

		while (time > 0.0f || nyankoDeco.CheckFloor1Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor1Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor1CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}
	

	/*--------------------------------------------------------------------------------
	 １階パネル３ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator Panel3Routine(MuseumDollHouse.RoutineParam param, bool side)
	{
		// Same flow as Dino1Routine, with the same BackRight or Back facing.
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}

		yield return null;

		float time = actionTime;

		while (time > 0.0f || nyankoDeco.CheckFloor1Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor1Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor1CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}


	/*--------------------------------------------------------------------------------
	 ２階ピラミッド
	--------------------------------------------------------------------------------*/
	private IEnumerator PyramidRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}

		yield return null;

		float time = actionTime;

		// Floor 2 form of the timed viewing loop: it waits on the floor 2 lock and returns to the
		// floor 2 centre.
		while (time > 0.0f || nyankoDeco.CheckFloor2Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor2Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor2CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 ２階ポーズルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator PauseRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Left;
		}

		// PauseSuccess plays once while the character faces sideways, then it turns back to watch.
		PlayAnimeAsync(CharaAnime.PauseSuccess, false);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}

		// No timer here: once the pose has played, the character leaves as soon as the floor 2
		// lock is clear and nobody is queued, and gazes take nothing off.
		while (nyankoDeco.CheckFloor2Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;

				PlayLoop(CharaAnime.Wait);
			}

			yield return null;
		}

		nyankoDeco.SetFloor2Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor2CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 ２階原始ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator GenshiRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}


		yield return null;

		float time = actionTime;

		// Same timed floor 2 loop as PyramidRoutine, facing Back or BackRight.
		while (time > 0.0f || nyankoDeco.CheckFloor2Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor2Lock(true);


		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor2CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 ２階土偶ルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator DoguRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}


		yield return null;

		float time = actionTime;

		// Same timed floor 2 loop as GenshiRoutine, with the same Back or BackRight facing.
		while (time > 0.0f || nyankoDeco.CheckFloor2Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor2Lock(true);


		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor2CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

	/*--------------------------------------------------------------------------------
	 ２階スフィンクスルーチン
	--------------------------------------------------------------------------------*/
	private IEnumerator SphynxRoutine(MuseumDollHouse.RoutineParam param, bool side)
	{
		GotoWalkLinerNoNormalize2(TransformPoint(param.param.path[0]), null, walkSpeed);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = global::Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = global::Character.DIRECTION.Back;
		}


		yield return null;

		float time = actionTime;

		// Same timed floor 2 loop as PyramidRoutine, facing BackRight or Back.
		while (time > 0.0f || nyankoDeco.CheckFloor2Lock() || nyankoDeco.GetWaitCharaCount() > 0)
		{
			if (Random.Range(0, 100) <= 0)
			{
				// 見入る
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;

				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;

			yield return null;
		}


		nyankoDeco.SetFloor2Lock(true);

		GotoWalkLinerNoNormalize2(TransformPoint(nyankoDeco.GetFloor2CenterPosition()), null, walkSpeed);
		yield return null;

		actionType = MuseumDollHouse.ActionType.BACK;

		yield break;
	}

}
