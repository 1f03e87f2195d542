/*
 * Drives a character through one visit to a beach house prop. The route points, timings and action
 * type all come from BeachHouse.RoutineParam. DecopartsRoutine walks to the entry point, sets
 * playing, and runs one of three scripts: sitting around, random poses, or jumping onto a spot to
 * sleep. Each script ends back at the entry point and clears playing. OnFinished hands
 * routineParam.useFlag back through Finish, and OnDecopartsMoving resets the prop's scale and
 * rotation before the base handling runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CharacterState_Decoparts_BeachHouse : CharacterState_DecopartsBase
{
	private BeachHouse beachHouse;

	private BeachHouse.RoutineParam routineParam;

	public CharacterState_Decoparts_BeachHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BeachHouse)
	{
	}

	public override void OnFinished()
	{
		// The shadow is restored before base teardown, just as in OnDecopartsMoving.
		this.RestoreShadow();
		base.OnFinished();
		// Finish is called only once the routine has stored routineParam.
		if (this.decoparts != null && this.routineParam != null)
		{
			((BeachHouse)this.decoparts).Finish(this.routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		// The base moving routine runs through RunAsyncAndBlockedResume after the prop's transform
		// is reset.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (BeachHouse.RoutineParam)param_;
		this.beachHouse = this.decoparts.GetComponent<BeachHouse>();
		// All route points are used as absolute positions, with no offset from the prop's
		// position.
		Vector3 fromPosition = this.routineParam.entryPoint;
		Vector3 middlePosition = this.routineParam.middlePoint;
		Vector3 turnPosition = this.routineParam.turnPoint;
		Vector3 turnEndPosition = this.routineParam.turnEndPoint;
		Vector3 breakPosition = this.routineParam.breakPoint;
		Vector3 breakEndPosition = this.routineParam.breakEndPoint;
		Vector3 toPosition = this.routineParam.actionPoint;
		base.KeepGotoNoNormalize(fromPosition);
		yield return null;
		// playing is true only from arrival at the entry point until the chosen script ends.
		this.playing = true;
		if (this.routineParam.actionType == BeachHouse.ActionType.SIT_AROUND)
		{
			base.KeepGotoNoNormalize(middlePosition);
			yield return null;
			base.KeepGotoNoNormalize(turnPosition);
			yield return null;
			base.KeepGotoNoNormalize(breakPosition);
			yield return null;
			base.KeepGotoNoNormalize(breakEndPosition);
			yield return null;
			// Facing is built from two bits. Bit 0 is set when the entry is right of or level with
			// the seat; bit 1 is set when the entry's y is at least 0.3 above the seat's. For
			// example, entry (2, 1) and seat (1, 0) give 1 | 2 = 3.
			int sit1bit = (fromPosition.x >= toPosition.x) ? 1 : 0;
			int sit2bit = (fromPosition.y < toPosition.y + 0.3f) ? 0 : 2;
			this.character.Direction = (Character.DIRECTION)(sit1bit | sit2bit);
			this.animeManager.Play(CharaAnime.Sitdown2, null, false);
			float t = 0f;
			float time = this.routineParam.actionTime;
			// Vector3.Lerp clamps its factor to 0..1, so an overshoot on the last frame stays at
			// toPosition. An actionTime of 0 skips the slide, and the position is then set
			// directly below.
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(breakEndPosition, toPosition, t / time));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			this.SetPosition(toPosition);
			base.WaitForSecondWithRequestingAbort(this.routineParam.sittingTime);
			yield return null;
			this.SetLookDirection(breakEndPosition);
			this.animeManager.Play(CharaAnime.Situp2, null, false);
			t = 0f;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, breakEndPosition, t / time));
				yield return null;
			}
			this.SetPosition(breakEndPosition);
			yield return null;
			// The return leg retraces the route backward but also passes turnEndPoint, which the
			// way in did not visit.
			base.GotoWalkLinerNoNormalize(breakPosition, null, 1f);
			yield return null;
			base.GotoWalkLinerNoNormalize(turnEndPosition, null, 1f);
			yield return null;
			base.GotoWalkLinerNoNormalize(turnPosition, null, 1f);
			yield return null;
			base.GotoWalkLinerNoNormalize(middlePosition, null, 1f);
			yield return null;
			base.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
			yield return null;
			this.playing = false;
		}
		else if (this.routineParam.actionType == BeachHouse.ActionType.RANDOM_POSE)
		{
			base.KeepGotoNoNormalize(toPosition);
			yield return null;
			float nowTime = 0f;
			// Range with float bounds includes both ends.
			float waitTime = UnityEngine.Random.Range(this.routineParam.minPlayTime, this.routineParam.maxPlayTime);
			float actionTime = 0f;
			float actionInterval = 0f;
			this.animeManager.Play(CharaAnime.Wait, null, false);
			this.SetPosition(toPosition);
			// An abort request ends the posing early, before the random play time runs out.
			while (nowTime < waitTime && !this.RequestingAbort())
			{
				// actionTime 0 means a new pose is due; this holds on the first pass and after
				// each interval expires.
				if (actionTime == 0f)
				{
					int r = UnityEngine.Random.Range(0, 3);
					if (r != 0)
					{
						if (r != 1)
						{
							if (r == 2)
							{
								// Each pose lasts six loops of its animation before a new one is
								// drawn, and the draw may repeat the same pose.
								actionInterval = this.animeManager.GetAnimeLength(CharaAnime.Jump1) * 6f;
								this.animeManager.PlayLoop(CharaAnime.Jump1, false);
							}
						}
						else
						{
							actionInterval = this.animeManager.GetAnimeLength(CharaAnime.Dance) * 6f;
							this.animeManager.PlayLoop(CharaAnime.Dance, false);
						}
					}
					else
					{
						actionInterval = this.animeManager.GetAnimeLength(CharaAnime.GladMute) * 6f;
						this.animeManager.PlayLoop(CharaAnime.GladMute, false);
					}
				}
				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;
				if (actionInterval < actionTime)
				{
					actionTime = 0f;
				}
				yield return null;
			}
			this.SetLookDirection(fromPosition);
			base.KeepGotoNoNormalize(fromPosition);
			yield return null;
			this.playing = false;
		}
		else if (this.routineParam.actionType == BeachHouse.ActionType.JUMP_SLEEP)
		{
			this.SetLookDirection(middlePosition);
			base.PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			// This is the same two-bit facing as in sitting around, but bit 0 is inverted, so the
			// character faces the other way horizontally.
			int sit1bit = (fromPosition.x >= toPosition.x) ? 0 : 1;
			int sit2bit = (fromPosition.y < toPosition.y + 0.3f) ? 0 : 2;
			this.character.Direction = (Character.DIRECTION)(sit1bit | sit2bit);
			this.animeManager.Play(CharaAnime.SleepBegin, null, false);
			float t = 0f;
			float time = this.routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			this.SetPosition(toPosition);
			// Sleep length is drawn between minActionTime and maxActionTime and is cut short by an
			// abort request.
			base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime));
			yield return null;
			this.SetLookDirection(middlePosition);
			this.animeManager.Play(CharaAnime.SleepEnd, null, false);
			t = 0f;
			// Getting up takes half as long as lying down.
			time = this.routineParam.actionTime / 2f;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
			this.SetLookDirection(middlePosition);
			base.GotoWalkLinerNoNormalize(middlePosition, null, 1f);
			yield return null;
			this.SetLookDirection(fromPosition);
			base.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
			yield return null;
			this.playing = false;
		}
		yield break;
	}
}
