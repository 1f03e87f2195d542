/*
 * Runs a character through a shaved-ice machine: it waits while the machine shaves and option
 * sprites fade in, jumps onto the machine, then either sleeps or sits while the sprites melt away.
 * It then reacts, jumps back down and walks to the exit point. DecopartsRoutine owns the sequence
 * and starts _ShavedIce and _MeltedIce, which report back through the isJump and isMelt flags that
 * the routine polls every frame. All target points are the machine's local position plus offsets
 * from the RoutineParam. OnDecopartsMoving resets the flags, shadow and machine effects and calls
 * Finish, as the routine does at its end.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ShavedIceMachine : CharacterState_DecopartsBase
{
	private ShavedIceMachine	machine;
	private ShavedIceMachine.RoutineParam		routineParam;
	private Vector3				entryPosition;
	private Vector3				sitPosition;
	private Vector3				sleepPosition;
	private Vector3				exitPosition;
	/// <summary>
	/// Position captured when DecopartsRoutine starts; OnFinished walks back to it, and it stays at
	/// the origin if the routine never ran.
	/// </summary>
	private Vector3				defaultPosition	= Vector3.zero;
	/// <summary>
	/// Set by _ShavedIce when the shaving show is over; the routine waits on it before jumping.
	/// </summary>
	private bool				isJump = false;
	/// <summary>
	/// Set by _MeltedIce after the melt fade; the sit branch waits on it.
	/// </summary>
	private bool				isMelt = false;

	public CharacterState_Decoparts_ShavedIceMachine( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_ShavedIceMachine )
	{
	}

	public override void OnFinished()
	{
		isJump = false;
		isMelt = false;
		GotoWalkLiner( defaultPosition );
		animeManager.SetActiveShadow( true );
		
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator	OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		
		playing				= false;
		isJump				= false;
		isMelt				= false;

		animeManager.SetActiveShadow( true );
		
		RestoreShadow();
		
		// routineParam and machine are both set in DecopartsRoutine, so this check keeps the
		// machine calls from running for a state that never started.
		if( decoparts != null && routineParam != null )
		{
			machine.StopDecoAnimation();
			machine.StopDecoParticle();
			machine.ResetOptionSprites();
			machine.Finish( routineParam.useMask );
		}

		return base.OnDecopartsMoving ();
	}
	
	protected override IEnumerator	DecopartsRoutine( object param_, bool resumed )
	{
		routineParam		= (ShavedIceMachine.RoutineParam)param_;		
		machine				= (ShavedIceMachine)decoparts;
		// Captured before any movement so that OnFinished can return the character here.
		defaultPosition		= GetPosition();
		entryPosition		= decoparts.transform.localPosition + routineParam.entryPoint;
		sitPosition			= decoparts.transform.localPosition + routineParam.sitPoint;
		sleepPosition		= decoparts.transform.localPosition + routineParam.sleepPoint;
		exitPosition		= decoparts.transform.localPosition + routineParam.exitPoint;
		var	sleepMinTime	= routineParam.sleepingMinTime;
		var	sleepMaxTime	= routineParam.sleepingMaxTime;

		playing				= true;

		SetLookDirectionLR( machine.GetCenter(), false );
		animeManager.PlayLoop( CharaAnime.Wait, false );

		RunAsyncAndBlockedResume( _ShavedIce() );
		while( !isJump ) yield return null;
		yield return null;

		// The shadow stays off for the jump and the stay on the machine; OnFinished and
		// OnDecopartsMoving turn it back on.
		animeManager.SetActiveShadow( false );
		RunAsyncAndBlockedResume( _JumpTo() );
		
		yield return null;
		
		if( routineParam.sleep )
		{
			SetPosition( sleepPosition );
			SetDirection( false );
			character.SetFront();
			animeManager.Play( CharaAnime.SleepBegin );
			while( animeManager.IsPlaying() )	yield return null;
			animeManager.PlayLoop( CharaAnime.Sleeping, false );							
			yield return null;

			// Sleep length is drawn between sleepingMinTime and sleepingMaxTime, and an abort
			// request can cut the wait short.
			var	sleepTime	= UnityEngine.Random.Range( sleepMinTime, sleepMaxTime );
			WaitForSecondWithRequestingAbort( sleepTime );
			yield return null;

			animeManager.Play( CharaAnime.SleepEnd );
			while( animeManager.IsPlaying() )	yield return null;		
		}
		else
		{
			// Faces left when the entry point lies left of the seat, otherwise right.
			var		sitDirection	= ( entryPosition.x < sitPosition.x ) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
			character.Direction		= sitDirection;
			
			SetPosition( sitPosition );
			animeManager.PlayLoop( CharaAnime.Wait, false );
			
			RunAsyncAndBlockedResume( _MeltedIce() );
			while( !isMelt ) yield return null;
		}
		yield return null;
		

		// Random.Range(0, 2) yields 0 or 1, so Glad and FarmCare are equally likely.
		switch( UnityEngine.Random.Range( 0, 2 ) )
		{
		case 0:
			PlayAnimeAsync( CharaAnime.Glad, 3 );
			yield return null;
			break;
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
		}
		
		RunAsyncAndBlockedResume( _JumpFrom() );

		yield return null;
		
		playing = false;


		if( decoparts != null )
		{
			machine.Finish( routineParam.useMask );
		}

		GotoWalkLinerNoNormalize( exitPosition );
		yield return null;
	}

	private IEnumerator _JumpTo()
	{
		// Quadratic Bezier from the entry point to the seat; the control point is their midpoint
		// raised along Character.JumpVector by jumpHeightRate, which gives an arc.
		var		bezier	= new Bezier2( entryPosition, ( entryPosition + sitPosition ) * 0.5f + Character.JumpVector * routineParam.jumpHeightRate, sitPosition );

		// Both branches pick BackRight when the seat is right of the entry and BackLeft when it is
		// left; they differ only at equal x, where a turned machine gives BackRight.
		if ( machine.IsTurned() )
		{
			character.Direction = (entryPosition.x > sitPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = (entryPosition.x < sitPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;
		}

		animeManager.Play( CharaAnime.Jump1 );
		yield return null;

		if ( machine.IsTurned() )
		{
			character.Direction = (entryPosition.x > sitPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = (entryPosition.x < sitPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;
		}

		animeManager.Play( CharaAnime.Jump2 );

		// The arc is timed to the Jump2 clip, with progress equal to elapsed time over limit; for
		// example, 0.25 s into a 0.5 s clip gives curve parameter 0.5.
		var limit	= animeManager.GetAnimeLength( CharaAnime.Jump2 );
		var	now		= 0.0f;

		while( now < limit )
		{
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now		+= Time.deltaTime;
			yield return null;
		}

		// The loop stops with now/limit just under 1, so the end point is set explicitly.
		SetPosition( bezier.GetPointAtTime( 1.0f ) );
		yield return null;

		animeManager.PlayLoop( CharaAnime.HalfSitting, false );
		yield return null;
		
		WaitForSecond( 0.2f );
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		// The same arc as _JumpTo, run from the seat back to the entry point.
		var		bezier	= new Bezier2( sitPosition, ( sitPosition + entryPosition ) * 0.5f + Character.JumpVector * routineParam.jumpHeightRate, entryPosition );

		// Both branches pick FrontRight when the entry is right of the seat and FrontLeft when it
		// is left; at equal x a turned machine gives FrontLeft.
		if ( machine.IsTurned() )
		{
			character.Direction = (entryPosition.x > sitPosition.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;
		}
		else
		{
			character.Direction = (entryPosition.x < sitPosition.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight;
		}

		animeManager.Play( CharaAnime.Jump1 );
		yield return null;

		if ( machine.IsTurned() )
		{
			character.Direction = (entryPosition.x > sitPosition.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.FrontLeft;
		}
		else
		{
			character.Direction = (entryPosition.x < sitPosition.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight;
		}

		animeManager.Play( CharaAnime.Jump2 );

		var limit	= animeManager.GetAnimeLength( CharaAnime.Jump2 );
		var	now		= 0.0f;

		while( now < limit )
		{
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now		+= Time.deltaTime;
			yield return null;
		}

		// Snaps exactly onto the entry point, then Jump3 plays the landing.
		SetPosition( entryPosition );

		animeManager.Play( CharaAnime.Jump3 );
		yield return null;
	}

	private IEnumerator _ShavedIce()
	{
		// With no option sprites there is nothing to show, so the jump is released at once.
		if ( routineParam.optionSprites.Length <= 0 )
		{
			isJump = true;
			yield break;
		}

		machine.PlayDecoAnimation();
		machine.PlayDecoParticle();

		yield return null;

		WaitForSecondWithRequestingAbort( routineParam.shavedIceTime );
		yield return null;

		// Sprites 0 and 1 appear first and fade from defaultColor to white over shavedIceTime; a
		// non-empty array is indexed up to 7, so it needs at least eight entries.
		routineParam.optionSprites[0].sprite.enabled = true;
		routineParam.optionSprites[1].sprite.enabled = true;

		var t    = 0f;
		var time = routineParam.shavedIceTime;
		while ( t < time )
		{
			routineParam.optionSprites[0].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );
			routineParam.optionSprites[1].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );

			t    += Time.deltaTime;
			yield return null;
		}

		t    = 0f;
		// Random.Range(0, 4) gives 0 to 3, and 0 and 3 both fall to default, so stars come up half
		// the time and hearts and letters a quarter each.
		switch ( UnityEngine.Random.Range(0, 4) )
		{
		case 2:   // ハート
			routineParam.optionSprites[4].sprite.enabled = true;
			routineParam.optionSprites[5].sprite.enabled = true;

			while ( t < time )
			{
				routineParam.optionSprites[4].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );
				routineParam.optionSprites[5].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );

				t    += Time.deltaTime;
				yield return null;
			}
			break;
		case 1:   // アルファベット
			routineParam.optionSprites[2].sprite.enabled = true;
			routineParam.optionSprites[3].sprite.enabled = true;

			while ( t < time )
			{
				routineParam.optionSprites[2].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );
				routineParam.optionSprites[3].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );

				t    += Time.deltaTime;
				yield return null;
			}
			break;
		default:   // 星
			routineParam.optionSprites[6].sprite.enabled = true;
			routineParam.optionSprites[7].sprite.enabled = true;

			while ( t < time )
			{
				routineParam.optionSprites[6].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );
				routineParam.optionSprites[7].sprite.color = Color.Lerp( routineParam.defaultColor, Color.white, t / time );

				t    += Time.deltaTime;
				yield return null;
			}
			break;
		}

		// Effects stop, and the character waits another shavedIceTime before isJump lets the
		// routine continue.
		machine.StopDecoAnimation();
		machine.StopDecoParticle();

		WaitForSecondWithRequestingAbort( routineParam.shavedIceTime );
		yield return null;

		isJump = true;
		yield return null;
	}

	private IEnumerator _MeltedIce()
	{
		if( routineParam.optionSprites.Length   <= 0 )
		{
			isMelt = true;
			yield break;
		}

		var t    = 0f;
		// Melt duration is drawn between actionMinTime and actionMaxTime; only sprites enabled by
		// _ShavedIce fade back from white to defaultColor.
		var time = UnityEngine.Random.Range( routineParam.actionMinTime, routineParam.actionMaxTime );
		while ( t < time )
		{
			for ( int i = 0; i < routineParam.optionSprites.Length; i++ )
			{
				if( routineParam.optionSprites[i].sprite.enabled == false ) continue;
				routineParam.optionSprites[i].sprite.color = Color.Lerp( Color.white, routineParam.defaultColor, t / time );
			}

			t    += Time.deltaTime;
			yield return null;

			// Rolled once per frame, so at 60 fps a 1% chance averages about one Glad every 1.7
			// seconds.
			if( UnityEngine.Random.value < 0.01f )
			{
				PlayAnimeAsync( CharaAnime.Glad, 2 );
				yield return null;
			}
		}

		// Hides the sprites that were shown before isMelt releases the routine.
		for ( int i = 0; i < routineParam.optionSprites.Length; i++ )
		{
			if( routineParam.optionSprites[i].sprite.enabled == false ) continue;
			routineParam.optionSprites[i].sprite.enabled = false;
		}
		
		isMelt = true;
		yield return null;
	}
}
