/*
 * Drives a character through a visit to a FesTent decoration. The character runs to an entry
 * point, waits for the tent to stop animating, opens the door and runs in. It then sits for a
 * random number of stay animations, waits until the tent allows leaving, runs back out and closes
 * the door. The tent is asked to lock its animation while the door is in use, and the lock is
 * released after each closing. DecopartsRoutine records its parameter for OnFinished, which passes
 * useFlag to the tent's Finish, and records the start position, which OnDecopartsMoving restores
 * before resetting the door.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FesTent : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set when DecopartsRoutine starts; while it is null, OnFinished does not call Finish.
	/// </summary>
	private FesTent.RoutineParam routineParam;
	/// <summary>
	/// Position the character had when the routine began; OnDecopartsMoving puts the character back
	/// there, and it is zero if no routine has run.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_FesTent(Character chara, CharacterAnimeManager anime, object param, bool resume)

		: base(chara, anime, CharacterState.Decoparts_FesTent)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((FesTent)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero); ;
			((FesTent)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// This direct cast throws for any parameter that is not a FesTent.RoutineParam.
		routineParam = (FesTent.RoutineParam)param_;
		FesTent decoHouse = ((FesTent)decoparts);
		defaultPosition = GetPosition();
		Vector3 entryPosition = this.decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = this.decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = this.decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 middle = decoparts.transform.localPosition + routineParam.middlePoint;
		GotoRunningLiner(entryPosition, false, true);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		SetLookDirection(thresholdPosition);
		yield return new WaitForSeconds(0.5f);
		// Requests an animation lock, then waits frame by frame until the tent reports no
		// animation in progress, so the door opens from a settled state.
		decoHouse.RequestLockAnimation(true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		SetLookDirection(thresholdPosition);
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run, null, false);
		// Runs from entryPosition to thresholdPosition over thresholdPointReachTime seconds.
		for (float t = 0.0f, limit = routineParam.thresholdPointReachTime; t < limit; )
		{
			t += Time.deltaTime;
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, t / limit);
			SetPosition(position);
			yield return null;
		}
		
		yield return null;
		animeManager.Play(CharaAnime.Run, null, false);
		for (float t = 0.0f, limit = routineParam.stayPointReachTime; t < limit; )
		{
			t += Time.deltaTime;
			Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, t / limit);
			var local = this.decoparts.transform.localPosition;
			// Inside the tent, z is held at the tent's z plus 0.09 whatever the lerp gives, so
			// only x and y follow the path.
			position.z = local.z + 0.09f;
			SetPosition(position);
			yield return null;
		}
		yield return null;
		// Once the character is inside, the door closes and the lock is released so the tent can
		// animate during the stay.
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		playing = true;
		animeManager.Play(CharaAnime.Sit, null, false);
		// Shifts the seated pose 0.1 along forward and 0.7 down from where the run ended; leaving
		// undoes only the forward shift before the character is placed at middle.
		Vector3 sitDownPosition = this.character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		sitDownPosition.y += -0.7f;
		SetPosition(sitDownPosition);
		RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime));
		yield return null;
		// Integer Random.Range excludes the maximum, so with m_MinStayCount 2 and m_MaxStayCount 5
		// there are 2 to 4 stay animations; an abort request ends the loop early.
		for (int stayCount = Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime));
			yield return null;
		}
		// Before leaving, the tent is locked again, and the character waits until it is not
		// animating and CanExitRoom reports true.
		decoHouse.RequestLockAnimation(true);
		while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) {
			yield return null;
		}
		Vector3 sitUpPosition = this.character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		animeManager.PlayLoop(CharaAnime.Run, false);
		SetPosition(middle);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		decoHouse.OpenDoor();
		animeManager.PlayLoop(CharaAnime.Run, false);
		SetLookDirection(thresholdPosition);
		// The way out mirrors the way in, using stayPointReachTime from middle to threshold and
		// thresholdPointReachTime from threshold to entry.
		for (float t = 0.0f, limit = routineParam.stayPointReachTime; t < limit; )
		{
			t += Time.deltaTime;
			Vector3 position = Vector3.Lerp(middle, thresholdPosition, t / limit);
			position.z = this.decoparts.transform.localPosition.z + 0.09f;
			SetPosition(position);
			yield return null;
		}
		yield return null;
		SetNormalizePosition();
		animeManager.PlayLoop(CharaAnime.Run, false);
		SetLookDirection(entryPosition);
		for (float t = 0.0f, limit = routineParam.thresholdPointReachTime; t < limit; )
		{
			t += Time.deltaTime;
			Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, t / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		// Values run from 0 to 3, and a roll of 3 skips the reaction before the final run to the
		// entry point.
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
		GotoRunningLiner(entryPosition, false, true);
		yield return null;
	}

	/// <summary>
	/// Plays the tent's tap animation and waits animTime seconds by adding up frame times.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		FesTent decoHouse = ((FesTent)decoparts);
		decoHouse.PlayTapAnimation();
		for (float t = 0.0f, limit = animTime; t < limit; )
		{
			t += Time.deltaTime;
			yield return null;
		}
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/// <summary>
	/// Plays the tent's regular animation, waits animTime, then pauses a random 0.1 to 0.5 seconds
	/// before the next stay.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		FesTent decoHouse = ((FesTent)decoparts);
		decoHouse.PlayAnimation();
		for (float t = 0.0f, limit = animTime; t < limit; )
		{
			t += Time.deltaTime;
			yield return null;

		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering sets the back view and exiting sets the front view; the left or right side comes
	/// from objManager.HasTurned and is swapped between the two cases.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			this.character.SetBack();
			if (this.objManager.HasTurned)
			{
				this.character.SetLeft();
				return;
			}
			this.character.SetRight();
		}
		else
		{
			this.character.SetFront();
			if (this.objManager.HasTurned)
			{
				this.character.SetRight();
				return;
			}
			this.character.SetLeft();
		}
	}
}
