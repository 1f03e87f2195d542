/*
 * Drives a character through a scripted visit to the AliceBottle decoration, as a bottle or as a
 * bath depending on the decoration's StateType. DecopartsRoutine runs first: it caches the
 * decoration and its RoutineParam, runs to the entry point, waits, and then hands control to
 * _RouteBottle or _RouteSingleBath. In each route an ACTOR jumps in, slides to the action point,
 * loops idle animations until the play time ends or an abort is requested, then slides back and
 * jumps out. A VISITOR only walks up, waits and walks back. Both roles end with a random reaction
 * from _RandomAnimation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_AliceBottle : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned only when DecopartsRoutine starts, so it stays null for a state that finishes
	/// before then.
	/// </summary>
	AliceBottle.RoutineParam m_Param;
	AliceBottle m_Decoparts;
	
	// 生成
	public CharacterState_Decoparts_AliceBottle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AliceBottle)
	{
	}
	
	// 終了
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0.0f);
		// Both fields are set only once the routine has started; this guard keeps a state ended
		// early from calling Finish with no parameters.
		if(decoparts != null && m_Param != null)
			((AliceBottle)decoparts).Finish(m_Param.useFlag, m_Param.index);
	}
	
	// 移動処理
	protected override IEnumerator OnDecopartsMoving()
	{
		// Undoes the shadow and rotation changes and stops the decoration's playback before the
		// base moving logic takes over.
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		
		if(decoparts != null)
			((AliceBottle)decoparts).KillPlay();

		return base.OnDecopartsMoving();
	}
	
	// サブルーチン実体
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (AliceBottle)decoparts;
		m_Param = (AliceBottle.RoutineParam)param_;
		
		// The param points are offsets from the decoration's local position, so the same param
		// works wherever the decoration is placed.
		Vector3 entryPoint = this.decoparts.transform.localPosition + m_Param.entryPoint;

		GotoRunningLiner(entryPoint);
		animeManager.PlayLoop(CharaAnime.Wait);

		// Waits twice waitTimeOnTop; for example, 1.5 gives a 3 second pause before the route
		// starts.
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2.0f);

		AliceBottle.ActorStateType type = m_Decoparts.StateType;

		// Any StateType other than BOTTLE or BATH runs no route, and the routine ends after one
		// frame.
		switch(type)
		{
			case AliceBottle.ActorStateType.BOTTLE: yield return null; RunAsyncAndBlockedResume(_RouteBottle(m_Param)); break;
			case AliceBottle.ActorStateType.BATH: RunAsyncAndBlockedResume(_RouteSingleBath(m_Param)); yield return null; break;
		}

		yield return null;
	}

	private IEnumerator _RouteBottle(AliceBottle.RoutineParam pParam)
	{
		m_Param = pParam;
		Vector3 entryPoint	= this.decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 middlePoint	= this.decoparts.transform.localPosition + m_Param.middlePoint;
		Vector3 actionPoint = this.decoparts.transform.localPosition + m_Param.actionPoint;
		playing = true;

		if (m_Param.State == AliceBottle.ActionState.ACTOR)
		{
			// Visitors read Actor to pick their waiting animation, so the actor registers itself
			// before it jumps in.
			m_Decoparts.Actor = this.character;
			m_Decoparts.ToggleLid(true, false);
			SetLookDirection(middlePoint);
			PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
            yield return null;

			animeManager.PlayLoop(CharaAnime.Wait);
            {
                // Slides from middlePoint to actionPoint over SitTime; with SitTime 1.0 and 0.25 s
                // frames the character is 25%, 50%, 75% and 100% of the way. Vector3.Lerp clamps
                // t/time, so an overshoot on the last frame stays at actionPoint.
                float t = 0.0f, time = m_Decoparts.SitTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    SetPosition(Vector3.Lerp(middlePoint, actionPoint, t / time));
                    yield return null;
                }
            }
            yield return null;

			{
				float nowTime = 0.0f;
				float playTime = m_Decoparts.GetPlayTime();
				float actionTime = 0.0f;
				float actionInterval = 0.0f;
				float rippleInterval = 0.0f;
				float rippleTime = 0.0f;
				// Each idle animation is held for this many of its own loops before a new one is
				// picked.
				float animeCount = 6.0f;

				animeManager.PlayLoop(CharaAnime.Wait);

				while (nowTime < playTime && !RequestingAbort())
				{
					// actionTime is zero only on the first pass and after a reset below, so a new
					// random idle animation is chosen once per actionInterval.
					if (actionTime == 0.0f)
					{
						// 待機（主に鼻歌）
						switch(Random.Range(0, 2))
						{
							// The integer Random.Range excludes its upper bound, so only cases 0
							// and 1 can occur; a Turn clip 0.8 s long is held for 4.8 s.
							case 0: actionInterval = animeManager.GetAnimeLength(CharaAnime.Turn) * animeCount; animeManager.PlayLoop(CharaAnime.Turn); break;
							case 1: actionInterval = animeManager.GetAnimeLength(CharaAnime.Sing) * animeCount; animeManager.PlayLoop(CharaAnime.Sing); break;
						}

						rippleInterval = actionInterval;
					}
					
					// There are two yields on each pass, and the counters advance before each one,
					// so every frame's time is counted.
					nowTime += Time.deltaTime;
					actionTime += Time.deltaTime;
					rippleTime += Time.deltaTime;
					
					if (actionInterval < actionTime)
					{
						actionTime = 0.0f;
					}
					yield return null;
					nowTime += Time.deltaTime;
					actionTime += Time.deltaTime;
					rippleTime += Time.deltaTime;

					if ((rippleInterval / animeCount) < rippleTime)
					{
						rippleTime = 0.0f;
					}
					yield return null;
				}
			}
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;

            {
                float t = 0.0f, time = m_Decoparts.SitTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    // Returns to middlePoint shifted by JumpOffset as adjusted by RevisionTurn for
                    // the decoration's turn state.
                    SetPosition(Vector3.Lerp(actionPoint, middlePoint + m_Decoparts.RevisionTurn(m_Decoparts.JumpOffset), t / time));
                    yield return null;
                }
            }
            SetLookDirection(entryPoint);
            PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
            yield return null;
			
			// Called with true as the second argument here, where it was false on the way in.
			m_Decoparts.ToggleLid(true, true);
			m_Decoparts.ResetCharacter();
			yield return null;
		}
		else
		if (m_Param.State == AliceBottle.ActionState.VISITOR)
		{
			SetLookDirection(middlePoint);
			GotoWalkLiner(middlePoint, null);
			yield return null;

			KeepGotoNoNormalize(actionPoint);
			GotoWalkLiner(actionPoint, null);
			yield return null;

			{
				float playTime = m_Decoparts.GetPlayTime();
				float time		= 0.0f;
				float interval	= 0.0f;
				// The wait animation is reissued every tenth of the play time; a 20 s play time
				// reissues it about every 2 s.
				float timer		= playTime / 10.0f;

				while (time < playTime && !RequestingAbort())
				{
					time += Time.deltaTime;

					if (interval == 0.0f)
					{
						// Faces away while no actor is inside and turns to the front once an actor
						// has been registered.
						animeManager.PlayLoop((m_Decoparts.Actor == null) ? CharaAnime.Back_Wait : CharaAnime.FrontWait);
						yield return null;
					}
					
					interval += Time.deltaTime;

					if (interval > timer)
					{
						interval = 0.0f;
					}
					yield return null;
				}
			}
			yield return null;

			SetLookDirection(entryPoint);
			GotoWalkLiner(entryPoint, null);
			yield return null;
		}

		// Cleared before the reaction, so the reaction plays after the visit is no longer marked
		// as playing.
		playing = false;

		RunAsyncAndBlockedResume(_RandomAnimation());
		
		yield return null;
	}

	private IEnumerator _RouteSingleBath(AliceBottle.RoutineParam pParam)
	{
		m_Param = pParam;
		Vector3 entryPoint	= this.decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 middlePoint	= this.decoparts.transform.localPosition + m_Param.middlePoint;
		Vector3 actionPoint = this.decoparts.transform.localPosition + m_Param.actionPoint;
		playing = true;

		if (m_Param.State == AliceBottle.ActionState.ACTOR)
		{
			m_Decoparts.Actor = this.character;
			SetLookDirection(middlePoint);
			PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
            yield return null;

			animeManager.PlayLoop(CharaAnime.Wait);
            {
                float t = 0.0f, time = m_Decoparts.SitTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    SetPosition(Vector3.Lerp(middlePoint, actionPoint, t / time));
                    yield return null;
                }
            }
            yield return null;

			{
				float nowTime = 0.0f;
				float playTime = m_Decoparts.GetPlayTime();
				float actionTime = 0.0f;
				float actionInterval = 0.0f;
				float rippleInterval = 0.0f;
				float rippleTime = 0.0f;
				float animeCount = 6.0f;

				animeManager.PlayLoop(CharaAnime.Wait);
				// Faces left or right to match whether the decoration is turned.
				character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right);

				while (nowTime < playTime && !RequestingAbort())
				{
					m_Decoparts.ToggleWaterRoot(true);

					if (actionTime == 0.0f)
					{
						// 待機（主に鼻歌）
						switch(Random.Range(0, 3))
						{
							case 0: actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * animeCount; animeManager.PlayLoop(CharaAnime.GladMute); break;
							case 1: actionInterval = animeManager.GetAnimeLength(CharaAnime.Sing) * animeCount; animeManager.PlayLoop(CharaAnime.Sing); break;
							// This pose is held eight times longer than the others; a 0.5 s clip
							// gives 0.5 × 6 × 8 = 24 s.
							case 2: actionInterval = animeManager.GetAnimeLength(CharaAnime.SigPoseReserve) * animeCount * 8.0f; animeManager.PlayLoop(CharaAnime.SigPoseReserve); break;
						}

						rippleInterval = actionInterval;
					}

					// A ripple is spawned at the character's position each time rippleTime has
					// been reset to zero.
					if (rippleTime == 0.0f)
					{
						m_Decoparts.RippleCreate(GetPosition());
					}
					
					nowTime += Time.deltaTime;
					actionTime += Time.deltaTime;
					rippleTime += Time.deltaTime;
					
					if (actionInterval < actionTime)
					{
						actionTime = 0.0f;
					}
					yield return null;

					// rippleInterval divided by animeCount is one length of the current clip, so
					// about one ripple is made per animation loop.
					if ((rippleInterval / animeCount) < rippleTime)
					{
						rippleTime = 0.0f;
					}
					yield return null;
				}
			}
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;

            {
                float t = 0.0f, time = m_Decoparts.SitTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    SetPosition(Vector3.Lerp(actionPoint, middlePoint + m_Decoparts.RevisionTurn(m_Decoparts.JumpOffset), t / time));
                    yield return null;
                }
            }
            SetLookDirection(entryPoint);
            PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
            yield return null;
			
			m_Decoparts.ResetCharacter();
			// The water is switched on during every pass of the bath loop and switched off only
			// here, after the actor leaves.
			m_Decoparts.ToggleWaterRoot(false);
			yield return null;
		}
		else
		if (m_Param.State == AliceBottle.ActionState.VISITOR)
		{
			SetLookDirection(middlePoint);
			GotoWalkLiner(middlePoint, null);
			yield return null;

			KeepGotoNoNormalize(actionPoint);
			GotoWalkLiner(actionPoint, null);
			yield return null;

			{
				float nowTime = 0.0f;
				float playTime = m_Decoparts.GetPlayTime();
				float actionTime = 0.0f;
				float actionInterval = 0.0f;

				while (nowTime < playTime && !RequestingAbort())
				{
					if (actionTime == 0.0f)
					{
						animeManager.PlayLoop((m_Decoparts.Actor == null) ? CharaAnime.Back_Wait : CharaAnime.FrontWait);
						yield return null;
					}
					
					nowTime += Time.deltaTime;
					actionTime += Time.deltaTime;
					
					if (actionInterval < actionTime)
					{
						actionTime = 0.0f;
					}
					yield return null;
				}
			}
			
			SetLookDirection(entryPoint);
			GotoWalkLiner(entryPoint, null);
			yield return null;
		}

		playing = false;

		RunAsyncAndBlockedResume(_RandomAnimation());
		
		yield return null;
	}
	
	/// <summary>
	/// Picks one of three one-shot reactions with equal chance.
	/// </summary>
	private IEnumerator _RandomAnimation()
	{
		switch (Random.Range(0, 3))
		{
			case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
			case 2: PlayAnimeAsync(CharaAnime.Surprise); yield return null; break;
		}

		yield return null;
	}

	/// <summary>
	/// Sets the character's back or front and its side from the entry direction, and mirrors the
	/// side when objManager reports the room as turned.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();

			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

}
