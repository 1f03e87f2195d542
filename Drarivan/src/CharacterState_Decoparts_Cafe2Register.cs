/*
 * Sends a character to a register spot, has it wait there, play a drum animation, trigger the
 * cashier sound effect and a cake animation, then walk to the end point. Finishing or moving the
 * decoration restores the shadow and rotation and releases the slot through Finish(index).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Cafe2Register : CharacterState_DecopartsBase
{
	private CommonDeco	 m_deco;
	private CommonDeco.RoutineParam m_param;

	public CharacterState_Decoparts_Cafe2Register( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Cafe2Register )
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0.0f);
		if ( null != m_deco && null != m_param )
		{
			// The slot index is released only if DecopartsRoutine has already stored the
			// decoration and its parameters.
			m_deco.Finish(m_param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0.0f);
		// The shadow is switched on again before the base moving routine runs.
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
		GotoRunningLinerNoNormalize(m_param.movePoints);
		yield return null;

		SetLookDirection(m_param.viewPos);
		PlayLoop(CharaAnime.Wait);
		// The view sequence runs to completion before the walk to endPoint.
		RunAsyncAndBlockedResume(WaitView());
		yield return null;

		GotoWalkLinerNoNormalize(m_param.endPoint);
		yield return null;
	}

	private IEnumerator WaitView()
	{
		PlayLoop(CharaAnime.Wait);
		// A 3 second idle that WaitForSecondWithRequestingAbort can cut short when an abort is
		// requested.
		WaitForSecondWithRequestingAbort(3);
		yield return null;
		PlayAnimeAsync(CharaAnime.DrumNoTool, 4);
		yield return null;
		var smi = EL_Singleton<SoundManager>.I;
		// The cashier effect is started right after the drum animation, with -1 as its second
		// argument.
		smi.Play(SoundManager.SE.Casher, -1);
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(1);
		yield return null;
		PlayAnimeAsync( CharaAnime.StarCake_Front_01, 1 );
		yield return null;
	}
}
