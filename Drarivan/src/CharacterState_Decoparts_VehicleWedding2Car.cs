/*
 * Seats characters on a wedding car that needs two riders before anyone boards. The character runs
 * to jumpStartPos, registers itself with the car under its index, and waits in _Recruitment for up
 * to 15 s while more characters are called over. If fewer than MAX_COUNT are registered
 * afterwards, it unregisters, plays Heartbroken2 and runs back to entryPoint. Otherwise it jumps
 * in, claims its seat and rides until FINISH or an abort. OnDecopartsMoving and OnFinished
 * unregister it, so a character that moves away or finishes no longer counts. Positions from the
 * parameter are used as given, not added to the car's position.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleWedding2Car : CharacterState_DecopartsBase
{
	/// <summary>
	/// This is the number of registered characters needed both to end the wait early and to board.
	/// </summary>
	private static int MAX_COUNT = 2;
	private VehicleWedding2Car m_Decoparts = null;
	private VehicleWedding2Car.MyRoutineParam m_Param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleWedding2Car(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleWedding2Car)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// The character is unregistered whenever it is moved away, so it no longer counts
			// toward the two riders.
			m_Decoparts.UnRegisterTarget(m_Param.index, this);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			if ( m_Param != null )
			{
				m_Decoparts.Finish(m_Param.useFlag);
				m_Decoparts.UnRegisterTarget(m_Param.index, this);
			}
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts.GetComponent<VehicleWedding2Car>();
		m_Param = (VehicleWedding2Car.MyRoutineParam)param_;

		Vector3 offset = new Vector3(0f, 0f, -0.1f);

		//決められた位置に移動して
		GotoRunningLinerNoNormalize(m_Param.jumpStartPos + offset);
		yield return null;
	
		// Registration happens only once the character stands at jumpStartPos, so the count
		// includes only characters that have arrived.
		m_Decoparts.RegisterTarget (m_Param.index, this);
		RunAsyncAndBlockedResume(_Recruitment());
		yield return null;
		
		// This count is read after _Recruitment returns. A value below two means the 15 s ran out
		// before a second rider registered.
		if (m_Decoparts.GetTargetCharacters().Count < MAX_COUNT)
		{
			// The failed character unregisters before leaving, so it does not hold a place for
			// others.
			m_Decoparts.UnRegisterTarget(m_Param.index, this);
			SetLookDirection(m_Decoparts.RIGHT_DOWN);
			PlayAnimeAsync(CharaAnime.Heartbroken2, 2, false);
			yield return null;
			GotoRunningLinerNoNormalize(m_Param.entryPoint);
			yield return null;
		}
		else
		{
			// The character faces the landing point first, so the jump starts pointing the right
			// way.
			SetLookDirection(m_Param.jumpEndPos + offset);
			PlayJumpMotionAsync(m_Param.jumpEndPos + offset, DEFAULT_JUMP_SPEED, m_Param.jumpHeight);
			yield return null;
			GotoRunningLinerNoNormalize(m_Param.movePoint + offset);
			yield return null;
			PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, m_Decoparts.UpdatePosition(character.gameObject, m_Param.index));
			yield return null;
			// The seat is claimed after the looping Sit2 move toward the UpdatePosition slot has
			// been started.
			m_Decoparts.SetSitDown(m_Param.index, true, character);
			while (! m_Decoparts.IsState(ParadeBase.State.FINISH))
			{
				if ( RequestingAbort() )
				{
					m_Decoparts.ReqFinish();
					break;
				}

				// Each frame, the character is pinned to its seat and takes the car's direction
				// and animation while ride and car exist.
				character.transform.localPosition = m_Decoparts.UpdatePosition(character.gameObject, m_Param.index);
				ParadeCarBase.RideCharacter ride = m_Decoparts.GetRideCar(m_Param.index);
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

	/// <summary>
	/// This waits until two characters are registered or 15 s have passed; at 60 frames per second
	/// that is about 900 frames. Meanwhile it keeps the character in Wait and turns it about.
	/// </summary>
	private IEnumerator _Recruitment()
	{
		float nowWaitTime = 0.0f;
		float maxWaitTime = 15.0f;

		float nowDirectionTime = 0.0f;
		float maxDirectionTime = 1.0f;

		animeManager.PlayLoop(CharaAnime.Wait, false);

		while (m_Decoparts.GetTargetCharacters().Count < MAX_COUNT && nowWaitTime < maxWaitTime)
		{
			nowWaitTime += Time.deltaTime;
			nowDirectionTime += Time.deltaTime;

			// When GetGotoDecopartsChara reports zero, GotoFreeCatToDecoparts is called again.
			// This check runs every frame until the loop ends.
			if ( decoparts.GetGotoDecopartsChara() == 0 )
			{
				character.GotoFreeCatToDecoparts(objManager, false, 1);
			}
			
			// About once a second, left/right and front/back are each picked at random. The image
			// is refreshed only when the resulting direction differs from the previous one.
			if (maxDirectionTime < nowDirectionTime)
			{
				nowDirectionTime = 0.0f;
				Character.DIRECTION	beforeDirection	=	character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				if ( character.Direction != beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
	}
}
