/*
 * Runs a character through a study table. It runs along the param's move points, sits at the seat
 * point and alternates shaking with still sitting for about 20 seconds while the table animates.
 * It then stands up and retraces the move points back to the entry point. Either cleanup path
 * calls the table's Finish with the param's index once the routine has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// マジックスタディテーブル
public class CharacterState_Decoparts_MagicStudyTable : CharacterState_DecopartsBase
{
    /// <summary>
    /// Null until DecopartsRoutine runs; both cleanup paths skip Finish while it is null.
    /// </summary>
    private MagicStudyTable m_deco;
    private MagicStudyTable.RoutineParam    m_param;
    private Vector3                         m_entryPos;


    public
    CharacterState_Decoparts_MagicStudyTable(
        Character              chara,
         CharacterAnimeManager anime,
         object                param,
         bool                  resume
         )
        :
        base(
             chara,
             anime,
             CharacterState.Decoparts_MagicStudyTable
             )
    {}


    //--------------------------------------.

	protected override IEnumerator
	OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null );
		playing = false;
		animeManager.SetActiveShadow( true );
		if( m_deco != null ) {
    		m_deco.Finish( m_param.index );
        }
		yield return null;
	}

	//--------------------------------------.

	public override void
	OnFinished()
	{
		base.OnFinished();
		if( m_deco != null ) {
			m_deco.Finish( m_param.index );
		}
	}


    	//--------------------------------------.

	protected
	override IEnumerator
	DecopartsRoutine(
		object	param_,
		bool	resumed)
	{
		m_deco	= decoparts.GetComponent<MagicStudyTable>();
		m_param = (MagicStudyTable.RoutineParam)param_;

		// Move, seat and entry points are offsets from the table's local position.
		var	basePos	= m_deco.transform.transform.localPosition;
		m_entryPos	= basePos + m_param.entryPoint;
		
		for( var i = 0; i < m_param.movePoints.Length; ++i ) {
			GotoRunningLinerNoNormalize( m_param.movePoints[i] + basePos, true );
			yield return null;
		}
		
		// The look target is one unit sideways and one unit down; the sideways sign depends on
		// whether the table is turned, and the seated look below uses the opposite sign.
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() ? -1.0f : 1.0f, -1, 0 ) );

		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, m_param.sitPoint+basePos, 0.5f );
		yield return null;

		m_deco.PlayAnime();
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() ? 1.0f : -1.0f, -1, 0 ) );
		
		PlayLoop( CharaAnime.Sit2 );
		yield return null;

		// limit is only tested after a full 1.9 second shake-and-sit cycle, so the loop overruns:
		// after ten cycles about 1.0 remains, an eleventh cycle runs and ends near -0.9, about
		// 20.9 seconds in all.
		var limit = 20.0f;
		while( limit > 0 ) {
			PlayLoop( CharaAnime.SitShake );
			var time = 0.8f;
			while( time > 0 ) {
				time -= Time.deltaTime;
				limit -= Time.deltaTime;
				yield return null;
			}
			PlayLoop( CharaAnime.Sit2 );
			time = 1.1f;
			while( time > 0 ) {
				time -= Time.deltaTime;
				limit -= Time.deltaTime;
				yield return null;
			}
		}		
        
        m_deco.StopAnime();
        
		SetLookDirection( GetPosition() + new Vector3( m_deco.IsTurned() ? -1.0f : 1.0f, -1, 0 ) );
		// Standing up moves to the last move point, so movePoints must hold at least one entry;
		// the reverse walk then starts from the second-to-last point.
		PlayAnimeAndMoveAsync( CharaAnime.Situp2, m_param.movePoints[m_param.movePoints.Length-1] + basePos, 0.5f );
		yield return null;
		
		for( var i = m_param.movePoints.Length-2; i >= 0; --i ) {
			GotoRunningLinerNoNormalize( m_param.movePoints[i] + basePos, true );
			yield return null;
		}

		//終了
		GotoRunningLinerNoNormalize( m_entryPos, false );
		yield return null;
	}

}
