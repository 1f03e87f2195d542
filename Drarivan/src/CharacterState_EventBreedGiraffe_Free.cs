/*
 * Drives the giraffe reward character when it is placed freely, rather than through the event
 * placement. DecopartsRoutine reads the EventBreedManager, ObjectManager and GiraffeEventReward
 * components from the decoparts object and starts the giraffe's body, head and tail animations. It
 * then runs the character to the object, waits once, and plays up to ten rounds of one action
 * followed by a wait. Each action coroutine converts the point list from its ActionParam with
 * TransformPoint and walks, jumps or animates through those points. OnFinished and
 * OnDecopartsMoving read the m_Decoparts field that DecopartsRoutine fills in, so both check it
 * for null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using STATE = CharacterState;

/// <summary>
/// キリンマスコットアクションクラス（イベント配置限定）
/// </summary>
public class CharacterState_EventBreedGiraffe_Free : CharacterState_DecopartsBase
{
	// ----------------------------------------
	// ### メンバ変数 ###
	// ----------------------------------------

	private GiraffeEventReward			m_Decoparts						= null;
	private EventBreedManager			m_EventBreed					= null;
	private ObjectManager				m_ObjManager					= null;
	private bool						m_IsWaitAction					= false;
	/// <summary>
	/// Both fields are WAIT every time the round loop starts, because WAIT is set before the loop
	/// and again at the end of each round. As a result, GetNextAction always receives WAIT as the
	/// previous action.
	/// </summary>
	private GiraffeEventReward.ACTION_TYPE			m_PreActionType	= GiraffeEventReward.ACTION_TYPE.NONE;
	private GiraffeEventReward.ACTION_TYPE			m_NowActionType	= GiraffeEventReward.ACTION_TYPE.NONE;

	// ----------------------------------------
	// ### メソッド ###
	// ----------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_EventBreedGiraffe_Free( Character chara , CharacterAnimeManager anime , object param , bool resume ) : base( chara , anime , STATE.EventBreedGiraffe_Free )
	{
	}

	/// <summary>
	/// 終了時に呼び出されるメソッド
	/// (DecopartsMoving以外の方法での終了を検知してデコパーツ終了処理を行う)
	/// </summary>
	public override void OnFinished()
	{
		// The base class is called before the giraffe cleanup runs. m_Decoparts is only assigned
		// inside DecopartsRoutine, so it is still null if the state ends before that routine runs,
		// and the null check then skips Finish.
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

		// This method contains no yield, so RestoreShadow and Finish run as soon as it is called.
		// They run before the caller starts stepping through the enumerator that the base class
		// returns.
		return base.OnDecopartsMoving() ;
	}

	/// <summary>
	/// The decoparts object must carry an EventBreedManager, and that same object must carry an
	/// ObjectManager and a GiraffeEventReward. If there is no EventBreedManager, the GetComponent
	/// call on the next line dereferences null.
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param_ , bool resumed )
	{
		// ==============================================
		// 変数宣言
		m_EventBreed		= decoparts.GetComponent<EventBreedManager>() ;
		m_IsWaitAction		= false ;
		m_ObjManager		= m_EventBreed.GetComponent<ObjectManager>() ;
		m_Decoparts			= m_EventBreed.GetComponent<GiraffeEventReward>() ;
		// ==============================================

		// パーツを動かして設定する
		m_Decoparts.GiraffeBodyPlay() ;
		m_Decoparts.GiraffeHeadPlay() ;
		m_Decoparts.GiraffeTailPlay() ;

		GotoRunning( m_Decoparts.GetObjectManager() , Vector3.zero ) ;

		yield return null ;


		// ==============================================
		// WAIT状態で待機する
		m_PreActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
		m_NowActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
		// This opening wait sends the character to the entry point before the first round begins,
		// and it leaves m_NowActionType set to WAIT.
		RunAsyncAndBlockedResume( _WaitAction() ) ;

		yield return null ;
		// ==============================================


		// ==============================================
		// 一定時間動作を繰り返す
		// ==============================================
		int		maxLoopIndex	= 10 ;
		int		nowLoopindex	= 0 ;
		// The post-increment compares 0 through 9 against 10, so at most ten rounds run.
		// RequestingAbort is only checked here, between rounds.
		while( RequestingAbort() == false && nowLoopindex ++ < maxLoopIndex ) {
			// ==============================================
			// 行動のパターンを作る
			m_PreActionType		= m_NowActionType ;
			// The next action is chosen from the previous one, and the previous one is always WAIT
			// at this point.
			m_NowActionType		= m_Decoparts.GetNextAction( m_PreActionType ) ;
			// The switch has no default branch. If GetNextAction returns WAIT, NONE or any other
			// value, the round plays only the wait that follows.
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
			// WAIT状態で待機する
			m_PreActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
			m_NowActionType		= GiraffeEventReward.ACTION_TYPE.WAIT ;
			RunAsyncAndBlockedResume( _WaitAction() ) ;

			yield return null ;

			// ==============================================
		}
		// ==============================================

	}


	/// <summary>
	/// ライダー君と乗って座るアクション
	/// </summary>
	/// <returns>The call back.</returns>
	IEnumerator _GuestRideAction()
	{
		// 最初の待機位置
		GiraffeEventReward.ActionParam	param			= m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.RIDE ) ;
		// RIDE needs at least three points: index 0 is the start, 1 is the landing spot and 2 is
		// the sitting spot. basePoint is the reward's own origin converted to world space, and the
		// character faces it while it waits.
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
		// The two half-second pauses use WaitForSecond, which is not the abortable helper defined
		// in this class. Between them, the character turns to face basePoint.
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
		// The float overload of Random.Range can return any value from minActionTime to
		// maxActionTime inclusive. For example, with 3 and 6 the character sits for 3 to 6
		// seconds, unless an abort request ends the wait early.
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
		// SING needs at least one point in actionPointList, and the character sings at index 0.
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
		// nowTime adds up clip lengths, not elapsed time. For example, with endTime 5 and a Sing
		// clip of 2 seconds, nowTime goes 0, 2, 4, 6, so the clip and a voice play three times. If
		// endTime is 0, nothing is sung.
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
		// SetFront is called between turning toward landingPoint and the second jump.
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
		// Random.Range(0, 2) returns 0 or 1. A result of 1 picks Treeup and 0 picks Treedown, so
		// each has an even chance. The chosen clip is then used for the whole loop.
		CharaAnime	targetAnime	= Random.Range( 0 , 2 ) != 0 ? CharaAnime.Treeup : CharaAnime.Treedown ;
		// This loop sums clip lengths the same way the SING loop does, so the clip plays
		// ceil(endTime / clip length) times, or zero times when endTime is 0.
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
		// The int overload of Random.Range excludes its upper bound. For example, with 2.0 and 5.0
		// the values are truncated to 2 and 5, so the character runs 2, 3 or 4 laps.
		while( nowCount < maxCount ) {
			nowCount ++ ;
			// Each lap visits every point in the list in order, including index 0, so CIRCUIT
			// needs at least one point. After the last lap, the character returns to startPoint
			// before playing FarmCare twice.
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
		// This uses GotoRunningLiner, not the NoNormalize variant that the actions use. The Wait
		// clip then loops for one second, and that wait ends early if an abort is requested.
		GotoRunningLiner( m_Decoparts.GetEntryPoint() ) ;

		yield return null ;
		animeManager.PlayLoop( CharaAnime.Wait ) ;

		yield return null ;
		WaitForSecondWithRequestingAbort( 1.0f ) ;

		yield return null ;
	}

	/// <summary>
	/// This converts the ActionParam points through the reward object, so it can only be used after
	/// DecopartsRoutine has set m_Decoparts.
	/// </summary>
	Vector3 TransformPoint( Vector3 p )
	{
		return m_Decoparts.TransformPoint( p ) ;
	}

	void WaitForSecondWithRequestingAbort( float s )
	{
		// The helper hands the abortable countdown to RunAsyncAndBlockedResume and returns
		// straight away.
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort(s) ) ;
	}

	IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
		// The countdown subtracts the frame time and then checks for an abort. For example, s =
		// 1.0 at 60 frames per second lasts about 60 frames. A value of 0 or less ends the
		// countdown without yielding.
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
		
		// The int overload of Random.Range returns 0 to 79. The thresholds 20, 40 and 60 split
		// this range into 21, 20, 20 and 19 values, which map to voices 1, 2, 3 and 4. For
		// example, a roll of 45 fails the first two checks and plays voice 3.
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
