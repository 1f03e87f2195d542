/// <summary>
/// Drives a character through a second house decoration in one of two modes chosen by the routine
/// parameter. Entering mode matches the first house but never touches smog: the character walks in,
/// sits with the light on for a random number of stay animations, then walks out. Ride mode walks
/// in through the door, moves to a sleep point and slides to a landing point over two seconds. It
/// then plays a random celebration and jumps along a curve to lastPoint rather than back to the
/// entry. DecopartsRoutine stores the decoparts and parameter in fields that OnFinished and
/// OnDecopartsMoving read later.
/// </summary>
public class CharacterState_Decoparts_HouseWithRide2 : CharacterState_DecopartsBase
{
	private HouseWithRide2 m_Decoparts;

	private HouseWithRide2.RoutineParam m_Param;

	/// <summary>
	/// Entry point copied from the parameter. OnDecopartsMoving returns the character here, and it
	/// is zero until DecopartsRoutine has run.
	/// </summary>
	private global::UnityEngine.Vector3 m_EntryPos = global::UnityEngine.Vector3.zero;

	public CharacterState_Decoparts_HouseWithRide2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithRide2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Both fields are assigned only in DecopartsRoutine, so finishing before it starts skips
		// Finish.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override global::System.Collections.IEnumerator OnDecopartsMoving()
	{
		// After the decoration moves, the shadow is restored and the character goes back to the
		// entry point. The house transform and door are reset before the base handling runs.
		RestoreShadow();
		SetPosition(m_EntryPos);
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = global::UnityEngine.Vector3.one;
			m_Decoparts.transform.localRotation = global::UnityEngine.Quaternion.Euler(global::UnityEngine.Vector3.zero);
			m_Decoparts.ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override global::System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (HouseWithRide2)decoparts;
		m_Param = (HouseWithRide2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		// Action types other than ENTERING and RIDE match no case and end the routine at once.
		switch (m_Param.actionType)
		{
		case HouseWithRide2.ActionType.ENTERING:
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
			break;
		case HouseWithRide2.ActionType.RIDE:
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
			break;
		}
	}

	protected global::System.Collections.IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithRide2 decoHouse = (HouseWithRide2)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		// Counts frame deltas up to animTime; a non-positive animTime skips the loop before the
		// fixed one-second pause.
		while (now < limit)
		{
			now += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new global::UnityEngine.WaitForSeconds(1f);
	}

	protected global::System.Collections.IEnumerator _StayAnimation(float animTime)
	{
		HouseWithRide2 decoHouse = (HouseWithRide2)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new global::UnityEngine.WaitForSeconds(global::UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back and leaving faces front. Left and right swap when objManager.HasTurned,
	/// so an unturned house gives back+right in and front+left while seated.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	private global::System.Collections.IEnumerator _StayMode()
	{
		global::UnityEngine.Vector3 thresholdPosition = m_Param.thresholdPoint;
		global::UnityEngine.Vector3 stayPosition = m_Param.stayPoint;
		UpdateCharacterDivision(IsEnteringRoom: true);
		animeManager.Play(CharaAnime.Wait);
		yield return new global::UnityEngine.WaitForSeconds(0.5f);
		// Locks the house animation and waits for it to stop before the door opens.
		m_Decoparts.RequestLockAnimation(isLock: true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(isLock: false);
		playing = true;
		m_Decoparts.SetLight(isEnable: true);
		animeManager.Play(CharaAnime.Sit);
		global::UnityEngine.Vector3 sitDownPosition = character.transform.localPosition;
		// The 0.1 forward nudge is reversed by the 0.1 back step after the stay, so standing up
		// returns the character to where it arrived.
		sitDownPosition += global::UnityEngine.Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(IsEnteringRoom: false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;
		// The integer Random.Range excludes its maximum, so min 1 and max 3 give 1 or 2 stays.
		// Abort cuts the loop short, though the first stay animation always plays.
		for (int stayCount = global::UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			yield return null;
		}
		m_Decoparts.RequestLockAnimation(isLock: true);
		// Leaving waits until the house is idle and also allows exiting.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		global::UnityEngine.Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += global::UnityEngine.Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false);
		yield return null;
		// Normalization happens only after the NoNormalize moves bring the character back to the
		// entry point.
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(isLock: false);
		// Draws 0 to 3; 3 has no case, so a quarter of exits add no animation.
		switch (global::UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}
	}

	private global::System.Collections.IEnumerator _RideMode()
	{
		global::UnityEngine.Vector3 thresholdPosition = m_Param.thresholdPoint;
		global::UnityEngine.Vector3 stayPosition = m_Param.stayPoint;
		global::UnityEngine.Vector3 entryPosition = m_Param.entryPoint;
		global::UnityEngine.Vector3 landingPosition = m_Param.landingPoint;
		global::UnityEngine.Vector3 sleepPosition = m_Param.sleepPoint;
		HideShadow();
		// Ride mode starts with the same door entry as stay mode but keeps the light on.
		UpdateCharacterDivision(IsEnteringRoom: true);
		animeManager.Play(CharaAnime.Wait);
		yield return new global::UnityEngine.WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(isLock: true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.SetLight(isEnable: true);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(isLock: false);
		yield return null;
		yield return new global::UnityEngine.WaitForSeconds(0.5f);
		SetLookDirection(landingPosition);
		// Facing depends only on whether the decoration is turned, not on where the landing lies.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.CrawlFront);
		yield return null;
		// After walking in, the character jumps straight to the sleep point before sliding.
		SetPosition(sleepPosition);
		yield return null;
		float time = 0f;
		float max = 2f;
		// Lerps from sleep point to landing point over max = 2 seconds. Time is clamped to max, so
		// the final frame lands exactly on the landing point; at one second the character is
		// halfway.
		while (true)
		{
			time += global::UnityEngine.Time.deltaTime;
			if (time >= max)
			{
				time = max;
			}
			global::UnityEngine.Vector3 pos = global::UnityEngine.Vector3.Lerp(sleepPosition, landingPosition, time / max);
			SetPosition(pos);
			if (time >= max)
			{
				break;
			}
			yield return null;
		}
		// Values 0 to 99: 0–33 give Sing (34 values), 34–66 HipDance (33) and 67–99 Glad with 3
		// (33).
		int rnd = global::UnityEngine.Random.Range(0, 100);
		if (rnd <= 33)
		{
			PlayAnimeAsync(CharaAnime.Sing);
			yield return null;
		}
		else if (rnd <= 66)
		{
			PlayAnimeAsync(CharaAnime.HipDance);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;
		}
		// The curve runs from the landing point to lastPoint, with its control point raised by
		// twice JumpVector above their midpoint.
		Bezier2 bezier = new Bezier2(landingPosition, (landingPosition + m_Param.lastPoint) * 0.5f + Character.JumpVector * 2f, m_Param.lastPoint);
		// Gives 0 when lastPoint lies lower in x than the landing, otherwise 1. That value is
		// combined with Front when lastPoint is lower in y, otherwise with Back.
		character.Direction = (Character.DIRECTION)((m_Param.lastPoint.x < landingPosition.x) ? 0 : 1) | ((m_Param.lastPoint.y < landingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (Character.DIRECTION)((m_Param.lastPoint.x < landingPosition.x) ? 0 : 1) | ((m_Param.lastPoint.y < landingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0f;
		while (t < limit)
		{
			SetPosition(bezier.GetPointAtTime(t / limit));
			t += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		// Snaps to lastPoint because the loop stops before t reaches limit.
		SetPosition(m_Param.lastPoint);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
