/*
 * Drives a character through a fixed visit to a TangledHouse deco part. It runs to a rope and
 * climbs it, jumps to the door and walks inside, lies down to look out, climbs onto the roof and
 * sleeps, then jumps down, strikes one of three random poses and walks off. DecopartsRoutine only
 * loops and dispatches on m_ActionType. Each _Action coroutine does its step and then writes the
 * next action into that field, so the order of steps is kept by the actions themselves.
 * m_Decoparts and m_Param are filled when the routine starts and are read by every action.
 * OnFinished and OnDecopartsMoving check them for null because they can run before the routine has
 * set them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_TangledHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Cast from the base decoparts field when DecopartsRoutine starts; null until then.
	/// </summary>
	private TangledHouse m_Decoparts;

	/// <summary>
	/// Holds the waypoints the actions walk through; set together with m_Decoparts at routine
	/// start.
	/// </summary>
	private TangledHouse.RoutineParam m_Param;

	/// <summary>
	/// Current step of the routine's state machine; each action coroutine overwrites it with the
	/// step that follows.
	/// </summary>
	private TangledHouse.ActionType m_ActionType;

	/// <summary>
	/// The param and resume arguments are ignored here; the parameter reaches this state through
	/// DecopartsRoutine instead.
	/// </summary>
	public CharacterState_Decoparts_TangledHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TangledHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Finish is called only if the routine already stored both fields; the mask flag comes
		// from the routine's parameter.
		if (this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}

	/// <summary>
	/// Puts the character back at the entry point and resets the house's scale to one and its
	/// rotation to zero before handing the base behaviour to RunAsyncAndBlockedResume. The position
	/// step is skipped when no parameter has been stored yet.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.m_Param != null)
		{
			this.SetPosition(this.m_Param.entryPoint);
		}
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.transform.localScale = Vector3.one;
			this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both casts throw InvalidCastException if the part or the parameter is of another type.
		this.m_Decoparts = (TangledHouse)this.decoparts;
		this.m_Param = (TangledHouse.RoutineParam)param_;
		this.m_ActionType = TangledHouse.ActionType.TO_ROPE;
		// Starting from TO_ROPE, the actions chain TO_ROPE, RIDE, TO_IN, WAIT, LOOKON, TO_ROOF,
		// SLEEP, TO_EXIT_POINT, TO_EXIT and END.
		for (;;)
		{
			if (this.m_ActionType == TangledHouse.ActionType.TO_ROPE)
			{
				base.RunAsyncAndBlockedResume(this._ActionToRope(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.RIDE)
			{
				base.RunAsyncAndBlockedResume(this._ActionRide(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.TO_IN)
			{
				base.RunAsyncAndBlockedResume(this._ActionToIn(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.WAIT)
			{
				base.RunAsyncAndBlockedResume(this._ActionWait(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.LOOKON)
			{
				base.RunAsyncAndBlockedResume(this._ActionLookOn(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.TO_ROOF)
			{
				base.RunAsyncAndBlockedResume(this._ActionToRoof(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.SLEEP)
			{
				base.RunAsyncAndBlockedResume(this._ActionSleep(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.TO_TOP)
			{
				base.RunAsyncAndBlockedResume(this._ActionToTop(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.TO_EXIT_POINT)
			{
				base.RunAsyncAndBlockedResume(this._ActionToExitPoint(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.TO_EXIT)
			{
				base.RunAsyncAndBlockedResume(this._ActionToExit(), null, null);
			}
			else if (this.m_ActionType == TangledHouse.ActionType.END)
			{
				// END is the only exit from the loop, and _ActionToExit is what sets it.
				break;
			}
			// One frame passes between steps, so each action starts on the frame after the
			// previous one returned.
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Runs to the foot of the rope, turns toward its top and idles for the house's
	/// m_WaitTimeBeforeRope seconds.
	/// </summary>
	protected IEnumerator _ActionToRope()
	{
		base.GotoRunningLinerNoNormalize(this.m_Param.ropeStartPoint, false, 1f, false);
		yield return null;
		this.SetLookDirection(this.m_Param.ropeEndPoint);
		this.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(this.m_Decoparts.m_WaitTimeBeforeRope);
		this.m_ActionType = TangledHouse.ActionType.RIDE;
		yield break;
	}

	protected IEnumerator _ActionRide()
	{
		// The shadow stays off through the climb and the house interior until _ActionToRoof turns
		// it back on.
		this.animeManager.SetActiveShadow(false);
		this.character.SetBack();
		this.SetDirection(true);
		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, this.m_Param.ropeEndPoint, 4.5f);
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.TO_IN;
		yield break;
	}

	protected IEnumerator _ActionToIn()
	{
		this.character.SetBack();
		this.SetDirection(false);
		// Jumps from the rope top to doorStartPoint using the house's m_ToDoorJumpVector in place
		// of the default jump height. It then waits m_WaitTimeBeforeDoor seconds and runs through
		// the threshold point to the end point inside.
		this.PlayJumpMotionAsync(this.m_Param.doorStartPoint, DEFAULT_JUMP_SPEED, this.m_Decoparts.m_ToDoorJumpVector, null);
		yield return new WaitForSeconds(this.m_Decoparts.m_WaitTimeBeforeDoor);
		base.GotoRunningLinerNoNormalize(this.m_Param.doorThreshouldPoint, false, 1f, false);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.m_Param.doorEndPoint, false, 1f, false);
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.WAIT;
		yield break;
	}

	protected IEnumerator _ActionWait()
	{
		this.PlayLoop(CharaAnime.Wait);
		// The next step is stored before the single-frame yield, so this step lasts one frame with
		// the idle loop playing.
		this.m_ActionType = TangledHouse.ActionType.LOOKON;
		yield return null;
		yield break;
	}

	/// <summary>
	/// Lies prone and moves to lookOnStartPoint, crawls through the threshold to the end point and
	/// lies there for m_WaitTimeLookOn seconds. It then crawls back along the same two points and
	/// idles for m_WaitTimeAfterLookOn seconds before moving on to the roof step.
	/// </summary>
	protected IEnumerator _ActionLookOn()
	{
		this.character.SetFront();
		this.SetDirection(false);
		this.PlayLoop(CharaAnime.LieProne);
		yield return null;
		yield return new WaitForSeconds(1f);
		this.SetPosition(this.m_Param.lookOnStartPoint);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.LieProne, this.m_Param.lookOnThreshouldPoint, 0.2f);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.LieProne, this.m_Param.lookOnEndPoint, 0.2f);
		yield return null;
		this.PlayLoop(CharaAnime.Lay);
		yield return null;
		base.WaitForSecondWithRequestingAbort(this.m_Decoparts.m_WaitTimeLookOn);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.Lay, this.m_Param.lookOnThreshouldPoint, 0.2f);
		yield return null;
		this.PlayAnimeAndMoveAsync(CharaAnime.Lay, this.m_Param.lookOnStartPoint, 0.2f);
		yield return null;
		this.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(this.m_Decoparts.m_WaitTimeAfterLookOn);
		this.character.SetFront();
		this.SetDirection(true);
		this.m_ActionType = TangledHouse.ActionType.TO_ROOF;
		yield break;
	}

	protected IEnumerator _ActionToRoof()
	{
		this.character.SetFront();
		this.SetDirection(true);
		yield return null;
		this.PlayLoop(CharaAnime.Wait);
		this.SetPosition(this.m_Param.toRoofStartPoint);
		// now is advanced before the lerp, so on the last frame t can pass 1. Vector3.Lerp clamps
		// t, so the character stops exactly on the threshold point. Example: a 0.5 s limit at 60
		// fps takes about 30 frames. A limit of 0 or less skips the loop, and the jump starts from
		// toRoofStartPoint.
		float now = 0f;
		float limit = this.m_Decoparts.m_ActionTimeToRoofThrethould;
		while (now < limit)
		{
			now += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(this.m_Param.toRoofStartPoint, this.m_Param.toRoofThreshouldPoint, now / limit));
			yield return null;
		}
		// The shadow comes back on for the jump onto the roof.
		this.animeManager.SetActiveShadow(true);
		this.PlayJumpMotionAsync(this.m_Param.toRoofEndPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.SLEEP;
		yield break;
	}

	protected IEnumerator _ActionSleep()
	{
		// Visits each point in list order before the sleep spot; an empty list goes straight to
		// sleepPoint.
		using (List<Vector3>.Enumerator enumerator = this.m_Param.sleepThrethouldPoints.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Vector3 p = enumerator.Current;
				base.GotoRunningLinerNoNormalize(p, false, 1f, false);
				yield return null;
			}
		}
		base.GotoRunningLinerNoNormalize(this.m_Param.sleepPoint, false, 1f, false);
		yield return null;
		this.character.SetFront();
		this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		this.PlayLoop(CharaAnime.Sleeping);
		float now = 0f;
		// The float overload of Random.Range includes both ends, so the sleep lasts between
		// m_MinSleepTime and m_MaxSleepTime seconds.
		float limit = UnityEngine.Random.Range(this.m_Decoparts.m_MinSleepTime, this.m_Decoparts.m_MaxSleepTime);
		while (now < limit)
		{
			// An abort request ends the sleep early, but SleepEnd still plays and the exit steps
			// still follow.
			if (base.RequestingAbort())
			{
				break;
			}
			now += Time.deltaTime;
			yield return null;
		}
		this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.TO_EXIT_POINT;
		yield break;
	}

	protected IEnumerator _ActionToTop()
	{
		yield return null;
		yield break;
	}

	/// <summary>
	/// Runs to the launch point of the exit jump and turns to face front.
	/// </summary>
	protected IEnumerator _ActionToExitPoint()
	{
		base.GotoRunningLinerNoNormalize(this.m_Param.exitStartPoint, false, 1f, false);
		yield return null;
		this.character.SetFront();
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.TO_EXIT;
		yield break;
	}

	protected IEnumerator _ActionToExit()
	{
		this.HideShadow();
		Vector3 fromPos = this.m_Param.exitStartPoint;
		Vector3 toPos = this.m_Param.exitThrethouldPoint;
		// Quadratic curve from the exit start to the threshold. Its control point is the midpoint
		// raised by JumpVector times m_ToExitJumpVector, which sets the height of the arc.
		Bezier2 bezier = new Bezier2(fromPos, (fromPos + toPos) * 0.5f + Character.JumpVector * this.m_Decoparts.m_ToExitJumpVector, toPos);
		// Faces Left unless toPos.x is greater than fromPos.x, in which case it faces Normal. The
		// direction is set again before Jump2.
		this.character.Direction = ((!(fromPos.x < toPos.x)) ? Character.DIRECTION.Left : Character.DIRECTION.Normal);
		this.PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;
		this.character.Direction = ((!(fromPos.x < toPos.x)) ? Character.DIRECTION.Left : Character.DIRECTION.Normal);
		this.animeManager.Play(CharaAnime.Jump2, null, false);
		// Flight time is the Jump2 clip length plus the house's offset, so 0.5 s plus 0.1 s gives
		// 0.6 s. During the flight t/limit runs from 0 up to just below 1, and the position is
		// then snapped to the curve's end.
		float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2) + this.m_Decoparts.m_ToExitJumpTimeOffset;
		for (float t = 0f; t < limit; t += Time.deltaTime)
		{
			this.SetPosition(bezier.GetPointAtTime(t / limit));
			yield return null;
		}
		this.SetPosition(bezier.GetPointAtTime(1f));
		// The integer overload of Random.Range excludes its upper bound, so poseNum is 0, 1 or 2,
		// and 0 takes the default branch. Every branch first restores the shadow and settles into
		// a half-sit.
		int poseNum = UnityEngine.Random.Range(0, 3);
		switch (poseNum)
		{
		case 1:
			this.RestoreShadow();
			this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
			this.WaitForSecond(0.13334f);
			yield return null;
			this.WaitForSecond(2f);
			yield return null;
			break;
		case 2:
			this.RestoreShadow();
			this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
			this.WaitForSecond(0.13334f);
			yield return null;
			this.PlayAnimeAndWaitTime(CharaAnime.Tumble1, false, null);
			yield return null;
			this.WaitForSecond(1f);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.Angry, false);
			this.WaitForSecond(1f);
			yield return null;
			break;
		default:
			this.RestoreShadow();
			this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
			this.WaitForSecond(0.13334f);
			yield return null;
			this.WaitForSecond(UnityEngine.Random.Range(0f, 1f));
			yield return null;
			this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.SigPose, false);
			this.WaitForSecondWithRequestingAbort(2f);
			yield return null;
			this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
			yield return null;
			break;
		}
		// After the pose the character walks to exitEndPoint, and END is set so the routine loop
		// stops.
		this.GotoWalkLinerNoNormalize(this.m_Param.exitEndPoint, null, 1f);
		yield return null;
		this.m_ActionType = TangledHouse.ActionType.END;
		yield break;
	}
}
