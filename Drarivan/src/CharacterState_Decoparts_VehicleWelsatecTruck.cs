/*
 * Seats a character in a truck parade vehicle. DecopartsRoutine opens the truck's door and, if
 * targetNode is one of the move points, walks the character node by node along an A* path from the
 * first move point to it. It then moves the character to its seat while looping Sit2, claims the
 * seat, and each frame follows the seat and the car's direction and animation until FINISH or an
 * abort. OnFinished returns useFlag through Finish once m_param is set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleWelsatecTruck : CharacterState_DecopartsBase
{
	private ParadeBase m_deco = null;
	private ParadeBase.RoutineParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleWelsatecTruck(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleWelsatecTruck)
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
		// param_ is cast again to WelsatecTruckParam below, so the caller must pass one that also
		// satisfies this RoutineParam cast.
		m_param = (ParadeBase.RoutineParam)param_;

		Vector3 basePos = m_deco.transform.transform.localPosition;

		((VehicleWelsatecTruck)m_deco).SetDoor(true);
		VehicleWelsatecTruck.WelsatecTruckParam _p = (VehicleWelsatecTruck.WelsatecTruckParam)param_;
		// targetNo stays -1 when targetNode is not in movePoint; the walk is then skipped and the
		// character heads straight for its seat.
		int		targetNo	=	-1;
		for ( int i = 0; i < _p.movePoint.Count; ++i )
		{
			if ( _p.movePoint[i] == _p.targetNode )
				{	targetNo	=	i;	break;	}
		}
		if ( targetNo >= 0 )
		{
			// The search runs from index 0 to the target's index. With movePoint [A, B, C, D] and
			// target D, it runs from 0 to 3.
			SearchPathUtil.Result	ret	=	SearchPathUtil.SearchPath_AStar( _p.movePoint, 0, targetNo );
			foreach ( TransNode p in ret.path )
			{
				// Node local positions are offset by the truck's position and -0.1 on z. A node at
				// (0,1,0) on a truck at (2,0,0) gives (2,1,-0.1).
				GotoRunningLinerNoNormalize(p.transform.localPosition + basePos - new Vector3(0f, 0f, 0.1f));
				yield return null;
			}
		}

		// 着ぐるみの手前の位置。基本は手前位置のはず
		Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);

		PlayLoopAnimeAndMoveAsync(CharaAnime.Sit2, pos);
		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			if ( RequestingAbort() )
			{
				// An abort requests the vehicle's finish and ends the loop without waiting for
				// FINISH.
				m_deco.ReqFinish();
				break;
			}

			// Position follows the seat every frame; direction and animation follow the car only
			// while ride and car are non-null.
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
