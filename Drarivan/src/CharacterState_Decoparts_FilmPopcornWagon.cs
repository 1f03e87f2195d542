/*
 * Drives a character's use of a FilmPopcornWagon. The character runs to the action point, waits,
 * then dances for a random time while the wagon runs popcorn particles and its goods animation. It
 * reacts, the effects stop, and it runs back to the entry point. An abort request leads to an
 * angry reaction; otherwise the reaction is cheerful and may add a fever particle burst.
 * OnFinished and OnDecopartsMoving both hand the use mask back through Finish and restore the
 * shadow.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FilmPopcornWagon : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both fields are set at the start of DecopartsRoutine; until then the cleanup paths skip
	/// Finish.
	/// </summary>
	private FilmPopcornWagon m_Decoparts;
	private FilmPopcornWagon.RoutineParam m_Param;

	public CharacterState_Decoparts_FilmPopcornWagon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FilmPopcornWagon)
	{
	}

	public override void OnFinished()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (FilmPopcornWagon.RoutineParam)param_;
		m_Decoparts = (FilmPopcornWagon)decoparts;
		SetLookDirection(m_Param.actionPoint);
		// Points in this parameter are used as they are, not as offsets from the wagon's position.
		GotoRunningLinerNoDirection(m_Param.actionPoint, false, true, true);
		yield return null;
		SetLookDirection(m_Param.lookPoint);
		animeManager.PlayLoop(CharaAnime.Wait, false);
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
		// If an abort is already requested, the popcorn effects are not started and the angry
		// reaction follows.
		if (!RequestingAbort())
		{
			float actionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
			m_Decoparts.StartPopCornParticle(actionTime);
			m_Decoparts.StartGoodsAnimation();
			// Random.Range(0, 100) below 50 splits evenly between the Turn and FastDrumNoTool
			// loops.
			if (Random.Range(0, 100) < 50)
			{
				animeManager.PlayLoop(CharaAnime.Turn, false);
			}
			else
			{
				animeManager.PlayLoop(CharaAnime.FastDrumNoTool, false);
			}
			WaitForSecondWithRequestingAbort(actionTime);
			yield return null;
		}
		if (RequestingAbort())
		{
			PlayAnimeAsync(CharaAnime.Angry, 1, false);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare, 1, false);
			yield return null;
			// Half the cheerful endings add the fever burst, with three more reactions played
			// while it runs.
			if (Random.Range(0, 100) < 50)
			{
				m_Decoparts.StartPopCornFeverParticle();
				PlayAnimeAsync(CharaAnime.Surprise, 1, false);
				yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare, 1, false);
				yield return null;
				PlayAnimeAsync(CharaAnime.Glad, 4, false);
				yield return null;
				m_Decoparts.StopPopCornFeverParticle();
			}
		}
		SetLookDirection(m_Param.entryPoint);
		yield return null;
		m_Decoparts.StopPopCornParticle();
		m_Decoparts.StopGoodsAnimation();
		GotoRunningLinerNoDirection(m_Param.entryPoint, false, true, true);
		yield return null;
	}
}
