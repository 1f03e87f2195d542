/*
 * Plays one character's use of a PaintsSofa. The character walks partway toward the seat. For the
 * Sit action type it then slides on, sits while the sofa plays its cap animation and paint
 * particles, and stands up; every type then walks back to the entry point. The routine parameter
 * stored at the start is what OnFinished passes to the sofa's Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PaintsSofa : CharacterState_DecopartsBase
{
	PaintsSofa.RoutineParam routineParam;

	public CharacterState_Decoparts_PaintsSofa(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PaintsSofa)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Finish is called only if the routine got as far as storing its parameter.
		if (decoparts != null && routineParam != null)
		{
			((PaintsSofa)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Moving the sofa finishes the use first, so the sofa is told before the base move
		// handling.
		OnFinished();

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (PaintsSofa.RoutineParam)param_;

		// 開始の座標
		Vector3 basePosition = decoparts.transform.localPosition;

		PaintsSofa paintsSofa = decoparts.GetComponent<PaintsSofa>();

		// Entry and action points are offsets from the sofa's local position.
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition	 = basePosition + routineParam.actionPoint;

		// actionStartTiming sets how far along the entry-to-action line the walk stops; for
		// example, 0.5 stops halfway. The slide covers the rest.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		if (routineParam.actionType == PaintsSofa.ActionType.Sit)
		{
			// キャラクターの向きの設定
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			character.Direction = sitDirection;

			// 着席まで.
			animeManager.Play(CharaAnime.Sitdown);

			for(float t = 0f, time = routineParam.actionTime; t < time; )
			{
				t += Time.deltaTime;
				// Lerp clamps its factor, so the last frame lands on the seat even when t passes
				// time.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t/time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);

			paintsSofa.PlayOpenCapAnimation();
			paintsSofa.PlayPaintsParticle();
		}

		// ぶっ飛びの着席対応.
		SetPosition(toPosition);

		// 着席してる間
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		SetLookDirectionLR(fromPosition);

		//キャラクターが立ち上がる.
		animeManager.Play(CharaAnime.Situp);
		for(float t = 0f, time = routineParam.situpTime; t < time; )
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t/time));
			yield return null;
		}
		SetPosition(middlePosition);

		// 歩いて何処かへいく
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
