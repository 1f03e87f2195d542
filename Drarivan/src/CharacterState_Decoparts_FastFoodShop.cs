/*
 * Drives a character at a fast-food shop decoration in one of two roles chosen by
 * `routineParam.actionType`. A worker walks to its post at `path[1]`. While `ActiveWaitChara()`
 * holds, it waits for `GuestFlag`, bows, pauses one second, walks to `path[2]` and back. A guest
 * takes a queue slot with `AddWaitBlank` and moves up each time `UpdateWaitBlank` reports a new
 * spot. At the front it sets `GuestFlag`, the only signal between the two roles, and stays there.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FastFoodShop : CharacterState_DecopartsBase
{
	private FastFoodShop nyankoStatue;

	private FastFoodShop.RoutineParam routineParam;

	private FastFoodShop.RouteParam routeParam;

	private FastFoodShop.ActionType actionType = FastFoodShop.ActionType.NUM;

	public CharacterState_Decoparts_FastFoodShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FastFoodShop)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// `Finish` runs only once `DecopartsRoutine` has stored the routine parameters, and it
		// passes the slot index and use flag taken from them.
		if (decoparts != null && routineParam != null)
		{
			((FastFoodShop)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the decoration's scale and rotation before the base moving routine runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (FastFoodShop.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<FastFoodShop>();
		// Any action type other than WORKER or GUEST ends the routine at once.
		switch (routineParam.actionType)
		{
		case FastFoodShop.ActionType.WORKER:
			RunAsyncAndBlockedResume(WorkerRoutine(routineParam, resumed));
			yield return null;
			break;
		case FastFoodShop.ActionType.GUEST:
			RunAsyncAndBlockedResume(GuestRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	private IEnumerator WorkerRoutine(FastFoodShop.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint);
		yield return null;
		// Route points are decoration-local and pass through `TransformPoint`. The worker goes
		// from entry to `path[0]` and then to its post at `path[1]`.
		GotoRunningLiner(TransformPoint(param.param.path[0]));
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
		// Facing is mirrored when the decoration is turned.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		while (nyankoStatue.ActiveWaitChara())
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
			// `GuestFlag` is set by a guest that has reached the front of the queue.
			while (!nyankoStatue.GuestFlag)
			{
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.Worship);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			// One-second pause counted down by frame time.
			float time = 1f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[2]));
			yield return null;
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			PlayLoop(CharaAnime.Wait);
			yield return null;
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
			yield return null;
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
	}

	private IEnumerator GuestRoutine(FastFoodShop.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]));
		yield return null;
		Vector3 waitPos = Vector3.zero;
		// Reserves a queue slot, returning its index and writing the slot position into `waitPos`;
		// index 0 is the front.
		int index = nyankoStatue.AddWaitBlank(character, ref waitPos);
		Debug.LogError("A-1 " + index + " " + waitPos);
		do
		{
			GotoWalkLinerNoNormalize(TransformPoint(waitPos));
			yield return null;
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			// Leaves the queue loop as soon as this character holds slot 0.
			if (nyankoStatue.GetWaitBlankIndex(character) == 0)
			{
				break;
			}
			PlayLoop(CharaAnime.Wait);
			// `UpdateWaitBlank` returns true once the slot has changed and writes the new
			// position, which the next pass walks to.
			while (!nyankoStatue.UpdateWaitBlank(character, ref waitPos))
			{
				yield return null;
			}
		}
		while (index != 0);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		nyankoStatue.GuestFlag = true;
		// Yields every frame with no exit, keeping the guest standing at the front.
		while (true)
		{
			yield return null;
		}
	}
}
