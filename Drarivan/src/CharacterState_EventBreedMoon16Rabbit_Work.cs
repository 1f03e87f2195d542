/*
 * Keeps a cat pounding rice cakes at the rabbit ornament while breeding is in progress. The
 * constructor resolves the manager, ObjectManager and ornament from the param GameObject. It
 * registers a completion check and a moving check only for reward states LEVEL1–LEVEL3. Routine
 * runs to the ornament and then loops forever: it returns to the entry point and idles one to two
 * seconds, and pounds through _KineAction when the ornament's next action after WAIT is KINE. Only
 * the interrupts end this, by cheering and quitting or by dropping out or restarting through Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Work state for the moon rabbit event object: while the breeding runs, the character pounds rice
/// cakes (Kine) beside the rabbits and waits at the entry point in turn.
/// </summary>
public class CharacterState_EventBreedMoon16Rabbit_Work : CharacterStateBase
{
	Moon16Rabbit		m_Decoparts		= null;
	EventBreedManager	m_EventBreed	= null;
	ObjectManager		m_ObjManager	= null;

	public CharacterState_EventBreedMoon16Rabbit_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.EventBreedMoon16Rabbit_Work, CharacterStateType.Work)
	{
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null) {
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<Moon16Rabbit>();
		}
		Moon16RabbitEventUtil.STATE state = Moon16RabbitEventUtil.GetRewardState();
		// Outside LEVEL1–LEVEL3 no interrupt is registered, so neither handler below ever runs for
		// this state.
		if (state == Moon16RabbitEventUtil.STATE.LEVEL1 || state == Moon16RabbitEventUtil.STATE.LEVEL2 || state == Moon16RabbitEventUtil.STATE.LEVEL3) {
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null) {
			m_Decoparts.Finish();
		}
	}

	/// <summary>
	/// 育成が終わった (LEVEL2, LEVEL3 以外).
	/// </summary>
	bool IsRoutineCompleted()
	{
		Moon16RabbitEventUtil.STATE state = Moon16RabbitEventUtil.GetRewardState();
		// LEVEL1 counts as finished too: LEVEL1 or LEVEL4 gives true, LEVEL2 or LEVEL3 false.
		return state != Moon16RabbitEventUtil.STATE.LEVEL2 && state != Moon16RabbitEventUtil.STATE.LEVEL3;
	}

	IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null;
	}

	bool IsDecopartsMoving()
	{
		// A missing ObjectManager never counts as moving.
		return m_ObjManager != null && !m_ObjManager.IsFixed();
	}

	/// <summary>
	/// 配置転換に掴まれた: LEVEL1 ならその場で抜け、それ以外は入り口から Init でやり直す.
	/// </summary>
	IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// At LEVEL1 the ornament is not reset; the cat stays where it was grabbed, snapped to a
		// normalised position, with its use time stamped before quitting.
		if (Moon16RabbitEventUtil.GetRewardState() == Moon16RabbitEventUtil.STATE.LEVEL1) {
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		// Above LEVEL1 the ornament is reset and the cat waits at the entry point before Init
		// restarts Work with the manager's GameObject.
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		ChangeState(CharacterState.EventBreedMoon16Rabbit_Init, m_EventBreed.gameObject);
		yield return null;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;

		// Never ends by itself; only the interrupts leave this loop.
		while (true) {
			// Every cycle begins by going back to the entry point, so a pounding round always
			// starts from there.
			GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Wait, false);
			WaitForSecondWithRequestingAbort(Random.Range(1f, 2f));
			yield return null;

			// Any other result skips pounding, so the cycle is just another walk to the entry and
			// idle.
			if (m_Decoparts.GetNextAction(Moon16Rabbit.ACTION_TYPE.WAIT) == Moon16Rabbit.ACTION_TYPE.KINE) {
				RunAsyncAndBlockedResume(_KineAction(), null);
				yield return null;
			}
		}
	}

	/// <summary>
	/// 餅つき: walks the action points, pounds for the action time with the rabbits, then walks back.
	/// </summary>
	IEnumerator _KineAction()
	{
		Moon16Rabbit.ActionParam p = m_Decoparts.GetActionParam(Moon16Rabbit.ACTION_TYPE.KINE);
		for (int i = 0; i < p.actionPointList.Count; i++) {
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(p.actionPointList[i]), false);
			yield return null;
		}
		SetLookDirectionLR(m_Decoparts);
		m_Decoparts.AnimePlay();
		animeManager.PlayLoop(CharaAnime.Kine);
		WaitForSecondWithRequestingAbort(Random.Range(p.minActionTime, p.maxActionTime));
		yield return null;
		m_Decoparts.AnimeReset();
		// The cheer plays after the rabbits' animation is reset and before the walk back.
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		// The walk back begins on the last point, where the cat already stands, and ends on the
		// first.
		for (int i = p.actionPointList.Count - 1; i >= 0; i--) {
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(p.actionPointList[i]), false);
			yield return null;
		}
	}

	void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s), null);
	}

	IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts down by frame time; a value of zero or less returns at once, and an abort request
		// ends the wait early.
		while (s > 0.0f) {
			s -= Time.deltaTime;
			if (RequestingAbort()) {
				yield break;
			}
			yield return null;
		}
	}
}
