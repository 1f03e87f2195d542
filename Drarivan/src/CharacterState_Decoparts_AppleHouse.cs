/*
 * Drives a character through a visit to an AppleHouse decoration: it waits by the house, jumps in
 * through the opened door, sits for a random number of stay animations, jumps back out to the
 * entry point and may end with a reaction. DecopartsRoutine records the character's starting
 * position in defaultPosition, and OnDecopartsMoving returns the character there and resets the
 * house's transform and door when the decoration is moved. The house's own animation is locked
 * around both door sequences, and the shadow and facing are switched as the character passes
 * through the door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_AppleHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Captured at the start of DecopartsRoutine, then used by OnDecopartsMoving to put the
	/// character back where the visit began.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_AppleHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AppleHouse)
	{
	}

	public override void OnFinished()
	{
		// The base class finishes first. The house is then told to finish, and the shadow, which
		// is hidden during the door jumps, is turned back on.
		base.OnFinished();
		if (decoparts != null)
		{
			AppleHouse appleHouse = (AppleHouse)decoparts;
			appleHouse.Finish();
			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			AppleHouse appleHouse = (AppleHouse)decoparts;
			appleHouse.ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		AppleHouse.RoutineParam routineParam = (AppleHouse.RoutineParam)param_;
		AppleHouse decoHouse = (AppleHouse)decoparts;
		defaultPosition = GetPosition();
		// Both points are offsets from the house's local position, so they follow the house
		// wherever it is placed.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// Waits for any current house animation to end before opening the door, so the door motion
		// does not overlap it.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		SetLookDirection(stayPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(stayPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		playing = true;
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Nudges the character 0.1 forward while it is seated. The matching 0.1 back at exit
		// cancels this out.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		// The integer overload excludes the maximum, so minStayCount 2 and maxStayCount 5 give 2,
		// 3 or 4 stay animations. The loop also ends early once RequestingAbort is true.
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		for (; stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}
		decoHouse.RequestLockAnimation(true);
		// Leaving also waits for CanExitRoom, not only for the current animation to end.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		decoHouse.OpenDoor();
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		// The draw gives 0 to 3, and 3 has no case, so one draw in four ends the visit with no
		// reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;
			break;
		}
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		AppleHouse decoHouse = (AppleHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		// After the tap animation starts, waits animTime seconds of accumulated frame time and
		// then one more second. An animTime of 0 or less skips the loop.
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
		AppleHouse decoHouse = (AppleHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		// Each later stay animation ends with a random 0.1 to 0.5 second pause instead of the
		// fixed second used by the first.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering faces the character away and leaving faces it forward. The left/right side is
		// mirrored when the object manager reports HasTurned.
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
}
