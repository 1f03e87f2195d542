/*
 * Plays a character's visit to a TeaCup deco part. The character hops from an entry point into the
 * cup along a curved jump, then either sleeps or crouches for a random time depending on the
 * routine parameter, hops back out and walks to the exit point. Every position is the cup's local
 * position plus an offset from the parameter; these are computed once when DecopartsRoutine starts
 * and shared by both jump coroutines. The playing flag covers the time spent in the cup, and the
 * cup's Finish is called when the character leaves, both on the normal path and when the part is
 * moved.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TeaCup : CharacterState_DecopartsBase
{
	private TeaCup cup;

	private TeaCup.RoutineParam routineParam;

	/// <summary>
	/// The entry, sit, sleep and exit positions are the cup's local position plus the parameter's
	/// offsets, all set at routine start.
	/// </summary>
	private Vector3 entryPosition;

	private Vector3 sitPosition;

	private Vector3 sleepPosition;

	private Vector3 exitPosition;

	/// <summary>
	/// Where the character stood when the routine started; zero until then. OnFinished walks back
	/// to this point.
	/// </summary>
	private Vector3 defaultPosition;

	public CharacterState_Decoparts_TeaCup(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TeaCup)
	{
		this.defaultPosition = Vector3.zero;
	}

	/// <summary>
	/// Walks back to defaultPosition and re-enables the shadow that DecopartsRoutine turned off,
	/// then runs the base finish last.
	/// </summary>
	public override void OnFinished()
	{
		base.GotoWalkLiner(this.defaultPosition, null);
		this.animeManager.SetActiveShadow(true);
		base.RestoreShadow();
		base.OnFinished();
	}

	/// <summary>
	/// This method has no yield, so its whole body runs as soon as it is called, not when the
	/// enumerator is stepped. It clears playing, turns the shadow back on and finishes the cup when
	/// a parameter exists, then returns a new base enumerator.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		this.animeManager.SetActiveShadow(true);
		base.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			((TeaCup)this.decoparts).Finish(this.routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (TeaCup.RoutineParam)param_;
		this.cup = (TeaCup)this.decoparts;
		this.defaultPosition = this.GetPosition();
		// Example: a cup at (2,0,0) with entryPoint (-1,0,0) gives an entry position of (1,0,0).
		this.entryPosition = this.decoparts.transform.localPosition + this.routineParam.entryPoint;
		this.sitPosition = this.decoparts.transform.localPosition + this.routineParam.sitPoint;
		this.sleepPosition = this.decoparts.transform.localPosition + this.routineParam.sleepPoint;
		this.exitPosition = this.decoparts.transform.localPosition + this.routineParam.exitPoint;
		float sleepMinTime = this.routineParam.sleepingMinTime;
		float sleepMaxTime = this.routineParam.sleepingMaxTime;
		float sitMinTime = this.routineParam.actionMinTime;
		float sitMaxTime = this.routineParam.actionMaxTime;
		// playing and the hidden shadow span the time in the cup; both are reset after _JumpFrom.
		this.playing = true;
		this.animeManager.SetActiveShadow(false);
		base.RunAsyncAndBlockedResume(this._JumpTo(), null, null);
		yield return null;
		if (this.routineParam.sleep)
		{
			this.SetPosition(this.sleepPosition);
			this.SetDirection(false);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.SleepBegin, null, false);
			// Waits frame by frame until the SleepBegin clip stops, so Sleeping starts only after
			// it has played through.
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			yield return null;
			float sleepTime = UnityEngine.Random.Range(sleepMinTime, sleepMaxTime);
			base.WaitForSecondWithRequestingAbort(sleepTime);
			yield return null;
			this.animeManager.Play(CharaAnime.SleepEnd, null, false);
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
			yield return null;
		}
		else
		{
			// Faces Left when the entry is left of the seat (entry.x < sit.x), otherwise Normal.
			Character.DIRECTION sitDirection = ((this.entryPosition.x < this.sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Normal);
			this.character.Direction = sitDirection;
			this.SetPosition(this.sitPosition);
			this.animeManager.PlayLoop(CharaAnime.Crouch, false);
			yield return null;
			float sitTime = UnityEngine.Random.Range(sitMinTime, sitMaxTime);
			base.WaitForSecondWithRequestingAbort(sitTime);
			yield return null;
		}
		yield return null;
		base.RunAsyncAndBlockedResume(this._JumpFrom(), null, null);
		yield return null;
		this.playing = false;
		// Finish is called before the walk to exitPosition starts.
		if (this.decoparts != null)
		{
			((TeaCup)this.decoparts).Finish(this.routineParam.useMask);
		}
		base.GotoWalkLinerNoNormalize(this.exitPosition, null, 1f);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Follows a quadratic curve from the entry to the seat, raised by twice JumpVector at its
	/// middle and timed to the Jump2 clip length. Both IsTurned branches give Normal when entry.x
	/// &lt; sit.x and Left when entry.x &gt; sit.x. They differ only when the two x values are
	/// equal: turned gives Normal and unturned gives Left. The Back flag is added in both. The
	/// position is set before now advances, and the end is snapped to t=1.
	/// </summary>
	private IEnumerator _JumpTo()
	{
		Bezier2 bezier = new Bezier2(this.entryPosition, (this.entryPosition + this.sitPosition) * 0.5f + Character.JumpVector * 2f, this.sitPosition);
		if (this.cup.IsTurned())
		{
			this.character.Direction = ((this.entryPosition.x <= this.sitPosition.x) ? Character.DIRECTION.Normal : Character.DIRECTION.Left) | Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = ((this.entryPosition.x >= this.sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Normal) | Character.DIRECTION.Back;
		}
		this.animeManager.Play(CharaAnime.Jump1, null, false);
		yield return null;
		if (this.cup.IsTurned())
		{
			this.character.Direction = ((this.entryPosition.x <= this.sitPosition.x) ? Character.DIRECTION.Normal : Character.DIRECTION.Left) | Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = ((this.entryPosition.x >= this.sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Normal) | Character.DIRECTION.Back;
		}
		this.animeManager.Play(CharaAnime.Jump2, null, false);
		float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			this.SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		this.SetPosition(bezier.GetPointAtTime(1f));
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;
		this.WaitForSecond(0.2f);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Uses the same curve reversed, without the Back flag. When entry.x &lt; sit.x both branches
	/// give Left, and when entry.x &gt; sit.x both give Normal. Equal x values give Left when
	/// turned and Normal otherwise. The landing is snapped to entryPosition before Jump3 plays.
	/// </summary>
	private IEnumerator _JumpFrom()
	{
		Bezier2 bezier = new Bezier2(this.sitPosition, (this.sitPosition + this.entryPosition) * 0.5f + Character.JumpVector * 2f, this.entryPosition);
		if (this.cup.IsTurned())
		{
			this.character.Direction = ((this.entryPosition.x <= this.sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Normal);
		}
		else
		{
			this.character.Direction = ((this.entryPosition.x >= this.sitPosition.x) ? Character.DIRECTION.Normal : Character.DIRECTION.Left);
		}
		this.animeManager.Play(CharaAnime.Jump1, null, false);
		yield return null;
		if (this.cup.IsTurned())
		{
			this.character.Direction = ((this.entryPosition.x <= this.sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Normal);
		}
		else
		{
			this.character.Direction = ((this.entryPosition.x >= this.sitPosition.x) ? Character.DIRECTION.Normal : Character.DIRECTION.Left);
		}
		this.animeManager.Play(CharaAnime.Jump2, null, false);
		float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			this.SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		this.SetPosition(this.entryPosition);
		this.animeManager.Play(CharaAnime.Jump3, null, false);
		yield return null;
		yield break;
	}
}
