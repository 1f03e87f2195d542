/*
 * Runs a character's part in an Xmas16Snowman decoration. The character runs to movePoint and
 * faces back-left or back-right depending on its index and whether the snowman is turned. It loops
 * BambooBack_NoTool for 9.69 seconds, after which the snowman's face changes. It then waits 1.5
 * seconds, plays GladMute2 and walks to endPoint. Both OnDecopartsMoving and OnFinished pass the
 * index to the snowman's Finish.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_Xmas16Snowman : CharacterState_DecopartsBase
{
	private Xmas16Snowman		m_deco;
	private Xmas16Snowman.RoutineParam	m_param;

	private Vector3	defaultPosition = Vector3.zero; // 元の場所

	// -------------------------------------------------------
	public CharacterState_Decoparts_Xmas16Snowman( Character chara, CharacterAnimeManager anime, object param, bool resume ) 
		: base ( chara, anime, CharacterState.Decoparts_Xmas16Snowman ) {}
	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		// Clears playing before reporting to the snowman.
		playing = false;

		// m_deco is set in DecopartsRoutine right after m_param, so a non-null m_deco means
		// m_param.index can be read.
		if( null != m_deco ) {
			m_deco.Finish( m_param.index );
		}
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if( null != m_deco ) {
			m_deco.Finish( m_param.index );
		}
	}


	// -------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_param = (Xmas16Snowman.RoutineParam)param_;
		m_deco = decoparts.GetComponent<Xmas16Snowman>();
		// 集合->顔替え後移動->バンザイ->去る
		GotoRunningLinerNoNormalize( m_param.movePoint, false, 1.0f, false );
		yield return null;

		// Index 1 faces BackLeft and every other index faces BackRight. IsTurned swaps the two.
		if( !m_deco.IsTurned() )
			character.Direction = m_param.index == 1 ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;
		else
			character.Direction = m_param.index == 1 ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;


		PlayLoop( CharaAnime.BambooBack_NoTool );
		WaitForSecondWithRequestingAbort( 9.69f );
		yield return null;
		// The face changes only after the 9.69-second loop has finished.
		m_deco.ChangeFacial();


		PlayLoop( CharaAnime.Wait );
		WaitForSecondWithRequestingAbort( 1.5f );
		yield return null;
		PlayAnimeAsync( CharaAnime.GladMute2, 4, false );
		yield return null;


		// Walking to endPoint is the last step.
		GotoWalkLinerNoNormalize( m_param.endPoint );
		yield return null;
	}
}
