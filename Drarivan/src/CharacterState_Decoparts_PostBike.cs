/*
 * Makes a character board a parade decoration. It runs to the entry point and jumps to the action
 * point. There it takes its seat, then each frame moves it to the seat position for its index,
 * copying the car's facing and animation. This goes on until the parade reaches FINISH or an abort
 * is requested. OnFinished passes the parameter's useFlag back to the parade.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PostBike : CharacterState_DecopartsBase
{
	private ParadeBase m_deco;

	private ParadeBase.RoutineParam m_param;

	private Vector3 m_entryPos;

	public CharacterState_Decoparts_PostBike(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PostBike)
	{
	}

	/// <summary>
	/// Resets the decoration's scale and rotation to identity before the base moving routine runs.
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
	/// m_param is null if DecopartsRoutine never ran, so Finish is called only once a seat was
	/// claimed.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && m_param != null)
		{
			m_deco.Finish(m_param.useFlag);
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
		// The facing before and after the jump is mirrored when the decoration is turned.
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
		HideShadow();
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		// Sits at the seat position from the deco.
		PlayAnimeAndMoveAsync(toPosition: new Vector2(pos.x, pos.y), anime: CharaAnime.Sit2, time: -1f);
		yield return null;
		m_deco.SetSitDown(m_param.index, flag: true, character);
		PlayLoop(CharaAnime.Sit2);
		yield return null;
		// An abort asks the parade to finish and leaves the loop at once; without an abort the
		// loop ends only when the parade itself reports FINISH.
		while (!m_deco.IsState(ParadeBase.State.FINISH))
		{
			if (RequestingAbort())
			{
				m_deco.ReqFinish();
				break;
			}
			// Reposition every frame because the seat moves with its car; the ride or car may be
			// absent, in which case only the position is updated.
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					// Front facings are flipped left-right after taking the car's direction.
					if (character.IsFront())
					{
						character.FlipLR();
					}
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
		RestoreShadow();
	}
}
