/*
 * Drives a cat through one visit to the tower decoration as a coroutine state. DecopartsRoutine
 * reads the routine parameter and caches the tower component. For every action except the hammock
 * one, it chains an entry climb, the chosen spot's routine and an exit climb; the hammock routine
 * makes its own way in and out. The tower's in list orders cats queued at the entry. A cat is
 * added to the out list just before it leaves its spot and removed partway down the exit.
 * OnFinished passes the routine's use flag to the tower's Finish, which clears that flag and
 * removes the cat from one of the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Cat17Tower : CharacterState_DecopartsBase
{
	/// <summary>
	/// Fetched from the decoration at the start of DecopartsRoutine. Every sub-routine reads
	/// routes, lists and IsTurned from it, so they must run after that lookup.
	/// </summary>
	private Cat17Tower nyankoStatue;

	/// <summary>
	/// Stays null until DecopartsRoutine casts the state parameter, which is why OnFinished checks
	/// it before releasing a tower place.
	/// </summary>
	private Cat17Tower.RoutineParam routineParam;

	private Cat17Tower.RouteParam routeParam;

	private Cat17Tower.ActionType actionType = Cat17Tower.ActionType.NUM;

	public CharacterState_Decoparts_Cat17Tower(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Cat17Tower)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish clears useFlag from the tower's used mask. For flag 8 it removes the cat from the
		// out list, and for the other action flags from the in list. This covers cats that stop
		// before their own routines remove them.
		if (decoparts != null && routineParam != null)
		{
			((Cat17Tower)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	/// <summary>
	/// Runs the base moving handler only after the shadow is restored and the decoration's local
	/// scale and rotation are put back to identity.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// The cast expects a Cat17Tower.RoutineParam; any other parameter type throws
		// InvalidCastException.
		routineParam = (Cat17Tower.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Cat17Tower>();
		// HANMOCK runs a single routine. Every other action is entry climb, spot routine, exit
		// climb, with a yield after each is started.
		switch (routineParam.actionType)
		{
		case Cat17Tower.ActionType.HANMOCK:
			RunAsyncAndBlockedResume(HanmockRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tower.ActionType.CATHOUSE1:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(CatHouse1Routine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tower.ActionType.CATHOUSE2:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(CatHouse2Routine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tower.ActionType.HOUSE:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(HouseRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tower.ActionType.BASKET:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(BasketRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Queues the cat at the entry and climbs it up to inRoute[3]. After AddInList, StackInList
	/// gives the cat's place in line. A place of 0 or less walks straight to inRoute[0]; higher
	/// places wait in the line loop below until they reach place 0.
	/// </summary>
	private IEnumerator InRoutine(Cat17Tower.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		nyankoStatue.AddInList(character);
		int tempIndex = -1;
		int nowIndex = nyankoStatue.StackInList(character);
		if (nowIndex <= 0)
		{
			Vector3 pos = GetPosition();
			Vector3 dst = TransformPoint(nyankoStatue.inRoute[0]);
			pos.z = dst.z;
			SetPosition(pos);
			GotoWalkLinerNoNormalize(TransformPoint(nyankoStatue.inRoute[0]));
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.Wait);
		// tempIndex starts at -1, so the first pass moves at once. On later place changes the cat
		// first waits up to 1 + (old place + 1) * 0.5 seconds, cut short if its place changes
		// again. Example: a drop from place 2 to 1 waits up to 2.5 s.
		while (nowIndex > 0)
		{
			if (nowIndex != tempIndex)
			{
				if (tempIndex != -1)
				{
					int tempA = tempIndex;
					float time = 1f + (float)(nowIndex + 1) * 0.5f;
					while (time > 0f)
					{
						if (tempA != nyankoStatue.StackInList(character))
						{
							break;
						}
						time -= Time.deltaTime;
						yield return null;
					}
				}
				tempIndex = nyankoStatue.StackInList(character);
				Vector3 pos = GetPosition();
				nowIndex = tempIndex;
				Vector3 dst = TransformPoint(nyankoStatue.inRoute[0]);
				// Each place gets its own depth, 0.05 per place behind inRoute[0]: place 2 is 0.15
				// back and place 0 is 0.05 back.
				pos.z = dst.z - 0.05f * (float)(nowIndex + 1);
				SetPosition(pos);
				// The line lies on the segment from entryPoint to inRoute[0] at t = 1 - place/3:
				// place 2 stands at t = 1/3, place 1 at 2/3 and place 0 at inRoute[0].
				// Vector2.Lerp clamps t, so places 3 and up all stand at entryPoint. The Vector2
				// result drops z, which the next line sets again.
				pos = Vector2.Lerp(param.entryPoint, TransformPoint(nyankoStatue.inRoute[0]), 1f - (float)nowIndex / 3f);
				pos.z = TransformPoint(nyankoStatue.inRoute[0]).z - 0.05f * (float)(nowIndex + 1);
				GotoWalkLinerNoNormalize(pos);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			else
			{
				yield return null;
			}
			// Refreshed every frame so the change test above sees when cats ahead leave the list.
			tempIndex = nyankoStatue.StackInList(character);
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.inRoute[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// The cat leaves the in list after its first jump, letting the next queued cat move up
		// while this one is still climbing.
		nyankoStatue.RemoveInList(character);
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.inRoute[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.inRoute[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	/// <summary>
	/// Runs to outRoute[0] and jumps down through outRoute[1] to outRoute[3]. RemoveOutList after
	/// the first jump drops the entry the spot routine added just before leaving.
	/// </summary>
	private IEnumerator OutRoutine(Cat17Tower.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(TransformPoint(nyankoStatue.outRoute[0]), true, 1f);
		yield return null;
		// Facing is mirrored by IsTurned throughout: a step that faces Right on an unturned tower
		// faces Left on a turned one.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.outRoute[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		nyankoStatue.RemoveOutList(character);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.outRoute[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.outRoute[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	/// <summary>
	/// Runs to path[0], jumps to path[1] and sits at path[2] with the shadow hidden, then returns
	/// the same way. Needs at least three path points.
	/// </summary>
	private IEnumerator BasketRoutine(Cat17Tower.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[2]));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit, false);
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		// The stay lasts 10 to 15 s and goes on past that while StackOutList for this cat is above
		// zero. SitShake plays every 1 to 2 s.
		while (time > 0f || nyankoStatue.StackOutList(character) > 0)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(1f, 2f);
				PlayAnimeAsync(CharaAnime.SitShake, 3, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			yield return null;
		}
		// Added to the out list before getting up; OutRoutine removes it after its first jump.
		nyankoStatue.AddOutList(character);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]));
		yield return null;
		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		time = 0.5f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Runs from entryPoint to path[0], jumps to path[1] with jump height 1 and lies 0.4 below it.
	/// After the nap it gets up at path[1] and jumps back to path[0]. It never touches the in or
	/// out list.
	/// </summary>
	private IEnumerator HanmockRoutine(Cat17Tower.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, 1f);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[1] - Vector3.up * 0.4f));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			// The first wake comes after 1 to 2 s and later ones every 3 to 6 s. Random.Range(0,
			// 100) returns 0 to 99, so the <= 50 test opens the eyes for 1 s on 51 of 100 values
			// and plays CatPlay otherwise.
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(3f, 6f);
				if (Random.Range(0, 100) <= 50)
				{
					animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
					float remaining = 1f;
					while (remaining > 0f)
					{
						remaining -= Time.deltaTime;
						yield return null;
					}
				}
				else
				{
					PlayAnimeAsync(CharaAnime.CatPlay, false);
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Sleeping, false);
			}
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
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]));
		yield return null;
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, 1f);
		yield return null;
	}

	/// <summary>
	/// The loop plus the call after it visit every path point in order. The cat sits 0.4 below the
	/// last point, then runs back through the earlier points to path[0].
	/// </summary>
	private IEnumerator CatHouse1Routine(Cat17Tower.RoutineParam param, bool resumed)
	{
		for (int j = 0; j < param.param.path.Length - 1; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[j]), true);
			yield return null;
		}
		int lastIndex = param.param.path.Length - 1;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[lastIndex]), true);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[lastIndex] - Vector3.up * 0.4f));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit, false);
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		// Same stay rule as the basket, but SitShake repeats every 3 to 6 s after the first 1 to 2
		// s.
		while (time > 0f || nyankoStatue.StackOutList(character) > 0)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(3f, 6f);
				PlayAnimeAsync(CharaAnime.SitShake, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			yield return null;
		}
		nyankoStatue.AddOutList(character);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[lastIndex]));
		yield return null;
		RestoreShadow();
		// Starts at Length - 2 because the cat already stands at the last point.
		for (int i = param.param.path.Length - 2; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
	}

	/// <summary>
	/// Runs through all path points, stands in Wait for the stay, then runs back from the last
	/// point to path[0].
	/// </summary>
	private IEnumerator CatHouse2Routine(Cat17Tower.RoutineParam param, bool resumed)
	{
		for (int j = 0; j < param.param.path.Length; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[j]), true);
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
		animeManager.PlayLoop(CharaAnime.Wait, false);
		float time = Random.Range(10f, 15f);
		while (time > 0f || nyankoStatue.StackOutList(character) > 0)
		{
			time -= Time.deltaTime;
			// Random.Range(0, 100) <= 0 holds only for 0, so Glad starts on about 1 frame in 100.
			if (Random.Range(0, 100) <= 0)
			{
				PlayAnimeAsync(CharaAnime.Glad, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Wait, false);
			}
			yield return null;
		}
		nyankoStatue.AddOutList(character);
		for (int i = param.param.path.Length - 1; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
	}

	/// <summary>
	/// Runs to path[Length - 2] and crawls into the last point. After the stay it crawls back to
	/// path[Length - 2] and runs the rest of the way to path[0]. Needs at least two path points.
	/// </summary>
	private IEnumerator HouseRoutine(Cat17Tower.RoutineParam param, bool resumed)
	{
		for (int j = 0; j < param.param.path.Length - 1; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[j]), true);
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
		animeManager.PlayLoop(CharaAnime.CrawlFront, false);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(param.param.path[param.param.path.Length - 1]), 2f);
		yield return null;
		float time = Random.Range(10f, 15f);
		while (time > 0f || nyankoStatue.StackOutList(character) > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddOutList(character);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(param.param.path[param.param.path.Length - 2]), 2f);
		yield return null;
		for (int i = param.param.path.Length - 3; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
	}
}
