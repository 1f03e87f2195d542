/*
 * Makes a character a performer on a parade stage decoration. It claims a performer slot from the
 * stage and waits at its wait point for visitors. Once StartPerformance is called, it walks on
 * stage and plays a scripted sequence of actions. If Encore is called during a show, it loops back
 * to waiting. PerformerState, AbortPerformance, NotifyLeave and Encore are public and can change
 * between frames, so every coroutine step checks them again. The slot goes back to the stage
 * through _Release on timeout and in OnFinished.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ThemeParkParadeStagePerfomer : CharacterState_DecopartsBase
{
    ThemeParkParadeStage stage;
    ThemeParkParadeStage.RoutineParam param;
    ThemeParkParadeStage.Performer performer = null;
    ThemeParkParadeStage.Performance performance = null;
    /// <summary>
    /// Public, so it can be set from outside. Once true, the performance loop stops at its next
    /// check and the performer walks off stage.
    /// </summary>
    public bool AbortPerformance = false;
    /// <summary>
    /// Set by NotifyLeave to the character of a performer that left. While it is non-null, the
    /// stand-by wait ends and the show ends with a heartbroken reaction facing that character.
    /// </summary>
    Character leaveChara = null;
    /// <summary>
    /// Set by Encore and cleared at the start of each _Performance. Only a call made during the
    /// current show repeats the loop in DecopartsRoutine.
    /// </summary>
    bool encore = false;

    /// <summary>
    /// Each value is a distinct bit, but the code assigns one at a time and compares with ==, so
    /// they act as plain states.
    /// </summary>
    public enum at {
        Wait = 1<<0,
        StartPerformance = 1<<1,
        StandBy = 1<<2,
        NowPerformance = 1<<3,
        EndPerformance = 1<<4,
        Move = 1<<5,
        Abort = 1<<6
    }

    public at PerformerState { get; private set; }

	public CharacterState_Decoparts_ThemeParkParadeStagePerfomer(
		Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ThemeParkParadeStagePerfomer)
	{
	}

    /// <summary>
    /// Stops the stage music before the character is moved off, then plays the angry or heartbroken
    /// reaction before the base move logic runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        if (stage != null)
        {
            stage.StopStageBGM();
        }

        PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// QuitState is set first. The performer slot goes back to the stage only if DecopartsRoutine
    /// assigned a stage.
    /// </summary>
    public override void OnFinished() {
        QuitState = true;

        if (stage != null) {
            _Release();
        }

        base.OnFinished();
    }

    /// <summary>
    /// Switching PerformerState away from Wait makes the loop condition in _Wait fail, which hands
    /// control to _Performance.
    /// </summary>
    public void StartPerformance(ThemeParkParadeStage.Performance performance) {
        this.performance = performance;
        PerformerState = at.StartPerformance;
    }
    public void NotifyLeave(CharacterState_Decoparts_ThemeParkParadeStagePerfomer target) {
        leaveChara = target.character;
    }

    public bool QuitState { get; private set; }

    /// <summary>
    /// If the stage reports this performer as full and no abort is pending, the character leaves
    /// for GotoDecoparts. This runs every wait frame and after each show.
    /// </summary>
    void _CheckFull() {
        if (stage.FullPerformer(performer)) {
            if (!RequestingAbort()) {
                ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager));
                QuitCurrentState();
            }
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
        stage = (ThemeParkParadeStage)this.decoparts;
        param = (ThemeParkParadeStage.RoutineParam)param_;

        PerformerState = at.Wait;
        // A null result means the stage gave no slot. The character is sent to GotoDecoparts
        // unless an abort is already requested, and the state is quit.
        performer = stage.AssignPerformer(character, this);
        if (performer == null) {
            if (!RequestingAbort()) {
                ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager));
                yield return null;
            }
            QuitCurrentState();
            yield return null;
        }

        // One pass is wait, then perform, then (for an encore) a lap along the repeat route back
        // to the wait point. The pass repeats only while encore is true and no abort is requested.
        do {
			RunAsyncAndBlockedResume(_Wait());
			yield return null;

			RunAsyncAndBlockedResume(_Performance());
			yield return null;

			if (encore) {
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute));
				yield return null;

				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer));
				yield return null;

				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}

			_CheckFull();
			yield return null;
		}
		while (encore && !RequestingAbort());
	}

    public void Encore() {
        encore = true;
    }

    IEnumerator _Performance() {
        // Cleared here so an encore flag from an earlier show does not carry over.
        encore = false;

        // パフォーマンス登場
		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute));
		yield return null;

		// The slot index picks this performer's start point, last point and animation arguments,
		// so each performer has its own place.
		var performerIndex = performer.index;

        GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]));
        yield return null;

        SetLookDirection(stage.GetVisitorCenter());
        bool visitorIsLeft = Character.IsLeft(character.Direction);

        PlayLoop(CharaAnime.Wait);
        PerformerState = at.StandBy;
        stage.EntryPerformer = false;
        // Stand-by lasts until every performer is ready, or until an abort request, a leaving
        // performer or AbortPerformance cuts it short.
        while (!stage.IsAllStandby() && !RequestingAbort() && leaveChara == null && !AbortPerformance) {
            yield return null;
        }
        yield return null;

        WaitAsync(1.0f);
        yield return null;

        // パフォーマンス開始
		var isSinger = stage.IsSinger(performer);
		int actionIndex = 0;
		// Starts at -1 so that finishing the first actions brings it to 0. Example with
		// performance.loopCount 2: at 0 and 1 loopActions play, at 2 lastActions play, and at 3
		// the show ends. So loopActions run exactly performance.loopCount times.
		int loopCount = -1;
		// Singers use their own action list in every phase.
		var actions = !isSinger ? performance.firstActions : performance.singerFirstActions;
		stage.PlayStageBGM();

		PerformerState = at.NowPerformance;
		// Each pass first checks the three stop signals, then plays one action from the current
		// list. Only an external abort request notifies the stage. AbortPerformance is set so that
		// later checks treat the show as stopped.
		while (true) {
			// パフォーマンス終了
			if (leaveChara != null || AbortPerformance || RequestingAbort()) {
				if (RequestingAbort()) {
					stage.NotifyLeave(this);
				}

				stage.StopStageBGM();
				AbortPerformance = true;

				// If another performer left, this one holds the heartbroken loop facing that
				// character for up to 5 seconds, or less if an abort is requested.
				if (leaveChara != null) {
					PlayLoop(CharaAnime.Heartbroken2);
					var time = 0f;
					while (time < 5f && !RequestingAbort()) {
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}

				if (!RequestingAbort()) {
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex);
					yield return null;

					// Without an abort request, the exit route is walked point by point, each leg
					// taking distance divided by WalkSpeed. For example, 3 units at WalkSpeed 1.5
					// takes 2 seconds. With an abort request, the route is run instead.
					foreach (var point in TransformPoint(stage.perfomerOutRoute)) {
						SetLookDirection(point);
						PlayLoop(CharaAnime.HeartbrokenWalk);

						var dist = ((Vector2)(point - GetPosition())).magnitude;
						var time = dist / character.WalkSpeed;

						MoveLinearAsyncWithTime(point, time);
						yield return null;
					}
				} else {
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
					yield return null;
				}

				QuitCurrentState();
				yield return null;
				break;
			}

			var action = actions[actionIndex];
			// XOR with action.left reverses the facing that was set toward the visitors whenever
			// the action's flag is set.
			character.SetLeftOrRight(visitorIsLeft ^ action.left);

			// Each action plays at least once, even when its loopCount is 0 or negative. The stop
			// signals are checked before each repeat.
			for(var loop = Mathf.Max(1, action.loopCount); loop > 0; --loop) {
				if (RequestingAbort() || leaveChara != null || AbortPerformance) break;

				PlayLoopOnlyOnce(action.anime);
				yield return null;
			}

			++actionIndex;
			if (actionIndex == actions.Count) {
				++loopCount;
				actionIndex = 0;

				if (loopCount < performance.loopCount) {
					actions = !isSinger ? performance.loopActions : performance.singerLoopActions;

				} else if (loopCount == performance.loopCount) {
					actions = !isSinger ? performance.lastActions : performance.singerLastActions;

				} else {
					// Normal end of the show: the music stops, and the reaction depends on whether
					// any visitors remain.
					stage.StopStageBGM();
					PerformerState = at.EndPerformance;
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;

					if (stage.GetVisitors() > 0) {
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex);
						yield return null;
					} else {
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5);
						yield return null;
					}

					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
					yield return null;

					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]));
					yield return null;

					// The final reaction is skipped if an encore was requested during the show,
					// because DecopartsRoutine then sends the performer round the repeat route.
					// Otherwise a 50/50 pick chooses between two reactions.
					if (!encore && stage.GetVisitors() > 0) {
						if (UnityEngine.Random.Range(0, 100) < 50) {
							PlayAnimeAsync(CharaAnime.FarmCare);
							yield return null;
						} else {
							PlayAnimeAsync(CharaAnime.Glad, 3);
							yield return null;
						}
					}
					break;
				}
			}
			yield return null;
		}
		PerformerState = at.EndPerformance;
    }

    IEnumerator _Wait() {
        PerformerState = at.Wait;

        SetLookDirection(stage.GetVisitorCenter());
        animeManager.PlayLoop(CharaAnime.Wait);

        float actionInterval = 5;
        float actionTimer = 0;
        float waitLimit = 30;

        // The wait ends when an abort is requested, when StartPerformance changes PerformerState,
        // or once 30 seconds have passed with no visitors present.
        while (!RequestingAbort() && PerformerState == at.Wait 
            && (waitLimit > 0 || stage.ExistVisitor())) {
            var dt = Time.deltaTime;
            actionTimer += dt;
            waitLimit -= dt;

            // Holds Move during the yields below and goes back to Wait only if it is still Move.
            // This way a StartPerformance call made in the meantime is not overwritten.
            PerformerState = at.Move;
            // Every 5 seconds of waiting plays a gesture. Subtracting the interval, rather than
            // resetting to zero, keeps the leftover time.
            if (actionTimer > actionInterval) {
                PlayAnimeAsync(CharaAnime.SurpriseMute);
                yield return null;
                PlayLoop(CharaAnime.Wait);
                actionTimer -= actionInterval;
            }

            var waitPoint = stage.GetPerformerWaitPoint(this.performer);
            // Walks back only when more than 0.1 units from the wait point (squared distance
            // 0.01).
            if ((GetPosition() - waitPoint).sqrMagnitude > 0.01f) {
                GotoWalkLiner(waitPoint);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }

            if (PerformerState == at.Move)
                PerformerState = at.Wait;

            _CheckFull();
            SetLookDirection(stage.GetVisitorCenter());
            yield return null;
        }

        // && binds tighter than ||, so this leaves on an abort request, or on timeout with no
        // visitors. The slot is released before the reaction plays.
        if (RequestingAbort() || waitLimit < 0 && !stage.ExistVisitor()) {
            PerformerState = at.Abort;
            _Release();

            if (RequestingAbort()) {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            } else {
                PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                yield return null;
            }

            QuitCurrentState();
            yield return null;
        }
    }


    /// <summary>
    /// Returns the slot to the stage. It does nothing if either the slot or the stage was never
    /// obtained.
    /// </summary>
    void _Release() {
        if (performer != null) {
            if(stage != null) stage.ReleasePerformer(performer);
        }
    }
    /// <summary>
    /// Makes up to 5 random picks among the stage's performers, skipping this one. The first pick
    /// that is not this performer ends the search, and the character faces it only if it has a
    /// character.
    /// </summary>
    void _LookAtherPerformer() {
        var performers = stage.GetPerformers();
        if (performers.Count <= 1) return;
        for (int i = 0; i < 5; i++) {
            var p = performers[Random.Range(0, performers.Count)];
            if ((object)p == (object)performer) continue;
            if (p != null && p.chara != null) {
                SetLookDirection(p.chara.transform.localPosition);
            }
            break;
        }
    }
    /// <summary>
    /// Starts the vocal sound effect with argument -1 only when it is not already playing, so
    /// repeated calls start it once.
    /// </summary>
    void _PlaySing() {
        var sm = EL_Singleton<SoundManager>.GetInstance();
        if (!sm.IsPlayingSE(SoundManager.SE.Vocal)) {
            sm.Play(SoundManager.SE.Vocal, -1);
        }
    }

}
