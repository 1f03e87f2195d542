/*
 * Moves a character onto a JumpToSit decoration part with a single landing jump and, for the Sit
 * action, slides it into a sitting pose. The character stays there a random time, then stands up
 * and jumps back to the entry point. Facing depends on whether the part is turned: Back or
 * BackRight on the approach, and Left or Right while sitting. The stored parameter lets OnFinished
 * and OnDecopartsMoving restore the shadow and call Finish with its use flag.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JumpToSit : CharacterState_DecopartsBase
{
	private JumpToSit.RoutineParam routineParam;

	public CharacterState_Decoparts_JumpToSit(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JumpToSit)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		// Finish is skipped when DecopartsRoutine never stored the parameter.
		if (decoparts != null && routineParam != null)
		{
			((JumpToSit)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((JumpToSit)decoparts).Finish(routineParam.useFlag);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (JumpToSit.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		JumpToSit jumpToSit = decoparts.GetComponent<JumpToSit>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// A turned part mirrors the approach, so the character faces BackRight instead of Back.
		if (decoparts.IsTurned())
		{
			base.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			base.character.Direction = Character.DIRECTION.Back;
		}
		RunAsyncAndBlockedResume(_GoLandingPoint(), null, null);
		yield return null;
		Vector3 middlePosition = GetPosition();
		// Only Sit has a slide; any other action type snaps straight to toPosition below.
		if (routineParam.actionType == JumpToSit.ActionType.Sit)
		{
			if (decoparts.IsTurned())
			{
				base.character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				base.character.Direction = Character.DIRECTION.Left;
			}
			animeManager.Play(CharaAnime.Sitdown, null);
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// Lerp clamps its factor to 0..1, so the last frame lands on toPosition even when
				// t passes time.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		SetLookDirectionLR(fromPosition);
		animeManager.Play(CharaAnime.Situp, null);
		float situpElapsed = 0f;
		float situpDuration = routineParam.situpTime;
		while (situpElapsed < situpDuration)
		{
			situpElapsed += Time.deltaTime;
			// Standing up moves the character from the seat back to the landing spot over
			// situpTime, before the jump to the entry point.
			SetPosition(Vector3.Lerp(toPosition, middlePosition, situpElapsed / situpDuration));
			yield return null;
		}
		SetPosition(middlePosition);
		PlayJumpMotionAsync(fromPosition);
		yield return null;
	}

	private IEnumerator _GoLandingPoint()
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = GetPosition();
		// Unlike the JumpToBench routes, the landing point is an offset from the part's local
		// position.
		Vector3 toPosition = basePosition + routineParam.landingPoint;
		PlayJumpMotionAsync(toPosition);
		yield return null;
	}
}
