/*
 * Carries a character onto a parade ride and keeps it in its seat while the ride runs.
 * DecopartsRoutine runs to the entry and action points, jumps onto the seat picked by the param's
 * index, registers that seat and hides the shadow. Each frame after that, it follows the seat
 * position and the car's direction and animation. OnFinished calls Finish with useFlag, and
 * OnDecopartsMoving resets the ride's scale and rotation before the base handling.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 魔法のほうきに乗って飛ぶステート
/// </summary>
public class CharacterState_Decoparts_MagicBroom : CharacterState_DecopartsBase
{
	private ParadeBase m_deco;
	private ParadeBase.RoutineParam m_param;

	public CharacterState_Decoparts_MagicBroom(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_MagicBroom)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// m_param is null until the routine starts, so only a taken seat is released.
		if (decoparts != null && m_param != null)
		{
			m_deco.Finish(m_param.useFlag);
		}

		base.OnFinished();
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

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<ParadeBase>();
		m_param = (ParadeBase.RoutineParam)param_;

		GotoRunningLinerNoNormalize(m_param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(m_param.actionPoint);
		yield return null;

		// Set before the jump: left when the ride reports it is turned, right otherwise.
		character.Direction = m_deco.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

		// ほうきに飛び乗る
		PlayJumpMotionAsync(m_deco.UpdatePosition(character.gameObject, m_param.index));
		yield return null;

		m_deco.SetSitDown(m_param.index, true, character);
		HideShadow();
		PlayLoop(CharaAnime.Sit2);
		yield return null;

		// 空を飛んでいる間はほうきの位置・向き・アニメに合わせる
		while (!m_deco.IsState(ParadeBase.State.FINISH))
		{
			if (RequestingAbort())
			{
				// On abort the parade is asked to finish, and the loop exits at once instead of
				// waiting for FINISH.
				m_deco.ReqFinish();
				break;
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);

			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			if (ride != null && ride.car != null)
			{
				character.Direction = ride.car.GetNowDirection();
				PlayLoop(ride.car.GetCharaAnime());
			}
			yield return null;
		}
		// Reached after FINISH or after an abort, so the shadow hidden at boarding comes back in
		// both cases.
		RestoreShadow();
	}
}
