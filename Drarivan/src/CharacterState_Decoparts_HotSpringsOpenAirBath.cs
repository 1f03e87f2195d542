/*
 * Moves a character through a hot-spring decoration as a small state machine. DecopartsRoutine
 * caches the decoration component and its RoutineParam, then steps from WAIT to ACTION to FINISH
 * until a step sets ABORT or an abort is requested. ACTION plays the parameter's list of moves: a
 * stay animation, a jump or a timed walk, with splash particles at the start or end. FINISH walks
 * to the exit point and plays a random reaction. OnFinished and OnDecopartsMoving use the cached
 * fields to finish the decoration or stop its bell.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HotSpringsOpenAirBath : CharacterState_DecopartsBase
{
	private HotSpringsOpenAirBath m_Deco;

	private HotSpringsOpenAirBath.RoutineParam m_Param;

	/// <summary>
	/// Holds the current step of the routine loop; each step's coroutine sets the next one, and
	/// ABORT ends the loop.
	/// </summary>
	private HotSpringsOpenAirBath.MoveState m_CurrentState;

	public CharacterState_Decoparts_HotSpringsOpenAirBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HotSpringsOpenAirBath)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		playing = false;
		// Both fields are set only by DecopartsRoutine, so Finish is skipped if the routine never
		// started.
		if (m_Deco != null && m_Param != null)
		{
			m_Deco.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The playing flag is cleared and the bell stopped before the base moving behaviour runs,
		// with the same guard as OnFinished.
		playing = false;
		if (m_Deco != null && m_Param != null)
		{
			m_Deco.StopBellAnimation();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = decoparts.GetComponent<HotSpringsOpenAirBath>();
		m_Param = (HotSpringsOpenAirBath.RoutineParam)param_;
		m_CurrentState = HotSpringsOpenAirBath.MoveState.WAIT;
		playing = true;
		// Each pass runs the current step to completion through RunAsyncAndBlockedResume, then
		// checks whether that step left ABORT as the state.
		while (!RequestingAbort())
		{
			switch (m_CurrentState)
			{
			case HotSpringsOpenAirBath.MoveState.WAIT:
				RunAsyncAndBlockedResume(_Wait());
				yield return null;
				break;
			case HotSpringsOpenAirBath.MoveState.ACTION:
				RunAsyncAndBlockedResume(_Action());
				yield return null;
				break;
			case HotSpringsOpenAirBath.MoveState.FINISH:
				RunAsyncAndBlockedResume(_Finish());
				yield return null;
				break;
			default:
				// An unknown state turns into ABORT, so the loop ends rather than spinning.
				m_CurrentState = HotSpringsOpenAirBath.MoveState.ABORT;
				yield return null;
				break;
			}
			if (m_CurrentState == HotSpringsOpenAirBath.MoveState.ABORT)
			{
				playing = false;
				break;
			}
		}
		yield return null;
	}

	private IEnumerator _Wait()
	{
		m_CurrentState = HotSpringsOpenAirBath.MoveState.ACTION;
		yield return null;
	}

	private IEnumerator _Action()
	{
		// Actions run in list order and null entries are skipped; a missing or empty list goes
		// straight to FINISH.
		if (m_Param.actions != null && m_Param.actions.Count > 0)
		{
			int index = 0;
			while (index < m_Param.actions.Count)
			{
				if (m_Param.actions[index] != null)
				{
					HotSpringsOpenAirBath.ActionParam actionParam = m_Param.actions[index];
					Vector3 basePosition = GetPosition();
					Vector3 targetPosition = actionParam.p;
					// The rotation is mirrored when the decoration is turned, so a charaRotate of
					// 15 becomes -15.
					float charactorRotate = (!m_Deco.IsTurned()) ? actionParam.charaRotate : (0f - actionParam.charaRotate);
					float speed = actionParam.speed;
					int aniCount = actionParam.actionCount;
					Character.DIRECTION oldDirection = character.Direction;
					// The side comes from the direction of travel, and isRight flips it: moving
					// from x 2 to x 1 passes true with isRight false and false with isRight true.
					character.SetLeftOrRight(basePosition.x > targetPosition.x ^ actionParam.isRight);
					character.SetFrontOrBack(actionParam.isFront);
					Character.DIRECTION direction = character.Direction;
					// The sprite is refreshed only when the facing actually changed.
					if (direction != oldDirection)
					{
						animeManager.UpdateImage();
					}
					if (actionParam.isSplashBegin)
					{
						m_Deco.CreateParticle(basePosition);
					}
					// A stay action snaps to the target and plays in place: Sleeping loops for
					// actionCount seconds, while Wait and Jump1 use the helper routines below.
					if (actionParam.isStay)
					{
						SetPosition(targetPosition);
						switch (actionParam.anime)
						{
						case CharaAnime.Wait:
							RunAsyncAndBlockedResume(_View());
							yield return null;
							break;
						case CharaAnime.Sleeping:
							animeManager.PlayLoop(CharaAnime.Sleeping);
							WaitForSecondWithRequestingAbort(aniCount);
							yield return null;
							break;
						case CharaAnime.Jump1:
							RunAsyncAndBlockedResume(_Play());
							yield return null;
							break;
						default:
							PlayAnimeAsync(actionParam.anime, aniCount, false);
							yield return null;
							break;
						}
					}
					else if (actionParam.isJump)
					{
						PlayJumpMotionAsync(targetPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
						yield return null;
					}
					else
					{
						animeManager.UpdateImage();
						// The walk time is the 2D distance divided by speed, ignoring z, so a
						// 3-unit move at speed 1.5 takes 2 seconds.
						PlayLoopAnimeAndTransformAsync(actionParam.anime, targetPosition, charactorRotate, ((Vector2)(targetPosition - basePosition)).magnitude / speed);
					}
					if (actionParam.isSplashEnd)
					{
						m_Deco.CreateParticle(targetPosition);
					}
					yield return null;
				}
				index++;
			}
		}
		m_CurrentState = HotSpringsOpenAirBath.MoveState.FINISH;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		SetLookDirection(m_Param.exitPoint);
		KeepGotoNoNormalize(m_Param.exitPoint);
		yield return null;
		// Integer Random.Range excludes its upper bound, so this picks 0 or 1 with equal chance.
		switch (Random.Range(0, 2))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
		}
		// ABORT makes DecopartsRoutine clear playing and leave its loop.
		m_CurrentState = HotSpringsOpenAirBath.MoveState.ABORT;
		yield return null;
	}

	private IEnumerator _View()
	{
		// Runs four rounds, each a look-around followed by one second of the idle loop.
		int actionCount = 4;
		while (actionCount > 0)
		{
			LookAround(2f, false, 0.5f);
			yield return null;
			animeManager.PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
			actionCount--;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator _Play()
	{
		int termCount = 0;
		// Runs a random number of terms, each a random number of GladMute hops followed by one
		// Wait animation; both loops also stop on an abort request.
		int maxTermCount = Random.Range(m_Deco.minTermCount, m_Deco.maxTermCount);
		while (termCount < maxTermCount && !RequestingAbort())
		{
			int jumpCount = 0;
			int lastRippleCount = -1;
			int maxJumpCount = Random.Range(m_Deco.minJumpCount, m_Deco.maxJumpCount);
			while (jumpCount < maxJumpCount && !RequestingAbort())
			{
				SetDirection(false);
				character.SetFront();
				animeManager.Play(CharaAnime.GladMute);
				exSpriteAnimation anime = animeManager.exSpriteAnime;
				while (animeManager.IsPlaying())
				{
					// Spawns one ripple per hop when frame 6 is reached; lastRippleCount keeps
					// later polls of the same frame from spawning another.
					if (anime.GetCurFrameIndex() == 6 && lastRippleCount != jumpCount)
					{
						m_Deco.CreateParticle(character.transform.position);
						lastRippleCount = jumpCount;
					}
					yield return null;
				}
				jumpCount++;
				yield return null;
			}
			animeManager.Play(CharaAnime.Wait);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			termCount++;
			yield return null;
		}
		yield return null;
	}
}
