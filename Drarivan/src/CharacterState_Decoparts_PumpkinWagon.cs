/*
 * Plays a character's visit to a wagon decoration: it waits for the wagon's own animation to stop,
 * jumps in through the opened door, sits while the wagon plays a tap animation and then a random
 * number of further animations, waits until leaving is allowed, jumps back out to the entry point
 * and may end with a random reaction. The wagon's animation lock is requested around each
 * door-and-jump sequence and released after it. defaultPosition, saved at the start of the
 * routine, is where OnDecopartsMoving puts the character when the part is moved.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PumpkinWagon : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_PumpkinWagon(Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base(chara, anime, CharacterState.Decoparts_PumpkinWagon)
	{
	}


	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null)
		{
			((PumpkinWagon)decoparts).Finish();
			// The shadow is turned off during each jump, so finishing turns it back on.
			animeManager.SetActiveShadow(true);
		}
	}

	Vector3 defaultPosition = Vector3.zero;
	protected override IEnumerator OnDecopartsMoving()
	{
		// Restores the character's start position and the wagon's scale, rotation and door.
		SetPosition(defaultPosition);
		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((PumpkinWagon)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		PumpkinWagon.RoutineParam routineParam = (PumpkinWagon.RoutineParam)param_;
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;

		defaultPosition = GetPosition();
		// Entry, landing and stay points are offsets from the wagon's local position.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		// Run into the wagon
		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);

		// Stop before jump in
        yield return new WaitForSeconds(0.5f);

		// Before entering wagon, wait for its animation to stop
        decoHouse.RequestLockAnimation(true);
        // Checked each frame after the lock is requested, so the door only opens once IsAnimating
        // reports false.
        while (decoHouse.IsAnimating())
        {
            yield return null;
        }

        decoHouse.OpenDoor();

		SetLookDirection(stayPosition);

		// Jump
		animeManager.SetActiveShadow(false);

		PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f + routineParam.jumpOffset);
		yield return null;

		animeManager.SetActiveShadow(true);

		decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Stay inside the wagon
        playing = true;
        
        decoHouse.SetLight(true);

		SetPosition(stayPosition);

		animeManager.Play(CharaAnime.Sit);

		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f; // Adjust to keep it out of wagon
		SetPosition(sitDownPosition);

		// Change to front of division
		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));

		yield return null;

		// Integer Random.Range excludes maxStayCount, so minStayCount up to maxStayCount minus one
		// further animations play, fewer on abort; a count of zero or less skips them.
		for (int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
            0 < stayCount && !RequestingAbort(); stayCount--)
        {
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}

		// Go outside of wagon

        decoHouse.RequestLockAnimation(true);
        // Leaving also needs CanExitRoom to report true, checked each frame while the lock is
        // requested.
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
        {
            yield return null;
        }
		
		// Move to the landing point
		SetPosition(landingPosition);

		playing = false;
		decoHouse.SetLight(false);

		decoHouse.OpenDoor();

		SetLookDirection(entryPosition);

		// Jump
		animeManager.SetActiveShadow(false);

		PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;

		animeManager.SetActiveShadow(true);

		decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Four equal outcomes: glad, farm care, tumble then surprise, or no reaction.
        switch (Random.Range(0, 4))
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
            default:
                break;
        }
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation();

		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		
		// After animTime, the first stay adds a fixed one-second pause, while later stays add a
		// random 0.1 to 0.5 seconds.
		yield return new WaitForSeconds(1.0f);
	}
	
	protected IEnumerator _StayAnimation(float animTime)
	{
		PumpkinWagon decoHouse = (PumpkinWagon)decoparts;

		float now = 0.0f;
		float limit = animTime;

		decoHouse.PlayAnimation();

		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering faces back and leaving faces front, with the side swapped when HasTurned is
		// true, so the two branches mirror each other.
		if (IsEnteringRoom)
        {
            character.SetBack();
			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();
		}
		else
		{
            character.SetFront();
			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();

		}
	}

}
