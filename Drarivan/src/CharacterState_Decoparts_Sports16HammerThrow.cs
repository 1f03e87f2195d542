/*
 * Moves one character through a hammer-throw decoration: it runs to its entry point, then either
 * throws or watches, then leaves by its exit point. The thrower registers with the hammer
 * component, turns, starts the hammer's flight and waits for a reaction animation handed back
 * through a callback. Watchers poll the same component for whether a thrower is registered and
 * whether its state has passed Landed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ハンマー投げ: 入口0の猫が回ってハンマーを投げ、他の入口の猫は観客として見守る
/// </summary>
public class CharacterState_Decoparts_Sports16HammerThrow : CharacterState_DecopartsBase
{
	// 投げる猫の進行状態(値の大小で進み具合を比べる)
	public enum TargetState {
		None = 0,
		In,
		Turn,
		Throw,
		Landed,
		Out,
	}

	public TargetState m_TargetState = TargetState.None;

	private Sports16HammerThrow m_Hammer;
	private Sports16HammerThrow.RoutineParam m_Param;
	private CharaAnime? m_Reaction;

	public CharacterState_Decoparts_Sports16HammerThrow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Sports16HammerThrow) {}

	public override void OnFinished()
	{
		// Both fields are set only once DecopartsRoutine runs, so a state that ends earlier skips
		// this cleanup. Otherwise the thrower is unregistered here even when _Thrower was cut
		// short.
		if (m_Hammer != null && m_Param != null) {
			m_Hammer.UnregisterTarget(this, m_Param.index);
			m_Hammer.Finish(m_Param.useMask);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Hammer = decoparts.GetComponent<Sports16HammerThrow>();
		m_Param = (Sports16HammerThrow.RoutineParam)param_;
		playing = true;
		GotoRunningLinerNoNormalize(m_Hammer.EntryPointList[m_Param.index]);
		yield return null;
		if (m_Param.actionType == Sports16HammerThrow.Type.TARGET1) {
			RunAsyncAndBlockedResume(_Thrower());
		}
		else {
			RunAsyncAndBlockedResume(_Audience());
		}
		yield return null;
		playing = false;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Hammer.ExitPointList[m_Param.index]);
		yield return null;
	}

	private IEnumerator _Thrower()
	{
		m_TargetState = TargetState.In;
		m_Hammer.RegisterTarget(this, m_Param.index);
		GotoRunningLinerNoNormalize(m_Hammer.InPointList);
		yield return null;

		// 回転して勢いをつける
		m_TargetState = TargetState.Turn;
		// The integer upper bound is exclusive, hence the +1. A min of 3 and a max of 5 gives 3 to
		// 5 turns.
		int turn = Random.Range(m_Hammer.m_TargetParams.m_TurnCountMin, m_Hammer.m_TargetParams.m_TurnCountMax + 1);
		for (int i = 0; i < turn && !RequestingAbort(); i++) {
			// With 5 turns, turn / 2 is 2, so turns 0 and 1 play the normal animation and turns 2
			// to 4 play the fast one.
			bool fast = i >= turn / 2;
			PlayLoopOnlyOnce(fast ? CharaAnime.HammerThrow_Front_Turn_Fast : CharaAnime.HammerThrow_Front_Turn);
			yield return null;
		}
		if (RequestingAbort()) {
			yield break;
		}

		// 投げる
		m_TargetState = TargetState.Throw;
		// Cleared first so that a reaction left over from an earlier throw does not end the wait
		// at once.
		m_Reaction = null;
		m_Hammer.StartHammerAnimation(reaction => m_Reaction = reaction);
		PlayLoop(CharaAnime.Wait);
		while (m_Reaction == null && !RequestingAbort()) {
			SetLookDirection(m_Hammer.GetHammerPosition());
			yield return null;
		}
		m_TargetState = TargetState.Landed;
		if (m_Reaction != null) {
			PlayAnimeAsync(m_Reaction.Value, 2, false);
			yield return null;
		}

		m_TargetState = TargetState.Out;
		GotoRunningLinerNoNormalize(m_Hammer.OutPointList);
		yield return null;
		m_Hammer.Resethammer();
		m_Hammer.UnregisterTarget(this, m_Param.index);
	}

	private IEnumerator _Audience()
	{
		bool checker = m_Param.actionType == Sports16HammerThrow.Type.AUDIENCE1;
		var points = checker ? m_Hammer.CheckPointList : m_Hammer.WaitPointList;
		// Back watchers map to WaitPointList counting up from AUDIENCE_BACK1. The modulo wraps the
		// index, so an offset of 3 with two points picks point 1.
		int index = checker ? 0 : (int)m_Param.actionType - (int)Sports16HammerThrow.Type.AUDIENCE_BACK1;
		GotoRunningLinerNoNormalize(points[index % points.Count]);
		yield return null;
		PlayLoop(CharaAnime.Wait);

		// 投げ終わるまで見守る。投げる猫がいなければ audienceWaitTime で帰る
		float time = 0f;
		while (!RequestingAbort()) {
			if (m_Hammer.IsTargetExist()) {
				// Reset whenever a thrower is present, so watchers leave only after
				// audienceWaitTime passes with no thrower at all.
				time = 0f;
				if (m_Hammer.IsTargetStateOver(TargetState.Landed)) {
					break;
				}
				SetLookDirection(m_Hammer.GetTargetPosition());
			}
			else if ((time += Time.deltaTime) > m_Hammer.m_TargetParams.audienceWaitTime) {
				yield break;
			}
			yield return null;
		}
		if (RequestingAbort()) {
			yield break;
		}
		SetLookDirection(m_Hammer.GetHammerPosition());
		if (checker) {
			// 落下地点を確かめに行く
			GotoRunningLinerNoNormalize(m_Hammer.GetHammerPosition());
			yield return null;
		}
		// The integer range gives 1 or 2.
		PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 3), false);
		yield return null;
	}
}
