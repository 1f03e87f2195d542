/*
 * Drives one character through a show on an ice stage: it claims a performer slot from the stage,
 * waits at its wait point, walks on by the slot's entry route, plays actions taken from the
 * stage's performance, then leaves by the slot's exit route. DecopartsRoutine runs _Wait and then
 * _Performance in a loop that repeats only while an encore is pending. The stage steers it through
 * StartPerformance, NotifyLeave and Encore, and can read PerformerState to see how far this
 * performer has got. A performer that falls while entering is marked in wipeouted and then uses
 * the wipeout action lists. OnFinished gives the slot back through _Release, and OnDecopartsMoving
 * puts the mic stand away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 氷ステージ上で演技を行うステートです。
 Decoparts_IceStagePerfomerというデコパーツを使用します。
 IDecopartsStageHandlerを受け取る際にはIceStageでなければ例外を返します。
 
 ## 制約
 * nyanko1115ステージ
 * IceStageを持つステージ
 */
public class CharacterState_Decoparts_IceStagePerfomer : CharacterState_DecopartsBase {

	/// <summary>
	/// The stage this character performs on, cast from decoparts when the routine starts; it is
	/// null until then, which is why the finish and move handlers test it.
	/// </summary>
	private IceStage					IceStage;
	private IceStage.RoutineParam		param;					//! ルーチンパラメータ
	/// <summary>
	/// Slot handed out by AssignPerformer; its index selects this performer's routes, start point,
	/// last point and wipeouted entry.
	/// </summary>
	private IceStage.Performer			performer;				//! このステートが保持する演技者情報
	/// <summary>
	/// Set by StartPerformance; _Performance reads its start points, action lists, loop count and
	/// snow flag.
	/// </summary>
	private IceStage.Performance		performance;
	/// <summary>
	/// Once true, the standby wait and the action loops stop and the show goes to its leaving
	/// branch.
	/// </summary>
	public  bool 						AbortPerformance = false;

	/// <summary>
	/// Any non-null value makes _Performance abandon the show and face this character for up to
	/// five seconds before leaving.
	/// </summary>
	private Character					leaveChara = null;		//! 脱退してきたキャラクターを受け取る
	/// <summary>
	/// Raised by Encore during a show and cleared at the start of each _Performance; if still set
	/// afterwards, DecopartsRoutine runs another wait and show.
	/// </summary>
	private bool						encore;
	private GameObject					micstand = null;

	/// <summary>
	/// One flag per performer index, so indexes must stay below 10; a set flag switches
	/// _Performance to the wipeout actions and skips the walk to the start point.
	/// </summary>
	bool[] wipeouted = new bool[10];
	
	//! ルーチンステートとして動作させる
	public CharacterState_Decoparts_IceStagePerfomer( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_IceStagePerfomer ) {
	}

	//! 動作指示がきたときはパラメータをリセットする
	protected override System.Collections.IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		// Clears every fall flag so a later routine does not start as a fallen performer.
		for(int i = 0; i < wipeouted.Length; i++) wipeouted[i] = false;

		if(IceStage != null) {
			IceStage.StopIceStageBGM();
			IceStage.endEffectInterval();
		}

		_InactiveMicstand();

		PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	//! ステートが終了した時の処理
	public override	void OnFinished() {
		RestoreShadow();
		QuitState = true;

		for(int i = 0; i < wipeouted.Length; i++) wipeouted[i] = false;


		if(IceStage != null) {
			IceStage.endEffectInterval();
			_Release();
		}
		base.OnFinished();
	}


	//! パフォーマンス状態
	public enum State {
		/// <summary>
		/// Each value is a separate bit; Last shares the NowPerformance bit.
		/// </summary>
		Wait				= 1,										//! パフォーマンス待機中
		StartPerformance	= 1 << 1,									//! パフォーマンス開始指示をうけた
		StandBy				= 1 << 2,									//! パフォーマンスの準備
		NowPerformance		= 1 << 3,									//! パフォーマンスの実行中
		EndPerformance		= 1 << 4,									//! パフォーマンスの終了処理中
		Move				= 1 << 5,									//! パフォーマンスメンバーの移動中
		Abort				= 1 << 6,									//! 待機放棄
		EncoreEnd			= 1 << 7,									//! アンコールの終了
		Last				= NowPerformance,							//! 最後の演技が終わるまで(実行中のビット)
	}
	public State PerformerState { get; private set; }					//! このステートの状態を取得、またはこのステートの状態を設定

	//! 指定されたパフォーマンスを開始する。
	public void StartPerformance( IceStage.Performance performance ) {
		this.performance = performance;
		
		// _Wait loops only while PerformerState is Wait, so changing it here ends the waiting and
		// lets the show begin.
		PerformerState = State.StartPerformance;
	}

	//! 脱退->IceStage側からの通知を受け取る
	public void NotifyLeave(CharacterState_Decoparts_IceStagePerfomer target) {
		leaveChara = target.character;
	}

	//! 延長->IceStage側からの通知を受け取る
	public void Encore() {
		encore = true;
	}

	public bool QuitState { get; private set; }
	/// <summary>
	/// When the stage reports it is full for this performer and no abort is pending, the character
	/// is sent to GotoDecoparts and this state quits.
	/// </summary>
	private void _CheckFull() {
		if( IceStage.FullPerformer(performer) ) {
			if(!RequestingAbort()){
				ChangeState ( CharacterState.GotoDecoparts,
					new CharacterState_GotoDecoparts.Param( objManager ) );
				QuitCurrentState();
			}
		}
	}

	//! デコパーツとの同期ルーチン処理
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed ) {
		IceStage = (IceStage)decoparts;
		param = (IceStage.RoutineParam)param_;

		PerformerState = State.Wait;

		// A null slot means the stage had none to give; the character goes to GotoDecoparts unless
		// an abort is pending, and the state quits.
		performer = IceStage.AssignPerformer( character, this );
		if(performer == null) {
			if(!RequestingAbort()){
				ChangeState ( CharacterState.GotoDecoparts,
					new CharacterState_GotoDecoparts.Param( objManager ) );
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}

		// One pass is one wait plus one show; it repeats only if Encore was called during the show
		// and no abort is requested.
		do {
			RunAsyncAndBlockedResume(_Wait());
			yield return null;


			RunAsyncAndBlockedResume(_Performance());
			yield return null;

			// アンコールだったら、繰り返し
			if(encore) {
				// Encore path: run the repeat route, return to the wait point and play FarmCare
				// before the next pass waits for StartPerformance again.
				GotoRunningLinerNoNormalize(TransformPoint(IceStage.perfomerRepeatRoute), false, 1.0f, false);
				yield return null;

				GotoRunningLinerNoNormalize(IceStage.GetPerformerWaitPoint(performer), false, 1.0f, false);
				yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				
			}
			_CheckFull();

			yield return null;
		} while(encore && !RequestingAbort());
	}

	private System.Collections.IEnumerator _Performance() {
		// Cleared here so only an Encore call made during this show repeats the loop.
		encore = false;
		int performerIndex = performer.index;
		wipeouted[performerIndex] = false;

		RunAsyncAndBlockedResume(_MoveOnStage(IceStage.perfomerInRoute[performerIndex]));
		yield return null;

		// A performer who fell while entering is not moved to its start point.
		if(!wipeouted[performerIndex]) {
			GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false, 1.0f, false);
			yield return null;
		}

		SetLookDirection(IceStage.GetVisitorCenter());

		// Read after facing the visitor centre, so each action's left flag below turns the
		// character relative to the audience.
		bool visitorIsLeft = Character.IsLeft(character.Direction);
		PlayLoop(CharaAnime.Wait);

		PerformerState = State.StandBy;

		IceStage.EntryPerformer = false;

		_ActiveMicstand();

		// Holds in StandBy until every performer is ready, or until an abort, a leaving character
		// or AbortPerformance cuts the wait short.
		while(!IceStage.IsAllStandby() && !RequestingAbort() &&
			  leaveChara == null && !AbortPerformance) {
			yield return null;
		}

		yield return null;
		WaitAsync(1.0f);	// 余りにも早すぎるのでステージにつかせたら一息つく
		yield return null;

		bool  isSinger	   = IceStage.IsSinger(performer);

		int actionIndex = 0;
		int loopCount = -1;
		// Wipeout lists take priority over singer lists, which take priority over the normal
		// lists; the same order picks the loop and last lists later.
		List<IceStage.PerformerAction> actions = wipeouted[performerIndex]  ? performance.wipeoutFirstActions :
												 isSinger ?  performance.singerFirstActions :
												 performance.firstActions;
		
		// A fallen performer in a one-point performance gives up its slot, tells the stage it left
		// and quits instead of performing.
		if(wipeouted[performerIndex] && performance.startPoint.Length == 1) {
			_Release();
			IceStage.NotifyLeave(this);
			QuitCurrentState();
			AbortPerformance = true;
			yield break;
		}
		if(!wipeouted[performerIndex] || performance.startPoint.Length > 1) {
			IceStage.PlayIceStageBGM();
			if(performance.isSnowing) IceStage.startEffectInterval(3.0f);
		}

		PerformerState = State.NowPerformance;
		while(true) {
			// Checked before each action: a leaving character, the abort flag or an abort request
			// ends the show and walks the character off.
			if(leaveChara != null || AbortPerformance || RequestingAbort()) {


				if(RequestingAbort()) IceStage.NotifyLeave(this);
					
				IceStage.StopIceStageBGM();
				AbortPerformance = true;

				if(leaveChara != null) {		// ほかのキャラに心情を吐露する
					PlayLoop(CharaAnime.Heartbroken2);
					float time = 0f;
					while(time < 5.0f && !RequestingAbort()) {
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);
						yield return null;
					}
				}
				_InactiveMicstand();

				if(!RequestingAbort()) {
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex);
					yield return null;

					foreach(var rp in IceStage.perfomerOutRoute[performerIndex].routes) {
						Vector3 p = TransformPoint(rp.routePosition);
						SetLookDirection(p);
						PlayLoop(CharaAnime.HeartbrokenWalk);
						// Walk time is the x/y distance divided by walk speed, ignoring z.
						float time = ((Vector2)(p - GetPosition())).magnitude / character.WalkSpeed;

						if(rp.isjumpMove) {
							PlayJumpMotionAsync (p , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						} else   MoveLinearAsyncWithTime(p, time);
						yield return null;
					}
				} else {
					// ステージ解放処理.
					foreach(var rp in IceStage.perfomerOutRoute[performerIndex].routes) {
						Vector3 p = decoparts.TransformPoint(rp.routePosition);
						SetLookDirection(p);

						if(rp.isjumpMove) {
							PlayJumpMotionAsync (p , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						} else GotoRunningLinerNoNormalize(p, false, 1.0f, false);
						yield return null;
					}

				}
				QuitCurrentState();
				yield return null;
				break;
			}
			IceStage.PerformerAction action = actions[actionIndex];

			// XOR with the action's flag: a left action mirrors the facing taken from the visitor
			// direction.
			character.SetLeftOrRight(visitorIsLeft ^ action.left);
				
			Vector3 basePosition = character.transform.localPosition;
			float oneLoopTime = animeManager.GetAnimeLength(action.anime);
			// Loop counts of zero or less play once. currentTime is not reset between repetitions,
			// so one arc or move spans the whole action; for loopCount 3 and a 2 s clip the ratio
			// reaches about 0.33 after the first repetition.
			float totalTime = Mathf.Max(1, action.loopCount) * oneLoopTime;
			float currentTime = 0f;

			if(action.withMove) SetLookDirection(IceStage.TransformPoint(action.moveTo));

			int loop = Mathf.Max(1, action.loopCount);
			while(loop > 0 && !RequestingAbort() &&
				  leaveChara == null && !AbortPerformance) {

				RestoreShadow();

				
				// Actions without jump or move only play the clip; otherwise the position is set
				// by hand each frame from basePosition.
				if(!action.withJump && !action.withMove) {
					PlayLoopOnlyOnce(action.anime);
					yield return null;
				} else {
					animeManager.Play(action.anime);
					
					float time = 0f;
					while(time < oneLoopTime && !RequestingAbort() &&
						  leaveChara == null && !AbortPerformance) {
						currentTime += Time.deltaTime;

						float timeRatio = Mathf.Clamp01(currentTime / totalTime);

						Vector3 jumpPos = Vector3.zero;
						if(action.withJump) {
							HideShadow();
							// calcHeight traces one arc over timeRatio 0 to 1, peaking at q
							// halfway.
							jumpPos.y = calcHeight(action.a, action.q, timeRatio);
						}

						Vector3 movePos = basePosition;
						if(action.withMove) {
							movePos = Vector3.Lerp(basePosition, IceStage.TransformPoint(action.moveTo), timeRatio);
						}

						character.transform.localPosition = movePos + jumpPos;

						yield return null;
						time += Time.deltaTime;
					}
				}
				loop--;
			}

			// loopCount starts at -1, so it is 0 after the first list. With performance.loopCount
			// 2 the loop list plays at 0 and 1, the last list at 2, and the show ends at 3; with 0
			// the last list follows the first directly.
			if(++actionIndex == actions.Count) {
				loopCount++;
				actionIndex = 0;

				if(loopCount < performance.loopCount) actions = wipeouted[performerIndex]  ? performance.wipeoutLoopActions :
																isSinger ?  performance.singerLoopActions : 
																			performance.loopActions;
				else if(loopCount == performance.loopCount) {
					actions = wipeouted[performerIndex]  ? performance.wipeoutLastActions : 
							  isSinger ?  performance.singerLastActions : 
										  performance.lastActions;
				
				} else { 
					IceStage.StopIceStageBGM();
					if(performance.isSnowing) IceStage.endEffectInterval();

					PerformerState = State.EndPerformance;
					
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;

					_InactiveMicstand();

					// With visitors the character keeps waiting; with none it faces another
					// performer and plays GladMute2.
					if(IceStage.GetVisitors() > 0) {
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex);
						yield return null;
					} else {
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5);
						yield return null;
					}

					foreach(var rp in IceStage.perfomerOutRoute[performerIndex].routes) {
						Vector3 p = decoparts.TransformPoint(rp.routePosition);
						SetLookDirection(p);

						// A fallen performer runs every exit step, jump steps included.
						if(rp.isjumpMove && !wipeouted[performerIndex]) {
							PlayJumpMotionAsync (p , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						} else GotoRunningLinerNoNormalize(p, false, 1.0f, false);
						yield return null;
					}

					GotoRunningLinerNoNormalize(TransformPoint(IceStage.perfomerLastPoint[performerIndex]), false, 1.0f, false);
					yield return null;

					// With no encore pending and visitors present, FarmCare or Glad is picked with
					// equal chance.
					if(!encore && IceStage.GetVisitors() > 0) {
						if(UnityEngine.Random.Range(0,100) < 50) {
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
		// Also reached when the leaving branch breaks out of the loop.
		PerformerState = State.EndPerformance;
	}
	
	private System.Collections.IEnumerator _Wait() {
		PerformerState = State.Wait;
		SetLookDirection(IceStage.GetVisitorCenter());
		animeManager.PlayLoop(CharaAnime.Wait);

		// Every 5 seconds of waiting the character plays SurpriseMute; after 30 seconds it keeps
		// waiting only while the stage has visitors.
		float actionInterval = 5;
		float actionTimer = 0;
		float waitLimit = 30;
		while(!RequestingAbort() && PerformerState == State.Wait &&
			  (waitLimit > 0 || IceStage.ExistVisitor())) {
			float dt = Time.deltaTime;
			actionTimer += dt;
			waitLimit -= dt;

			// Marked Move while this pass yields; if StartPerformance changes the state meanwhile,
			// the reset below leaves it alone and the loop exits.
			PerformerState = State.Move;
			if(actionTimer > actionInterval) {
				PlayAnimeAsync(CharaAnime.SurpriseMute);
				yield return null;
				PlayLoop(CharaAnime.Wait);
				// Subtracting instead of zeroing keeps the overshoot, so the next action falls 5
				// seconds after the previous one was due.
				actionTimer -= actionInterval;
			}

			Vector3 waitPoint = IceStage.GetPerformerWaitPoint(performer);
			// Walks back only when more than 0.1 units away (squared distance 0.01).
			if((GetPosition() - waitPoint).sqrMagnitude > 0.01f) {
				GotoWalkLiner(waitPoint);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			if(PerformerState == State.Move) PerformerState = State.Wait; // 強制リセット.


			_CheckFull();


			SetLookDirection(IceStage.GetVisitorCenter());
			
			yield return null;
		}

		// An abort request, or 30 s passed with no visitors, gives up the slot, plays a reaction
		// and quits; a state changed by StartPerformance falls through to the show instead.
		if(RequestingAbort() || (waitLimit < 0 && !IceStage.ExistVisitor())) {
			PerformerState = State.Abort;

			_Release();

			if(RequestingAbort()) {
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

	private System.Collections.IEnumerator _MoveOnStage(IceStage.Route perfomerInRoute) {

		Vector3 startPos = character.transform.localPosition;
		// Point the character slides back to if it is knocked off: offset by -0.1 in x and y and
		// -1.01 in z from where it entered.
		startPos += new Vector3(-0.1f, -0.1f, -1.01f);	// ちょい前のめり.
		foreach(var rp in perfomerInRoute.routes) {
			Vector3 p = decoparts.TransformPoint(rp.routePosition);
			SetLookDirection(p);

			if(rp.isjumpMove) {
				PlayJumpMotionAsync (p , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);	// アニメーション強制
				yield return null;

				// Range(0,99) returns 0 to 98, so a fall happens with chance tumbleProb in 99; a
				// second roll against wipeoutProb decides whether the fall knocks the performer
				// off the stage.
				if(UnityEngine.Random.Range(0,99) < IceStage.tumbleProb ) {		//! 転ぶかどうか
					animeManager.PlayLoop(CharaAnime.Run);

					for(float t = 0f; t < 1.0f; t+= Time.deltaTime) yield return null;

					if(UnityEngine.Random.Range(0,99) < IceStage.wipeoutProb ) {
						wipeouted[performer.index] = true;

						animeManager.PlayLoop(CharaAnime.Tumble);
						float maxTime = animeManager.GetAnimeLength(CharaAnime.Tumble);
						for(float t = 0f; t < maxTime; t += Time.deltaTime) {
							character.transform.localPosition = Vector3.Lerp(p, startPos, Mathf.Clamp01(t / maxTime));
							yield return null;
						}
						// Subtracting -1.02 raises z by 1.02, so z ends 0.01 greater than at
						// entry.
						startPos.z -= -1.02f;
						SetPosition(startPos);
						PlayAngryOrHeartBrokenAnimeAsync();
						yield return null;
					} else {
						PlayAnimeAsync(CharaAnime.Tumble);
						yield return null;
						PlayAngryOrHeartBrokenAnimeAsync();
						yield return null;
					}
				}

			} else {
				GotoRunningLinerNoNormalize(p, false, 1.0f, false);
				yield return null;
			}
		}
	}

	private void _Release() {
		// Does nothing before the routine has set the stage and a slot.
		if(performer != null && IceStage != null) {
			IceStage.ReleasePerformer(performer);
		}
	}

	private void _ActiveMicstand() {
		micstand = IceStage.SetActiveMicstand(this.performer);
	}

	private void _InactiveMicstand() {
		// Returns at once when no stand is out, so a second call does nothing.
		if(micstand == null) return;
		if(IceStage != null)  IceStage.SetInactiveMicstand(this.micstand);
		micstand = null;
	}

	private void _LookAtherPerformer() {
		var ps = IceStage.GetPerformers();
		// Up to five random picks look for someone other than this performer; if every pick is
		// this performer, the facing stays as it was.
		if(ps.Count <= 1) return;

		for(int i = 0; i < 5; ++i) {
			var p = ps[UnityEngine.Random.Range(0, ps.Count)];
			if(p == performer) continue;
			
			if(p != null && p.chara != null) {
				SetLookDirection(p.chara.transform.localPosition);
			}
			break;
		}
	}

	private void _PlaySing() {
		var sound = EL_Singleton<SoundManager>.GetInstance();
		if(!sound.IsPlayingSE(SoundManager.SE.Vocal)) {
			sound.Play(SoundManager.SE.Vocal, -1);
		}
	}

	private float calcHeight(float a, float q, float t) {
		// Non-positive a or q gives no lift. The curve -a(x - √(q/a))² + q with x = 2√(q/a)·t is 0
		// at t 0 and 1 and q at t 0.5; for a 4, q 1, t 0.25: x is 0.25 and the height is 0.75.
		if(a <= 0.0f || q <= 0.0f) return 0f;
		float xIntercept = Mathf.Sqrt(q / a);
		float x = 2.0f * xIntercept * t;
		float y = -a * Mathf.Pow( (x - xIntercept), 2f) + q;

		return y;
	}

	private void _Log(string str) {
		Debug.Log(str);
	}
}
