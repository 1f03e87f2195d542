/*
 * Takes a character onto a JumpToBench decoration part through a chain of landing jumps. It then
 * either slides into a sitting pose or dives onto the action point, stays a random time, stands up
 * and jumps back to the entry point. Entry and action points are offsets from the part's local
 * position, but the landing route points are used as given. The parameter is kept in a field so
 * that OnFinished and OnDecopartsMoving can turn the shadow back on, restore it and call Finish
 * with its use flag.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JumpToBench : CharacterState_DecopartsBase
{
	private JumpToBench.RoutineParam routineParam;

	public CharacterState_Decoparts_JumpToBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JumpToBench)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((JumpToBench)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((JumpToBench)decoparts).Finish(routineParam.useFlag);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (JumpToBench.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		JumpToBench jumpToBench = decoparts.GetComponent<JumpToBench>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		RunAsyncAndBlockedResume(_GoLandingPoint(), null, null);
		yield return null;
		// The spot where the landing jumps ended is the start of the sit slide and, for Sit, the
		// point the character stands up to.
		Vector3 middlePosition = GetPosition();
		if (routineParam.actionType == JumpToBench.ActionType.Sit)
		{
			// The character faces Right only when the entry point lies strictly left of the action
			// point; an equal x gives Left.
			Character.DIRECTION sitDirection = ((!(fromPosition.x < toPosition.x)) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			base.character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown, null);
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// Vector3.Lerp clamps its factor, so overshooting the time on the last frame still
				// ends at toPosition. An actionTime of zero skips this loop, and SetPosition below
				// then places the character.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (routineParam.actionType == JumpToBench.ActionType.Dive)
		{
			SetLookDirection(toPosition);
			// A quadratic curve whose control point is the midpoint lifted along the jump vector
			// by diveJumpHeight, which gives an arc from the landing spot to the action point.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2, null);
			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				float progress = Mathf.Clamp01(t / time);
				// Switches to the Dive clip only once, when progress passes action2StartTiming.
				// For example, 0.6 with an actionTime of 1 switches after about 0.6 seconds.
				if (!switchAnime && progress > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive, null);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(progress));
				yield return null;
			}
			if (jumpToBench != null)
			{
				jumpToBench.EmmitDustParticle();
			}
			// After a dive, the stand-up target becomes the entry point plus diveLandingOffset
			// instead of the landing spot.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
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
			// The character stands up by moving from the seat back to middlePosition over
			// situpTime, then jumps to the entry point.
			SetPosition(Vector3.Lerp(toPosition, middlePosition, situpElapsed / situpDuration));
			yield return null;
		}
		SetPosition(middlePosition);
		PlayJumpMotionAsync(fromPosition);
		yield return null;
	}

	private IEnumerator _GoLandingPoint()
	{
		foreach (JumpToBench.Route route in routineParam.landingPoints)
		{
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p;
			// route.turn flips the x comparison: a jump toward larger x passes false, or true when
			// turn is set.
			base.character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.turn);
			base.character.SetFrontOrBack(route.front);
			PlayJumpMotionAsync(toPosition);
			yield return null;
		}
		// With an empty route list only this yield runs, and the character stays where it was.
		yield return null;
	}
}
