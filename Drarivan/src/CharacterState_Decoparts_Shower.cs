/*
 * Has a character use a shower decoration: it runs to the pour point, starts the particle effect,
 * and reacts with surprise (surprisePercent out of 100) or with gladness. It then waits a random
 * time between minActionTime and maxActionTime, lets the spray wind down and walks back to the
 * entry point. DecopartsRoutine stores m_Param so that OnDecopartsMoving and OnFinished can
 * reposition the character and call Finish with useMask.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Shower : CharacterState_DecopartsBase
{
	SunFlowerShower.RoutineParam m_Param;

	public CharacterState_Decoparts_Shower( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_Shower )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// m_Param is set only once DecopartsRoutine starts, so Finish is skipped for a state that
		// never ran.
		if( decoparts != null && m_Param != null )
		{
			var deco = (SunFlowerShower)decoparts;
			deco.Finish( m_Param.useMask );
		}
	}

	// 降りるときに自動で呼ばれます
	protected override IEnumerator OnDecopartsMoving()
	{
		if( decoparts != null && m_Param != null )
		{
			var basePosition = decoparts.transform.localPosition;
			// Puts the character back at the entry point, an offset from the decoration's local
			// position, before the base moving routine runs.
			SetPosition( basePosition + m_Param.entryPoint );
		}

		if( decoparts != null )
		{
			var deco = (SunFlowerShower)decoparts;
			deco.StopParticle();
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	// ここからが本舞台
	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		m_Param = (SunFlowerShower.RoutineParam)_param;

		var		decopartsPos	= decoparts.transform.localPosition;
		var		entryPos		= decopartsPos + m_Param.entryPoint;
		var		pourPos			= decopartsPos + m_Param.pourPoint;
		var		deco			= (SunFlowerShower)decoparts;

		character.SetFront();
		SetLookDirectionLR( decopartsPos );
		GotoRunningLiner( pourPos, false, true );
		yield return null;

		// Faces away while the spray starts, then turns front for the reaction.
		character.SetBack();
		animeManager.PlayLoop( CharaAnime.Wait, false );
		yield return null;

		WaitForSecond( 0.5f );
		yield return null;

		deco.StartParticle();
		WaitForSecond( 0.5f );
		yield return null;

		if( UnityEngine.Random.Range(0,100) < m_Param.surprisePercent )
		{
			character.SetFront();
			PlayAnimeAsync( CharaAnime.Surprise, 1 );
			yield return null;

			animeManager.PlayLoop( CharaAnime.Wait, false );
			yield return null;

			character.SetFront();
			WaitForSecond( 1.0f );
			yield return null;
		}
		else
		{
			character.SetFront();
			WaitForSecond( 1.0f );
			yield return null;

			PlayAnimeAsync( CharaAnime.Glad, 2 );
			yield return null;
		}

		animeManager.PlayLoop( CharaAnime.Wait, false );

		WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( m_Param.minActionTime, m_Param.maxActionTime ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.FarmCare );
		yield return null;

		// The spray winds down while the character walks off; StopParticle after the walk ends it.
		deco.SlowlyStopParticle();

		animeManager.PlayLoop( CharaAnime.Wait, false );
		WaitForSecond( 1.0f );
		yield return null;

		GotoWalkLiner( entryPos );
		yield return null;

		deco.StopParticle();
	}
}
