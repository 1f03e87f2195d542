/*
 * Drives a cat through one visit to the tunnel decoration as a coroutine state. DecopartsRoutine
 * casts the routine parameter and caches the tunnel component. For PINK and YELLOW it runs an
 * entry walk along the path, a crawl through the pipe and an exit. For SIT_LEFT and SIT_RIGHT it
 * runs one self-contained sit routine with a side flag. param.index picks both the pipe end in
 * pipeLine and the facing at entry and exit, and OnFinished hands the use flag to the tunnel's
 * Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Cat17Tunnel : CharacterState_DecopartsBase
{
	private Cat17Tunnel nyankoStatue;

	private Cat17Tunnel.RoutineParam routineParam;

	private Cat17Tunnel.RouteParam routeParam;

	private readonly float moveTime = 3f;

	/// <summary>
	/// Fraction of the way toward pipeLine[2] that the cat creeps after entering the pipe: from x 0
	/// toward x 5 it stops at x 0.5.
	/// </summary>
	private readonly float per = 0.1f;

	private Cat17Tunnel.ActionType actionType = Cat17Tunnel.ActionType.NUM;

	public CharacterState_Decoparts_Cat17Tunnel(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Cat17Tunnel)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is null until DecopartsRoutine runs, so a state that ends earlier releases
		// nothing.
		if (decoparts != null && routineParam != null)
		{
			((Cat17Tunnel)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	/// <summary>
	/// Puts the shadow and the decoration's local scale and rotation back to defaults before the
	/// base moving handler runs.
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
		// The cast expects a Cat17Tunnel.RoutineParam; any other parameter type throws
		// InvalidCastException.
		routineParam = (Cat17Tunnel.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Cat17Tunnel>();
		switch (routineParam.actionType)
		{
		case Cat17Tunnel.ActionType.PINK:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(PinkRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tunnel.ActionType.YELLOW:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(YellowRoutine(routineParam, resumed));
			yield return null;
			RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Tunnel.ActionType.SIT_LEFT:
			RunAsyncAndBlockedResume(SitRoutine(routineParam, true));
			yield return null;
			break;
		case Cat17Tunnel.ActionType.SIT_RIGHT:
			RunAsyncAndBlockedResume(SitRoutine(routineParam, false));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// side is true for SIT_LEFT and false for SIT_RIGHT, and each facing step picks the mirror of
	/// the other side, mirrored again by IsTurned. The cat runs to path[0] and jumps to path[1]. It
	/// sits 0.4 below that point with the shadow hidden for 10 to 15 s, shaking every 1 to 2 s,
	/// then gets up and jumps back to path[0].
	/// </summary>
	private IEnumerator SitRoutine(Cat17Tunnel.RoutineParam param, bool side)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;
		if (side)
		{
			if (nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else if (nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		if (side)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
		}
		else if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[1] - Vector3.up * 0.4f));
		yield return null;
		PlayLoop(CharaAnime.Sit);
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(1f, 2f);
				PlayAnimeAsync(CharaAnime.SitShake, 3, false);
				yield return null;
				PlayLoop(CharaAnime.Sit);
			}
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]));
		yield return null;
		RestoreShadow();
		if (side)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
		}
		else if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	/// <summary>
	/// Crawls to the pipe end pipeLine[param.index], takes pipeLine[2]'s depth and creeps a
	/// fraction per toward pipeLine[2]. It waits 10 to 15 s, then crawls to the last path point,
	/// where OutRoutine starts.
	/// </summary>
	private IEnumerator PinkRoutine(Cat17Tunnel.RoutineParam param, bool resumed)
	{
		float time = Random.Range(10f, 15f);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.CrawlFront);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(nyankoStatue.pipeLine[param.index]), 1f);
		yield return null;
		Vector3 pos = GetPosition();
		// Depth is set before the lerp so the creep target keeps pipeLine[2]'s depth and only x
		// and y change.
		pos.z = TransformPoint(nyankoStatue.pipeLine[2]).z;
		SetPosition(pos);
		Vector3 crawlTarget = Vector3.Lerp(pos, TransformPoint(nyankoStatue.pipeLine[2]), per);
		PlayLoop(CharaAnime.CrawlFront);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, crawlTarget, 1f);
		yield return null;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(param.param.path[param.param.path.Length - 1]), 1f);
		yield return null;
	}

	/// <summary>
	/// Same steps as PinkRoutine but with CrawlBack and back-facing directions.
	/// </summary>
	private IEnumerator BlueRoutine(Cat17Tunnel.RoutineParam param, bool resumed)
	{
		float time = Random.Range(10f, 15f);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.CrawlBack);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlBack, TransformPoint(nyankoStatue.pipeLine[param.index]), 1f);
		yield return null;
		Vector3 pos = GetPosition();
		pos.z = TransformPoint(nyankoStatue.pipeLine[2]).z;
		SetPosition(pos);
		Vector3 crawlTarget = Vector3.Lerp(pos, TransformPoint(nyankoStatue.pipeLine[2]), per);
		PlayLoop(CharaAnime.CrawlBack);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlBack, crawlTarget, 1f);
		yield return null;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.CrawlBack, TransformPoint(param.param.path[param.param.path.Length - 1]), 1f);
		yield return null;
	}

	/// <summary>
	/// Same steps as PinkRoutine with Right and Left swapped in the facing.
	/// </summary>
	private IEnumerator YellowRoutine(Cat17Tunnel.RoutineParam param, bool resumed)
	{
		float time = Random.Range(10f, 15f);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.CrawlFront);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(nyankoStatue.pipeLine[param.index]), 1f);
		yield return null;
		Vector3 pos = GetPosition();
		pos.z = TransformPoint(nyankoStatue.pipeLine[2]).z;
		SetPosition(pos);
		Vector3 crawlTarget = Vector3.Lerp(pos, TransformPoint(nyankoStatue.pipeLine[2]), per);
		PlayLoop(CharaAnime.CrawlFront);
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, crawlTarget, 1f);
		yield return null;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(param.param.path[param.param.path.Length - 1]), 1f);
		yield return null;
	}

	/// <summary>
	/// Runs from entryPoint through every path point in order, then faces along the tunnel: index 0
	/// faces Right and index 1 faces Left, mirrored when IsTurned. Any other index keeps its last
	/// facing.
	/// </summary>
	private IEnumerator InRoutine(Cat17Tunnel.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		for (int i = 0; i < param.param.path.Length; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		if (param.index == 0)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		if (param.index == 1)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	/// <summary>
	/// Walks to the last path point. For index 0 or 1 it faces the same way as at entry and plays
	/// Glad; other indices just arrive.
	/// </summary>
	private IEnumerator OutRoutine(Cat17Tunnel.RoutineParam param, bool resumed)
	{
		PlayLoop(CharaAnime.Wait);
		yield return null;
		int index = param.param.path.Length - 1;
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[index]));
		yield return null;
		if (param.index == 0)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
		}
		if (param.index == 1)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
		}
	}
}
