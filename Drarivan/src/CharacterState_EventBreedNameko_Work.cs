/*
 * Keeps a cat acting with Nameko-kun and Pero at the nameko object while breeding is in progress.
 * The constructor resolves the manager, ObjectManager and object from the param GameObject. It
 * registers a completion check and a moving check only for reward states LEVEL1–LEVEL3. Routine
 * runs to the object and its entry point, then loops forever: a WAIT action first, then the action
 * the object draws after the previous one. _Action picks the cat's and partners' point lists and
 * animations for the type, places the partners, walks the cat out and back, and resets them
 * afterwards. Only the interrupts end the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Work state for the nameko event object: while the breeding runs, the character waits with
/// Nameko-kun and Pero, then sits, dances or visits the house with them in an order drawn by the object.
/// </summary>
public class CharacterState_EventBreedNameko_Work : CharacterStateBase
{
	NamekoEventReward	m_Decoparts		= null;
	EventBreedManager	m_EventBreed	= null;
	ObjectManager		m_ObjManager	= null;

	public CharacterState_EventBreedNameko_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.EventBreedNameko_Work, CharacterStateType.Work)
	{
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if (m_EventBreed != null) {
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<NamekoEventReward>();
		}
		NamekoEventUtil.STATE state = NamekoEventUtil.GetRewardState();
		// Outside LEVEL1–LEVEL3 neither interrupt is registered, so the handlers below never run
		// for this state.
		if (state == NamekoEventUtil.STATE.LEVEL1 || state == NamekoEventUtil.STATE.LEVEL2 || state == NamekoEventUtil.STATE.LEVEL3) {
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
		NamekoEventUtil.STATE state = NamekoEventUtil.GetRewardState();
		// LEVEL1 counts as finished as well: LEVEL1 or LEVEL4 gives true, LEVEL2 or LEVEL3 false.
		return state != NamekoEventUtil.STATE.LEVEL2 && state != NamekoEventUtil.STATE.LEVEL3;
	}

	IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// The object is reset before the cat is put back at the entry point to cheer and quit.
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
		// At LEVEL1 the object is not reset; the cat quits where it was grabbed, snapped to a
		// normalised position, with its use time stamped.
		if (NamekoEventUtil.GetRewardState() == NamekoEventUtil.STATE.LEVEL1) {
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		// Above LEVEL1 the object is reset and the cat waits at the entry point before Init
		// restarts Work with the manager's GameObject.
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		ChangeState(CharacterState.EventBreedNameko_Init, m_EventBreed.gameObject);
		yield return null;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
		yield return null;

		// Never ends by itself; only the interrupts leave this loop.
		NamekoEventReward.ACTION_TYPE action = NamekoEventReward.ACTION_TYPE.WAIT;
		while (true) {
			// Each cycle waits once before the drawn action, and the draw is fed the previous
			// drawn action, starting from WAIT.
			RunAsyncAndBlockedResume(_Action(NamekoEventReward.ACTION_TYPE.WAIT), null);
			yield return null;
			action = m_Decoparts.GetNextAction(action);
			RunAsyncAndBlockedResume(_Action(action), null);
			yield return null;
		}
	}

	/// <summary>
	/// The cat walks its points for the action while Nameko-kun and Pero take theirs, stays for the
	/// action time, walks back, and the two return to waiting.
	/// </summary>
	IEnumerator _Action(NamekoEventReward.ACTION_TYPE type)
	{
		NamekoEventReward d = m_Decoparts;
		// The WAIT lists and animations are the defaults; the branches below replace them for SIT,
		// DANCE and HOUSE.
		List<Vector3> cat = d.m_CatPos.WaitPointList, nameko = d.m_NamekoPos.m_WaitPointList, pero = d.m_PeroPos.m_WaitPointList;
		CollaborationCharacter.AnimeType partnerAnime = CollaborationCharacter.AnimeType.WAIT;
		CharaAnime catAnime = CharaAnime.Wait;
		// Used only for WAIT; any other type redraws the time from its ActionParam below.
		float time = Random.Range(1f, 2f);
		if (type == NamekoEventReward.ACTION_TYPE.SIT) {
			cat = d.m_CatPos.SitPointList; nameko = d.m_NamekoPos.m_SitPointList; pero = d.m_PeroPos.m_SitPointList;
			partnerAnime = CollaborationCharacter.AnimeType.SIT; catAnime = CharaAnime.Sit;
		} else if (type == NamekoEventReward.ACTION_TYPE.DANCE) {
			cat = d.m_CatPos.DancePointList; nameko = d.m_NamekoPos.m_DancePointList; pero = d.m_PeroPos.m_DancePointList;
			partnerAnime = CollaborationCharacter.AnimeType.DANCE; catAnime = CharaAnime.Dance;
		} else if (type == NamekoEventReward.ACTION_TYPE.HOUSE) {
			cat = d.m_CatPos.HousePointList; nameko = d.m_NamekoPos.m_HousePointList; pero = d.m_PeroPos.m_HousePointList;
			// HOUSE changes the partners' animation but keeps the cat on its Wait loop.
			partnerAnime = CollaborationCharacter.AnimeType.HOUSE;
		}
		if (type != NamekoEventReward.ACTION_TYPE.WAIT) {
			NamekoEventReward.ActionParam p = d.GetActionParam(type);
			time = Random.Range(p.minActionTime, p.maxActionTime);
		}
		_SetPartner(d.m_NamekoKun, nameko, partnerAnime);
		_SetPartner(d.m_Pero, pero, partnerAnime);

		for (int i = 0; i < cat.Count; i++) {
			GotoRunningLinerNoNormalize(cat[i], false);
			yield return null;
		}
		SetLookDirectionLR(d);
		animeManager.PlayLoop(catAnime);
		WaitForSecondWithRequestingAbort(time);
		yield return null;
		// The walk back starts one short of the end because the cat already stands on the last
		// point: with 3 points it goes to 1 and then 0, and with 1 or 0 points it does not move.
		for (int i = cat.Count - 2; i >= 0; i--) {
			GotoRunningLinerNoNormalize(cat[i], false);
			yield return null;
		}
		// After WAIT the partners keep their wait placement; other actions reset the object and
		// set Nameko-kun back to WAIT.
		if (type != NamekoEventReward.ACTION_TYPE.WAIT) {
			d.ObjectReset();
			d.NamekokunPlay(NamekoEventReward.ACTION_TYPE.WAIT);
			d.PeroPlay();
		}
	}

	/// <summary>
	/// Puts Nameko-kun or Pero on the first of its points (mirrored when the object is turned) with the action's animation.
	/// </summary>
	void _SetPartner(NamekoEventReward.NamekoCharacter partner, List<Vector3> points, CollaborationCharacter.AnimeType anime)
	{
		// An empty list leaves the partner where it is, but its animation is still set and it is
		// still activated.
		if (points.Count > 0) {
			Vector3 p = points[0];
			// Turning mirrors the x coordinate: a point (2, 0, 1) becomes (-2, 0, 1) in the
			// partner's local space.
			partner.transform.localPosition = m_Decoparts.IsTurned() ? new Vector3(-p.x, p.y, p.z) : p;
		}
		partner.character.SetAnimeType(anime);
		partner.game.SetActive(true);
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
