/*
 * Sits a character in a baby carriage for a random sleep. It jumps from the entry point to the sit
 * point, is placed at the sleep point, plays the sleep begin, loop and end motions, then jumps
 * back out. The carriage blind is opened and closed around these steps depending on isOpenSheet,
 * and both OnFinished and OnDecopartsMoving close it again and restore the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_BabyCarriage : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned in DecopartsRoutine and null before that, which is why both cleanup methods check
	/// it before closing the blind.
	/// </summary>
	BabyCarriage carriage;

	public CharacterState_Decoparts_BabyCarriage(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BabyCarriage)
	{
	}

	public override void OnFinished()
	{
		animeManager.SetActiveShadow(true);

		RestoreShadow();
		if (carriage != null)
		{
			carriage.CloseBlind();
		}

		base.OnFinished();

		if (decoparts)
		{
			((BabyCarriage)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);

		RestoreShadow();
		if (carriage != null)
		{
			carriage.CloseBlind();
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BabyCarriage.RoutineParam routineParam = (BabyCarriage.RoutineParam)param_;

		carriage = (BabyCarriage)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;

		// With isOpenSheet false, the blind opens for the entry, closes once the character is
		// seated and opens again for the exit. With it true, the blind opens once the character is
		// seated and closes for the exit.
		if (!routineParam.isOpenSheet)
		{
			carriage.OpenBlind();
		}

		//向きを変える
		character.Direction = fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		//座る
		playing = true;
		if (!routineParam.isOpenSheet)
		{
			carriage.CloseBlind();
		}

		if (routineParam.isOpenSheet)
			carriage.OpenBlind();

		SetDirection(false);    //カメラを見ない
		// After the jump, the character is placed straight onto the sleep point without
		// interpolation.
		SetPosition(basePosition + routineParam.sleepPoint);

		PlayAnimeAsync(CharaAnime.SleepChairBegin);

		yield return null;

		animeManager.Play(CharaAnime.Sleeping);

		//起きる
		float sleepTime = UnityEngine.Random.Range(carriage.minSleepTime, carriage.maxSleepTime);
		WaitForSecondWithRequestingAbort(sleepTime);

		yield return null;

		PlayAnimeAsync(CharaAnime.SleepChairEnd);

		yield return null;

		playing = false;

		//立ち上がる

		if (!routineParam.isOpenSheet)
			carriage.OpenBlind();
		else
			carriage.CloseBlind();

		// On leaving, faces Front when entry.x is less than sit.x, and Back otherwise.
		character.Direction = fromPosition.x < toPosition.x ? Character.DIRECTION.Front : Character.DIRECTION.Back;

		PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}
}
