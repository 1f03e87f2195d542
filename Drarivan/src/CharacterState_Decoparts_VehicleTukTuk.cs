/*
 * Seats a character on a tuk-tuk parade vehicle. Offsets from the parameter are added to the
 * vehicle's local position and shifted -0.1 on z. The character runs to jumpStartPos, jumps to
 * jumpEndPos with the parameter's jump height, runs to movePoint, then moves to its seat while
 * looping Sit2. After claiming the seat, it follows the seat and the car's direction and animation
 * each frame until FINISH or an abort. OnFinished returns useFlag through Finish once m_param is
 * set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleTukTuk : CharacterState_DecopartsBase
{
	private VehicleTukTuk m_deco = null;
	private VehicleTukTuk.TukTukParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleTukTuk(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleTukTuk)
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
		m_deco = decoparts.GetComponent<VehicleTukTuk>();
		m_param = (VehicleTukTuk.TukTukParam)param_;

		Vector3 basePos = m_deco.transform.localPosition;		

		// The z offset applies to the three waypoints only, not to the seat position from
		// UpdatePosition. A vehicle at (4,0,0) with jumpStartPos (-1,0.5,0) gives (3,0.5,-0.1).
		Vector3 offset = new Vector3(0f, 0f, -0.1f);

		//決められた位置に移動して
		GotoRunningLinerNoNormalize(basePos + m_param.jumpStartPos + offset);

		yield return null;

		PlayJumpMotionAsync(basePos + m_param.jumpEndPos + offset, DEFAULT_JUMP_SPEED, m_param.jumpHeight);
		yield return null;

		GotoRunningLinerNoNormalize(basePos + m_param.movePoint + offset);

		yield return null;

		// 着ぐるみの手前の位置。基本は手前位置のはず
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);

		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, pos);
		yield return null;

		// The seat is claimed only after the looping Sit2 move toward it has been started.
		m_deco.SetSitDown(m_param.index, true, character);

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			if ( RequestingAbort() )
			{
				// An abort requests the vehicle's finish and leaves the loop instead of waiting
				// for FINISH.
				m_deco.ReqFinish();
				break;
			}

			// The car's direction and animation are copied only while both ride and car exist.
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
