/*
 * Runs a frog guest's working routine at a Rain2Frog event object. The character runs to the
 * object and its entry point, jumps to the wait point and starts the object. It then loops
 * forever: a seven-second wait first, then actions chosen by the reward. Only in the LEVEL1,
 * LEVEL2 and LEVEL3 reward states do interrupts exist. They end the routine with a glad exit, send
 * the character back to the Init state, or quit. Coroutines in a list are stopped on the reward
 * object when the state finishes or the routine completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedRain2Frog_Work : CharacterStateBase
{
	Rain2FrogEventReward						m_deco							= null;
	ObjectManager								m_objManager					= null;
	/// <summary>
	/// These coroutines are stopped through the reward object, and the list is cleared afterwards
	/// so a later stop pass finds nothing left.
	/// </summary>
	List<IEnumerator>							m_AlpacaWalkRoutines			= new List<IEnumerator>();
	Rain2FrogEventReward.ACTION_TYPE			m_PreActionType					= Rain2FrogEventReward.ACTION_TYPE.NONE;
	Rain2FrogEventReward.ACTION_TYPE			m_NowActionType					= Rain2FrogEventReward.ACTION_TYPE.NONE;
	bool										m_IsFirstAction					= true;
/// <summary>
/// コンストラクタ.
/// </summary>
public CharacterState_EventBreedRain2Frog_Work(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedRain2Frog_Work, CharacterStateType.Work) 
{
	m_deco					= ((GameObject)param).GetComponent<Rain2FrogEventReward>();
	// May be null, in which case IsDecopartsMoving reports the object as fixed.
	m_objManager			= m_deco.GetComponent<ObjectManager>();

	m_IsFirstAction			= true;
	m_PreActionType			= Rain2FrogEventReward.ACTION_TYPE.NONE;
	m_NowActionType			= Rain2FrogEventReward.ACTION_TYPE.NONE;

	Rain2FrogEventUtil.STATE ras = Rain2FrogEventUtil.GetRewardState(); 
	if((ras == Rain2FrogEventUtil.STATE.LEVEL1)||
	   (ras == Rain2FrogEventUtil.STATE.LEVEL2)||
	   (ras == Rain2FrogEventUtil.STATE.LEVEL3)) {
		// オブジェクトが破壊された
		RegisterInterrupt(IsRoutineCompleted , OnRoutineCompleted);
		
		// オブジェクトが移動中
		RegisterInterrupt(IsDecopartsMoving , OnDecopartsMoving);
	}
}
	private static float MIN_WAIT_TIME = 1;
	private static float MAX_WAIT_TIME = 2;
	private static float MIN_SIT_TIME = 5;
	private static float MAX_SIT_TIME = 10;
	
	private static int MIN_WALK_COUNT = 5;
	private static int MAX_WALK_COUNT = 20;
	
	private static float SIT_PERCENT = 0.1f;
	private static float WAIT_PERCENT = 0.8f;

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
		if (m_deco != null) {
			m_deco.Finish();
		}

		// alpacaの動きも停止.
		for (int ai = 0; ai < m_AlpacaWalkRoutines.Count; ai++) {
			m_deco.StopCoroutine(m_AlpacaWalkRoutines[ai]);	// RoutineをstopCoroutineで止められる理由が分からないけど、止める。
		}
		m_AlpacaWalkRoutines.Clear();
	}
	
		/// <summary>
	/// クエスト達成により、ハテナブロックが壊れるのかチェック.
	/// </summary>
	private bool IsRoutineCompleted()
	{
		// True for every state but LEVEL2 and LEVEL3, LEVEL1 included.
		Rain2FrogEventUtil.STATE ras = Rain2FrogEventUtil.GetRewardState(); 
		if( (ras == Rain2FrogEventUtil.STATE.LEVEL2)||
		    (ras == Rain2FrogEventUtil.STATE.LEVEL3)) {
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
		
		m_deco.ResetObject();
		SetPosition( m_deco.GetEntryPoint() );
		// Runs as a coroutine on the reward object, stopping the listed routines and clearing the
		// list.
		m_deco.StartCoroutine(_AnimalToNoneWork());

		RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);
		yield return null;
	}
	
	/// <summary>
	/// 配置転換でハテナブロックが移動中になったかチェック.
	/// </summary>
	private bool IsDecopartsMoving()
	{
		if (m_objManager == null) {
			return false;
		}
		return !m_objManager.IsFixed();
	}
	
	/// <summary>
	/// 配置転換に掴まれました.
	/// 入り口まで戻ります.
	/// </summary>
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		Rain2FrogEventUtil.STATE ras = Rain2FrogEventUtil.GetRewardState();
		// LEVEL1 only snaps to a normalized position, records the time and quits; other states
		// reset the object and restart from Init facing LEFT_DOWN.
		if (ras == Rain2FrogEventUtil.STATE.LEVEL1) {
			// ブロックが回復してから特に設定なし
			SetPosition( CharacterStateBase.NormalizePosition( GetPosition()) );
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}

		m_deco.ResetObject();
		SetPosition( m_deco.GetEntryPoint() );
		SetLookDirection(m_deco.LEFT_DOWN);
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		
		ChangeState( CharacterState.EventBreedRain2Frog_Init, m_deco.gameObject );
		yield return null;
	}
	#endregion interrupts

	/// <summary>
	/// 仕事用アルパカ
	/// </summary>
	private IEnumerator _AnimalToWork()
	{
		// alpaca の動きを止める
		for (int ai = 0; ai < m_AlpacaWalkRoutines.Count; ai++) {
			m_deco.StopCoroutine(m_AlpacaWalkRoutines[ai]);	// RoutineをstopCoroutineで止められる理由が分からないけど、止める。
		}
		m_AlpacaWalkRoutines.Clear();
		yield break;
	}

	/// <summary>
	/// miniMachine用アルパカ
	/// </summary>
	private IEnumerator _AnimalToNoneWork()
	{
		// 小屋からneobeeのalpacaRoutineを止める
		for (int ai = 0; ai < m_AlpacaWalkRoutines.Count; ai++) {
			m_deco.StopCoroutine(m_AlpacaWalkRoutines[ai]);	// RoutineをstopCoroutineで止められる理由が分からないけど、止める。
		}
		m_AlpacaWalkRoutines.Clear();
		yield break;
	}
	
	/// <summary>
	/// メインルーチン.
	/// </summary>
	public override IEnumerator Routine(object param, bool resumed)
	{
		// Runs to the object first, then in a straight line to its entry point before the jump
		// inside.
		GotoRunning( m_deco.GetObjectManager(), Vector3.zero, false);
		yield return null;
		
		GotoRunningLinerNoNormalize( m_deco.GetEntryPoint() , true);
		yield return null;

		// 入り口に入り、仕事開始
		SetLookDirection(m_deco.GetViewPoint());
		GotoJumpLinerNoNormalize( m_deco.GetWaitPoint(), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		SetLookDirection(m_deco.GetViewPoint());
		PlayLoop(CharaAnime.Wait);
		yield return null;

		m_deco.StartObject();
		while(true){
			if (m_IsFirstAction) {
				m_PreActionType= Rain2FrogEventReward.ACTION_TYPE.WAIT;
				m_NowActionType= Rain2FrogEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction(), null);
				yield return null;
				m_IsFirstAction = false;
			
			} else {
				// Choices chain from the previous action. A type outside GLAD, DANCE and SING runs
				// nothing, and the next choice comes on the following frame.
				m_PreActionType	= m_NowActionType;
				m_NowActionType	= m_deco.GetNextAction(m_PreActionType);

				switch(m_NowActionType) {
					case Rain2FrogEventReward.ACTION_TYPE.GLAD:
						RunAsyncAndBlockedResume( _GladAction(), null);
						break;
						
					case Rain2FrogEventReward.ACTION_TYPE.DANCE:
						RunAsyncAndBlockedResume( _DanceAction(), null);
						break;
						
					case Rain2FrogEventReward.ACTION_TYPE.SING:
						RunAsyncAndBlockedResume( _SingAction(), null);
						break;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// ゲスト用、WAITの行動.
	/// </summary>
	IEnumerator _WaitAction()
	{
		PlayLoop(CharaAnime.Wait);
		// 最低限の待ち時間待機
		WaitForSecondWithRequestingAbort(7);
		yield return null;
	}

	/// <summary>
	/// ゲスト用、GLADの行動.
	/// </summary>
	IEnumerator _GladAction()
	{
		// Integer range gives 3 or 4 repeats, fewer than the free state's 5 to 9.
		int cnt = Random.Range(3, 5);
		for(int i = 0; i < cnt; ++i)
		{
			// モーション
			PlayAnimeAsync(CharaAnime.GladMute2, 2);
			yield return null;
			
			// 笑顔IDLEモーション
			PlayLoop( CharaAnime.Wait);
			
			// 最低限の待ち時間待機
			WaitForSecondWithRequestingAbort( 1.5f );
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// ゲスト用、DANCEの行動.
	/// </summary>
	IEnumerator _DanceAction()
	{
		int cnt = Random.Range(3, 5);
		for(int i = 0; i < cnt; ++i)
		{
			// モーション
			if (Random.Range(0, 100) <= 50){
				PlayAnimeAsync(CharaAnime.Dance, 2);
				yield return null;
				
				character.FlipLR();
				PlayAnimeAsync(CharaAnime.Dance, 2);
				yield return null;
				
				character.FlipLR();
			}else{
				PlayAnimeAsync(CharaAnime.HipDance, 2);
			}
			
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// ゲスト用、SINGの行動.
	/// </summary>
	IEnumerator _SingAction()
	{
		PlayLoop(CharaAnime.Sing);
		WaitForSecondWithRequestingAbort( Random.Range(10.0f, 20.0f));
		yield return null;
	}
	
	/// <summary>
	/// 向きに応じてX座標を反転します。
	/// </summary>
	Vector3 TurnPosition(Vector3 p) 
	{
		// Mirrors x when turned: (2, 0, 1) becomes (-2, 0, 1).
		return (!m_deco.IsTurned()) ? p : new Vector3(p.x * -1, p.y, p.z);
	}

	/// <summary>
	/// ローカル座標からグローバル座標に変換します。
	/// </summary>
	Vector3 TransformPoint(Vector3 p) 
	{
		return m_deco.TransformPoint(p);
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
		// Counts down by frame time; zero or less ends at once without yielding, and so does an
		// abort request.
		while (s > 0.0f) {
			s -= Time.deltaTime;
			if (RequestingAbort()) {
				yield break;
			}
			yield return null;
		}
	}
}
