/*
 * Drives a character through one visit to a farm sheep decoration. DecopartsRoutine casts the
 * parameter to Farm2Sheep.RoutineParam, looks up the Farm2Sheep component and dispatches on
 * actionType: SHEEP1 and SHEEP2 share SheepRoutine, SHEEP3 runs Sheep3Routine, and the two guest
 * types run GuestRoutine. SheepRoutine coordinates with the statue through two pieces of shared
 * state. A sheep lock counter is raised while a character is approaching or leaving, and riding
 * characters wait on it. A character lock flag lets only one character at a time pick a sheep or
 * walk the path to or from it. OnFinished hands useFlag and index back to the decoration through
 * Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Farm2Sheep : CharacterState_DecopartsBase
{
	private Farm2Sheep nyankoStatue;

	private Farm2Sheep.RoutineParam routineParam;

	private Farm2Sheep.RouteParam routeParam;

	private Farm2Sheep.ActionType actionType = Farm2Sheep.ActionType.NUM;

    public CharacterState_Decoparts_Farm2Sheep(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Farm2Sheep)
	{
	}

    /// <summary>
    /// Reports the slot back to the decoration only when DecopartsRoutine has already stored
    /// routineParam, so a state ended before its routine started skips Finish.
    /// </summary>
    public override void OnFinished()
	{
		base.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			Farm2Sheep farm2Sheep = (Farm2Sheep)this.decoparts;
			farm2Sheep.Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	/// <summary>
	/// Resets the decoration's scale and rotation to identity before running the base moving
	/// behaviour.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		base.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

    /// <summary>
    /// Action types not listed in the switch fall through and end the routine at once.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Farm2Sheep.RoutineParam)param_;
		this.nyankoStatue = this.decoparts.GetComponent<Farm2Sheep>();
		switch (this.routineParam.actionType)
		{
		case Farm2Sheep.ActionType.SHEEP1:
			base.RunAsyncAndBlockedResume(this.SheepRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case Farm2Sheep.ActionType.SHEEP2:
			base.RunAsyncAndBlockedResume(this.SheepRoutine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		case Farm2Sheep.ActionType.SHEEP3:
			base.RunAsyncAndBlockedResume(this.Sheep3Routine(this.routineParam, resumed), null, null);
			yield return null;
			break;
		// The left and right guest cases pass true and false as the second argument of
		// GuestRoutine.
		case Farm2Sheep.ActionType.GUEST_LEFT:
			base.RunAsyncAndBlockedResume(this.GuestRoutine(this.routineParam, true), null, null);
			yield return null;
			break;
		case Farm2Sheep.ActionType.GUEST_RIGHT:
			base.RunAsyncAndBlockedResume(this.GuestRoutine(this.routineParam, false), null, null);
			yield return null;
			break;
		}
		yield break;
	}

    /// <summary>
    /// Runs to the entry point and then to path[0], faces the decoration and idles for about 10
    /// seconds. Random.Range(0, 100) returns 0 to 99, so the check passes only on 0, a 1-in-100
    /// chance per frame; each GladMute2 it plays takes an extra second off the timer.
    /// </summary>
    private IEnumerator GuestRoutine(Farm2Sheep.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLiner(base.TransformPoint(param.param.path[0]), true, true);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		base.PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = 10f;
		while (time > 0f)
		{
			if (UnityEngine.Random.Range(0, 100) <= 0)
			{
				base.PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
				yield return null;
				time -= 1f;
				base.PlayLoop(CharaAnime.Wait);
			}
			time -= Time.deltaTime;
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Walks to path[0], jumps to path[1], sings for 10 seconds facing sideways, then turns the
	/// other way and jumps back to path[0]. Every direction is mirrored when the statue IsTurned.
	/// </summary>
	private IEnumerator Sheep3Routine(Farm2Sheep.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLiner(base.TransformPoint(param.param.path[0]), true, true);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		base.PlayLoop(CharaAnime.Wait);
		yield return null;
		base.PlayJumpMotionAsync(base.TransformPoint(param.param.path[1]), CharacterState_DecopartsBase.DEFAULT_JUMP_SPEED, CharacterState_DecopartsBase.DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		float time = 10f;
		base.PlayLoop(CharaAnime.Sing);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
		base.PlayJumpMotionAsync(base.TransformPoint(param.param.path[0]), CharacterState_DecopartsBase.DEFAULT_JUMP_SPEED, CharacterState_DecopartsBase.DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Approaches a free sheep, follows its position every frame while it performs actions, and
	/// walks back out once its stay timer runs down.
	/// </summary>
	private IEnumerator SheepRoutine(Farm2Sheep.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		// Raised here and lowered after the approach walk. Other riders' action waits check
		// CheckSheepLock, so they hold still while this character is still walking in.
		this.nyankoStatue.AddSheepLock(1);
		base.PlayLoop(CharaAnime.Wait);
		while (this.nyankoStatue.CheckSheepMove(true))
		{
			yield return null;
		}
		Farm2SheepAction sheep = null;
		// Polls every frame until the character lock is free and a blank sheep exists. The lock is
		// taken only once a sheep has been claimed with SetCharacter.
		while (sheep == null)
		{
			if (!this.nyankoStatue.CheckCharaLock())
			{
				sheep = this.nyankoStatue.GetBlankSheep();
				if (sheep != null)
				{
					sheep.SetCharacter(this.character);
					this.nyankoStatue.SetCharaLock(true);
				}
			}
			yield return null;
		}
		// If the sheep already has a current action, the walk follows the statue's route from NONE
		// to that action's type. Otherwise the character walks straight to the sheep's character
		// position.
		Farm2Sheep.SheepActionParam nextParam = sheep.GetNowSheepActionParam();
		Vector3[] path = null;
		if (nextParam != null)
		{
			if (this.nyankoStatue.GetCharaRootPath(sheep, Farm2Sheep.SheepActionType.NONE, nextParam.type, ref path))
			{
				base.GotoWalkLinerNoNormalize2(path, null, 4f);
				yield return null;
			}
		}
		else
		{
			base.GotoWalkLinerNoNormalize(sheep.GetCharacterPosition(), null, 1f);
			yield return null;
		}
		this.nyankoStatue.SetCharaLock(false);
		this.nyankoStatue.AddSheepLock(-1);
		// Stay timer in seconds. It falls by frame time, is clamped at 0, and loses 20 more after
		// each completed action. For example, after 10 s of riding and one EAT lasting about 4 s,
		// it is near 100 - 14 - 20 = 66.
		float time = 100f;
		// Records the type of the last action the sheep moved toward, so the exit route can start
		// from that action.
		Farm2Sheep.SheepActionType prevTypeAction = Farm2Sheep.SheepActionType.NONE;
		base.PlayLoop(CharaAnime.Walk);
		sheep.ResetWaitTime();
		for (;;)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				time = 0f;
			}
			this.character.Direction = sheep.GetDirection();
			// When the statue is turned, the sheep's direction is mirrored: Left and Right swap,
			// and so do BackRight and Back.
			bool turned = nyankoStatue.IsTurned();
			if (turned)
			{
				if (character.Direction == Character.DIRECTION.Left)
				{
					character.Direction = Character.DIRECTION.Right;
				}
				else if (character.Direction == Character.DIRECTION.Right)
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else if (character.Direction == Character.DIRECTION.BackRight)
				{
					character.Direction = Character.DIRECTION.Back;
				}
				else if (character.Direction == Character.DIRECTION.Back)
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
			}
			Vector3 characterPosition = sheep.GetCharacterPosition();
			this.SetPosition(characterPosition);
			if (sheep.CheckMove(true))
			{
				base.PlayLoop(CharaAnime.Walk);
				Farm2Sheep.SheepActionParam actionParam = sheep.GetNextSheepActionParam();
				if (actionParam != null)
				{
					prevTypeAction = actionParam.type;
				}
			}
			else
			{
				// Each action locks the sheep, plays its animation, then waits while any character
				// holds the sheep lock or CheckSheepMove2 reports movement. Only then does it
				// unlock the sheep and charge 20 seconds to the stay timer.
				Farm2Sheep.SheepActionParam actionParam = sheep.GetNowSheepActionParam();
				if (actionParam != null)
				{
					if (actionParam.type == Farm2Sheep.SheepActionType.EAT)
					{
						sheep.SetMoveLock(true, false);
						base.PlayLoop(CharaAnime.PaintNonBlush);
						float tempTime1 = 2f;
						while (tempTime1 > 0f)
						{
							tempTime1 -= Time.deltaTime;
							yield return null;
						}
						base.PlayAnimeAsync(CharaAnime.Glad, 3, false);
						yield return null;
						base.PlayLoop(CharaAnime.Wait);
						while (this.nyankoStatue.CheckSheepLock() || this.nyankoStatue.CheckSheepMove2(sheep, true))
						{
							time -= Time.deltaTime;
							yield return null;
						}
						sheep.SetMoveLock(false, true);
						time -= 20f;
					}
					if (actionParam.type == Farm2Sheep.SheepActionType.HOUSE_SIT)
					{
						sheep.SetMoveLock(true, false);
						if (!nyankoStatue.IsTurned())
						{
							character.Direction = Character.DIRECTION.Left;
						}
						else
						{
							character.Direction = Character.DIRECTION.Right;
						}
						// The sitting position is 0.6 units below the sheep's character position,
						// and Situp moves the character back to the unlowered position.
						Vector3 tempPos = characterPosition;
						tempPos.y -= 0.6f;
						base.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, tempPos, -1f);
						yield return null;
						base.PlayLoop(CharaAnime.Sit);
						float tempTime = 5f;
						while (tempTime > 0f)
						{
							tempTime -= Time.deltaTime;
							yield return null;
						}
						base.PlayAnimeAndMoveAsync(CharaAnime.Situp, characterPosition, -1f);
						yield return null;
						base.PlayLoop(CharaAnime.Wait);
						while (this.nyankoStatue.CheckSheepLock() || this.nyankoStatue.CheckSheepMove2(sheep, true))
						{
							time -= Time.deltaTime;
							yield return null;
						}
						sheep.SetMoveLock(false, true);
						time -= 20f;
					}
					if (actionParam.type == Farm2Sheep.SheepActionType.PARK_SIT)
					{
						sheep.SetMoveLock(true, false);
						if (!nyankoStatue.IsTurned())
						{
							character.Direction = Character.DIRECTION.Right;
						}
						else
						{
							character.Direction = Character.DIRECTION.Left;
						}
						Vector3 tempPos = characterPosition;
						tempPos.y -= 0.6f;
						base.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, tempPos, -1f);
						yield return null;
						base.PlayLoop(CharaAnime.Sit);
						float tempTime = 5f;
						while (tempTime > 0f)
						{
							tempTime -= Time.deltaTime;
							yield return null;
						}
						base.PlayAnimeAndMoveAsync(CharaAnime.Situp, characterPosition, -1f);
						yield return null;
						base.PlayLoop(CharaAnime.Wait);
						while (this.nyankoStatue.CheckSheepLock() || this.nyankoStatue.CheckSheepMove2(sheep, true))
						{
							time -= Time.deltaTime;
							yield return null;
						}
						sheep.SetMoveLock(false, true);
						time -= 20f;
					}
				}
			}
			yield return null;
			// The ride ends only between moves: the sheep must be standing still and the timer at
			// 0. The sheep lock is raised again for the walk out.
			if (!sheep.CheckMove(true))
			{
				if (time <= 0f)
				{
					this.nyankoStatue.AddSheepLock(1);
					break;
				}
			}
		}
		// The exit walk takes the character lock just as the approach did. The sheep is released
		// and the lock counter lowered only after the character has reached path[0].
		while (this.nyankoStatue.CheckCharaLock())
		{
			yield return null;
		}
		this.nyankoStatue.SetCharaLock(true);
		if (this.nyankoStatue.GetCharaRootPath(sheep, prevTypeAction, Farm2Sheep.SheepActionType.NONE, ref path))
		{
			base.GotoWalkLinerNoNormalize2(path, null, 4f);
			yield return null;
		}
		base.GotoWalkLinerNoNormalize(base.TransformPoint(param.param.path[0]), null, 4f);
		yield return null;
		this.nyankoStatue.SetCharaLock(false);
		sheep.SetCharacter(null);
		this.nyankoStatue.AddSheepLock(-1);
		yield break;
	}
}
