/*
 * Makes a character jump onto a JumpAndSit decoration part, half-sit and then sit for a random
 * time, and jump back off. The index in the routine parameter chooses which of the part's jump,
 * sit and entry points are used. The part and the parameter are kept in fields so that OnFinished
 * and OnDecopartsMoving can release that index through Finish and restore the shadow.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JumpAndSit : CharacterState_DecopartsBase
{
	private JumpAndSit m_Decoparts;

	private JumpAndSit.RoutineParam m_Param;

	public CharacterState_Decoparts_JumpAndSit(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JumpAndSit)
	{
	}

	public override void OnFinished()
	{
		// Here Finish runs before the base call. Both fields are null until DecopartsRoutine
		// starts, so an early end skips Finish.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.index);
		}
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.index);
		}
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (JumpAndSit.RoutineParam)param_;
		m_Decoparts = (JumpAndSit)decoparts;
		int index = m_Param.index;
		KeepGotoNoNormalize(m_Decoparts.GetJumpPoint(index));
		yield return null;
		SetLookDirection(m_Decoparts.GetJumpLookPoint());
		PlayJumpMotionAsync(m_Decoparts.GetSitStartPoint(index));
		yield return null;
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		// Half-sitting lasts two waits of halfSittingTime, with the gaze turned toward the sit
		// look point between them.
		WaitForSecond(m_Decoparts.halfSittingTime);
		yield return null;
		SetLookDirection(m_Decoparts.GetSitLookPoint());
		WaitForSecond(m_Decoparts.halfSittingTime);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Decoparts.GetSitEndPoint(index), animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		// Only parts that allow random eating can shake. The test 40 < Range(0, 100) passes for 41
		// to 99, which is 59 of 100 outcomes, and the shake count is 2 to 4.
		if (m_Decoparts.IsRandomEat() && 40 < Random.Range(0, 100))
		{
			animeManager.PlayLoop(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
			PlayAnimeAsync(CharaAnime.SitShake, Random.Range(2, 5));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		WaitForSecondWithRequestingAbort(Random.Range(m_Decoparts.minSitTime, m_Decoparts.maxSitTime));
		yield return null;
		// Standing up moves the character back to the sit start point over the length of the Situp
		// animation, before the jump back to the entry point.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Decoparts.GetSitStartPoint(index), animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		SetLookDirection(m_Decoparts.GetEntryPoint(index));
		PlayJumpMotionAsync(m_Decoparts.GetEntryPoint(index));
		yield return null;
	}
}
