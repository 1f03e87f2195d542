/*
 * Drives a character's visit to a farm pet park decoration. All move targets are offsets added to
 * the decoration's local position. The character runs through movePoints in order, then performs
 * one action chosen by the parameter type: chick, duck, goat or horse. It walks back through the
 * same points in reverse and returns to the entry point. OnFinished reports the action type to the
 * decoration through Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FarmPetPark : CharacterState_DecopartsBase
{
	private FarmPetPark m_deco;

	private FarmPetPark.RoutineParam m_param;

	private Vector3 m_entryPos;

	private FarmPetPark.ActionType m_type;

	public CharacterState_Decoparts_FarmPetPark(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FarmPetPark)
	{
	}

	/// <summary>
	/// Runs the base moving behaviour, then clears playing and turns the character's shadow back
	/// on.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		this.animeManager.SetActiveShadow(true);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Finish is called after base.OnFinished and only when decoparts is set.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null)
		{
			((FarmPetPark)this.decoparts).Finish(this.m_type);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_deco = this.decoparts.GetComponent<FarmPetPark>();
		this.m_param = (FarmPetPark.RoutineParam)param_;
		// basePos is captured once, so the return walk uses the position the decoration had when
		// the routine started.
		Vector3 basePos = this.m_deco.transform.transform.localPosition;
		this.m_entryPos = basePos + this.m_param.entryPoint;
		this.m_type = this.m_param.type;
		int i = 0;
		while (i < this.m_param.movePoints.Length)
		{
			Vector3 p = this.m_param.movePoints[i];
			this.GotoRunningLinerNoNormalize(basePos + p, false, 1f, false);
			yield return null;
			i++;
		}
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		switch (this.m_type)
		{
		case FarmPetPark.ActionType.CHICK:
			base.RunAsyncAndBlockedResume(this.ChickAction(), null, null);
			break;
		case FarmPetPark.ActionType.DUCK:
			base.RunAsyncAndBlockedResume(this.DuckAction(), null, null);
			break;
		case FarmPetPark.ActionType.GOAT:
			base.RunAsyncAndBlockedResume(this.GoatAction(), null, null);
			break;
		case FarmPetPark.ActionType.HORSE:
			base.RunAsyncAndBlockedResume(this.HorseAction(), null, null);
			break;
		}
		yield return null;
		// Walks movePoints backwards from the last index, so an empty array goes straight to the
		// entry point.
		for (int j = this.m_param.movePoints.Length - 1; j >= 0; j--)
		{
			Vector3 p = this.m_param.movePoints[j];
			this.GotoWalkLinerNoNormalize(basePos + p, null, 1.5f);
			yield return null;
		}
		this.GotoWalkLinerNoNormalize(this.m_entryPos, null, 1.5f);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Spends a 20-second budget in random slices of 0.5 to 2 seconds. Each slice is added before
	/// it is waited out, and only slices ending within the budget play the GladMute2 animation
	/// facing back. For example, totals of 19.2 then 20.7 give one more animation, then a final
	/// wait with no animation.
	/// </summary>
	private IEnumerator ChickAction()
	{
		this.m_deco.PlayChick(true);
		float playTime = 20f;
		float time = 0f;
		while (time <= playTime)
		{
			float t = UnityEngine.Random.Range(0.5f, 2f);
			time += t;
			while (t > 0f)
			{
				yield return null;
				t -= Time.deltaTime;
			}
			if (time <= playTime)
			{
				this.character.SetBack();
				this.PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				this.PlayLoop(CharaAnime.Wait);
			}
		}
		this.m_deco.PlayChick(false);
		yield break;
	}

	/// <summary>
	/// Waits 0.5 s, then sings while the duck effect plays for 20 s. It idles for 1 s before
	/// switching the duck off.
	/// </summary>
	private IEnumerator DuckAction()
	{
		float time = 0.5f;
		while (time > 0f)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		this.PlayLoop(CharaAnime.Sing);
		yield return null;
		this.m_deco.PlayDuck(true);
		time = 20f;
		while (time > 0f)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		time = 1f;
		while (time > 0f)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		this.m_deco.PlayDuck(false);
		yield break;
	}

	/// <summary>
	/// Uses the same budget scheme as ChickAction with 1 to 3 second slices, facing front.
	/// PlayGoat(true) is called after each animation, and StopGoatJump ends the effect once the 20
	/// seconds are used.
	/// </summary>
	private IEnumerator GoatAction()
	{
		float playTime = 20f;
		float time = 0f;
		while (time <= playTime)
		{
			float t = UnityEngine.Random.Range(1f, 3f);
			time += t;
			while (t > 0f)
			{
				yield return null;
				t -= Time.deltaTime;
			}
			if (time <= playTime)
			{
				this.character.SetFront();
				this.PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				this.m_deco.PlayGoat(true);
				this.PlayLoop(CharaAnime.Wait);
			}
		}
		this.m_deco.StopGoatJump();
		yield break;
	}

	/// <summary>
	/// Visits each subPoint and, facing back toward the side chosen by IsTurned, plays
	/// PaintNonBlush for 1.5 s before calling PlayHorse with that point's index. It finishes at the
	/// last movePoint, which is where the return walk in DecopartsRoutine begins.
	/// </summary>
	private IEnumerator HorseAction()
	{
		Vector3 basePos = this.m_deco.transform.transform.localPosition;
		Vector3[] horsePoint = this.m_param.subPoints;
		for (int i = 0; i < horsePoint.Length; i++)
		{
			this.GotoWalkLinerNoNormalize(basePos + horsePoint[i], null, 1.5f);
			yield return null;
			this.character.SetBack();
			this.character.SetLeftOrRight(this.m_deco.IsTurned());
			this.PlayLoop(CharaAnime.Wait);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.PaintNonBlush, false);
			float timer = 1.5f;
			while (timer > 0f)
			{
				yield return null;
				timer -= Time.deltaTime;
			}
			this.m_deco.PlayHorse(i, 3);
		}
		this.GotoWalkLinerNoNormalize(basePos + this.m_param.movePoints[this.m_param.movePoints.Length - 1], null, 1.5f);
		yield return null;
		this.PlayAnimeAsync(CharaAnime.FarmCare, false);
		yield return null;
		// Random.Range(0, 256) < 128 gives an even chance of a 5-second sleep after the FarmCare
		// animation.
		if (UnityEngine.Random.Range(0, 256) < 128)
		{
			this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			float timer = 5f;
			while (timer > 0f)
			{
				yield return null;
				timer -= Time.deltaTime;
			}
			this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
			yield return null;
		}
		yield break;
	}
}
