/*
 * Moves a character onto the love objet. It walks to the entry point, jumps to the jump point,
 * slides into its seat and sits for a random time. It then stands back to the jump point and jumps
 * down to the entry point. Every point in the parameter is an offset from the objet's local
 * position, and OnFinished releases the seat by its mask once the routine has set m_Param.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ラブオブジェ: 跳び乗って座り、しばらくくつろいでから跳び降りる
/// </summary>
public class CharacterState_Decoparts_LoveObjet : CharacterState_DecopartsBase
{
	private LoveObjet.RoutineParam m_Param;

	public CharacterState_Decoparts_LoveObjet(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_LoveObjet)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (decoparts != null && m_Param != null)
		{
			((LoveObjet)decoparts).Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (LoveObjet.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_Param.entryPoint;
		Vector3 jumpPosition = basePosition + m_Param.jumpPoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;

		KeepGotoNoNormalize(fromPosition);
		yield return null;

		SetLookDirection(jumpPosition);
		PlayJumpMotionAsync(jumpPosition);
		yield return null;

		// The sit slide starts sitStartTiming of the way from the jump point; the seated spot is
		// the sit point moved by this seat's offset.
		Vector3 middlePosition = Vector3.Lerp(jumpPosition, sitPosition, m_Param.sitStartTiming);
		SetPosition(middlePosition);
		// Faces right when the entry point is left of the seat and left otherwise, always combined
		// with Front.
		character.Direction = ((fromPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
		playing = true;
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition + m_Param.offsetPoint, m_Param.sitTime);
		yield return null;

		PlayLoop(CharaAnime.Sit);
		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minActionTime, m_Param.maxActionTime));
		yield return null;
		// playing is true only for the slide into the seat and the seated wait.
		playing = false;

		SetLookDirectionLR(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, jumpPosition, m_Param.sitTime);
		yield return null;
		RestoreShadow();

		PlayJumpMotionAsync(fromPosition);
		yield return null;
	}
}
