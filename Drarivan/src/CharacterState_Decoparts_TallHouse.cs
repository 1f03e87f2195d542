/*
 * Runs a character's visit to a tall house in one of two modes picked by actionType. In ENTERING
 * mode the character goes in through the door, sits inside with the light and smoke on for a
 * random number of house animations, then comes back out. In RIDE mode it jumps up onto the house,
 * sleeps or sits there, and jumps back down. The entry point is saved so that moving the house can
 * put the character back outside. Door and animation locking on the house bracket each pass
 * through the door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TallHouse : CharacterState_DecopartsBase
{
	private TallHouse m_Decoparts;

	private TallHouse.RoutineParam m_Param;

	/// <summary>
	/// Stays at zero until DecopartsRoutine copies the entry point into it.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_TallHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TallHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			// Finish receives only the useMask flag, not the whole parameter object.
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// The character goes back to the stored entry point so it is not left inside or on top of
		// the moved house.
		SetPosition(m_EntryPos);
		if (m_Decoparts != null)
		{
			// Resets the house's scale, rotation and door before the base moving logic runs.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (TallHouse)decoparts;
		m_Param = (TallHouse.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		// Any other actionType matches no case, and the routine ends at once.
		switch (m_Param.actionType)
		{
		case TallHouse.ActionType.ENTERING:
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
			break;
		case TallHouse.ActionType.RIDE:
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Plays the tap animation and waits animTime by adding up frame deltas, then pauses a fixed
	/// extra second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		TallHouse decoHouse = (TallHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		TallHouse decoHouse = (TallHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		// Each repeat adds a random 0.1 to 0.5 s gap after the house animation.
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering shows the character's back and leaving shows its front. The left or right side is
	/// swapped when objManager.HasTurned is true, so the pair is mirrored between the two cases.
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

	private IEnumerator _StayMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 thresholdPosition = m_Param.thresholdPoint;
		Vector3 stayPosition = m_Param.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);
		yield return new WaitForSeconds(0.5f);
		// Locking and then waiting for IsAnimating to clear keeps the door from opening while a
		// house animation is still playing.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;
		// The int overload excludes the maximum, so minStayCount 2 and maxStayCount 5 give 2 to 4
		// repeats after the first animation. An abort request stops the repeats early.
		int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			yield return null;
			stayCount--;
		}
		m_Decoparts.RequestLockAnimation(true);
		// Exit also waits for CanExitRoom, not only for the animation to stop.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Random.Range(0, 4) returns 0 to 3, and 3 matches no case, so one visit in four ends with
		// no reaction.
		switch (Random.Range(0, 4))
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

	private IEnumerator _RideMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3 landingPosition = m_Param.landingPoint;
		Vector3 sleepPosition = m_Param.sleepPoint;
		Vector3 sitPosition = m_Param.sitPoint;
		// middlePosition sits sitStartTiming of the way from the landing point to the seat; for
		// example, 0.25 puts it a quarter of the way along.
		Vector3 middlePosition = Vector3.Lerp(landingPosition, sitPosition, m_Param.sitStartTiming);
		// The shadow stays hidden for the whole ride; RestoreShadow in OnFinished or
		// OnDecopartsMoving brings it back.
		HideShadow();
		SetLookDirection(landingPosition);
		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;
		switch (Random.Range(0, 2))
		{
		case 0:
		{
			SetDirection(true);
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Sleeping);
			float limit = Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
			// Sleeps until the random limit has passed or an abort is requested, whichever comes
			// first.
			for (float t2 = 0f; t2 < limit; t2 += Time.deltaTime)
			{
				if (RequestingAbort())
				{
					break;
				}
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
			break;
		}
		case 1:
		{
			// Facing depends only on whether the landing point is lower than the sleep point on
			// the y axis.
			if (landingPosition.y < sleepPosition.y)
			{
				SetDirection(true);
			}
			else
			{
				SetDirection(false);
			}
			animeManager.Play(CharaAnime.Sitdown);
			float t = 0f;
			float time = m_Param.sitTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// The slide runs from middlePosition, not from the sleep point the character
				// walked to, and t / time passes 1 on the last frame.
				SetPosition(Vector3.Lerp(middlePosition, sitPosition, t / time));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec));
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			t = 0f;
			time = m_Param.sitTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(sitPosition, middlePosition, t / time));
				yield return null;
			}
			// Snaps exactly onto middlePosition before walking back to the landing point.
			SetPosition(middlePosition);
			break;
		}
		}
		SetLookDirection(landingPosition);
		GotoWalkLinerNoNormalize(landingPosition);
		yield return null;
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		yield return null;
	}
}
