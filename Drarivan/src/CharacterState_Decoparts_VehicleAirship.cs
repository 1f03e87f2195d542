/*
 * Takes a character for a ride on the airship decoration. The routine does nothing if the airship
 * is already flying. Otherwise the character runs to the jump point, jumps aboard, walks to the
 * wait point and calls SetReady with its number. It then waits for take-off, rides along by
 * tracking the airship's base height, and after landing jumps back down and returns to the entry
 * point. OnDecopartsMoving and OnFinished reset the character and the airship.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// @file chara_decoparts_Vehicle_Airship.cs

/// <summary>
/// キャラクターのデコレーションアクション[Vehicle_Airship]
/// </summary>
public class CharacterState_Decoparts_VehicleAirship : CharacterState_DecopartsBase
{
	private VehicleAirship m_deco;
	private VehicleAirship.RoutineParam m_param;
	private UnityEngine.Vector3 m_entryPos;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_VehicleAirship(Character chara, CharacterAnimeManager anime, object param, bool resume)
			: base(chara, anime, CharacterState.Decoparts_VehicleAirship)
	{
	}

	/// <summary>
	/// デコレーションの移動処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Clears playing, turns the shadow back on and resets the airship when the decoration is
		// moved.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		animeManager.SetActiveShadow(true);

		if(m_deco != null)
		{
			m_deco.ResetAll();
		}

		yield return null;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (m_deco != null)
		{
			m_deco.Finish(m_param.no);
		}
	}

	/// <summary>
	/// デコレーションルーチン
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleAirship>();
		m_param = param_ as VehicleAirship.RoutineParam;
		m_entryPos = m_param.entryPoint;

		// A character that arrives while the airship is in flight skips the whole routine.
		if (!m_deco.IsFlying())
		{
			GotoRunningLinerNoNormalize(m_param.jumpPoint, false);
			yield return null;
			PlayJumpMotionAsync(m_param.jumpEndPoint, DEFAULT_JUMP_SPEED, 2.0f);
			yield return null;

			GotoWalkLinerNoNormalize(m_param.waitPoint, null, 1.5f);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			yield return null;

			// 飛行船に乗って待機
			m_deco.SetReady(m_param.no);

			// Waits for take-off, then follows the flight in the loop below.
			while(!m_deco.IsFlying())
			{
				yield return null;
			}

			while(m_deco.IsFlying())
			{
				// Keeps x and z at the wait point and sets y to the airship's base height plus
				// offsetY on every frame of the flight.
				SetPosition(new UnityEngine.Vector3(m_param.waitPoint.x , m_deco.GetBasePosition().y + m_param.offsetY,m_param.waitPoint.z));
				yield return null;
			}

			GotoWalkLinerNoNormalize(m_param.jumpEndPoint, null, 1.5f);
			yield return null;

			// Faces left when the airship is turned and right otherwise, before jumping back to
			// the jump point.
			if (m_deco.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			PlayJumpMotionAsync(m_param.jumpPoint , DEFAULT_JUMP_SPEED , 2.0f);

			yield return null;

			GotoRunningLinerNoNormalize(m_entryPos, false);
			yield return null;
		}
	}
}
