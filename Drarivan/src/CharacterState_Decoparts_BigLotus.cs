/*
 * Takes a character onto a big lotus part and off again: it walks to a point between entry and
 * action points, then sits down, jumps to a jump point and sits, or dives onto the action point.
 * It then waits a random time, sits up toward the start point and walks out. The lotus is released
 * through Finish with the stored use flag when the part starts moving and again when the state
 * ends. The shadow is restored on both of those paths.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BigLotus : CharacterState_DecopartsBase
{
	private BigLotus.RoutineParam	routineParam;

	public CharacterState_Decoparts_BigLotus(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BigLotus)
	{
		
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Runs after the base cleanup, then releases the lotus only if the routine got far enough
		// to store its parameters.
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			((BigLotus)decoparts).Finish(routineParam.useFlag);
		}
	}
	protected override IEnumerator OnDecopartsMoving()
	{
		// Releases the lotus before running the base moving coroutine.
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			((BigLotus)decoparts).Finish(routineParam.useFlag);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (BigLotus.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		BigLotus lotus = decoparts.GetComponent<BigLotus>();
	
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		if (routineParam.actionType == BigLotus.ActionType.Sit)
		{
			// Sit starts the rain-drop animation before sitting down; Jump starts it only after
			// the sit-down move completes.
			lotus.PlayRainDropAnimation();

			Character.DIRECTION sitDirection = 0x0 | ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			float t = 0f;
			float time = routineParam.actionTime;
			
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if(routineParam.actionType == BigLotus.ActionType.Jump)
		{
			// The jump lands on its own point, not the action point; the sit-down move below
			// carries the character from there to the action point.
			Vector3 jumpPosition = basePosition + routineParam.jumpPoint;

			SetLookDirection(jumpPosition);
			PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED);
			yield return null;

			SetDirection();

			// Assigned after SetDirection, so the sit pose faces Right when the action point is
			// right of the entry point, else Left.
			Character.DIRECTION sitDirection = 0x0 | ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			character.Direction = sitDirection;

			// basePosition + actionPoint equals toPosition, so the sit-down ends where the other
			// branches do.
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.actionPoint);
			yield return null;

			lotus.PlayRainDropAnimation();
		}
		else if (routineParam.actionType == BigLotus.ActionType.Dive)
		{
			SetLookDirection(toPosition);

			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;

			while (t < time)
			{
				t += Time.deltaTime;

				float ratio = Mathf.Clamp01(t / time);

				if (!switchAnime && ratio > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}

				SetPosition(bezier.GetPointAtTime(ratio));
				yield return null;
			}

			if(lotus != null)
			{
				lotus.EmmitDustParticle();
			}

			// After a dive, the sit-up slides to entry plus diveLandingOffset instead of the
			// lerped start point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;

		}

		// Every branch, and any other action type, ends snapped to the action point before the
		// random wait between minSitTime and maxSitTime.
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;

		SetLookDirectionLR(fromPosition);

		animeManager.Play(CharaAnime.Situp);

		float situpTime = routineParam.situpTime;

		{
			float t = 0f;

			while (t < situpTime)
			{
				t += Time.deltaTime;
				// The lerp clamps a ratio above 1, and the SetPosition after the loop still snaps
				// to middlePosition.
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / situpTime));
				yield return null;
			}
		}

		SetPosition(middlePosition);

		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
