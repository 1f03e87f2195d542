/*
 * Runs a character through the BreadCornet bridge action. It runs to the entry point, walks to the
 * first path point, sits, crawls to the second point over 2 s, waits a random 2 to 10 s and crawls
 * back. The head accessory is hidden partway across and shown again near the end of the return.
 * OnFinished and OnDecopartsMoving also re-enable it, so a cut-short visit does not leave it
 * hidden. Path points are local to the decoration and mapped through TransformPoint each frame.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BreadCornet : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BreadCornet(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_BreadCornet)
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			(this.decoparts as BreadCornet).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		if (this.character != null && this.character.m_AccessoryManager != null)
		{
			this.character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if (this.character != null && this.character.m_AccessoryManager != null)
		{
			this.character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (param_ as BreadCornet.RoutineParam);
		this.nyankoStatue = this.decoparts.GetComponent<BreadCornet>();
		this.routeParam = this.routineParam.routeParam;
		base.GotoRunningLinerNoNormalize(this.routineParam.entryPoint, false, 1f, false);
		yield return null;
		// Only BRIDGE1 has a routine, so any other action type ends the visit after the entry run.
		BreadCornet.ActionType actionType = this.routineParam.actionType;
		if (actionType == BreadCornet.ActionType.BRIDGE1)
		{
			base.RunAsyncAndBlockedResume(this.BridgeRoutine(this.routineParam, resumed), null, null);
			yield return null;
		}
		yield break;
	}

	private IEnumerator BridgeRoutine(BreadCornet.RoutineParam param, bool resumed)
	{
		base.GotoWalkLinerNoNormalize(base.TransformPoint(this.routeParam.path[0]), null, 1f);
		yield return null;
		float timer = 0f;
		float max = 2f;
		Vector3 pos = Vector3.zero;
		bool lookAway = false;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		yield return null;
		// Faces right on a turned decoration and left otherwise, before crawling.
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		base.PlayLoop(CharaAnime.CrawlFront);
		yield return null;
		for (;;)
		{
			timer += Time.deltaTime;
			// Clamping timer to max makes the last frame land exactly on path[1] before the loop
			// breaks.
			if (timer >= max)
			{
				timer = max;
			}
			// At 40% of the crawl, which is 0.8 s with max 2, the head accessory is hidden once.
			// lookAway stops it from repeating.
			if (!lookAway && timer >= max * 0.4f)
			{
				lookAway = true;
				if (this.character != null && this.character.m_AccessoryManager != null)
				{
					this.character.m_AccessoryManager.SetActiveParts(false, AccessoryPart.HEAD);
				}
			}
			pos = Vector3.Lerp(this.routeParam.path[0], this.routeParam.path[1], timer / max);
			this.SetPosition(base.TransformPoint(pos));
			if (timer >= max)
			{
				break;
			}
			yield return null;
		}
		timer = 0f;
		// The pause at path[1] lasts a random 2 to 10 s.
		timer = UnityEngine.Random.Range(2f, 10f);
		base.PlayLoop(CharaAnime.CrawlFront);
		while (timer > 0f)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		timer = 0f;
		for (;;)
		{
			timer += Time.deltaTime;
			if (timer >= max)
			{
				timer = max;
			}
			// On the way back the head accessory returns at 80% of the crawl, which is 1.6 s.
			if (lookAway && timer >= max * 0.8f)
			{
				lookAway = false;
				if (this.character != null && this.character.m_AccessoryManager != null)
				{
					this.character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
				}
			}
			pos = Vector3.Lerp(this.routeParam.path[1], this.routeParam.path[0], timer / max);
			this.SetPosition(base.TransformPoint(pos));
			if (timer >= max)
			{
				break;
			}
			yield return null;
		}
		if (this.character != null && this.character.m_AccessoryManager != null)
		{
			this.character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		yield break;
	}

	private BreadCornet nyankoStatue;

	private BreadCornet.RoutineParam routineParam;

	/// <summary>
	/// Two-point local path the bridge crawl runs between, taken from routineParam.routeParam.
	/// </summary>
	private BreadCornet.RouteParam routeParam;
}
