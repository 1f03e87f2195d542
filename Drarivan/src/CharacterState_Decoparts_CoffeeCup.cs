/*
 * Runs a character's ride in a coffee cup seat handed out by the CoffeeCup decoration. If Assign
 * returns no seat, the character shows anger and the state quits. Otherwise it walks the get-on
 * path, enters the cup, shrinks and jumps onto its seat. _Sit then follows the seat each frame
 * until abort is requested or GetOff is called. A normal finish runs _GetOff. An abort releases
 * the seat and jumps straight to the nearest exit point. OnFinished restores scale and shadow, and
 * releases the seat and cup if one was assigned.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// コーヒーカップコンテンツ用
/// </summary>

public class CharacterState_Decoparts_CoffeeCup : CharacterState_DecopartsBase  
{
	private	CoffeeCup.RoutineParam	param		= null;
	private CoffeeCup				coffeecup	= null;
	private Cup						cup			= null;
	
	/// <summary>
	/// Set from outside through GetOff. It is the only way besides abort to end the _Sit loop.
	/// </summary>
	private	bool					getoff	= false;
	
	
	public CharacterState_Decoparts_CoffeeCup( Character chara, CharacterAnimeManager anime, object param, bool resume )
	 : base( chara, anime, CharacterState.Decoparts_CoffeeCup )
	{
	}

	
	public override void OnFinished()
	{
		base.OnFinished();
		
		playing	= false;
		
		// _GetOn shrinks the character to fit the cup, so the scale is reset on every finish.
		_ResetCharaSize();

		if ( param != null ) {
			if ( coffeecup != null ) {
				coffeecup.Release( param );
			}
			if ( cup != null ) {
				cup.Leave( param );
			}
		}
		RestoreShadow();
	}

	
	private	void _ResetCharaSize()
	{
		character.transform.localScale = Vector3.one;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// Stays false until the jump onto the seat in _GetOn completes.
		DoesGetOn = false;
		
		coffeecup = decoparts as CoffeeCup;
		param = coffeecup.Assign( this );
		
		if ( param == null ) {
			PlayAngryOrHeartBrokenAnimeAsync();				yield return null;
			QuitCurrentState();								yield break;
		}
		
		cup = param.cup;

		playing	= true;
		
		RunAsyncAndBlockedResume( _GetOn() );					yield return null;
		RunAsyncAndBlockedResume( _Sit() );						yield return null;
		
		if ( RequestingAbort() == false ) {
			RunAsyncAndBlockedResume( _GetOff() );				yield return null;
			// The seat is released on both paths. OnFinished may release the same param again.
			coffeecup.Release( param );
		}
		else {
			coffeecup.Release( param );
			
			_ResetCharaSize();
			// Jumps from the current seat position to the exit point nearest the character, with a
			// 0.5 upward offset.
			PlayJumpMotionToGroundAsync(
					new GetBasePositionDelegate( _GetExitPoint )
				,	new GetBasePositionDelegate( _GetPositionOnCup )
				,	new Vector3( 0, .5f, 0 )
				,	DEFAULT_JUMP_SPEED
				,	DEFAULT_JUMP_HEIGHT
			);												yield return null;
		}
	}
	
	
	public void GetOff()
	{
		getoff = true;
	}
	
	
	private IEnumerator _GetOn()
	{
		MovePathAsync( coffeecup.GetGetOnPath( param ) , 0.7f );		yield return null;
		
		cup.Enter( param );
		// The character is scaled by charaScaleInCup only after entering the cup.
		character.transform.localScale = Vector3.one * coffeecup.charaScaleInCup;
		Cup.CharaInfo	info = cup.GetCharaInfo( param );
		SetLookDirection( info.position );
		Vector3 p = info.position; p = _RevisionToCupCenter( p ) + new Vector3( 0, 0.3f, 0 );
		PlayJumpMotionAsync( p, DEFAULT_JUMP_SPEED, 1.5f );	yield return null;
		
		DoesGetOn = true;
	}
	
	private Vector3 _RevisionToCupCenter( Vector3 p )
	{
		// Pulls a point 0.2 toward the cup center, in X and Y only. For p (1,0,0) and center
		// (0,0,5), v becomes (-1,0,0) and the result is (0.8,0,0).
		Vector3 v = cup.GetCupCenter() - p;
			v.z = 0;
		p = p + v.normalized * 0.2f;
		return p;
	}
	
	private IEnumerator _Tumble()
	{
		animeManager.Play( CharaAnime.Tumble1 );
			WaitForSecond( Random.Range( 1f, 2f ) );	yield return null;
		
		PlayAnimeAsync( CharaAnime.Tumble2 );			yield return null;
	}
	
	private IEnumerator _GetOff()
	{
		MovePath movePath = coffeecup.GetGetOffPath( param );
		WaitForSecond( Random.Range( 0, 1f ) );	yield return null;
		SetLookDirection( movePath.points[ 0 ].position );
		_ResetCharaSize();
			Vector3 p = _RevisionToCupCenter( GetPosition() ) + new Vector3( 0, 0.3f, 0 );
			SetPosition( p );
			PlayJumpMotionAsync( movePath.points[ 0 ].position, DEFAULT_JUMP_SPEED, 1.5f );	yield return null;
		
		cup.Leave( param );
		// A spin of 120 or more in either direction makes a tumble likely. A fast cup tumbles with
		// 70% chance plus an independent 20% roll; a slow one tumbles with only the 20% roll.
		bool tumble = Mathf.Abs( cup.velocity ) >= 120f;
		if (
				( tumble == true && Util.Percent( 70 ) == true )
			||	( Util.Percent( 20 ) == true )
		) {
			RunAsyncAndBlockedResume( _Tumble() );	yield return null;
		}
		
		if ( RequestingAbort() == false ) {
			PlayAnimeAsync( CharaAnime.GladMute,Random.Range( 3, 5 ) );			yield return null;
		}
		
		// A slow cup, or a 10% roll, walks the exit path normally. Otherwise the character
		// staggers point by point with a 30% tumble chance at each step.
		if ( tumble == false || Util.Percent( 10 ) == true ) {
			MovePathAsync( movePath, 0.7f );			yield return null;
		}
		else {
			foreach ( MovePath.Point point in movePath.points ) {
				Vector3 toPoint = point.position;
				
				while ( true ) {
					Vector3	current = GetPosition();
					Vector3	move = toPoint - current;		float	length = move.magnitude;
					
					if ( length < 0.01f ) { break; }
					
					// Each step moves at most 1 unit. A point 3 away moves 1/3 of the way, while
					// one 0.5 away is reached in a single step.
					Vector3 next = current + move * Mathf.Min( 1, 1 / length );
					GotoRunningLinerNoNormalize( next );		yield return null;
					
					if ( Util.Percent( 30 ) == true ) {
						RunAsyncAndBlockedResume( _Tumble() ); yield return null;
					}
				}
			}
		}
	}
	
	
	private IEnumerator _Sit()
	{
		bool	handshake = cup.HandshakeEnable;
		bool	judgedChangeAnime = false;
		while ( RequestingAbort() == false && getoff == false ) {
			Cup.CharaInfo	info = cup.GetCharaInfo( param );
			Vector3 p = info.position;
			CharaAnime anime = info.anime;
			CharaAnime current = animeManager.CurrentAnime;
		
			// Whether to shake hands is decided once each time the seat animation becomes
			// SitSide_WithoutTail. The decision is reset as soon as a different animation is
			// requested. Once chosen, the handshake continues while the current animation is still
			// the handshake.
			if ( handshake == true && anime == CharaAnime.SitSide_WithoutTail && decoparts.Working ) {
				if ( judgedChangeAnime == false ) {
					if ( Random.Range( 0, 100 ) < coffeecup.handShakePersent2 ) {
						current = CharaAnime.SitSide_ShakeHandWithoutTail;
					}
					judgedChangeAnime = true;
				}
				if ( current == CharaAnime.SitSide_ShakeHandWithoutTail ) {
					anime = CharaAnime.SitSide_ShakeHandWithoutTail;
				}
			}
			else {
				judgedChangeAnime = false;
			}

			PlayLoop(anime);
			SetPosition( p );
			SetLookDirection( cup.GetCupCenter() );
			animeManager.UpdateImage();
			yield return null;
		}
	}
	
	
	private Vector3 _GetExitPoint()
	{
		// Exit points are stored in local space, so the position is converted before the nearest
		// point is found and converted back afterwards.
		Vector3	localPos = InverseTransformPoint( GetPosition() );
		Vector3 localNear = Util.GetNearPoint( localPos, coffeecup.exitPoints );
		return TransformPoint( localNear );
	}
	
	private	Vector3 _GetPositionOnCup() { return cup.GetCharaInfo( param ).position; }
	
	
	public	bool	DoesGetOn { get; private set; }
}
