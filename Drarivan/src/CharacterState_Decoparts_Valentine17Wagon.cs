/*
 * Drives a character through the Valentine wagon decoration. DecopartsRoutine casts the parameter,
 * fetches the Valentine17Wagon component and runs BackRoutine for both the BACK and FRONT action
 * types. BackRoutine walks the transformed path, idles facing the wagon with occasional paint
 * motions, cheers and walks the path back. OnFinished restores the shadow and passes the flag, the
 * character and the index to the decoration's Finish before the base cleanup runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// @file chara_decoparts_valentine17_wagon.cs

/// <summary>
/// キャラクターのデコレーションアクション[バレンタイン17 ワゴン]
/// </summary>
public class CharacterState_Decoparts_Valentine17Wagon : CharacterState_DecopartsBase
{
	/// <summary>
	/// Component fetched in DecopartsRoutine, used for the turned checks in BackRoutine.
	/// </summary>
	private Valentine17Wagon nyankoDeco = null;

	private Valentine17Wagon.RoutineParam routineParam = null;
	private Valentine17Wagon.RouteParam routeParam = null;

	private Valentine17Wagon.ActionType actionType = Valentine17Wagon.ActionType.NUM;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Valentine17Wagon(Character chara, CharacterAnimeManager anime, object param, bool resume)
			: base(chara, anime, CharacterState.Decoparts_Valentine17Wagon)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		// 終了リクエスト
		if (decoparts != null && routineParam != null)
		{
			(decoparts as Valentine17Wagon).Finish(routineParam.useFlag , character , routineParam.index );
		}
		// Runs after the decoration's Finish, so the base cleanup comes last here.
		base.OnFinished();
	}

	/// <summary>
	/// デコレーションの移動処理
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
		routineParam = param_ as Valentine17Wagon.RoutineParam;
		nyankoDeco = decoparts.GetComponent<Valentine17Wagon>();
		// Any other action type ends the routine at once.
		switch (routineParam.actionType)
		{
			case Valentine17Wagon.ActionType.BACK:
				RunAsyncAndBlockedResume(BackRoutine(routineParam,resumed));
				yield return null;
				break;
			case Valentine17Wagon.ActionType.FRONT:
				RunAsyncAndBlockedResume(BackRoutine(routineParam, resumed));
				yield return null;
				break;

		}
	}



	private IEnumerator BackRoutine(Valentine17Wagon.RoutineParam param, bool resumed)
	{
		// Starts one grid cell to the right of objManager's coordinate.
		GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), false);
		yield return null;

		// 座標まで来たことにして、足踏みさせる
		GotoRunningLiner(TransformPoint(param.param.path[0]), true, true);
		yield return null;

		// 経路巡回
		for (int i = 1; i < param.param.path.Length; i++)
		{
			GotoRunningLiner(TransformPoint(param.param.path[i]), true, true);
			yield return null;
		}

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayLoop(CharaAnime.Wait);
		float time = Random.Range(2.5f, 5.0f);
		float timeWait = Random.Range(1.0f, 2.0f);
		// timeWait counts down alongside time. Each time it reaches zero, it is redrawn at 1 to 2
		// s and a paint motion plays, so a 4 s wait gives about two or three motions.
		while (time > 0)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0)
			{
				timeWait = Random.Range(1.0f, 2.0f);
				PlayAnimeAsync(CharaAnime.PaintNonBlush, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}

		PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
		yield return null;

		if (!nyankoDeco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// The last point is skipped because the character is standing on it; for example, with a
		// length of 4 it visits 2 and 1, then point 0 below.
		for (int i = param.param.path.Length - 2; i > 0; i--)
		{
			GotoRunningLiner(TransformPoint(param.param.path[i]), true, true);
			yield return null;
		}
		GotoRunningLiner(TransformPoint(param.param.path[0]), true, true);
		yield return null;
	}
}
