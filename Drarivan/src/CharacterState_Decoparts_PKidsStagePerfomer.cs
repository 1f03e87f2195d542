/*
 * Drives one performer at a PKidsStage decoration. It claims a performer slot from the stage and
 * idles at its wait point until the stage starts a performance or the wait times out. It then
 * walks to its start mark, waits for every performer to stand by, and plays the scripted action
 * lists with the stage music. The stage calls StartPerformance, Encore and NotifyLeave while the
 * coroutines run, and the coroutines check the fields those calls set on each frame. Leaving,
 * aborting or finishing hands back the slot and the microphone stand taken from the stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_PKidsStagePerfomer : CharacterState_DecopartsBase
{
	private PKidsStage				stage;
	private PKidsStage.RoutineParam param;
	private PKidsStage.Performer	performer;
	private PKidsStage.Performance	performance;
	/// <summary>
	/// Once true, every remaining action loop breaks, and the next pass of the performance loop
	/// takes the interruption branch.
	/// </summary>
	public	bool						AbortPerformance = false;
	/// <summary>
	/// Character reported through NotifyLeave. Non-null ends the performance with the heartbroken
	/// reaction facing that character.
	/// </summary>
	private Character				leaveChara = null;
	/// <summary>
	/// Cleared at the start of each performance and set by Encore. When it is true after a round,
	/// DecopartsRoutine runs another wait-and-perform round.
	/// </summary>
	private bool					encore = false;
	
	/// <summary>
	/// Stand taken from the stage while standing by. Null means none is held, so _InactiveMicstand
	/// can safely run again.
	/// </summary>
	private GameObject				micstand = null;

	public CharacterState_Decoparts_PKidsStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PKidsStagePerfomer)
	{
	}

	/// <summary>
	/// Runs when the decoration is moved mid-use: stops the stage music, returns the stand and
	/// plays the angry or heartbroken reaction before the base move handling.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (stage != null)
		{
			stage.StopStageBGM();
		}

		_InactiveMicstand();

		// アクションは起動時にしかしない
		PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Marks the state as quitting, then hands the performer slot back to the stage.
	/// </summary>
	public override void OnFinished()
	{
		QuitState = true;

		if (stage != null)
		{
			_Release();
		}

		base.OnFinished();
	}

	/// <summary>
	/// The values are single bits, but this class only ever assigns one value at a time to
	/// PerformerState.
	/// </summary>
	public enum ap
	{
		Wait			= 1	<< 0,
		StartPerformance= 1	<< 1,
		StandBy			= 1	<< 2,
		NowPerformance	= 1	<< 3,
		EndPerformance	= 1	<< 4,
		Move			= 1	<< 5,
		Abort			= 1	<< 6,
	}

	public ap PerformerState
	{
		get;
		private set;
	}

	/// <summary>
	/// Called from outside while _Wait loops. Replacing the Wait value ends that loop, so the
	/// routine moves on to _Performance with this performance.
	/// </summary>
	public void StartPerformance(PKidsStage.Performance performance)
	{
		this.performance = performance;
		PerformerState = ap.StartPerformance;
	}

	public void NotifyLeave(CharacterState_Decoparts_PKidsStagePerfomer target)
	{
		leaveChara = target.character;
	}

	public bool QuitState
	{
		get;
		private set;
	}

	/// <summary>
	/// When stage.FullPerformer returns true for this performer, the character goes back to seeking
	/// decorations, unless an abort is already pending.
	/// </summary>
	private void _CheckFull()
	{
		if (stage.FullPerformer(performer))
		{
			if (!RequestingAbort())
			{
				ChangeState(CharacterState.GotoDecoparts,
							new CharacterState_GotoDecoparts.Param(objManager, null));
				QuitCurrentState();
			}
		}

	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Fields are set here, so the other members that use stage or performer assume this
		// routine has started.
		stage = (PKidsStage)decoparts;
		param = (PKidsStage.RoutineParam)param_;

		PerformerState = ap.Wait;

		// パフォーマーを割り当てる.
		performer = stage.AssignPerformer(character, this);
		// No slot was assigned, so the character goes back to seeking decorations and quits
		// without waiting.
		if (performer == null)
		{
			if (!RequestingAbort())
			{
				ChangeState(CharacterState.GotoDecoparts,
							new CharacterState_GotoDecoparts.Param(objManager, null));
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}

		// ステージ待機
		do {
			RunAsyncAndBlockedResume(_Wait());
			yield return null;

			// パフォーマンス
			RunAsyncAndBlockedResume(_Performance());
			yield return null;

			// An encore walks the repeat route back to the wait point, and the do-while repeats
			// the round unless an abort is pending.
			if (encore)
			{
				// アンコールをうけた.
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute));
				yield return null;

				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer));
				yield return null;

				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}

			_CheckFull();
			yield return null;

		} while(encore && !RequestingAbort());
	}

	public void Encore()
	{
		encore = true;
	}

	private IEnumerator _Performance()
	{
		// Cleared here so that only an Encore call made during this performance triggers another
		// round.
		encore = false;

		// 準備位置に移動する.
		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute));
		yield return null;

		// ステージ前方の待機位置に移動する.
		int performerIndex = performer.index;
		GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]));
		yield return null;

		SetLookDirection(stage.GetVisitorCenter());

		// Taken after facing the visitor centre. Each action's left flag is compared with it, so
		// an action can turn the performer toward or away from the audience.
		bool visitorIsLeft = Character.IsLeft(character.Direction);

		// 待機ループに移行する.
		PlayLoop(CharaAnime.Wait);
		PerformerState = ap.StandBy;
		stage.EntryPerformer = false;

		_ActiveMicstand();

		// 待機ループで他のパフォーマーを待つ
		while(!stage.IsAllStandby() && !RequestingAbort() && leaveChara == null && !AbortPerformance)
		{
			yield return null;
		}
		yield return null;

		// 規定時間だけ待つ
		WaitAsync(1f);
		yield return null;

		bool isSinger = stage.IsSinger(performer);

		// ステップを進行して順番に実行しては待機する.
		int actionIndex = 0;
		// Starts at -1 so that finishing the first list makes it 0. With performance.loopCount 2,
		// loopCount becomes 0, 1, 2 and then 3, picking loop, loop, last and then the ending.
		int loopCount = -1;
		// Singers use the singer variant of every list.
		List<PKidsStage.PerformerAction> actions = (!isSinger) ? performance.firstActions : performance.singerFirstActions;

		stage.PlayStageBGM();

		// パフォーマンスループ
		PerformerState = ap.NowPerformance;
		while(true)
		{
			// キャラクターイベント割り込み.
			if (leaveChara != null || AbortPerformance || RequestingAbort())
			{
				// 立ち去られた
				if (RequestingAbort())
				{
					stage.NotifyLeave(this);
				}

				stage.StopStageBGM();

				AbortPerformance = true;

				if (leaveChara != null)
				{
					// ダメージアニメ
					PlayLoop(CharaAnime.Heartbroken2);
					// Plays the heartbroken loop for at most five seconds, keeping the face turned
					// to the character who left.
					float time = 0f;
					while(time < 5f && !RequestingAbort())
					{
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}

				_InactiveMicstand();

				// 通常終了か立ち去られたかでアニメは変わる.
				if (!RequestingAbort())
				{
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex);
					yield return null;
					// 脱出ルートを移動する.
					foreach(var p in TransformPoint(stage.perfomerOutRoute))
					{
						SetLookDirection(p);

						PlayLoop(CharaAnime.HeartbrokenWalk);
						// Duration is the 2D distance divided by walk speed, so the pace matches
						// WalkSpeed. For example, 3 units at speed 1.5 takes 2 seconds.
						float time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;
						MoveLinearAsyncWithTime(p, time);
						yield return null;
					}
				}
				else
				{
					// 外周のルートを移動する.
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
					yield return null;
				}
				QuitCurrentState();
				// ここから先には来ない.
				yield return null;
				break;
			}

			// 決められた時間だけ見てもらう. (この間に乱入を受ける可能性がある)
			PKidsStage.PerformerAction action = actions[actionIndex];

			character.SetLeftOrRight(visitorIsLeft != action.left);	// 21/03/07: 歌ってる最中に演奏者が振り向いてしまう挙動を修正対応.

			// Every action plays at least once, even with a loopCount of 0 or below. An
			// interruption cuts the repeats short.
			for(int loop = Mathf.Max(1, action.loopCount); loop > 0; loop--)
			{
				PlayLoopOnlyOnce(action.anime);
				yield return null;
				// キャラクターイベント割り込み.
				if (leaveChara != null || AbortPerformance || RequestingAbort())
				{
					break;
				}
			}

			if (++actionIndex == actions.Count)
			{
				// 一周完了. 次の周ルーチンに切り替える.
				loopCount++;
				actionIndex = 0;

				if (loopCount < performance.loopCount)
				{
					actions = (!isSinger) ? performance.loopActions : performance.singerLoopActions;
				}
				else if (loopCount == performance.loopCount)
				{
					actions = (!isSinger) ? performance.lastActions : performance.singerLastActions;
				}
				else
				{
					stage.StopStageBGM();

					// Only the first performer plays the closing sound, so it is not played by
					// every performer.
					if (performerIndex == 0)
					{
						stage.PlayActionSE();
					}

					PerformerState = ap.EndPerformance;

					// 終了挨拶
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;
					_InactiveMicstand();

					// With visitors present the closing greeting plays. With none, the performer
					// turns toward a random other performer and plays GladMute2.
					if (stage.GetVisitors() > 0)
					{
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex);
						yield return null;
					}
					else
					{
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5);
						yield return null;
					}

					// 脱出ルートを移動する.
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute));
					yield return null;

					// 待機位置
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]));
					yield return null;

					// An encore skips this parting greeting because the round repeats.
					if (!encore && stage.GetVisitors() > 0)
					{
						// 解放時の挨拶.
						if (UnityEngine.Random.Range(0, 100) < 50)
						{
							PlayAnimeAsync(CharaAnime.FarmCare);
							yield return null;
						}
						else
						{
							PlayAnimeAsync(CharaAnime.Glad, 3);
							yield return null;
						}
					}

					break;
				}
			}
			yield return null;
		}

		PerformerState = ap.EndPerformance;
	}

	// ステージの前で待機する.
	IEnumerator _Wait()
	{
		// Idles at the wait point until StartPerformance changes PerformerState, an abort arrives,
		// or 30 seconds pass with no visitor at the stage.
		PerformerState = ap.Wait;

		SetLookDirection(stage.GetVisitorCenter());

		animeManager.PlayLoop(CharaAnime.Wait);

		// 5秒おきに歩く.
		float actionInterval = 5f;
		float actionTimer = 0f;
		float waitLimit = 30f;	// 30秒待っても誰も来ない場合は「見つけてもらえなかった」状態にする.
	
		// The time limit only ends the wait while stage.ExistVisitor is false, so visitors keep
		// the loop going past 30 seconds.
		while( !RequestingAbort()
			&& PerformerState == ap.Wait
			&& (waitLimit > 0f
				|| stage.ExistVisitor()
				)
			)
		{
			float dt = Time.deltaTime;
			actionTimer += dt;
			waitLimit -= dt;

			// Move marks this frame as in progress. If StartPerformance overwrites it during the
			// yields below, the reset to Wait is skipped and the loop ends.
			PerformerState = ap.Move;

			// Every 5 seconds a SurpriseMute plays. Subtracting the interval keeps the leftover
			// time, so a timer of 5.02 continues from 0.02.
			if (actionTimer > actionInterval)
			{
				PlayAnimeAsync(CharaAnime.SurpriseMute);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				actionTimer -= actionInterval;
			}

			Vector3 waitPoint = stage.GetPerformerWaitPoint(performer);
			// The wait point is read from the stage again on each frame, and the character walks
			// back only when more than 0.1 units away (squared distance 0.01).
			if ((GetPosition()-(waitPoint)).sqrMagnitude > 0.01f)
			{
				// 起動時移動の短縮
				GotoWalkLiner(waitPoint);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}

			if (PerformerState == ap.Move)
			{
				PerformerState = ap.Wait;
			}

			_CheckFull();
			SetLookDirection(stage.GetVisitorCenter());
			yield return null;
		}

		// ここにきた == 時間切れ or 終了リクエスト.
		if (RequestingAbort() || (waitLimit < 0f && !stage.ExistVisitor()))
		{
			PerformerState = ap.Abort;
			_Release();

			// 怒ってたり悲しんでたりしてる可能性がある.
			if (RequestingAbort())
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5);
				yield return null;
			}

			QuitCurrentState();
			yield return null;
		}
	}

	private void _Release()
	{
		// Hands the slot back only when both a performer and a stage exist, so it can run from
		// OnFinished before any slot was assigned.
		if (performer != null)
		{
			if (stage != null)
			{
				stage.ReleasePerformer(performer);
			}
		}
	}

	private void _ActiveMicstand()
	{
		micstand = stage.SetActiveMicstand(performer);
	}

	private void _InactiveMicstand()
	{
		if (micstand == null)
		{	// 未使用 || 2度目.
			return;
		}

		if (stage != null)
		{
			stage.SetInactiveMicstand(micstand);
		}
		micstand = null;
	}

	private void _LookAtherPerformer()
	{
		List<PKidsStage.Performer> performers = stage.GetPerformers();
		if (performers.Count <= 1)
		{
			return;
		}

		// Makes up to five random picks, retrying when it picks itself. The first other pick ends
		// the search even if that performer has no character. With two performers, each pick is
		// itself half the time, so the performer may not turn at all.
		for(int i = 0; i < 5; i++)
		{
			PKidsStage.Performer pickedPerformer = performers[UnityEngine.Random.Range(0, performers.Count)];
			if (performer == pickedPerformer)
			{
				continue;
			}
			if (pickedPerformer != null && pickedPerformer.chara != null)
			{
				SetLookDirection(pickedPerformer.chara.transform.localPosition);
			}
			break;
		}
	}

	private void _PlaySing()
	{
		var sm = EL_Singleton<SoundManager>.GetInstance();
		// Starts the vocal sound only when it is not already playing, so repeated calls don't
		// stack it.
		if (!sm.IsPlayingSE(SoundManager.SE.Vocal))
		{
			sm.Play(SoundManager.SE.Vocal, -1);
		}
	}
}
