/*
 * Choreographs an aquarium show on an AquariumStage decoration: a KEEPER character performs a
 * fixed sequence of acts while GUEST characters sit and watch. Both routines call AddInChara and
 * then wait on IsStateOver at the same phases (AGREE, SEALION, DOLPHIN_RING, DOLPHIN_BALL and
 * FINISH), which keeps keeper and guests at the same phase boundaries. The keeper toggles the
 * stage's ball and ring props and turns guest cheering on and off through SetGuestGlad. Guests
 * switch their seated loop whenever CheckGuestGlad reports it. Waits count down Time.deltaTime,
 * one frame per yield.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_AquariumStage : CharacterState_DecopartsBase
{
	private AquariumStage nyankoStatue;

	private AquariumStage.RoutineParam routineParam;

	private AquariumStage.RouteParam routeParam;

	private AquariumStage.ActionType actionType = AquariumStage.ActionType.NUM;

	public CharacterState_Decoparts_AquariumStage(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AquariumStage)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish receives useFlag, the character and index only after DecopartsRoutine has stored
		// routineParam.
		if (decoparts != null && routineParam != null)
		{
			((AquariumStage)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (AquariumStage.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<AquariumStage>();
		// Action types other than KEEPER and GUEST start no routine.
		switch (routineParam.actionType)
		{
		case AquariumStage.ActionType.KEEPER:
			RunAsyncAndBlockedResume(KeeperRoutine(routineParam, resumed));
			yield return null;
			break;
		case AquariumStage.ActionType.GUEST:
			RunAsyncAndBlockedResume(GuestRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	private IEnumerator KeeperRoutine(AquariumStage.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// The keeper route reads path indexes 0 to 4 directly, so the path needs at least five
		// points. Points 0 to 2 are run, 3 is reached while playing Wait, and 4 is reached by a
		// jump of height 1.7.
		for (int j = 0; j < 3; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[j]), true, 1f, false);
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.Wait);
		PlayAnimeAndMoveAsync(CharaAnime.Wait, TransformPoint(param.param.path[3]), -1f);
		yield return null;
		GotoJumpLinerNoNormalize(TransformPoint(param.param.path[4]), DEFAULT_JUMP_SPEED, 1.7f);
		yield return null;
		// ringActionPosition goes through TransformPoint like the path points, so it is relative
		// to the stage.
		GotoWalkLinerNoNormalize(TransformPoint(nyankoStatue.ringActionPosition));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = UnityEngine.Random.Range(1.5f, 2f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// Turning guest gladness on makes seated guests switch to EatBackMiddle until it is turned
		// off after the Glad animation.
		nyankoStatue.SetGuestGlad(true);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		PlayAnimeAsync(CharaAnime.FishingSuccess, 4, false);
		yield return null;
		PlayAnimeAsync(CharaAnime.FastTurn, 6, false);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		nyankoStatue.SetGuestGlad(false);
		// Registers with the stage and then holds until the AGREE phase is over. This is the first
		// of five such handshakes.
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.AGREE))
		{
			yield return null;
		}
		nyankoStatue.PlayBGM2();
		PlayLoop(CharaAnime.Wait);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		// The keeper faces the back with StarCake_Low_Back_00 before each stage prop is switched,
		// with a 0.25 second pause on either side of the switch.
		PlayLoop(CharaAnime.StarCake_Low_Back_00);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetBallStageActive(false);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// Hands this character to the stage as keeper before the balance act.
		nyankoStatue.SetKeeperChara(character);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		time = 2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Glad, false);
		yield return null;
		nyankoStatue.SetGuestGlad(true);
		PlayLoop(CharaAnime.Wait);
		// Runs five balance rounds, each waiting 0.35 seconds less than the last. A
		// balanceAnimeTime of 3 gives waits of 3, 2.65, 2.3, 1.95 and 1.6 seconds. A wait that
		// comes out at zero or below is skipped.
		for (int i = 0; i < 5; i++)
		{
			time = nyankoStatue.balanceAnimeTime - (float)i * 0.35f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
			PlayAnimeAsync(CharaAnime.PetalFront, false);
			yield return null;
			PlayLoop(CharaAnime.Wait);
		}
		PlayAnimeAsync(CharaAnime.Glad, 2, false);
		yield return null;
		nyankoStatue.SetGuestGlad(false);
		time = 2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayLoop(CharaAnime.StarCake_Low_Front_01);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetBallActionActive(false);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.StarCake_Low_Back_00);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetBallStageActive(true);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.SEALION))
		{
			yield return null;
		}
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.StarCake_Low_Back_00);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetRingStageActive(false);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		GotoWalkLinerNoNormalize(TransformPoint(nyankoStatue.ringActionPosition));
		yield return null;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAsync(CharaAnime.AquaStage_RingStart, false);
		yield return null;
		// Passes the character's world z position to the ring action.
		nyankoStatue.SetRingActionActive(true, character.transform.position.z);
		PlayLoop(CharaAnime.AquaStage_RingWait);
		// Waits up to 50 seconds for GetDolphinIndex to return 1. The check comes before the
		// yield, so the loop ends on the frame the index is seen. On timeout the sequence carries
		// on anyway.
		time = 50f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			if (nyankoStatue.GetDolphinIndex() == 1)
			{
				break;
			}
			yield return null;
		}
		// Switches the stage with Change(1) and lets it run a fixed 20 seconds. It then waits
		// again for dolphin index 1 before Change(0) switches it back.
		nyankoStatue.Change(1);
		time = 20f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		time = 50f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			if (nyankoStatue.GetDolphinIndex() == 1)
			{
				break;
			}
			yield return null;
		}
		nyankoStatue.Change(0);
		// The ring action is turned off before the keeper walks back to the ring position and
		// restores the ring stage.
		nyankoStatue.SetRingActionActive(false, 0f);
		PlayLoop(CharaAnime.Wait);
		GotoWalkLinerNoNormalize(TransformPoint(nyankoStatue.ringActionPosition));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop(CharaAnime.StarCake_Low_Back_00);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetRingStageActive(true);
		time = 0.25f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.DOLPHIN_RING))
		{
			yield return null;
		}
		// The ball act reuses the ring position and the same 50 second dolphin wait, bracketed by
		// Change(2) and Change(0).
		GotoWalkLinerNoNormalize(TransformPoint(nyankoStatue.ringActionPosition));
		yield return null;
		PlayLoop(CharaAnime.Walk);
		time = 50f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			if (nyankoStatue.GetDolphinIndex() == 1)
			{
				break;
			}
			yield return null;
		}
		nyankoStatue.Change(2);
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
		PlayAnimeAsync(CharaAnime.CinderellaDance, false);
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		time = 10f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Walk);
		time = 50f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			if (nyankoStatue.GetDolphinIndex() == 1)
			{
				break;
			}
			yield return null;
		}
		nyankoStatue.Change(0);
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.DOLPHIN_BALL))
		{
			yield return null;
		}
		// After the DOLPHIN_BALL phase the keeper plays a sound and celebrates with FastTurn and
		// Glad before leaving.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RareFishGet, -1);
		PlayAnimeAsync(CharaAnime.FastTurn, 3, false);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		// Leaves the stage in reverse: walk to path[4], face back, then jump down to path[2] at
		// the default height.
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[4]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		GotoJumpLinerNoNormalize(TransformPoint(param.param.path[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.FINISH))
		{
			yield return null;
		}
	}

	private IEnumerator GuestRoutine(AquariumStage.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// Guests run every path point except the last one, which is the seat.
		for (int j = 0; j < param.param.path.Length - 1; j++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[j]), true, 1f, false);
			yield return null;
		}
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		HideShadow();
		// The character's z is set to the seat's z before the sit move, so moving into the seat
		// changes only x and y.
		Vector3 pos = GetPosition();
		Vector3 seatPoint = TransformPoint(param.param.path[param.param.path.Length - 1]);
		pos.z = seatPoint.z;
		SetPosition(pos);
		PlayLoop(CharaAnime.Sit2);
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(param.param.path[param.param.path.Length - 1]), -1f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		float time = 4f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddInChara(character);
		PlayLoop(CharaAnime.Sit2);
		// Each viewing phase repeats the same loop: register again, then each frame pick
		// EatBackMiddle while the keeper has guest gladness on and Sit2 otherwise.
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.AGREE))
		{
			if (nyankoStatue.CheckGuestGlad())
			{
				PlayLoop(CharaAnime.EatBackMiddle);
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
			}
			yield return null;
		}
		nyankoStatue.AddInChara(character);
		PlayLoop(CharaAnime.Sit2);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.SEALION))
		{
			if (nyankoStatue.CheckGuestGlad())
			{
				PlayLoop(CharaAnime.EatBackMiddle);
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
			}
			yield return null;
		}
		nyankoStatue.AddInChara(character);
		PlayLoop(CharaAnime.Sit2);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.DOLPHIN_RING))
		{
			if (nyankoStatue.CheckGuestGlad())
			{
				PlayLoop(CharaAnime.EatBackMiddle);
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
			}
			yield return null;
		}
		nyankoStatue.AddInChara(character);
		PlayLoop(CharaAnime.Sit2);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.DOLPHIN_BALL))
		{
			if (nyankoStatue.CheckGuestGlad())
			{
				PlayLoop(CharaAnime.EatBackMiddle);
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
			}
			yield return null;
		}
		// The stand point takes x and y from the second-to-last path point and z from the seat, so
		// standing up keeps the seat's depth.
		Vector3 standPoint = TransformPoint(param.param.path[param.param.path.Length - 2]);
		standPoint.z = TransformPoint(param.param.path[param.param.path.Length - 1]).z;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, standPoint, -1f);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		for (int i = 0; i < 3; i++)
		{
			// Plays three GladMute2 cheers, each followed by a random 0.2 to 0.5 second Wait.
			PlayAnimeAsync(CharaAnime.GladMute2, false);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			time = UnityEngine.Random.Range(0.2f, 0.5f);
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
		}
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddInChara(character);
		while (!nyankoStatue.IsStateOver(AquariumStage.STATE.FINISH))
		{
			yield return null;
		}
		// The shadow hidden at the seat is restored only after FINISH, just before the walk out.
		RestoreShadow();
		PlayLoop(CharaAnime.Wait);
		// Walking out starts at index Length - 3 because standing up already reached the
		// second-to-last point's x and y. With five points, the guest goes in by 0 to 3, sits at
		// 4, stands at 3 and leaves by 2, 1 and 0.
		for (int pathIndex = param.param.path.Length - 3; pathIndex >= 0; pathIndex--)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[pathIndex]), true, 1f, false);
			yield return null;
		}
		yield return null;
	}
}
