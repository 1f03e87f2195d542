/*
 * Seats a character on a turtle parade vehicle. The character runs to entryPoint, faces back,
 * jumps to actionPoint, faces sideways and claims its seat where it landed, with no further move
 * to the seat. While riding, it follows the seat and the car's direction each frame. Instead of
 * the car's animation, it switches between Wait and HipDance at random intervals of 5 to 10
 * seconds. The loop ends on FINISH or an abort, and OnFinished returns useFlag through Finish once
 * m_param is set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleRyuguTurtle : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleRyuguTurtle(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleRyuguTurtle)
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


		// A turned vehicle gives BackRight, then Right; an unturned one gives Back, then Left.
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

		m_deco.SetSitDown(m_param.index, true, character);
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// time counts down the current animation's remaining seconds, and anime holds the
		// animation looped while riding.
		float time = Random.Range(5f, 10f);
		CharaAnime anime = CharaAnime.Wait;
		bool isHipdance = false;

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			if ( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}

			// When the countdown drops below zero, isHipdance flips and a new interval is drawn.
			// For example, after 7.3 s of Wait, HipDance plays for a fresh 5 to 10 s, then Wait
			// again.
			time -= Time.deltaTime;
			if (time < 0f)
			{
				if (isHipdance)
				{
					isHipdance = false;
				}
				else
				{
					isHipdance = true;
				}
				time = Random.Range(5f, 10f);
				if (isHipdance)
				{
					anime = CharaAnime.HipDance;
				}
				else
				{
					anime = CharaAnime.Wait;
				}
			}


			// The seat position is applied every frame, whether or not a car is present.
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					// Only the direction is taken from the car; the animation is the Wait/HipDance
					// choice. Both are applied only while ride and car exist.
					PlayLoop(anime);
				}
			}
			yield return null;
		}
	}
}
