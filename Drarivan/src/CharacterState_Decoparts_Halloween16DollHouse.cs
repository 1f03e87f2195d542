/*
 * Drives a character through one of three scripted visits to a Halloween doll house: a
 * rocking-chair sit, a bed nap or a table meal. DecopartsRoutine casts the parameter, stores the
 * decoration, parameter and slot index in fields, faces the character, and then hands one of three
 * action coroutines to RunAsyncAndBlockedResume. Each action coroutine walks in through the entry
 * point for its index, plays its scene, drives the matching decoration animation, and leaves
 * through the exit point for that index. ResetAnimation puts back whatever the current index may
 * have changed. OnFinished and OnDecopartsMoving both call it, so an interrupted visit does not
 * leave the chair rocking, the bed animating or the lamp on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Halloween16DollHouse : CharacterState_DecopartsBase 
{
	public CharacterState_Decoparts_Halloween16DollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) 
		: base(chara, anime, CharacterState.Decoparts_Halloween16DollHouse)
	{

	}

	/// <summary>
	/// Restores the shadow hidden while seated, undoes any index-specific animation, then ends the
	/// decoration's session with the parameter's useMask. The null checks cover a state that ends
	/// before DecopartsRoutine has filled the fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if(m_Decoparts != null)
		{
			ResetAnimation();
		}
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// Before the base move routine runs, resets the shadow and the slot animations, and sets the
	/// decoration's scale to one and its rotation to zero.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(m_Decoparts != null)
		{
			ResetAnimation();
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Index 0 is the rocking chair, which also tilts the character, so the character's rotation is
	/// zeroed as well. Index 1 is the bed, whose lamp is switched off. Every other index is treated
	/// as a table seat.
	/// </summary>
	void ResetAnimation()
	{
		if(m_Index == 0)
		{
			character.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
			m_Decoparts.StopAnimeRockingChair();
		}
		else if(m_Index == 1)
		{
			m_Decoparts.StopAnimeBed();
			m_Decoparts.DisableLamp();
		}
		else
		{
			m_Decoparts.StopAnimeTable();
		}
	}

	/// <summary>
	/// The index chosen here also selects EntryPointList and ExitPointList entries and the
	/// ResetAnimation branch, so it must match the action type.
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Decoparts = (Halloween16DollHouse)decoparts;
		m_Param = (Halloween16DollHouse.RoutineParam)param_;
		m_Index = m_Param.index;

		// A turned house gets the BackRight facing; otherwise the character faces Back.
		if(m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		character.SetBack ();
		yield return null;

		switch(m_Param.actionType)
		{
		case Halloween16DollHouse.ACTION_TYPE.ROCKINGCHAIR:
			RunAsyncAndBlockedResume(_RockingChairAction());
			break;
		case Halloween16DollHouse.ACTION_TYPE.SLEEPBED:
			RunAsyncAndBlockedResume(_SleepBedAction());
			yield return null;
			break;
		case Halloween16DollHouse.ACTION_TYPE.TABLE1:
		case Halloween16DollHouse.ACTION_TYPE.TABLE2:
		case Halloween16DollHouse.ACTION_TYPE.TABLE3:
			RunAsyncAndBlockedResume(_EatAction());
			yield return null;
			break;
		// An unlisted action type plays nothing and the routine ends.
		default:
			break;
		}
	}

	/// <summary>
	/// The entry and the route points are each reached with a run step, then a yield.
	/// SitPointList[0] is the stand point beside the chair and SitPointList[1] is the seat.
	/// </summary>
	IEnumerator _RockingChairAction()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;

		foreach(Vector3 p in m_Decoparts.m_RockingChairParam.RoutePointList)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}

		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.SitPointList[0]);
		yield return null;

		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		HideShadow();
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_RockingChairParam.SitPointList[1]);
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Sit2, m_Decoparts.m_RockingChairParam.SitPointList[1]);
		yield return null;
		PlayLoop(CharaAnime.Sit2);

		WaitAsync(1.0f);
		yield return null;

		// Rocks ten times. Every pass restarts the chair animation and mirrors it by tilting the
		// character around the z axis until the chair stops.
		for(int loopCountIndex = 0; loopCountIndex < 10; loopCountIndex++)
		{
			float nowTime = 0.0f;
			m_Decoparts.StartAnimeRockingChair();
			while(m_Decoparts.IsAnimatingRockingChair())
			{
				nowTime += Time.deltaTime;
				// Uses the angle of the first time threshold that nowTime has not reached yet. For
				// example, with times {0.5, 1.0} and angles {5, -5}, the tilt is 5 at 0.3 s and -5
				// at 0.7 s. After 1.0 s nothing matches, so the last tilt stays until the reset
				// below. The angle is negated when the house is turned.
				for(int animationIndex = 0; animationIndex < m_Decoparts.m_RockingChairParam.m_AnimationTimes.Count ; animationIndex++)
				{
					if(nowTime < m_Decoparts.m_RockingChairParam.m_AnimationTimes[animationIndex])
					{
						float angle = m_Decoparts.m_RockingChairParam.m_AnimationAngles[animationIndex];
						angle = m_Decoparts.IsTurned() ? angle * -1 : angle;
						character.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle));
						break;
					}
				}

				yield return null;
			}

			// Levels the character between swings, so each pass starts upright.
			character.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
			yield return null;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Decoparts.m_RockingChairParam.SitPointList[0], 0.4f);
		yield return null;

		PlayAnimeAsync(CharaAnime.GladMute2,3);
		yield return null;

		m_Decoparts.StartAnimeBooks();
		PlayLoop(CharaAnime.Wait);
		WaitAsync(0.5f);
		yield return null;

		PlayAnimeAsync(CharaAnime.Surprise);
		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.SitPointList[0]);
		yield return null;

		// The first two exit points are run to normally. The window is then enabled while running
		// to every middle point, and the last point is reached with a jump. With five points, the
		// character runs to 0 and 1, the window turns on, the character runs to 2 and 3, the
		// window turns off, and the character jumps to 4. The list needs at least three points.
		int exitRoutePointIndex = 0;
		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;

		m_Decoparts.EnableWindow();
		while(exitRoutePointIndex < m_Decoparts.m_RockingChairParam.ExitRoutePointList.Count - 1)
		{
			GotoRunningLinerNoNormalize(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
			yield return null;
		}
		m_Decoparts.DisableWindow();

		SetLookDirection(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex]);
		PlayJumpMotionAsync(m_Decoparts.m_RockingChairParam.ExitRoutePointList[exitRoutePointIndex++]);
		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;

		PlayAnimeAsync(CharaAnime.FarmCare,1);
		yield return null;
	}

	/// <summary>
	/// The nap uses SleepPointList[0..2] as stand, edge and lying points. The lamp is lit from the
	/// start of the sleep loop until the character stands up again.
	/// </summary>
	IEnumerator _SleepBedAction()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;

		foreach(Vector3 p in m_Decoparts.m_SleepBedParam.RoutePointList)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}

		GotoRunningLinerNoNormalize(m_Decoparts.m_SleepBedParam.SleepPointList[0]);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		HideShadow();

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_SleepBedParam.SleepPointList[1]);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);

		PlayAnimeAndMoveAsync(CharaAnime.SleepChairBegin, m_Decoparts.m_SleepBedParam.SleepPointList[2]);
		yield return null;

		m_Decoparts.EnableLamp();
		PlayLoop(CharaAnime.Sleeping);
		WaitAsync(3.0f);
		yield return null;

		m_Decoparts.StartAnimeBed();
		WaitAsync(10.0f);
		yield return null;

		m_Decoparts.StopAnimeBed();
		WaitAsync(3.0f);
		yield return null;

		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.SleepChairEnd, m_Decoparts.m_SleepBedParam.SleepPointList[1]);
		yield return null;

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Decoparts.m_SleepBedParam.SleepPointList[0]);
		yield return null;
		m_Decoparts.DisableLamp();

		PlayAnimeAsync(CharaAnime.FarmCare,2);
		yield return null;

		// Runs back along the entry route in reverse order, from the last route point to the
		// first.
		for(int index = 0; index < m_Decoparts.m_SleepBedParam.RoutePointList.Count; index++)
		{
			GotoRunningLinerNoNormalize(m_Decoparts.m_SleepBedParam.RoutePointList[m_Decoparts.m_SleepBedParam.RoutePointList.Count - index - 1]);
			yield return null;
		}

		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;

		yield return null;
	}

	/// <summary>
	/// Table slots start at index 2, so index 2 uses m_EatParamList[0], index 3 uses [1], and so
	/// on.
	/// </summary>
	IEnumerator _EatAction()
	{
		int eatIndex = m_Index - 2;

		GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index]);
		yield return null;

		for(int index = 0; index < m_Decoparts.m_EatParamList[eatIndex].RoutePointList.Count; index++)
		{
			// The final route point is the seat, so the character sits down on it instead of
			// running to it.
			if(index == m_Decoparts.m_EatParamList[eatIndex].RoutePointList.Count - 1)
			{
				SetLookDirection(m_Decoparts.RIGHT_DOWN);
				PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.m_EatParamList[eatIndex].RoutePointList[index]);
				yield return null;
				SetLookDirection(m_Decoparts.LEFT_DOWN);
			}
			else
			{
				GotoRunningLinerNoNormalize(m_Decoparts.m_EatParamList[eatIndex].RoutePointList[index]);
				yield return null;
			}
		}

		// Fidgets at random until the table animation starts. Iterations 0 to 4 each pick, with
		// even odds, a shake or a one-second sit. Iteration 5 starts the table animation, and the
		// check after it ends the loop as soon as IsAnimatingTable reports true.
		for(int index = 0; index < 10; index++)
		{
			if(index == 5){
				m_Decoparts.StartAnimeTable();
			}

			if(m_Decoparts.IsAnimatingTable())
			{
				break;
			}
			else if(UnityEngine.Random.Range(0, 100) < 50)
			{
				PlayAnimeAsync(CharaAnime.SitShake,2);
				yield return null;
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
				WaitAsync(1.0f);
				yield return null;
			}
		}
		if(m_Decoparts.IsAnimatingTable())
		{
			WaitAsync(1.0f);
			yield return null;

			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;

			// Reversing the route and starting at index 2 skips the seat and the point before it.
			// For a route A..E, reversed as E,D,C,B,A, the character jumps to C and then continues
			// to B and A.
			var route = new List<Vector3>(m_Decoparts.m_EatParamList[eatIndex].RoutePointList);
			route.Reverse();
			for(int index = 2; index < route.Count; index++)
			{
				if(index == 2)
				{
					SetLookDirection(m_Decoparts.RIGHT_UP);
					PlayJumpMotionAsync(route[index]);
					yield return null;
				}
				else
				{
					// Only on TABLE1, and with a one-in-two chance, the character tumbles toward
					// the point and then crawls to the next one. The extra index++ consumes that
					// next point, so the loop does not visit it twice.
					if(m_Param.actionType == Halloween16DollHouse.ACTION_TYPE.TABLE1 && UnityEngine.Random.Range(0, 100) < 50)
					{
						SetLookDirection(route[index]);
						m_TumbleToPoint = route[index];
						PlayAnimeAndMoveAsync(CharaAnime.Tumble1,_GetTumbleToPosition,Vector3.zero,iTween.EaseType.easeOutCubic, 1.5f);
						yield return null;

						PlayLoop(CharaAnime.TumbleNow);
						WaitAsync(0.5f);
						yield return null;

						index++;
						if(index < route.Count)
						{
							GotoCrawalLinerNoNomalize(route[index]);
							yield return null;
						}
					}
					else
					{
						GotoRunningLinerNoNormalize(route[index]);
						yield return null;
					}
				}
			}
		}
		else
		{
			var route = new List<Vector3>(m_Decoparts.m_EatParamList[eatIndex].RoutePointList);
			route.Reverse();
			for(int index = 2; index < route.Count; index++)
			{
				if(index == 2)
				{
					SetLookDirection(m_Decoparts.RIGHT_UP);
					PlayJumpMotionAsync(route[index]);
					yield return null;
				}
				else
				{
					GotoRunningLinerNoNormalize(route[index]);
					yield return null;
				}
			}
		}
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Index]);
		yield return null;

		// Stops the table animation once the character is back at the exit.
		m_Decoparts.StopAnimeTable();
	}
	
	Halloween16DollHouse m_Decoparts;
	Halloween16DollHouse.RoutineParam m_Param;
	int m_Index;
	Vector3 m_TumbleToPoint;
	/// <summary>
	/// Passed as a position callback to the tumble move, so the tween reads the target stored in
	/// m_TumbleToPoint just before the call.
	/// </summary>
	Vector3 _GetTumbleToPosition()
	{
		return m_TumbleToPoint;
	}
}
