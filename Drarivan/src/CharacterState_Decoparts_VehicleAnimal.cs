/*
 * Seats a character on the animal parade vehicle and keeps it there until the parade finishes. All
 * positions are offsets from the decoration's GetPosition. The character runs to the jump start,
 * jumps up with an extra 0.5 in y, moves into its seat and registers with SetSitDown by index.
 * Then, every frame, it copies the seat position and the car's direction and animation. An abort
 * asks the vehicle to finish and leaves the loop, and OnFinished releases the vehicle with the
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// @file chara_decoparts_vehicle_animal.cs

/// <summary>
/// キャラクターのデコレーションアクション
/// </summary>
public class CharacterState_Decoparts_VehicleAnimal : CharacterState_DecopartsBase
{
	private VehicleAnimal m_deco = null;

	private VehicleAnimal.AnimalParam m_param = null;

	private Vector3 m_entryPos = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_VehicleAnimal(Character chara, CharacterAnimeManager anime, object param, bool resume)
			: base(chara, anime, CharacterState.Decoparts_VehicleAnimal)
	{
	}

	/// <summary>
	/// デコレーションの移動処理
	/// </summary>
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

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		if (decoparts != null && m_param != null)
		{
			// The guard checks decoparts and m_param, but the call goes through m_deco, which
			// DecopartsRoutine sets.
			m_deco.Finish(m_param.useFlag);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleAnimal>();
		m_param = param_ as VehicleAnimal.AnimalParam;

		Vector3 basePos = m_deco.GetPosition();
		// Added to the jump landing point as a height of 0.5.
		Vector3 offset = new Vector3(0,0.5f,0);
		GotoRunningLinerNoNormalize(basePos + m_param.jumpStartPos, false);
		yield return null;

		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		PlayJumpMotionAsync(basePos + m_param.jumpEndPos + offset, DEFAULT_JUMP_SPEED, m_param.jumpHeight);
		yield return null;

		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		// Seat position for this index; -1 is passed on to the seated loop move.
		Vector3 pos = m_deco.UpdatePosition( character.gameObject , m_param.index );
		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2,pos, -1);
		yield return null;

		m_deco.SetSitDown(m_param.index , true ,character);
		// Repeats once per frame until the parade state reaches FINISH.
		while (!m_deco.IsState( ParadeBase.State.FINISH))
		{
			if (RequestingAbort())
			{
				// Requests that the vehicle finish and stops following it.
				m_deco.ReqFinish();
				break;
			}
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			// When there is no ride or car, the previous direction and animation are kept for that
			// frame.
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if(ride != null)
			{
				car = ride.car;
				if(car != null)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
	}
}
