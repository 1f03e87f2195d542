/*
 * Drives a character through one visit to a BlackCatDollHouse decoration. DecopartsRoutine reads
 * the routine parameter, rolls a random stay length and hands control to one of four action
 * coroutines chosen by actionType. Each action walks the character forward along actionRoute and
 * sets its facing, mirrored on a turned decoration. It then performs a timed sit, box, book or
 * sleep sequence, walks the route back and returns to the entry point. The fields assigned in
 * DecopartsRoutine are read by every action and by both cleanup overrides, so that routine must
 * run first.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BlackCatDollHouse : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BlackCatDollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_BlackCatDollHouse)
	{
	}

	/// <summary>
	/// Runs the base cleanup, then restores the shadow the chair action hides while seated. It then
	/// releases the decoration with the param's useMask. The null check skips the release when
	/// DecopartsRoutine never ran, because m_Decoparts and m_Param are assigned only there.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		this.RestoreShadow();
		if (this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}

	/// <summary>
	/// Runs when the decoration is moved mid-visit. It restores the shadow and resets the
	/// decoration's local scale and rotation, then hands off to the base move handling.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.transform.localScale = Vector3.one;
			this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// The 'as' casts yield null on a mismatched type, and m_Param is dereferenced on the next
		// line.
		this.m_Decoparts = (base.decoparts as BlackCatDollHouse);
		this.m_Param = (param_ as BlackCatDollHouse.RoutineParam);
		this.m_EntryPos = this.m_Param.entryPoint;
		// The stay length in seconds is drawn between minActionTime and maxActionTime, for example
		// 3 and 8 give somewhere in 3 to 8 seconds. It is used by the chair, box and book waits
		// and by the sleep countdown.
		this.m_ActionTime = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		// An actionType other than these four matches no case, and the routine ends without moving
		// the character.
		switch (this.m_Param.actionType)
		{
		case BlackCatDollHouse.ActionType.CHAIR:
			base.RunAsyncAndBlockedResume(this._ChairAction(), null, null);
			yield return null;
			break;
		case BlackCatDollHouse.ActionType.BOOK:
			base.RunAsyncAndBlockedResume(this._BookAction(), null, null);
			yield return null;
			break;
		case BlackCatDollHouse.ActionType.BOX:
			base.RunAsyncAndBlockedResume(this._BoxAction(), null, null);
			yield return null;
			break;
		case BlackCatDollHouse.ActionType.SLEEP:
			base.RunAsyncAndBlockedResume(this._SleepAction(), null, null);
			yield return null;
			break;
		}
		yield break;
	}

	private IEnumerator _ChairAction()
	{
		// Walks to every route point except the last, because the last point is the seat reached
		// by the sit-down slide below. The code reads Count - 2, so a chair route needs at least
		// two points.
		int i = 0;
		while (i < this.m_Param.actionRoute.Count - 1)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i++;
		}
		// On a turned decoration the configured facing is mirrored: Left and Right swap, and Back
		// and BackRight swap. Any other direction leaves the current facing as it was.
		if (!this.decoparts.IsTurned())
		{
			this.character.Direction = this.m_Param.direction;
		}
		else
		{
			if (this.m_Param.direction == Character.DIRECTION.Left)
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
			if (this.m_Param.direction == Character.DIRECTION.Right)
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			if (this.m_Param.direction == Character.DIRECTION.Back)
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			if (this.m_Param.direction == Character.DIRECTION.BackRight)
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		Vector3 fromPosition = this.m_Param.actionRoute[this.m_Param.actionRoute.Count - 2];
		Vector3 toPosition = this.m_Param.actionRoute[this.m_Param.actionRoute.Count - 1];
		// The slide starts a quarter of the way from the second-last point to the seat. For
		// example, from (0,0,0) to (4,0,0) it starts near (1,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		float sitTimer = 0f;
		float sitTime = 0.2f;
		// Vector3.Lerp clamps the ratio, so the frame where sitTimer passes 0.2 s lands on the
		// seat.
		while (sitTimer < sitTime)
		{
			sitTimer += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(middlePosition, toPosition, sitTimer / sitTime));
			yield return null;
		}
		this.SetPosition(toPosition);
		// The shadow stays hidden while seated. It comes back after standing, or through
		// OnFinished or OnDecopartsMoving if the visit is cut short.
		this.HideShadow();
		// Front-facing and back-facing characters use different sit loops.
		if (this.character.IsFront())
		{
			this.animeManager.PlayLoop(CharaAnime.Sit, false);
		}
		else
		{
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
		}
		float waitTimer = 0f;
		float time = this.m_ActionTime;
		// An abort request ends the wait early, but the stand-up and the walk back still run.
		while (waitTimer < time && !this.RequestingAbort())
		{
			waitTimer += Time.deltaTime;
			yield return null;
		}
		this.animeManager.Play(CharaAnime.Situp, null, false);
		float sitUpTimer = 0f;
		float sitUpTime = 0.25f;
		while (sitUpTimer < sitUpTime)
		{
			sitUpTimer += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(toPosition, middlePosition, sitUpTimer / sitUpTime));
			yield return null;
		}
		this.SetPosition(middlePosition);
		this.RestoreShadow();
		// The return walk starts at the point before the seat and goes down to index 0, then heads
		// to the entry point.
		i = this.m_Param.actionRoute.Count - 2;
		while (i >= 0)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i--;
		}
		base.GotoRunningLinerNoNormalize(this.m_EntryPos, true, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _BoxAction()
	{
		int i = 0;
		// Unlike the chair, this walk visits every point including the last. The return loop
		// starts from Count - 2, the point before the last.
		while (i < this.m_Param.actionRoute.Count)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i++;
		}
		if (!this.decoparts.IsTurned())
		{
			this.character.Direction = this.m_Param.direction;
		}
		else
		{
			if (this.m_Param.direction == Character.DIRECTION.Left)
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
			if (this.m_Param.direction == Character.DIRECTION.Right)
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			if (this.m_Param.direction == Character.DIRECTION.Back)
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			if (this.m_Param.direction == Character.DIRECTION.BackRight)
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		if (this.character.IsFront())
		{
			this.animeManager.PlayLoop(CharaAnime.StarCake_Low_Front_01, false);
		}
		else
		{
			this.animeManager.PlayLoop(CharaAnime.StarCake_Low_Front_01, false);
		}
		float waitTimer = 0f;
		float time = this.m_ActionTime;
		while (waitTimer < time && !this.RequestingAbort())
		{
			waitTimer += Time.deltaTime;
			yield return null;
		}
		i = this.m_Param.actionRoute.Count - 2;
		while (i >= 0)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i--;
		}
		base.GotoRunningLinerNoNormalize(this.m_EntryPos, true, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _BookAction()
	{
		int i = 0;
		while (i < this.m_Param.actionRoute.Count)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i++;
		}
		if (!this.decoparts.IsTurned())
		{
			this.character.Direction = this.m_Param.direction;
		}
		else
		{
			if (this.m_Param.direction == Character.DIRECTION.Left)
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
			if (this.m_Param.direction == Character.DIRECTION.Right)
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			if (this.m_Param.direction == Character.DIRECTION.Back)
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			if (this.m_Param.direction == Character.DIRECTION.BackRight)
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		float waitTimer = 0f;
		float time = this.m_ActionTime;
		// waitTime counts down to the next Touch play and is rerolled between 1 and 5 seconds
		// after each one.
		float waitTime = UnityEngine.Random.Range(1f, 5f);
		while (waitTimer < time && !this.RequestingAbort())
		{
			if (waitTime <= 0f)
			{
				waitTime = UnityEngine.Random.Range(1f, 5f);
				// Each Touch adds a fixed 0.5 s to the stay timer on top of frame time. For
				// example, a 6 s stay with two touches reaches its limit after about 5 s of
				// counted frames.
				waitTimer += 0.5f;
				base.PlayAnimeAsync(CharaAnime.Touch, false);
				yield return null;
				// The Wait loop is set again after the yield that follows each Touch.
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
			}
			waitTime -= Time.deltaTime;
			waitTimer += Time.deltaTime;
			yield return null;
		}
		i = this.m_Param.actionRoute.Count - 2;
		while (i >= 0)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			i--;
		}
		base.GotoRunningLinerNoNormalize(this.m_EntryPos, true, 1f, false);
		yield return null;
		yield break;
	}

	private IEnumerator _SleepAction()
	{
		int i = 0;
		// Walks all points except the last, which is the bed. Reaching point 4 opens the door, and
		// reaching point 6 turns the light on and closes the door. Both steps fire only on a route
		// of at least eight points.
		while (i < this.m_Param.actionRoute.Count - 1)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			if (i == 4)
			{
				this.m_Decoparts.OpenDoor();
			}
			if (i == 6)
			{
				this.m_Decoparts.ActiveLight(true);
				this.m_Decoparts.CloseDoor();
			}
			i++;
		}
		Vector3 fromPosition = this.m_Param.actionRoute[this.m_Param.actionRoute.Count - 2];
		Vector3 toPosition = this.m_Param.actionRoute[this.m_Param.actionRoute.Count - 1];
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);
		this.m_Decoparts.FutonAct(false, true);
		// SleepBegin moves the character onto the last route point, and SleepEnd later moves it
		// back to the second-last one. FutonAct is switched on each side of both animations.
		base.PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, toPosition, -1f);
		yield return null;
		this.m_Decoparts.FutonAct(true, false);
		base.PlayLoop(CharaAnime.Sleeping);
		float waitTimer = this.m_ActionTime;
		// This countdown has no abort check, so the sleep runs its full m_ActionTime.
		while (waitTimer > 0f)
		{
			waitTimer -= Time.deltaTime;
			yield return null;
		}
		this.m_Decoparts.FutonAct(false, true);
		base.PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, fromPosition, -1f);
		yield return null;
		this.m_Decoparts.FutonAct(true, true);
		// The return reverses the entry: passing point 6 opens the door, and passing point 4
		// closes it and turns the light off.
		i = this.m_Param.actionRoute.Count - 2;
		while (i >= 0)
		{
			base.GotoRunningLinerNoNormalize(this.m_Param.actionRoute[i], true, 1f, false);
			yield return null;
			if (i == 4)
			{
				this.m_Decoparts.CloseDoor();
				this.m_Decoparts.ActiveLight(false);
			}
			if (i == 6)
			{
				this.m_Decoparts.OpenDoor();
			}
			i--;
		}
		base.GotoRunningLinerNoNormalize(this.m_EntryPos, true, 1f, false);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Typed view of base.decoparts, set in DecopartsRoutine.
	/// </summary>
	private BlackCatDollHouse m_Decoparts;

	private BlackCatDollHouse.RoutineParam m_Param;

	/// <summary>
	/// Final walk target after each action's return route.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	/// <summary>
	/// Random stay length in seconds, rolled once per visit.
	/// </summary>
	private float m_ActionTime;
}
