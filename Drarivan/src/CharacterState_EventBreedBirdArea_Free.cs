/*
 * Runs a bird-area event character loop on top of the decoparts base state. DecopartsRoutine reads
 * the EventBreedManager, ObjectManager and BirdAreaEventReward components from the placed
 * decoparts. It waits at the entry point, then repeatedly asks the reward component for the next
 * action, runs the matching guest coroutine and waits again. Each guest coroutine converts its
 * action's local entry and exit points to world space, walks in, faces a direction set by
 * IsTurned, plays random animations and cat voices for a random time, then walks back. When the
 * state finishes or the decoparts start moving, the shadow is restored and the reward component is
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//  む.
public class CharacterState_EventBreedBirdArea_Free : CharacterState_DecopartsBase
{
	/// <summary>
	/// Reward component that supplies the next action, action parameters, entry point,
	/// local-to-world conversion and Finish; it stays null until DecopartsRoutine runs, which is
	/// why both cleanup paths check it.
	/// </summary>
	private BirdAreaEventReward m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;
	/// <summary>
	/// Previous action handed to GetNextAction; inside the loop it is always WAIT, because both
	/// action fields are reset to WAIT before every wait.
	/// </summary>
	private BirdAreaEventReward.ACTION_TYPE m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	private BirdAreaEventReward.ACTION_TYPE m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	private bool m_IsWaitAction;

	public CharacterState_EventBreedBirdArea_Free( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.EventBreedBirdArea_Free )
	{
	}
	/// <summary>
	/// Base cleanup runs first, then the shadow is restored and the reward component is finished.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if ( m_Decoparts != null ) {
			m_Decoparts.Finish();
		}
	}
	/// <summary>
	/// Does the same cleanup as OnFinished, but the shadow and Finish come before the base moving
	/// handler.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if ( m_Decoparts != null ) {
			m_Decoparts.Finish();
		}
		return base.OnDecopartsMoving();
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The manager's GameObject must also carry the ObjectManager and BirdAreaEventReward
		// components.
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_IsWaitAction = false;
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<BirdAreaEventReward>();
		m_PreActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
		m_NowActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
		// The opening wait runs before any action is chosen, so the character starts at the entry
		// point.
		RunAsyncAndBlockedResume( _WaitAction() );
		yield return null;

		//  テストコード.
		int maxLoopIndex = 10;
		// The break fires once nowLoopindex exceeds maxLoopIndex: with 10, indexes 0 through 10
		// run, which is 11 rounds, unless an abort is requested sooner.
		int nowLoopindex = 0;
		while ( !RequestingAbort() )
		{
			//  テストコード.
			if ( maxLoopIndex < nowLoopindex ) {
				break;
			}

			m_PreActionType = m_NowActionType;
			// A result outside the four guest actions, such as WAIT, matches no case and goes
			// straight to the wait below.
			m_NowActionType = m_Decoparts.GetNextAction( m_PreActionType );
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

			nowLoopindex++;
		}
	}

	//  左側に歩いてくるお客さん.
	private IEnumerator _GuestLeftAction()
	{
		Debug.Log( "@@@ _GuestLeftAction" );
		BirdAreaEventReward.ActionParam param = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.LEFT_01 );
		// Both points are local to the reward object and are converted to world space before each
		// walk.
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );		yield return null;
		// After reaching the exit point, the character faces Back when the area is turned and
		// BackRight otherwise; the right-side routines swap these.
		GotoRunningLiner( TransformPoint( param.exitPoint ), false, true );			yield return null;
		//  お客さん方向の指定.
		if ( m_Decoparts.IsTurned() )	{	character.Direction = global::Character.DIRECTION.Back;		}
		else							{	character.Direction = global::Character.DIRECTION.BackRight;	}
		yield return null;
		//  お客さんのアニメタイム.
		float time = Random.Range( param.minActionTime, param.maxActionTime );
		// time is a random float between minActionTime and maxActionTime, both inclusive, and
		// drops by the frame time. Each frame rolls 0–99: 0–10 (11 values, about 11%) plays
		// GladMute2 with a voice, and any other roll plays Wait.
		while ( time > 0.0f )
		{
			time -= Time.deltaTime;
			int rnd = Random.Range( 0, 100 );
			if ( rnd <= 10 )	{ CatVoice ();	PlayAnimeAsync( global::CharaAnime.GladMute2 );			}
			else				{				PlayAnimeAsync( global::CharaAnime.Wait );				}
			yield return null;
		}
		// After the timer, a final voice and GladMute2 with argument 2 play, then the character
		// walks back to the entry point.
		CatVoice ();
		PlayAnimeAsync( global::CharaAnime.GladMute2, 2 );		yield return null;
		GotoRunningLiner( TransformPoint( param.entryPoint ), false, true );			yield return null;
	}
	//  右側に歩いてくるお客さん.
	private IEnumerator _GuestRightAction()
	{
		// Same sequence as _GuestLeftAction for RIGHT_01, except that a turned area gives
		// BackRight.
		Debug.Log( "@@@ _GuestRightAction" );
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
			// Adds a singing branch: rolls 11–20 (10 values, 10%) play Sing with a voice, while
			// 0–10 still play GladMute2 and 21–99 play Wait.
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
		// Counterpart of _GuestSongLeftAction for SONG_RIGHT_01, with the facing swapped.
		Debug.Log( "@@@ _GuestSongRightAction" );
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
		// The entry point is passed without TransformPoint. After that, Wait loops and the
		// character idles for 0.5 s.
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true );										yield return null;
		animeManager.PlayLoop( global::CharaAnime.Wait );													yield return null;
		WaitForSecondWithRequestingAbort( 0.5f );															yield return null;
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
		// Counts s down by the frame time, so 0.5 s at 60 fps takes about 30 frames. Abort is
		// checked after each subtraction and ends the wait on that frame.
		while ( s > 0.0f )
		{
			s -= Time.deltaTime;
			if ( RequestingAbort() ) {	yield break;	}
			yield return null;
		}
	}

	private void CatVoice()
	{
		// The integer range is 0–79: 61–79 (19 values) give voice 4, 41–60 and 21–40 (20 each)
		// give voices 3 and 2, and 0–20 (21 values) give voice 1.
		int idx = Random.Range (0, 80);
		if		(idx > 60)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		else if	(idx > 40)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		else if	(idx > 20)	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		else				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
	}
}
