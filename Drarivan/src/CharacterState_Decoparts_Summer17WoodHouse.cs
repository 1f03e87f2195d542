/*
 * Scripts one character's visit to the Summer17WoodHouse decoration. The visit has the character
 * queue at the entrance, hop up three steps, go through the door and sit for a random 10 to 15
 * seconds, then come back out, hop down another set of steps and leave. DecopartsRoutine casts the
 * parameter, caches the decoration component and, for the IN action only, runs InRoutine through
 * RunAsyncAndBlockedResume. Characters coordinate through the decoration's shared stack list and
 * its per-step locks. Before each jump a character waits while that step's lock is set, sets it
 * for the jump, and clears it afterwards. OnFinished restores the shadow and reports the visit
 * back through Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Summer17WoodHouse : CharacterState_DecopartsBase
{
	private Summer17WoodHouse nyankoStatue;

	private Summer17WoodHouse.RoutineParam routineParam;

	private Summer17WoodHouse.RouteParam routeParam;

	private Summer17WoodHouse.ActionType actionType = Summer17WoodHouse.ActionType.NUM;

	public CharacterState_Decoparts_Summer17WoodHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Summer17WoodHouse)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is still null if DecopartsRoutine never ran, and in that case Finish is
		// skipped.
		if (decoparts != null && routineParam != null)
		{
			((Summer17WoodHouse)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Puts the decoration back to unit scale and zero rotation before the base moving
			// behaviour runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// The cast throws if the parameter is not a Summer17WoodHouse.RoutineParam.
		routineParam = (Summer17WoodHouse.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Summer17WoodHouse>();
		// Only IN has a case; any other action ends the routine right after caching the parameter
		// and component.
		switch (routineParam.actionType)
		{
		case Summer17WoodHouse.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	private IEnumerator InRoutine(Summer17WoodHouse.RoutineParam param, bool resumed)
	{
		float height = 1f;
		// entryPoint is passed as it is, while every path point below goes through TransformPoint
		// first.
		GotoRunningLiner(param.entryPoint, true);
		yield return null;
		Vector3 basePos = new Vector3(1.27f, 0.64f, 0f);
		// Joins the shared queue; GetStackIndex then gives this character's place, with 0 meaning
		// front.
		nyankoStatue.AddStackList(character.GetInstanceID());
		int tempIndex = -1;
		while (tempIndex != 0)
		{
			int stackIndex = nyankoStatue.GetStackIndex(character.GetInstanceID());
			if (stackIndex != tempIndex)
			{
				// t = 1 - stackIndex * 0.25 spaces queued characters between path[0] and basePos.
				// Index 0 gives path[0], index 1 gives three quarters of the way toward it, and
				// index 4 gives basePos. Unity clamps t, so index 5 or more also stands at
				// basePos.
				Vector3 tempPos = Vector3.Lerp(basePos, param.param.path[0], 1f - stackIndex * 0.25f);
				// The first placement runs; later moves up the queue walk.
				if (tempIndex == -1)
				{
					GotoRunningLiner(TransformPoint(tempPos), false);
				}
				else
				{
					GotoWalkLiner(TransformPoint(tempPos));
				}
				yield return null;
				PlayLoop(CharaAnime.Wait);
				// tempIndex only changes after the move, so the character only moves when its
				// queue index changes, and the loop exits once it reaches 0.
				tempIndex = stackIndex;
			}
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		// path is the climb (Stair2 locks 0 to 2 in order), and path2 is the descent used in
		// reverse (Stair locks 2 to 0).
		Vector3[] path = nyankoStatue.GetStair2Path(param.index);
		Vector3[] path2 = nyankoStatue.GetStairPath(param.index);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.CheckStair2Lock(0))
		{
			yield return null;
		}
		// The character leaves the queue only once it holds the first step's lock, so the next in
		// line advances then.
		nyankoStatue.RemoveStackList(character.GetInstanceID());
		nyankoStatue.SetStair2Lock(0, true);
		PlayJumpMotionAsync(path[0], DEFAULT_JUMP_SPEED, height);
		yield return null;
		nyankoStatue.SetStair2Lock(0, false);
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.CheckStair2Lock(1))
		{
			yield return null;
		}
		nyankoStatue.SetStair2Lock(1, true);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayJumpMotionAsync(path[1], DEFAULT_JUMP_SPEED, height);
		yield return null;
		nyankoStatue.SetStair2Lock(1, false);
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.CheckStair2Lock(2))
		{
			yield return null;
		}
		nyankoStatue.SetStair2Lock(2, true);
		PlayJumpMotionAsync(path[2], DEFAULT_JUMP_SPEED, height);
		yield return null;
		nyankoStatue.SetStair2Lock(2, false);
		// path[2] and path[3] lead to the door, which is opened before path[4] and path[5] and
		// closed after.
		for (int i = 2; i < 4; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		nyankoStatue.OpenDoor(true);
		for (int i = 4; i < 6; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		nyankoStatue.OpenDoor(false);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		PlayLoop(CharaAnime.Sit);
		// Sits 0.1 units below path[5] and stands back up onto path[5] afterwards.
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[5]) - Vector3.up * 0.1f, -1f);
		yield return null;
		float time = Random.Range(10f, 15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Situp);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[5]), -1f);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		PlayLoop(CharaAnime.Wait);
		// The return trip takes the same door points in reverse (path[4], then path[3] and
		// path[2]), holding stair lock 2 until it reaches path2[2].
		while (nyankoStatue.CheckStairLock(2))
		{
			yield return null;
		}
		nyankoStatue.SetStairLock(2, true);
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[4]), true);
		yield return null;
		nyankoStatue.OpenDoor(true);
		for (int i = 3; i >= 2; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		nyankoStatue.OpenDoor(false);
		GotoRunningLinerNoNormalize(path2[2], true);
		yield return null;
		nyankoStatue.SetStairLock(2, false);
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.CheckStairLock(1))
		{
			yield return null;
		}
		nyankoStatue.SetStairLock(1, true);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(path2[1], DEFAULT_JUMP_SPEED, height);
		yield return null;
		nyankoStatue.SetStairLock(1, false);
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.CheckStairLock(0))
		{
			yield return null;
		}
		nyankoStatue.SetStairLock(0, true);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayJumpMotionAsync(path2[0], DEFAULT_JUMP_SPEED, height);
		yield return null;
		nyankoStatue.SetStairLock(0, false);
		// After the last step, a jump to path[6] and a run to path[7] end the visit.
		PlayJumpMotionAsync(TransformPoint(param.param.path[6]), DEFAULT_JUMP_SPEED, height);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[7]), true);
		yield return null;
	}
}
