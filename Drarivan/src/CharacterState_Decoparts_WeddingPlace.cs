/*
 * Plays one participant in a wedding held at a WeddingPlace piece. The routine param's roleType
 * picks groom, bride, priest or guest. Each role registers itself on the piece, goes to its marks
 * and then waits out each phase of the piece's m_State in turn. This class only reads m_State, so
 * every wait depends on something else changing it. The public m_Has… flags record which marks
 * this character has reached. When the state finishes or the piece moves, the role is unregistered
 * and the piece is finished with useMask.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingPlace : CharacterState_DecopartsBase
{
	private WeddingPlace m_Decoparts;

	private WeddingPlace.RoutineParam m_Param;

	/// <summary>
	/// These public progress flags are only ever set to true here, each when the character reaches
	/// the matching mark. The priest sets three of them together.
	/// </summary>
	public bool m_HasArrivedStartPoint;

	public bool m_HasArrivedTurnPoint;

	public bool m_HasArrivedMainPoint;

	public bool m_HasReadyToPlayBGM;

	public bool m_HasFinishBGM;

	public bool m_HasArrivedExitPoint;

	public bool m_HasSitDown;

	/// <summary>
	/// Becomes true when the groom or bride waited longer than m_WaitSitDownTime for the other
	/// participants and gave up.
	/// </summary>
	public bool isCanceled { get; private set; }

	public CharacterState_Decoparts_WeddingPlace(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WeddingPlace)
	{
	}

	public override void OnFinished()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		// m_Decoparts is only set once DecopartsRoutine runs, so a state that never started skips
		// all cleanup except the shadow.
		if (m_Decoparts != null)
		{
			// Frees this character's role slot on the piece so that another character can fill it.
			UnregistRoleType();
			if (m_Param != null)
			{
				m_Decoparts.Finish(m_Param.useMask);
				if (m_Param.roleType == WeddingPlace.RoleType.GROOM)
				{
					// Only the groom stops the BGM, matching the groom's routine being the one
					// that requested it.
					m_Decoparts.RequestStopBGM();
				}
			}
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (m_Decoparts != null)
		{
			UnregistRoleType();
			if (m_Param != null)
			{
				m_Decoparts.Finish(m_Param.useMask);
			}
		}
		// Unlike OnFinished, moving the piece does not stop the BGM. After cleanup, the base
		// moving routine takes over.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Groom, bride and priest each hold a single slot that is reset to null. Guests share a list
	/// and are removed by reference.
	/// </summary>
	private void UnregistRoleType()
	{
		switch (m_Param.roleType)
		{
		case WeddingPlace.RoleType.GROOM:
			m_Decoparts.m_GroomChara = null;
			break;
		case WeddingPlace.RoleType.BRIDE:
			m_Decoparts.m_BrideChara = null;
			break;
		case WeddingPlace.RoleType.PRIEST:
			m_Decoparts.m_PriestChara = null;
			break;
		case WeddingPlace.RoleType.GUEST:
			m_Decoparts.m_GuestCharas.Remove(this);
			break;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (WeddingPlace)decoparts;
		m_Param = (WeddingPlace.RoutineParam)param_;
		isCanceled = false;
		// Each role's routine is started through RunAsyncAndBlockedResume, followed by one yield.
		switch (m_Param.roleType)
		{
		case WeddingPlace.RoleType.GROOM:
			RunAsyncAndBlockedResume(_GroomMainRoutine());
			yield return null;
			break;
		case WeddingPlace.RoleType.BRIDE:
			RunAsyncAndBlockedResume(_BrideMainRoutine());
			yield return null;
			break;
		case WeddingPlace.RoleType.PRIEST:
			RunAsyncAndBlockedResume(_PRIEST());
			yield return null;
			break;
		case WeddingPlace.RoleType.GUEST:
			RunAsyncAndBlockedResume(_GUEST());
			yield return null;
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Registers as groom, runs to the start point and then waits there while the piece is in
	/// GO_TO_STARTPOINT, giving up if that takes too long. It then steps through turn point, main
	/// point, BGM phases, poses and exit, waiting on each m_State phase in order.
	/// </summary>
	private IEnumerator _GroomMainRoutine()
	{
		WeddingPlace.Groom param = m_Decoparts.m_GroomParam;
		m_Decoparts.m_GroomChara = this;
		GotoRunningLinerNoNormalize(TransPoint(param.startPoint), false);
		yield return null;
		m_HasArrivedStartPoint = true;
		isCanceled = false;
		float time = 0f;
		float oneSecAction = 0f;
		animeManager.PlayLoop(CharaAnime.Wait);
		while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
		{
			time += Time.deltaTime;
			oneSecAction += Time.deltaTime;
			// The body runs once more than one second has built up. Each time, if the bride or
			// priest is missing or fewer than 12 guests are registered, GotoFreeCatToDecoparts is
			// called. The groom also picks a random direction and refreshes the image only when it
			// changed.
			if (1f < oneSecAction)
			{
				oneSecAction = 0f;
				if (m_Decoparts.m_BrideChara == null || m_Decoparts.m_PriestChara == null || 12 > m_Decoparts.m_GuestCharas.Count)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 10);
				}
				Character.DIRECTION direction = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				if (character.Direction != direction)
				{
					animeManager.UpdateImage();
				}
			}
			// For example, with m_WaitSitDownTime at 30, the groom gives up on the first frame
			// after 30 seconds of waiting. It plays Heartbroken, runs to endPoint and ends without
			// setting any later flags.
			if (m_Decoparts.m_WaitSitDownTime < time)
			{
				isCanceled = true;
				break;
			}
			yield return null;
		}
		if (isCanceled)
		{
			SetLookDirection(TransPoint(param.endPoint));
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.endPoint), false);
			yield return null;
			yield break;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransPoint(param.turnPoint));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedTurnPoint = true;
		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
		{
			yield return null;
		}
		// Only the groom requests the BGM, right after the turn-point phase ends.
		m_Decoparts.RequestPlayBGM();
		GotoWalkLinerNoNormalize(TransPoint(param.mainPoint), null, 1.5f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedMainPoint = true;
		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
		{
			yield return null;
		}
		// Waits m_BGMTime seconds after the entering phase before reporting m_HasReadyToPlayBGM.
		yield return new WaitForSeconds(m_Decoparts.m_BGMTime);
		m_HasReadyToPlayBGM = true;
		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
		{
			yield return null;
		}
		// Looks toward the bride's character, which is read from the piece's bride slot at this
		// point.
		SetLookDirection(m_Decoparts.m_BrideChara.character.transform.localPosition);
		yield return new WaitForSeconds(1f);
		m_HasFinishBGM = true;
		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
		{
			yield return null;
		}
		// The groom stops the BGM once the PLAYING_BGM phase ends, then faces the back-down look
		// point for the poses.
		m_Decoparts.RequestStopBGM();
		SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackDownPoint));
		yield return null;
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		animeManager.PlayLoop(CharaAnime.SigPose);
		// The heart animation is requested only by the groom, during the first SigPose loop.
		m_Decoparts.RequestHeartAnimation();
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(3f);
		GotoRunningLinerNoNormalize(TransPoint(param.endPoint), false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedExitPoint = true;
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Follows the groom's steps with these differences: the bride faces the front-down point while
	/// waiting, does no random turning and makes no BGM or heart requests. After the BGM is ready,
	/// she bows toward the groom and waits 3 more seconds before reporting m_HasFinishBGM.
	/// </summary>
	private IEnumerator _BrideMainRoutine()
	{
		WeddingPlace.Bride param = m_Decoparts.m_BrideParam;
		m_Decoparts.m_BrideChara = this;
		GotoRunningLinerNoNormalize(TransPoint(param.startPoint), false);
		yield return null;
		m_HasArrivedStartPoint = true;
		isCanceled = false;
		float time = 0f;
		float oneSecAction = 0f;
		animeManager.PlayLoop(CharaAnime.Wait);
		SetLookDirection(TransPoint(m_Decoparts.m_LookTargetFrontDownPoint));
		while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
		{
			time += Time.deltaTime;
			oneSecAction += Time.deltaTime;
			// Same once-per-second check as the groom's, except that the groom slot is checked
			// instead of the bride slot.
			if (1f < oneSecAction)
			{
				oneSecAction = 0f;
				if (m_Decoparts.m_GroomChara == null || m_Decoparts.m_PriestChara == null || 12 > m_Decoparts.m_GuestCharas.Count)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 10);
				}
			}
			if (m_Decoparts.m_WaitSitDownTime < time)
			{
				isCanceled = true;
				break;
			}
			yield return null;
		}
		if (isCanceled)
		{
			SetLookDirection(TransPoint(param.endPoint));
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.endPoint), false);
			yield return null;
			yield break;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransPoint(param.turnPoint));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedTurnPoint = true;
		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransPoint(param.mainPoint), null, 1.5f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedMainPoint = true;
		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
		{
			yield return null;
		}
		yield return new WaitForSeconds(m_Decoparts.m_BGMTime);
		m_HasReadyToPlayBGM = true;
		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
		{
			yield return null;
		}
		SetLookDirection(m_Decoparts.m_GroomChara.character.transform.localPosition);
		yield return new WaitForSeconds(1f);
		PlayAnimeAsync(CharaAnime.BrideBow);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(3f);
		m_HasFinishBGM = true;
		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
		{
			yield return null;
		}
		SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackDownPoint));
		yield return null;
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		animeManager.PlayLoop(CharaAnime.SigPose);
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(3f);
		GotoRunningLinerNoNormalize(TransPoint(param.endPoint), false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		m_HasArrivedExitPoint = true;
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Registers as priest and runs through startPoint, each of thresholdPoints in order, and then
	/// mainPoint. It then waits through every ceremony phase and walks to endPoint. It has no
	/// timeout, and every wait also ends when an abort is requested.
	/// </summary>
	private IEnumerator _PRIEST()
	{
		WeddingPlace.Priest param = m_Decoparts.m_PriestParam;
		m_Decoparts.m_PriestChara = this;
		GotoRunningLinerNoNormalize(TransPoint(param.startPoint), false);
		yield return null;
		foreach (Vector3 p in param.thresholdPoints)
		{
			GotoRunningLinerNoNormalize(TransPoint(p), false);
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransPoint(param.mainPoint), false);
		yield return null;
		character.PlayLoopAnime(CharaAnime.Wait);
		m_HasArrivedStartPoint = true;
		// The priest takes no part in the BGM steps, so it reports all three flags as soon as it
		// arrives.
		m_HasReadyToPlayBGM = true;
		m_HasFinishBGM = true;
		// The waits follow the phase order. A wait for a phase that has already passed falls
		// through at once, so the priest catches up to the current phase.
		while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE && !RequestingAbort())
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransPoint(param.endPoint));
		yield return null;
	}

	/// <summary>
	/// Registers as a guest, runs to its side's start point, its row's turn point and its seat
	/// front, then sits. It waits out the phases, stands and cheers during OUT_GROOM_BRIDE, and
	/// leaves through the row's turn point.
	/// </summary>
	private IEnumerator _GUEST()
	{
		WeddingPlace.Guest param = m_Decoparts.m_GuestParam;
		m_Decoparts.m_GuestCharas.Add(this);
		int guestIndex = m_Param.guestIndex;
		// A right-side guest uses guestIndex as its seat number, and a left-side guest subtracts
		// 6. Two seats share each row. For example, a left guest with index 9 gets seat 3 in row
		// 1, and a right guest with index 4 gets seat 4 in row 2.
		int seatNumber = ((!m_Param.isRight) ? (m_Param.guestIndex - 6) : m_Param.guestIndex);
		int seatLine = seatNumber / 2;
		if (m_Param.isRight)
		{
			GotoRunningLinerNoNormalize(TransPoint(param.startPointRight), false);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.turnPointsRight[seatLine]), false);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.seatFrontRight[seatNumber]), false);
			yield return null;
		}
		else
		{
			GotoRunningLinerNoNormalize(TransPoint(param.startPointLeft), false);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.turnPointsLeft[seatLine]), false);
			yield return null;
			GotoRunningLinerNoNormalize(TransPoint(param.seatFrontLeft[seatNumber]), false);
			yield return null;
		}
		character.SetBack();
		SetLookDirectionLR(TransPoint(m_Decoparts.m_LookTargetFrontUpPoint));
		animeManager.Play(CharaAnime.Sitdown2);
		// The slide lasts as long as the Sitdown2 animation, so the movement and the animation end
		// together.
		float actionTime = animeManager.GetAnimeLength(CharaAnime.Sitdown2);
		float time = 0f;
		Vector3 fromPosition = GetPosition();
		// The sit point is indexed by guestIndex, while the seat-front and turn points use
		// seatNumber and seatLine.
		Vector3 toPosition = TransPoint(m_Decoparts.m_SitPoints[guestIndex]);
		while (time < actionTime)
		{
			time += Time.deltaTime;
			SetPosition(Vector3.Lerp(fromPosition, toPosition, time / actionTime));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit2);
		m_HasSitDown = true;
		yield return null;
		while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM && !RequestingAbort())
		{
			yield return null;
		}
		while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM && !RequestingAbort())
		{
			yield return null;
		}
		// On an abort, standing up and cheering are skipped, and the guest goes straight from its
		// seat to the turn point.
		if (!RequestingAbort())
		{
			animeManager.Play(CharaAnime.Situp);
			actionTime = animeManager.GetAnimeLength(CharaAnime.Situp);
			time = 0f;
			fromPosition = GetPosition();
			toPosition = TransPoint(m_Param.isRight ? param.seatFrontRight[seatNumber] : param.seatFrontLeft[seatNumber]);
			while (time < actionTime)
			{
				time += Time.deltaTime;
				SetPosition(Vector3.Lerp(fromPosition, toPosition, time / actionTime));
				yield return null;
			}
			character.PlayLoopAnime(CharaAnime.Wait);
			if (m_Param.isRight)
			{
				SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackUpPoint));
			}
			else
			{
				SetLookDirection(TransPoint(m_Decoparts.m_LookTargetFrontDownPoint));
			}
			while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE && !RequestingAbort())
			{
				// Random.value lies between 0 and 1, so an effect is requested on about 40% of
				// frames. It is placed at the seat front passed through RevTurn rather than
				// TransPoint. Glad plays a random 1 to 3 times.
				if (0.6f < Random.value)
				{
					m_Decoparts.RequestEffect((!m_Param.isRight) ? RevTurn(param.seatFrontLeft[seatNumber]) : RevTurn(param.seatFrontRight[seatNumber]));
				}
				PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 4));
				yield return null;
			}
		}
		// The guest's route ends at its row's turn point.
		if (m_Param.isRight)
		{
			GotoRunningLinerNoNormalize(TransPoint(param.turnPointsRight[seatLine]), false);
			yield return null;
		}
		else
		{
			GotoRunningLinerNoNormalize(TransPoint(param.turnPointsLeft[seatLine]), false);
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Param points are given in the piece's own space and are converted through the piece's
	/// TransformPoint before being used as move targets.
	/// </summary>
	private Vector3 TransPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	/// <summary>
	/// Hands the untransformed point to the piece's RevisionTurn. Here it is used only for effect
	/// positions.
	/// </summary>
	private Vector3 RevTurn(Vector3 p)
	{
		return m_Decoparts.RevisionTurn(p);
	}
}
