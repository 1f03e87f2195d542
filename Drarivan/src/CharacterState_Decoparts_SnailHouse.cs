/*
 * Moves a character through a snail house decoration along a fixed chain of action points.
 * DecopartsRoutine turns the routine's point offsets into positions relative to the house. It then
 * picks an action from entryIndex and runs the matching action coroutine until actionType becomes
 * END. Each action coroutine walks the character point by point into the house, waits a random
 * time, walks the chain back to point 0 and out to the exit point, then sets END, so the loop runs
 * one action and stops. The deck-door variant also opens and closes the house's doors as it passes
 * point 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnailHouse : CharacterState_DecopartsBase
{
	private SnailHouse.RoutineParam routineParam = null;
	/// <summary>
	/// The loop's state. The action coroutines set it to END when they finish.
	/// </summary>
	private SnailHouse.ActionType actionType;

	public CharacterState_Decoparts_SnailHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnailHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Releases the house slot given by entryIndex, but only once a routine has stored its
		// parameter.
		if (decoparts != null && routineParam != null)
		{
			SnailHouse sail = (SnailHouse)decoparts;
			sail.Finish(routineParam.entryIndex);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Puts the character back at the entry point beside the house before the base move, then
		// resets the house's scale and rotation and calls its no-argument Finish.
		if (decoparts != null && routineParam != null)
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((SnailHouse)decoparts).Finish();
		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnailHouse.RoutineParam)param_;

		// Points are offsets from the house's local position; for example, local (2,0,0) plus
		// offset (1,1,0) gives (3,1,0).
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		List<Vector3> actionPosition = routineParam.actionPoint;
		int actionNum = actionPosition.Count;
		// Each list entry is replaced by its offset position, so the action coroutines read
		// actionPosition as final points.
		for (int i = 0; i < actionNum; i++)
		{
			actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
		}

		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		// An entryIndex of 0, 1 or 2 starts the in-house action. Any other index sets END, and the
		// loop below exits at once without moving the character.
		switch (routineParam.entryIndex)
		{
			case 0:
			case 1:
			case 2:
				actionType = SnailHouse.ActionType.IN_HOUSE;
				break;
			default:
				actionType = SnailHouse.ActionType.END;
				break;
		}

		// Each pass starts the coroutine for the current actionType. That coroutine sets END at
		// its end, so the next pass breaks.
		while (true)
		{
			if (actionType == SnailHouse.ActionType.IN_HOUSE)
			{
				RunAsyncAndBlockedResume(_ActionInHouse(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.IN_HOUSE_TO_DECK)
			{
				RunAsyncAndBlockedResume(_ActionInHouseToDeck(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.DECK)
			{
				RunAsyncAndBlockedResume(_ActionToDeck(entryPosition, actionPosition, exitPosition));
			}
			else if (actionType == SnailHouse.ActionType.END)
			{
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Walks from point 0 through 1, 2 and 3, waits 0.5 s facing point 4, and goes on to points 4
	/// and 5. It then sits for 20 to 40 s and walks back through 4, 3, 2, 1 and 0 to the exit
	/// point. This needs at least six action points.
	/// </summary>
	protected IEnumerator _ActionInHouse(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(actionPosition[4]);
		// Adds each frame's time until 0.5 s has passed.
		float t_wait = 0;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		GotoRunningLinerNoNormalize(actionPosition[4], false);
		yield return null;
		GotoRunningLinerNoNormalize(actionPosition[5], false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		SetLookDirection(actionPosition[4]);
		// A random sitting time of 20 to 40 seconds.
		float time_wait = UnityEngine.Random.Range(20f, 40f);
		t_wait = 0;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4], false);
		yield return null;
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false);
		yield return null;
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false);
		yield return null;
		actionType = SnailHouse.ActionType.END;
	}

	/// <summary>
	/// Walks in to point 3 like the in-house action, then opens the door for the step to point 4
	/// and closes it behind. After 1.5 to 2 s the deck door opens for the step to point 5, where
	/// the character waits 20 to 30 s. On the way back the deck door closes after point 4, and the
	/// door opens for the step to point 3 and closes after it.
	/// </summary>
	protected IEnumerator _ActionInHouseToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(actionPosition[4]);
		float t_wait = 0;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		SnailHouse deckHouse = (SnailHouse)decoparts;
		deckHouse.OpenDoor();
		GotoRunningLinerNoNormalize(actionPosition[4], false);
		yield return null;

		deckHouse.CloseDoor();

		SetLookDirection(actionPosition[4]);
		float time_wait = UnityEngine.Random.Range(1.5f, 2f);
		t_wait = 0;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		deckHouse.OpenDeckDoor();
		GotoRunningLinerNoNormalize(actionPosition[5], false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		time_wait = UnityEngine.Random.Range(20f, 30f);
		t_wait = 0;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[4]);
		GotoRunningLinerNoNormalize(actionPosition[4], false);
		yield return null;

		deckHouse.CloseDeckDoor();
		SetLookDirection(actionPosition[3]);
		t_wait = 0;
		while (0.5f > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}
		deckHouse.OpenDoor();
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		deckHouse.CloseDoor();
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false);
		yield return null;

		// The door is closed once more before the walk to the exit point.
		deckHouse.CloseDoor();
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false);
		yield return null;
		actionType = SnailHouse.ActionType.END;
	}

	/// <summary>
	/// Walks through points 0 to 4 with no door calls, waits 20 to 30 s at point 4, then returns
	/// through 3 to 0 and leaves. This needs at least five action points.
	/// </summary>
	protected IEnumerator _ActionToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		SetPosition(actionPosition[0]);
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[4], false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);


		float time_wait = UnityEngine.Random.Range(20f, 30f);
		float t_wait = 0;
		while (time_wait > t_wait)
		{
			t_wait += Time.deltaTime;
			yield return null;
		}

		SetLookDirection(actionPosition[3]);
		GotoRunningLinerNoNormalize(actionPosition[3], false);
		yield return null;
		SetLookDirection(actionPosition[2]);
		GotoRunningLinerNoNormalize(actionPosition[2], false);
		yield return null;
		SetLookDirection(actionPosition[1]);
		GotoRunningLinerNoNormalize(actionPosition[1], false);
		yield return null;
		SetLookDirection(actionPosition[0]);
		GotoRunningLinerNoNormalize(actionPosition[0], false);
		yield return null;
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition, false);
		yield return null;
		actionType = SnailHouse.ActionType.END;
	}
}
