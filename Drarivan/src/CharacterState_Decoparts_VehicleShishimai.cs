/*
 * Seats a character on a shishimai parade vehicle. The character runs along the vehicle's
 * pathArray, converted by TransformPoint, then to param.point offset from the vehicle's position.
 * It faces sideways, claims its seat and, each frame, follows the seat and the car's direction and
 * animation until FINISH or an abort. No sitting animation is started here; the animation comes
 * only from the car in the loop. OnFinished returns useFlag through Finish once m_param is set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleShishimai : CharacterState_DecopartsBase
{
	private VehicleShishimai m_deco = null;
	private VehicleShishimai.AnimalParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleShishimai(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleShishimai)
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
		m_deco = decoparts.GetComponent<VehicleShishimai>() ;
		m_param = (VehicleShishimai.AnimalParam)param_;

		// basePos comes from GetPosition, and param.point is an offset added to it.
		Vector3 basePos = m_deco.GetPosition();
		Vector3 offset = new Vector3(0f, 0.5f, 0f);

		//決められた位置に移動して
		GotoRunningLiner(TransformPoint(m_deco.pathArray), true, true);
		yield return null;

		GotoRunningLinerNoNormalize(basePos + m_param.point);
		yield return null;

		// An unturned vehicle faces the character Left, a turned one Right.
		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		m_deco.SetSitDown(m_param.index, true, character);

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			if ( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}

			// Position follows the seat every frame; direction and animation change only while
			// ride and car are both non-null.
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
