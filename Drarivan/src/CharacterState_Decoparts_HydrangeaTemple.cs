/*
 * Drives a cat through a scripted visit to a HydrangeaTemple decoration. The character is placed
 * at the first action point and runs a fixed chain of points in and out of the building, opening
 * and closing its doors on the way. DecopartsRoutine converts the route offsets into
 * decoration-relative positions, picks an action type from entryIndex, and hands the matching
 * coroutine to RunAsyncAndBlockedResume until actionType is END. The inner legs use runSpeed from
 * the routine parameter, while the final leg to the exit uses a fixed 1f. OnFinished and
 * OnDecopartsMoving both call Finish on the decoration and restore the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//-ネコ
public class CharacterState_Decoparts_HydrangeaTemple : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs; while it is null, OnFinished skips Finish.
	/// </summary>
	private HydrangeaTemple.RoutineParam	routineParam;
	private HydrangeaTemple.ActionType		actionType;
	/// <summary>
	/// Copied from routineParam and used by every leg except the final run to the exit.
	/// </summary>
	private float runSpeed;
	private Vector3 defaultPosition = Vector3.zero;

	//-------------------------------------------------------------
	public CharacterState_Decoparts_HydrangeaTemple(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HydrangeaTemple)
	{
	}

	//-------------------------------------------------------------
	public override void OnFinished()
	{
		// Base cleanup runs first, then the entry slot on the decoration is released by index.
		base.OnFinished();

		if(decoparts != null && routineParam != null)
		{
			((HydrangeaTemple)decoparts).Finish(routineParam.entryIndex);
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
			// Returns the character to the entry point before the decoration moves.
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		// 強制終了
		if(decoparts != null)
		{
			// Resets the decoration's scale and rotation, then calls Finish without an index,
			// unlike OnFinished.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((HydrangeaTemple)decoparts).Finish();
		}

		// 正体復帰まで時間があるので直しておく
		RestoreShadow();

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		yield return null;
	}

	//-------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HydrangeaTemple.RoutineParam)param_;
		defaultPosition = GetPosition();
		runSpeed = routineParam.runSpeed;
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		// The list is routineParam's own and is overwritten in place with decoration-relative
		// positions.
		for(int actionNum = actionPosition.Count, i = 0; i < actionNum; i++)
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		// Index 0 or 2 visits only the inside and index 1 goes on to the deck. Any other index
		// sets END, so the loop below exits on its first pass without moving the character.
		switch(routineParam.entryIndex)
		{
			case 0: //知力　庵表側　1匹 解除なし
			case 2: //へそ　庵裏側　1匹 t3x5
				actionType = HydrangeaTemple.ActionType.IN_HOUSE;
				break;
			case 1: //武力　庵表側　1匹
				actionType = HydrangeaTemple.ActionType.IN_HOUSE_TO_DECK;
				break;
			default:
				actionType = HydrangeaTemple.ActionType.END;
				break;
		}

		// Each action sets END as its last step, so exactly one action runs per visit.
		while(true)
		{
			if(actionType == HydrangeaTemple.ActionType.IN_HOUSE)
			{
				RunAsyncAndBlockedResume(_ActionInHouse(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HydrangeaTemple.ActionType.IN_HOUSE_TO_DECK)
			{
				RunAsyncAndBlockedResume(_ActionInHouseToDeck(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HydrangeaTemple.ActionType.DECK)
			{
				RunAsyncAndBlockedResume(_ActionToDeck(entryPosition, actionPosition, exitPosition), null);
			}
			else if(actionType == HydrangeaTemple.ActionType.END)
			{
				break;
			}
			yield return null;
		}
	}

	//---------------------------------------------
	protected IEnumerator _ActionInHouse(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Teleports to point 0 rather than walking from the entry point. This path needs six
		// action points, 0 to 5.
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		// Waits half a second facing the door at point 4 before opening it, counting by summing
		// frame times.
		animeManager.PlayLoop(CharaAnime.Wait, false);
		SetLookDirection(actionPosition[4]);
		float t_wait = 0;
		while(0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		HydrangeaTemple deckHouse = (HydrangeaTemple)decoparts;
		deckHouse.OpenDoor();

		GotoRunningLinerNoNormalize(actionPosition[4], false, runSpeed, false);
		yield return null;

		// The door closes once the cat has reached point 4, and the cat then runs on to the seat
		// at point 5.
		deckHouse.CloseDoor();
		GotoRunningLinerNoNormalize(actionPosition[5], false, runSpeed, false);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit, false);
		SetLookDirection(actionPosition[4]);
		// Sits for 20 to 40 seconds; the float Random.Range includes both ends.
		float time_wait = Random.Range(20f, 40f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4], false, runSpeed, false);
		yield return null;

		// The way back mirrors the way in: open at point 4, pass to point 3, close, then run to 2,
		// 1, 0 and the exit.
		deckHouse.OpenDoor();
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		deckHouse.CloseDoor();
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, runSpeed, false);
		yield return null;

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
		yield return null;

		actionType = HydrangeaTemple.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionInHouseToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Follows the same approach as _ActionInHouse up to point 4, but the stop at point 4 leads
		// to the deck door instead of a seat.
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait, false);
		SetLookDirection(actionPosition[4]);
		float t_wait = 0;
		while(0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		HydrangeaTemple deckHouse = (HydrangeaTemple)decoparts;
		deckHouse.OpenDoor();

		GotoRunningLinerNoNormalize(actionPosition[4], false, runSpeed, false);
		yield return null;

		deckHouse.CloseDoor();
		SetLookDirection(actionPosition[4]);
		// Pauses 1.5 to 2 seconds at point 4 before opening the deck door and running out to point
		// 5.
		float time_wait = Random.Range(1.5f, 2f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		deckHouse.OpenDeckDoor();
		GotoRunningLinerNoNormalize(actionPosition[5], false, runSpeed, false);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait, false);
		// The cat stays on the deck for 20 to 30 seconds.
		time_wait = Random.Range(20f, 30f);
		t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4], false, runSpeed, false);
		yield return null;
		// The deck door closes only after the cat is back at point 4. The house door is then
		// opened after a further half-second wait.
		deckHouse.CloseDeckDoor();

		SetLookDirection(actionPosition[3]);
		t_wait = 0;
		while(0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		deckHouse.OpenDoor();

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		deckHouse.CloseDoor();
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, runSpeed, false);
		yield return null;
		deckHouse.CloseDoor();

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
		yield return null;

		actionType = HydrangeaTemple.ActionType.END;
	}

	//---------------------------------------------
	protected IEnumerator _ActionToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Uses no doors: the cat runs from point 1 to point 4, waits 20 to 30 seconds, then
		// retraces points 3 to 0 and leaves. This path needs five action points.
		SetPosition(actionPosition[0]);

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[4], false, runSpeed, false);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait, false);
		float time_wait = Random.Range(20f, 30f);
		float t_wait = 0;
		while(time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false, runSpeed, false);
		yield return null;

		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false, runSpeed, false);
		yield return null;

		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false, 1f, false);
		yield return null;

		actionType = HydrangeaTemple.ActionType.END;
	}

}
