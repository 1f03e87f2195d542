/*
 * Seats a character on a mini car parade vehicle. The character runs to entryPoint, faces back,
 * jumps to actionPoint, faces sideways and moves to its seat while playing Sit2. After claiming
 * the seat, it follows the seat and the car's direction and animation each frame until FINISH or
 * an abort. OnFinished passes useFlag back through Finish once DecopartsRoutine has assigned
 * m_param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleMiniCar : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleMiniCar(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleMiniCar)
	{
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

	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			if ( m_param != null )
			{
				m_deco.Finish(m_param.useFlag);
			}
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<ParadeBase>();
		m_param = (ParadeBase.RoutineParam)param_;

		Vector3 fromPosition = m_param.entryPoint;
		Vector3 toPosition = m_param.actionPoint;

		GotoRunningLinerNoNormalize(fromPosition);

		yield return null;

		// A turned vehicle gives BackRight for the jump and Right afterwards; an unturned one
		// gives Back, then Left.
		if (m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		
		PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;


		if (m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}


		// 着ぐるみの手前の位置。基本は手前位置のはず
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);

		// Sit2 is played once while moving here, so PlayLoop after SetSitDown keeps the character
		// in Sit2 until the ride loop takes over the animation.
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, pos);
		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);
		PlayLoop(CharaAnime.Sit2);

		yield return null;

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			// An abort requests the vehicle's finish and leaves the loop without waiting for
			// FINISH.
			if ( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}

			// The character is re-pinned to its seat every frame. The car's direction and
			// animation are copied only when ride and car are both non-null.
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
	}
}
