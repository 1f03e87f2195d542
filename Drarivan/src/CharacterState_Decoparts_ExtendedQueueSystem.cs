/*
 * Keeps a character waiting in an ExtendedQueueSystem line until it reaches the front and the
 * decoration accepts it. The character then runs to the decoration's entry point and changes to
 * the queue's transitionState. Each frame, the main loop reacts to a change of neighbouring
 * character and periodically rechecks its wait point, moving up while the point ahead is free.
 * Every actionInterval it also picks an idle action such as sleeping, looking around or dancing.
 * Taps, WakeUp and BeSkiped arrive from outside and are consumed by _Sleep and the main loop. On
 * abort the character may show anger, then releases its wait point and quits.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterState_Decoparts_ExtendedQueueSystem : CharacterState_DecopartsBase {
	private ExtendedQueueSystem queue;
	private bool taped = false;
	
	private float sleepTime = 0f;
	/// <summary>
	/// True only while more than three seconds of the sleep countdown remain.
	/// </summary>
	public bool Sleeping {
		get { return sleepTime > 3f; }
	}
	/// <summary>
	/// When set, _Sleep follows a normal wake-up with a look-around.
	/// </summary>
	public bool BeSkiped = false;
	private bool wakeup = false;
	
	/// <summary>
	/// Passed to the queue's NextWaitPoint to find the point ahead.
	/// </summary>
	public int WaitPointIndex = -1;
	
	//constructor
	public CharacterState_Decoparts_ExtendedQueueSystem (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_ExtendedQueueSystem)
	{
	}
	
	//終了時にコールされる
	public override void OnFinished(){
		base.OnFinished();
		
		if(queue != null){
			queue.ReleaseWaitPointSafe(this);
		}
		
		playing = false;
	}

	protected override void TapReaction() 
	{
		// Only records the tap; _Sleep and the main loop read it and clear it.
		taped = true;
	}
	
	IEnumerator _Sleep(){
		wakeup = false;
		sleepTime = UnityEngine.Random.Range(queue.minSleepTime, queue.maxSleepTime);
		if(queue.fixedSleepDirection){
			// The XOR mirrors the configured side when the decoration is turned.
			character.SetLeftOrRight(queue.sleepDirection ^ decoparts.IsTurned());
		}
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Sleeping);
		while(sleepTime > 0f && ! RequestingAbort()){
			if(taped){
				taped = false;
				// 80% of taps wake the character with surprise and leave at once, which skips
				// SleepEnd and the look-around. The other 20% show anger, fall asleep again and
				// restart a fresh random sleep length.
				if(UnityEngine.Random.Range(0, 100) < 80){
					sleepTime = 0f;
					
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
					yield break;
				}else{
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;
					
					animeManager.PlayLoop(CharaAnime.Sleeping);
					sleepTime = UnityEngine.Random.Range(queue.minSleepTime, queue.maxSleepTime);
				}
			}
			else if(wakeup){
				wakeup = false;
				
				sleepTime = 0f;
				break;
			}
			
			float dt = Time.deltaTime;
			sleepTime -= dt;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		
		if(BeSkiped){
			if( ! RequestingAbort()){
				RunAsyncAndBlockedResume(_LookAround());
				yield return null;
			}
		}
	}
	
	public void WakeUp(){
		wakeup = true;
	}
	
	IEnumerator _LookAround(){
		animeManager.PlayLoop(CharaAnime.Wait);
		character.SetFront();
		
		float time = UnityEngine.Random.Range(queue.minLookAround, queue.maxLookAround);
		float action = 0f;
		
		while(time > 0f && ! RequestingAbort()){
			// A random side is chosen every half second. Subtracting 0.5 keeps the remainder, so
			// with 0.6 accumulated the next choice comes 0.4 seconds later. The image is refreshed
			// only when the side actually changed.
			if(action > 0.5f){
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				action -= 0.5f;
				if(character.Direction != beforeDirection){
					animeManager.UpdateImage();
				}
			}
			
			float dt = Time.deltaTime;
			time -= dt;
			action += dt;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// The front character gets false. Others get whether the next wait point is occupied, so false
	/// means the character may move up.
	/// </summary>
	private bool _IsWaitedOnNext(){
		if(queue.IsTop(this)){
			return false;
		}else{
			return queue.IsWaited(queue.NextWaitPoint(WaitPointIndex));
		}
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		playing = true;
		ExtendedQueueSystem.RoutineParam param = param_ as ExtendedQueueSystem.RoutineParam;
		queue = param.extendedQueueSystem;
		// If the queue refuses the assignment, the routine ends without queueing.
		if(! queue.Assign(this, param)){
			yield break;
		}
		
		CharacterState_Decoparts_ExtendedQueueSystem nextChara = queue.GetNextChara(this);
		float actionTimer = 0f;
		float checkTimer = 0f;
		bool useDecoparts = false;
		bool first = true;
		int random = 0;
		while( ! RequestingAbort()){
			float dt = Time.deltaTime;
			
			CharacterState_Decoparts_ExtendedQueueSystem currentNext = queue.GetNextChara(this);
			// Anger is shown when GetNextChara returns a different non-null character from last
			// frame.
			if(nextChara != null &&  currentNext != null && ! object.ReferenceEquals(nextChara, currentNext)){
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
			nextChara = currentNext;
			
			checkTimer -= dt;
			if(checkTimer <= 0f){
				KeepGotoNoNormalize(queue.GetWaitPointPosition(this));
				yield return null;
				
				// This uses cumulative rolls on 0–99. For example, wakeupParsentOnSkippable 20 and
				// skippedParsentOnSkippable 30 give a wake-up of the next character on 0–19 and a
				// skip on 20–49.
				if(queue.IsSkippable(this)){
					random = UnityEngine.Random.Range(0, 100);
					if((random -= queue.wakeupParsentOnSkippable) < 0){
						PlayAnimeAsync(CharaAnime.GladMute2, 2);
						yield return null;
						
						queue.WalkupNextChara(this);
					}else if((random -= queue.skippedParsentOnSkippable) < 0){
						queue.SkipWaitPoint(this);
						Vector3 p = queue.GetSkipPointPosition(this);
						// Cleared so that the neighbour change caused by skipping does not trigger
						// anger on the next frame.
						nextChara = null;
						
						PlayAnimeAsync(CharaAnime.Wait, 3);
						yield return null;
						GotoRunningLinerNoNormalize(p, false, 1f);
						yield return null;
						GotoRunningLinerNoNormalize(queue.GetWaitPointPosition(this), false, 1f);
						yield return null;
					}
				}

				// Moves up one point per pass while the point ahead is free. The front character
				// instead tries to be accepted, then leaves the loop either way.
				while(! _IsWaitedOnNext()){
					if(queue.IsTop(this)){
						if(decoparts.AcceptableFromQueue() && queue.TryAccept()){
							useDecoparts = true;
						}
						break;
					}
					
					if(queue.IsSleepingPrevChara(this)){
						if(UnityEngine.Random.Range(0, 100) < 50){
							SetLookDirection(queue.GetPrevWaitPointPosition(this));
							PlayAnimeAsync(CharaAnime.GladMute2, 2);
							yield return null;
							queue.WalkupPrevChara(this);
						}
					}

					queue.MoveNextWaitPoint(this);
					Vector3 p = queue.GetWaitPointPosition(this);
					// Only the first round advances with KeepGotoNoNormalize; later rounds walk.
					if(first){
						KeepGotoNoNormalize(p);
					}else{
						GotoWalkLinerNoNormalize(p, null);
					}
					yield return null;
				}
				if(useDecoparts){
					break;
				}
				
				checkTimer = UnityEngine.Random.Range(queue.minCheckInterval, queue.maxCheckInterval);
			}
			animeManager.PlayLoop(CharaAnime.Wait);
			
			first = false;
			
			actionTimer += dt;
			if(taped){
				taped = false;
				
				if(UnityEngine.Random.Range(0, 100) < 70){
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
				}else{
					PlayAnimeAsync(CharaAnime.Glad);
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Wait);
			}
			
			// Idle actions run once per actionInterval; subtracting the interval carries any
			// overshoot into the next one.
			if(actionTimer < queue.actionInterval){
				yield return null;
				continue;
			}
			actionTimer -= queue.actionInterval;
			
			random = UnityEngine.Random.Range(0, 100);
			
			// The first percentage whose subtraction goes negative wins. The subtraction also
			// happens for the front character, which never sleeps, so its reduced roll falls
			// through to the later ranges.
			if((random -= queue.sleepParsent) < 0 && ! queue.IsTop(this)){
				RunAsyncAndBlockedResume(_Sleep());
				yield return null;
				
				// Forces a wait-point recheck on the next frame, and clears nextChara so that a
				// neighbour change during sleep does not trigger anger.
				checkTimer = 0f;
				nextChara = null;
				animeManager.PlayLoop(CharaAnime.Wait);
			}else if((random -= queue.lookAroundParsent) < 0){
				RunAsyncAndBlockedResume(_LookAround());
				yield return null;
			}else if((random -= queue.lookToDecoparts) < 0){
				SetLookDirection(decoparts.GetCenter());

				if(decoparts != null && decoparts.Working){
					PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4));
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait);
				}
			}else if((random -= queue.turnParsent) < 0){
				character.SetLeftOrRight();
				PlayAnimeAsync(CharaAnime.FastTurn, UnityEngine.Random.Range(5, 10));
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}else if((random -= queue.danceParsent) < 0){
				bool left = Util.RandomBool();
				character.SetLeftOrRight(left);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;

				character.SetLeftOrRight(!left);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;

				PlayLoop(CharaAnime.Wait);
			}else if(queue.IsTop(this)){
				SetLookDirection(decoparts.GetCenter());
			}else{
				SetLookDirection(queue.GetNextWaitPointPosition(this));
			}
			yield return null;
		}
		
		// The loop ends only on an abort or after acceptance; after acceptance the wait point is
		// released before the run to the entry point.
		if( ! RequestingAbort()){
			if(useDecoparts){
				queue.ReleaseWaitPointSafe(this);
				GotoRunningLinerNoNormalize(decoparts.TransformPoint(queue.entryPoint), false, 1f);
				yield return null;
				
				if( ! RequestingAbort()){
					ChangeState(queue.transitionState, new DecopartsManager.Param(decoparts, null, queue.transitionState));
					yield break;
				}
			}
		}
		
		// This is also reached when an abort arrives during the run to the entry point.
		if(RequestingAbort()){
			// There is an 80% chance of an angry or heartbroken reaction before leaving.
			if(UnityEngine.Random.Range(0, 100) < 80){
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			
			queue.ReleaseWaitPointSafe(this);
			QuitCurrentState();
			yield return null;
		}else{
			queue.ReleaseWaitPointSafe(this);
		}
	}
}
