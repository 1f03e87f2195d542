/*
 * Runs the working loop of the bird-area event. The constructor reads the manager's components
 * and, for reward states LEVEL1 to LEVEL3, registers two interrupts: one for routine completion
 * and one for decoparts movement. Routine starts the ambient effects and runs to the object, then
 * loops. The first pass only waits; each later pass picks an action from the reward component,
 * runs the matching guest coroutine and waits again. The interrupt handlers either glad-and-quit,
 * leave the state at LEVEL1, or reset and restart through EventBreedBirdArea_Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//  ぐる.
public class CharacterState_EventBreedBirdArea_Work : CharacterStateBase
{
	private BirdAreaEventReward m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;
	private BirdAreaEventReward.ACTION_TYPE m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	private BirdAreaEventReward.ACTION_TYPE m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	/// <summary>
	/// Stays true until the first pass of Routine has finished its opening wait, so that pass skips
	/// action selection.
	/// </summary>
	private bool m_IsFirstAction = true;
	
	public CharacterState_EventBreedBirdArea_Work( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, global::CharacterState.EventBreedBirdArea_Work, global::CharacterStateType.Work )
	{
		m_EventBreed = ( (GameObject)param ).GetComponent<EventBreedManager>();
		m_IsFirstAction = true;
		m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
		m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
		if ( m_EventBreed != null )
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<BirdAreaEventReward>();
		}
		// Interrupts are registered only for LEVEL1 through LEVEL3; in any other reward state,
		// neither handler below is wired up.
		BirdAreaEventUtil.STATE state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if (state == BirdAreaEventUtil.STATE.LEVEL1 || state == BirdAreaEventUtil.STATE.LEVEL2 || state == BirdAreaEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt( IsRoutineCompleted, OnRoutineCompleted );
			RegisterInterrupt( IsDecopartsMoving, OnDecopartsMoving );
		}
	}
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if ( m_Decoparts != null ) {
			m_Decoparts.Finish();
		}
	}

	private bool IsRoutineCompleted()
	{
		// Reports completion for every reward state except LEVEL2 and LEVEL3, so at LEVEL1 this
		// check returns true.
		BirdAreaEventUtil.STATE state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if ( state == BirdAreaEventUtil.STATE.LEVEL2 || state == BirdAreaEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}
	private IEnumerator OnRoutineCompleted()
	{
		// Restores the shadow and resets the reward objects before the base glad-and-quit
		// sequence.
		RestoreShadow();
		m_Decoparts.ObjectReset();
		RunAsyncAndBlockedResume( GladAndQuitRoutine() );
		yield return null;
	}

	//  置かれたデコパーツから通知をうける.
	private bool IsDecopartsMoving()
	{
		// Without an ObjectManager, movement is never reported; otherwise, any time the object is
		// not fixed counts as moving.
		if ( m_ObjManager == null ) {	return false;	}
		return !m_ObjManager.IsFixed();
	}
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		BirdAreaEventUtil.STATE state = BirdAreaEventUtil.GetBirdAreaRewardState();
		// At LEVEL1, the character is snapped to a normalized position, its last decoparts use
		// time is stamped, and the state is left.
		if (state == BirdAreaEventUtil.STATE.LEVEL1)
		{
			SetPosition( NormalizePosition( GetPosition() ) );
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
		}
		else
		{
			// At other levels, the objects are reset and the character idles at the entry point.
			// The state then goes through EventBreedBirdArea_Init, which returns here with the
			// same GameObject.
			m_Decoparts.ObjectReset();
			SetPosition( m_Decoparts.GetEntryPoint() );
			animeManager.PlayLoop( global::CharaAnime.Wait );
			yield return null;
			ChangeState( CharacterState.EventBreedBirdArea_Init, m_EventBreed.gameObject );
			yield return null;
		}
	}
	
	//  ぐる.
	public override IEnumerator Routine( object param, bool resumed )
	{
		// Ambient thicket, bird and peacock effects start once per Routine run, before the
		// character runs to the ObjectManager's position.
		m_Decoparts.ThicketsRandomFadeout();
		m_Decoparts.BirdsRandomPlay();
		m_Decoparts.PeacockRandomPlay();
		GotoRunning( m_Decoparts.GetObjectManager(), Vector3.zero, false );		yield return null;
		// The loop has no exit condition of its own.
		while ( true )
		{
			// GetNextAction always receives WAIT on later passes, because both fields are reset to
			// WAIT after every wait.
			if ( m_IsFirstAction ) 
			{
				m_PreActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction() );
				yield return null;
				m_IsFirstAction = false;
			}
			else 
			{
				m_PreActionType = m_NowActionType;
				m_NowActionType = m_Decoparts.GetNextAction( m_PreActionType );
				// Results outside the four guest actions match no case and fall through to the
				// wait.
				switch ( m_NowActionType ) 
				{
				case BirdAreaEventReward.ACTION_TYPE.LEFT_01:	RunAsyncAndBlockedResume( _GuestLeftAction() );		yield return null;	break;
				case BirdAreaEventReward.ACTION_TYPE.RIGHT_01:	RunAsyncAndBlockedResume( _GuestRightAction() );	yield return null;	break;
				case BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01:	RunAsyncAndBlockedResume( _GuestSongLeftAction() );		yield return null;	break;
				case BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01:	RunAsyncAndBlockedResume( _GuestSongRightAction() );	yield return null;	break;
				}
				m_PreActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction() );
				yield return null;
			}
		}
	}

	//  左側に歩いてくるお客さん.
	private IEnumerator _GuestLeftAction()
	{
		Debug.Log( "@@@ _GuestLeftAction" );
		BirdAreaEventReward.ActionParam param = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.LEFT_01 );
		// Entry and exit points are local to the reward object and converted to world space before
		// each walk.
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );		yield return null;
		// On arrival, the character faces Back if turned and BackRight otherwise;
		// _GuestRightAction swaps these.
		GotoRunningLiner( TransformPoint( param.exitPoint ), false, true );			yield return null;
		//  お客さん方向の指定.
		if ( m_Decoparts.IsTurned() )	{	character.Direction = global::Character.DIRECTION.Back;		}
		else							{	character.Direction = global::Character.DIRECTION.BackRight;	}
		yield return null;
		//  お客さんのアニメタイム.
		float time = Random.Range( param.minActionTime, param.maxActionTime );
		// Each frame of the random timer rolls 0–99: 0–10 plays GladMute2 with a voice, and the
		// rest play Wait. A final voice and GladMute2 follow, then the walk back to the entry
		// point.
		while ( time > 0.0f )
		{
			time -= Time.deltaTime;
			int rnd = Random.Range( 0, 100 );
			if ( rnd <= 10 )	{ CatVoice();	PlayAnimeAsync( global::CharaAnime.GladMute2 );			}
			else				{				PlayAnimeAsync( global::CharaAnime.Wait );				}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync( global::CharaAnime.GladMute2, 2 );		yield return null;
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );			yield return null;
	}
	//  右側に歩いてくるお客さん.
	private IEnumerator _GuestRightAction()
	{
		Debug.Log( "@@@ _GuestRightAction" );
		// Same sequence for RIGHT_01, with BackRight when turned.
		BirdAreaEventReward.ActionParam param = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.RIGHT_01 );
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );		yield return null;
		GotoRunningLiner( TransformPoint( param.exitPoint ), false, true );			yield return null;
		//  お客さん方向の指定.
		if ( m_Decoparts.IsTurned() )	{	character.Direction = global::Character.DIRECTION.BackRight;	}
		else							{	character.Direction = global::Character.DIRECTION.Back;		}
		yield return null;
		//  お客さんのアニメタイム.
		float time = Random.Range( param.minActionTime, param.maxActionTime );
		while ( time > 0.0f )
		{
			time -= Time.deltaTime;
			int rnd = Random.Range( 0, 100 );
			if ( rnd <= 10 )	{ CatVoice();			PlayAnimeAsync( global::CharaAnime.GladMute2 );			}
			else				{						PlayAnimeAsync( global::CharaAnime.Wait );				}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync( global::CharaAnime.GladMute2, 2 );		yield return null;
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );			yield return null;
	}

	//  群れてくるお客さん左側.
	private IEnumerator _GuestSongLeftAction()
	{
		Debug.Log( "@@@ _GuestSongLeftAction" );
		BirdAreaEventReward.ActionParam param = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01 );
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );		yield return null;
		GotoRunningLiner( TransformPoint( param.exitPoint ), false, true );			yield return null;
		//  お客さん方向の指定.
		if ( m_Decoparts.IsTurned() )	{	character.Direction = global::Character.DIRECTION.Back;		}
		else							{	character.Direction = global::Character.DIRECTION.BackRight;	}
		yield return null;
		//  お客さんのアニメタイム.
		float time = Random.Range( param.minActionTime, param.maxActionTime );
		while ( time > 0.0f )
		{
			time -= Time.deltaTime;
			int rnd = Random.Range( 0, 100 );
			// Rolls 11–20 add a Sing animation with a voice; 0–10 and 21–99 behave as in the plain
			// routines.
			if ( rnd <= 10 )	{ CatVoice();	PlayAnimeAsync( global::CharaAnime.GladMute2 );			}
			else if ( rnd <= 20 )	{ CatVoice();	PlayAnimeAsync( global::CharaAnime.Sing, 2 );			}
			else				{					PlayAnimeAsync( global::CharaAnime.Wait );				}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync( global::CharaAnime.GladMute2, 2 );		yield return null;
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );			yield return null;
	}
	//  群れてくるお客さん右側.
	private IEnumerator _GuestSongRightAction()
	{
		Debug.Log( "@@@ _GuestSongRightAction" );
		// SONG_RIGHT_01 counterpart of _GuestSongLeftAction, with the facing swapped.
		BirdAreaEventReward.ActionParam param = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01 );
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );		yield return null;
		GotoRunningLiner( TransformPoint( param.exitPoint ), false, true );			yield return null;
		//  お客さん方向の指定.
		if ( m_Decoparts.IsTurned() )	{	character.Direction = global::Character.DIRECTION.BackRight;	}
		else							{	character.Direction = global::Character.DIRECTION.Back;			}
		yield return null;
		//  お客さんのアニメタイム.
		float time = Random.Range( param.minActionTime, param.maxActionTime );
		while ( time > 0.0f )
		{
			time -= Time.deltaTime;
			int rnd = Random.Range( 0, 100 );
			if ( rnd <= 10 )	{ CatVoice();	PlayAnimeAsync( global::CharaAnime.GladMute2 );			}
			else if ( rnd <= 20 )	{ CatVoice();	PlayAnimeAsync( global::CharaAnime.Sing, 2 );			}
			else				{					PlayAnimeAsync( global::CharaAnime.Wait );				}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync( global::CharaAnime.GladMute2, 2 );		yield return null;
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );			yield return null;
	}

	//  アクションの待ち時間.
	private IEnumerator _WaitAction()
	{
		Debug.Log( "@@@ _WaitAction" );
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true );										yield return null;
		animeManager.PlayLoop( global::CharaAnime.Wait );													yield return null;
		// Idles 1.0 s here, about 60 frames at 60 fps, unless an abort ends the wait first.
		WaitForSecondWithRequestingAbort( 1.0f );															yield return null;
	}

	//  ローカルからワールド座標系に変換する関数.
	private Vector3 TransformPoint( Vector3 p )
	{
		return m_Decoparts.TransformPoint( p );
	}

	//  指定秒の間リクエスト受付可能状態にする関数.
	private void WaitForSecondWithRequestingAbort( float s )
	{
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort( s ) );
	}
	private IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
		while ( s > 0.0f )
		{
			s -= Time.deltaTime;
			// The abort check follows each subtraction, so a request ends the wait on that same
			// frame.
			if ( RequestingAbort() ) {	yield break;	}
			yield return null;
		}
	}

	private void CatVoice()
	{
		// The range 0–79 gives voice 4 about 24% (61–79), voices 3 and 2 25% each, and voice 1
		// about 26% (0–20).
		int idx = Random.Range (0, 80);
		if		(idx > 60)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		else if	(idx > 40)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		else if	(idx > 20)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		else				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
	}
}
