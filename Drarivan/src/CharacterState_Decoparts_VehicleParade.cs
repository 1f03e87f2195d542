/*
 * Drives a character onto one kind of parade vehicle. The route type in RouteParam picks a
 * subroutine, which RunAsyncAndBlockedResume runs. FIRST_RIDE and SECOND_RIDE both walk the path
 * and then jump into the slot. MARCH walks the path and then runs straight to the slot. Both
 * subroutines then play Wait, claim the seat, and follow the seat position and the car's direction
 * and animation each frame until FINISH or an abort. OnFinished returns useFlag through Finish
 * once m_param has been set.
 */
using UnityEngine;
using System.Collections;

//車ねこ専用
//正直このままParadeBase内で処理しても良いのですが、車ねこのは特殊なのでCharacterStateから呼んでるだけ
public class CharacterState_Decoparts_VehicleParade : CharacterState_DecopartsBase
{
	private VehicleParade m_deco = null;
	private VehicleParade.RouteParam m_param = null;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_VehicleParade(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleParade)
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
				// m_param is assigned only after m_deco in DecopartsRoutine, so this check also
				// covers m_deco.
				m_deco.Finish(m_param.useFlag);
			}
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// バリオと同じ
		m_deco = decoparts.GetComponent<VehicleParade>();
		m_param = (VehicleParade.RouteParam)param_;

		// Any type other than these three reaches yield break without moving or seating the
		// character.
		switch (m_param.type)
		{
			case VehicleParade.ACTION_TYPE.FIRST_RIDE:
				RunAsyncAndBlockedResume(FirstRideRoutine());
				yield return null;
				break;
			// SECOND_RIDE deliberately shares FirstRideRoutine; the two cases behave identically
			// here.
			case VehicleParade.ACTION_TYPE.SECOND_RIDE:
				RunAsyncAndBlockedResume(FirstRideRoutine());
				yield return null;
				break;
			case VehicleParade.ACTION_TYPE.MARCH:
				RunAsyncAndBlockedResume(MarchRoutine());
				yield return null;
				break;
		}
		yield break;
	}
	#region // 行進
	/// <summary>
	/// There is no jump in this route: the character runs along the path and then to the slot, as
	/// in FirstRideRoutine but ending on foot.
	/// </summary>
	private IEnumerator MarchRoutine()
	{
		//決められた位置に移動して
		GotoRunningLinerNoNormalize(m_param.path, true);

		yield return null;

		// UpdatePosition for this index gives the slot the character runs to; the ride loop later
		// calls it again each frame.
		Vector3 slotPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
		GotoRunningLinerNoNormalize(slotPosition, true);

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

		yield return null;

		PlayLoop(CharaAnime.Wait);

		yield return null;

		// The seat is claimed only after the character has reached the slot and its Wait loop has
		// started.
		m_deco.SetSitDown(m_param.index, true, character);

		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			// An abort requests the vehicle's finish and exits immediately instead of waiting for
			// FINISH.
			if ( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}

			// Direction and animation come from the car only while ride and car are both present;
			// otherwise the previous ones remain.
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (null != car)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;
		}
	}
	#endregion
	#region // タブレット乗り口登場用
	private IEnumerator FirstRideRoutine()
	{
		Vector3 basePos = m_deco.GetPosition();
		GotoRunningLinerNoNormalize(m_param.path, true);
		yield return null;

		// Before the jump, an unturned vehicle gets BackRight and a turned one gets Back. After
		// landing, it is Left or Right respectively.
		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}


		Vector3 slotPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);

		// The jump height comes from the route parameter, not DEFAULT_JUMP_HEIGHT; the jump lands
		// on the slot returned by UpdatePosition.
		PlayJumpMotionAsync(slotPosition, DEFAULT_JUMP_SPEED, m_param.jumpHeight);
		yield return null;

		//キャラクターの向きを調整
		if (!m_deco.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);

		// Same ride loop as MarchRoutine: it ends on FINISH or, after ReqFinish, on an abort
		// request.
		while (! m_deco.IsState(ParadeBase.State.FINISH))
		{
			if ( RequestingAbort() )
			{
				m_deco.ReqFinish();
				break;
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (null != car)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(car.GetCharaAnime());
				}
			}
			yield return null;

		}
	}
	#endregion // タブレット乗り口登場用
}
