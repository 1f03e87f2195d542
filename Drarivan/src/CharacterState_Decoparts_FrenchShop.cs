/*
 * Drives a character through one visit to the shop decoration, chosen by the action type in the
 * routine parameter: entering on the right side, entering on the left side, or riding on top. Both
 * entering routines walk to the door and wait for the shop to stop animating. They then go inside,
 * idle for a random time with light and smog on, retrace their path and play a random closing
 * animation. The riding routine jumps across landing points, runs a loop of points a random number
 * of times, and jumps back to the entry point. DecopartsRoutine stores the shop and the parameter
 * in fields that OnFinished and OnDecopartsMoving read later.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class CharacterState_Decoparts_FrenchShop : CharacterState_DecopartsBase
{
	/// <summary>
	/// Point where the visit starts and ends; OnDecopartsMoving puts the character back here.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;
	private FrenchShop m_Decoparts;
	private FrenchShop.RoutineParam m_Param;
	/// <summary>
	/// Local position captured once the character settles inside on a left entry;
	/// SetCurrentStateToOrder offsets its z from it.
	/// </summary>
	private Vector3 m_localPos;
	/// <summary>
	/// Depth offset in local z. It is negative, so subtracting it raises z: with m_localPos.z =
	/// 1.0, FastTurn gives 1.04 and GladMute gives 0.96.
	/// </summary>
	private readonly float Z_BACK_WINDOW = -0.04f;

	public CharacterState_Decoparts_FrenchShop (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FrenchShop)
	{

	}

	/// <summary>
	/// Finish is only reached once DecopartsRoutine has stored both the shop and the parameter;
	/// before that both fields are still null.
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null) {
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// Returns the character to the entry point and the shop to unit scale, zero rotation, a reset
	/// door and a closed window before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		RestoreShadow();
		SetPosition(m_EntryPos);
		if (m_Decoparts != null) {
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Decoparts = (FrenchShop)decoparts;
		m_Param = (FrenchShop.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		// RIDE_RIGHT and RIDE_LEFT share one routine; any action type not listed starts nothing.
		switch (m_Param.actionType) {
		case FrenchShop.ActionType.ENTERING_RIGHT:
			RunAsyncAndBlockedResume(_EnteringRightMode ());
			yield return null;
			break;
		case FrenchShop.ActionType.ENTERING_LEFT:
			RunAsyncAndBlockedResume(_EnteringLeftMode ());
			yield return null;
			break;
		case FrenchShop.ActionType.RIDE_RIGHT:
		case FrenchShop.ActionType.RIDE_LEFT:
			RunAsyncAndBlockedResume(_RigingMode ());
			yield return null;
			break;
		}
	}

	/// <summary>
	/// Entering faces the character back and leaving faces it front. The horizontal side flips with
	/// objManager.HasTurned, so entering picks left when turned and right otherwise, and leaving
	/// picks the opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{

		if (IsEnteringRoom) {
			character.SetBack ();
			if (objManager.HasTurned) {
				character.SetLeft ();
			} else {
				character.SetRight ();
			}
		} else {
			character.SetFront ();
			if (objManager.HasTurned) {
				character.SetRight ();
			} else {
				character.SetLeft ();
			}
		}
	}

	/// <summary>
	/// Only the z of m_localPos changes: FastTurn adds 0.04, any other non-Wait animation subtracts
	/// 0.04, and Wait keeps the captured z. m_localPos must already be set, as _EnteringLeftMode
	/// does before its loop.
	/// </summary>
	private void SetCurrentStateToOrder(CharaAnime pAnime)
	{
		var backWindowPosZ = m_localPos.z;
		if (pAnime != CharaAnime.Wait) {
            backWindowPosZ = (pAnime == CharaAnime.FastTurn) ? m_localPos.z - Z_BACK_WINDOW : m_localPos.z + Z_BACK_WINDOW;
		} else {
			character.transform.localPosition = m_localPos;
		}

	    character.transform.localPosition = new Vector3 (m_localPos.x, m_localPos.y, backWindowPosZ);
	}


	IEnumerator _EnteringRightMode()
	{
		var param = m_Param.enteringRightParams;
		var toDoorPositions = param.toDoorPoints;
		var thresholdPositions = param.thresholdPoints;
		var toStayPositions = param.toStayPoints;

		// Every movement or animation call in these routines is followed by yield return null
		// before the next step.
		GotoRunningLinerNoNormalize (toDoorPositions.ToArray (), false);
		yield return null;

		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds (0.5f);

		// Locks the shop's animation and waits for its current one to end, so the door is not
		// opened mid-animation.
		m_Decoparts.RequestLockAnimation (true);

		while (m_Decoparts.IsAnimating ()) {
			yield return null;
		}


		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize (thresholdPositions.ToArray (), false);
		yield return null;

		GotoRunningLinerNoNormalize (toStayPositions.ToArray (), false);
		yield return null;
		// The door closes behind the character once it reaches the stay points, and the lock is
		// released so the shop can animate during the stay.
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation (false);

		playing = true;
		m_Decoparts.SetLight (true);
		m_Decoparts.SetSmog (true);

		float nowTime = 0f;
		// The stay length in seconds scales the action counts by ten, so min 1 and max 3 give 10
		// to 30 seconds; an abort request ends it early.
		var waitTime = UnityEngine.Random.Range ( param.minActionCount * 10f, param.maxActionCount * 10f);
		var divisionTime = 0f;
		var divisionInterval = 1f;
		PlayLoop(CharaAnime.Wait); // いまいち
		while (nowTime < waitTime) {
			if (RequestingAbort ()) {
				break;
			}
			nowTime += Time.deltaTime;
			divisionTime += Time.deltaTime;
			// Roughly once per second the side is re-rolled, and the image refreshes only when the
			// direction actually changed.
			if (divisionInterval < divisionTime) {
				divisionTime = 0;
				var beforeDirection = character.Direction;
				// 50%で左右を決める
				character.SetLeftOrRight (Random.Range (0, 2) == 0);
				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage ();
				}
			}
			yield return null;
		}

		m_Decoparts.RequestLockAnimation (true);

		// Leaving also waits for CanExitRoom, not just for the animation to stop.
		while ( m_Decoparts.IsAnimating() || m_Decoparts.CanExitRoom() == false) {
			yield return null;
		}

		playing = false;

		m_Decoparts.SetLight (false);
		m_Decoparts.SetSmog (false);
		m_Decoparts.OpenDoor ();
		// The exit retraces the entry route: threshold points, then door points, each passed
		// through Reverse() first, then the stored entry point.
		thresholdPositions.Reverse ();
		GotoRunningLinerNoNormalize (thresholdPositions.ToArray (), false);
		yield return null;
		toDoorPositions.Reverse ();
		GotoRunningLinerNoNormalize (toDoorPositions.ToArray (), false);
		yield return null;
		GotoRunningLinerNoNormalize (m_EntryPos, false);
		yield return null;
		SetNormalizePosition ();
		m_Decoparts.CloseDoor ();
		m_Decoparts.RequestLockAnimation (false);

		// Range(0, 4) yields 0 to 3. Value 3 has no case, so about one visit in four ends with no
		// closing animation; case 2 plays Tumble and then Surprise.
		switch(UnityEngine.Random.Range(0, 4))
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
	/// Same door, stay and exit sequence as _EnteringRightMode, except the stay cycles through
	/// random actions with z offsets instead of turning left and right.
	/// </summary>
	IEnumerator _EnteringLeftMode()
	{
		var param = m_Param.enteringLeftParams;
		var toDoorPositions = param.toDoorPoints;
		var thresholdPositions = param.thresholdPoints;
		var toStayPositions = param.toStayPoints;

		GotoRunningLinerNoNormalize (toDoorPositions.ToArray (), false);
		yield return null;

		UpdateCharacterDivision(true);

		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds (0.5f);

		m_Decoparts.RequestLockAnimation (true);

		while (m_Decoparts.IsAnimating ()) {
			yield return null;
		}


		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize (thresholdPositions.ToArray (), false);
		yield return null;

		GotoRunningLinerNoNormalize (toStayPositions.ToArray (), false);
		yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation (false);

		playing = true;
		m_Decoparts.SetLight (true);
		m_Decoparts.SetSmog (true);

		float nowTime = 0f;
		var waitTime = UnityEngine.Random.Range ( param.minActionCount * 10f, param.maxActionCount * 10f);
		var actionTime = 0f;
		float actionInterval = 0f;
		// Captured once before the loop; every SetCurrentStateToOrder call offsets from this
		// value, so the offsets never accumulate.
		m_localPos = character.transform.localPosition;

		PlayLoop(CharaAnime.Wait); // いまいち
		while (nowTime < waitTime) {
			if (RequestingAbort ()) {
				break;
			}

			// actionTime is zero only at the start and right after an action's interval has
			// passed, so a new action is picked just then. FastTurn lasts six animation lengths,
			// GladMute four, and Wait a fixed 2 seconds.
			if (actionTime == 0f) {
				switch (UnityEngine.Random.Range (0, 3)) {
				case 0:
					actionInterval = animeManager.GetAnimeLength (CharaAnime.FastTurn) * 6f;
					PlayLoop (CharaAnime.FastTurn);
					SetCurrentStateToOrder(CharaAnime.FastTurn);
					break;
				case 1:
					actionInterval = animeManager.GetAnimeLength (CharaAnime.GladMute) * 4f;
					PlayLoop (CharaAnime.GladMute);
					SetCurrentStateToOrder(CharaAnime.GladMute);
					break;
				case 2:
					actionInterval = 2f;
					PlayLoop (CharaAnime.Wait);
					SetCurrentStateToOrder(CharaAnime.Wait);
					break;
				}
			}

			nowTime += Time.deltaTime;
			actionTime += Time.deltaTime;
			if (actionInterval < actionTime) {
				actionTime = 0f;
			}

			yield return null;
		}

		m_Decoparts.RequestLockAnimation (true);

		while ( m_Decoparts.IsAnimating() || m_Decoparts.CanExitRoom() == false) {
			yield return null;
		}

		playing = false;

		m_Decoparts.SetLight (false);
		m_Decoparts.SetSmog (false);
		m_Decoparts.OpenDoor ();
		thresholdPositions.Reverse ();
		GotoRunningLinerNoNormalize (thresholdPositions.ToArray (), false);
		yield return null;
		toDoorPositions.Reverse ();
		GotoRunningLinerNoNormalize (toDoorPositions.ToArray (), false);
		yield return null;
		GotoRunningLinerNoNormalize (m_EntryPos, false);
		yield return null;
		SetNormalizePosition ();
		m_Decoparts.CloseDoor ();
		m_Decoparts.RequestLockAnimation (false);

		switch(UnityEngine.Random.Range(0, 4))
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
	/// Keeps the shadow hidden for the whole ride; OnFinished and OnDecopartsMoving restore it. At
	/// least one landing point is needed, since Last() is called on the list.
	/// </summary>
	private IEnumerator _RigingMode()
	{
		var param = m_Param.ridingParams;
		var entryPosition = m_Param.entryPoint;
		var landingPositions = param.landingPoints;
		var runPositions = param.runPoints;

		// 影を隠す
		HideShadow();

		for (int i = 0; i < landingPositions.Count; ++i) {	
			var landingPosition = landingPositions[i];
			var basePosition = GetPosition();
			// The curve runs from the current position to the landing point, with its control
			// point at the midpoint raised by twice Character.JumpVector.
			var bezier = new Bezier2(basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);

			// The direction combines two flags: moving toward larger x faces right and toward
			// larger y faces back. It is set again after Jump1, before Jump2.
			character.Direction = (
				((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
				((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front));

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = (
				((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
				((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front));

			animeManager.Play(CharaAnime.Jump2);

			// Jump2's length sets the flight time. t/limit stops short of 1, so the position is
			// snapped to the curve's end after the loop.
			var limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			var t = 0f;
			while ( t < limit ) {
				SetPosition(bezier.GetPointAtTime(t/limit));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;
			yield return new WaitForSeconds (0.2f);
		}

		var actionCount = UnityEngine.Random.Range (param.minActionCount, param.maxActionCount);
		for (int i = 0; i < actionCount; ++i) {
			GotoRunningLinerNoNormalize (runPositions.ToArray (), false);
			yield return null;
		}

		SetLookDirection(landingPositions.Last());
		GotoWalkLinerNoNormalize (landingPositions.Last ());
		yield return null;

		var lastLandingPosition = landingPositions.Last ();
		{
			var bezier = new Bezier2(lastLandingPosition, (lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);

			// The comparisons are mirrored from the outward jumps because this jump goes from the
			// last landing point back to the entry point.
			character.Direction = (
				((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) |
				((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back));

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = (
				((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) |
				((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back));

			animeManager.Play(CharaAnime.Jump2);

			var limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			var t = 0f;
			while ( t < limit ) {
				SetPosition(bezier.GetPointAtTime(t/limit));
				t += Time.deltaTime;
				yield return null;
			}

		}
		// 補正
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;

		// Plays zero to two tumbles, each holding Tumble1 for 1 to 2 seconds before Tumble2.
		var dizzyCount = UnityEngine.Random.Range (0, 3);
		for (int i = 0; i < dizzyCount; ++i) {
			animeManager.Play (CharaAnime.Tumble1);
			WaitForSecond (UnityEngine.Random.Range (1f, 2f));
			yield return null;
			PlayAnimeAsync (CharaAnime.Tumble2);
			yield return null;
		}

		yield return null;
	}
}
