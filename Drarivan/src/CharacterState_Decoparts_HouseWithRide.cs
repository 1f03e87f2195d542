/// <summary>
/// Moves a character through a house decoration in one of two modes picked by the routine
/// parameter. In entering mode it walks in through the door, sits with light and smog on for a
/// random number of stay animations, then walks back out. In ride mode it jumps along a curve to a
/// landing point, walks to a sleep point, sleeps for a random time and jumps back. DecopartsRoutine
/// stores the decoparts and parameter in fields that OnFinished and OnDecopartsMoving read later.
/// Each step is started through RunAsyncAndBlockedResume, PlayAnimeAsync or a Goto call and
/// followed by a yield.
/// </summary>
public class CharacterState_Decoparts_HouseWithRide : CharacterState_DecopartsBase
{
	private HouseWithRide m_Decoparts;

	private HouseWithRide.RoutineParam m_Param;

	/// <summary>
	/// Entry point copied from the parameter. OnDecopartsMoving puts the character back here, and
	/// it stays zero until DecopartsRoutine has run.
	/// </summary>
	private global::UnityEngine.Vector3 m_EntryPos = global::UnityEngine.Vector3.zero;

	public CharacterState_Decoparts_HouseWithRide(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HouseWithRide)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Both fields are set only in DecopartsRoutine, so a state that finishes before that
		// routine starts skips Finish.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override global::System.Collections.IEnumerator OnDecopartsMoving()
	{
		// When the decoration is moved, the character gets its shadow back (ride mode hides it)
		// and returns to the entry point. The house is reset to unit scale, zero rotation and its
		// door state before the base handling runs.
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
		m_Decoparts = (HouseWithRide)decoparts;
		m_Param = (HouseWithRide.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		// Any action type other than ENTERING or RIDE matches no case, so the routine ends without
		// doing anything.
		switch (m_Param.actionType)
		{
		case HouseWithRide.ActionType.ENTERING:
			RunAsyncAndBlockedResume(_StayMode());
			yield return null;
			break;
		case HouseWithRide.ActionType.RIDE:
			RunAsyncAndBlockedResume(_RideMode());
			yield return null;
			break;
		}
	}

	protected global::System.Collections.IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithRide decoHouse = (HouseWithRide)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		// Waits animTime seconds by adding up frame deltas. A zero or negative animTime skips the
		// loop, and the fixed one-second pause still follows.
		while (now < limit)
		{
			now += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		yield return new global::UnityEngine.WaitForSeconds(1f);
	}

	protected global::System.Collections.IEnumerator _StayAnimation(float animTime)
	{
		HouseWithRide decoHouse = (HouseWithRide)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		// A random pause of 0.1 to 0.5 seconds separates back-to-back stay animations.
		yield return new global::UnityEngine.WaitForSeconds(global::UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces the character back and leaving faces it front. The left/right side swaps when
	/// objManager.HasTurned, so an unturned house gives back+right going in and front+left when
	/// seated.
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
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new global::UnityEngine.WaitForSeconds(0.5f);
		// Locks the house animation and waits for any running one to end before the door opens.
		m_Decoparts.RequestLockAnimation(true);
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
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		global::UnityEngine.Vector3 sitDownPosition = character.transform.localPosition;
		// The sit pose is nudged 0.1 forward here and undone by the 0.1 back step after the stay,
		// so the character stands up where it arrived.
		sitDownPosition += global::UnityEngine.Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(IsEnteringRoom: false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;
		// The integer Random.Range excludes its maximum, so min 1 and max 4 give 1 to 3 stays, and
		// equal values give exactly min. An abort request ends the loop early, but the first stay
		// animation above always plays.
		for (int stayCount = global::UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
			yield return null;
		}
		m_Decoparts.RequestLockAnimation(true);
		// Standing up waits until the house stops animating and also reports that the room can be
		// exited.
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
		{
			yield return null;
		}
		global::UnityEngine.Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += global::UnityEngine.Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos, false);
		yield return null;
		// The moves above use the NoNormalize variants. The position is normalized only once the
		// character is back at the entry point.
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Values 0 to 3 are possible. Value 3 has no case, so one exit in four plays no extra
		// animation.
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
		global::UnityEngine.Vector3 entryPosition = m_Param.entryPoint;
		global::UnityEngine.Vector3 landingPosition = m_Param.landingPoint;
		global::UnityEngine.Vector3 sleepPosition = m_Param.sleepPoint;
		HideShadow();
		// The control point sits halfway between the two points, raised by twice JumpVector, which
		// lifts the arc. For entry (0,0,0) and landing (2,0,0) it is (1,0,0) plus 2×JumpVector.
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);
		// The cast gives 1 when the landing lies further along x, otherwise 0. That value is
		// combined with Back when the landing is higher in y, otherwise with Front.
		character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x) ? 1 : 0) | ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x) ? 1 : 0) | ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0f;
		// t/limit rises toward 1 but the last frame usually stops short of it, so the character is
		// snapped to the curve's end afterwards.
		while (t < limit)
		{
			SetPosition(bezier.GetPointAtTime(t / limit));
			t += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		SetPosition(bezier.GetPointAtTime(1f));
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;
		yield return new global::UnityEngine.WaitForSeconds(0.2f);
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;
		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		t = 0f;
		// Sleep lasts a random number of seconds between the two bounds. An abort ends it early,
		// but the wake-up and the jump back still run.
		limit = global::UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
		while (t < limit)
		{
			if (RequestingAbort())
			{
				break;
			}
			t += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		SetLookDirection(landingPosition);
		GotoWalkLinerNoNormalize(landingPosition);
		yield return null;
		bezier = new Bezier2(landingPosition, (landingPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
		// The return jump flips both direction choices made for the outbound jump.
		character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x) ? 0 : 1) | ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x) ? 0 : 1) | ((entryPosition.y < landingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		animeManager.Play(CharaAnime.Jump2);
		limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		t = 0f;
		while (t < limit)
		{
			SetPosition(bezier.GetPointAtTime(t / limit));
			t += global::UnityEngine.Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact entry point because the loop ends before t reaches limit.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
