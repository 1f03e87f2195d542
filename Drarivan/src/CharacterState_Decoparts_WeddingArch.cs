/*
 * Runs a character through a WeddingArch decoration. It is placed at the entry point, walks to the
 * threshold, starts the bell and a left or right heart animation, cheers, then walks out and is
 * set exactly on the exit point. OnFinished reports the slot and stops the bell.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingArch : CharacterState_DecopartsBase
{
	private WeddingArch m_Decoparts;

	private WeddingArch.RoutineParam m_Param;

	private Vector3 m_EntryPoint;

	private Vector3 m_ThrethouldPoint;

	private Vector3 m_ExitPoint;

	public CharacterState_Decoparts_WeddingArch(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WeddingArch)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// m_Decoparts is set only in DecopartsRoutine, so a state that ends before it runs skips
		// both calls. ForceStopBellAction still runs when m_Param is null.
		if (m_Decoparts != null)
		{
			if (m_Param != null)
			{
				m_Decoparts.Finish(m_Param.index, m_Param.useMask);
			}
			m_Decoparts.ForceStopBellAction();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ForceStopBellAction();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (WeddingArch)decoparts;
		m_Param = (WeddingArch.RoutineParam)param_;
		m_EntryPoint = m_Param.entryPoint;
		m_ThrethouldPoint = m_Param.thresholdPoint;
		m_ExitPoint = m_Param.exitPoint;
		SetPosition(m_EntryPoint);
		GotoWalkLinerNoNormalize(m_ThrethouldPoint);
		yield return null;
		m_Decoparts.StartBellAction();
		if (m_Param.isLeft)
		{
			m_Decoparts.RequestLeftHeartAnimation();
		}
		else
		{
			m_Decoparts.RequestRightHeartAnimation();
		}
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		GotoWalkLinerNoNormalize(m_ExitPoint);
		yield return null;
		SetPosition(m_ExitPoint);
	}
}
