/*
 * Runs a character's visit to a house decoration as a coroutine state. When the parameter is a
 * chimney RoutineParam in stay mode, DecopartsRoutine hides the shadow and runs a jump, sit and
 * jump-back sequence. Otherwise the character walks through the door to a stay point, sits for a
 * random number of stay loops, and walks back out. Each door opening is bracketed by
 * RequestLockAnimation(true) and RequestLockAnimation(false). DecopartsRoutine stores m_Param,
 * m_Shadow and defaultPosition, and OnDecopartsMoving and OnFinished read them later, so they act
 * on whatever the routine last recorded.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DecoHouseRunning : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_DecoHouseRunning(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouseRunning)
	{
	}

	/// <summary>
	/// Where the character stood before walking in. It is set only on the walk-in branch, so in
	/// chimney stay mode it stays at Vector3.zero unless OnDecopartsMoving replaces it with the
	/// entry point.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	/// <summary>
	/// Raw routine parameter. OnFinished uses its runtime type to pick which Finish to call.
	/// </summary>
	object m_Param = null;
	/// <summary>
	/// Shadow sprite found under the character. Stay mode fades it to alpha 0, and OnFinished sets
	/// it back to opaque white.
	/// </summary>
	exSprite m_Shadow = null;

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null)
		{
			// A chimney RoutineParam releases only its seat through the seat-indexed Finish. Any
			// other parameter goes to the plain DecoHouse.Finish.
			if (m_Param is DecoHouseWithChimney.RoutineParam)
			{
				DecoHouseWithChimney.RoutineParam param = m_Param as DecoHouseWithChimney.RoutineParam;

				if (param != null)
				{
					(decoparts as DecoHouseWithChimney).Finish(param.sitIndex);
				}
			}
			else
			{
				(decoparts as DecoHouse).Finish();
			}
		}

		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Returns the character to its pre-entry spot and resets the decoration's scale and
		// rotation. For a chimney house with a chimney parameter, it then moves the character to
		// the entry point relative to the house instead.
		SetPosition(defaultPosition);

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		if (decoparts != null)
		{
			if (decoparts is DecoHouseWithChimney)
			{
				(decoparts as DecoHouseWithChimney).ResetDoor();

				if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam)
				{
					Vector3 basePosition = decoparts.transform.localPosition;

					SetPosition(basePosition + (m_Param as DecoHouseWithChimney.RoutineParam).entryPoint);
				}
			}
			else
			{
				(decoparts as DecoHouse).ResetDoor();
			}
		}

		// Uses the same run-then-yield pattern as every sub-step of the routine.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;

		// Needs a child transform named "Shadow". Unity's Find returns null without one, and the
		// GetComponent call would then throw.
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		if (param_ is DecoHouseWithChimney.RoutineParam && (param_ as DecoHouseWithChimney.RoutineParam).isStayMode)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);

			RunAsyncAndBlockedResume(_WithChimneyStayAnimation(param_ as DecoHouseWithChimney.RoutineParam));

			yield return null;
		}
		else
		{
			DecoHouse.RoutineParam param = param_ as DecoHouse.RoutineParam;

			DecoHouse decoHouse = decoparts as DecoHouse;

			defaultPosition = GetPosition();

			// Offsets are relative to the decoration. A house at (2,0,5) with entryPoint (0,0,-1)
			// gives an entry position of (2,0,4).
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			// Entering faces the character away from the camera and sideways, mirrored by
			// objManager.HasTurned.
			UpdateCharacterDivision(true);

			animeManager.Play(CharaAnime.Wait);

			yield return new WaitForSeconds(0.5f);

			// Locks the house animation and waits for any running one to end, so the door opens
			// from an idle state.
			decoHouse.RequestLockAnimation(true);

			while (decoHouse.IsAnimating())
			{
				yield return null;
			}

			decoHouse.OpenDoor();

			// Walks entry to threshold to stay point. Yielding after each leg lets each move take
			// its turn before the next starts.
			GotoRunningLinerNoNormalize(thresholdPosition, false);

			yield return null;

			GotoRunningLinerNoNormalize(stayPosition, false);

			yield return null;

			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);

			// Stays true only while seated, between sitting down and standing up.
			playing = true;

			animeManager.Play(CharaAnime.Sit);

			Vector3 sitDownPosition = character.transform.localPosition;

			// Nudges the seated character 0.1 forward in z, for example from z 4.0 to 4.1. The 0.1
			// back step before leaving undoes it.
			sitDownPosition += Vector3.forward * 0.1f;

			SetPosition(sitDownPosition);

			UpdateCharacterDivision(false);

			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));

			yield return null;

			// Unity's integer Random.Range excludes the upper bound, so min 2 and max 5 give 2 to
			// 4 loops, and equal bounds give exactly min. The loop also stops early once
			// RequestingAbort() is true.
			for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort() ; --stayCount)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));

				yield return null;
			}

			decoHouse.RequestLockAnimation(true);
			// Leaving waits for both an idle house and CanExitRoom, so the door never opens
			// mid-animation.
			while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
			{
				yield return null;
			}

			Vector3 sitUpPosition = character.transform.localPosition;

			sitUpPosition += Vector3.back * 0.1f;

			SetPosition(sitUpPosition);

			playing = false;

			decoHouse.OpenDoor();

			GotoRunningLinerNoNormalize(thresholdPosition, false);

			yield return null;

			GotoRunningLinerNoNormalize(entryPosition, false);

			yield return null;

			decoHouse.CloseDoor();
			decoHouse.RequestLockAnimation(false);

			// Random.Range(0, 4) yields 0 to 3. Value 3 has no case, so about a quarter of exits
			// end with no reaction animation.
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
	}

	/// <summary>
	/// Starts the tap animation, counts frame time until it reaches animTime, then adds a fixed
	/// one-second pause.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = decoparts as DecoHouse;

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
	/// Like the first stay, but plays the regular animation and ends with a random pause of 0.1 to
	/// 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = decoparts as DecoHouse;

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
	/// Entering faces back with the side set by HasTurned. Leaving faces front with the opposite
	/// side, so the two cases mirror each other.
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

	IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;

		{
			// The control point is the midpoint raised by twice JumpVector. Entry (0,0,0) and
			// landing (2,0,0) give a control point of (1,0,0) plus 2×JumpVector.
			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2f, sitLandPosition);

			// Faces toward the landing side along x, combined with the Back flag.
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
									| Character.DIRECTION.Back;

			PlayAnimeAsync(CharaAnime.Jump1);

			yield return null;

			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
								| Character.DIRECTION.Back;

			animeManager.Play(CharaAnime.Jump2);

			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

				float t = 0f;

				// t/limit runs from 0 up to just under 1. With limit 0.5 and frames of 0.2 the
				// points are at 0, 0.4 and 0.8, so the next line snaps to the exact landing point.
				while(t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));

					t += Time.deltaTime;

					yield return null;
				}
			}

			SetPosition(bezier.GetPointAtTime(1f));
		}

		animeManager.PlayLoop(CharaAnime.HalfSitting);

		yield return null;

		WaitForSecond(0.2f);

		yield return null;


		character.SetFront();

		animeManager.PlayLoop(CharaAnime.HalfSitting);

		yield return null;

		WaitForSecond(0.2f);

		yield return null;

		// Turns toward the seat along x while facing front, then steps to the rotate point before
		// sitting.
		character.Direction = (sitLandPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
							| Character.DIRECTION.Front;
		SetPosition(sitRotatePosition);

		WaitForSecond(0.4f);

		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown,sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));

		yield return null;


		animeManager.PlayLoop(CharaAnime.Sit);

		// Sit duration is a random float between minSitTime and maxSitTime.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));

		yield return null;


		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));

		yield return null;

		{
			// Return arc mirrors the outbound one, from the landing point back to the entry point.
			Bezier2 bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);

			// Direction is flipped from the outbound jump because the character now travels from
			// the landing point toward the entry point.
			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
								| Character.DIRECTION.Front;

			PlayAnimeAsync(CharaAnime.Jump1);

			yield return null;

			character.Direction = (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
								| Character.DIRECTION.Front;
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

				float t = 0f;

				while(t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));

					t += Time.deltaTime;

					yield return null;
				}
			}
		}

		// The return loop also stops short of t = 1, so the position is snapped to the entry point
		// before the landing animation.
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);

		yield return null;
	}
}
