/*
 * Takes the character into a water decoration, fades its colour out while it stands there, fades
 * it back and jumps out. DecopartsRoutine stores the decoration, the routine parameters and the
 * character's colour in fields. _Restore uses those fields to reset alpha, shadow and mask and to
 * call Finish. OnFinished and OnDecopartsMoving both call _Restore, so this cleanup also runs when
 * the routine is cut short.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ウユニ塩湖: 水面に跳び込み、色が溶けていくように薄れながら佇んで、また色を取り戻して出ていく
/// </summary>
public class CharacterState_Decoparts_SalarDeUyuni : CharacterState_DecopartsBase
{
	private SalarDeUyuni m_Salar;
	private SalarDeUyuni.RoutineParam m_Param;
	/// <summary>
	/// Stays white until the routine captures the character's colour; _SetAlpha keeps its RGB and
	/// only replaces alpha.
	/// </summary>
	private Color m_DefaultColor = Color.white;

	public CharacterState_Decoparts_SalarDeUyuni(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SalarDeUyuni)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// _Restore clears m_Param, so calling OnFinished after OnDecopartsMoving does not call
		// Finish a second time.
		_Restore();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		_Restore();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	// 色と影を戻して泡を消し、入口を空ける
	private void _Restore()
	{
		// Returns early if the routine never started or if an earlier restore already cleared
		// m_Param.
		if (m_Salar == null || m_Param == null)
		{
			return;
		}
		_SetAlpha(m_DefaultColor.a);
		animeManager.SetActiveShadow(true);
		m_Salar.SetActiveMask(false);
		m_Salar.Finish(m_Param.useFlag);
		m_Param = null;
	}

	private void _SetAlpha(float alpha)
	{
		Color color = m_DefaultColor;
		color.a = alpha;
		animeManager.SetColor(color, true);
		character.charaColor = color;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Salar = (SalarDeUyuni)decoparts;
		m_Param = (SalarDeUyuni.RoutineParam)param_;
		// Captured before any fading so _Restore returns to the original alpha, not a faded one.
		m_DefaultColor = character.charaColor;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 middlePosition = basePosition + m_Param.middlePoint;
		Vector3 actionPosition = basePosition + m_Param.actionPoint;

		// 着水
		SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition);
		yield return null;
		animeManager.SetActiveShadow(false);
		m_Salar.SetActiveMask(true);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);

		GotoWalkLinerNoNormalize(actionPosition);
		yield return null;

		// The colour fades at colorAlphaSpeed per second while the character stands on the water.
		playing = true;
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.Wait);
		float alpha = m_DefaultColor.a;
		// Example: t drawn as 3 s, colorAlphaSpeed 0.5 and starting alpha 1 reach alpha 0 after 2
		// s, then stay clamped at 0 for the last second; an abort request ends the loop early.
		for (float t = Random.Range(m_Param.minActionTime, m_Param.maxActionTime); t > 0f && !RequestingAbort(); t -= Time.deltaTime)
		{
			alpha = Mathf.Max(0f, alpha - m_Param.colorAlphaSpeed * Time.deltaTime);
			_SetAlpha(alpha);
			yield return null;
		}
		// 色を取り戻す
		while (alpha < m_DefaultColor.a)
		{
			// This loop has no abort check, so the colour always fully returns; at speed 0.5,
			// fading back from 0.2 to 1 takes 1.6 s.
			alpha = Mathf.Min(m_DefaultColor.a, alpha + m_Param.colorAlphaSpeed * Time.deltaTime);
			_SetAlpha(alpha);
			yield return null;
		}
		playing = false;

		GotoWalkLinerNoNormalize(middlePosition);
		yield return null;
		// Mask off and shadow on before the exit jump, the reverse of the entry order.
		m_Salar.SetActiveMask(false);
		animeManager.SetActiveShadow(true);
		SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition);
		yield return null;
	}
}
