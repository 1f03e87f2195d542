/*
 * Takes a character through one stage performance. It claims a performer slot and enters through
 * the first-floor door to a wait point, waiting there until StartPerformance hands it a
 * performance. It then goes on stage, plays that performance's action lists and leaves.
 * m_PerformerState records the current phase, and _Aborted combines the base abort request with
 * m_IsPerformanceAbort. OnFinished releases the slot and sets QuitState. If no slot is free, the
 * character switches to the GotoDecoparts state instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 2周年ステージの演者: 入場して待機位置で待ち、演目が始まったら舞台に上がって演じ、退場する
/// </summary>
public class CharacterState_Decoparts_SecondannivStagePerfomer : CharacterState_DecopartsBase
{
	// 状態(ビットフラグ)
	public enum aq {
		/// <summary>
		/// Each value is one bit, but this class assigns only one of them at a time.
		/// </summary>
		Entry = 1 << 0,
		ToWaitPoint = 1 << 1,
		Wait = 1 << 2,
		InRoute = 1 << 3,
		Action = 1 << 4,
		Exit = 1 << 5,
	}

	public aq m_PerformerState = aq.Entry;
	public bool m_IsPerformanceAbort = false;
	public bool QuitState { get; private set; }

	private StageSecondanniv stage;
	private StageSecondanniv.Performer performer;
	private StageSecondanniv.Performance performance;

	public CharacterState_Decoparts_SecondannivStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SecondannivStagePerfomer) {}

	public override void OnFinished()
	{
		QuitState = true;
		if (stage != null && performer != null) {
			stage.ReleasePerformer(performer);
			// Clearing the reference stops a repeated OnFinished from releasing the same slot
			// twice.
			performer = null;
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (stage != null) {
			stage.StopStageBGM();
		}
		return base.OnDecopartsMoving();
	}

	public void StartPerformance(StageSecondanniv.Performance performance_)
	{
		// Setting this ends the wait loop in DecopartsRoutine; while it stays null the performer
		// keeps waiting.
		performance = performance_;
	}

	private bool _Aborted()
	{
		return RequestingAbort() || m_IsPerformanceAbort;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		stage = (StageSecondanniv)decoparts;
		performer = stage.AssignPerformer(character, this);
		if (performer == null) {
			// 演者の枠がないので観客として参加し直す
			QuitState = true;
			ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null));
			yield return null;
			yield break;
		}
		playing = true;

		// 入場
		m_PerformerState = aq.Entry;
		stage.OpenFirstFloorDoor();
		GotoRunningLinerNoNormalize(TransformPoint(stage.m_PerformerDefines.EntryPoint), false);
		yield return null;
		m_PerformerState = aq.ToWaitPoint;
		GotoRunningLinerNoNormalize(stage.GetPerformerToWaitPoint().ToArray(), false);
		yield return null;
		GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false);
		yield return null;
		stage.CloseFirstFloorDoor();

		// 演目の開始を待つ
		m_PerformerState = aq.Wait;
		SetLookDirection(stage.GetVisitorCenter());
		PlayLoop(CharaAnime.Wait);
		// Leaves either when a performance arrives or on abort; after an abort the stage part is
		// skipped and the character goes straight to the exit.
		while (performance == null && !_Aborted()) {
			yield return null;
		}

		if (!_Aborted()) {
			// 舞台へ
			m_PerformerState = aq.InRoute;
			stage.OpenSecondFloorDoor();
			GotoRunningLinerNoNormalize(TransformPoint(stage.m_PerformerDefines.InRoute), false);
			yield return null;
			// Start points are indexed by performer slot; with isMirror, a point (1.5, 0, 2)
			// becomes (-1.5, 0, 2).
			Vector3 start = performance.startPoint[performer.index];
			if (performance.isMirror) {
				start.x = -start.x;
			}
			GotoRunningLinerNoNormalize(TransformPoint(start), false);
			yield return null;
			stage.IsPerformerEntering = false;
			SetLookDirection(stage.GetVisitorCenter());
			bool visitorIsLeft = Character.IsLeft(character.Direction);

			// 演技
			m_PerformerState = aq.Action;
			// Only the performer in slot 0 drives the shared music, screens and lights, so each
			// starts once per performance.
			if (performer.index == 0) {
				stage.PlayStageBGM();
				stage.OnMainScreen(performance.mainScreenGenre);
				stage.OnSubscreen();
				stage.OnWindowLight();
			}
			bool isSinger = stage.IsSinger(performer);
			// Example: loopActionLoopCount 2 gives first, loop, loop, last; singers use the singer
			// lists, and null lists are skipped.
			var lists = new List<List<StageSecondanniv.PerformerAction>>();
			lists.Add(isSinger ? performance.singerFirstActions : performance.firstActions);
			for (int i = 0; i < performance.loopActionLoopCount; i++) {
				lists.Add(isSinger ? performance.singerLoopActions : performance.loopActions);
			}
			lists.Add(isSinger ? performance.singerLastActions : performance.lastActions);
			foreach (var actions in lists) {
				if (actions == null) {
					continue;
				}
				foreach (var action in actions) {
					// Each true term flips the facing: visitorIsLeft true, action.left true and
					// isMirror false give false.
					character.SetLeftOrRight(visitorIsLeft ^ action.left ^ performance.isMirror);
					// A loopCount of 0 or less still plays once. After an abort, the remaining
					// actions only set their facing and play nothing.
					for (int loop = Mathf.Max(1, action.loopCount); loop > 0 && !_Aborted(); --loop) {
						PlayLoopOnlyOnce(action.anime);
						yield return null;
					}
				}
			}
			if (performer.index == 0) {
				stage.StopStageBGM();
				stage.OffMainScreen();
				stage.OffSubscreen();
			}
		}

		// 退場
		m_PerformerState = aq.Exit;
		// On abort, the whole stage performance is cancelled and its music stopped before the
		// angry or heartbroken reaction.
		if (_Aborted()) {
			stage._AbortPerformance();
			stage.StopStageBGM();
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		else {
			PlayAnimeAsync(CharaAnime.GladMute, 2 + performer.index, false);
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(stage.m_PerformerDefines.OutRoute), false);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(stage.m_PerformerDefines.ToOutPoint), false);
		yield return null;
		// The last leg uses a different call from the running legs before it.
		GotoRunningOrWalkNoNormalizeIfAbort(TransformPoint(stage.m_PerformerDefines.LastPoint));
		yield return null;
		playing = false;
	}
}
