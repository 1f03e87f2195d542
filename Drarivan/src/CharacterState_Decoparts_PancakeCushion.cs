/*
 * Moves a character onto a pancake cushion and back off. It walks to a point part way between the
 * entry and action points, then either sits down by interpolating to the seat or dives onto it
 * along a curved hop, waits a random time and leaves. Sitters stand back up to the middle point;
 * divers tumble and then jump back to the entry point. OnFinished restores the shadow and hands
 * the use flag back to the cushion.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PancakeCushion : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs, so OnFinished can tell whether the cushion was ever
	/// used.
	/// </summary>
	PancakeCushion.RoutineParam routineParam;

	public CharacterState_Decoparts_PancakeCushion(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PancakeCushion)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// 除去.
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((PancakeCushion)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (PancakeCushion.RoutineParam)param_;

		// 開始の座標
		Vector3 basePosition = decoparts.transform.localPosition;

		PancakeCushion cushion = decoparts.GetComponent<PancakeCushion>();

		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition	 = basePosition + routineParam.actionPoint;

		// actionStartTiming sets where the approach stops: for example, 0.25 stops a quarter of
		// the way from entry to seat.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		if( routineParam.actionType == PancakeCushion.ActionType.Sit )
		{
			// キャラクターの向きの設定
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			character.Direction = sitDirection;

			// 着席まで.
			animeManager.Play(CharaAnime.Sitdown);

			// t/time can pass 1 on the last frame, and the later SetPosition(toPosition) snaps the
			// character exactly onto the seat.
			for(float t = 0f, time = routineParam.actionTime; t < time; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t/time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else
		{
			SetLookDirection(toPosition);

			// Control point lifts the arc midpoint by diveJumpHeight along the jump vector, making
			// a quadratic Bezier hop onto the cushion.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);

			bool switchAnime = false;
			for(float t = 0f, time = routineParam.actionTime; t < time; )
			{
				t += Time.deltaTime;
				// Clamped so the curve is never sampled past its landing point when the last frame
				// overshoots.
				float a = Mathf.Clamp01(t/time);
				// Switches to the dive animation once, when the arc passes action2StartTiming.
				if (!switchAnime && a > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(a));
				yield return null;
			}
			// GetComponent can return null, so the dust effect is skipped when the cushion
			// component is absent.
			if (cushion != null)
			{
				cushion.EmmitDustParticle();
			}

			// After a dive, the later exit starts from entry plus the landing offset rather than
			// the jump start.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// ぶっ飛びの着席対応.
		SetPosition(toPosition);

		// 着席してる間
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		if( routineParam.actionType == PancakeCushion.ActionType.Sit )
		{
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
			GotoWalkLinerNoNormalize(middlePosition, null, 1f);
		}
		else
		{
			// Divers do not stand up; they tumble off and jump back toward the entry point
			// instead.
			PlayAnimeAsync(CharaAnime.Tumble2);
			yield return null;

			SetLookDirection(fromPosition);
			PlayJumpMotionAsync(fromPosition);
		}
		yield return null;

	}
}
