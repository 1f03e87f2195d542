/*
 * Plays a character resting in a hammock. It first moves partway toward the sit point, then enters
 * by sitting down or by jumping, depending on the hammock type. It then swings with a simple
 * spring model for a random time, sits up and walks back to the entry point. The hammock net is
 * moved by the same offset as the character, so OnFinished and OnDecopartsMoving both put the net
 * and the shadow back.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Hammock : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine looks it up, which is why _ResetHammock checks it.
	/// </summary>
	private HammockView hammock;

	public CharacterState_Decoparts_Hammock(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Hammock)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		animeManager.SetActiveShadow(true);
		RestoreShadow();
		_ResetHammock();

		if (decoparts != null)
		{
			(decoparts as BeachChair).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		_ResetHammock();

		return base.OnDecopartsMoving();
	}

	private void _ResetHammock()
	{
		if (hammock != null)
		{
			hammock.SetHammockNetPositoin(Vector3.zero);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// ルーチンパラメータ補正
		BeachChair.RoutineParam routineParam = (BeachChair.RoutineParam)param_;
		BeachChair chair = (BeachChair)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// sitStartTiming is the fraction of the way from the entry point to the sit point; 0.5
		// gives the halfway point.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, chair.sitStartTiming);
        hammock = decoparts.GetComponent<HammockView>();


        //事前に位置調整.
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        // 登場アニメ
        SetDirection(false);
        // Other hammock types play no entry motion, and every type is then placed at the sleep
        // point below.
        if (hammock.hammockType == HammockView.HammockType.STANDARD)
        {
            PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, chair.sitTime);
            yield return null;
        }
        else if (hammock.hammockType == HammockView.HammockType.PALMHAMMOCK)
        {
            SetDirection(true);
            PlayJumpMotionAsync(basePosition + routineParam.sleepPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        else if (hammock.hammockType == HammockView.HammockType.RASCALHAMMOCK)
        {
            SetDirection(true);
            PlayJumpMotionAsync(basePosition + routineParam.sleepPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }

		playing = true;

		// ずらしコードを設定
		SetDirection(true);
		SetPosition(basePosition + routineParam.sleepPoint);

		// ゆらゆらのアニメPlay
		PlayAnimeAsync(CharaAnime.SleepChairBegin);
		yield return null;

		// ゆらゆら
		animeManager.PlayLoop(CharaAnime.Sleeping);

		// ゆらゆら時間
		float sleepTime = Random.Range(chair.minSleepTime, chair.maxSleepTime);

		Quaternion eyeRotate = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, -45f, 0f);
		Vector3 rotateAxis = new Vector3(1f, 0f, 0f);
		Vector3 charaOffsetBase = GetPosition();

		float t = 0f;
		float angle = 0f;
		float swingSpeed = chair.firstSwingSpeed;
		while (true)
		{
			Vector3 swingOffset = new Vector3(0f, -chair.swingOffset, 0f);
			Vector3 swingOffsetBase = eyeRotate * swingOffset;

			float swingAccele = chair.swingAccele;
			float cofficient = chair.swingCofficient;
			float dt = Time.deltaTime;

			// The force always pushes the angle back toward zero.
			float f = ((angle > 0) ? -swingAccele : swingAccele);

			// Before the sleep time runs out or an abort is requested, swingCofficient scales the
			// force when it acts along the motion. After that, it scales the force when it opposes
			// the motion. The loop ends only once speed and angle are both below 1.
			if (t < sleepTime && !RequestingAbort())
			{
				if (f * swingSpeed > 0)
				{
					f *= cofficient;
				}
			}
			else
			{
				if (f * swingSpeed < 0)
				{
					f *= cofficient;
				}

				if (Mathf.Abs(swingSpeed) < 1f && Mathf.Abs(angle) < 1f)
				{
					break;
				}
			}

			swingSpeed += f * dt;
			angle += swingSpeed * dt;
			angle = Mathf.Clamp(angle, -chair.maxSwingAngle, chair.maxSwingAngle);
			swingSpeed = Mathf.Clamp(swingSpeed, -chair.maxSwingSpeed, chair.maxSwingSpeed);

			// Subtracting the rest offset makes the offset zero at angle 0, so the swing starts
			// and ends at charaOffsetBase. The z part is dropped, and RevisionTurn adapts the
			// offset to the object's turn.
			Vector3 offset = eyeRotate * Quaternion.AngleAxis(angle, rotateAxis) * swingOffset - swingOffsetBase;
			offset.z = 0;
			offset = decoparts.RevisionTurn(offset);

			SetPosition(charaOffsetBase + offset);
			// The net takes the same offset, so it moves with the character.
			hammock.SetHammockNetPositoin(offset);

			t += dt;
			yield return null;
		}

        //戻し位置.
        SetPosition(charaOffsetBase);
		hammock.SetHammockNetPositoin(Vector3.zero);

		// シーツとキャラクター位置の調整
		PlayAnimeAsync(CharaAnime.SleepChairEnd);
		yield return null;
		playing = false;

		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, chair.sitTime);
		yield return null; // PlayAnimeAsync 中に本オブジェクトの finished フラグが ON にならないようにします。

        GotoWalkLiner(fromPosition);
        yield return null;
	}
}
