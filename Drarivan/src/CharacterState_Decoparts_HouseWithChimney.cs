/*
 * Walks a character into a chimney house decoration, keeps it inside for a while and walks it back
 * out. DecopartsRoutine builds the entry, threshold and stay points from the house's local
 * position. It locks the house animation while the door opens and closes, and moves the character
 * between points by linear interpolation over the configured times. Inside, the light and smoke
 * are on, and the house plays a tap animation followed by a random number of stay animations.
 * OnDecopartsMoving restores the starting position saved here and resets the house transform and
 * door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HouseWithChimney : CharacterState_DecopartsBase
{
	/// <summary>
	/// Holds the position at the start of the routine; OnDecopartsMoving puts the character back
	/// here.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_HouseWithChimney(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithChimney)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// The house is told to finish whenever a decoration is attached, whether or not the
		// routine ran.
		if (decoparts != null)
		{
			((HouseWithChimney)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((HouseWithChimney)decoparts).ResetDoor();
		}
		// The base moving routine runs only after the position, transform and door have been
		// reset.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		HouseWithChimney.RoutineParam routineParam = (HouseWithChimney.RoutineParam)param_;
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		// Faces the character into the room for the walk in; the mirrored facing is set once it is
		// seated.
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// Locks the house animation and waits for any running one to stop before the door opens.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		float now = 0f;
		float limit = routineParam.thresholdPointReachTime;
		// Lerp clamps its fraction, so the last frame lands exactly on the threshold even when now
		// passes limit; a limit of zero or less skips the walk.
		while (now < limit)
		{
			now += Time.deltaTime;
			SetPosition(Vector3.Lerp(entryPosition, thresholdPosition, now / limit));
			yield return null;
		}
		yield return null;
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		limit = routineParam.stayPointReachTime;
		while (now < limit)
		{
			now += Time.deltaTime;
			SetPosition(Vector3.Lerp(thresholdPosition, stayPosition, now / limit));
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		playing = true;
		decoHouse.SetLight(true);
		decoHouse.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = base.character.transform.localPosition;
		// Sitting nudges the character 0.1 forward on z; the matching 0.1 back is applied before
		// it leaves.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		// Only this loop polls RequestingAbort; the walks and the lock waits always run to
		// completion.
		int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		decoHouse.RequestLockAnimation(true);
		// The exit waits until the house is idle and reports that the room can be left.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = base.character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		decoHouse.SetLight(false);
		decoHouse.SetSmog(false);
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		limit = routineParam.stayPointReachTime;
		while (now < limit)
		{
			now += Time.deltaTime;
			SetPosition(Vector3.Lerp(stayPosition, thresholdPosition, now / limit));
			yield return null;
		}
		yield return null;
		// Normal positioning is restored between the two outward walks.
		SetNormalizePosition();
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		limit = routineParam.thresholdPointReachTime;
		while (now < limit)
		{
			now += Time.deltaTime;
			SetPosition(Vector3.Lerp(thresholdPosition, entryPosition, now / limit));
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		// Integer Random.Range excludes 4, giving Glad, FarmCare, Tumble then Surprise, or no
		// reaction at all for 3.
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
		}
	}

	/// <summary>
	/// Plays the house tap animation, waits animTime seconds by adding up frame times, then waits
	/// one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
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

	/// <summary>
	/// Uses the same timing as the first stay, but with the regular house animation and a random
	/// pause of 0.1 to 0.5 seconds afterwards.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back and right, and leaving faces front and left; the sides swap when
	/// objManager.HasTurned.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			base.character.SetBack();
			if (objManager.HasTurned)
			{
				base.character.SetLeft();
			}
			else
			{
				base.character.SetRight();
			}
		}
		else
		{
			base.character.SetFront();
			if (objManager.HasTurned)
			{
				base.character.SetRight();
			}
			else
			{
				base.character.SetLeft();
			}
		}
	}
}
