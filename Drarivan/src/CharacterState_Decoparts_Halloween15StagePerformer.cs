/*
 * Runs one performer at the Halloween stage. It registers a slot and idles at its wait point until
 * the stage calls StartPerformance or nobody comes. After that it walks in and stands by until the
 * stage reports everyone ready, and the curtain closes and reopens. It then plays the
 * performance's action lists: the first list, the loop list performance.loopCount times and the
 * last list. The stage and other performers steer it through public fields and methods
 * (AbortPerformance, NotifyLeave, Encore), and these are checked every frame. The stage reads
 * PerformerState. An encore repeats the whole wait and perform cycle, and OnFinished returns the
 * slot.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_Halloween15StagePerformer : CharacterState_DecopartsBase
{

	// ステージ管理
	Halloween15Stage stage;

	// 開始パラメーター
	Halloween15Stage.RoutineParam param;

	// パフォーマー情報
	Halloween15Stage.Performer performer;

	// パフォーマンス
	Halloween15Stage.Performance performance;

	// パフォーマンス中断
	public bool AbortPerformance = false;

	// 去り間際
	Character leaveChara = null;

	// アンコール
	bool encore = false;

	// マイクスタンド
	GameObject micstand = null;

	// 状態
	public enum an {
		/// <summary>
		/// The values are distinct bits, but the code assigns PerformerState one value at a time.
		/// </summary>
		Wait = 1 << 0,
		StartPerformance = 1 << 1,
		StandBy = 1 << 2,
		NowPerformance = 1 << 3,
		EndPerformance = 1 << 4,
		Move = 1 << 5,
		Abort = 1 << 6,
	}
	public an PerformerState { get; private set; }

	public CharacterState_Decoparts_Halloween15StagePerformer(
		Character chara, CharacterAnimeManager anime, object param,
		bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween15StagePerformer)
	{}

	/// <summary>
	/// Moving the decoration stops the show: it silences the music, turns the lights off, reopens
	/// the curtain, hides this performer's mic stand and plays an upset reaction before the base
	/// handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		if (stage != null) {
			stage.StopStageBGM();
			stage.SetLight(false, null);
			RunAsyncAndBlockedResume(stage.OpenCurtain(), null);
			yield return null;
		}

		_InactiveMicstand();
		PlayAngryOrHeartBrokenAnimeAsync();

		yield return null;
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	public override void OnFinished()
	{
		QuitState = true;

		// The stage is null if the routine never started, so no slot needs releasing.
		if (stage != null) {
			_Release();
		}

		base.OnFinished();
	}

	// パフォーマンスを開始する
	public void StartPerformance(Halloween15Stage.Performance performance)
	{
		this.performance = performance;
		// Setting any state other than Wait ends the waiting loop in _Wait, because that loop only
		// turns Move back into Wait.
		PerformerState = an.StartPerformance;
	}

	// どこかへ去る
	public void NotifyLeave(CharacterState_Decoparts_Halloween15StagePerformer target)
	{
		leaveChara = target.character;
	}

	// quit状態
	public bool QuitState { get; private set; }
	/// <summary>
	/// Leaves for another decoration once the stage reports it full for this performer, unless an
	/// abort is already requested.
	/// </summary>
	void _CheckFull()
	{
		if (!stage.FullPerformer(performer)) {
			return;
		}

		// コンサートが満員で入って来たので去る
		if (!RequestingAbort()) {
			ChangeState(CharacterState.GotoDecoparts,
			            new CharacterState_GotoDecoparts.Param(objManager));
			QuitCurrentState();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		stage = (Halloween15Stage)decoparts;
		param = (Halloween15Stage.RoutineParam)param_;

		PerformerState = an.Wait;

		// パフォーマーとして登録
		performer = stage.AssignPerformer(character, this);
		if (performer == null) {
			// 舞台員
			if (!RequestingAbort()) {
				// ステージが満員なら去る
				ChangeState(CharacterState.GotoDecoparts,
				            new CharacterState_GotoDecoparts.Param(objManager));
				yield return null;
			}

			// キャラ終了
			QuitCurrentState();
			yield return null;
		}

		// Each pass waits, performs, walks the repeat route back to the wait point if an encore
		// was requested, and rechecks fullness. _Performance clears encore at its start, so Encore
		// must be called during a performance to make the cycle repeat.
		while(true)
		{
			// パフォーマーのアニメを始める
			RunAsyncAndBlockedResume(_Wait(), null);
			yield return null;

			// ステージ状態に応じた動きを開始する
			RunAsyncAndBlockedResume(_Performance(), null);
			yield return null;

			// パフォーマンスのリピートを待つ
			if (encore) {
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute), false);
				yield return null;
				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false);
				yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}

			_CheckFull();
			yield return null;

			if (!encore || RequestingAbort()) {
				break;
			}
		}
	}

	public void Encore()
	{
		encore = true;
	}

	IEnumerator _Performance()
	{
		// パフォーマンス初期化
		encore = false;

		// パフォーマーの入場口へ
		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false);
		yield return null;

		// パフォーマンス用の配置へ移動する
		var performerIndex = performer.index;
		// The performer's slot index picks both its start point and its end point in the
		// formation.
		GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false);
		yield return null;

		// 観客席を向く
		SetLookDirection(stage.GetVisitorCenter());

		// 立ち上がり直前まで座る
		var visitorIsLeft = Character.IsLeft(character.Direction);
		PlayLoop(CharaAnime.Wait);
		PerformerState = an.StandBy;

		// パフォーマー入場口中を切る
		stage.EntryPerformer = false;

		// マイクスタンドを設置する
		_ActiveMicstand();

		// 立ち上がり作業はステージが用意するので待たれる
		while (!stage.IsAllStandby() &&
		       !RequestingAbort() &&
		       leaveChara == null &&
		       !AbortPerformance) {
			yield return null;
		}
		yield return null;
		RunAsyncAndBlockedResume(stage.CloseCurtain(), null);
		yield return null;
		WaitAsync( 1 );
		yield return null;
		RunAsyncAndBlockedResume(stage.OpenCurtain(), null);
		yield return null;

		// パフォーマンス開始
		var isSinger = stage.IsSinger(performer);
		var actionIndex = 0;
		// loopCount starts at -1 and rises each time a list ends. For performance.loopCount = 2
		// the order is: the first list, then the loop list at counts 0 and 1, then the last list
		// at count 2, and the show ends at count 3.
		var loopCount = -1;
		var actions = isSinger ? performance.singerFirstActions : performance.firstActions;

		// ステージBGM
		stage.PlayStageBGM();

		// パフォーマンス開始
		PerformerState = an.NowPerformance;
		while (true)
		{
			// Only an external abort request notifies the stage. Every stop path sets
			// AbortPerformance, so later checks treat it as aborted.
			if (leaveChara != null || AbortPerformance || RequestingAbort()) {
				if (RequestingAbort()) {
					stage.NotifyLeave(this);
				}

				stage.StopStageBGM();

				// パフォーマンス中断
				AbortPerformance = true;
				if (leaveChara != null) {
					// 誰か訪問者が帰る
					PlayLoop(CharaAnime.Heartbroken2);
					var time = 0f;
					// Stays heartbroken and keeps facing the leaving character for up to 5
					// seconds, or until an abort is requested.
					while (time < 5f && !RequestingAbort()) {
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}

				_InactiveMicstand();

				// 退出
				if (RequestingAbort()) {
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
					yield return null;
				} else {
					// The repeat count grows with the slot index, so performers finish their
					// reactions at staggered times.
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);
					yield return null;

					foreach (var p in TransformPoint(stage.perfomerOutRoute)) {
						SetLookDirection(p);
						PlayLoop(CharaAnime.HeartbrokenWalk);
						// The time is the planar distance (z dropped) divided by walk speed, so
						// each route leg moves at walking pace.
						var time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
						MoveLinearAsyncWithTime(p, time);
						yield return null;
					}
				}

				QuitCurrentState();
				yield return null;

				break;
			}

			var action = actions[actionIndex];
			character.SetLeftOrRight(visitorIsLeft ^ action.left);

			// A loopCount below 1 still plays the action once.
			for (var loop = Mathf.Max(1, action.loopCount); loop > 0; -- loop) {
				if (RequestingAbort() || leaveChara != null || AbortPerformance) {
					break;
				}

				stage.SetLight(true, performance);
				PlayLoopOnlyOnce(action.anime);
				yield return null;
			}

			if (++ actionIndex == actions.Count) {
				// リピート
				++ loopCount;
				actionIndex = 0;

				if (loopCount < performance.loopCount) {
					actions = isSinger ? performance.singerLoopActions : performance.loopActions;
				} else if (loopCount == performance.loopCount) {
					actions = isSinger ? performance.singerLastActions : performance.lastActions;
				} else {
					stage.StopStageBGM();
					stage.SetLight(false, null);

					// パフォーマンス終了
					PerformerState = an.EndPerformance;

					PlayAnimeAsync(CharaAnime.Wait, false);
					yield return null;
					_InactiveMicstand();

					// With an audience the performer waits politely; otherwise it looks at another
					// performer and cheers.
					if (stage.GetVisitors() > 0) {
						// 観客がいる場合は行儀良く
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);
						yield return null;
					} else {
						// 誰もいないので他のパフォーマンスを見る
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
						yield return null;
					}

					// 上手に戻る
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);
					yield return null;

					// 演奏終了位置に移動
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]), false);
					yield return null;

					// With an encore pending the final animation is skipped, because
					// DecopartsRoutine walks the repeat route next.
					if (!encore) {
						// アンコールがなければ演奏終了のアニメを流す
						if (stage.GetVisitors() > 0) {
							if (Random.Range(0, 100) < 50) {
								PlayAnimeAsync(CharaAnime.FarmCare, false);
								yield return null;
							} else {
								PlayAnimeAsync(CharaAnime.Glad, 3, false);
								yield return null;
							}
						}
					}

					break;
				}
			}

			yield return null;
		}

		PerformerState = an.EndPerformance;
	}

	IEnumerator _Wait()
	{
		// とりあえず待ち
		PerformerState = an.Wait;

		SetLookDirection(stage.GetVisitorCenter());
		animeManager.PlayLoop(CharaAnime.Wait, false);

		var actionInterval = 5f;
		var actionTimer = 0f;
		var waitLimit = 30f;
		// The loop continues while the state is still Wait and either 30 seconds remain or the
		// stage has visitors. Move is set only for this frame, so an external StartPerformance is
		// not overwritten at the check below.
		while (!RequestingAbort() && PerformerState == an.Wait && (waitLimit > 0 || stage.ExistVisitor())) {
			var dt = Time.deltaTime;
			actionTimer += dt;
			waitLimit -= dt;

			PerformerState = an.Move;

			// Every 5 seconds a surprise animation plays. Subtracting the interval keeps the
			// leftover time instead of resetting the timer.
			if (actionTimer > actionInterval) {
				PlayAnimeAsync(CharaAnime.SurpriseMute, false);
				yield return null;

				PlayLoop(CharaAnime.Wait);

				actionTimer -= actionInterval;
			}

			var waitPoint = stage.GetPerformerWaitPoint(performer);
			// The performer walks back when it is more than 0.1 units (0.01 squared) from its
			// assigned wait point.
			if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f) {
				GotoWalkLiner(waitPoint);
				yield return null;

				PlayLoop(CharaAnime.Wait);
			}

			if (PerformerState == an.Move) {
				PerformerState = an.Wait;
			}

			_CheckFull();
			SetLookDirection(stage.GetVisitorCenter());
			yield return null;
		}

		// Gives up if an abort was requested or 30 seconds passed with no visitor. The slot is
		// released before the goodbye animation plays.
		if (RequestingAbort() || (waitLimit < 0 && !stage.ExistVisitor())) {
			// 中止命令が行われた
			PerformerState = an.Abort;
			_Release();

			if (RequestingAbort()) {
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			} else {
				// 観客が居ないので帰る
				PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
				yield return null;
			}

			QuitCurrentState();
			yield return null;
		}
	}

	void _Release()
	{
		if (performer != null && stage != null) {
			stage.ReleasePerformer(performer);
		}
	}

	// マイクスタンドを立てる
	void _ActiveMicstand()
	{
		micstand = stage.SetActiveMicstand(performer);
	}

	// マイクスタンドを隠す
	void _InactiveMicstand()
	{
		// After the first call clears micstand, repeated calls do nothing.
		if (micstand == null) {
			return;
		}

		if (stage != null) {
			stage.SetInactiveMicstand(micstand);
		}

		micstand = null;
	}

	// 他のパフォーマーを見る（誰もお客がいない時）
	void _LookAtherPerformer()
	{
		var performers = stage.GetPerformers();
		if (performers.Count <= 1) {
			return;
		}

		// Makes up to five random picks, skipping itself. If every pick is itself, the facing
		// stays unchanged.
		for (var i = 0; i < 5; ++ i) {
			var index = Random.Range(0, performers.Count);
			var p = performers[index];
			if (p == performer) {
				continue;
			}

			if (p != null && p.chara != null) {
				SetLookDirection(p.chara.transform.localPosition);
			}

			break;
		}
	}

	void _PlaySing()
	{
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		// The Vocal effect is started only when it is not already playing, so repeated calls do
		// not stack it.
		if( !sound.IsPlayingSE(SoundManager.SE.Vocal) ) {
			sound.Play(SoundManager.SE.Vocal,-1);
		}
	}
}
