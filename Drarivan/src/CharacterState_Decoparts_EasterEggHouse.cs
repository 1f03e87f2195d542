/*
 * Walks the character to the house door, through it and up the stairs, then jumps to a landing
 * point and walks to a stay point, all offset from the decopart's local position. It plays a
 * random number of tap and cheer cycles there, then returns by the same route to the entry point.
 * Around each door passage, the house animation is locked and the door is opened and closed.
 * OnFinished and OnDecopartsMoving release the house only once the routine has stored it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// イースターエッグの家: ドアの前でひと息ついてから中に入り、階段を上って跳び移り、しばらく過ごして戻ってくる
/// </summary>
public class CharacterState_Decoparts_EasterEggHouse : CharacterState_DecopartsBase
{
	private EasterEggHouse m_House;
	private EasterEggHouse.RoutineParam m_Param;
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_EasterEggHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_EasterEggHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Finish runs only after DecopartsRoutine has set both fields.
		if (m_House != null && m_Param != null)
		{
			m_House.Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Before the routine starts, defaultPosition is still Vector3.zero.
		SetPosition(defaultPosition);
		if (m_House != null)
		{
			m_House.ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (EasterEggHouse.RoutineParam)param_;
		m_House = (EasterEggHouse)decoparts;
		defaultPosition = GetPosition();
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 thresholdPosition = basePosition + m_Param.thresholdPoint;
		Vector3 stayPosition = basePosition + m_Param.stayPoint;
		Vector3[] stairs = m_House.getStairsPos();
		Vector3 jumpPosition = m_House.getJumpPosition();
		Vector3 landingPosition = m_House.getLandingPosition();

		// ドアの前でいったん止まる
		character.SetBack();
		SetDirection();
		PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, thresholdPosition, m_Param.thresholdPointReachTime);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(1f);
		yield return null;

		// The lock stays on until the door has closed behind the character, and the door opens
		// only once any running house animation has ended.
		m_House.RequestLockAnimation(true);
		while (m_House.IsAnimating())
		{
			yield return null;
		}
		m_House.OpenDoor();
		GotoWalkLinerNoNormalize(stairs);
		yield return null;
		GotoWalkLinerNoNormalize(jumpPosition);
		yield return null;
		m_House.CloseDoor();
		m_House.RequestLockAnimation(false);

		SetLookDirection(landingPosition);
		PlayJumpMotionAsync(landingPosition, m_Param.jumpSpeed, m_Param.jumpHeight);
		yield return null;
		PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, stayPosition, m_Param.stayPointReachTime);
		yield return null;

		// ふみふみ / うろうろ
		playing = true;
		character.SetFront();
		m_House.PlayTapAnimation();
		// The int overload excludes the maximum, so min 2 and max 5 give 2 to 4 cycles. An abort
		// request ends the loop early.
		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
		{
			m_House.PlayAnimation();
			// Returns 0 or 1, an even choice between the two animations.
			PlayAnimeAsync(Random.Range(0, 2) == 0 ? CharaAnime.GladMute : CharaAnime.Sing);
			yield return null;
			WaitForSecondWithRequestingAbort(m_Param.stayAnimTime);
			yield return null;
		}

		m_House.RequestLockAnimation(true);
		// Leaving waits for both an idle house and CanExitRoom.
		while (m_House.IsAnimating() || !m_House.CanExitRoom())
		{
			yield return null;
		}
		playing = false;

		PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, landingPosition, m_Param.stayPointReachTime);
		yield return null;
		SetLookDirection(jumpPosition);
		PlayJumpMotionAsync(jumpPosition, m_Param.jumpSpeed, m_Param.jumpHeight);
		yield return null;

		m_House.OpenDoor();
		// Reverses the array in place, so the same stair points are walked in the opposite order.
		System.Array.Reverse(stairs);
		GotoWalkLinerNoNormalize(stairs);
		yield return null;
		GotoWalkLinerNoNormalize(thresholdPosition);
		yield return null;
		m_House.CloseDoor();
		m_House.RequestLockAnimation(false);

		GotoWalkLinerNoNormalize(entryPosition);
		yield return null;
	}
}
