/*
 * Drives a character through a circus-house decoration under one of four action types: SIT and
 * WINDOWJUMP walk in through the door, while SLEEP and TOWERJUMP run to a middle point and jump to
 * the stay point. DecopartsRoutine turns the parameter's offsets into positions relative to the
 * decoration's local position. It moves the character in, plays the action (sitting, sleeping, or
 * a Glad loop with particles), brings the character back to the entry point and ends with a random
 * animation from _EndAnime. The routine parameter and the character's start position are kept in
 * fields, so OnFinished and OnDecopartsMoving can finish the decoration and put the character
 * back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_CircusHouseWindow : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine; OnFinished passes its useFlag to the decoration's Finish and skips
	/// that call while it is still null.
	/// </summary>
	private CircusHouseWindow.RoutineParam  routineParam;
	/// <summary>
	/// The character's position when DecopartsRoutine starts; OnDecopartsMoving puts the character
	/// back there, and it is zero before the routine has run.
	/// </summary>
	private Vector3                         defaultPosition   = Vector3.zero;

    /// <summary>
    /// param and resume are not used; the routine parameter arrives through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_CircusHouseWindow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CircusHouseWindow)
	{
	}

    public override void OnFinished()
	{
        RestoreShadow();

        base.OnFinished();

		if ( decoparts != null && routineParam != null)
		{
            (decoparts as CircusHouseWindow).Finish( routineParam.useFlag );
		}
	}

    /// <summary>
    /// On a decoration move, the character returns to its start position and the house gets unit
    /// scale and zero rotation with its door reset, before the base behaviour runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
	{
        RestoreShadow();

        SetPosition( defaultPosition );

        if ( decoparts != null )
		{
			decoparts.transform.localScale    = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );

            (decoparts as CircusHouseWindow).ResetDoor();
		}

        // baseの実装は非同期で走らせない
        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		CircusHouseWindow	decoHouse	= decoparts as CircusHouseWindow;
		routineParam					= param_  as CircusHouseWindow.RoutineParam;
        defaultPosition                 = GetPosition();

        // All five points are offsets from the decoration's local position, so they follow the
        // house wherever it stands, e.g. a house at (2,0,0) with entryPoint (-1,0,0) gives
        // entryPosition (1,0,0).
        Vector3             entryPosition       = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3             thresholdPosition   = decoparts.transform.localPosition + routineParam.thresholdPoint;
        Vector3             stayPosition        = decoparts.transform.localPosition + routineParam.stayPoint;
        Vector3             middlePosition      = decoparts.transform.localPosition + routineParam.middlePoint;
        Vector3             sleepPosition       = decoparts.transform.localPosition + routineParam.sleepPoint;

		GotoRunningLiner( entryPosition, false, true );
		yield return null;

		PlayLoop( CharaAnime.Wait );
		SetLookDirection( thresholdPosition );
		yield return new WaitForSeconds( 0.5f );

		// The lock is requested and the routine waits until the decoration stops animating; SIT
		// and WINDOWJUMP release it again once the door has closed behind the character.
		decoHouse.RequestLockAnimation( true );

		while ( decoHouse.IsAnimating() )
		{
            yield return null;
		}

        if ( routineParam.actionType == CircusHouseWindow.ActionType.SIT ||
             routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
        {
            SetLookDirection( thresholdPosition );
            decoHouse.OpenDoor();
            animeManager.PlayLoop( CharaAnime.Run, false );

            {
                // Each timed move adds Time.deltaTime and lerps by now/limit, and Vector3.Lerp
                // clamps the factor to 1, so the last frame lands on the target: with limit 1 and
                // 0.4 s frames the factors are 0.4, 0.8, then 1.2 clamped to 1. A limit of zero or
                // less skips the loop and leaves the character where it was.
                float now = 0.0f;
                float limit = routineParam.thresholdPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    Vector3 position = Vector3.Lerp( entryPosition, thresholdPosition, now/limit );
                    SetPosition( position );
                    yield return null;
                }
            }

            yield return null;

            animeManager.PlayLoop( CharaAnime.Run, false );

            {
                float now = 0.0f;
                float limit = routineParam.stayPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    // The leg from threshold to middle point is timed by stayPointReachTime, not
                    // thresholdPointReachTime.
                    Vector3 position = Vector3.Lerp( thresholdPosition, middlePosition, now/limit );
                    SetPosition( position );
                    yield return null;
                }
            }
            
            yield return null;

            decoHouse.CloseDoor();
            decoHouse.RequestLockAnimation( false );

            animeManager.PlayLoop( CharaAnime.Run, false );

            {
                float now = 0.0f;
                float limit = routineParam.stayPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    Vector3 position = Vector3.Lerp( middlePosition, stayPosition, now/limit );
                    // On the leg to the stay point, z is fixed at the decoration's z plus 0.09
                    // instead of the lerped value.
                    position.z = decoparts.transform.localPosition.z + 0.09f;
                    SetPosition( position );
                    yield return null;
                }
            }
            yield return null;
        }
        else if( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP ||
                 routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP ) 
        {
            // These types run to the threshold and middle points, then jump the last leg to the
            // stay point.
            SetLookDirection( thresholdPosition );
            GotoRunningLiner( thresholdPosition, false, true );
            yield return null;
            SetLookDirection( middlePosition );
            GotoRunningLiner( middlePosition, false, true );
            yield return null;
            SetLookDirection( stayPosition );
            PlayJumpMotionAsync( stayPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
            yield return null;
        }

        // playing stays true from here until the lock is requested again for leaving.
        playing = true;

        if ( routineParam.actionType == CircusHouseWindow.ActionType.SIT )
        {
            // SIT moves the character 0.7 down and 0.1 along z from where it stopped.
            animeManager.PlayLoop( CharaAnime.Sit, false );
            Vector3 sitDownPosition = character.transform.localPosition;
            sitDownPosition += Vector3.forward * 0.1f;
            sitDownPosition.y += -0.7f;
            SetPosition( sitDownPosition );
        }
        else if ( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP )
        {
            // The sleeper faces right when the sleep point lies at greater x than the stay point
            // and left otherwise, then slides there over thresholdPointReachTime while SleepBegin
            // plays.
            Character.DIRECTION sitDirection = ( stayPosition.x < sleepPosition.x ) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
            character.Direction = sitDirection;
            animeManager.Play(CharaAnime.SleepBegin, null, false);

            float t    = 0.0f;
            float time = routineParam.thresholdPointReachTime;
            while( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( stayPosition, sleepPosition, t/time ) );
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Sleeping, false);
            yield return null;
        }
        else if ( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
        {
            decoHouse.OpenWindow();

            animeManager.PlayLoop( CharaAnime.Wait, false );
            yield return null;

            // Glad loops for a random 5 to 10 seconds or until an abort is requested; the
            // character faces left on a turned object and right otherwise.
            float waitTime   = Random.Range(5.0f, 10.0f);
            float nowTime    = 0.0f;
            float defTime    = 0.0f;
            float defMotionTime = animeManager.GetAnimeLength(CharaAnime.Glad);

            character.Direction = objManager.HasTurned ? Character.DIRECTION.Left : Character.DIRECTION.Right;

            animeManager.PlayLoop( CharaAnime.Glad, false );

            while ( nowTime < waitTime && !RequestingAbort() )
            {
                // defTime counts time within one Glad cycle and resets once it passes the
                // animation length, so particles start on the first frame and on the frame after
                // each reset: with a 1 s Glad and 0.3 s frames they fire on frames 1 and 5.
                if ( defTime == 0.0f )
                {
                    decoHouse.PlayParticles();
                }
                defTime += Time.deltaTime;
                nowTime += Time.deltaTime;

                if ( defMotionTime < defTime )
                {
                    defTime = 0.0f;
                }

                yield return null;
            }

            yield return null;

        }
        else if ( routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP )
        {
            animeManager.PlayLoop( CharaAnime.Wait, false );
            yield return null;

            float waitTime   = Random.Range(5.0f, 10.0f);
            float nowTime    = 0.0f;
            float defTime    = 0.0f;
            float defMotionTime = animeManager.GetAnimeLength(CharaAnime.Glad);

            character.Direction = objManager.HasTurned ? Character.DIRECTION.Left : Character.DIRECTION.Right;

            animeManager.PlayLoop( CharaAnime.Glad, false );

            while ( nowTime < waitTime && !RequestingAbort() )
            {
                if ( defTime == 0.0f )
                {
                    // Same timing as WINDOWJUMP, but the particles are placed with the parameter's
                    // raw stayPoint offset rather than the computed stayPosition.
                    decoHouse.SetPointParticles( routineParam.stayPoint );
                }
                defTime += Time.deltaTime;
                nowTime += Time.deltaTime;

                if ( defMotionTime < defTime )
                {
                    defTime = 0.0f;
                }

                yield return null;
            }

            yield return null;
        }

        if ( routineParam.actionType != CircusHouseWindow.ActionType.WINDOWJUMP &&
             routineParam.actionType != CircusHouseWindow.ActionType.TOWERJUMP )
        {
            // Integer Random.Range excludes the maximum, so MinStayCount 2 and MaxStayCount 5 give
            // 2, 3 or 4 stay animations, and equal bounds give the minimum; an abort request ends
            // the count early.
            int stayCount   = Random.Range( decoHouse.MinStayCount, decoHouse.MaxStayCount );
            while( stayCount-- > 0 && !RequestingAbort() )
            {
                RunAsyncAndBlockedResume( _StayAnimation(decoHouse.StayAnimTime) );
                yield return null;
            }
        }
 
		// From here the character is no longer playing, and the lock is held for the way out.
		decoHouse.RequestLockAnimation( true );
		playing = false;

        if ( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP ||
             routineParam.actionType == CircusHouseWindow.ActionType.TOWERJUMP )
        {
            SetLookDirection( entryPosition );
            // The jump types leave with a single jump straight to the entry point, using the
            // decoration's WindowJumpHeight.
            PlayJumpMotionAsync( entryPosition, DEFAULT_JUMP_SPEED, decoHouse.WindowJumpHeight );
            yield return null;
        }
        else if ( routineParam.actionType == CircusHouseWindow.ActionType.SIT )
        {
            // SIT retraces the way in: stay to middle with the same z pin, a 0.5 s wait, door
            // open, middle to threshold, then threshold to entry, with the door closed and the
            // lock released at the end.
            animeManager.PlayLoop( CharaAnime.Run, false );
            {
                float now = 0.0f;
                float limit = routineParam.stayPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    Vector3 position = Vector3.Lerp( stayPosition, middlePosition, now/limit );
                    position.z = decoparts.transform.localPosition.z + 0.09f;
                    SetPosition( position );
                    yield return null;
                }
            }
            yield return null;

            PlayLoop( CharaAnime.Wait );
            yield return new WaitForSeconds( 0.5f );

            decoHouse.OpenDoor();

            animeManager.PlayLoop( CharaAnime.Run, false );
            SetLookDirection( thresholdPosition );

            {
                float now = 0.0f;
                float limit = routineParam.thresholdPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    Vector3 position = Vector3.Lerp( middlePosition, thresholdPosition, now/limit );
                    SetPosition( position );
                    yield return null;
                }
            }

            yield return null;

            // The position is normalized once the character is back at the threshold, before the
            // last leg outside.
            SetNormalizePosition();

            animeManager.PlayLoop( CharaAnime.Run, false );
            SetLookDirection( entryPosition );

            {
                float now = 0.0f;
                float limit = routineParam.thresholdPointReachTime;
                while( now < limit )
                {
                    now += Time.deltaTime;
                    Vector3 position = Vector3.Lerp( thresholdPosition, entryPosition, now/limit );
                    SetPosition( position );
                    yield return null;
                }
            }

            yield return null;

            decoHouse.CloseDoor();
            decoHouse.RequestLockAnimation( false );

            GotoRunningLiner(entryPosition, false, true);

        }
        else if ( routineParam.actionType == CircusHouseWindow.ActionType.SLEEP )
        {

            // The explicit SetPosition after the loop puts the sleeper on stayPosition even when
            // the reach time is zero or less and the loop does not run.
            animeManager.Play(CharaAnime.SleepEnd, null, false);
            
            float t    = 0.0f;
            float time = routineParam.thresholdPointReachTime;
            while( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( sleepPosition, stayPosition, t/time ) );
                yield return null;
            }
            SetPosition( stayPosition );
            yield return null;

            // The sleeper looks around for 1 to 3 seconds, jumps down to the threshold and runs
            // out to the entry point.
            LookAround( Random.Range( 1.0f, 3.0f ), true );
            yield return null;

            // シーンに向き変える
            SetLookDirection( entryPosition );
            PlayJumpMotionAsync( thresholdPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
            yield return null;
            
            SetLookDirection( entryPosition );
            GotoRunningLiner( entryPosition, false, true );
            yield return null;
        }
        
        // _EndAnime runs for every action type, and the window opened for WINDOWJUMP is only
        // closed after it.
        RunAsyncAndBlockedResume( _EndAnime() );

        if ( routineParam.actionType == CircusHouseWindow.ActionType.WINDOWJUMP )
        {
            decoHouse.CloseWindow();
        }

        yield return null;
	}

    IEnumerator _EndAnime()
    {
		// Range(0,4): Surprise, FarmCare or Tumble on 0, 1 or 2, and no extra animation on 3.
		switch ( Random.Range( 0, 4 ) )
		{
			case 0:
				PlayAnimeAsync( CharaAnime.Surprise, false );
				yield return null;
				break;
			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare, false );
				yield return null;
				break;
			case 2:
				PlayAnimeAsync( CharaAnime.Tumble, false );
				yield return null;
				break;
		}

        yield return null;
    }

    /// <summary>
    /// Starts the decoration's own animation, waits animTime measured by summed frame times, then
    /// pauses a random 0.1 to 0.5 s before the caller's next round.
    /// </summary>
    protected IEnumerator _StayAnimation( float animTime )
    {
        CircusHouseWindow   decoHouse   = decoparts as CircusHouseWindow;
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayAnimation();
        while( now < limit )
        {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
    }
    private void UpdateCharacterDivision( bool IsEnteringRoom )
    {
        if ( IsEnteringRoom )
        {
            character.SetBack();
            if ( objManager.HasTurned )
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if ( objManager.HasTurned )
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

}
