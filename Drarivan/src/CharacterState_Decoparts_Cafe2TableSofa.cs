/*
 * Seats a character on a café sofa: it runs along every move point except the last, sits while
 * moving onto the last point, waits for the parameter's waitTime, stands by moving to the
 * second-to-last point, and walks to endPoint. Finishing or moving the decoration restores the
 * shadow and rotation and releases the slot through Finish(index).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Cafe2TableSofa : CharacterState_DecopartsBase
{
	private	CommonDeco		 		m_deco;
	private CommonDeco.RoutineParam	m_param;
	
	public CharacterState_Decoparts_Cafe2TableSofa(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Cafe2TableSofa)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0.0f);
		if ( null != m_deco && null != m_param )
		{
			m_deco.Finish(m_param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		if ( null != m_deco && null != m_param )
		{
			m_deco.Finish(m_param.index);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		m_deco = (CommonDeco)decoparts;
		m_param = (CommonDeco.RoutineParam)param_;

		// The last move point is the seat; with three points the character runs to 0 and 1, sits
		// at 2 and stands back to 1, so at least two points are needed.
		var sitPos = m_param.movePoints[m_param.movePoints.Length-1];
		for ( int i = 0; i < m_param.movePoints.Length-1; ++i )
		{
			GotoRunningLinerNoNormalize(m_param.movePoints[i]);
			yield return null;
		}

		SetLookDirection(m_param.viewPos);
		PlayAnimeAndMoveAsync( CharaAnime.Sit, sitPos, 0.2f );
		yield return null;

		PlayLoop(CharaAnime.Sit2);
		RunAsyncAndBlockedResume(WaitView());
		yield return null;

		PlayAnimeAndMoveAsync( CharaAnime.Situp, m_param.movePoints[m_param.movePoints.Length-2], 0.2f );
		yield return null;

		GotoWalkLinerNoNormalize(m_param.endPoint);
		yield return null;
	}

	private IEnumerator WaitView()
	{
		// Counts waitTime down by frame time; the loop runs while the timer is still at or above
		// zero, so even a waitTime of 0 waits one frame.
		for(float timer = m_param.waitTime; timer>=0.0f; timer-=Time.deltaTime)
		{
			yield return null;
		}
		yield break;
	}
}
