/*
 * Sends a character to a single-seat table for a visit. The character runs through the entry and
 * run points, sits facing down-left, and fidgets for a random while. Then it runs to the exit
 * point. The routine body runs as a blocked sub-routine, and Finish is called on the table
 * whenever the state ends or the table is moved after the routine has started.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TableChairSolo : CharacterState_DecopartsBase
{
	private TableChairSolo m_Decoparts;

	private TableChairSolo.RoutineParam m_Param;

	public CharacterState_Decoparts_TableChairSolo(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TableChairSolo)
	{
	}

	public override void OnFinished()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param);
		}
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param);
		}
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (TableChairSolo.RoutineParam)param_;
		m_Decoparts = (TableChairSolo)decoparts;
		RunAsyncAndBlockedResume(_Action());
		yield return null;
	}

	private IEnumerator _Action()
	{
		GotoRunningLinerNoNormalize(m_Decoparts.EntryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.RunPoint);
		yield return null;
		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		// Sitting down takes a fixed 0.3 s here instead of a per-table sitting time.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Decoparts.SitPoint, 0.3f);
		yield return null;
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayLoop(CharaAnime.Sit2);
		WaitAsync(3f);
		yield return null;
		// Random.Range(10, 20) is evaluated on every loop test, so the bound changes each pass.
		// The loop stops at the first check where i reaches the newly drawn value, between 10 and
		// 19.
		for (int i = 0; i < Random.Range(10, 20); i++)
		{
			// Each pass has a 50% chance of playing SitShake with the argument 2. Otherwise the
			// character sits still for one second.
			if (Random.Range(0, 100) < 50)
			{
				PlayAnimeAsync(CharaAnime.SitShake, 2);
				yield return null;
			}
			else
			{
				PlayLoop(CharaAnime.Sit2);
				WaitAsync(1f);
				yield return null;
			}
		}
		GotoRunningLinerNoNormalize(m_Decoparts.ExitPoint);
		yield return null;
	}
}
