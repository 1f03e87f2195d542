/*
 * Seats a character at a TeaPartyTableForThree. It walks to the seat's start point, slides into
 * the seat and idles with random sitting and shaking moves until a percentage roll or an abort
 * request ends the stay, then slides out and walks back to the entry point. When the parameter
 * marks the centre seat, the character first pours tea, and the table's pot and tea animation
 * methods are called in step with its own pouring clips. All points are offsets added to the
 * table's local position when DecopartsRoutine starts.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TeaPartyTableForThree : CharacterState_DecopartsBase
{
	private TeaPartyTableForThree.RoutineParam m_Param;

	private TeaPartyTableForThree m_Decoparts;

	private Vector3 m_BasePosition = Vector3.zero;

	private Vector3 m_EntryPosition = Vector3.zero;

	private Vector3 m_SitPosition = Vector3.zero;

	private Vector3 m_SitStartPosition = Vector3.zero;

	public CharacterState_Decoparts_TeaPartyTableForThree(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TeaPartyTableForThree)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Finish also receives the isCenter flag, and it is skipped if the routine never stored a
		// parameter.
		if (this.decoparts != null && this.m_Param != null)
		{
			((TeaPartyTableForThree)this.decoparts).Finish(this.m_Param.useMask, this.m_Param.isCenter);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		this.m_Param = (TeaPartyTableForThree.RoutineParam)_param;
		// Example: a table at (3,0,0) with sitPoint (0,0.5,0) seats the character at (3,0.5,0).
		this.m_BasePosition = this.decoparts.transform.localPosition;
		this.m_EntryPosition = this.m_BasePosition + this.m_Param.entryPoint;
		this.m_SitStartPosition = this.m_BasePosition + this.m_Param.sitStartPoint;
		this.m_SitPosition = this.m_BasePosition + this.m_Param.sitPoint;
		this.m_Decoparts = (TeaPartyTableForThree)this.decoparts;
		base.GotoWalkLinerNoNormalize(this.m_SitStartPosition, null, 1f);
		yield return null;
		this.SetDirection(false);
		if (this.m_Param.isCenter)
		{
			base.RunAsyncAndBlockedResume(this.SitDownAnimation(this.m_SitStartPosition, this.m_SitPosition, this.m_Param.sitSpeedTime), null, null);
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.Sit, false);
			base.WaitForSecondWithRequestingAbort(2f);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.TeaPourBegin, false);
			// The pot animation runs from TeaPourBegin to TeaPourEnd. The tea animation keeps
			// going through the idle loop and ends only once the walk back to the entry point has
			// been started.
			this.m_Decoparts.PotAnimationBegin();
			yield return null;
			this.animeManager.PlayLoop(CharaAnime.TeaPourMiddle, false);
			this.m_Decoparts.TeaAnimationBegin();
			yield return null;
			base.WaitForSecondWithRequestingAbort(this.m_Param.teaWaitTime);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.TeaPourEnd, false);
			this.m_Decoparts.PotAnimationEnd();
			yield return null;
			// Each pass rolls 0–99. Below 30 (30%) the character sits for a random time between
			// minSittingTime and maxSittingTime. From 30 to 69 (40%) it plays SitShake with
			// argument 2, and from 70 to 99 (30%) with argument 4. Every pass then ends with 2 s
			// of sitting.
			while (this.IsContinuance(this.m_Param.continuancePercent))
			{
				int percent = UnityEngine.Random.Range(0, 100);
				if (percent < 30)
				{
					this.animeManager.PlayLoop(CharaAnime.Sit, false);
					base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.m_Param.minSittingTime, this.m_Param.maxSittingTime));
					yield return null;
				}
				else if (percent < 70)
				{
					this.PlayAnimeAsync(CharaAnime.SitShake, 2, false);
					yield return null;
				}
				else
				{
					this.PlayAnimeAsync(CharaAnime.SitShake, 4, false);
					yield return null;
				}
				this.animeManager.PlayLoop(CharaAnime.Sit, false);
				base.WaitForSecondWithRequestingAbort(2f);
				yield return null;
			}
			base.RunAsyncAndBlockedResume(this.SitUpAnimation(this.m_SitPosition, this.m_SitStartPosition, this.m_Param.sitSpeedTime), null, null);
			yield return null;
			base.GotoWalkLinerNoNormalize(this.m_EntryPosition, null, 1f);
			this.m_Decoparts.TeaAnimationEnd();
			yield return null;
		}
		else
		{
			// Other seats skip the pouring and go straight to the same idle loop.
			base.RunAsyncAndBlockedResume(this.SitDownAnimation(this.m_SitStartPosition, this.m_SitPosition, this.m_Param.sitSpeedTime), null, null);
			yield return null;
			while (this.IsContinuance(this.m_Param.continuancePercent))
			{
				int percent = UnityEngine.Random.Range(0, 100);
				if (percent < 30)
				{
					this.animeManager.PlayLoop(CharaAnime.Sit, false);
					base.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.m_Param.minSittingTime, this.m_Param.maxSittingTime));
					yield return null;
				}
				else if (percent < 70)
				{
					this.PlayAnimeAsync(CharaAnime.SitShake, 2, false);
					yield return null;
				}
				else
				{
					this.PlayAnimeAsync(CharaAnime.SitShake, 4, false);
					yield return null;
				}
				this.animeManager.PlayLoop(CharaAnime.Sit, false);
				base.WaitForSecondWithRequestingAbort(2f);
				yield return null;
			}
			base.RunAsyncAndBlockedResume(this.SitUpAnimation(this.m_SitPosition, this.m_SitStartPosition, this.m_Param.sitSpeedTime), null, null);
			yield return null;
			base.GotoWalkLinerNoNormalize(this.m_EntryPosition, null, 1f);
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Random.Range(0,100) yields 0–99, so a percent of 0 never continues and 100 continues until
	/// an abort is requested. A value of 60 continues with a 60% chance on each pass.
	/// </summary>
	private bool IsContinuance(int percent)
	{
		return UnityEngine.Random.Range(0, 100) < percent && !base.RequestingAbort();
	}

	/// <summary>
	/// Moves in a straight line over limit seconds while Sitdown plays. now advances before the
	/// lerp, so the first point drawn is already past fromPos. The final SetPosition lands the
	/// character exactly on toPos, including when limit is 0 or less and the loop never runs.
	/// </summary>
	private IEnumerator SitDownAnimation(Vector3 fromPos, Vector3 toPos, float limit)
	{
		float now = 0f;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		while (now < limit)
		{
			now += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(fromPos, toPos, now / limit));
			yield return null;
		}
		this.SetPosition(toPos);
		yield break;
	}

	/// <summary>
	/// Mirrors SitDownAnimation using the Situp clip; the routine calls it with the two points
	/// swapped.
	/// </summary>
	private IEnumerator SitUpAnimation(Vector3 fromPos, Vector3 toPos, float limit)
	{
		float now = 0f;
		this.animeManager.Play(CharaAnime.Situp, null, false);
		while (now < limit)
		{
			now += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(fromPos, toPos, now / limit));
			yield return null;
		}
		this.SetPosition(toPos);
		yield break;
	}
}
