/*
 * Rides a character on a RockingReindeer. DecopartsRoutine hides the shadow and jumps from the
 * entry side to the jump point. For the Sit action it then registers with GetOn and, for a random
 * sit time, copies position and rotation each frame from the reindeer's GetCatTransform so the
 * character rocks with it. It then jumps to the exit point and plays a glad or farm-care reaction.
 * Landing and Exit expose the ride phase; OnFinished clears them, restores shadow and rotation,
 * and calls GetOff and Finish.
 */
using UnityEngine;

public class CharacterState_Decoparts_RockingReindeer : CharacterState_DecopartsBase
{
	private RockingReindeer.RoutineParam routineParam;

	private RockingReindeer rockingReindeer;

	public bool Landing
	{
		get;
		private set;
	}

	public bool Exit
	{
		get;
		private set;
	}

	public CharacterState_Decoparts_RockingReindeer(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RockingReindeer)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		SetRotate(0f);
		Landing = false;
		Exit = false;
		if (decoparts != null && rockingReindeer != null && routineParam != null)
		{
			rockingReindeer.GetOff(routineParam);
			rockingReindeer.Finish(routineParam);
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		SetRotate(0f);
		Exit = false;
		Landing = false;
		// With no yield, this body runs as soon as it is called rather than when the returned
		// enumerator is iterated. It also calls OnFinished itself, which in turn runs
		// base.OnFinished.
		OnFinished();
		return base.OnDecopartsMoving();
	}

	private RockingReindeerManager.CharaTransform _GetTransform()
	{
		return rockingReindeer.GetCatTransform(routineParam);
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RockingReindeer.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		rockingReindeer = decoparts.GetComponent<RockingReindeer>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		// Bit 0 is set when fromPosition.x is not greater than jumpPosition.x. Bit 1 follows that
		// comparison when turned and its negation otherwise, so from x 0 and jump x 2 give 1 when
		// turned and 3 when not.
		if (rockingReindeer.IsTurned())
		{
			Character chara = character;
			int leftRightBit;
			if (!(fromPosition.x > jumpPosition.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((fromPosition.x > jumpPosition.x) ? 1 : 0) << 1));
		}
		else
		{
			Character chara = character;
			int leftRightBit;
			if (!(fromPosition.x > jumpPosition.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((!(fromPosition.x > jumpPosition.x)) ? 1 : 0) << 1));
		}
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		// Only Sit rides. Other action types jump on and go straight to the jump off.
		if (routineParam.actionType == RockingReindeer.ActionType.Sit)
		{
			int leftRightBit;
			if (!(fromPosition.x < toPosition.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			// Only bit 0 is used, so from x 0 and to x 2 give 0.
			Character.DIRECTION sitDirection = (Character.DIRECTION)leftRightBit;
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Ride, null);
			yield return null;
			SetPosition(toPosition);
			rockingReindeer.GetOn(this, routineParam);
			Landing = true;
			float t = 0f;
			float sitTime = Random.Range(routineParam.minSitTime, routineParam.maxSitTime);
			while (t < sitTime && !RequestingAbort())
			{
				PlayLoop(CharaAnime.Ride);
				RockingReindeerManager.CharaTransform trans = _GetTransform();
				SetPosition(trans.position);
				SetRotate(trans.rotate);
				t += Time.deltaTime;
				yield return null;
			}
		}
		// Exit is set for every action type, and the ride pose is cleared before jumping off.
		Exit = true;
		SetPosition(toPosition);
		SetRotate(0f);
		if (rockingReindeer.IsTurned())
		{
			character.Direction = (Character.DIRECTION)(((fromPosition.x > jumpPosition.x) ? 1 : 0) | (((!(fromPosition.x > jumpPosition.x)) ? 1 : 0) << 1));
		}
		else
		{
			character.Direction = (Character.DIRECTION)(((fromPosition.x > jumpPosition.x) ? 1 : 0) | (((fromPosition.x > jumpPosition.x) ? 1 : 0) << 1));
		}
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		// Random.Range covers 0 to 99, so 60 of those values pick GladMute, a 60% chance.
		if (Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3);
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
		}
		yield return null;
	}
}
