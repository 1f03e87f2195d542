/*
 * Runs a character's visit to a planetarium seat. It walks the move points, sits, signals Ready
 * and loops a sitting animation while the show runs. It then waits a delay set by its seat index,
 * stands, cheers, and walks the points back in reverse to the entry. Both finish handlers reset
 * rotation and shadow and free the seat by index.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Decoparts内 展示コンテンツ
/// </summary>

public class CharacterState_Decoparts_ConstellationPlanetarium : CharacterState_DecopartsBase 
{
	/// <summary> ルーチンパラメータ </summary>
	private ConstellationPlanetarium.RoutineParam	m_param		= null;
	private ConstellationPlanetarium				m_deco		= null;
	
	/// <summary> コンストラクター </summary>
	public CharacterState_Decoparts_ConstellationPlanetarium( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_ConstellationPlanetarium )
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
		m_deco			= decoparts as ConstellationPlanetarium;
		m_param			= param_ as ConstellationPlanetarium.RoutineParam;
		
		for( int i = 0; i < m_param.movePoints.Length; i++ ) {
			// Walks each move point in order, passing 1.5 as the third argument.
			GotoWalkLinerNoNormalize( m_param.movePoints[i], null, 1.5f );			yield return null;
		}
		
		SetLookDirection( m_param.viewPos );
		// Sits 0.58 below the sit point over 0.25 s. The show is told the seat is ready only after
		// that.
		RunAsyncAndBlockedResume( SitAction( m_param.sitPoint, 0.25f ) );		yield return null;
		m_deco.Ready( m_param.index );
		
		float animeTime = 5.0f;
		float subAnimeTime = 0.38f;
		float subAnimeEndTime = 0.2f;
		int	subAnimeState = 0;
		while( m_deco.IsScreening() ) {
			// Only indexes below 4 play the idle cycle. Every 5 s there is a 20% chance to play
			// TeaPourBegin for 0.38 s and then TeaPourEnd for 0.2 s before returning to Sit2.
			if( m_param.index < 4 ) {
				animeTime -= Time.deltaTime;
				if( animeTime <= 0 ) {
					if( subAnimeState == 1 ) {
						subAnimeState = 2;
						PlayLoop( CharaAnime.TeaPourEnd );
						animeTime = subAnimeEndTime;
					}
					else if( subAnimeState == 0 && Random.Range( 0f, 1f ) < 0.2f ) {
						subAnimeState = 1;
						PlayLoop( CharaAnime.TeaPourBegin );
						animeTime = subAnimeTime;
					}
					else {
						subAnimeState = 0;
						PlayLoop( CharaAnime.Sit2 );
						animeTime = 5.0f;
					}
				}
			}
			yield return null;
		}
		
		// The leave delay uses integer division, so seats leave in a staggered order. Index 0
		// waits 15.5 s, 1 waits 13 s, 2 waits 10.5 s, 3 waits 8 s, 4 waits 5.5 s and 5 waits 3 s.
		for( float timer = ( 2 - (int)( m_param.index / 2 ) ) * 5.0f + ( 1 - ( m_param.index % 2 ) ) * 2.5f + 3.0f; timer > 0.0f; timer -= Time.deltaTime ) {
			yield return null;
		}
		// Stands up onto the last move point, the one walked to last on the way in, then walks the
		// rest back in reverse.
		RunAsyncAndBlockedResume( SitupAction( m_param.movePoints[m_param.movePoints.Length - 1], 0.25f ) );		yield return null;
		PlayAnimeAsync( CharaAnime.Glad, 2 );																		yield return null;
		
		for( int i = m_param.movePoints.Length - 2; i >= 0; i-- ) {
			GotoWalkLinerNoNormalize( m_param.movePoints[i], null, 1.5f );			yield return null;
		}
		GotoWalkLinerNoNormalize( m_param.entryPoint );						yield return null;
	}

	private IEnumerator SitAction( Vector3 targetPos, float time )
	{
		Vector3 curPos = GetPosition();
		animeManager.Play( CharaAnime.Sitdown );
		float timer = 0;
		while( timer < time ) {
			timer += Time.deltaTime;
			// Lerp clamps its parameter at 1, so the last frame cannot overshoot. The target is
			// also set again after the loop to land exactly.
			SetPosition( Vector3.Lerp( curPos, targetPos + Vector3.down * 0.58f, timer / time ) );
			yield return null;
		}
		animeManager.PlayLoop( CharaAnime.Sit2 );
		SetPosition( targetPos + Vector3.down * 0.58f );
	}

	private IEnumerator SitupAction( Vector3 targetPos, float time )
	{
		Vector3 curPos = GetPosition();
		animeManager.Play( CharaAnime.Situp );
		float timer = 0;
		while( timer < time ) {
			timer += Time.deltaTime;
			SetPosition( Vector3.Lerp( curPos, targetPos, timer / time ) );
			yield return null;
		}
		SetPosition( targetPos );
	}
}
