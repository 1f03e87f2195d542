/*
 * Drives a character through one use of a Cat17Spintoy decoration shared by up to two characters.
 * DecopartsRoutine registers two callbacks with the toy, one that sets m_IsNextActionRequest and
 * one that clears m_IsActionEnable. It then waits for a partner and runs the jump, run or sleep
 * routine. In each routine the character at index 0 starts the rotating bar, and the character
 * reacts until the toy turns action off, then plays FarmCare and leaves by its exit point. Jump
 * and run speeds are scaled by m_BaseRotateTime / m_RotateTime.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class CharacterState_Decoparts_Cat17Spintoy : CharacterState_DecopartsBase
{
	private Cat17Spintoy m_Decoparts;

	private Cat17Spintoy.RoutineParam m_Param;

	/// <summary>
	/// Set by the toy's first callback; the jump and run loops clear it and perform one action for
	/// each request.
	/// </summary>
	private bool m_IsNextActionRequest;

	/// <summary>
	/// Cleared by the toy's second callback, which ends the action loops; each routine sets it true
	/// again before its loop.
	/// </summary>
	private bool m_IsActionEnable = true;

	/// <summary>
	/// Number of registered characters that _WaitPartner waits for.
	/// </summary>
	private static int MAX_COUNT = 2;

	public CharacterState_Decoparts_Cat17Spintoy(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Cat17Spintoy)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Unregister and Finish only run once DecopartsRoutine has set both fields.
		if (m_Decoparts && m_Param != null)
		{
			m_Decoparts.UnregistRotateBar(this);
			m_Decoparts.Finish(m_Param.usemask);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// Only the index 0 character starts the bar, so only that character stops and resets
			// it here.
			if (m_Param.index == 0)
			{
				m_Decoparts.StopRotateBar();
				m_Decoparts.ResetRotateBar();
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (Cat17Spintoy.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<Cat17Spintoy>();
		m_Decoparts.RegistRotateBar(this, delegate
		{
			m_IsNextActionRequest = true;
		}, delegate
		{
			m_IsActionEnable = false;
		});
		RunAsyncAndBlockedResume(_WaitPartner());
		yield return null;
		// With no partner after the wait, a lone character switches to sleeping half the time.
		if (m_Decoparts.GetRegistedCount() == 1 && UnityEngine.Random.value < 0.5f)
		{
			m_Param.action = Cat17Spintoy.ActionParam.SLEEP;
		}
		switch (m_Param.action)
		{
		case Cat17Spintoy.ActionParam.JUMP:
			RunAsyncAndBlockedResume(_JumpRoutine());
			break;
		case Cat17Spintoy.ActionParam.RUN:
			RunAsyncAndBlockedResume(_RunningRoutine());
			break;
		case Cat17Spintoy.ActionParam.SLEEP:
			RunAsyncAndBlockedResume(_SleepRoutine());
			break;
		}
		yield return null;
	}

	private IEnumerator _JumpRoutine()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ActionPointList[m_Param.index]);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// The flags are reset here so that requests raised earlier are ignored, and the loop below
		// runs until the toy clears m_IsActionEnable.
		m_IsNextActionRequest = false;
		m_IsActionEnable = true;
		if (m_Param.index == 0)
		{
			// The int overload of Random.Range excludes its maximum, so the value passed is a
			// whole number from 10 to 14.
			m_Decoparts.StartRotateBar(UnityEngine.Random.Range(10, 15));
		}
		while (m_IsActionEnable)
		{
			if (m_IsNextActionRequest)
			{
				m_IsNextActionRequest = false;
				// A random delay of 0 to 0.1 seconds comes before each jump.
				WaitAsync(UnityEngine.Random.Range(0f, 0.1f));
				yield return null;
				// Jump speed grows as the rotate time shrinks: with m_BaseRotateTime 2 and
				// m_RotateTime 1, the speed is doubled.
				float moveSpeed = m_Decoparts.m_MoveSpeed * (m_Decoparts.m_BaseRotateTime / m_Decoparts.m_RotateTime);
				PlayJumpMotionAsync(m_Decoparts.ActionPointList[m_Param.index], moveSpeed, m_Decoparts.m_JumpHeight);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index]);
		yield return null;
	}

	private IEnumerator _RunningRoutine()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ActionPointList[m_Param.index]);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		m_IsNextActionRequest = false;
		m_IsActionEnable = true;
		if (m_Param.index == 0)
		{
			m_Decoparts.StartRotateBar(UnityEngine.Random.Range(10, 15));
		}
		// Index 0 uses m_RunInSpeed and any other index uses m_RunOutSpeed, both scaled in the
		// same way as the jump speed.
		float runSpeed = ((m_Param.index != 0) ? m_Decoparts.m_RunOutSpeed : m_Decoparts.m_RunInSpeed);
		runSpeed *= m_Decoparts.m_BaseRotateTime / m_Decoparts.m_RotateTime;
		while (m_IsActionEnable)
		{
			if (m_IsNextActionRequest)
			{
				m_IsNextActionRequest = false;
				// Each request runs the whole point list for this index once, converting each
				// local point with TransformPoint.
				foreach (Vector3 p in m_Decoparts.m_RunningParams[m_Param.index].pointList)
				{
					GotoRunningLinerNoNormalize(TransformPoint(p), false, runSpeed);
					yield return null;
				}
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index]);
		yield return null;
	}

	private IEnumerator _SleepRoutine()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ActionPointList[m_Param.index]);
		yield return null;
		// Snaps to the action point with z set to 0.
		SetPosition(new Vector3(m_Decoparts.ActionPointList[m_Param.index].x, m_Decoparts.ActionPointList[m_Param.index].y, 0f));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		m_IsNextActionRequest = false;
		m_IsActionEnable = true;
		if (m_Param.index == 0)
		{
			m_Decoparts.StartRotateBar(UnityEngine.Random.Range(10, 15));
		}
		PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sleeping);
		yield return null;
		// Sleeps without reacting to requests until the toy clears m_IsActionEnable.
		while (m_IsActionEnable)
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index]);
		yield return null;
	}

	private IEnumerator _WaitPartner()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionInterval = 0f;
		float limitSec = 10f;
		// Waits until two characters are registered, an abort is requested, or the 10 second limit
		// runs out.
		while (m_Decoparts.GetRegistedCount() != MAX_COUNT && !RequestingAbort() && !(0f >= limitSec))
		{
			actionInterval -= Time.deltaTime;
			limitSec -= Time.deltaTime;
			// actionInterval starts at 0, so the first frame already acts; after that it acts
			// every 2 seconds.
			if (actionInterval < 0f)
			{
				// When no character is heading to the toy, a free cat is sent to it. Otherwise
				// limitSec is cut by half the negative overshoot; an interval of -0.02, for
				// example, takes 0.01 seconds off the limit.
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					base.character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					limitSec += actionInterval * 0.5f;
				}
				Character.DIRECTION beforeDirection = base.character.Direction;
				// Picks a random left/right and front/back facing; the image is refreshed only
				// when this changes the direction.
				base.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				base.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionInterval = 2f;
				if (base.character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
	}
}
