/*
 * Moves one character along a slide decoration that several characters share, each under a cat
 * index from the decoration. DecopartsRoutine loops over MoveState, and each step's coroutine
 * moves the character and then writes the next state. The route runs landing point, top points 3,
 * 2 and 1, a short wait, the slide, and a finishing animation. ABORT then ends the loop and sends
 * the character to the exit point. The index offsets the slide path and the final pose, and
 * OnFinished hands it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_MultipleSlide : CharacterState_DecopartsBase
{
	MultipleSlide.RoutineParam m_RoutineParam;
	MultipleSlide m_Decoparts;
	MultipleSlide.MoveState m_NowState;
	public bool m_Exit;
	public bool m_GoReversePath;
	public bool m_ReverseSuccess;
	int catIndex;
	public CharacterState_Decoparts_MultipleSlide(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_MultipleSlide) { }

	/// <summary>
	/// Undoes the slide pose and releases the mask and index slot whether the routine finished or
	/// was cut short.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		SetRotate(0f);
		if (m_Decoparts != null && m_RoutineParam != null)
		{
			m_Decoparts.Finish(m_RoutineParam.useMask);
			m_Decoparts.SetNotUsingIndex(catIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		if (m_Decoparts != null && m_RoutineParam != null)
		{
			// Clears the decoration's index bookkeeping and turns the shadow back on before the
			// base moving handling runs.
			m_Decoparts.SetResetIsUsingIndex();
		}
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (MultipleSlide)decoparts;
		m_RoutineParam = (MultipleSlide.RoutineParam)param_;
		m_NowState = MultipleSlide.MoveState.GO_LANDING_POINT;
		catIndex = m_Decoparts.getCatIndex();
		m_RoutineParam.index = catIndex;
		while (true)
		{
			switch (m_NowState)
			{
				case MultipleSlide.MoveState.GO_LANDING_POINT:
					RunAsyncAndBlockedResume(_GoLandingPoint());
					yield return null;
					break;
				case MultipleSlide.MoveState.WAIT_LANDING_POINT:
					RunAsyncAndBlockedResume(_WaitLandingPoint());
					yield return null;
					break;
				case MultipleSlide.MoveState.GO_TOP_POINT_3:
					RunAsyncAndBlockedResume(_GoTopPoint3());
					yield return null;
					break;
				case MultipleSlide.MoveState.WAIT_TOP_POINT_3:
					RunAsyncAndBlockedResume(_WaitTopPoint3());
					yield return null;
					break;
				case MultipleSlide.MoveState.GO_TOP_POINT_2:
					RunAsyncAndBlockedResume(_GoTopPoint2());
					yield return null;
					break;
				case MultipleSlide.MoveState.WAIT_TOP_POINT_2:
					RunAsyncAndBlockedResume(_WaitTopPoint2());
					yield return null;
					break;
				case MultipleSlide.MoveState.GO_TOP_POINT_1:
					RunAsyncAndBlockedResume(_GoTopPoint1());
					yield return null;
					break;
				case MultipleSlide.MoveState.WAIT_TOP_POINT_1:
					RunAsyncAndBlockedResume(_WaitTopPoint1());
					yield return null;
					break;
				case MultipleSlide.MoveState.FINISH:
					RunAsyncAndBlockedResume(_Finish());
					yield return null;
					break;
				case MultipleSlide.MoveState.SLIDING:
					RunAsyncAndBlockedResume(_Sliding());
					yield return null;
					break;
				// A state without a case only logs and yields, leaving m_NowState unchanged, so
				// the loop repeats it.
				default:
					Debug.Log("@@@ In default.");
					yield return null;
					break;
			}
			// Checked after each step, so ABORT set by _Finish stops the loop before the switch
			// runs again.
			if (m_NowState == MultipleSlide.MoveState.ABORT)
			{
				break;
			}
		}
		GotoRunningLinerNoNormalize(m_RoutineParam.exitPoint, false);
		yield return null;
	}

	IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray(), false);
		yield return null;
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	/// <summary>
	/// The WAIT_LANDING_POINT, WAIT_TOP_POINT_3 and WAIT_TOP_POINT_2 steps only forward to the next
	/// GO state, and the GO steps themselves jump past them.
	/// </summary>
	IEnumerator _WaitLandingPoint()
	{
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray(), false);
		yield return null;
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	IEnumerator _WaitTopPoint3()
	{
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray(), false);
		yield return null;
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	IEnumerator _WaitTopPoint2()
	{
		m_NowState = MultipleSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray(), false);
		yield return null;
		m_NowState = MultipleSlide.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}

	IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);
		float waitTime = 0.0f;
		float direction = 0.0f;
		// Holds the character at the top for 0.1 seconds of frame time. The random turn fires only
		// if the direction counter passes 1 within that span.
		while (waitTime < 0.1f)
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;
			if (direction > 1.0f)
			{
				var beforeDirection = character.Direction;
				direction = 0.0f;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		m_NowState = MultipleSlide.MoveState.SLIDING;
		yield return null;
	}

	IEnumerator _Sliding()
	{
		HideShadow();
		foreach (var route in m_RoutineParam.slidingPoints)
		{
			var fromPosition = GetPosition();
			// Each cat index shifts every path point by baseOffset, so index 2 adds twice
			// baseOffset. The rotation is mirrored when the decoration is turned.
			var toPosition = route.p + (m_Decoparts.baseOffset * m_RoutineParam.index);
			var charaRotate = (m_Decoparts.IsTurned() ? (-route.charaRotate) : route.charaRotate);
			var leftOrRight = fromPosition.x > toPosition.x;
			var isFront = route.isFront;

			var beforeDirection = character.Direction;
			// The flag is true when the target lies at smaller x, and reverseLR inverts it.
			character.SetLeftOrRight(leftOrRight ^ route.reverseLR);
			character.SetFrontOrBack(isFront);
			var currentDirection = character.Direction;
			if (currentDirection != beforeDirection)
			{
				animeManager.UpdateImage();
			}

			// The duration is the x-y distance divided by slideSpeed, ignoring z, so a 3-unit leg
			// at speed 1.5 gives 2. The sit-down offset goes through RevisionTurn so it follows
			// the decoration's turn.
			PlayAnimeAndTransformAsync(CharaAnime.Sit2, toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate, (((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed));
			yield return null;
		}
		m_NowState = MultipleSlide.MoveState.FINISH;
		yield return null;
	}

	IEnumerator _Finish()
	{
		var currentPos = GetPosition();
		// Fans characters out at the bottom by index: index 2 moves by (0.4, -0.4, -0.03), while
		// index 0 stays put.
		var charaOffset = new Vector3(0.2f, -0.2f, -0.015f) * m_RoutineParam.index;
		SetPosition(currentPos + charaOffset);
		yield return null;
		// The integer Random.Range(0, 2) yields 0 or 1, picking Glad or FarmCare with equal odds.
		switch (Random.Range(0, 2))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;
		}
		m_NowState = MultipleSlide.MoveState.ABORT;
		yield return null;
	}
}
