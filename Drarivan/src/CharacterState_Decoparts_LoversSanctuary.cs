/*
 * Seats a character at the lovers' arch and steps it through the arch's shared state. First comes
 * a timed wait for a partner. Then come open-ended waits until the arch reaches SELECT and then
 * LIGHT1, after which hearts appear. SetSitDown reports the seat as filled or empty by useMask,
 * and OnFinished and OnDecopartsMoving both clear it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Character state for the lovers' bell arch: sit on a seat, wait for a partner (or ring alone),
/// then ring the bell with hearts and walk out.
/// </summary>
public class CharacterState_Decoparts_LoversSanctuary : CharacterState_DecopartsBase
{
	private LoversSanctuary m_Decoparts;

	private LoversSanctuary.RoutineParam m_Param;

	public CharacterState_Decoparts_LoversSanctuary(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_LoversSanctuary)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.SetSitDown(m_Param.useMask, false);
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.SetSitDown(m_Param.useMask, false);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	/// <summary>
	/// Waits until the arch state reaches at least the given state in enum order, until limit
	/// seconds run out, or until an abort is requested. For example, with limit 5 and SITWAIT
	/// reached after 2 seconds, it returns after 2.
	/// </summary>
	private IEnumerator WaitState(LoversSanctuary.STATE state, float limit)
	{
		while (m_Decoparts.GetState() < state && limit > 0f && !RequestingAbort())
		{
			limit -= Time.deltaTime;
			yield return null;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (LoversSanctuary)decoparts;
		m_Param = (LoversSanctuary.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPoint = basePosition + m_Param.entryPoint;
		Vector3 sitStartPoint = basePosition + m_Param.sitStartPoint;
		Vector3 sitPoint = basePosition + m_Param.sitPoint;

		GotoWalkLinerNoNormalize(entryPoint);
		yield return null;
		GotoWalkLinerNoNormalize(sitStartPoint);
		yield return null;

		SetLookDirectionLR(basePosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, sitPoint, m_Param.sitSpeedTime);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		m_Decoparts.SetSitDown(m_Param.useMask, true);

		// 相手を待つ。来なければ一人で鐘を鳴らす
		RunAsyncAndBlockedResume(WaitState(LoversSanctuary.STATE.SITWAIT, Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime)));
		yield return null;
		if (RequestingAbort())
		{
			// On abort the remaining steps are skipped, including the walk out.
			yield break;
		}
		// A state still at READY after the wait means no partner arrived, so this character rings
		// the bell alone.
		if (m_Decoparts.GetState() == LoversSanctuary.STATE.READY)
		{
			m_Decoparts.StandAlone = true;
		}

		// SITWAIT clears the seats, so each character reports again once it is in place.
		RunAsyncAndBlockedResume(WaitState(LoversSanctuary.STATE.SELECT, float.MaxValue));
		yield return null;
		// A lone character stands up, walks to the arch's stand-alone spot and waits facing front
		// instead of staying seated.
		if (m_Decoparts.StandAlone)
		{
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, sitStartPoint, m_Param.sitSpeedTime);
			yield return null;
			GotoWalkLinerNoNormalize(basePosition + m_Decoparts.GetStandAlonePos());
			yield return null;
			character.SetFront();
			PlayLoop(CharaAnime.Wait);
		}
		m_Decoparts.SetSitDown(m_Param.useMask, true);

		RunAsyncAndBlockedResume(WaitState(LoversSanctuary.STATE.LIGHT1, float.MaxValue));
		yield return null;

		// 鐘が鳴ったらハートを出して喜ぶ
		playing = true;
		m_Decoparts.CreateHeartEffect(GetPosition() + new Vector3(0f, 1.5f, -0.1f));
		// Glad plays for a lone ringer, GladMute2 for a couple.
		PlayAnimeAsync(m_Decoparts.StandAlone ? CharaAnime.Glad : CharaAnime.GladMute2, 3);
		yield return null;
		if (!m_Decoparts.StandAlone)
		{
			PlayLoop(CharaAnime.Sit2);
			// 余韻でもう少し座っている
			if (Random.Range(0, 100) < m_Param.continuancePercent)
			{
				WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
				yield return null;
			}
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, sitStartPoint, m_Param.sitSpeedTime);
			yield return null;
		}
		playing = false;
		m_Decoparts.SetSitDown(m_Param.useMask, false);

		GotoRunningOrWalkNoNormalizeIfAbort(entryPoint);
		yield return null;
		SetNormalizePosition();
	}
}
