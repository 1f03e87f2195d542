/*
 * Takes a character through one use of a DeviceSpring decoration: it runs to the device, waits for
 * the device to start, bounces on it and jumps back to the first path point. The state and the
 * DeviceSpring component trade flags: this code sets ReadyComplete, JumpFlag, CharaStanding and
 * CharaFinish, and waits on the device's state and CompressFlag. DecopartsRoutine must run first,
 * since it stores the parameters and component that the other coroutines and OnFinished use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeviceSpring : CharacterState_DecopartsBase
{
	private DeviceSpring nyankoStatue;
	private DeviceSpring.RoutineParam routineParam;
	private DeviceSpring.RouteParam routeParam;
	private DeviceSpring.ActionType actionType = DeviceSpring.ActionType.NUM;      //!< 現在のアクション.

	//================================================================================
	/*!
	@brief  コンストラクタ
	@param  chara キャラクタ
	@param  anime アニメーション管理
	*/
	//================================================================================
	public CharacterState_Decoparts_DeviceSpring(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DeviceSpring)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// Finish is sent only after DecopartsRoutine has stored its parameters, with the use flag
		// and index the routine was started with.
		if (decoparts != null && routineParam != null)
		{
			((DeviceSpring)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
		routineParam = (DeviceSpring.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<DeviceSpring>();

		DeviceSpring.ActionType type = routineParam.actionType;

		// Only the IN action has a routine; any other action type ends the routine at once.
		switch (type)
		{
		case DeviceSpring.ActionType.IN: // 右から左
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null, null);
			yield return null;
			break;
		}
	}

	IEnumerator InRoutine(DeviceSpring.RoutineParam param, bool resumed)
	{
		// The route is one cell to the right of the current cell, then the entry point, then
		// path[0], where the character waits facing sideways.
		GotoRunning(objManager.m_Coord + new Vector2Int(1, 0));
		yield return null;

		GotoRunningLiner(param.entryPoint, true);

		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), true);

		yield return null;

		if(!nyankoStatue.IsTurned())
			character.Direction = Character.DIRECTION.Left;
		else
			character.Direction = Character.DIRECTION.Right;

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// ReadyComplete tells the device the character is in place; the jumps begin once the
		// device's state is past START, and Glad plays once it reaches END.
		nyankoStatue.ReadyComplete = true;

		while (!nyankoStatue.IsOverState(DeviceSpring.STATE.START))
		{
			yield return null;
		}

		RunAsyncAndBlockedResume(CharaJumpRoutine(param, resumed), null, null);
		yield return null;

		while (!nyankoStatue.CheckState(DeviceSpring.STATE.END))
		{
			yield return null;
		}

		if (!nyankoStatue.IsTurned())
			character.Direction = Character.DIRECTION.Left;
		else
			character.Direction = Character.DIRECTION.Right;

		PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;
	}

	IEnumerator CharaJumpRoutine(DeviceSpring.RoutineParam param, bool resumed)
	{
		Character chara = character;

		if (chara == null)
		{
			yield break;
		}

		//予備動作
		if (!nyankoStatue.IsTurned())
			chara.Direction = Character.DIRECTION.BackRight;
		else
			chara.Direction = Character.DIRECTION.Back;


		PlayAnimeAsync(CharaAnime.Jump1, false);

		yield return null;

		HideShadow();
		// tempFlag is captured by the callback, so the landing reaction (CharaStanding, Jump3,
		// shadow) runs once per jump although the callback fires every frame below the landing
		// height.
		bool tempFlag = true;

		RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[0]), TransformPoint(param.param.path[1]),
			nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, nyankoStatue.landing, 1.5f,
		(nowSpeed, height) =>
		{
			if (nowSpeed < 0 && height <= nyankoStatue.landing)
			{
				if (tempFlag)
				{
					tempFlag = false;
					nyankoStatue.CharaStanding = true;

					animeManager.Play(CharaAnime.Jump3, null);

					RestoreShadow();
				}
			}
		}));
		yield return null;

		//待機アニメーション
		if (!nyankoStatue.IsTurned())
			chara.Direction = Character.DIRECTION.Left;
		else
			chara.Direction = Character.DIRECTION.Right;

		PlayLoop(CharaAnime.Wait);

		// The character waits for CompressFlag jumpCount times and answers each with JumpFlag; for
		// jumpCount 3 that is two bounces in place on path[1] and then a final jump back to
		// path[0].
		while (true)
		{
			if (nyankoStatue.CompressFlag)
			{
				//ジャンプ前の予備動作
				PlayLoop(CharaAnime.Jump1);
				nyankoStatue.JumpFlag = true;

				HideShadow();
				break;
			}
			yield return null;
		}

		for (int i = 0; i < nyankoStatue.jumpCount - 1; i++)
		{
			tempFlag = true;

			RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[1]), TransformPoint(param.param.path[1]),
				nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, nyankoStatue.landing, 1f,
				(nowSpeed, height) =>
				{
					if (nowSpeed < 0 && height <= nyankoStatue.landing)
					{
						if (tempFlag)
						{
							tempFlag = false;
							nyankoStatue.CharaStanding = true;

							animeManager.Play(CharaAnime.Jump3, null);

							RestoreShadow();
						}
					}
				}
			));
			yield return null;

			//待機アニメーション
			PlayLoop(CharaAnime.Wait);

			while (true)
			{
				if (nyankoStatue.CompressFlag)
				{
					//ジャンプ前の予備動作
					PlayLoop(CharaAnime.Jump1);

					nyankoStatue.JumpFlag = true;

					HideShadow();
					break;
				}
				yield return null;
			}
		}

		tempFlag = true;

		// With landing 0 this jump ends only when height is back at 0; its callback just turns the
		// character sideways once on the way down.
		RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[1]), TransformPoint(param.param.path[0]),
			nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, 0, 1.5f,
			(nowSpeed, height) =>
			{
				if (nowSpeed < 0)
				{
					if (tempFlag)
					{
						tempFlag = false;
						//向き等の調整
						if (!nyankoStatue.IsTurned())
							chara.Direction = Character.DIRECTION.Left;
						else
							chara.Direction = Character.DIRECTION.Right;
					}
				}
			}
		));
		yield return null;

		nyankoStatue.CharaFinish = true;

		yield return null;
	}

	/// <summary>
	/// Runs one jump per frame: speed drops by gravity times frame time, height adds the current
	/// speed and is clamped at 0, and the position lerps from pos1 to pos2 over max seconds, so
	/// with max 1.5 it is halfway across after 0.75 seconds. The jump ends back at height 0 after
	/// max seconds, or when falling at or below landing, and the callback is then called a second
	/// time that frame.
	/// </summary>
	IEnumerator JumpRoutine(Vector3 pos1, Vector3 pos2, float speed, float gravity, float landing, float max = 1.0f, System.Action<float, float> _onUpdate = null)
	{
		float time = 0.0f;
		float height = 0.0f;
		float nowSpeed = speed;

		animeManager.Play(CharaAnime.Jump2, null);

		while (true)
		{
			nowSpeed -= gravity * Time.deltaTime;
			height = Mathf.Max(height + nowSpeed, 0);
			time = Mathf.Min(time + Time.deltaTime, max);

			Vector3 pos = Vector3.Lerp(pos1, pos2, time / max);

			// While ForceSpring is set the position is left alone, but speed, height and time keep
			// advancing.
			if (!nyankoStatue.ForceSpring)
			{
				SetPosition(pos + new Vector3(0, height, 0));
			}

			if (_onUpdate != null)
			{
				_onUpdate(nowSpeed, height);
			}

			if ((height <= 0 && time >= max) || (nowSpeed <= 0 && height <= landing))
			{
				if (_onUpdate != null)
				{
					_onUpdate(nowSpeed, height);
				}
				height = 0;
				break;
			}
			yield return null;
		}
	}
}
