/*
 * Runs a character's free visit to the Ryugufish event reward decoration. DecopartsRoutine finds
 * the EventBreedManager on the decoparts object, takes its ObjectManager and RyugufishEventReward,
 * runs to the decoration and waits, then asks the reward for up to five actions. Sit, sing and
 * dance each walk decoration-local points converted by TransformPoint and end at the entry point,
 * and a short wait follows every action. An abort request stops the loop and cuts the timed waits
 * short.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedRyugufish_Free : CharacterState_DecopartsBase
{
	private RyugufishEventReward m_Decoparts;

	private EventBreedManager m_EventBreed;

	private ObjectManager m_ObjManager;

	private bool m_IsWaitAction;

	private RyugufishEventReward.ACTION_TYPE m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;

	private RyugufishEventReward.ACTION_TYPE m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;

	public CharacterState_EventBreedRyugufish_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRyugufish_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// This method has no yield, so RestoreShadow and Finish run as soon as it is called,
		// before the base enumerator it returns starts.
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_IsWaitAction = false;
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<RyugufishEventReward>();
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;
		m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
		m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
		RunAsyncAndBlockedResume(_WaitAction());
		yield return null;
		// nowLoopindex is compared before it is incremented, so passes run for 0 through 4, at
		// most five actions, and an abort is checked before each pass.
		int maxLoopIndex = 5;
		int nowLoopindex = 0;
		while (!RequestingAbort() && nowLoopindex++ < maxLoopIndex)
		{
			m_PreActionType = m_NowActionType;
			m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
			// Types other than SIT, SING and DANCE start no action, but the wait after the switch
			// still runs.
			switch (m_NowActionType)
			{
			case RyugufishEventReward.ACTION_TYPE.SIT:
				RunAsyncAndBlockedResume(_GuestSitAction());
				break;
			case RyugufishEventReward.ACTION_TYPE.SING:
				RunAsyncAndBlockedResume(_GuestSingAction());
				break;
			case RyugufishEventReward.ACTION_TYPE.DANCE:
				RunAsyncAndBlockedResume(_GuestDanceAction());
				break;
			}
			yield return null;
			m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
			m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
			RunAsyncAndBlockedResume(_WaitAction());
			yield return null;
		}
	}

	private IEnumerator _GuestSitAction()
	{
		RyugufishEventReward.ActionParam actionParam = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SIT);
		// The list needs at least three entries: point 2 is where the sit-down movement ends and
		// point 1 is where stand-up returns.
		Vector3 p = TransformPoint(actionParam.actionPointList[0]);
		Vector3 p2 = TransformPoint(actionParam.actionPointList[1]);
		Vector3 p3 = TransformPoint(actionParam.actionPointList[2]);
		GotoRunningLinerNoNormalize(p, false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(p2, false, 1f, false);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, p3, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// Sit length is drawn between the parameter's min and max times and ends early on abort.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(actionParam.minActionTime, actionParam.maxActionTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, p2, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		GotoRunningLinerNoNormalize(p, false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1f, false);
		yield return null;
	}

	private IEnumerator _GuestSingAction()
	{
		RyugufishEventReward.ActionParam actionParam = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SING);
		Vector3 p = TransformPoint(actionParam.actionPointList[0]);
		GotoRunningLinerNoNormalize(p, false, 1f, false);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		float nowTime = 0f;
		float endTime = UnityEngine.Random.Range(actionParam.minActionTime, actionParam.maxActionTime);
		// Time advances by one Sing animation length per play, not by frame time. An endTime of 5
		// with a length of 2 plays at 0, 2 and 4, three times in all; an endTime at or below zero
		// plays nothing.
		while (nowTime < endTime)
		{
			nowTime += animeManager.GetAnimeLength(CharaAnime.Sing);
			CatVoice();
			PlayAnimeAsync(CharaAnime.Sing);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1f, false);
		yield return null;
	}

	private IEnumerator _GuestDanceAction()
	{
		RyugufishEventReward.ActionParam actionParam = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.DANCE);
		Vector3 p = TransformPoint(actionParam.actionPointList[0]);
		Vector3 p2 = TransformPoint(actionParam.actionPointList[1]);
		GotoRunningLinerNoNormalize(p, false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(p2, false, 1f, false);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayLoop(CharaAnime.Wait);
		WaitAsync(1f, true);
		yield return null;
		// The six hip dances alternate facing: LEFT_DOWN for i of 0, 2 and 4, and RIGHT_UP for 1,
		// 3 and 5.
		for (int i = 0; i < 6; i++)
		{
			SetLookDirection((i % 2 != 0) ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);
			PlayAnimeAsync(CharaAnime.HipDance, 2);
			yield return null;
		}
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;
		GotoRunningLinerNoNormalize(p, false, 1f, false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false, 1f, false);
		yield return null;
	}

	private IEnumerator _WaitAction()
	{
		// Unlike the action routes, this run normalizes the position at the entry point, and the
		// one-second idle ends early on abort.
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), disableTapReaction: false, normalizePosition: true);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	private Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// An s at or below zero returns without yielding, and an abort request ends the countdown
		// early.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
	}

	private void CatVoice()
	{
		// randomValue is 0..79, giving voice 1 21 values, voices 2 and 3 20 each, and voice 4 19.
		int randomValue = UnityEngine.Random.Range(0, 80);
		if (randomValue <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (randomValue <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (randomValue <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
