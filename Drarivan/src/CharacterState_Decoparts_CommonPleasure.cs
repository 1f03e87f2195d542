/*
 * Runs a character through a display decoration. It runs to the given move points, faces the view
 * position, watches for a while and walks to the end point. Both a normal finish and a move of the
 * decoration tell the decoration that the slot at this index is free.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Decoparts内 展示コンテンツ
/// </summary>
public class CharacterState_Decoparts_CommonPleasure : CharacterState_DecopartsBase 
{
	/// <summary> ルーチンパラメータ </summary>
	private CommonDeco.RoutineParam	m_param		= null;
	private CommonDeco				m_deco		= null;
	
	/// <summary> コンストラクター </summary>
	public CharacterState_Decoparts_CommonPleasure( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_CommonPleasure )
	{
	}

	/// <summary> 終了処理 </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate( 0 );
		if( m_deco != null && m_param != null )
			m_deco.Finish( m_param.index );
	}

	/// <summary> 強制終了処理 </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Cleans up and frees the slot before handing back the base enumerator for the move
		// handling.
		RestoreShadow();
		SetRotate( 0 );
		animeManager.SetActiveShadow( true );
		if( m_deco != null && m_param != null )
			m_deco.Finish( m_param.index );
		return base.OnDecopartsMoving();
	}

	/// <summary> メインルーチン </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_deco			= decoparts as CommonDeco;
		m_param			= param_ as CommonDeco.RoutineParam;
		// m_param is only valid from here on. The finish handlers check it for null because they
		// can run before this point.
		GotoRunningLinerNoNormalize( m_param.movePoints );						yield return null;
		SetLookDirection( m_param.viewPos );
			PlayLoop( CharaAnime.Wait );
		RunAsyncAndBlockedResume( WaitView() );									yield return null;
		GotoWalkLinerNoNormalize( m_param.endPoint );							yield return null;
	}

	private IEnumerator WaitView()
	{
		// The timer drops by 1 per pass, not by elapsed time, so the loop makes floor(waitTime)+1
		// passes. With waitTime 2.5 it makes 3 passes.
		for( float timer = m_param.waitTime; timer >= 0; timer-- ) {
			int rand = Random.Range( 0, 100 );
			// Each pass has a 30% chance of playing GladMute2 twice; otherwise it waits one second
			// in the idle pose.
			if( rand < 30 ) {
				PlayAnimeAsync( CharaAnime.GladMute2, 2 );								yield return null;
			}
			else {
				PlayLoop( CharaAnime.Wait );
				WaitForSecondWithRequestingAbort( 1.0f );								yield return null;
			}
		}
	}
}
