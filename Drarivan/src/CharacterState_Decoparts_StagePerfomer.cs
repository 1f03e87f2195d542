/*
 * Controls one performer at a Stage decoration. DecopartsRoutine gets a performer slot, then
 * repeats _Wait and _Performance while Encore was called during the last show. _Wait idles at the
 * slot's wait point until StartPerformance changes PerformerState, or gives up once 30 seconds
 * pass with no visitors. _Performance walks in, waits for every performer to stand by, steps
 * through the performance's first, loop and last action lists, and walks out. Other objects drive
 * it through StartPerformance, NotifyLeave, Encore and AbortPerformance, and read PerformerState
 * and QuitState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_StagePerfomer : CharacterState_DecopartsBase
{
	private Stage				stage;
	private Stage.RoutineParam	param;
	/// <summary>
	/// The values are distinct bits, but PerformerState holds only one of them at a time.
	/// </summary>
	public  enum ar{Wait=0x01, StartPerformance=0x02, StandBy=0x04, NowPerformance=0x08, EndPerformance=0x10, Move=0x20, Abort=0x40}

	private Stage.Performer		performer;
	private Stage.Performance	performance;
	/// <summary>
	/// When true, it stops the standby wait and the action loops in _Performance, which also sets
	/// it itself once it aborts.
	/// </summary>
	public  bool				AbortPerformance;
	private Character			leaveChara;
	private bool				encore;
	private GameObject			micstand;

	// コンストラクタ
	public CharacterState_Decoparts_StagePerfomer( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_StagePerfomer)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (stage != null)
		{
			stage.StopStageBGM();
			stage.SetLight(false);
		}

		_InactiveMicstand();
		// Plays the angry or heartbroken reaction before the base handling of the decoration move
		// runs.
		PlayAngryOrHeartBrokenAnimeAsync();yield return null;
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null); yield return null;
	}

	// 終了時処理
	public override void OnFinished ()
	{
		QuitState = true;
		if (stage != null)
		{
			_Release();
		}

		// 終了処理
		base.OnFinished ();
	}

	public ar	PerformerState	{ get; private set; }
	
	public void StartPerformance(Stage.Performance performance)
	{
		this.performance = performance;
		// Changing the state away from Wait ends the loop in _Wait.
		PerformerState = ar.StartPerformance;
	}

	// 強制退場命令
	public void NotifyLeave(CharacterState_Decoparts_StagePerfomer target)
	{
		// Only the leaving character is kept; _Performance sees it as non-null, aborts, and faces
		// that character for up to 5 seconds.
		leaveChara = target.character;
	}

	public bool QuitState 
	{
		get; private set;
	}

	private void _CheckFull()
	{
		// Only when the stage reports full for this performer does it send the character back to
		// GotoDecoparts and end this state; it skips the state change while an abort is requested.
		if (stage.FullPerformer(performer) == false)
		{
			return;
		}

		if (RequestingAbort() == false)
		{
			ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager));
			QuitCurrentState();
		}
	}

	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		stage	= (Stage)decoparts;
		param = (Stage.RoutineParam)param_;
		PerformerState = ar.Wait;
		performer = stage.AssignPerformer(this.character, this);
		// Without a performer slot, the character goes to GotoDecoparts unless an abort is
		// requested, and the state quits.
		if (null == performer)
		{
			if (RequestingAbort() == false)
			{
				ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager));
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}

		do
		{
			// 前準備
			RunAsyncAndBlockedResume(_Wait(), null, null); yield return null;
			// パフォーマンス
			RunAsyncAndBlockedResume(_Performance(), null, null); yield return null;

			// Encore is cleared at the start of _Performance, so only a call to Encore() during
			// that show repeats; the repeat route leads back to the wait point before the next
			// _Wait.
			if (encore)
			{
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute), false, 1.0f, false);
				yield return null;

				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false, 1.0f, false);
				yield return null;

				PlayAnimeAsync(CharaAnime.FarmCare, false); yield return null;
			}

			_CheckFull();
			yield return null;
		}
		while (encore && RequestingAbort() == false);
	}

	public void Encore()
	{
		encore = true;
	}

	private IEnumerator _Performance()
	{
		// Cleared first, so an encore only counts if it is requested during this show.
		encore = false;

		// 入場位置に移動
		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false, 1.0f, false);yield return null;

		// 演奏者が演奏場にたどり付くまでの入力
		var performerIndex = performer.index;
		GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false, 1.0f, false);yield return null;

		this.SetLookDirection(stage.GetVisitorCenter());
		// Remembered so each action's left flag can set the facing relative to the audience side.
		var visitorIsLeft = Character.IsLeft(character.Direction);

		PlayLoop( CharaAnime.Wait );
		PerformerState	= ar.StandBy;
		stage.EntryPerformer	= false;

		// マイクスタンド出現
		_ActiveMicstand();

		// スタンバイ待機
		while( stage.IsAllStandby() == false
				&& RequestingAbort() == false
				&& leaveChara == null
				&& AbortPerformance == false)
		{
		    yield return null;
		}  yield return null;

		WaitAsync(1.0f); yield return null;

		var isSinger = stage.IsSinger(performer);
		var actionIndex = 0;
		var loopCount = -1;
		// Singers read the singer lists and everyone else reads the plain lists.
		var actions = isSinger ? performance.singerFirstActions : performance.firstActions;

		// 曲開始
		stage.PlayStageBGM();

		PerformerState = ar.NowPerformance;
		while (true)
		{
			if(leaveChara != null || AbortPerformance == true || RequestingAbort() == true ){
				if( RequestingAbort() == true ){
					// Only this performer's own abort is reported to the stage; a leave caused by
					// another performer or by AbortPerformance is not.
					stage.NotifyLeave(this);
				}

				// 曲終了
				stage.StopStageBGM();
				AbortPerformance = true;
				// 残念そうなポーズ
				if (leaveChara != null)
				{
					PlayLoop(CharaAnime.Heartbroken2);

					// ちょっと待て
					float time = 0.0f;
					while( time < 5.0f && RequestingAbort() == false ){
						time += Time.deltaTime;
						
						SetLookDirection( leaveChara.transform.localPosition );
						yield return null;
					}
				}
				// マイクスタンド消去
				_InactiveMicstand();

				if ( RequestingAbort() == false ){
					// あきらめたので移動みたいなポーズをする
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false ); yield return null;
				
					// 撤収先に帰る
					foreach (var p in TransformPoint(stage.perfomerOutRoute))
					{
						SetLookDirection(p);
						PlayLoop(CharaAnime.HeartbrokenWalk);
						// Walk time is the x,y distance divided by walk speed, so the move keeps
						// WalkSpeed: 3 units at speed 1.5 takes 2 seconds.
						var time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
						MoveLinearAsyncWithTime(p, time);
						yield return null;
					}
				}else{
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false, 1.0f, false ); yield return null;
				}

				QuitCurrentState();
				yield return null;
				break;
			}

			var action = actions[actionIndex];
			// XOR means action.left set to true inverts the side taken from visitorIsLeft.
			character.SetLeftOrRight(visitorIsLeft ^ action.left);


			// Each action plays at least once even when its loopCount is zero or negative, and
			// stops early on abort or leave.
			for (int loop = Mathf.Max( 1, action.loopCount ); 0 < loop && RequestingAbort() == false && leaveChara == null && AbortPerformance == false; loop--)
			{
				stage.SetLight(true);

				// 行動設定
				PlayLoopOnlyOnce(action.anime); yield return null;
			}

			// loopCount starts at -1, so with performance.loopCount 2 the lists run first, loop,
			// loop, last, and then finish when loopCount reaches 3.
			if (++actionIndex == actions.Count)
			{
				stage.SetLight(false);
				++loopCount;
				actionIndex = 0;

				if (loopCount < performance.loopCount)
				{// ループ中
					actions = isSinger ? performance.singerLoopActions : performance.loopActions;
				}
				else if (loopCount == performance.loopCount)
				{// ラスト
					actions = isSinger ? performance.singerLastActions : performance.lastActions;
				}
				else {// フィニッシュ
					stage.StopStageBGM();

					PerformerState = ar.EndPerformance;

					PlayAnimeAsync(CharaAnime.Wait, false); yield return null;
					_InactiveMicstand();

					// With an audience it plays Wait 2 + index times; with none it looks at
					// another performer and plays GladMute2 five times.
					if (stage.GetVisitors() > 0)
					{// 観客いる。

						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false ); yield return null;
					}
					else 
					{// だれも見てない。
						_LookAtherPerformer();

						PlayAnimeAsync(CharaAnime.GladMute2, 5, false ); yield return null;
					}

					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false, 1.0f ); yield return null;
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]), false, 1.0f ); yield return null;

					if (encore == false && stage.GetVisitors() > 0)
					{
						if (UnityEngine.Random.Range(0, 100) < 50)
						{
							PlayAnimeAsync(CharaAnime.FarmCare, false); yield return null;
						}
						else
						{
							PlayAnimeAsync(CharaAnime.Glad, 3, false); yield return null;
						}
					}
	
					break;
				}
			}

			yield return null;
		}
		// Also reached when the abort branch breaks out of the loop.
		PerformerState	= ar.EndPerformance;
	}

	private IEnumerator _Wait()
	{
		PerformerState = ar.Wait;
		this.SetLookDirection(stage.GetVisitorCenter());
		animeManager.PlayLoop(CharaAnime.Wait, false);

		var actionInterval = 5.0f;
		var actionTimer = 0.0f;
		var waitLimit = 30.0f;

		// Keeps waiting while the 30-second limit lasts or any visitor exists, so visitors can
		// hold the performer past the limit.
		while( RequestingAbort() == false
			&& PerformerState == ar.Wait
			&& (0.0f < waitLimit || stage.ExistVisitor()))
		{
			var dt = Time.deltaTime;

			actionTimer += dt;
			waitLimit -= dt;

			// Move marks this iteration; if StartPerformance changes the state during the yields
			// below, it is no longer Move, isn't reset to Wait, and the loop ends.
			PerformerState = ar.Move;

			if (actionInterval < actionTimer)
			{
				this.PlayAnimeAsync(CharaAnime.SurpriseMute, false); yield return null;
				this.PlayLoop(CharaAnime.Wait);
				// Subtracting rather than zeroing keeps a steady 5-second cadence; a timer of 5.3
				// leaves 0.3.
				actionTimer -= actionInterval;
			}

			var waitPoint = stage.GetPerformerWaitPoint(performer);
			if (0.01f < (GetPosition() - waitPoint).sqrMagnitude)
			{
				GotoWalkLiner(waitPoint);yield return null;
				PlayLoop(CharaAnime.Wait);
			}

			if (PerformerState == ar.Move)
			{
				PerformerState = ar.Wait;
			}

			_CheckFull();

			this.SetLookDirection(stage.GetVisitorCenter());
			yield return null;
		}

		// 退場
		if (RequestingAbort() == true || ( waitLimit < 0.0f && !stage.ExistVisitor() ) )
		{
			// Reached on abort, or when the limit has expired with no visitors; leaving the loop
			// through StartPerformance skips this.
			PerformerState = ar.Abort;
			_Release();

			if (RequestingAbort() == true )
			{
				PlayAngryOrHeartBrokenAnimeAsync();yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5, false ); yield return null;
			}

			QuitCurrentState();
			yield return null;
		}
	}

	private void _Release()
	{
		if (performer != null && stage != null)
		{
			stage.ReleasePerformer(performer);
		}
	}

	private void _ActiveMicstand()
	{
		micstand = stage.SetActiveMicstand(performer);
	}

	private void _InactiveMicstand()
	{
		// Returns early when no micstand is held, so a second call does nothing.
		if( micstand == null ){
			return ;
		}

		if (stage != null)
		{
			stage.SetInactiveMicstand(micstand);
		}
		micstand	= null;
	}

	private void _LookAtherPerformer()
	{
		var performers = stage.GetPerformers();

		if (performers.Count <= 1)
		{
			return;
		}

		// Makes up to five random picks and retries when it picks itself, so with repeated self
		// picks the facing doesn't change; the first other pick ends the search even if its
		// character is null.
		int tryCount = 5;
		while (0 < tryCount--)
		{
			var p = performers[UnityEngine.Random.Range(0, performers.Count)];
			if (p == performer)
			{
				continue;
			}
			if (p != null && p.chara != null)
			{
				SetLookDirection(p.chara.transform.localPosition);
			}
			break;
		}
	}

	private void _PlaySing()
	{
		var soundManager = SoundManager.GetInstance();
		// Starts the vocal sound only when it isn't already playing, so repeated calls don't layer
		// it.
		if (false == soundManager.IsPlayingSE(SoundManager.SE.Vocal))
		{
			soundManager.Play(SoundManager.SE.Vocal, -1);
		}
	}
} // end class
