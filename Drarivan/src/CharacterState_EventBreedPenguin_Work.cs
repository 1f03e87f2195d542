/*
 * Drives a character through an endless routine at a penguin event object. It runs to the object,
 * waits at its entry point, then keeps alternating a chosen PUSH or JUMP performance with a short
 * wait. The PenguinEventReward on the object supplies the action choices, the local waypoints and
 * the penguin sprite poses, and its ObjectManager reports whether the object is being moved. Only
 * in the LEVEL1, LEVEL2 and LEVEL3 reward states do two interrupts exist: one ends with a glad
 * exit, and the other sends the character back to the Init state or quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedPenguin_Work	: CharacterStateBase
{
	PenguinEventReward					m_Decoparts					= null;
	EventBreedManager					m_EventBreed				= null;
	ObjectManager						m_ObjManager				= null;
	/// <summary>
	/// After the first pass, both action types are reset to WAIT after every performance, so
	/// GetNextAction is always asked with WAIT as the previous action.
	/// </summary>
	PenguinEventReward.ACTION_TYPE		m_PreActionType				= PenguinEventReward.ACTION_TYPE.NONE;
	PenguinEventReward.ACTION_TYPE		m_NowActionType				= PenguinEventReward.ACTION_TYPE.NONE;
	bool								m_IsFirstAction				= true;


/// <summary>
/// コンストラクタ.
/// </summary>
public CharacterState_EventBreedPenguin_Work(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
    : base (chara, anime, CharacterState.EventBreedPenguin_Work, CharacterStateType.Work)
{
	// param must be a GameObject, or the cast throws; the object manager and reward are read from
	// that same object.
	m_EventBreed			= ((GameObject)param).GetComponent<EventBreedManager>();

	m_IsFirstAction			= true;
	m_PreActionType			= PenguinEventReward.ACTION_TYPE.NONE;
	m_NowActionType			= PenguinEventReward.ACTION_TYPE.NONE;

	if (m_EventBreed != null) {
		m_ObjManager		= m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts			= m_EventBreed.GetComponent<PenguinEventReward>();
	}

	// In any other reward state no interrupts are registered here.
	PenguinEventUtil.STATE ras = PenguinEventUtil.GetRewardState(); 
	if((ras == PenguinEventUtil.STATE.LEVEL1)||
	   (ras == PenguinEventUtil.STATE.LEVEL2)||
	   (ras == PenguinEventUtil.STATE.LEVEL3)) {
		// オブジェクトが破壊された
		RegisterInterrupt(IsRoutineCompleted , OnRoutineCompleted);
		
		// オブジェクトが移動中
		RegisterInterrupt(IsDecopartsMoving , OnDecopartsMoving);
	}
}

	#region interrupts
	/// <summary>
	/// ハテナブロック終了時.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		// 影を戻す.
		RestoreShadow();
		
		// ハテナブロック解除.
		if (m_Decoparts != null) {
			m_Decoparts.Finish();
		}
	}
	
	/// <summary>
	/// クエスト達成により、ハテナブロックが壊れるのかチェック.
	/// </summary>
	private bool IsRoutineCompleted()
	{
		// True for every state except LEVEL2 and LEVEL3; LEVEL1, for example, gives true and leads
		// to OnRoutineCompleted.
		PenguinEventUtil.STATE ras = PenguinEventUtil.GetRewardState(); 
		if( (ras == PenguinEventUtil.STATE.LEVEL2)||
		    (ras == PenguinEventUtil.STATE.LEVEL3)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// クエスト達成により、ハテナブロックを破壊したのでベストの状態に戻る.
	/// </summary>
	private IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		
		m_Decoparts.ObjectReset();
		SetPosition( m_Decoparts.GetEntryPoint() );

		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null;
	}
	
	/// <summary>
	/// 配置転換でハテナブロックが移動中になったかチェック.
	/// </summary>
	private bool IsDecopartsMoving()
	{
		// With no ObjectManager the object counts as fixed, so this interrupt never fires.
		if (m_ObjManager == null) {
			return false;
		}
		return !m_ObjManager.IsFixed();
	}
	
	/// <summary>
	/// 配置転換に掴まれました.
	/// 入り口まで戻ります.
	/// </summary>
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		PenguinEventUtil.STATE ras = PenguinEventUtil.GetRewardState();
		// In LEVEL1 the character only snaps to a normalized spot, records the time and quits;
		// LEVEL2 and LEVEL3 reset the object and restart from Init.
		if (ras == PenguinEventUtil.STATE.LEVEL1) {
			// ブロックが回復してから特に設定なし
			SetPosition( CharacterStateBase.NormalizePosition( GetPosition()) );
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}

		m_Decoparts.ObjectReset();
		SetPosition( m_Decoparts.GetEntryPoint() );
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		ChangeState( CharacterState.EventBreedPenguin_Init, m_EventBreed.gameObject );
		yield return null;
	}
	#endregion interrupts

	/// <summary>
	/// メインルーチン.
	/// </summary>
	public override IEnumerator Routine(object param, bool resumed)
	{
		// Each queued call is followed by a yield so it can run before the next step.
		m_Decoparts.PenguinSpriteWorkShow();
		GotoRunning( m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;

		while(true){

			// The first pass only waits. Later passes run PUSH or JUMP and then always wait; any
			// other type skips straight to the wait.
			if (m_IsFirstAction) {
				m_PreActionType= PenguinEventReward.ACTION_TYPE.WAIT;
				m_NowActionType= PenguinEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction(), null);
				yield return null;
				m_IsFirstAction = false;
			
			} else {
				m_PreActionType	= m_NowActionType;
				m_NowActionType	= m_Decoparts.GetNextAction(m_PreActionType);

				switch(m_NowActionType) {
				case PenguinEventReward.ACTION_TYPE.PUSH:
					RunAsyncAndBlockedResume( _GuestPushAction(), null);
					break;
					
				case PenguinEventReward.ACTION_TYPE.JUMP:
					RunAsyncAndBlockedResume( _GuestJumpAction(), null);
					break;
				}
				yield return null;
				
				m_PreActionType	= PenguinEventReward.ACTION_TYPE.WAIT;
				m_NowActionType	= PenguinEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction(), null);
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// ゲスト用、PUSHの行動.
	/// </summary>
	private IEnumerator _GuestPushAction()
	{
		PenguinEventReward.ActionParam actionParamWk = m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.PUSH);
		// Waypoints are local to the object and are converted to world space, then visited in list
		// order.
		for (int i = 0; i < actionParamWk.actionPointList.Count; i++) {
			GotoRunningLinerNoNormalize( TransformPoint( actionParamWk.actionPointList[i] ) , false);
			yield return null;
		}

		SetLookDirection(m_Decoparts.RIGHT_DOWN);
		WaitAsync(1.0f, true);
		yield return null;

		// ペンギンがPushを始めるポジションを取る
		m_Decoparts.PenguinPosGoPush();
		WaitAsync(1.0f, true);
		yield return null;

		// The float range can return its max, and the loop runs while count is below it: 2.3 gives
		// counts 0, 1 and 2, which is three passes.
		float maxcount = Random.Range(actionParamWk.minActionTime, actionParamWk.maxActionTime);
		for(int count = 0; count < maxcount; count++) {
			// In half the passes the penguin is pushed twice, each with a HipDance of
			// m_HipDanceTime; in the rest the character sings once facing RIGHT_DOWN.
			if (Random.value < 0.5f) {
				SetLookDirection(m_Decoparts.LEFT_DOWN);
				m_Decoparts.PenguinPosPush();
				PlayAnimeAndWaitTime( CharaAnime.HipDance, m_Decoparts.m_HipDanceTime, true);
				yield return null;
				m_Decoparts.PenguinPosPush();
				PlayAnimeAndWaitTime( CharaAnime.HipDance, m_Decoparts.m_HipDanceTime, true);
				yield return null;
			
			} else {
				SetLookDirection(m_Decoparts.RIGHT_DOWN);
				PlayAnimeAsync(CharaAnime.Sing, false);
				yield return null;
			}
		}

		m_Decoparts.PenguinPosBackPush();
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false);
		yield return null;
	}

	/// <summary>
	/// ゲスト用、JUMPの行動.
	/// </summary>
	private IEnumerator _GuestJumpAction()
	{
		PenguinEventReward.ActionParam actionParamWk = m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.JUMP);
		// Outbound waypoints are kept so they can be walked back last-first after the jumps.
		List<Vector3> revers = new List<Vector3>();
		for (int i = 0; i < actionParamWk.actionPointList.Count; i++) {
			revers.Add(actionParamWk.actionPointList[i]);
			GotoRunningLinerNoNormalize(TransformPoint( actionParamWk.actionPointList[i] ) , false);
			yield return null;
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		float maxcount = Random.Range(actionParamWk.minActionTime, actionParamWk.maxActionTime);
		for(int count = 0; count < maxcount; count++) {
			m_Decoparts.PenguinRandomJump();
			// Integer Random.Range excludes its max, so this passes 1 or 2.
			PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 3), false);
			yield return null;
			WaitAsync(Random.Range(0.5f, 1.0f), true);
			yield return null;
		}
		revers.Reverse();

		for (int i = 0; i < revers.Count; i++) {
			GotoRunningLinerNoNormalize(TransformPoint( revers[i] ) , false);
			yield return null;
		}

		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false);
		yield return null;
	}

	/// <summary>
	/// ゲスト用、WAITの行動.
	/// </summary>
	private IEnumerator _WaitAction()
	{
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true);	// ループさせないとオブジェクトの所まで行かない
		yield return null;

		// 待機.
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		WaitForSecondWithRequestingAbort(1f);
		yield return null;
	}

	/// <summary>
	/// ローカル座標からグローバル座標に変換します。
	/// </summary>
	Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	/// <summary>
	/// 時間経過または中断待ち.
	/// </summary>
	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s), null);
	}

	/// <summary>
	/// 時間経過または中断待ち.
	/// </summary>
	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts down by frame time: s = 1 at 60 fps takes about 60 frames. Zero or less ends
		// without yielding, and an abort request ends it at once.
		while (s > 0.0f) {
			s -= Time.deltaTime;
			if (RequestingAbort()) {
				yield break;
			}
			yield return null;
		}
	}
}
