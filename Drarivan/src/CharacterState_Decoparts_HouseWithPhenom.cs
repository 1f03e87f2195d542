/*
 * Moves a character through one of three routines at a house decoration, chosen by the param's
 * action type: enter and look out of the window, enter and stay, or jump across landing points and
 * sleep there. DecopartsRoutine stores the decoration, the param and the entry point in fields.
 * OnFinished and OnDecopartsMoving read these fields later to restore the shadow, reset the
 * decoration and put the character back at the entry point. Window and stay modes follow the same
 * pattern. They lock the decoration's animation, walk the door path, and turn light and smog on
 * while the character is inside. Then they wait until the decoration is idle and allows exit, and
 * walk the path back in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_HouseWithPhenom : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only by DecopartsRoutine, using a direct cast. It stays null until then, which is why
	/// OnFinished and OnDecopartsMoving check it.
	/// </summary>
	private HouseWithPhenom m_Decoparts;

	private HouseWithPhenom.RoutineParam m_Param;

	/// <summary>
	/// Starts at zero. OnDecopartsMoving uses it without a check, so if the routine never ran, the
	/// character is placed at the origin.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_HouseWithPhenom(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithPhenom)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Undoes HideShadow from ride mode.
		RestoreShadow();
		// Finish runs only once DecopartsRoutine has set both fields. The shadow is restored
		// either way.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// Puts the decoration back to unit scale, zero rotation, reset door and phenom object, and a
	/// closed window. Only then does it hand over to the base implementation.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// The character returns to the entry point even when m_Decoparts is null.
		SetPosition(m_EntryPos);
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.ResetPhenomObject();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Both explicit casts throw if the decoration or param_ is of another type.
		m_Decoparts = (HouseWithPhenom)decoparts;
		m_Param = (HouseWithPhenom.RoutineParam)param_;
		// Kept in a field so OnDecopartsMoving can return the character there.
		m_EntryPos = m_Param.entryPoint;
		// An action type outside these three cases runs nothing, and the routine simply ends.
		switch (m_Param.actionType)
		{
		case HouseWithPhenom.ActionType.WINDOW:
			RunAsyncAndBlockedResume(_WindowMode());
			yield return null;
			break;
		case HouseWithPhenom.ActionType.ENTERING:
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
			break;
		case HouseWithPhenom.ActionType.RIDE:
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Entering faces the back, and leaving faces the front on the opposite side. For example, when
	/// not turned, entering gives back-right and leaving gives front-left. A turned object swaps
	/// left and right.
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

	private IEnumerator _WindowMode()
	{
		HouseWithPhenom.EnteringAndWindow param = m_Param.enteringAndWindowParams;
		List<Vector3> toDoorPositions = param.toDoorPoints;
		List<Vector3> thresholdPosition = param.thresholdPoints;
		Vector3 stayPosition = param.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// The lock is requested first. The walk then starts only once IsAnimating reports false.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		// ToArray passes a copy, so the path call does not see the later Reverse.
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f);
		yield return null;
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false, 1f);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// playing is true only while the character is inside with the door closed. It is cleared
		// again before the door reopens.
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		// The sit position is the current local position moved 0.1 along z. For example, (1, 2, 0)
		// becomes (1, 2, 0.1).
		Vector3 sitDownPosition = base.character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		m_Decoparts.PlayPhenomAnimation();
		// The lying path goes from point to threshold to window point. The way back retraces
		// threshold then from point before the window closes.
		if (param.isLieProne)
		{
			PlayLoop(CharaAnime.LieProne);
			yield return null;
			yield return new WaitForSeconds(2f);
			SetPosition(param.windowFromPoint);
			yield return null;
			m_Decoparts.OpenWindow();
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);
			yield return null;
			PlayLoop(CharaAnime.Lay);
			yield return null;
			// The viewing time is drawn between minViewSec and maxViewSec, and the abort-aware
			// wait uses it.
			WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
			yield return null;
			PlayLoop(CharaAnime.LieProne);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
			yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);
			yield return null;
			m_Decoparts.CloseWindow();
			yield return null;
			SetPosition(param.stayPoint);
			yield return null;
			yield return new WaitForSeconds(2f);
			yield return null;
		}
		else
		{
			SetLookDirection(param.windowToPoint);
			PlayLoop(CharaAnime.Wait);
			yield return null;
			yield return new WaitForSeconds(2f);
			SetPosition(param.windowToPoint);
			yield return null;
			m_Decoparts.OpenWindow();
			yield return null;
			WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
			yield return null;
			m_Decoparts.CloseWindow();
			yield return null;
			SetPosition(param.stayPoint);
			yield return null;
			yield return new WaitForSeconds(2f);
			yield return null;
		}
		// Leaving waits for two things: the decoration must stop animating, and CanExitRoom must
		// return true.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray(), false, 1f);
		yield return null;
		// Reverse works in place on the list held by the param, so its stored order stays reversed
		// after this run.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f);
		yield return null;
		// All walking before this point uses the NoNormalize variants. SetNormalizePosition is
		// called only once the character is back at the entry point.
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1f);
		yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Results 0 and 1 both play FarmCare (half the time), 2 plays Tumble then Surprise, and 3
		// plays nothing. Escape runs in every case.
		switch (Random.Range(0, 4))
		{
		case 0:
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
		// Only window mode ends with Escape. Stay mode ends after its random reaction.
		Escape(decoparts.GetCenter(), 3);
		yield return null;
	}

	private IEnumerator _StayMode()
	{
		HouseWithPhenom.Entering param = m_Param.enteringParams;
		List<Vector3> toDoorPositions = param.toDoorPoints;
		List<Vector3> thresholdPositions = param.thresholdPoints;
		Vector3 stayPosition = param.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f);
		yield return null;
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition, false, 1f);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = base.character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		// The stay time is drawn between minStaySec and maxStaySec.
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
		yield return null;
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray(), false, 1f);
		yield return null;
		// As in window mode, this reverses the list in place, so the list held by enteringParams
		// keeps the reversed order after the walk out.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1f);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1f);
		yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Each result has a one-in-four chance. 0 plays Glad, 1 plays FarmCare, 2 plays Tumble
		// then Surprise, and 3 plays nothing.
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

	private IEnumerator _RideMode()
	{
		HouseWithPhenom.Riding param = m_Param.ridingParams;
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = param.landingPoints;
		Vector3 sleepPosition = param.sleepPoint;
		// The shadow stays hidden for the whole ride. OnDecopartsMoving brings it back as well as
		// OnFinished.
		HideShadow();
		// An empty landingPoints array skips the jumps, but the return path reads its last
		// element, so it must hold at least one point.
		for (int index = 0; index < landingPositions.Length; index++)
		{
			Vector3 landingPosition = landingPositions[index];
			Vector3 basePosition = GetPosition();
			// The control point is the midpoint lifted by twice JumpVector. For example, from
			// (0,0) to (2,0) it is (1,0) plus 2×JumpVector.
			Bezier2 bezier = new Bezier2(basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);
			// Bit 1 is set when the target lies to the right, and bit 2 when it lies higher.
			character.Direction = (Character.DIRECTION)(((basePosition.x < landingPosition.x) ? 1 : 0) | ((basePosition.y < landingPosition.y) ? 2 : 0));
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;
			character.Direction = (Character.DIRECTION)(((basePosition.x < landingPosition.x) ? 1 : 0) | ((basePosition.y < landingPosition.y) ? 2 : 0));
			animeManager.Play(CharaAnime.Jump2);
			// t runs from 0 toward 1 over the length of the Jump2 animation. For example, with a
			// limit of 0.5 s, the sample at 0.25 s uses t = 0.5, the middle of the curve. A limit
			// of 0 skips the loop, and only the snap below moves the character.
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float now = 0f;
			while (now < limit)
			{
				SetPosition(bezier.GetPointAtTime(now / limit));
				now += Time.deltaTime;
				yield return null;
			}
			// Sampling stops before t reaches 1, so the position is snapped to the exact landing
			// point.
			SetPosition(bezier.GetPointAtTime(1f));
			// Each landing ends in HalfSitting, followed by a 0.2 s pause before the next jump.
			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;
			yield return new WaitForSeconds(0.2f);
		}
		// After the last landing, the character walks to the sleep point. There it crouches for a
		// time drawn between minSleepSec and maxSleepSec, then walks back to the last landing
		// point.
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Crouch);
		WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec));
		yield return null;
		SetLookDirection(landingPositions[landingPositions.Length - 1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);
		yield return null;
		Vector3 startPosition = landingPositions[landingPositions.Length - 1];
		// The exit curve goes from the last landing point back to the entry point. It uses the
		// same lift as the landing jumps.
		Bezier2 exitBezier = new Bezier2(startPosition, (startPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
		Character jumpCharacter = base.character;
		int horizontal;
		// Bit 1 is clear only when the entry point lies strictly left of the start point, so equal
		// x counts as right.
		if (entryPosition.x < startPosition.x)
		{
			horizontal = 0;
		}
		else
		{
			horizontal = 1;
		}
		// Bit 2 here is set when entry y is not below start y. Equal heights therefore set it,
		// unlike the strict test used for the landing jumps.
		jumpCharacter.Direction = (Character.DIRECTION)(horizontal | ((!(entryPosition.y < startPosition.y)) ? 2 : 0));
		PlayAnimeAsync(CharaAnime.Jump1, false);
		yield return null;
		Character landingCharacter = base.character;
		int landingHorizontal;
		if (entryPosition.x < startPosition.x)
		{
			landingHorizontal = 0;
		}
		else
		{
			landingHorizontal = 1;
		}
		landingCharacter.Direction = (Character.DIRECTION)(landingHorizontal | ((!(entryPosition.y < startPosition.y)) ? 2 : 0));
		animeManager.Play(CharaAnime.Jump2);
		float exitLimit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float exitNow = 0f;
		while (exitNow < exitLimit)
		{
			SetPosition(exitBezier.GetPointAtTime(exitNow / exitLimit));
			exitNow += Time.deltaTime;
			yield return null;
		}
		// Snaps to the entry point because the curve sampling never reaches t = 1.
		SetPosition(entryPosition);
		// Jump3 plays only after the exit jump. The landing jumps switch to HalfSitting instead.
		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
		yield return null;
	}
}
