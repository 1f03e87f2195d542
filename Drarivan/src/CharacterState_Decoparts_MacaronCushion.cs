/*
 * Brings a character onto the macaron cushion by one of three actions: sitting, jumping on or
 * diving in. It then rests for a random time, gets up toward a return point and walks back to the
 * entry point. middlePosition starts as the point where the action begins. Each action then
 * replaces it with the point to get up to, which the final slide uses.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// マカロンクッション: 座る / 跳び乗って座る / 飛び込む のいずれかの後、起き上がって入口へ戻る
/// </summary>
public class CharacterState_Decoparts_MacaronCushion : CharacterState_DecopartsBase
{
	private MacaronCushion.RoutineParam routineParam;

	public CharacterState_Decoparts_MacaronCushion(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_MacaronCushion)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((MacaronCushion)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (MacaronCushion.RoutineParam)param_;
		MacaronCushion cushion = decoparts.GetComponent<MacaronCushion>();
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// actionStartTiming picks where the action starts on the line from entry to action point.
		// For example, entry (0,0,0), action (2,0,0) and timing 0.25 give (0.5,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		if (routineParam.actionType == MacaronCushion.ActionType.Sit)
		{
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);
			// On the last frame t/time can pass 1. Vector3.Lerp clamps it, so the character ends
			// on toPosition.
			for (float t = 0f, time = routineParam.actionTime; t < time; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (routineParam.actionType == MacaronCushion.ActionType.Jump)
		{
			// Lands on the jump point first, then sits down onto the action point.
			Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
			SetLookDirection(jumpPosition);
			PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED);
			yield return null;
			cushion.EmmitDustParticle();

			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, routineParam.actionTime);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Sit);
			// Getting up returns to the jump point rather than to the start of the action.
			middlePosition = jumpPosition;
		}
		else
		{
			SetLookDirection(toPosition);
			// The arc rises above the dive's midpoint by Character.JumpVector scaled by
			// diveJumpHeight.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);

			bool switchAnime = false;
			for (float t = 0f, time = routineParam.actionTime; t < time; )
			{
				t += Time.deltaTime;
				float a = Mathf.Clamp01(t / time);
				// Switches from Jump2 to the Dive animation once, when progress passes
				// action2StartTiming. For example, actionTime 1 and timing 0.6 switch after about
				// 0.6 seconds.
				if (!switchAnime && a > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(a));
				yield return null;
			}
			cushion.EmmitDustParticle();

			// After a dive the character gets up toward the landing offset.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// Snaps onto the action point, whatever each action's last frame reached.
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		SetLookDirectionLR(fromPosition);
		// A dive gets up with Tumble2; the other actions use Situp.
		animeManager.Play(routineParam.actionType == MacaronCushion.ActionType.Dive ? CharaAnime.Tumble2 : CharaAnime.Situp);
		for (float t = 0f, time = routineParam.situpTime; t < time; )
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		SetPosition(middlePosition);

		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
