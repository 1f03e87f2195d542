/*
 * Runs one character through a spiral water slide as a small state machine held in m_NowState.
 * DecopartsRoutine passes the current state's coroutine to RunAsyncAndBlockedResume and dispatches
 * again until a state sets ABORT; the character then jumps to the exit point. The path goes to the
 * landing point, climbs to top points 3, 2 and 1, waits briefly at the top, slides and then
 * reacts, with each step setting the next state at its end. catIndex comes from the slide when the
 * routine starts, offsets this rider's slide track and finishing spot, and is handed back in
 * OnFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_WaterSlideSpiral : CharacterState_DecopartsBase
{
	private SpiralSlide.RoutineParam m_RoutineParam;

	private SpiralSlide m_Decoparts;

	private SpiralSlide.MoveState m_NowState;

	public bool m_Exit;

	public bool m_GoReversePath;

	public bool m_ReverseSuccess;

	/// <summary>
	/// Slot taken from getCatIndex; it is copied into m_RoutineParam.index, where _Sliding and
	/// _Finish read it, and released by SetNotUsingIndex.
	/// </summary>
	private int catIndex;

	public CharacterState_Decoparts_WaterSlideSpiral(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WaterSlideSpiral)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		SetRotate(0f);
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
			m_Decoparts.SetNotUsingIndex(catIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		if (m_Decoparts != null)
		{
			// Clears every slot in use before the decoration moves, and the shadow is shown again
			// because _Sliding hides it.
			m_Decoparts.SetResetIsUsingIndex();
		}
		animeManager.SetActiveShadow(flag: true);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (SpiralSlide)decoparts;
		m_RoutineParam = (SpiralSlide.RoutineParam)param_;
		m_NowState = SpiralSlide.MoveState.GO_LANDING_POINT;
		catIndex = m_Decoparts.getCatIndex();
		m_RoutineParam.index = catIndex;
		while (true)
		{
			switch (m_NowState)
			{
			case SpiralSlide.MoveState.GO_LANDING_POINT:
				RunAsyncAndBlockedResume(_GoLandingPoint());
				yield return null;
				break;
			case SpiralSlide.MoveState.WAIT_LANDING_POINT:
				RunAsyncAndBlockedResume(_WaitLandingPoint());
				yield return null;
				break;
			case SpiralSlide.MoveState.GO_TOP_POINT_3:
				RunAsyncAndBlockedResume(_GoTopPoint3());
				yield return null;
				break;
			case SpiralSlide.MoveState.WAIT_TOP_POINT_3:
				RunAsyncAndBlockedResume(_WaitTopPoint3());
				yield return null;
				break;
			case SpiralSlide.MoveState.GO_TOP_POINT_2:
				RunAsyncAndBlockedResume(_GoTopPoint2());
				yield return null;
				break;
			case SpiralSlide.MoveState.WAIT_TOP_POINT_2:
				RunAsyncAndBlockedResume(_WaitTopPoint2());
				yield return null;
				break;
			case SpiralSlide.MoveState.GO_TOP_POINT_1:
				RunAsyncAndBlockedResume(_GoTopPoint1());
				yield return null;
				break;
			case SpiralSlide.MoveState.WAIT_TOP_POINT_1:
				RunAsyncAndBlockedResume(_WaitTopPoint1());
				yield return null;
				break;
			case SpiralSlide.MoveState.FINISH:
				RunAsyncAndBlockedResume(_Finish());
				yield return null;
				break;
			case SpiralSlide.MoveState.SLIDING:
				RunAsyncAndBlockedResume(_Sliding());
				yield return null;
				break;
			default:
				Debug.Log("@@@ In default.");
				yield return null;
				break;
			}
			// Only _Finish sets ABORT, so the loop keeps dispatching states until a ride has fully
			// finished.
			if (m_NowState == SpiralSlide.MoveState.ABORT)
			{
				break;
			}
		}
		PlayJumpMotionAsync(m_RoutineParam.exitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	private IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray(), disableTapReaction: false, 1f, isRippleEnable: false);
		yield return null;
		// The landing, top 3 and top 2 steps go straight to the next climb; their wait states only
		// forward to the same next state.
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	private IEnumerator _WaitLandingPoint()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	private IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray(), disableTapReaction: false, 1f, isRippleEnable: false);
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _WaitTopPoint3()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray(), disableTapReaction: false, 1f, isRippleEnable: false);
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _WaitTopPoint2()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray(), disableTapReaction: false, 1f, isRippleEnable: false);
		yield return null;
		m_NowState = SpiralSlide.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}

	/// <summary>
	/// Waits about 0.1 seconds at the top; a separate timer rolls a random facing whenever it
	/// passes 1 second and redraws only when the direction changed.
	/// </summary>
	private IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float waitTime = 0f;
		float direction = 0f;
		while (waitTime < 0.1f)
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;
			if (1f < direction)
			{
				Character.DIRECTION beforeDirection = character.Direction;
				direction = 0f;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		m_NowState = SpiralSlide.MoveState.SLIDING;
		yield return null;
	}

	/// <summary>
	/// Slides along each route point with the Sit2 pose and the shadow hidden, dropping a ripple at
	/// every point and three big ripples at end points.
	/// </summary>
	private IEnumerator _Sliding()
	{
		HideShadow();
		int count = 0;
		foreach (SpiralSlide.Route slidingPoint in m_RoutineParam.slidingPoints)
		{
			Vector3 position = GetPosition();
			// Each slot follows its own track; for example, index 2 shifts every point by twice
			// baseOffset.
			Vector3 toPosition = slidingPoint.p + m_Decoparts.baseOffset * m_RoutineParam.index;
			float rotate = ((!m_Decoparts.IsTurned()) ? slidingPoint.charaRotate : (0f - slidingPoint.charaRotate));
			// Faces left when the target lies to the left, unless reverseLR flips it.
			character.SetLeftOrRight(position.x > toPosition.x ^ slidingPoint.reverseLR);
			character.SetFrontOrBack(slidingPoint.isFront);
			count++;
			// Duration is the 2D distance over slideSpeed, ignoring z; for example, a distance of
			// 3 at slideSpeed 6 takes 0.5 seconds.
			PlayAnimeAndTransformAsync(CharaAnime.Sit2, toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), rotate, ((Vector2)(toPosition - position)).magnitude / slidingPoint.slideSpeed);
			m_Decoparts.CreateParticle(m_Decoparts.ripple, toPosition);
			if (slidingPoint.end)
			{
				// Vector3.left is (-1, 0, 0), so the three big ripples sit one unit left of, at
				// and one unit right of the target.
				m_Decoparts.CreateParticle(m_Decoparts.bigRipple, toPosition + Vector3.left);
				m_Decoparts.CreateParticle(m_Decoparts.bigRipple, toPosition);
				m_Decoparts.CreateParticle(m_Decoparts.bigRipple, toPosition - Vector3.left);
			}
			yield return null;
		}
		m_NowState = SpiralSlide.MoveState.FINISH;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		Vector3 currentPos = GetPosition();
		// The resting spot spreads out by slot; for example, index 2 offsets by (0.4, -0.2,
		// -0.03).
		Vector3 charaOffset = new Vector3(0.2f, -0.1f, -0.015f) * m_RoutineParam.index;
		SetPosition(currentPos + charaOffset);
		yield return null;
		// A coin flip picks either three glad animations, each with a ripple, or FarmCare.
		switch (Random.Range(0, 2))
		{
		case 0:
			for (int i = 0; i < 3; i++)
			{
				m_Decoparts.CreateParticle(m_Decoparts.ripple, currentPos + charaOffset);
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		}
		m_NowState = SpiralSlide.MoveState.ABORT;
		yield return null;
	}
}
