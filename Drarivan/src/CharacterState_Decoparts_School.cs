/*
 * Runs a character through a school building. The character enters through the door, sits at a
 * window, plays an action, and leaves by the out points and the exit. Every point in the parameter
 * is an offset from the school's local position. Door and window calls on the school are made
 * between the moves, so the door opens before each passage and closes after it. On a move, the
 * character is first placed at the entry point and the school is reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_School : CharacterState_DecopartsBase
{
	School.RoutineParam routineParam;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_School(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_School)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();

		if (decoparts != null && routineParam != null)
		{
			School d = (School)decoparts;
			// pointIndex is passed back only if the routine has already received its parameter.
			d.Finish (routineParam.pointIndex);
		}

		RestoreShadow();
	}

	/// <summary>
	/// The character is placed at the entry point before the base move handling runs. The school is
	/// set to unit scale and no rotation, and Finish is called without an index.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null && routineParam != null)
		{
			SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
		}

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((School)decoparts).Finish();
		}

		RestoreShadow();
		RunAsyncAndBlockedResume (base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam = (School.RoutineParam)param_;
		School school = (School)decoparts;
		defaultPosition = GetPosition();

		List<Vector3> inPositions = new List<Vector3>();
		foreach(Vector3 pos in routineParam.inPoints)
		{
			inPositions.Add(decoparts.transform.localPosition + pos);
		}

		List<Vector3> outPositions = new List<Vector3>();
		foreach(Vector3 pos in routineParam.outPoints)
		{
			outPositions.Add(decoparts.transform.localPosition + pos);
		}

		Vector3 actionWaitPosition = decoparts.transform.localPosition + routineParam.actionWaitPoint;
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

		// ドア-開く
		school.OpenDoor();

		// 入口への移動
		foreach(Vector3 position in inPositions)
		{
			GotoRunningLinerNoNormalize(position);
			yield return null;
		}
		// ドア-閉じる
		school.CloseDoor();

		yield return null;

		// アイドルに遷移
		PlayLoop(CharaAnime.Wait);
		for (float t = 0; t < 1.0f; t += Time.deltaTime)
		{
			yield return null;
		}

		// 着席位置に移動し、右方向に向く
		SetPosition(actionWaitPosition);
		// The character is placed at the wait point without walking, then faces the action point
		// for half a second before running there.
		SetLookDirection(actionPosition);
		for (float t = 0; t < 0.5f; t += Time.deltaTime)
		{
			yield return null;
		}

		GotoRunningLinerNoNormalize(actionPosition);

		// 窓-開く
		school.OpenWindow();

		yield return null;

		// 正面に向かせる
		SetDirection(false);
		character.SetFront();

		// モーション再生
		// うなずきのみ3回――3秒おきにうなずく
		if (routineParam.anime.Equals(CharaAnime.Turn))
		{
			// Turn case: 3 s idle, then Turn played 4 to 7 times (the integer range excludes 8),
			// then another 3 s idle.
			var actionTime = 3.0f;
			PlayLoop(CharaAnime.Wait);
			var t_wait = 0.0f;
			while(actionTime > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}

			var loop = Random.Range (4, 8);
			PlayAnimeAsync(routineParam.anime, loop, false);
			yield return null;

			actionTime = 3.0f;
			PlayLoop(CharaAnime.Wait);
			t_wait = 0.0f;
			while(actionTime > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}

			yield return null;
		}
		else
		{
			// 予め決められた指定秒数の中でランダムな時間、モーション再生
			var actionTime = Random.Range (routineParam.minActionTime, routineParam.maxActionTime);
			PlayLoop(routineParam.anime);
			var t_wait = 0.0f;
			while(actionTime > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}
			// 1秒待ってから離れるとき用のモーションに戻す
			PlayLoop(CharaAnime.Wait);
			t_wait = 0.0f;
			while(1.0f > t_wait)
			{
				t_wait += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}

		SetLookDirection(actionWaitPosition);
		GotoRunningLinerNoNormalize(actionWaitPosition);

		yield return null;

		// 窓-閉じる
		school.CloseWindow();

		yield return null;

		// ドア-開く
		school.OpenDoor();

		yield return null;

		// 出口に移動する
		PlayLoop(CharaAnime.Wait);
		// outPoints needs at least one entry, because index 0 is read here. The first out point is
		// a placement without walking; the remaining points are run through in order.
		SetPosition(outPositions[0]);
		for (float t = 0; t < 1.0f; t += Time.deltaTime)
		{
			yield return null;
		}

		for(int i = 1; i < outPositions.Count; i++)
		{
			SetLookDirection(outPositions[i]);
			GotoRunningLinerNoNormalize(outPositions[i]);
			yield return null;
		}

		// ドア-閉じる
		school.CloseDoor();

		yield return null;

		// 画面外に移動する
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);

		yield return null;
	}
}
