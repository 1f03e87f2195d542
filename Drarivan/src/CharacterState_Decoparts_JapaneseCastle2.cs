/*
 * Drives a character through the castle decoration in one of two routines, picked by the routine
 * parameter's action type. In the first, it enters through the door and sits inside with the light
 * and smoke on for a random number of idle loops. In the second, it jumps up onto the roof along
 * curved arcs, sleeps there, and spins back down to the entry point. DecopartsRoutine stores the
 * castle, the parameter and the entry point in fields. OnFinished uses them to release the castle
 * with Finish. OnDecopartsMoving uses them to snap the character back to the entry point and reset
 * the castle's scale, rotation and door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JapaneseCastle2 : CharacterState_DecopartsBase
{
	private JapaneseCastle2				m_Decoparts = null;
	private JapaneseCastle2.RoutineParam m_Param = null;
	/// <summary>
	/// Stays Vector3.zero until DecopartsRoutine runs; OnDecopartsMoving places the character here
	/// when the castle is moved.
	/// </summary>
	private Vector3						m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_JapaneseCastle2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCastle2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		// Both fields are set only in DecopartsRoutine, so Finish is skipped if the state ends
		// before the routine has started.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		SetPosition(m_EntryPos);
		// The bool test on a UnityEngine.Object is false for a null reference and for a destroyed
		// object alike.
		if (m_Decoparts)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (JapaneseCastle2)decoparts;
		m_Param = (JapaneseCastle2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		// An action type other than ENTERING or RIDE ends the routine without moving the
		// character.
		switch (m_Param.actionType)
		{
			case JapaneseCastle2.ActionType.ENTERING:
				{
					RunAsyncAndBlockedResume(_StayMode(), null);
					yield return null;
				}
				break;

			case JapaneseCastle2.ActionType.RIDE:
				{
					RunAsyncAndBlockedResume(_RideMode(), null);
					yield return null;
				}
				break;
		}
	}

	/// <summary>
	/// Plays the castle's tap animation and counts frame times until animTime has passed, then
	/// holds for one more fixed second. It runs once, before the repeated stay loops.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (JapaneseCastle2)decoparts;
		float now = 0;
		float limit = animTime;

		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1);
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (JapaneseCastle2)decoparts;
		float now = 0;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		// Float Random.Range includes both ends, so the pause lies between 0.1 and 0.5 seconds.
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering turns the character to its back and leaving turns it to its front. The left/right
	/// side flips with objManager.HasTurned, and the leaving side is always the mirror of the
	/// entering side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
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

	private IEnumerator _StayMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] thresholdPositions = m_Param.thresholdPoints;
		Vector3 stayPosition = m_Param.stayPoint;

		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		// Locks the castle's own animation and waits for any running one to end before the door
		// opens.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())	yield return null;
		m_Decoparts.OpenDoor();
		yield return null;

		foreach (var p in thresholdPositions)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		m_Decoparts.CloseDoor();
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Shifts the seated character 0.1 forward, and the same 0.1 is taken back before leaving.
		// For example, a stay point at z = 2.0 sits at z = 2.1 and stands at 2.0 again.
		sitDownPosition += Vector3.forward*0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null);
		yield return null;

		// Int Random.Range excludes its upper bound, so minStayCount 2 and maxStayCount 5 give a
		// count of 2, 3 or 4. A count of 0 plays only the first stay animation, and an abort
		// request stops the loop between animations.
		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); 0 < stayCount && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime), null);
			yield return null;
		}

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())	yield return null;

		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back*0.1f;
		SetPosition(sitUpPosition);

		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		m_Decoparts.OpenDoor();
		yield return null;

		// Array.Reverse works in place on the array taken from m_Param.thresholdPoints, so the
		// exit walks the same doorway points in reverse order.
		System.Array.Reverse(thresholdPositions);
		GotoRunningLinerNoNormalize(thresholdPositions);
		yield return null;

		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;

		SetNormalizePosition();

		m_Decoparts.CloseDoor();
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		// The draw is 0 to 3; the value 3 has no case, so one draw in four ends without a reaction
		// animation.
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
		Vector3[] landingPositions = m_Param.landingPoints;
		Vector3 sleepPosition = m_Param.sleepPoint;

		HideShadow();

		// Holds the start of the next jump; it begins at the entry point and moves to each landing
		// point in turn.
		Vector3 beforePosition = entryPosition;
		#region 建物の上に着地
		// Jumps through each landing point in order, each jump starting from the last point
		// reached.
		foreach (var landingPosition in landingPositions)
		{
			{
				// The curve's control point is the midpoint lifted by twice Character.JumpVector,
				// which makes an arc. For example, from (0,0,0) to (2,1,0) the control point is
				// (1,0.5,0) plus 2·JumpVector.
				Bezier2 bezier = new Bezier2(beforePosition, (beforePosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
				// Right is set when the target lies further along x, and Back when it lies higher
				// in y; a jump down to the left sets neither bit.
				character.Direction = (beforePosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (beforePosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
				PlayAnimeAsync(CharaAnime.Jump1);
				yield return null;
				character.Direction = (beforePosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (beforePosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
				animeManager.Play(CharaAnime.Jump2);
				{
					float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
					{
						float t = 0.0f;
						// Progress is t/limit, which stays below 1 inside the loop, so the point
						// set after the loop puts the character exactly on the landing point.
						while (t < limit)
						{
							SetPosition(bezier.GetPointAtTime(t / limit));
							t += Time.deltaTime;
							yield return null;
						}
					}
				}
				SetPosition(bezier.GetPointAtTime(1.0f));
			}

			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;
			yield return new WaitForSeconds(0.2f);//着地時の反動
			beforePosition = landingPosition;
		}
		#endregion

		#region 建物の上で眠る
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;

		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float time = 0f;
			{
				// The sleep length is drawn between minSleepSec and maxSleepSec. An abort request
				// ends it early, but SleepEnd and the jump down still run.
				float limit = Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
				while (time < limit)
				{
					if (RequestingAbort())	break;
					time += Time.deltaTime;
					yield return null;
				}
			}
		}

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		#endregion

		#region 建物の上から着地
		// The way down starts from the last landing point only; landingPoints must hold at least
		// one entry or this index fails.
		var lastLandingPosition = landingPositions[landingPositions.Length - 1];
		SetLookDirection(lastLandingPosition);
		GotoWalkLinerNoNormalize(lastLandingPosition);
		yield return null;
		{
			var bezier = new Bezier2(lastLandingPosition, (lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			// Same bit rule as on the way up with the roles swapped: Right when the entry point is
			// not left of the last landing point, and Back when it is not below it.
			character.Direction = (entryPosition.x < lastLandingPosition.x ? 0 : Character.DIRECTION.Right) | (entryPosition.y < lastLandingPosition.y ? 0 : Character.DIRECTION.Back);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (entryPosition.x < lastLandingPosition.x ? 0 : Character.DIRECTION.Right) | (entryPosition.y < lastLandingPosition.y ? 0 : Character.DIRECTION.Back);
			PlayLoop(CharaAnime.FastTurn);
			{
				// The descent lasts four FastTurn cycles, a spin during the fall instead of the
				// single Jump2.
				float limit = animeManager.GetAnimeLength(CharaAnime.FastTurn)*4;
				{
					float t = 0.0f;
					while (t < limit)
					{
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		#endregion

		// The descent loop stops short of t = 1, so the character is set on the entry point before
		// the landing animation.
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
