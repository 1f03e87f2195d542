/*
 * Plays one of two sofa actions chosen by the routine parameter. SIT walks a local path to the
 * seat, sits for 5–10 seconds and walks back. LAG walks the whole path, lies down to sleep with
 * occasional play, wakes and walks back. Both first run to the grid cell one to the right of the
 * decoration's coordinate and convert path points with TransformPoint. OnFinished passes the use
 * flag, character and index to the sofa's Finish, and moving the decoration resets its scale and
 * rotation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Sofa2 : CharacterState_DecopartsBase
{
	private Sofa2 nyankoDeco;

	private Sofa2.RoutineParam routineParam;

	private Sofa2.RouteParam routeParam;

	private Sofa2.ActionType actionType = Sofa2.ActionType.NUM;

	public CharacterState_Decoparts_Sofa2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Sofa2)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((Sofa2)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Sofa2.RoutineParam)param_;
		nyankoDeco = decoparts.GetComponent<Sofa2>();
		// Any action type other than SIT or LAG ends the routine without moving.
		switch (routineParam.actionType)
		{
		case Sofa2.ActionType.SIT:
			RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
			yield return null;
			break;
		case Sofa2.ActionType.LAG:
			RunAsyncAndBlockedResume(LagRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	private IEnumerator SitRoutine(Sofa2.RoutineParam param, bool resumed)
	{
		GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), false);
		yield return null;
		// All but the last path point are walked; the last is the seat reached by the sit
		// animation, so the path needs at least two points.
		for (int i = 0; i < param.param.path.Length - 1; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		// Faces Left on an unturned sofa and Right when turned; LAG uses the opposite.
		if (!nyankoDeco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[param.param.path.Length - 1]), 0.5f);
		yield return null;
		PlayLoop(CharaAnime.Sit);
		float waitTime = Random.Range(5f, 10f);
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		// Standing up returns to the second-to-last point, and the loop below walks the rest
		// backwards; with a two-point path that loop does nothing.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[param.param.path.Length - 2]), 0.5f);
		yield return null;
		RestoreShadow();
		for (int i = param.param.path.Length - 3; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
	}

	private IEnumerator LagRoutine(Sofa2.RoutineParam param, bool resumed)
	{
		GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), false);
		yield return null;
		// Walks every point including the last, which is the lying spot.
		for (int i = 0; i < param.param.path.Length; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		if (!nyankoDeco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		// Lies 0.1 below the last point; the stand-up moves back onto it.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[param.param.path.Length - 1] - Vector3.up * 0.1f), -1f);
		yield return null;
		PlayLoop(CharaAnime.Sleeping);
		float waitTime = Random.Range(2.5f, 5f);
		float coolTime = Random.Range(1f, 2f);
		// Sleeps for 2.5–5 seconds, playing CatPlay whenever the 1–2 second cooldown runs out.
		// waitTime drops by only one frame time per pass, so CatPlay's own duration is not
		// counted.
		while (waitTime > 0f)
		{
			coolTime -= Time.deltaTime;
			if (coolTime <= 0f)
			{
				coolTime = Random.Range(1f, 2f);
				PlayAnimeAsync(CharaAnime.CatPlay, false);
				yield return null;
				PlayLoop(CharaAnime.Sleeping);
			}
			waitTime -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.SleepingOpenEye);
		yield return null;
		// One second of open eyes before standing.
		float openEyeTime = 1f;
		while (openEyeTime > 0f)
		{
			openEyeTime -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[param.param.path.Length - 1]), -1f);
		yield return null;
		for (int i = param.param.path.Length - 2; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
	}
}
