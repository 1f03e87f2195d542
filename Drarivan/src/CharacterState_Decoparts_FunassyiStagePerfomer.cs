/*
 * A character's turn as one performer on a stage decoration. DecopartsRoutine claims a performer
 * slot from the stage, then repeats _Wait and _Performance for as long as encores are requested.
 * The stage and other performers drive this state from outside through StartPerformance, Encore,
 * NotifyLeave and the public AbortPerformance flag, and they read PerformerState and QuitState
 * back. The mic stand, the stage BGM and the performer slot are shared with the stage, so every
 * exit path hands them back through _InactiveMicstand, StopStageBGM and _Release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiStagePerfomer : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FunassyiStagePerfomer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiStagePerfomer)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The stage can be null if the state is interrupted before DecopartsRoutine has cast the
		// decoration.
		if (this.stage != null)
		{
			this.stage.StopStageBGM();
		}
		// The mic stand goes back before the angry or heartbroken reaction, so the stage is not
		// left with a stand marked as in use.
		this._InactiveMicstand();
		this.PlayAngryOrHeartBrokenAnimeAsync();
		yield return null;
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	public override void OnFinished()
	{
		// Set before the slot is released, so the stage can tell this performer is gone.
		this.QuitState = true;
		if (this.stage != null)
		{
			this._Release();
		}
		base.OnFinished();
		return;
	}

	/// <summary>
	/// The stage reads this field to coordinate performers. _Wait and _Performance write it, and
	/// StartPerformance can overwrite it from outside.
	/// </summary>
	public CharacterState_Decoparts_FunassyiStagePerfomer.am PerformerState { get; private set; }

	/// <summary>
	/// Called by the stage. Moving PerformerState off Wait is what ends the _Wait loop.
	/// </summary>
	public void StartPerformance(FunassyiStage.Performance performance)
	{
		this.performance = performance;
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.StartPerformance;
		return;
	}

	/// <summary>
	/// Records the character that walked away. _Performance polls leaveChara and ends the show with
	/// a heartbroken reaction aimed at that character.
	/// </summary>
	public void NotifyLeave(CharacterState_Decoparts_FunassyiStagePerfomer target)
	{
		this.leaveChara = target.character;
		return;
	}

	public bool QuitState { get; private set; }

	/// <summary>
	/// Leaves the stage for GotoDecoparts when the stage reports it is full for this performer. The
	/// state change is skipped while an abort is already pending.
	/// </summary>
	private void _CheckFull()
	{
		if (!this.stage.FullPerformer(this.performer))
		{
			return;
		}
		if (!base.RequestingAbort())
		{
			base.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager, null));
			base.QuitCurrentState();
		}
		return;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.stage = (FunassyiStage)this.decoparts;
		this.param = (FunassyiStage.RoutineParam)param_;
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait;
		// A null result means no slot was free. The character then heads to another decoration
		// instead of performing.
		this.performer = this.stage.AssignPerformer(this.character, this);
		if (this.performer == null)
		{
			if (!base.RequestingAbort())
			{
				base.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(this.objManager, null));
				yield return null;
			}
			base.QuitCurrentState();
			yield return null;
		}
		// Each pass waits for a start signal and then performs. A pass repeats only if Encore was
		// called during the performance and no abort is pending.
		for (;;)
		{
			base.RunAsyncAndBlockedResume(this._Wait(), null, null);
			yield return null;
			base.RunAsyncAndBlockedResume(this._Performance(), null, null);
			yield return null;
			if (this.encore)
			{
				// After an encore, the performer runs the repeat route and returns to its wait
				// point before the next _Wait.
				base.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerRepeatRoute), false, 1f, false);
				yield return null;
				base.GotoRunningLinerNoNormalize(this.stage.GetPerformerWaitPoint(this.performer), false, 1f, false);
				yield return null;
				this.PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
			this._CheckFull();
			yield return null;
			if (!this.encore || base.RequestingAbort())
			{
				break;
			}
		}
		yield break;
	}

	/// <summary>
	/// Only has an effect while _Performance is running, because _Performance clears the flag at
	/// its start.
	/// </summary>
	public void Encore()
	{
		this.encore = true;
		return;
	}

	private IEnumerator _Performance()
	{
		this.encore = false;
		base.GotoRunningLinerNoNormalize(this.decoparts.TransformPoint(this.stage.perfomerInRoute), false, 1f, false);
		yield return null;
		// The performer index picks this performer's start point, last point and animation
		// variants below.
		int performerIndex = this.performer.index;
		base.GotoRunningLinerNoNormalize(this.TransformPoint(this.performance.startPoint[performerIndex]), false, 1f, false);
		yield return null;
		this.SetLookDirection(this.stage.GetVisitorCenter());
		// Captures the side the visitors are on after turning to face them. Each action's left
		// flag is XORed with it.
		bool visitorIsLeft = Character.IsLeft(this.character.Direction);
		this.PlayLoop(CharaAnime.Wait);
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.StandBy;
		// Clears the stage's entry flag once this performer is in position.
		this.stage.EntryPerformer = false;
		this._ActiveMicstand();
		// Holds in StandBy until every performer reports standby, or until the performance is
		// aborted or someone leaves.
		while (!this.stage.IsAllStandby() && !base.RequestingAbort() && !(this.leaveChara != null) && !this.AbortPerformance)
		{
			yield return null;
		}
		yield return null;
		this.WaitAsync(1f, false);
		yield return null;
		bool isSinger = this.stage.IsSinger(this.performer);
		int actionIndex = 0;
		// Counts finished passes of the action list, starting at -1 while firstActions play. With
		// performance.loopCount = 2 the order is first, loop, loop, last: loopCount goes 0 and 1
		// (both below 2, so loopActions), then 2 (equal, so lastActions), then 3, which ends the
		// show.
		int loopCount = -1;
		List<FunassyiStage.PerformerAction> actions = (!isSinger) ? this.performance.firstActions : this.performance.singerFirstActions;
		this.stage.PlayStageBGM();
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.NowPerformance;
		while (true)
		{
			// Leaving, a stage-level abort or a state abort all end the show here.
			// AbortPerformance is set so that later checks see the show as stopped.
			if (this.leaveChara != null || this.AbortPerformance || base.RequestingAbort())
			{
				if (base.RequestingAbort())
				{
					this.stage.NotifyLeave(this);
				}
				this.stage.StopStageBGM();
				this.AbortPerformance = true;
				if (this.leaveChara != null)
				{
					this.PlayLoop(CharaAnime.Heartbroken2);
					float time = 0f;
					// Looks toward the leaving character for up to 5 seconds, unless an abort
					// comes in first.
					while (time < 5f && !base.RequestingAbort())
					{
						time += Time.deltaTime;
						this.SetLookDirection(this.leaveChara.transform.localPosition);
						yield return null;
					}
				}
				this._InactiveMicstand();
				if (!base.RequestingAbort())
				{
					this.PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);
					yield return null;
					foreach (Vector3 p in this.TransformPoint(this.stage.perfomerOutRoute))
					{
						this.SetLookDirection(p);
						this.PlayLoop(CharaAnime.HeartbrokenWalk);
						// The walking time comes from the 2D distance divided by the walk speed,
						// so the heartbroken walk-out keeps a normal pace on each route segment.
						float moveTime = ((Vector2)(p - this.GetPosition())).magnitude / this.character.WalkSpeed;
						this.MoveLinearAsyncWithTime(p, moveTime);
						yield return null;
					}
				}
				else
				{
					base.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerOutRoute), false, 1f, false);
					yield return null;
				}
				base.QuitCurrentState();
				yield return null;
				break;
			}
			FunassyiStage.PerformerAction action = actions[actionIndex];
			this.character.SetLeftOrRight(visitorIsLeft ^ action.left);
			// A loopCount of zero or less still plays the action once.
			int loop = Mathf.Max(1, action.loopCount);
			// Each PlayLoopOnlyOnce call plays one cycle of the animation. The interrupt
			// conditions are checked between cycles.
			while (loop > 0 && !base.RequestingAbort() && !(this.leaveChara != null) && !this.AbortPerformance)
			{
				this.PlayLoopOnlyOnce(action.anime);
				yield return null;
				loop--;
			}
			int nextIndex;
			actionIndex = (nextIndex = actionIndex + 1);
			if (nextIndex == actions.Count)
			{
				loopCount++;
				actionIndex = 0;
				if (loopCount < this.performance.loopCount)
				{
					actions = ((!isSinger) ? this.performance.loopActions : this.performance.singerLoopActions);
				}
				else
				{
					// Only true once lastActions have also finished, meaning loopCount has gone
					// one past performance.loopCount.
					if (loopCount != this.performance.loopCount)
					{
						this.stage.StopStageBGM();
						this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.EndPerformance;
						this.PlayAnimeAsync(CharaAnime.Wait, false);
						yield return null;
						this._InactiveMicstand();
						// With an audience the performer holds a wait pose. With no audience it
						// turns to a fellow performer and shows a muted reaction.
						if (this.stage.GetVisitors() > 0)
						{
							this.PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);
							yield return null;
						}
						else
						{
							this._LookAtherPerformer();
							this.PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
							yield return null;
						}
						base.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerOutRoute), false, 1f, false);
						yield return null;
						base.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerLastPoint[performerIndex]), false, 1f, false);
						yield return null;
						// The closing reaction is skipped when an encore is already requested,
						// because DecopartsRoutine then moves the performer straight back to the
						// stage.
						if (!this.encore)
						{
							if (this.stage.GetVisitors() > 0)
							{
								if (UnityEngine.Random.Range(0, 100) < 50)
								{
									this.PlayAnimeAsync(CharaAnime.FarmCare, false);
									yield return null;
								}
								else
								{
									this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
									yield return null;
								}
							}
						}
						break;
					}
					actions = ((!isSinger) ? this.performance.lastActions : this.performance.singerLastActions);
				}
			}
			yield return null;
		}
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.EndPerformance;
		yield break;
	}

	/// <summary>
	/// Idles at the wait point until StartPerformance changes PerformerState. It gives up after 30
	/// seconds, but keeps waiting past that limit as long as a visitor is present.
	/// </summary>
	private IEnumerator _Wait()
	{
		this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait;
		this.SetLookDirection(this.stage.GetVisitorCenter());
		base.animeManager.PlayLoop(CharaAnime.Wait, false);
		float actionInterval = 5f;
		float actionTimer = 0f;
		float waitLimit = 30f;
		while (!base.RequestingAbort() && this.PerformerState == CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait && (waitLimit > 0f || this.stage.ExistVisitor()))
		{
			float dt = Time.deltaTime;
			actionTimer += dt;
			waitLimit -= dt;
			// Move marks this frame as being in progress. If StartPerformance changes the state
			// during a yield below, the check at the end does not put it back to Wait, and the
			// loop exits.
			this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.Move;
			if (actionTimer > actionInterval)
			{
				this.PlayAnimeAsync(CharaAnime.SurpriseMute, false);
				yield return null;
				this.PlayLoop(CharaAnime.Wait);
				actionTimer -= actionInterval;
			}
			Vector3 waitPoint = this.stage.GetPerformerWaitPoint(this.performer);
			// A squared distance of 0.01 means the performer walks back whenever it is more than
			// 0.1 units from its wait point. The wait point is re-read each frame from the stage.
			if ((this.GetPosition() - waitPoint).sqrMagnitude > 0.01f)
			{
				base.GotoWalkLiner(waitPoint, null);
				yield return null;
				this.PlayLoop(CharaAnime.Wait);
			}
			if (this.PerformerState == CharacterState_Decoparts_FunassyiStagePerfomer.am.Move)
			{
				this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait;
			}
			this._CheckFull();
			this.SetLookDirection(this.stage.GetVisitorCenter());
			yield return null;
		}
		// Giving up, or an abort, frees the slot before the reaction animation plays.
		if (base.RequestingAbort() || (waitLimit < 0f && !this.stage.ExistVisitor()))
		{
			this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.am.Abort;
			this._Release();
			if (base.RequestingAbort())
			{
				this.PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
				yield return null;
			}
			base.QuitCurrentState();
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Returns the performer slot to the stage. It only does so when both a slot and the stage
	/// exist.
	/// </summary>
	private void _Release()
	{
		if (this.performer != null)
		{
			if (this.stage != null)
			{
				this.stage.ReleasePerformer(this.performer);
			}
		}
		return;
	}

	private void _ActiveMicstand()
	{
		this.micstand = this.stage.SetActiveMicstand(this.performer);
		return;
	}

	/// <summary>
	/// Clearing the reference makes repeated calls harmless, since the several exit paths can each
	/// call this.
	/// </summary>
	private void _InactiveMicstand()
	{
		if (this.micstand == null)
		{
			return;
		}
		if (this.stage != null)
		{
			this.stage.SetInactiveMicstand(this.micstand);
		}
		this.micstand = null;
		return;
	}

	/// <summary>
	/// Makes up to 5 random picks to find a performer other than this one. If every pick lands on
	/// itself, the facing stays unchanged.
	/// </summary>
	private void _LookAtherPerformer()
	{
		List<FunassyiStage.Performer> performers = this.stage.GetPerformers();
		if (performers.Count <= 1)
		{
			return;
		}
		int tryCount = 0;
		for (;;)
		{
			if (tryCount >= 5)
			{
				break;
			}
			FunassyiStage.Performer performer = performers[UnityEngine.Random.Range(0, performers.Count)];
			if (performer != this.performer)
			{
				if (performer != null && performer.chara != null)
				{
					this.SetLookDirection(performer.chara.transform.localPosition);
				}
				break;
			}
			tryCount++;
		}
		return;
	}

	/// <summary>
	/// Starts the vocal sound effect only when it is not already playing, so repeated calls do not
	/// stack it.
	/// </summary>
	private void _PlaySing()
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (!instance.IsPlayingSE(SoundManager.SE.Vocal))
		{
			instance.Play(SoundManager.SE.Vocal, -1);
		}
		return;
	}

	private FunassyiStage stage;

	private FunassyiStage.RoutineParam param;

	private FunassyiStage.Performer performer;

	private FunassyiStage.Performance performance;

	/// <summary>
	/// Public, so the stage can stop the show from outside. _Performance also sets it when it stops
	/// the show itself.
	/// </summary>
	public bool AbortPerformance;

	private Character leaveChara;

	private bool encore;

	private GameObject micstand;

	/// <summary>
	/// Each value is a distinct bit.
	/// </summary>
	public enum am
	{
		Wait = 1,
		StartPerformance = 2,
		StandBy = 4,
		NowPerformance = 8,
		EndPerformance = 16,
		Move = 32,
		Abort = 64
	}
}
