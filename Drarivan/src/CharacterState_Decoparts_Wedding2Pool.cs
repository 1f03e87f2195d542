/*
 * Plays one character's part in a scripted wedding at a Wedding2Pool decoration. The routine
 * parameter's action type picks a role: priest, man, men, bouquet or guest. Each role's coroutine
 * runs the character along path points mapped through TransformPoint, then polls the decoration's
 * state and moves on as it changes. Most waits on a state are preceded by AddLockCount, and the
 * opening roles call AddStartLockCount once they are in place. A FAILED state sends the priest,
 * man, men and bouquet roles back along their path early, and OnFinished passes the slot back
 * through Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Wedding2Pool : CharacterState_DecopartsBase
{
	/// <summary>
	/// The Wedding2Pool component taken from decoparts when DecopartsRoutine starts; every state
	/// poll, lock count and bouquet call in the role routines goes through it.
	/// </summary>
	private Wedding2Pool nyankoStatue;

	/// <summary>
	/// Stays null until DecopartsRoutine runs, and OnFinished skips Finish while it is null; once
	/// set it supplies the useFlag and index that Finish receives.
	/// </summary>
	private Wedding2Pool.RoutineParam routineParam;

	private Wedding2Pool.RouteParam routeParam;

	private Wedding2Pool.ActionType actionType = Wedding2Pool.ActionType.NUM;

	public CharacterState_Decoparts_Wedding2Pool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Wedding2Pool)
	{
	}

	/// <summary>
	/// Restores the shadow and reports this character's slot to the decoration before base cleanup
	/// runs. Finish is skipped when the state ends before a routine parameter was read.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((Wedding2Pool)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	/// <summary>
	/// Resets the decoration's scale to one and its rotation to identity, then hands over to the
	/// base moving coroutine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	/// <summary>
	/// The cast throws if param_ is not a Wedding2Pool.RoutineParam. Each front or back pair of
	/// bouquet and guest action types shares one routine, with only the front flag differing. NUM,
	/// or any type not listed, matches no case, so the routine ends without moving the character.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Wedding2Pool.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Wedding2Pool>();
		switch (routineParam.actionType)
		{
		case Wedding2Pool.ActionType.PRIEST:
			RunAsyncAndBlockedResume(PriestRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.MAN:
			RunAsyncAndBlockedResume(ManRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.MEN:
			RunAsyncAndBlockedResume(MenRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.BOUQUET_FRONT1:
		case Wedding2Pool.ActionType.BOUQUET_FRONT2:
			RunAsyncAndBlockedResume(BouquetRoutine(routineParam, front: true), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.BOUQUET_BACK1:
		case Wedding2Pool.ActionType.BOUQUET_BACK2:
			RunAsyncAndBlockedResume(BouquetRoutine(routineParam, front: false), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.GUEST_FRONT1:
		case Wedding2Pool.ActionType.GUEST_FRONT2:
			RunAsyncAndBlockedResume(GuestRoutine(routineParam, front: true), null, null);
			yield return null;
			break;
		case Wedding2Pool.ActionType.GUEST_BACK1:
		case Wedding2Pool.ActionType.GUEST_BACK2:
			RunAsyncAndBlockedResume(GuestRoutine(routineParam, front: false), null, null);
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Uses path points 0 to 2, so the path needs at least three. The priest holds the scene's BGM2
	/// from the end of WAIT until the ceremony is far enough along, then walks back to path[1].
	/// </summary>
	private IEnumerator PriestRoutine(Wedding2Pool.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, normalizePosition: true);
		yield return null;
		// Covers path[0] and path[1]; path[2] is the spot where the priest then stands.
		for (int i = 0; i < 2; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[2]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddStartLockCount();
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		// FAILED is checked before WAIT on every frame, so a failure during the wait always wins.
		// The loop breaks only once the state is neither FAILED nor WAIT.
		while (true)
		{
			if (nyankoStatue.IsState(Wedding2Pool.STATE.FAILED))
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 3);
				yield return null;
				GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
				yield return null;
				yield break;
			}
			if (!nyankoStatue.IsState(Wedding2Pool.STATE.WAIT))
			{
				break;
			}
			yield return null;
		}
		nyankoStatue.PlayBGM2();
		PlayLoop(CharaAnime.Wait);
		while (!nyankoStatue.IsStateOver(Wedding2Pool.STATE.WALK_WAIT))
		{
			yield return null;
		}
		// With no active bouquet the priest leaves once the state is past THROW1, rather than
		// waiting until it is past FINISH. For example, when GetBoquetActiveCount returns 0, BGM2
		// stops right after THROW1.
		if (nyankoStatue.GetBoquetActiveCount() > 0)
		{
			while (!nyankoStatue.IsStateOver(Wedding2Pool.STATE.FINISH))
			{
				yield return null;
			}
		}
		else
		{
			while (!nyankoStatue.IsStateOver(Wedding2Pool.STATE.THROW1))
			{
				yield return null;
			}
		}
		nyankoStatue.StopBGM2();
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
	}

	/// <summary>
	/// Uses path points 0 to 4. The character waits behind path[1], walks to the ceremony spot at
	/// path[2], then plays a fixed sequence of timed pauses, a bow, a heart animation and sig
	/// poses. Each later stage is entered by AddLockCount followed by waiting out one state, ending
	/// with BRAVO.
	/// </summary>
	private IEnumerator MenRoutine(Wedding2Pool.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, normalizePosition: true);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddStartLockCount();
		// The facing differs by whether the decoration is turned, here BackRight against Back.
		// Every direction choice below follows the same pattern.
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		// On FAILED the character turns sideways, plays Heartbroken and retreats to path[0].
		while (true)
		{
			if (nyankoStatue.IsState(Wedding2Pool.STATE.FAILED))
			{
				if (!decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				PlayAnimeAsync(CharaAnime.Heartbroken, 3);
				yield return null;
				GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
				yield return null;
				yield break;
			}
			if (!nyankoStatue.IsState(Wedding2Pool.STATE.WAIT))
			{
				break;
			}
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[2]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.START))
		{
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		// Counts down by Time.deltaTime with one yield per frame, so about 3 seconds pass whatever
		// the frame rate. At 60 fps that is roughly 180 frames.
		float t = 3f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.BrideBow, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		t = 3f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.POSE))
		{
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		nyankoStatue.PlayHeartAnim();
		PlayLoop(CharaAnime.Wait);
		t = 2f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;
		PlayLoop(CharaAnime.SigPose);
		t = 2f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		t = 3f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WALK_WAIT))
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[3]));
		yield return null;
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WALK2))
		{
			yield return null;
		}
		// The bouquet states THROWWAIT, THROW1, THROW2 and GLAD are waited on only when a bouquet
		// is active; otherwise the routine goes straight from WALK2 to path[4].
		if (nyankoStatue.GetBoquetActiveCount() > 0)
		{
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROWWAIT))
			{
				yield return null;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW1))
			{
				yield return null;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW2))
			{
				yield return null;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.GLAD))
			{
				yield return null;
			}
		}
		// After path[4] the character cheers, and the wait on BRAVO is its last step; returning
		// from this coroutine ends the role.
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[4]));
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.BRAVO))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Follows the same path and opening as MenRoutine, without the bow and the heart animation.
	/// When a bouquet is active it also passes this character to SetBoquetChara after the sig
	/// poses, and clears it with null after PutTop, before the throw.
	/// </summary>
	private IEnumerator ManRoutine(Wedding2Pool.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, normalizePosition: true);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddStartLockCount();
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		while (true)
		{
			if (nyankoStatue.IsState(Wedding2Pool.STATE.FAILED))
			{
				if (!decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				PlayAnimeAsync(CharaAnime.Heartbroken, 3);
				yield return null;
				GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
				yield return null;
				yield break;
			}
			if (!nyankoStatue.IsState(Wedding2Pool.STATE.WAIT))
			{
				break;
			}
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[2]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.START))
		{
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.POSE))
		{
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		float t = 2f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;
		PlayLoop(CharaAnime.SigPose);
		t = 2f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;
		// Runs only when a bouquet is active, so the later SetBoquetChara(null) is always paired
		// with this call.
		if (nyankoStatue.GetBoquetActiveCount() > 0)
		{
			nyankoStatue.SetBoquetChara(character);
		}
		PlayLoop(CharaAnime.Wait);
		t = 3f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WALK_WAIT))
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[3]));
		yield return null;
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WALK2))
		{
			yield return null;
		}
		if (nyankoStatue.GetBoquetActiveCount() > 0)
		{
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROWWAIT))
			{
				yield return null;
			}
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
			PlayLoop(CharaAnime.Wait);
			t = 3f;
			while (t > 0f)
			{
				t -= Time.deltaTime;
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.PutTop, false);
			yield return null;
			nyankoStatue.SetBoquetChara(null);
			PlayLoop(CharaAnime.Wait);
			t = 3f;
			while (t > 0f)
			{
				t -= Time.deltaTime;
				yield return null;
			}
			PlayLoop(CharaAnime.Wait);
			// This wait depends on CheckBoquetThrow rather than on a state. The THROW1 wait only
			// starts once that check returns true.
			while (!nyankoStatue.CheckBoquetThrow())
			{
				yield return null;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW1))
			{
				yield return null;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW2))
			{
				yield return null;
			}
			if (!decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.GLAD))
			{
				yield return null;
			}
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[4]));
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.BRAVO))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Uses path points 0 to 7, so the path needs at least eight. The front flag picks the facing
	/// and whether petals or PutTop are played while throwing. After THROW2, CheckGetBoquetChara
	/// splits the catcher from everyone else, and everyone then cheers until FINISH is over before
	/// leaving by path[7].
	/// </summary>
	private IEnumerator BouquetRoutine(Wedding2Pool.RoutineParam param, bool front)
	{
		GotoRunningLiner(param.entryPoint, normalizePosition: true);
		yield return null;
		// Indices 4, 6, 8 and 10 run normalized to both path[0] and path[1]. Any other index runs
		// normalized only to path[0], then is snapped onto that point with z set to 0 before
		// running unnormalized to path[1]. For example, path[0] = (1, 2, 5) is snapped to
		// TransformPoint((1, 2, 0)).
		if (param.index == 4 || param.index == 6 || param.index == 8 || param.index == 10)
		{
			GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
			yield return null;
			GotoRunningLiner(TransformPoint(param.param.path[1]), normalizePosition: true);
			yield return null;
		}
		else
		{
			GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
			yield return null;
			Vector3 pathStart = param.param.path[0];
			pathStart.z = 0f;
			SetPosition(TransformPoint(pathStart));
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[2]));
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[3]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		if (!front)
		{
			if (!decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		// On FAILED the character walks back to path[1] and ends without any lock count or
		// animation.
		while (true)
		{
			if (nyankoStatue.IsState(Wedding2Pool.STATE.FAILED))
			{
				GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
				yield return null;
				yield break;
			}
			if (!nyankoStatue.IsState(Wedding2Pool.STATE.WAIT))
			{
				break;
			}
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.START))
		{
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.POSE))
		{
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WALK_WAIT))
		{
			yield return null;
		}
		// The check on THROWWAIT runs once per iteration. A state change during the random 0.5 to
		// 1 second pause is only noticed after the pause, so one more throw can start afterwards.
		while (true)
		{
			if (nyankoStatue.IsStateOver(Wedding2Pool.STATE.THROWWAIT))
			{
				break;
			}
			if (front)
			{
				nyankoStatue.EmitParticle(param.index, character.transform.localPosition, 0.25f);
				PlayAnimeAsync(CharaAnime.PetalFront);
			}
			else
			{
				nyankoStatue.EmitParticle(param.index, character.transform.localPosition, 0.25f);
				PlayAnimeAsync(CharaAnime.PutTop, false);
			}
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			float t1 = UnityEngine.Random.Range(0.5f, 1f);
			while (t1 > 0f)
			{
				t1 -= Time.deltaTime;
				yield return null;
			}
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.THROWWAIT))
		{
			yield return null;
		}
		// Moves through path[4] and path[5] to the place where the bouquet is caught.
		for (int i = 4; i < 6; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.PaintNonBlush);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW1))
		{
			yield return null;
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.PaintNonBlush);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW2))
		{
			yield return null;
		}
		// The catcher holds the bouquet for 2 seconds, then clears the holder and deactivates the
		// bouquet before cheering and waiting out GLAD.
		if (nyankoStatue.CheckGetBoquetChara(character))
		{
			nyankoStatue.SetBoquetChara(character);
			if (!decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			float t = 2f;
			PlayLoop(CharaAnime.Wait);
			while (t > 0f)
			{
				t -= Time.deltaTime;
				yield return null;
			}
			nyankoStatue.SetBoquetChara(null);
			nyankoStatue.SetBoquetActive(act: false);
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;
			nyankoStatue.AddLockCount();
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.IsState(Wedding2Pool.STATE.GLAD))
			{
				yield return null;
			}
		}
		else
		{
			// Characters who did not catch it turn toward the catcher, using both slot indices. If
			// GetGetBoquetParam returns null they keep their current facing. IsFront picks Glad or
			// GladMute2 for the loop.
			Wedding2Pool.BoquetParam getBoquetParam = nyankoStatue.GetGetBoquetParam();
			if (getBoquetParam != null)
			{
				character.Direction = GetTargetDirection(param.index, getBoquetParam.index);
			}
			nyankoStatue.AddLockCount();
			if (character.IsFront())
			{
				PlayLoop(CharaAnime.Glad);
			}
			else
			{
				PlayLoop(CharaAnime.GladMute2);
			}
			while (nyankoStatue.IsState(Wedding2Pool.STATE.GLAD))
			{
				yield return null;
			}
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[6]));
		yield return null;
		// Only indices 3 to 6 get a new facing here; any other index keeps the one it had.
		if (!decoparts.IsTurned())
		{
			if (param.index == 3 || param.index == 5)
			{
				character.Direction = Character.DIRECTION.Right;
			}
			if (param.index == 4 || param.index == 6)
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		else
		{
			if (param.index == 3 || param.index == 5)
			{
				character.Direction = Character.DIRECTION.Left;
			}
			if (param.index == 4 || param.index == 6)
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		nyankoStatue.AddLockCount();
		PlayLoop(CharaAnime.Wait);
		// Cheers at random gaps while waiting for FINISH to be over. For example, after a gap of
		// 0.3 s the timer is drawn again from 0.2 to 0.5, the Glad animation plays, and Wait loops
		// again.
		float time = UnityEngine.Random.Range(0.2f, 0.5f);
		while (true)
		{
			if (nyankoStatue.IsStateOver(Wedding2Pool.STATE.FINISH))
			{
				break;
			}
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				time = UnityEngine.Random.Range(0.2f, 0.5f);
				if (character.IsFront())
				{
					PlayAnimeAsync(CharaAnime.Glad, 2);
				}
				else
				{
					PlayAnimeAsync(CharaAnime.GladMute2, 2);
				}
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[7]));
		yield return null;
	}

	/// <summary>
	/// Uses path points 0 to 3, with the same approach and facing rules as BouquetRoutine. It has
	/// no FAILED branch and makes no lock-count calls. It waits past WALK2, throws petals or plays
	/// PutTop until THROW1 is over, cheers until FINISH is over, and then leaves by path[1].
	/// </summary>
	private IEnumerator GuestRoutine(Wedding2Pool.RoutineParam param, bool front)
	{
		GotoRunningLiner(param.entryPoint, normalizePosition: true);
		yield return null;
		if (param.index == 4 || param.index == 6 || param.index == 8 || param.index == 10)
		{
			GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
			yield return null;
			GotoRunningLiner(TransformPoint(param.param.path[1]), normalizePosition: true);
			yield return null;
		}
		else
		{
			GotoRunningLiner(TransformPoint(param.param.path[0]), normalizePosition: true);
			yield return null;
			Vector3 pathStart = param.param.path[0];
			pathStart.z = 0f;
			SetPosition(TransformPoint(pathStart));
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[2]));
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[3]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		if (!front)
		{
			if (!decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.WAIT))
		{
			yield return null;
		}
		while (nyankoStatue.IsState(Wedding2Pool.STATE.START))
		{
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		while (!nyankoStatue.IsStateOver(Wedding2Pool.STATE.WALK2))
		{
			yield return null;
		}
		// The same throw loop as in BouquetRoutine, but it stops once the state is past THROW1
		// rather than past THROWWAIT.
		while (true)
		{
			if (nyankoStatue.IsStateOver(Wedding2Pool.STATE.THROW1))
			{
				break;
			}
			if (front)
			{
				nyankoStatue.EmitParticle(param.index, character.transform.localPosition, 0.25f);
				PlayAnimeAsync(CharaAnime.PetalFront);
			}
			else
			{
				nyankoStatue.EmitParticle(param.index, character.transform.localPosition, 0.25f);
				PlayAnimeAsync(CharaAnime.PutTop, false);
			}
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;
			float t = UnityEngine.Random.Range(0.5f, 1f);
			while (t > 0f)
			{
				t -= Time.deltaTime;
				yield return null;
			}
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW1))
		{
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.IsState(Wedding2Pool.STATE.THROW2))
		{
			yield return null;
		}
		float time = UnityEngine.Random.Range(0.2f, 0.5f);
		PlayLoop(CharaAnime.Wait);
		while (true)
		{
			if (nyankoStatue.IsStateOver(Wedding2Pool.STATE.FINISH))
			{
				break;
			}
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				time = UnityEngine.Random.Range(0.2f, 0.5f);
				if (character.IsFront())
				{
					PlayAnimeAsync(CharaAnime.Glad, 2);
				}
				else
				{
					PlayAnimeAsync(CharaAnime.GladMute2, 2);
				}
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
	}

	/// <summary>
	/// index is this character's slot and target is the catcher's. Slots 3 and 4 look at slot 5 or
	/// slot 6 respectively, and face a default direction otherwise. Slots 5 and 6 ignore target.
	/// For example, index 3 with target 5 on an unturned decoration returns Back, and any other
	/// target returns Right. Any index outside 3 to 6 returns Left, turned or not.
	/// </summary>
	private Character.DIRECTION GetTargetDirection(int index, int target)
	{
		if (index == 3)
		{
			if (target == 5)
			{
				if (!decoparts.IsTurned())
				{
					return Character.DIRECTION.Back;
				}
				return Character.DIRECTION.BackRight;
			}
			if (!decoparts.IsTurned())
			{
				return Character.DIRECTION.Right;
			}
			return Character.DIRECTION.Left;
		}
		if (index == 4)
		{
			if (target == 6)
			{
				if (!decoparts.IsTurned())
				{
					return Character.DIRECTION.Right;
				}
				return Character.DIRECTION.Left;
			}
			if (!decoparts.IsTurned())
			{
				return Character.DIRECTION.Back;
			}
			return Character.DIRECTION.BackRight;
		}
		if (index == 5)
		{
			if (!decoparts.IsTurned())
			{
				return Character.DIRECTION.Right;
			}
			return Character.DIRECTION.Left;
		}
		if (index == 6)
		{
			if (!decoparts.IsTurned())
			{
				return Character.DIRECTION.Back;
			}
			return Character.DIRECTION.BackRight;
		}
		return Character.DIRECTION.Left;
	}
}
