/*
 * Plays the Halloween table guest when it is placed freely. DecopartsRoutine reads the
 * EventBreedManager, ObjectManager and Halloween16Table components from the decoparts object, runs
 * to the object, and then plays one sitting visit. The visit walks in through action points 0 to
 * 3, makes the table visible and sits at point 4, then shakes in place while the table's ghost
 * animation plays. It then resets the table and walks back out through points 3 to 0 to the entry
 * point. OnFinished and OnDecopartsMoving call Finish on the table only once DecopartsRoutine has
 * assigned it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using STATE = CharacterState;

/// <summary>
/// ハロウィン16Tableアクションクラス（イベント配置限定）
/// </summary>
public class CharacterState_EventBreedHalloween16Table_Free : CharacterState_DecopartsBase
{
	// ----------------------------------------
	// ### メンバ変数 ###
	// ----------------------------------------

	private Halloween16Table			m_Decoparts						= null;
	private EventBreedManager			m_EventBreed					= null;
	private ObjectManager				m_ObjManager					= null;

	// ----------------------------------------
	// ### メソッド ###
	// ----------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_EventBreedHalloween16Table_Free( Character chara , CharacterAnimeManager anime , object param , bool resume )
				: base( chara , anime , STATE.EventBreedHalloween16Table_Free )
	{
	}

	/// <summary>
	/// 終了時に呼び出されるメソッド
	/// (DecopartsMoving以外の方法での終了を検知してデコパーツ終了処理を行う)
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished() ;

		// 影を元に戻さないと不具合になる
		RestoreShadow() ;

		if( m_Decoparts != null ) {
			// 物体を元の位置に戻すメソッド
			m_Decoparts.Finish() ;
		}
	}

	/// <summary>
	/// オブジェが動かされた時に呼び出される処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を元に戻さないと不具合になる
		RestoreShadow() ;

		if( m_Decoparts != null ) {
			// 物体を元の位置に戻すメソッド
			m_Decoparts.Finish() ;
		}

		// There is no yield here, so the shadow and the table are restored as soon as this method
		// is called, before the base enumerator is stepped.
		return base.OnDecopartsMoving() ;
	}

	/// <summary>
	/// Unlike the giraffe's free state, this routine runs its visit once and then ends.
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param_ , bool resumed )
	{
		// ==============================================
		// 変数宣言
		m_EventBreed		= decoparts.GetComponent<EventBreedManager>() ;
		m_ObjManager		= m_EventBreed.GetComponent<ObjectManager>() ;
		m_Decoparts			= m_EventBreed.GetComponent<Halloween16Table>() ;
		// ==============================================

		GotoRunning( m_Decoparts.GetObjectManager() , Vector3.zero ) ;

		yield return null ;

		RunAsyncAndBlockedResume( _GuestKineAction() ) ;

		yield return null ;

	}

	IEnumerator _GuestKineAction()
	{
		// Only the SIT parameters are used, and the point list needs at least five entries, at
		// indices 0 to 4.
		Halloween16Table.ActionParam	param	= m_Decoparts.GetActionParam( Halloween16Table.ACTION_TYPE.SIT ) ;

		GotoRunningLiner( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 0 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 1 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 2 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 3 ] ) ) ;

		yield return null ;

		// The table is made visible just as the character starts moving into the seat at point 4.
		m_Decoparts.StartVisible() ;
		PlayAnimeAndMoveAsync( CharaAnime.Sit , TransformPoint( param.actionPointList[ 4 ] ) ) ;

		yield return null ;
		// IsTurned selects the facing: false gives Left and true gives Right.
		if( m_Decoparts.IsTurned() == false ) {
			character.Direction = Character.DIRECTION.Left ;
		} else {
			character.Direction = Character.DIRECTION.Right ;
		}
		PlayLoop( CharaAnime.Sit ) ;

		yield return null ;
		m_Decoparts.StartGhostAnime() ;

		float	waitTime	= Random.Range( 0.5f , 1.0f ) ;
		// The int Random.Range excludes its maximum, so there are 5 to 9 shakes, with a pause of
		// 0.5 to 1.0 seconds before each one. An abort request stops the shaking, but the walk out
		// below still runs.
		int		loopCount	= Random.Range( 5 , 10 ) ;
		while( RequestingAbort() == false && loopCount > 0 ) {
			waitTime	-= Time.deltaTime ;

			if( waitTime <= 0.0f ) {
				// Each shake plays SitShake once or twice, because Random.Range(1, 3) returns 1 or
				// 2. After that, the Sit loop resumes and a new pause is drawn.
				int	count	= Random.Range( 1 , 3 ) ;
				PlayAnimeAsync( CharaAnime.SitShake , count ) ;
				yield return null ;

				PlayLoop( CharaAnime.Sit ) ;
				yield return null ;

				waitTime	= Random.Range( 0.5f , 1.0f ) ;
				loopCount -- ;
			}

			yield return null ;
		}

		PlayAnimeAndMoveAsync( CharaAnime.Sit , TransformPoint( param.actionPointList[ 3 ] ) ) ;

		yield return null ;
		// The table is reset after the character has moved back to point 3, and before it walks
		// out through points 2, 1 and 0 to the entry point.
		m_Decoparts.ObjectReset( true ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 2 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 1 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ 0 ] ) ) ;

		yield return null ;
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
	}

	Vector3 TransformPoint( Vector3 p )
	{
		return m_Decoparts.TransformPoint( p ) ;
	}

	void WaitForSecondWithRequestingAbort( float s )
	{
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort(s) ) ;
	}

	IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
		while( s > 0.0f ) {
			s	-= Time.deltaTime ;
			if( RequestingAbort() ) {
				yield break ;
			}
			yield return null ;
		}
	}

	void CatVoice()
	{
		const int count = 80;
		const int interval = 20;
		
		// A roll from 0 to 79 splits at 20, 40 and 60 into 21, 20, 20 and 19 values, which select
		// voices 1 to 4.
		int ran	= Random.Range( 0 , count ) ;

		int step = 0;

		// 1
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice1 , -1 ) ;
			return ;
		}

		// 2
		step += interval;
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice2 , -1 ) ;
			return ;
		}

		// 三
		step += interval;
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice3 , -1 ) ;
			return ;
		}

		// 四
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice4, -1);
	}
}
