/*
 * Runs one character's ride on a ferris wheel decoration. The character waits to be admitted,
 * idles with reactions until `GetOn` hands it a gondola and callback, then jumps onto a seat. It
 * plays random actions while riding until the gondola allows getting off, then jumps to the return
 * path and walks away. An abort before boarding sends it home, and an abort while riding makes it
 * jump off at an exit point. `getOnCallback` is invoked once at most, because
 * `_NotifyGetOnFinished` clears it first. Gondola positions are recomputed every frame, so jumps
 * and poses track the moving gondola.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class CharacterState_Decoparts_Ferris : CharacterState_DecopartsBase
{
	private Ferris ferris;

	/// <summary>
	/// Decoration local position captured in `GetOn`, added to the gondola's local position.
	/// </summary>
	private Vector3 ferrisPosition = Vector3.zero;

	private Ferris.RoutineParam routineParam;

	private Vector3[] returnPath;

	private Action getOnCallback;

	private FerrisGondola gondola;

	private FerrisGondola.Seat seat;

	private Transform gondolaTransform;

	/// <summary>
	/// True while a Glad action plays with the character facing front. It is cleared when that
	/// animation ends and in `OnFinished`.
	/// </summary>
	public bool IsGlad { get; private set; }

	public CharacterState_Decoparts_Ferris(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Ferris)
	{
	}

	public override void OnFinished()
	{
		// Finishing also settles a pending boarding callback and frees the seat.
		base.OnFinished();
		IsGlad = false;
		playing = false;
		_CancelGetOn();
		if (gondola != null)
		{
			gondola.GetOff(this, seat);
		}
		RestoreShadow();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(flag: true);
		RestoreShadow();
		SetRotate(0f);
		if (routineParam != null)
		{
			// Scatters the start position within a radius of 1 in x and y around the entry point.
			SetPosition(routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle);
		}
		return base.OnDecopartsMoving();
	}

	private IEnumerator _Accept()
	{
		animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
		Vector3 waitPosition;
		// `Accept` returns false until this character is admitted, then gives its waiting
		// position.
		while (!ferris.Accept(this, out waitPosition))
		{
			yield return null;
		}
		GotoWalkLinerNoNormalize(waitPosition);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Ferris.RoutineParam)param_;
		ferris = (Ferris)decoparts;
		playing = true;
		RunAsyncAndBlockedResume(_Accept());
		yield return null;
		RunAsyncAndBlockedResume(_Wait());
		yield return null;
		// An abort before boarding settles the boarding state and sends the character away. That
		// routine ends with `QuitCurrentState`.
		if (RequestingAbort())
		{
			_CancelGetOn();
			RunAsyncAndBlockedResume(_GotoWorkFromBeforeGetOn());
			yield return null;
		}
		seat = gondola.AcquireSeat();
		SetLookDirection(_GetGondolaPosition());
		// Passes the position function rather than a value, so the jump follows the gondola while
		// it moves.
		PlayJumpMotionToDynamicObjectAsync(_GetGondolaPosition, seat.offset);
		yield return null;
		RunAsyncAndBlockedResume(_OnGondola());
		yield return null;
		returnPath = ferris.GetReturnPath();
		character.SetFront();
		character.SetLeftOrRight(!decoparts.IsTurned());
		// The first return point is reached by a jump at seat height. The remaining points are
		// walked or run after a short celebration.
		PlayJumpMotionAsync(returnPath[0] + seat.offset);
		yield return null;
		PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(3, 5));
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(returnPath.Skip(1).ToArray());
		yield return null;
		yield return null;
	}

	public bool Abort { get; private set; }

	/// <summary>
	/// Weighted pick, subtracting each ratio from the roll until the roll falls inside one. With
	/// ratios 2, 3, 5 and a roll of 4, the first step leaves 2 and the second ratio, 3, is chosen.
	/// If nothing is picked the result is Glad.
	/// </summary>
	private Ferris.ActionType _GetRandomActionOnGondola()
	{
		Ferris.Action[] actions = ferris.actions;
		int totalRatio = 0;
		foreach (Ferris.Action action in actions)
		{
			totalRatio += action.ratio;
		}
		int roll = UnityEngine.Random.Range(0, totalRatio);
		Ferris.ActionType result = Ferris.ActionType.Glad;
		for (int j = 0; j < actions.Length; j++)
		{
			int ratio = actions[j].ratio;
			if (ratio <= roll)
			{
				roll -= ratio;
				continue;
			}
			result = actions[j].type;
			break;
		}
		return result;
	}

	private IEnumerator _OnGondola()
	{
		// Confirms boarding to the wheel by invoking the stored callback.
		gondola.GetOn(this);
		_NotifyGetOnFinished();
		if (UnityEngine.Random.Range(0, 100) < 20)
		{
			PlayAnimeAndMoveAsync(CharaAnime.FarmCare, _GetGondolaPosition, seat.offset);
			yield return null;
		}
		bool playAnime = false;
		bool moving = false;
		animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
		Vector3 toMove = Vector3.zero;
		Vector3 fromMove = Vector3.zero;
		float moveTimeCount = 0f;
		float moveTime = 0f;
		bool escape = false;
		bool playEscapeAnime = false;
		bool sit = false;
		float sitTime = 0f;
		// A random start on the timer spreads out when riders take their first action.
		float actionTimer = UnityEngine.Random.Range(0f, ferris.actionIntervalOnGondola);
		Ferris.ActionType beforeAction = Ferris.ActionType.Turn;
		while (!gondola.EnabledGetOff())
		{
			float dt = Time.deltaTime;
			if (!playAnime)
			{
				actionTimer += dt;
			}
			// The first abort while riding plays Angry with a 70% chance, otherwise Heartbroken.
			// The escape continues only after that animation's callback clears `playEscapeAnime`.
			if (!sit && RequestingAbort())
			{
				Abort = true;
				if (!escape)
				{
					escape = true;
					playAnime = true;
					playEscapeAnime = true;
					if (UnityEngine.Random.Range(0, 100) < 70)
					{
						animeManager.Play(CharaAnime.Angry, delegate
						{
							if (playAnime)
							{
								animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
								playAnime = false;
								playEscapeAnime = false;
							}
						}, breakEye: false);
					}
					else
					{
						animeManager.Play(CharaAnime.Heartbroken, 5, delegate
						{
							if (playAnime)
							{
								animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
								playAnime = false;
								playEscapeAnime = false;
							}
						}, breakEye: false);
					}
				}
			}
			if (escape)
			{
				if (!playEscapeAnime)
				{
					// `GetExitPoints` returns null until this gondola can be left. Until then the
					// character keeps riding and retries each frame.
					Ferris.ExitInfo info = ferris.GetExitPoints(gondola);
					if (info != null)
					{
						gondola.GetOff(this, seat);
						Vector3 landingPoint = ferris.TransformPoint(info.exitPoints[UnityEngine.Random.Range(0, info.exitPoints.Length)]);
						// XOR mirrors the exit side when the wheel is turned.
						character.SetLeftOrRight(ferris.IsTurned() ^ info.left);
						character.SetFrontOrBack(info.front);
						PlayJumpMotionAsync(landingPoint);
						yield return null;
						SetLookDirection(decoparts.GetCenter());
						WaitAsync(0.8f);
						yield return null;
						if (UnityEngine.Random.Range(0, 100) < 70)
						{
							PlayAnimeAsync(CharaAnime.Heartbroken, 5);
							yield return null;
						}
						QuitCurrentState();
						yield return null;
					}
				}
			}
			else if (!sit && !moving && !playAnime && actionTimer > ferris.actionIntervalOnGondola)
			{
				actionTimer -= ferris.actionIntervalOnGondola;
				Ferris.ActionType actionType;
				// Rolls again so that Sit never follows Sit.
				do
				{
					actionType = _GetRandomActionOnGondola();
				}
				while (actionType == Ferris.ActionType.Sit && beforeAction == Ferris.ActionType.Sit);
				beforeAction = actionType;
				switch (actionType)
				{
				case Ferris.ActionType.Glad:
					IsGlad = Character.IsFront(character.Direction);
					playAnime = true;
					animeManager.Play(CharaAnime.GladMute, 3, delegate
					{
						IsGlad = false;
						if (playAnime && !playEscapeAnime)
						{
							animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
							playAnime = false;
						}
					}, breakEye: false);
					break;
				case Ferris.ActionType.Move:
				{
					// Moves only if another seat is free, releasing the old one. Travel time is
					// distance over walk speed: a 1.5 offset gap at speed 3 takes 0.5 seconds.
					FerrisGondola.Seat nextSeat = gondola.AcquireSeat();
					if (nextSeat != null)
					{
						gondola.ReleaseSeat(seat);
						fromMove = seat.offset;
						seat = nextSeat;
						toMove = seat.offset;
						moveTime = (toMove - fromMove).magnitude / character.WalkSpeed;
						moveTimeCount = 0f;
						character.SetDirectionByVector(toMove - fromMove);
						animeManager.PlayLoop(CharaAnime.Walk, breakEye: false);
						moving = true;
					}
					break;
				}
				case Ferris.ActionType.Turn:
					if (UnityEngine.Random.Range(0, 100) < 75)
					{
						character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
						character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					}
					break;
				case Ferris.ActionType.Sit:
				{
					character.SetLeftOrRight(seat.left);
					character.SetFrontOrBack(seat.front);
					PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, _GetGondolaPosition, ferris.sitdownOffset + seat.offset);
					yield return null;
					sitTime = UnityEngine.Random.Range(ferris.minSitTime, ferris.maxSitTime);
					sit = true;
					break;
				}
				}
			}
			if (sit)
			{
				sitTime -= dt;
				SetPosition(_GetGondolaPosition() + seat.offset + ferris.sitdownOffset);
				// Stands up when the sit time runs out or an abort is requested.
				if (sitTime <= 0f || RequestingAbort())
				{
					PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
					yield return null;
					sitTime = 0f;
					sit = false;
				}
			}
			else if (!moving)
			{
				SetPosition(_GetGondolaPosition() + seat.offset);
			}
			else
			{
				moveTimeCount += dt;
				// Interpolates between seat offsets on top of the current gondola position. Depth
				// jumps to the target seat's z right away.
				float r = Mathf.Clamp01(moveTimeCount / moveTime);
				Vector3 movePosition = _GetGondolaPosition() + Vector3.Lerp(fromMove, toMove, r);
				movePosition.z = (_GetGondolaPosition() + toMove).z;
				SetPosition(movePosition);
				if (r >= 1f)
				{
					animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
					moving = false;
				}
			}
			yield return null;
		}
		// Once getting off is allowed, a sitting character stands first and then releases the
		// seat.
		playAnime = false;
		if (sit)
		{
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
			yield return null;
			sit = false;
		}
		gondola.GetOff(this, seat);
	}

	/// <summary>
	/// Stores the callback that ends the wait loop, the gondola and its transform, and captures the
	/// wheel's local position.
	/// </summary>
	public void GetOn(FerrisGondola gondola, Action callback)
	{
		getOnCallback = callback;
		this.gondola = gondola;
		ferrisPosition = ferris.transform.localPosition;
		gondolaTransform = gondola.transform;
	}

	/// <summary>
	/// A pending callback is invoked, otherwise the wheel is told this character stopped waiting.
	/// </summary>
	private void _CancelGetOn()
	{
		if (getOnCallback != null)
		{
			_NotifyGetOnFinished();
		}
		else if (ferris != null)
		{
			ferris.CancelGetOn(this);
		}
	}

	private void _NotifyGetOnFinished()
	{
		// Clears the field before invoking, so a second call does nothing.
		Action action = getOnCallback;
		getOnCallback = null;
		action?.Invoke();
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
		float actionTimer = 0f;
		float actionInterval = ferris.waitActionInterval;
		int beforeOtherCharas = 0;
		bool playAnime = false;
		// Waits until `GetOn` supplies a callback or an abort is requested.
		while (getOnCallback == null && !RequestingAbort())
		{
			CharacterState_Decoparts_Ferris[] other = ferris.GetOtherWaitChara(this);
			// When the number of other waiting characters drops, this character plays Heartbroken.
			if (other.Length < beforeOtherCharas && !playAnime)
			{
				playAnime = true;
				animeManager.Play(CharaAnime.Heartbroken, 3, delegate
				{
					if (playAnime)
					{
						animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
						playAnime = false;
					}
				}, breakEye: false);
			}
			beforeOtherCharas = other.Length;
			if (!playAnime && ferris.ExistGladChara)
			{
				character.SetBack();
				character.SetLeftOrRight(decoparts.IsTurned());
				playAnime = true;
				animeManager.Play(CharaAnime.GladMute2, 3, delegate
				{
					if (playAnime)
					{
						animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
						playAnime = false;
					}
				}, breakEye: false);
			}
			// Each interval, 70% of the time it looks at a random other waiter, or to the back
			// when there is none. Otherwise it drums.
			if (actionTimer > actionInterval && !playAnime)
			{
				int random = UnityEngine.Random.Range(0, 100);
				if (random < 70)
				{
					if (other.Length > 0)
					{
						SetLookDirection(other[UnityEngine.Random.Range(0, other.Length)].GetPosition());
					}
					else
					{
						character.SetBack();
						character.SetLeftOrRight(decoparts.IsTurned());
					}
				}
				else
				{
					playAnime = true;
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					animeManager.Play(CharaAnime.DrumNoTool, 3, delegate
					{
						if (playAnime)
						{
							animeManager.PlayLoop(CharaAnime.Wait, breakEye: false);
							playAnime = false;
						}
					}, breakEye: false);
				}
				actionTimer -= actionInterval;
			}
			actionTimer += Time.deltaTime;
			yield return null;
		}
		playAnime = false;
	}

	private IEnumerator _GotoWorkFromBeforeGetOn()
	{
		Vector3[] path = ferris.GetReturnPath();
		character.SetFront();
		// 60% of the time it plays Heartbroken and walks each return point at walk speed.
		// Otherwise it may play Angry (80%) and runs the path.
		if (UnityEngine.Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			animeManager.PlayLoop(CharaAnime.HeartbrokenWalk, breakEye: false);
			foreach (Vector3 p in path)
			{
				SetLookDirection(p);
				MoveLinearAsync(p, character.WalkSpeed);
				yield return null;
			}
		}
		else
		{
			if (UnityEngine.Random.Range(0, 100) < 80)
			{
				PlayAnimeAsync(CharaAnime.Angry);
				yield return null;
			}
			GotoRunningLinerNoNormalize(path, false);
			yield return null;
		}
		QuitCurrentState();
		yield return null;
	}

	private Vector3 _GetGondolaPosition()
	{
		// Without a gondola this returns the origin.
		if (gondola == null)
		{
			return Vector3.zero;
		}
		return ferrisPosition + gondolaTransform.localPosition;
	}
}
