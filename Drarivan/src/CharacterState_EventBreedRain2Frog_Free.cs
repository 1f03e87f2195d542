/*
 * Plays a frog guest's free routine at a Rain2Frog event object through the DecopartsRoutine hook
 * of its base state. The character jumps to the object's wait point, starts the object and
 * performs at most four actions. The first is always a seven-second wait, and later ones are
 * chosen by the reward from the action before. Unless an abort was requested, a glad exit follows.
 * In every case the character then jumps back to the entry point and the object is reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedRain2Frog_Free : CharacterState_DecopartsBase
{
	Rain2FrogEventReward				m_deco				= null;
	Rain2FrogEventReward.ACTION_TYPE	m_PreActionType		= Rain2FrogEventReward.ACTION_TYPE.NONE;
	Rain2FrogEventReward.ACTION_TYPE	m_NowActionType		= Rain2FrogEventReward.ACTION_TYPE.NONE;
	bool								m_IsFirstAction		= true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CharacterState_EventBreedRain2Frog_Free(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base (chara, anime, CharacterState.EventBreedRain2Frog_Free)
	{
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
	}

	/// <summary>
	/// 配置転換でハテナブロックが移動中になったかチェック.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// ハテナブロック解除.
		if (m_deco != null) {
			m_deco.Finish();
		}

		// This method has no yield, so RestoreShadow and Finish run as soon as it is called; the
		// base enumerator is returned for the caller to run.
		return base.OnDecopartsMoving();
	}
	#endregion interrupts

	protected override IEnumerator DecopartsRoutine(System.Object param, bool resumed)
	{
		// Action state is reset here rather than in the constructor, so every run of the routine
		// starts with the wait.
		m_IsFirstAction			= true;
		m_PreActionType			= Rain2FrogEventReward.ACTION_TYPE.NONE;
		m_NowActionType			= Rain2FrogEventReward.ACTION_TYPE.NONE;
		m_deco					= decoparts.GetComponent<Rain2FrogEventReward>();

		SetLookDirection(m_deco.GetViewPoint());
		GotoJumpLinerNoNormalize( m_deco.GetWaitPoint(), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		SetLookDirection(m_deco.GetViewPoint());
		PlayLoop(CharaAnime.Wait);
		yield return null;
		
		m_deco.StartObject();
		int maxLoopIndex = 4; 
		// At most four passes, one WAIT and three chosen actions, ending early on an abort. A type
		// other than GLAD, DANCE or SING still uses up a pass.
		for(int nowLoopindex = 0; nowLoopindex <maxLoopIndex && !RequestingAbort(); nowLoopindex++){
			if (m_IsFirstAction) {
				m_PreActionType= Rain2FrogEventReward.ACTION_TYPE.WAIT;
				m_NowActionType= Rain2FrogEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction(), null);
				yield return null;
				m_IsFirstAction = false;
			
			} else {
				// The previous action is carried forward, so each choice follows the one before
				// it.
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
		
		// ループし終わったら見つめてお辞儀しながら退場.
		if (!RequestingAbort()) {
			RunAsyncAndBlockedResume(GladAndQuitRoutine(), null);	
			yield return null;
		}
		SetLookDirection(m_deco.GetEntryPoint());
		GotoJumpLinerNoNormalize( m_deco.GetEntryPoint(), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		m_deco.ResetObject();
		yield return null;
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
		// Integer range: 5 to 9 repeats.
		int cnt = Random.Range(5, 10);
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
		int cnt = Random.Range(5, 10);
		for(int i = 0; i < cnt; ++i)
		{
			// モーション
			if (Random.Range(0, 100) <= 50){
				PlayAnimeAsync(CharaAnime.Dance, 2);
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
		// Mirrors x when the object is turned: (2, 0, 1) becomes (-2, 0, 1).
		return (!m_deco.IsTurned()) ? p : new Vector3(p.x * -1, p.y, p.z);
	}
}
