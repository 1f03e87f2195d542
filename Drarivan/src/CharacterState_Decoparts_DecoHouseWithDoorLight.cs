/*
 * Runs the same walk-in, sit and walk-out visit for a door-light house, but moves the character
 * itself: each leg interpolates between two points over a configured reach time. With
 * isAutoDirection set, the character faces left or right along each leg's x direction.
 * DecopartsRoutine records defaultPosition, m_Param and m_Shadow, and OnDecopartsMoving and
 * OnFinished use them afterward. OnDecopartsMoving also handles a Halloween15ClockTower decoration
 * by calling its DecoPartsMove.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DecoHouseWithDoorLight : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_DecoHouseWithDoorLight(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouseWithDoorLight)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null)
		{
			(decoparts as DecoHouseWithDoorLight).Finish();
		}

		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Where the character stood when the routine began. OnDecopartsMoving restores it before
	/// possibly moving to the entry point.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	object m_Param = null;
	/// <summary>
	/// Captured in the routine. In this state it is only reset to opaque white in OnFinished.
	/// </summary>
	exSprite m_Shadow = null;

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		if (decoparts != null)
		{
			if (decoparts is DecoHouseWithDoorLight)
			{
				(decoparts as DecoHouseWithDoorLight).ResetDoor();

				if (m_Param != null && m_Param is DecoHouseWithDoorLight.RoutineParam)
				{
					Vector3 basePosition = decoparts.transform.localPosition;

					SetPosition(basePosition + (m_Param as DecoHouseWithDoorLight.RoutineParam).entryPoint);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				(decoparts as Halloween15ClockTower).DecoPartsMove();
			}
			else
			{
				(decoparts as DecoHouseWithDoorLight).ResetDoor();
			}
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;

		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		DecoHouseWithDoorLight.RoutineParam param = param_ as DecoHouseWithDoorLight.RoutineParam;

		DecoHouseWithDoorLight decoHouse = decoparts as DecoHouseWithDoorLight;

		defaultPosition = GetPosition();

		Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

		bool isAutoDirection = param.isAutoDirection;

		UpdateCharacterDivision(true);

		if (isAutoDirection)
		{
			// The sign of the x step picks the side, replacing the one UpdateCharacterDivision
			// chose. Entry x 3 and threshold x 1 give dx -2, so the character faces left.
			float dx = thresholdPosition.x - entryPosition.x;
			if (dx < 0)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}

		PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds(0.5f);

		decoHouse.RequestLockAnimation(true);

		while (decoHouse.IsAnimating())
		{
			yield return null;
		}

		decoHouse.OpenDoor();

		{
			animeManager.Play(CharaAnime.Run);

			float now = 0f;
			// now grows before the Lerp, and Vector3.Lerp clamps its fraction to 1. With limit 0.5
			// and frames of 0.2 the fractions are 0.4, 0.8 and 1.2, clamped to 1, so the leg ends
			// exactly on the target. A limit of 0 skips the leg.
			float limit = param.thresholdPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;

				Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);

				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		{
			animeManager.Play(CharaAnime.Run);

			float now = 0f;
			float limit = param.stayPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;

				Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);

				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		playing = true;

		animeManager.Play(CharaAnime.Sit);

		Vector3 sitDownPosition = character.transform.localPosition;

		// Moved 0.1 forward while seated; the 0.1 back step before leaving undoes it.
		sitDownPosition += Vector3.forward * 0.1f;

		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));

		yield return null;

		// The integer upper bound is exclusive, equal bounds give exactly min, and the loop ends
		// early on RequestingAbort().
		for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort() ; --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));

			yield return null;
		}

		decoHouse.RequestLockAnimation(true);

		// The door reopens only once the house is idle and CanExitRoom allows leaving.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}

		Vector3 sitUpPosition = character.transform.localPosition;

		sitUpPosition += Vector3.back * 0.1f;

		SetPosition(sitUpPosition);

		if (isAutoDirection)
		{
			// The exit leg faces along the x step from the stay point to the threshold.
			float dx = thresholdPosition.x - stayPosition.x;
			if (dx < 0)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}

		playing = false;

		decoHouse.OpenDoor();

		animeManager.Play(CharaAnime.Run);

		{
			float now = 0f;
			float limit = param.stayPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;

				Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);

				// A non-zero adjustStayPositionZ holds z at the decoration's z plus that offset
				// for this whole leg. Zero keeps the interpolated z.
				if (param.adjustStayPositionZ != 0) {
					position.z = decoparts.transform.localPosition.z + param.adjustStayPositionZ;
				}

				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		SetNormalizePosition();

		animeManager.Play(CharaAnime.Run);

		{
			float now = 0f;
			float limit = param.thresholdPointReachTime;

			while(now < limit)
			{
				now += Time.deltaTime;

				Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);

				SetPosition(position);

				yield return null;
			}
		}

		yield return null;

		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		// Values 0 to 2 pick a reaction. Value 3 plays nothing.
		switch (UnityEngine.Random.Range(0, 4))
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

	/// <summary>
	/// Plays the tap animation for animTime, then waits one more second through
	/// WaitForSecondWithRequestingAbort.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = decoparts as DecoHouseWithDoorLight;

		float now = 0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation();

		while (now < limit)
		{
			now += Time.deltaTime;

			yield return null;
		}

		WaitForSecondWithRequestingAbort(1f);

		yield return null;
	}

	/// <summary>
	/// Plays the regular animation for animTime, then pauses for a random 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = decoparts as DecoHouseWithDoorLight;

		float now = 0f;
		float limit = animTime;

		decoHouse.PlayAnimation();

		while (now < limit)
		{
			now += Time.deltaTime;

			yield return null;
		}

		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back and exiting faces front, each with the opposite side depending on
	/// objManager.HasTurned.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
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
}
