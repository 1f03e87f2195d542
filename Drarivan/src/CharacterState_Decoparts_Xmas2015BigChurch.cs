using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 大聖堂に合唱しに来るキャラクター
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurch : CharacterState_DecopartsBase
{
	/// <summary>
	/// The param and resume arguments are not used here; the routine parameters arrive later, in
	/// DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_Xmas2015BigChurch(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015BigChurch)
	{
	}

	// ========================================================================
	// Common
	// ========================================================================
	private Xmas2015BigChurch m_Decoparts;
	/// <summary>
	/// Supplies the landing, action, reverse and exit points, plus the slot Index that this
	/// character fills.
	/// </summary>
	private Xmas2015BigChurch.RoutineParam m_RoutineParam;
	/// <summary>
	/// Selects the branch in the DecopartsRoutine switch. Each step method sets the next value, and
	/// most of them also copy it to m_Decoparts.BaseState.
	/// </summary>
	public Xmas2015BigChurch.MoveState m_NowState;
	/// <summary>
	/// Copied from the routine param so that the partner can read it through _GetPartnerActionType.
	/// </summary>
	public Xmas2015BigChurch.ActionType m_ActionType;

	public bool m_Exit = false;
	public bool m_GoReversePath = false;	// 逆方向ルートを辿る
	public bool m_ReverseSuccess = false;	// 配置成功後逆方向ルートを辿る

	/// <summary>
	/// This is the slot index taken from getCatIndex and written into m_RoutineParam.Index. It is
	/// handed back through SetNotUsingIndex when the state finishes.
	/// </summary>
	private int catIndex = 0;
	/// <summary>
	/// Set only after the piano loop ends. _Finish reads it to pick the glad ending or the angry
	/// ending.
	/// </summary>
	private bool success = false;
	private bool farmCare = false;
	private bool first = false;

	/// <summary>
	/// This tears down a performance that has ended. It restores the shadow and rotation, then
	/// releases this character, finishes the param, frees the slot and resets the shared params.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		SetRotate( 0f );
		animeManager.SetActiveShadow( true );

		// The fields stay null if the state ends before DecopartsRoutine has assigned them, so
		// teardown is skipped in that case.
		if ( m_Decoparts != null && m_RoutineParam != null )
		{
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.Finish( m_RoutineParam );
			m_Decoparts.SetNotUsingIndex( catIndex );
			m_Decoparts.ResetParams();
		}	
	}

	/// <summary>
	/// When the decoparts is moved, this character is released and the shared usage indices are
	/// reset, rather than finishing the routine. The base handling runs afterwards.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		playing = false;

		SetRotate( 0f );
		if ( m_Decoparts != null && m_RoutineParam != null )
		{
			m_Decoparts.Release( this, m_RoutineParam );
			m_Decoparts.SetResetIsUsingIndex();
			m_Decoparts.Reset();
		}	
		animeManager.SetActiveShadow( true );
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// Asks the decoparts for the partner paired with this routine param. Callers check the result
	/// for null, because a partner can be missing or can leave.
	/// </summary>
	CharacterState_Decoparts_Xmas2015BigChurch _GetPartner()
	{
		return m_Decoparts.GetPartner( m_RoutineParam );
	}

	Xmas2015BigChurch.ActionType _GetPartnerActionType()
	{
		return _GetPartner().m_ActionType;
	}

	// =====================================================================================
	/// <summary>コルーチンのルーチン部。</summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// These are cached first because every step method and OnFinished read them.
		m_Decoparts = decoparts as Xmas2015BigChurch;
		m_RoutineParam = param_ as Xmas2015BigChurch.RoutineParam;
		catIndex = m_Decoparts.getCatIndex();
		m_RoutineParam.Index = catIndex;
		m_ActionType = m_RoutineParam.type;
		// Every performance starts by walking to the landing point.
		m_NowState = Xmas2015BigChurch.MoveState.GO_LANDING_POINT;

		// Each case runs its step coroutine through RunAsyncAndBlockedResume and yields one frame;
		// the step sets m_NowState to the next state. The usual order is GO_LANDING_POINT,
		// WAIT_PARTNER, PIANO_READY, PIANO_PLAY, FINISH, then ABORT. WAIT_PARTNER, PIANO_PLAY and
		// FINISH can also jump straight to ABORT, which is the only way out of the loop.
		while( true )
		{
			switch( m_NowState )
			{
			case Xmas2015BigChurch.MoveState.GO_LANDING_POINT:
				RunAsyncAndBlockedResume( _GoLandingPoint() );
				yield return null;
				break;

			case Xmas2015BigChurch.MoveState.WAIT_PARTNER:
				RunAsyncAndBlockedResume( _Wait() );
				yield return null;
				break;

			case Xmas2015BigChurch.MoveState.PIANO_READY:
				RunAsyncAndBlockedResume( _Ready() );
				yield return null;
				break;

			case Xmas2015BigChurch.MoveState.PIANO_PLAY:
				RunAsyncAndBlockedResume( _PlayPiano1() );
				yield return null;
				break;

			case Xmas2015BigChurch.MoveState.FINISH:
				RunAsyncAndBlockedResume( _Finish() );
				yield return null;
				break;

			// Any other state only logs and yields each frame, and m_NowState is left unchanged.
			default:
				Debug.Log( "@@@ In default." );
				yield return null;
				break;
			}

			if ( m_NowState == Xmas2015BigChurch.MoveState.ABORT )
			{
				break;
			}
		}

		// Every path out of the loop ends with a run to the exit point.
		GotoRunningLinerNoNormalize( m_RoutineParam.exitPoint );
		yield return null;
	}

	private IEnumerator _GoLandingPoint()
	{
		// Walks the landing points in list order, then moves on to waiting for a partner.
		GotoRunningLinerNoNormalize( m_RoutineParam.goLandingPoints.ToArray() );
		yield return null;

		m_NowState = Xmas2015BigChurch.MoveState.WAIT_PARTNER;
		m_Decoparts.BaseState = m_NowState;
		yield return null;
	}

	private IEnumerator _Wait()
	{
		// Plays the wait loop while the pair and the singers gather.
		animeManager.PlayLoop( CharaAnime.Wait, false );

		var actionTimer = 0f;
		float limit = m_Decoparts.MaxWaitTime;
		// 更新対象に登録する
		m_Decoparts.Assign( this, m_RoutineParam );
		
		// Faces back toward the entry point while waiting.
		SetLookDirection( m_RoutineParam.entryPoint );
		yield return null;

		// Only slot 0 summons the singer, so each performance summons it once.
		if ( m_RoutineParam.Index == 0 )
		{
			m_Decoparts.SummonSinger( character );
			yield return null;
		}

		// パートナーが決まるまで待機
		while ( ( m_Decoparts.FullSingerLength() == false | _GetPartner() == null ) && !RequestingAbort() && 0 < limit )
		{
			// The loop keeps waiting until the singers are full and a partner exists, an abort is
			// requested, or limit drops to zero. actionTimer starts at 0, so the first frame
			// already falls below zero and triggers an action.
			var dt = Time.deltaTime;
			actionTimer	-= dt;
			limit		-= dt;

			if ( 0f > actionTimer )
			{
				// If no character is heading to the decoparts, one free cat is sent. Otherwise
				// actionTimer is negative, so limit shrinks by an extra half of the overshoot: an
				// overshoot of -0.02 removes 0.01 more.
				if ( decoparts.GetGotoDecopartsChara() == 0 )
				{
					CatController.GotoFreeCatToDecoparts( objManager, false, 1 );
				}
				else
				{
					limit += ( actionTimer * 0.5f );
				}

				var beforeDirection = character.Direction;
				// Random.Range(0, 2) on ints returns 0 or 1, so each facing axis is an even coin
				// flip.
				character.SetLeftOrRight(0 == Random.Range(0, 2));
				character.SetFrontOrBack(0 == Random.Range(0, 2));
				actionTimer = m_Decoparts.WaitActionInterval;
				// The image is redrawn only when the random flip actually changed the direction.
				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		// Playing lets the singers leave their wait loop, and it keeps the _IsContinued loops of
		// the audience and singers running.
		m_Decoparts.Playing = true;

		if ( m_RoutineParam.Index == 0 )
		{
			// The audience is summoned only by slot 0, and only once Playing is set.
			m_Decoparts.SummonAudience( character );
			yield return null;
		}

		WaitForSecondWithRequestingAbort( 5f );
		yield return null;

		// If no partner exists after the five-second wait, this character plays the heartbroken
		// animation and aborts.
		if ( _GetPartner() == null )
		{
			PlayAnimeAsync( CharaAnime.Heartbroken, 3, false );
			yield return null;

			m_NowState = Xmas2015BigChurch.MoveState.ABORT;
			m_Decoparts.BaseState = m_NowState;
			yield return null;
		}
		else
		{


		m_NowState = Xmas2015BigChurch.MoveState.PIANO_READY;
		m_Decoparts.BaseState = m_NowState;
		yield return null;
		}
	}

	private IEnumerator _Ready()
	{
		animeManager.PlayLoop( CharaAnime.FarmCare, false );
		yield return null;

		PlayAnimeAndWaitTime( CharaAnime.FarmCare );
		yield return null;

		// This transition is not copied to BaseState.
		m_NowState = Xmas2015BigChurch.MoveState.PIANO_PLAY;
		yield return null;
	}

	/// <summary>
	/// This is a handshake flag. Each member of the pair sets its own flag and then waits for the
	/// partner's flag, so both walk actionPoints1 together.
	/// </summary>
	bool piano1_wait = false;
	bool piano1_act = false;

	private IEnumerator _PlayPiano1()
	{
		// Faces the front, with the side chosen by IsTurned.
		character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;
		yield return null;
		piano1_wait = true;

		if ( _GetPartner() == null )
		{
			m_NowState = Xmas2015BigChurch.MoveState.ABORT;
			m_Decoparts.BaseState = m_NowState;
			yield break;
		}
		// パートナーが準備出来たら終了
		while ( _GetPartner() != null && _GetPartner().piano1_wait == false )
		{
			yield return null;
		}

		// Each route leg sets the facing, then moves over time equal to distance divided by speed:
		// 3 units at Speed 1.5 takes 2 seconds.
		foreach( var route in m_RoutineParam.actionPoints1 )
		{
			UnityEngine.Vector3 fromPosition = GetPosition();
			UnityEngine.Vector3 toPosition = route.Point;

			// The horizontal facing is (moving left) XOR IsRight. A leftward move with IsRight
			// false gives true, and IsRight true flips it.
			character.SetLeftOrRight( (fromPosition.x > toPosition.x) ^ route.IsRight );
			character.SetFrontOrBack( route.IsFront );
			float length = ( fromPosition - toPosition ).magnitude;

			PlayAnimeAndMoveAsync( route.Anime, toPosition, length / route.Speed );
			yield return null;
		}

		character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;

		m_Decoparts.PlayMainBGM();
		animeManager.PlayLoop( CharaAnime.Piano, false );
		// Starts the piano loop, then waits 2 seconds before the timed section.
		WaitForSecondWithRequestingAbort( 2f );
		yield return null;

		var time = 0f;
		var actionInterval = 0f;
		// The interval is a tenth of BgmTime. The trumpet and note fire when actionInterval is
		// exactly 0, which is at the start and after each reset: with BgmTime 60, about every 6
		// seconds. The loop ends when the BGM time has passed or the partner is gone.
		var interval = m_Decoparts.BgmTime * 0.1f;
		while ( _GetPartner() != null && time < m_Decoparts.BgmTime )
		{
			if ( 0f == actionInterval )
			{
				m_Decoparts.PlayTrumpet();
				m_Decoparts.PlayNote();
			}

			time += Time.deltaTime;
			actionInterval += Time.deltaTime;
			if ( interval < actionInterval )
			{
				actionInterval = 0f;
			}
			yield return null;
		}
		yield return null;

		// This is set even if the loop ended because the partner vanished. _Finish checks the
		// partner again, so that case still leads to the angry path.
		success = true;
		m_NowState = Xmas2015BigChurch.MoveState.FINISH;
		m_Decoparts.BaseState = m_NowState;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		m_Decoparts.StopMainBGM( true );

		Vector3 currentPos	= GetPosition();
		// The offset scales with the slot index. Index 0 stays in place, and index 1 shifts by
		// (0.2, -0.2, -0.015).
		Vector3 charaOffset	= new Vector3( 0.2f, -0.2f, -0.015f ) * m_RoutineParam.Index;

		SetPosition( currentPos + charaOffset );
		yield return null;

		if ( _GetPartner() == null )
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveAudience();
			yield return null;

			m_NowState = Xmas2015BigChurch.MoveState.ABORT;
			m_Decoparts.BaseState = m_NowState;
			yield break;
		}

		// Random.Range(0, 2) yields 0 or 1, so Glad and FarmCare are each chosen half the time.
		if ( success || farmCare )
		{
			switch ( Random.Range( 0, 2 ) )
			{
			case 0:
				PlayAnimeAsync( CharaAnime.Glad, 3, false );
				yield return null;
				break;
			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare, false );
				yield return null;
				break;
			}
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveAudience();
			yield return null;
		}

		RunAsyncAndBlockedResume( _GoExitPoints() );
		yield return null;

		// The use time is stamped only on this path, not on the early abort when the partner is
		// missing.
		character.LastUseDecopartsTime	= GameController.GetNowTime();

		m_NowState = Xmas2015BigChurch.MoveState.ABORT;
		m_Decoparts.BaseState = m_NowState;
		yield return null;

	}

	private IEnumerator _GoExitPoints()
	{
		// List.Reverse works in place on the stored list, and the character then runs the reversed
		// points.
		m_RoutineParam.goReverseLandingPoints.Reverse();
		GotoRunningLinerNoNormalize( m_RoutineParam.goReverseLandingPoints.ToArray() );
		yield return null;
	}


}

/// <summary>
/// An audience member walks in through fixed offsets, reacts while the performance is Playing, then
/// leaves cheering or angry.
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurchAudience : CharacterStateBase
{
	private Xmas2015BigChurch m_Decoparts;
	private Xmas2015BigChurch.AudienceParam m_Param;
	private ObjectManager m_Model;

	public CharacterState_Decoparts_Xmas2015BigChurchAudience( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Xmas2015BigChurchAudience, CharacterStateType.Play )
	{
		this.RoutineTraits	= Character.ROUTINE_TRAITS.DelayMovedState;
	}

	/// <summary>
	/// Returns true while the decoparts exists, Playing is set and no abort is requested.
	/// </summary>
	private bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine( object param_, bool resumed )
	{
		m_Param		= param_ as Xmas2015BigChurch.AudienceParam;
		m_Decoparts	= m_Param.Instance;

		// The threshold, middle, action and exit points are offsets from the decoparts' local
		// position. EntryPoint goes through GotoRunning with the model instead.
		var basePosition	= m_Decoparts.transform.localPosition;
		var thresholdPosition	= basePosition + m_Param.ThreholdPoint;
		var middlePosition	= basePosition + m_Param.MiddlePoint;
		var actionPosition	= basePosition + m_Param.ActionPoint;
		var exitPosition	= basePosition + m_Param.ExitPoint;
		m_Model = m_Decoparts.GetComponent<ObjectManager>();

		GotoRunning( m_Model, m_Param.EntryPoint );
		yield return null;

		SetLookDirection( thresholdPosition );
		GotoRunningLinerNoNormalize( thresholdPosition );
		yield return null;

		SetLookDirection( middlePosition );
		GotoRunningLinerNoNormalize( middlePosition );
		yield return null;

		GotoRunningLinerNoNormalize( actionPosition );
		// The shadow is hidden while the character watches at the action point and shown again
		// before it leaves.
		animeManager.SetActiveShadow( false );
		yield return null;

		if ( m_Decoparts == null )
		{
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		bool played = false;
		// Each pass has a 10% chance of a cheer sound (Random.value above 0.9). It then plays Sit2
		// four times with an 80% chance, or GladMute2 twice otherwise.
		while ( _IsContinued() )
		{
			if ( Random.value > 0.9f )
			{
				m_Decoparts.PlayCheerSE();
			}

			var random	= Random.Range( 0, 100 );
			played		= true;
			
			character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;

			if ( random < 80 )
			{
				PlayAnimeAsync( CharaAnime.Sit2, 4, false );
			}
			else
			{
				PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
			}
			yield return null;
		}

		// played stays false if Playing had already ended before arrival, and that counts as an
		// abort.
		var abort = ( RequestingAbort() || ( played == false ) );

		if ( m_Decoparts != null && !abort )
		{
			// Claps along while the singers still hold Singing true. A singer clears it when it
			// leaves.
			while ( m_Decoparts.Singing == true )
			{
				PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
				yield return null;
			}

			m_Decoparts.PlayCheerSE();
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;

			animeManager.SetActiveShadow( true );

			SetLookDirection( exitPosition );
			GotoRunningLinerNoNormalize( exitPosition );
			yield return null;

			character.LastUseDecopartsTime	= GameController.GetNowTime();
		}
		else if ( Random.Range( 0, 100 ) < 70 )
		{
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;

			animeManager.SetActiveShadow( true );

			SetLookDirection( exitPosition );
			GotoRunningLinerNoNormalize( exitPosition );
			yield return null;
		}

		QuitCurrentState();
		yield return null;
	}
}

/// <summary>
/// A singer walks a route to the center, waits for Playing, sings while the performance lasts, then
/// walks back out.
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurchSinger : CharacterStateBase
{
	private Xmas2015BigChurch m_Decoparts;
	private Xmas2015BigChurch.SingerParam m_Param;
	private ObjectManager m_Model;

	public CharacterState_Decoparts_Xmas2015BigChurchSinger( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Xmas2015BigChurchSinger, CharacterStateType.Play )
	{
		this.RoutineTraits	= Character.ROUTINE_TRAITS.DelayMovedState;
	}

	private bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}

	public override IEnumerator Routine( object param_, bool resumed )
	{
		m_Param		= param_ as Xmas2015BigChurch.SingerParam;
		m_Decoparts	= m_Param.Instance;

		var basePosition	= m_Decoparts.transform.localPosition;
		var actionPosition	= basePosition + m_Param.ActionPoint;
		var exitPosition	= basePosition + m_Param.ExitPoint;
		// The center is used as the retreat point on the angry paths.
		var endPosition		= m_Decoparts.GetCenter();
		m_Model = m_Decoparts.GetComponent<ObjectManager>();

		GotoRunning( m_Model, m_Param.EntryPoint );
		yield return null;

		// Registers this singer with the decoparts before walking its route.
		m_Decoparts.SingerAssign( this, m_Param );
		yield return null;
		RunAsyncAndBlockedResume( _CenterRoute( m_Param.Routes ) );
		yield return null;

		SetLookDirection( actionPosition );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait, false );

		var actionTimer = 0f;
		float limit = m_Decoparts.MaxWaitTime;
		// Waits until Playing turns true, the limit runs out, or the model stops being fixed.
		while ( 0 < limit && m_Decoparts.Playing == false && m_Model.IsFixed() )
		{
			if ( m_Model.IsFixed() == false )
			{
				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;
				SetPosition( endPosition );
				QuitCurrentState();
				yield return null;
			}
			var dt = Time.deltaTime;
			actionTimer	-= dt;
			limit		-= dt;

			if ( 0f > actionTimer )
			{
				var beforeDirection = character.Direction;
				character.SetLeftOrRight(0 == Random.Range(0, 2));
				character.SetFrontOrBack(0 == Random.Range(0, 2));
				actionTimer = m_Decoparts.WaitActionInterval;
				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		if ( m_Decoparts == null )
		{
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		bool played = false;
		while ( _IsContinued() )
		{
			if ( Random.value > 0.9f )
			{
				m_Decoparts.PlayCheerSE();
			}

			var random	= Random.Range( 0, 100 );
			played		= true;

			// The first singer to reach this point sets Singing, which the audience waits on
			// later.
			if ( m_Decoparts.Singing == false )
			{
				m_Decoparts.Singing = true;
			}
			
			// Faces the back, with the side chosen by IsTurned.
			character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;

			if ( random < 80 )
			{
				PlayAnimeAsync( CharaAnime.Sing, 2, false );
			}
			else
			{
				PlayAnimeAsync( CharaAnime.Sing, 2, false );
			}
			yield return null;
		}
		animeManager.PlayLoop( CharaAnime.Wait, false );
		// Singers leave in a staggered order: index 0 waits 0 seconds, and index 2 waits 1 second.
		yield return new WaitForSeconds( m_Param.Index * 0.5f );
		

		var abort = ( RequestingAbort() || ( played == false ) );

		if ( m_Decoparts != null && !abort )
		{
			m_Decoparts.PlayCheerSE();
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;

			// The reverse route is walked only while the model is still fixed.
			if ( m_Model.IsFixed() == true )
			{
				RunAsyncAndBlockedResume( _CenterRoute( m_Param.ReverseRoutes ) );
				yield return null;
			}

			// Clearing Singing ends the audience's clapping loop.
			m_Decoparts.Singing = false;

			SetLookDirection( exitPosition );
			GotoRunningLinerNoNormalize( exitPosition );
			yield return null;

			character.LastUseDecopartsTime	= GameController.GetNowTime();
		}
		else if ( Random.Range( 0, 100 ) < 70 )
		{
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;

			SetLookDirection( endPosition );
			GotoRunningLinerNoNormalize( endPosition );
			yield return null;
		}

		QuitCurrentState();
		yield return null;
	}


	/// <summary>
	/// Walks the routes in order and checks IsFixed before each leg. Leg time is the 2D distance
	/// divided by DefaultSpeed, with z ignored by the Vector2 cast: a (3, 4) move at speed 5 takes
	/// 1 second.
	/// </summary>
	private IEnumerator _CenterRoute( List<Xmas2015BigChurch.Route> pRoute )
	{

		for ( var i = 0; i < pRoute.ToArray().Length; i++ )
		{
			var _route = pRoute[i];

			UnityEngine.Vector3 fromPosition = GetPosition();
			UnityEngine.Vector3 toPosition = _route.Point;

			if ( m_Model.IsFixed() == false )
			{
				PlayAnimeAsync( CharaAnime.Angry );
				yield return null;
				SetPosition( fromPosition );
				QuitCurrentState();
				yield return null;
			}
			SetLookDirection( toPosition );
			animeManager.UpdateImage();

			PlayLoopAnimeAndTransformAsync( _route.Anime, toPosition, 0f, ( (Vector2)( toPosition - fromPosition ) ).magnitude / m_Decoparts.DefaultSpeed );
			yield return null;

			// A route marked End stops the walk after its leg, even if more routes follow.
			if ( _route.End )
			{
				yield break;
			}
		}
	}

}
