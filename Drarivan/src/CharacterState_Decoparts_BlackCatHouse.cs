/*
 * Moves a character through a visit to a BlackCatHouse. It crawls from the entry point to a middle
 * point, slides to the action point and sits for a random time with the house light on. It then
 * stands, crawls back out and walks to the entry point. All three points are offsets added to the
 * decoration's local position, and each movement is a Lerp timed by a duration from the routine
 * parameter. igloo and routineParam are set at the start of DecopartsRoutine and read by
 * OnFinished and OnDecopartsMoving.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BlackCatHouse : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BlackCatHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_BlackCatHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			(this.decoparts as BlackCatHouse).Finish(this.routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (this.igloo != null)
		{
			this.igloo.transform.localScale = Vector3.one;
			this.igloo.transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.igloo.SetLightForce(false);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.igloo = (base.decoparts as BlackCatHouse);
		this.routineParam = (param_ as BlackCatHouse.RoutineParam);
		Vector3 basePosition = base.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
		Vector3 middlePosition = basePosition + this.routineParam.middlePoint;
		Vector3 toPosition = basePosition + this.routineParam.actionPoint;
		// Faces left when the entry point is at or right of the middle point, otherwise right. For
		// example, entry x=2 and middle x=0 give Left.
		this.character.Direction = ((fromPosition.x >= middlePosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		this.animeManager.PlayLoop(CharaAnime.CrawlBack, false);
		float crawlTimer = 0f;
		float max = this.routineParam.crawlTime;
		while (crawlTimer < max)
		{
			crawlTimer += Time.deltaTime;
			// Lerp clamps the ratio, so the frame where crawlTimer passes crawlTime lands on
			// middlePosition.
			this.SetPosition(Vector3.Lerp(fromPosition, middlePosition, crawlTimer / max));
			yield return null;
		}
		this.igloo.SetLight(true);
		Character.DIRECTION sitDirection = ((middlePosition.x >= toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((middlePosition.y >= toPosition.y) ? Character.DIRECTION.Left : Character.DIRECTION.Back);
		this.character.Direction = sitDirection;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		crawlTimer = 0f;
		max = this.routineParam.actionTime;
		while (crawlTimer < max)
		{
			crawlTimer += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(middlePosition, toPosition, crawlTimer / max));
			yield return null;
		}
		this.animeManager.PlayLoop(CharaAnime.Sit, false);
		this.SetPosition(toPosition);
		// The sit lasts a random time between minSitTime and maxSitTime, passed to
		// WaitForSecondWithRequestingAbort before the stand-up begins.
		this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime));
		yield return null;
		// Turns toward the entry point before standing, since the character leaves that way.
		this.SetLookDirectionLR(fromPosition, false);
		this.animeManager.Play(CharaAnime.Situp, null, false);
		crawlTimer = 0f;
		max = this.routineParam.situpTime;
		while (crawlTimer < max)
		{
			crawlTimer += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(toPosition, middlePosition, crawlTimer / max));
			yield return null;
		}
		this.SetPosition(middlePosition);
		this.igloo.SetLight(false);
		this.animeManager.PlayLoop(CharaAnime.CrawlFront, false);
		crawlTimer = 0f;
		max = this.routineParam.crawlTime;
		while (crawlTimer < max)
		{
			crawlTimer += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(middlePosition, fromPosition, crawlTimer / max));
			// When the house enables exit adjustment, any frame past adjustExitPoint.time times
			// crawlTime overrides z with the entry z scaled by zValue. For example, crawlTime 2
			// and time 0.5 apply it after 1 s.
			if (this.igloo.EnableAdjustPoint && max * this.igloo.adjustExitPoint.time < crawlTimer)
			{
				Vector3 p = this.GetPosition();
				p.z = fromPosition.z * this.igloo.adjustExitPoint.zValue;
				this.SetPosition(p);
			}
			yield return null;
		}
		// The crawl already ended at the entry point apart from any z override, so this walk
		// finishes the exit there.
		base.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private BlackCatHouse igloo;

	private BlackCatHouse.RoutineParam routineParam;
}
