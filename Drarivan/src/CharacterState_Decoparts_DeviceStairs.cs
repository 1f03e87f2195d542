/*
 * Walks a character onto a DeviceStairs decoration, climbs and jumps it onto the device's loop of
 * path points, steps it around that loop while the device runs, then jumps it back down and out.
 * The character registers with the device through AddWaitChara and takes its cues from the
 * device's state (RUN, RUN_WAIT), direction flag and direction count. DecopartsRoutine stores the
 * parameters and component that RoofRoutine and OnFinished use, and picks the variant: ROOF1 and
 * ROOF2 run the same routine with its flag true or false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeviceStairs : CharacterState_DecopartsBase
{
	private DeviceStairs nyankoStatue;
	private DeviceStairs.RoutineParam routineParam;
	private DeviceStairs.RouteParam routeParam;
	private DeviceStairs.ActionType actionType = DeviceStairs.ActionType.NUM;      //!< 現在のアクション.

	//================================================================================
	/*!
	@brief  コンストラクタ
	@param  chara キャラクタ
	@param  anime アニメーション管理
	*/
	//================================================================================
	public CharacterState_Decoparts_DeviceStairs(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DeviceStairs)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// Finish is sent only after DecopartsRoutine has stored the routine parameters.
		if (decoparts != null && routineParam != null)
		{
			((DeviceStairs)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	//================================================================================
	/*!
	@brief  装飾パーツの配置状態への遷移処理
	*/
	//================================================================================
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	//================================================================================
	/*!
	@brief  ルーチン
	@param  param パラメータ
	*/
	//================================================================================
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (DeviceStairs.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<DeviceStairs>();

		switch (routineParam.actionType)
		{
			case DeviceStairs.ActionType.ROOF1:
				// The flag passed as resumed here only selects the roof variant: ROOF1 gives true,
				// ROOF2 gives false.
				RunAsyncAndBlockedResume(RoofRoutine(routineParam, true), null, null);
				yield return null;
				break;
			case DeviceStairs.ActionType.ROOF2:
				RunAsyncAndBlockedResume(RoofRoutine(routineParam, false), null, null);
				yield return null;
				break;
		}
	}

	IEnumerator RoofRoutine(DeviceStairs.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true);

		yield return null;
		//待機アニメーション
		if (!nyankoStatue.IsTurned())
			character.Direction = Character.DIRECTION.BackRight;
		else
			character.Direction = Character.DIRECTION.Back;

		PlayLoop(CharaAnime.Wait);
		yield return null;
		//座標設定
		GotoRunningLiner(TransformPoint(param.param.path[0]), true);

		yield return null;

		// Snapping to path[0] makes the climb toward path[1] start from that point, wherever the
		// previous run stopped.
		SetPosition(TransformPoint(param.param.path[0]));
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), false);

		yield return null;

		// offset is the loop point the character jumps onto and the point every pass starts from:
		// path[2] when the flag is true, path[4] when it is false, and the facing for the jump
		// differs the same way.
		int offset = 2;
		if (!resumed)
		{
			//ジャンプ
			offset = 4;
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Right;
			else
				character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Back;
			else
				character.Direction = Character.DIRECTION.BackRight;
		}

		PlayJumpMotionAsync(TransformPoint(param.param.path[offset]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		if (!resumed)
		{
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Right;
			else
				character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Left;
			else
				character.Direction = Character.DIRECTION.Right;
		}
		//待機アニメーション
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// The character registers with the device, then idles until the device reports RUN.
		nyankoStatue.AddWaitChara(character);

		while (!nyankoStatue.CheckState(DeviceStairs.STATE.RUN))
		{
			yield return null;
		}

		// The ride is capped at five passes; forward and devicePasses come from the device,
		// devicePasses being the passes left before the character checks the device again.
		float speed = 1f;
		int count = 5;

		bool forward = nyankoStatue.GetDirFlag();
		int devicePasses = nyankoStatue.GetDirCount();

		while (count > 0)
		{
			if (forward)
			{
				if (!nyankoStatue.IsTurned())
					character.Direction = Character.DIRECTION.Right;
				else
					character.Direction = Character.DIRECTION.Left;

				// Each pass takes four steps and, on a 6-point path, ends back on path[offset]:
				// from offset 4 forward it visits 5, 2, 3 and 4, so the next pass starts where
				// this one ended.
				for (int i = 1; i <= 4; i++)
				{
					int pathIndex = offset + i;

					// Forward steps past the end of the path wrap back into the loop, which starts
					// at index 2. For example, with 6 points, pathIndex 6 gives 2 + 6 % 6 = 2. Indices 0
					// and 1 are only the approach and climb points.
					if (pathIndex >= param.param.path.Length)
					{
						pathIndex = 2 + (pathIndex % param.param.path.Length);
					}


					GotoRunningLinerNoNormalize(TransformPoint(param.param.path[pathIndex]), true, speed);
					yield return null;
				}
			}
			else
			{
				if (!nyankoStatue.IsTurned())
					character.Direction = Character.DIRECTION.Left;
				else
					character.Direction = Character.DIRECTION.Right;

				for (int i = 1; i <= 4; i++)
				{
					int pathIndex = offset - i;
					// Backward steps below 2 get 4 added. For example, offset 2 with i = 1 gives
					// pathIndex 1, which becomes 5, so this branch assumes the loop has at least 6
					// points.
					if (pathIndex < 2)
					{
						pathIndex = 4 + pathIndex;
					}


					GotoRunningLinerNoNormalize(TransformPoint(param.param.path[pathIndex]), true, speed);
					yield return null;
				}
			}
			yield return null;
			count--;
			devicePasses--;

			// When the device's passes run out, the character idles and re-registers every frame
			// while the device is in RUN and then RUN_WAIT, then reads a fresh pass count and
			// direction.
			if (devicePasses <= 0)
			{
				PlayLoop(CharaAnime.Wait);

				while (nyankoStatue.CheckState(DeviceStairs.STATE.RUN))
				{
					nyankoStatue.AddWaitChara(character);
					yield return null;
				}
				//待機モーションになるまでにタイムラグがあったため、待機状態(StateがGLADの場合であるため、)を待つ
				while (nyankoStatue.CheckState(DeviceStairs.STATE.RUN_WAIT))
				{
					nyankoStatue.AddWaitChara(character);
					yield return null;
				}

				devicePasses = nyankoStatue.GetDirCount();

				bool newForward = nyankoStatue.GetDirFlag();
				// A direction change, or the end of the fifth pass, plays a look-around: the
				// character turns from side to side with WaitForSecondWithRequestingAbort calls
				// between turns, then plays Glad.
				if (newForward != forward || count <= 0)
				{
					forward = newForward;
					if (!nyankoStatue.IsTurned())
						character.Direction = Character.DIRECTION.Left;
					else
						character.Direction = Character.DIRECTION.Right;

					PlayLoop(CharaAnime.Wait);
					yield return null;
					WaitForSecondWithRequestingAbort(0.5f);
					yield return null;
					float waitTime = 0.2f;
					if (!nyankoStatue.IsTurned())
						character.Direction = Character.DIRECTION.Right;
					else
						character.Direction = Character.DIRECTION.Left;

					yield return null;
					WaitForSecondWithRequestingAbort(waitTime);
					yield return null;
					if (!nyankoStatue.IsTurned())
						character.Direction = Character.DIRECTION.Left;
					else
						character.Direction = Character.DIRECTION.Right;
					yield return null;
					WaitForSecondWithRequestingAbort(waitTime);
					yield return null;
					if (!nyankoStatue.IsTurned())
						character.Direction = Character.DIRECTION.Right;
					else
						character.Direction = Character.DIRECTION.Left;
					yield return null;
					WaitForSecondWithRequestingAbort(waitTime);
					yield return null;
					if (!nyankoStatue.IsTurned())
						character.Direction = Character.DIRECTION.Left;
					else
						character.Direction = Character.DIRECTION.Right;
					yield return null;
					WaitForSecondWithRequestingAbort(waitTime);
					yield return null;
					WaitForSecondWithRequestingAbort(0.5f);
					yield return null;
					//喜びモーション
					PlayAnimeAsync(CharaAnime.Glad, 2, false);
					yield return null;
					speed = 1f;
				}
			}
		}

		//待機アニメーション
		PlayLoop(CharaAnime.Wait);
		// Leaving mirrors the way in: the character turns to the back when the flag is false or
		// sideways when it is true, jumps to path[1] and runs down to path[0].
		if (!resumed)
		{
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Back;
			else
				character.Direction = Character.DIRECTION.BackRight;

			yield return null;
		}
		else
		{
			if (!nyankoStatue.IsTurned())
				character.Direction = Character.DIRECTION.Right;
			else
				character.Direction = Character.DIRECTION.Left;
			yield return null;
		}

		PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), false);

		yield return null;
	}
}
