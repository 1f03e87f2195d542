/*
 * Runs the giraffe reward character while it sits in its event placement. The constructor reads
 * the EventBreedManager, ObjectManager and GiraffeEventReward from the GameObject it is given. It
 * registers two interrupts only when the reward state is LEVEL1, LEVEL2 or LEVEL3: one for a
 * finished routine and one for the object being moved. Routine starts the giraffe's part
 * animations and fades the thickets, runs to the object, waits once, and then repeats
 * action-then-wait rounds without end. If the object is moved at LEVEL1, the state quits. At any
 * other level, the object is reset and the state returns to Init, which starts a new Work state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using STATE = CharacterState;

/// <summary>
/// キリンマスコットアクションクラス（イベント配置限定）
/// </summary>
public class CharacterState_EventBreedGiraffe_Work : CharacterStateBase
{
	// ----------------------------------------
	// ### メンバ変数 ###
	// ----------------------------------------

	private GiraffeEventReward			m_Decoparts				= null;
	private EventBreedManager			m_EventBreed			= null;
	private ObjectManager				m_ObjManager			= null;
	private GiraffeEventReward.ACTION_TYPE			m_PreActionType	= GiraffeEventReward.ACTION_TYPE.NONE;
	private GiraffeEventReward.ACTION_TYPE			m_NowActionType	= GiraffeEventReward.ACTION_TYPE.NONE;
	/// <summary>
	/// The flag is set only in the constructor and cleared after the first wait. Each new Work
	/// instance therefore begins with a wait before any action.
	/// </summary>
	private bool						m_IsFirstAction			= true;
	// ----------------------------------------
	// ### メソッド ###
	// ----------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_EventBreedGiraffe_Work( Character chara , CharacterAnimeManager anime , object param , bool resume )
				: base( chara , anime , STATE.EventBreedGiraffe_Work , CharacterStateType.Work )
	{
		// The cast requires param to be a GameObject. Init passes one on, and OnDecopartsMoving
		// passes m_EventBreed.gameObject when it switches back to Init.
		m_EventBreed		= ( (GameObject)param ).GetComponent<EventBreedManager>() ;
		m_IsFirstAction		= true ;
		m_PreActionType		= GiraffeEventReward.ACTION_TYPE.NONE ;
		m_NowActionType		= GiraffeEventReward.ACTION_TYPE.NONE ;

		if( m_EventBreed != null ) {
			m_ObjManager		= m_EventBreed.GetComponent<ObjectManager>() ;
			m_Decoparts			= m_EventBreed.GetComponent<GiraffeEventReward>() ;
		}

		// 555限定登場キリン特有なので、キリン以外のパスでは判定追加しない。
		var giraffeState = GiraffeEventUtil.GetRewardState();
		// The reward state is read only once here, to decide whether the interrupts are registered
		// at all. The interrupt checks read the state again on every call, so a change in level
		// after construction still affects them.
		if( giraffeState == GiraffeEventUtil.STATE.LEVEL1 || 
			giraffeState == GiraffeEventUtil.STATE.LEVEL2 ||
			giraffeState == GiraffeEventUtil.STATE.LEVEL3
			) {
			RegisterInterrupt( IsRoutineCompleted    , OnRoutineCompleted   ) ;
			RegisterInterrupt( IsDecopartsMoving     , OnDecopartsMoving    ) ;
		}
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

	#region 割り込みハンドラ


	/// <summary>
	/// ロケーション位置が最終位置でルーティン終了してるかどうか
	/// </summary>
	private bool IsRoutineCompleted()
	{
		// The check returns false at LEVEL2 and LEVEL3 and true for every other state. Because the
		// interrupt is registered only for LEVEL1 to LEVEL3, the case that matters in practice is
		// LEVEL1, where it returns true.
		var giraffeState = GiraffeEventUtil.GetRewardState();
		if( giraffeState == GiraffeEventUtil.STATE.LEVEL2 ||
			giraffeState == GiraffeEventUtil.STATE.LEVEL3
			) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// ロケーション位置が最終位置でルーティン終了時に呼び出される処理
	/// </summary>
	private IEnumerator OnRoutineCompleted()
	{

		// 影を元に戻さないと不具合になる
		RestoreShadow() ;

		// ルーティン終了したら必ずリセットして初期化状態でスタンバイして次を待つ
		m_Decoparts.ObjectReset() ;

		// 現在位置初期化
		SetPosition( m_Decoparts.GetEntryPoint() ) ;
		RunAsyncAndBlockedResume( GladAndQuitRoutine() ) ;

		yield return null ;
	}

	/// <summary>
	/// オブジェクトが動かされたかどうか
	/// </summary>
	private bool IsDecopartsMoving()
	{
		// Without an ObjectManager, the moving interrupt never fires.
		if( m_ObjManager == null ) return false ;
		return !m_ObjManager.IsFixed() ;	// fixedと逆条件 
	}

	/// <summary>
	/// オブジェが動かされた時に呼び出される処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnDecopartsMoving()
	{
		// 影を元に戻さないと不具合になる
		RestoreShadow() ;

		// Leve1の場合はココ以外のルーティンを通過したらルーティン終了して
		GiraffeEventUtil.STATE	state	= GiraffeEventUtil.GetRewardState() ;
		// At LEVEL1, the object is not reset. The character's position is normalized, the time is
		// recorded in LastUseDecopartsTime, and the current state is quit. The yield break skips
		// the reset-and-Init path below.
		if( state == GiraffeEventUtil.STATE.LEVEL1 ) {

			// 現在位置初期化
			SetPosition( NormalizePosition( GetPosition() ) ) ;

			// 最後に使用した時刻
			character.LastUseDecopartsTime = GameController.GetNowTime() ;
			// のちきゃらデフォともにルーティンを終了して再実行
			QuitCurrentState() ;

			yield return null ;
			yield break ;
		}

		// 動かされたら物体を元の位置に戻すメソッド
		m_Decoparts.ObjectReset() ;

		// 現在位置初期化
		SetPosition( m_Decoparts.GetEntryPoint() ) ;

		// デフォに戻る前に画面外に隠してから準備する
		animeManager.PlayLoop( CharaAnime.Wait ) ;
		yield return null ;

		// デフォのキャラを有効にして初期化状態でスタンバイして次を待つ
		ChangeState( STATE.EventBreedGiraffe_Init , m_EventBreed.gameObject ) ;
		yield return null ;
	}

	#endregion

	/// <summary>
	/// ルーティン
	/// </summary>
	public override IEnumerator Routine( object param , bool resumed )
	{
		// ==============================================
		// パーツを動かして設定する
		// ==============================================
		m_Decoparts.GiraffeBodyPlay() ;
		m_Decoparts.GiraffeHeadPlay() ;
		m_Decoparts.GiraffeTailPlay() ;

		// 茂みをフェードアウトさせる
		m_Decoparts.ThicketsFadeout();
		// These setup steps run once for each Work instance, before the endless loop begins.
		GotoRunning( m_Decoparts.GetObjectManager() , Vector3.zero ) ;

		yield return null ;


		// ==============================================
		// Timing || Movingタイプ
		// ==============================================
		while( true ) {
			// The loop has no exit condition of its own. It ends only when the state is left, for
			// example through the interrupts registered in the constructor.
			if( m_IsFirstAction == true ) {
				// ==============================================
				// WAIT状態で待機する
				// ==============================================
				m_PreActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
				m_NowActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
				RunAsyncAndBlockedResume( _WaitAction() ) ;

				yield return null ;
				m_IsFirstAction		= false ;
				// ==============================================
			} else {
				// ==============================================
				// 行動のパターンを作る
				// ==============================================
				m_PreActionType		= m_NowActionType ;
				// The previous action is always WAIT here, because both the first pass and every
				// action round leave m_NowActionType set to WAIT.
				m_NowActionType		= m_Decoparts.GetNextAction( m_PreActionType ) ;
				// There is no default branch. Any value other than the four action types skips
				// straight to the wait.
				switch( m_NowActionType ) {
					// ==============================================
					// ライダー君と乗って座る
					// ==============================================
				case GiraffeEventReward.ACTION_TYPE.RIDE:
					RunAsyncAndBlockedResume( _GuestRideAction() ) ;
					break ;

					// ==============================================
					// ライダー君に乗ってお歌
					// ==============================================
				case GiraffeEventReward.ACTION_TYPE.SING:
					RunAsyncAndBlockedResume( _GuestSingAction() ) ;
					break ;

					// ==============================================
					// ツリー３段飛び降り
					// ==============================================
				case GiraffeEventReward.ACTION_TYPE.TREE:
					RunAsyncAndBlockedResume( _GuestTreeAction() ) ;
					break ;

					// ==============================================
					// 一団となってグルッと廻る(ペアで離れず動かすので注意！
					// ==============================================
				case GiraffeEventReward.ACTION_TYPE.CIRCUIT:
					RunAsyncAndBlockedResume( _GuestCircutAction() ) ;
					break ;
				}

				yield return null ;
				// ==============================================


				// ==============================================
				// WAIT状態で待機する
				// ==============================================
				m_PreActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
				m_NowActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
				RunAsyncAndBlockedResume( _WaitAction() ) ;

				yield return null ;
				// ==============================================
			}

		}
	}


	/// <summary>
	/// ライダー君と乗って座るアクション
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _GuestRideAction()
	{
		// 最初の待機位置
		GiraffeEventReward.ActionParam	param			= m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.RIDE ) ;
		// RIDE needs at least three points: start, landing and sit, at indices 0 to 2. basePoint
		// is the reward's own origin converted to world space.
		Vector3 basePoint	= TransformPoint( Vector3.zero ) ;
		// ジャンプ開始位置
		Vector3 startPoint	= TransformPoint( param.actionPointList[ 0 ] ) ;
		// ジャンプ開始位置
		Vector3 landingPoint= TransformPoint( param.actionPointList[ 1 ] ) ;
		// 座りジャンプ開始位置
		Vector3 sitPoint	= TransformPoint( param.actionPointList[ 2 ] ) ;
		// ==============================================
		// 画面から降りてくる位置
		GotoRunningLinerNoNormalize( startPoint ) ;

		yield return null ;
		// ==============================================
		// ジャンプ開始位置で待機
		SetLookDirection( landingPoint ) ;
		PlayJumpMotionAsync( landingPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT ) ;

		yield return null ;
		// ==============================================
		// 乗る前にちょっと待つ(お尻フリフリ)
		animeManager.PlayLoop( CharaAnime.HalfSitting ) ;

		yield return null ;
		WaitForSecond( 0.5f ) ;
		yield return null ;
		SetLookDirection( basePoint ) ;
		WaitForSecond( 0.5f ) ;

		yield return null ;
		// ==============================================
		// 落ち着いたら座る
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPoint, animeManager.GetAnimeLength( CharaAnime.Sitdown ) ) ;

		yield return null ;
		// ==============================================
		// 座っている状態
		animeManager.PlayLoop( CharaAnime.Sit ) ;
		// The float Random.Range includes both ends. For example, with 3 and 6 the character sits
		// for 3 to 6 seconds, and an abort request ends the wait early.
		WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime , param.maxActionTime ) ) ;

		yield return null ;
		// ==============================================
		// 立つ
		PlayAnimeAndMoveAsync( CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength( CharaAnime.Situp ) ) ;

		yield return null ;
		// ==============================================
		// ジャンプ開始位置へひょい！
		SetLookDirection( startPoint ) ;
		PlayJumpMotionAsync( startPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT ) ;

		yield return null ;
		// ==============================================
		// 画面外へ降りていく
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
	}

	/// <summary>
	/// ライダー君に乗ってお歌
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _GuestSingAction()
	{
		// 最初の待機位置
		GiraffeEventReward.ActionParam	param			= m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.SING ) ;
		Vector3 basePoint	= TransformPoint( Vector3.zero ) ;
		// ジャンプ開始位置
		Vector3 singPoint	= TransformPoint( param.actionPointList[ 0 ] ) ;
		// ==============================================
		// 画面から降りてくる位置
		GotoRunningLinerNoNormalize( singPoint ) ;

		yield return null ;
		// ==============================================
		// 正面を向いて、時間が来るまでループ
		SetLookDirection( basePoint ) ;

		float	nowTime		= 0.0f ;
		float	endTime		= Random.Range( param.minActionTime, param.maxActionTime ) ;
		// The loop counts clip lengths, not elapsed time. With endTime 5 and a 2-second Sing clip,
		// nowTime goes 0, 2, 4, 6, giving three songs and three voices.
		while( nowTime < endTime ) {

			nowTime	+= animeManager.GetAnimeLength( CharaAnime.Sing ) ;
			CatVoice() ;
			PlayAnimeAsync( CharaAnime.Sing ) ;

			yield return null ;
		}

		// ==============================================
		// 画面外へ降りていく
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
	}

	/// <summary>
	/// ツリー３段飛び降り
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _GuestTreeAction()
	{
		// 最初の待機位置
		GiraffeEventReward.ActionParam	param			= m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.TREE ) ;
		// TREE needs at least four points: start, scaffold, landing and last, at indices 0 to 3.
		Vector3 basePoint		= TransformPoint( Vector3.zero ) ;

		// ジャンプ開始位置
		Vector3 startPoint		= TransformPoint( param.actionPointList[ 0 ] ) ;
		// 足場開始位置
		Vector3 scaffoldPoint	= TransformPoint( param.actionPointList[ 1 ] ) ;
		// 到着地点
		Vector3 landingPoint	= TransformPoint( param.actionPointList[ 2 ] ) ;
		// 最終地点
		Vector3 lastPoint		= TransformPoint( param.actionPointList[ 3 ] ) ;
		// ==============================================
		// 画面から降りてくる位置
		GotoRunningLinerNoNormalize( startPoint ) ;

		yield return null ;
		// ==============================================
		// 足場開始位置へひょい！
		SetLookDirection( scaffoldPoint ) ;
		PlayJumpMotionAsync( scaffoldPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT ) ;

		yield return null ;
		// ==============================================
		// 足場開始位置からひょい！
		SetLookDirection( landingPoint ) ;
		character.SetFront() ;
		PlayJumpMotionAsync( landingPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT ) ;

		yield return null ;
		// ==============================================
		// 三段飛ぶ前にちょっと待つ(お尻フリフリ)
		animeManager.PlayLoop( CharaAnime.HalfSitting ) ;

		yield return null ;
		WaitForSecond( 0.5f ) ;
		yield return null ;
		SetLookDirection( basePoint ) ;
		WaitForSecond( 0.5f ) ;

		yield return null ;
		// ==============================================
		// ランダムに飛び降り方を変更する
		float		nowTime		= 0.0f ;
		float		endTime		= Random.Range( param.minActionTime , param.maxActionTime ) ;
		// 0 and 1 are equally likely, and a result of 1 picks Treeup. The chosen clip stays fixed
		// for every loop iteration.
		CharaAnime	targetAnime	= Random.Range( 0 , 2 ) != 0 ? CharaAnime.Treeup : CharaAnime.Treedown ;
		while( nowTime < endTime ) {
			nowTime	+= animeManager.GetAnimeLength( targetAnime ) ;
			PlayAnimeAsync( targetAnime ) ;

			yield return null ;
		}

		// ==============================================
		// 最終地点へひょい！
		SetLookDirection( lastPoint ) ;
		PlayJumpMotionAsync( lastPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT ) ;

		yield return null ;
		// ==============================================
		// 画面外へ降りていく
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
	}

	/// <summary>
	/// 一団となってグルッと廻る(ペアで離れず動かすので注意！
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _GuestCircutAction()
	{
		// 最初の待機位置
		GiraffeEventReward.ActionParam	param		= m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.CIRCUIT ) ;
		// ジャンプ開始位置
		Vector3 startPoint	= TransformPoint( param.actionPointList[ 0 ] ) ;
		// ==============================================
		// 画面から降りてくる位置まですっ飛ばす
		GotoRunningLinerNoNormalize( startPoint ) ;

		yield return null ;
		// ==============================================
		// 指定回数ループ移動する
		int			maxCount		= Random.Range( (int)param.minActionTime , (int)param.maxActionTime ) ;
		int			nowCount		= 0 ;
		// The int Random.Range excludes its maximum. For example, with 2.0 and 5.0 there are 2 to
		// 4 laps, and when the two values are equal the count is that single value.
		while( nowCount < maxCount ) {
			nowCount ++ ;
			// Each lap passes through every point in the list, index 0 included, so the list needs
			// at least one point.
			for( int i = 0 ; i < param.actionPointList.Count ; i ++ ) {
				GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[ i ] ) ) ;
				yield return null ;
			}
		}

		// ==============================================
		// スタート地点へ戻る
		GotoRunningLinerNoNormalize( startPoint ) ;

		yield return null ;
		// ==============================================
		// 大きく空気を吸ってから
		PlayAnimeAsync( CharaAnime.FarmCare, 2 ) ;

		yield return null ;
		// ==============================================
		// 画面外へ降りていく
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
	}

	/// <summary>
	/// Waitアクション（事前に登場位置まですっ飛ぶ）
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _WaitAction()
	{
		// This walks to the entry point with GotoRunningLiner, loops the Wait clip, and pauses for
		// one second, or less if an abort is requested.
		GotoRunningLiner( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
		animeManager.PlayLoop( CharaAnime.Wait ) ;

		yield return null ;
		WaitForSecondWithRequestingAbort( 1.0f ) ;

		yield return null ;
	}

	/// <summary>
	/// The points are converted through the reward object, so m_Decoparts must already be set by
	/// the constructor.
	/// </summary>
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
		// The frame time is subtracted before the abort check. A duration of 1.0 at 60 frames per
		// second lasts about 60 frames, and a value of 0 or less returns without yielding.
		while( s > 0.0f ) {
			s	-= Time.deltaTime ;
			if( RequestingAbort() ) {
				yield break ;
			}
			yield return null ;
		}
	}

	private void CatVoice() {
		
		const int count = 80;
		const int interval = 20;
		
		// A roll from 0 to 79 splits at 20, 40 and 60 into 21, 20, 20 and 19 values, which select
		// voices 1 to 4. For example, a roll of 70 falls through to voice 4.
		int ran = Random.Range(0, count);
		
		int step = 0;
		
		// 1
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice1, -1);
			return;
		}
		
		// 2
		step += interval;
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice2, -1);
			return;
		}
		
		// 3
		step += interval;
		if( ran <= step + interval ) {
			EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice3, -1);
			return;
		}
		
		// 4
		EL_Singleton<SoundManager>.GetInstance().Play ( SoundManager.SE.CatVoice4, -1);
	}

}
