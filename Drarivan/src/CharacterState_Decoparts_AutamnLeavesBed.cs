/*
 * Drives a character through a timed visit to an autumn decoration, either a leaf bed (in its
 * leaves-bed or waterfall layout) or a saury grill, and picks the route from the runtime type of
 * the routine parameter. DecopartsRoutine stores that parameter in m_Param and starts one of
 * _RouteBed, _RouteWaterFall or _RouteSaury. OnFinished later reads the same m_Param to call the
 * matching decoration's Finish with its useFlag. OnDecopartsMoving resets the decoration's
 * transform and effects before handing over to the base move routine. Both leaf-bed routes end
 * with _RandomAnimation, while the saury route ends by running back to its entry point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_AutamnLeavesBed : CharacterState_DecopartsBase
{
	/// <summary>
	/// Routine parameter kept from DecopartsRoutine so OnFinished can tell which decoration type
	/// was used. It stays null if the routine never ran, and then OnFinished calls no Finish at
	/// all.
	/// </summary>
	private object m_Param;

	/// <summary>
	/// The param and resume arguments are not read here; the parameter reaches this state later
	/// through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_AutamnLeavesBed(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AutamnLeavesBed)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		// Each block casts decoparts to the type implied by the parameter, so a parameter whose
		// type does not match the decoration makes the cast throw InvalidCastException.
		if (decoparts)
		{
			if (m_Param is AutamnLeavesBed.RoutineParam)
			{
				AutamnLeavesBed.RoutineParam routineParam = (AutamnLeavesBed.RoutineParam)m_Param;

				AutamnLeavesBed bed = ((AutamnLeavesBed)decoparts);

				if (routineParam != null)
				{
					bed.Finish(routineParam.useFlag);
				}
			}

			if (m_Param is AutamnSaries.RoutineParam)
			{
				AutamnSaries.RoutineParam routineParam = (AutamnSaries.RoutineParam)m_Param;

				AutamnSaries saries = ((AutamnSaries)decoparts);
				if (routineParam != null)
				{
					saries.Finish(routineParam.useFlag);
					// Only the visitor whose parameter index is 0 resets the saury visuals;
					// visitors with other indexes finish without touching them.
					if (routineParam.index == 0)
					{
						saries.ResetSaury();
					}
				}
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts)
		{
			// Restores identity scale and rotation before the move, in case they were changed
			// while the decoration was in use.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			// Leaf particles and saury visuals are reset according to the decoration's actual
			// type, independent of m_Param.
			if (decoparts is AutamnLeavesBed)
			{
				((AutamnLeavesBed)decoparts).ParticleReset();
			}

			if (decoparts is AutamnSaries)
			{
				((AutamnSaries)decoparts).ResetSaury();
			}
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		// The two type checks are independent; a parameter of neither type starts no route, and
		// the routine just yields once.
		if (m_Param is AutamnLeavesBed.RoutineParam)
		{
			AutamnLeavesBed.RoutineParam routineParam = (AutamnLeavesBed.RoutineParam)param_;

			AutamnLeavesBed m_Decoparts = ((AutamnLeavesBed)decoparts);

			// Only LEAVES_BED and WATER_FALL start a route; any other decoration type value starts
			// nothing.
			switch (m_Decoparts.m_DecoType)
			{
				case AutamnLeavesBed.DECO_TYPE.LEAVES_BED:
					{
						RunAsyncAndBlockedResume(_RouteBed(m_Decoparts, routineParam));
					}
					break;
				case AutamnLeavesBed.DECO_TYPE.WATER_FALL:
					{
						RunAsyncAndBlockedResume(_RouteWaterFall(m_Decoparts, routineParam));
					}
					break;
			}
		}

		if (m_Param is AutamnSaries.RoutineParam)
		{
			AutamnSaries.RoutineParam routineParam = (AutamnSaries.RoutineParam)param_;

			AutamnSaries m_Decoparts = ((AutamnSaries)decoparts);

			var deco_type = m_Decoparts.m_DecoType;

			switch (deco_type)
			{
				case AutamnSaries.DECO_TYPE.SAURY:
					{
						RunAsyncAndBlockedResume(_RouteSaury(m_Decoparts, routineParam));
					}
					break;
			}
		}

		yield return null;
	}

	protected IEnumerator _RouteBed(AutamnLeavesBed decoparts, AutamnLeavesBed.RoutineParam param_)
	{
		AutamnLeavesBed.RoutineParam routineParam = param_;

		AutamnLeavesBed m_Decoparts = decoparts;

		// Offsets in the parameter are relative to the decoration, so each is added to its local
		// position to get a point in the character's space.
		Vector3 entryPoint = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 middlePoint = decoparts.transform.localPosition + routineParam.middlePoint;
		Vector3 actionPoint = decoparts.transform.localPosition + routineParam.stayPoint;

		// Float Random.Range, so the stay lasts anywhere from m_MinTime to m_MaxTime, both ends
		// included.
		float totalTime = UnityEngine.Random.Range(
				m_Decoparts.m_MinTime,
				m_Decoparts.m_MaxTime
				);

		GotoRunningLiner(entryPoint, false, true);
		animeManager.PlayLoop(CharaAnime.Wait);

		// Waits twice waitTimeOnTop at the entry point; for example, a value of 1.5 gives a 3
		// second pause before the jump.
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

		SetLookDirection(middlePoint);

		PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;

		playing = true;

		if (routineParam.type == AutamnLeavesBed.ActionType.RANDOM)
		{
			// canSleep is sampled once and drives the start, loop and end motions, so all three
			// always come from the same set.
			bool canSleep = m_Decoparts.CanSleep();

			CharaAnime action = canSleep ? CharaAnime.SwingHammockSleepSitting_Start : CharaAnime.SwingHammockSitting_Start;
			animeManager.Play(action);

			// Leaf particles run only in the sitting variant; the sleeping variant shows none.
			if (!canSleep)
				m_Decoparts.AnimationLeafParticles(routineParam.index, totalTime);

			//座る
			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				// Lerps from the current position, not a fixed start, so the motion eases out, and
				// the factor reaches 1 on the last frame, which lands the character exactly on the
				// target. For example, a 0.5 s reach time at 60 fps starts with a factor of about
				// 0.033. Sleeping ends at actionPoint itself, while sitting ends at actionPoint
				// minus sitOffset. A reach time of 0 or less skips the loop entirely.
				SetPosition(Vector3.Lerp(GetPosition(), canSleep ? actionPoint : actionPoint - routineParam.sitOffset, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			action = canSleep ? CharaAnime.SwingHammockSleepSitting_Wait : CharaAnime.SwingHammockSitting_Wait;
			animeManager.PlayLoop(action);

			WaitForSecondWithRequestingAbort(totalTime);

			yield return null;

			action = canSleep ? CharaAnime.SwingHammockSleepSitting_End : CharaAnime.SwingHammockSitting_End;
			animeManager.Play(action);
			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				// Moves back to middlePoint, the spot the jump landed on, so the return jump
				// starts from there.
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			yield return null;
		}
		else
		{
			// Any type other than RANDOM takes this plain sit-and-swing path.
			animeManager.Play(CharaAnime.Sitdown);

			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint - routineParam.sitOffset, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.LegSwing);

			// Particles start only once the character is seated and are stopped after it has risen
			// back to middlePoint.
			m_Decoparts.AnimationLeafParticles(routineParam.index, totalTime);

			WaitForSecondWithRequestingAbort(totalTime);

			yield return null;

			animeManager.Play(CharaAnime.Situp);

			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			m_Decoparts.StopAnimationLeafParticles(routineParam.index);

			yield return null;
		}

		// playing is true only between reaching middlePoint and leaving it, that is, during the
		// stay itself.
		playing = false;

		SetLookDirection(entryPoint);

		PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;

		// Closes the visit with one random reaction from _RandomAnimation.
		RunAsyncAndBlockedResume(_RandomAnimation());

		yield return null;
	}

	/// <summary>
	/// Same approach and exit as _RouteBed, but without leaf particles and with an extra ACTION
	/// type that walks to the stay point and repeats a pose.
	/// </summary>
	protected IEnumerator _RouteWaterFall(AutamnLeavesBed decoparts, AutamnLeavesBed.RoutineParam param_)
	{
		AutamnLeavesBed.RoutineParam routineParam = param_;

		AutamnLeavesBed m_Decoparts = decoparts;

		Vector3 entryPoint = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 middlePoint = decoparts.transform.localPosition + routineParam.middlePoint;
		Vector3 actionPoint = decoparts.transform.localPosition + routineParam.stayPoint;

		float totalTime = UnityEngine.Random.Range(
				m_Decoparts.m_MinTime,
				m_Decoparts.m_MaxTime
				);

		GotoRunningLiner(entryPoint, false, true);

		SetLookDirection(entryPoint);

		animeManager.PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

		SetLookDirection(middlePoint);

		PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;

		playing = true;

		if (routineParam.type == AutamnLeavesBed.ActionType.RANDOM)
		{
			bool canSleep = m_Decoparts.CanSleep();

			CharaAnime action = canSleep ? CharaAnime.SwingHammockSleepSitting_Start : CharaAnime.SwingHammockSitting_Start;
			animeManager.Play(action);

			//座る
			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), canSleep ? actionPoint : actionPoint - routineParam.sitOffset, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			// Unlike _RouteBed, the awake variant loops ChairSleep_Wait rather than the hammock
			// sitting wait.
			action = canSleep ? CharaAnime.SwingHammockSleepSitting_Wait : CharaAnime.ChairSleep_Wait;
			animeManager.PlayLoop(action);

			WaitForSecondWithRequestingAbort(totalTime);

			yield return null;

			action = canSleep ? CharaAnime.SwingHammockSleepSitting_End : CharaAnime.SwingHammockSitting_End;
			animeManager.Play(action);
			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			yield return null;
		}
		else if (routineParam.type == AutamnLeavesBed.ActionType.ACTION)
		{
			// ACTION walks to actionPoint itself with no sitOffset, using the same easing lerp as
			// the sitting paths.
			float now = 0, limit = routineParam.thresholdPointReachTime;
			animeManager.PlayLoop(CharaAnime.Walk);
			while (now < limit)
			{
				now += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint, now / limit));
				yield return null;
			}

			yield return null;

			float n_time = 0;
			float actionTime = 0;
			float interval = 0;

			// Integer Random.Range excludes the upper bound, so type is 0 to 3 and picks one of
			// four poses, kept for the whole stay.
			int type = UnityEngine.Random.Range(0, 4);

			// Stops when totalTime has passed or an abort is requested, whichever comes first.
			while (n_time < totalTime && RequestingAbort() == false)
			{
				// actionTime is 0 on the first pass and after each reset, so PlayLoop is reissued
				// once per interval. The interval is ten clip lengths, so a 0.8 s clip restarts
				// the loop about every 8 s.
				if (actionTime == 0)
				{
					switch (type)
					{
						case 0:
							interval = animeManager.GetAnimeLength(CharaAnime.Turn) * 10;
							animeManager.PlayLoop(CharaAnime.Turn);
							break;
						case 1:
							interval = animeManager.GetAnimeLength(CharaAnime.SigPose) * 10;
							animeManager.PlayLoop(CharaAnime.SigPose);
							break;
						case 2:
							interval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess) * 10;
							animeManager.PlayLoop(CharaAnime.FishingSuccess);
							break;
						case 3:
							interval = animeManager.GetAnimeLength(CharaAnime.Dance) * 10;
							animeManager.PlayLoop(CharaAnime.Dance);
							break;
					}
				}

				n_time += Time.deltaTime;
				actionTime += Time.deltaTime;

				if (interval < actionTime)
				{
					actionTime = 0;
				}

				yield return null;
			}
		}
		else
		{
			animeManager.Play(CharaAnime.Sitdown);

			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), actionPoint - routineParam.sitOffset, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);

			WaitForSecondWithRequestingAbort(totalTime);

			yield return null;

			animeManager.Play(CharaAnime.Situp);

			for (float t = 0; t < routineParam.thresholdPointReachTime; )
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(GetPosition(), middlePoint, t / routineParam.thresholdPointReachTime));
				yield return null;
			}

			yield return null;
		}

		// In the ACTION case the character jumps back to entryPoint straight from actionPoint,
		// because that branch never returns to middlePoint.
		playing = false;

		SetLookDirection(entryPoint);

		PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

		yield return null;

		RunAsyncAndBlockedResume(_RandomAnimation());

		yield return null;
	}

	protected IEnumerator _RouteSaury(AutamnSaries decoparts, AutamnSaries.RoutineParam param_)
	{
		AutamnSaries.RoutineParam routineParam = param_;

		AutamnSaries m_Decoparts = decoparts;

		Vector3 entryPoint = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 middlePoint = decoparts.transform.localPosition + routineParam.middlePoint;
		Vector3 actionPoint = decoparts.transform.localPosition + routineParam.stayPoint;

		float totalTime = UnityEngine.Random.Range(
				m_Decoparts.m_MinTime,
				m_Decoparts.m_MaxTime
				);

		// Playing on the decoration is raised before the approach, so a non-ACTION visitor at the
		// same decoration stays in its crouch loop until this one clears the flag.
		if (routineParam.type == AutamnSaries.ActionType.ACTION)
		{
			m_Decoparts.Playing = true;
		}

		SetLookDirection(entryPoint);

		GotoRunningLiner(entryPoint, false, true);
		animeManager.PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

		SetLookDirection(middlePoint);

		// Unlike the bed routes, this one runs to middlePoint and then keeps moving on to
		// actionPoint instead of jumping.
		GotoRunningLiner(middlePoint, false, true);

		yield return null;

		KeepGotoNoNormalize(actionPoint);

		yield return null;

		playing = true;

		if (routineParam.type == AutamnSaries.ActionType.ACTION)
		{
			m_Decoparts.HideFish();
			m_Decoparts.SauryHandleEvent(true);

			// Faces right when the decoration is turned and left otherwise.
			character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;

			animeManager.PlayLoop(CharaAnime.Smoked);

			// Stays for totalTime seconds or until an abort is requested, then clears Playing,
			// which releases any crouching visitor.
			for (float _t = 0; _t < totalTime && RequestingAbort() == false; _t += Time.deltaTime)
			{
				yield return null;
			}
			m_Decoparts.Playing = false;

			yield return null;
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Crouch);

			// Waits for as long as the decoration's Playing flag is set; if it is already false,
			// the loop ends at once.
			while (m_Decoparts.Playing)
			{
				yield return null;
			}
		}

		playing = false;

		PlayAnimeAsync(CharaAnime.Glad, 2);

		yield return null;

		//焼き魚用意
		if (routineParam.type == AutamnSaries.ActionType.ACTION)
		{
			exSprite fire = m_Decoparts.m_Fire.GetComponent<exSprite>();
			exSprite rightFish = m_Decoparts.m_RightFish.GetComponent<exSprite>();
			exSprite netOff = m_Decoparts.m_LeftNetOff.GetComponent<exSprite>();
			exSprite netOn = m_Decoparts.m_LeftNetOn.GetComponent<exSprite>();
			float fadeTime = 2.0f;

			for (float _t = 0; _t < fadeTime; _t += Time.deltaTime)
			{
				// The factor stays below 1 inside the loop, so these sprites never reach the exact
				// transparent colour before they are disabled.
				netOn.color = Color.Lerp(Color.white, m_Decoparts.transparent, _t / fadeTime);
				fire.color = Color.Lerp(Color.white, m_Decoparts.transparent, _t / fadeTime);

				yield return null;
			}

			netOn.enabled = false;
			fire.enabled = false;


			for (float _t = 0; _t < fadeTime; _t += Time.deltaTime)
			{
				rightFish.color = Color.Lerp(m_Decoparts.transparent, Color.white, _t / fadeTime);
				netOff.color = Color.Lerp(m_Decoparts.transparent, Color.white, _t / fadeTime);

				// Enabled from the first frame, when the factor is 0 and the colour equals
				// m_Decoparts.transparent.
				rightFish.enabled = true;
				netOff.enabled = true;

				yield return null;
			}
			// The sound is stopped only after the fade-in has finished.
			m_Decoparts.StopSE();

			yield return null;
		}

		SetLookDirection(entryPoint);
		GotoRunningLiner(entryPoint, false, true);

		yield return null;
	}

	IEnumerator _RandomAnimation()
	{
		// Integer Random.Range gives 0 to 3, so each of the four reactions has an equal chance.
		switch (UnityEngine.Random.Range(0, 4))
		{
			case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null; break;
			case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break;
			case 2: PlayAnimeAsync(CharaAnime.Tumble); yield return null; break;
			case 3: PlayAnimeAsync(CharaAnime.Surprise); yield return null; break;
		}

		yield return null;
	}
}
