/*
 * Drives a character through a circus-house decoration in one of two routines, chosen by the
 * routine parameter's action type: a slide ride through the house, or a stop inside with the
 * window open and confetti. DecopartsRoutine stores the decoration, the parameter and the entry
 * point in fields. The routines then move the character through waypoint lists, with door, lock
 * and light calls placed around the moves. OnDecopartsMoving and OnFinished read the same fields
 * to put the character and the decoration back, so they only act fully after DecopartsRoutine has
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_CircusHouseLoud : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set by DecopartsRoutine with an `as` cast, so it is null when the decoration is of another
    /// type; OnFinished and OnDecopartsMoving check for null before using it.
    /// </summary>
    private CircusHouseLoud              m_Decoparts;
    private CircusHouseLoud.RoutineParam m_Param;
    /// <summary>
    /// Stays zero until DecopartsRoutine copies the parameter's entry point; OnDecopartsMoving puts
    /// the character here and _StayMode ends its walk back here.
    /// </summary>
    private Vector3                      m_EntryPos = Vector3.zero;

    /// <summary>
    /// param and resume are not used here; the routine parameter reaches this state through
    /// DecopartsRoutine instead.
    /// </summary>
    public CharacterState_Decoparts_CircusHouseLoud( Character chara, CharacterAnimeManager anime, object param, bool resume )
         : base( chara, anime, CharacterState.Decoparts_CircusHouseLoud )
    {
    }

    /// <summary>
    /// Finish receives the parameter's useMask, so it is only called once both the decoration and
    /// the parameter have been stored.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();

        if ( m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish( m_Param.useMask );
        }
    }

    /// <summary>
    /// When the decoration is moved, the character is snapped back to the entry point and the house
    /// gets unit scale and zero rotation, a reset door and phenom object, stopped Ferris animations
    /// and a closed window, all before the base behaviour runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        SetPosition( m_EntryPos );

        if ( m_Decoparts != null )
        {
            m_Decoparts.transform.localScale    = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );

            m_Decoparts.ResetDoor();
            m_Decoparts.ResetPhenomObject();
            m_Decoparts.StopFerrisAnimations();
            m_Decoparts.CloseWindow();
        }

        // baseの実装は非同期で走らせない
        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        // Both casts give null on a type mismatch, and m_Param is read right away, so the
        // parameter must be a CircusHouseLoud.RoutineParam.
        m_Decoparts    = decoparts as CircusHouseLoud;
        m_Param        = param_  as CircusHouseLoud.RoutineParam;
        m_EntryPos     = m_Param.entryPoint;

        // SLIDE runs the slide ride, and ENTERING and ENTERING2 run the stay routine with
        // enteringParams entries 0 and 1; any other action type does nothing and the routine ends
        // at once.
        switch( m_Param.actionType )
        {
            case CircusHouseLoud.ActionType.SLIDE:
                RunAsyncAndBlockedResume( _WindowMode() );
                yield return null;
                break;
            case CircusHouseLoud.ActionType.ENTERING:
                RunAsyncAndBlockedResume(_StayMode(0) );
                yield return null;
                break;
            case CircusHouseLoud.ActionType.ENTERING2:
                RunAsyncAndBlockedResume(_StayMode(1) );
                yield return null;
                break;
        }
    }

    /// <summary>
    /// Turns the character into the room (back view) or out of it (front view); left or right
    /// follows objManager.HasTurned, and leaving mirrors entering, e.g. unturned: entering faces
    /// left, leaving faces right.
    /// </summary>
    private void UpdateCharacterDivision( bool IsEnteringRoom )
    {
        if ( IsEnteringRoom )
        {
            character.SetBack();
            if ( objManager.HasTurned )
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if ( objManager.HasTurned )
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }

    IEnumerator _WindowMode()
    {
        CircusHouseLoud.EnteringAndSlide param = m_Param.enteringAndSlideParams;
        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPosition = param.thresholdPoints;
        List<Vector3> actionPosition = param.actionPoints;
        Vector3 stayPosition = param.exitPoint;

        // 入口へランニングで向かいます(最短距離・SlowRunはfalse)
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false, 1f, false );
        yield return null;

        UpdateCharacterDivision( true );

        // 到着したらドアの前で立ち止まる
        animeManager.PlayLoop( CharaAnime.Wait );
        yield return new WaitForSeconds( 0.5f );

        // The door only opens once the decoration reports it is no longer animating; the lock
        // stays requested until the character is inside and the door is closed again.
        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() )
        {
            yield return null;
        }

        // 部屋に侵入
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize( thresholdPosition.ToArray(), false, 1f, false );
        yield return null;
        
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false );

        // playing and the light stay on from the moment the door closes behind the character until
        // the character may leave the room.
        playing = true;
        m_Decoparts.SetLight( true );

        // 座るポジションへ移動
        GotoRunningLinerNoNormalize( actionPosition.ToArray(), false, 1f, false );
        yield return null;

        // 待機モーション
        animeManager.PlayLoop( CharaAnime.Wait );
        yield return null;

        // 座るポジションまで移動
        m_Decoparts.PlayWheelAnimations();
        m_Decoparts.PlayGondolaAnimation();
        
        // The shadow stays hidden for the rest of the ride and only comes back through
        // RestoreShadow in OnFinished or OnDecopartsMoving.
        HideShadow();

        foreach ( CircusHouseLoud.Route route in param.slidingPoints )
        {
            Vector3 fromPosition = GetPosition();
            Vector3 toPosition   = route.p; 
            // On a turned decoration the route's rotation is mirrored by negating it.
            float   charaRotate  = m_Decoparts.IsTurned() ? -route.charaRotate : route.charaRotate;

            // The left/right flag is true when the next point lies at a smaller x than the current
            // position, and reverseLR inverts it for that route.
            Character.DIRECTION beforeDirection = character.Direction;
            // ここで向きを切り替えるよ
            character.SetLeftOrRight( (fromPosition.x > toPosition.x) ^ route.reverseLR );
            character.SetFrontOrBack( route.isFront );
            Character.DIRECTION currentDirection = character.Direction;
            // 向きが切り替わったら画像更新しちゃう
            if( currentDirection != beforeDirection )
            {
                // The image is only refreshed when the direction actually changed.
                animeManager.UpdateImage();
            } 
            // Duration is the x/y distance divided by slideSpeed, with z ignored: from (0,0,0) to
            // (3,4,9) at slideSpeed 2 the distance is 5 and the move takes 2.5; the target also
            // gets the sitdown offset after RevisionTurn.
            PlayAnimeAndTransformAsync( CharaAnime.Sit2, toPosition + m_Decoparts.RevisionTurn( m_Decoparts.sitdownOffset ), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude/route.slideSpeed );
            yield return null;
        }

        m_Decoparts.RequestLockAnimation( true );

        // Leaving waits both for the animation to stop and for CanExitRoom.
        while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
        {
            yield return null;
        }

        playing = false;
        m_Decoparts.SetLight( false );

        SetNormalizePosition();

        // Range(0,4) gives 0 to 3: FarmCare on 0 or 1 (half the time), Tumble then Surprise on 2,
        // and no extra animation on 3.
        switch ( Random.Range( 0, 4 ) )
        {
            case 0:
            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;
            case 2:
                PlayAnimeAsync( CharaAnime.Tumble, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.Surprise, false );
                yield return null;
                break;
        }

        // 終了位置を設定
        GotoRunningLinerNoNormalize(stayPosition, false, 1f, false);
        yield return null;
    }

    /// <summary>
    /// 立ち止まるタイプ
    /// </summary>
    IEnumerator _StayMode( int index )
    {
        // index is 0 for ENTERING and 1 for ENTERING2, so enteringParams needs at least two
        // entries for ENTERING2.
        CircusHouseLoud.Entering param = m_Param.enteringParams[index];
        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPositions = param.thresholdPoints;
        List<Vector3> actionPositions = param.actionPoints;
        Vector3 stayPosition = param.stayPoint;

        // 入口へランニングで向かいます(最短距離・SlowRunはfalse)
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false, 1f, false );
        yield return null;

        UpdateCharacterDivision( true );

        // 到着したらドアの前で立ち止まる
        animeManager.PlayLoop( CharaAnime.Wait );
        yield return new WaitForSeconds( 0.5f );

        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() )
        {
            yield return null;
        }

        // 部屋に侵入
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize( thresholdPositions.ToArray(), false, 1f, false );
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false );

        playing = true;
        m_Decoparts.SetLight( true );

        // 座るポジションへ移動
        GotoRunningLinerNoNormalize( actionPositions.ToArray(), false, 1f, false );
        yield return null;
        // 立ち止まる位置へ遷移する
        GotoRunningLinerNoNormalize(stayPosition, false, 1f, false);
        yield return null;
        // 待機モーション
        animeManager.PlayLoop( CharaAnime.Wait );
        // After reaching the stay point, the character is pushed 0.1 along z and turned to face
        // out of the room before the window opens.
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition( sitDownPosition );

        UpdateCharacterDivision( false );
 
        m_Decoparts.OpenWindow();
        m_Decoparts.SetConfetti( true );
        yield return null;

        // The window stays open with confetti for one frame plus two seconds.
        yield return new WaitForSeconds(2f);
        m_Decoparts.CloseWindow();

        yield return null;
        // The stay time is a random float between minStaySec and maxStaySec.
        WaitForSecondWithRequestingAbort( Random.Range(param.minStaySec, param.maxStaySec) );

        yield return null;
        m_Decoparts.RequestLockAnimation( true );

        while ( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() )
        {
            yield return null;
        }

        playing = false;
        m_Decoparts.SetLight( false );

        // 入り口から戻る
        actionPositions.Reverse();
        // Reverse works in place on the lists held by the parameter, so the way out walks the same
        // action, threshold and door points in opposite order.
        GotoRunningLinerNoNormalize( actionPositions.ToArray(), false, 1f, false );
        yield return null;

        thresholdPositions.Reverse();
        GotoRunningLinerNoNormalize( thresholdPositions.ToArray(), false, 1f, false );
        yield return null;

        // 部屋から撤退
        m_Decoparts.OpenDoor();

        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize( toDoorPositions.ToArray(), false, 1f, false );
        yield return null;

        // 退場位置を設定
        GotoRunningLinerNoNormalize( m_EntryPos, false, 1f, false );
        yield return null;

        // Only after the run back to the stored entry point is the position normalized, the door
        // closed and the lock released.
        SetNormalizePosition();

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation( false );

        // Range(0,4): Glad on 0, FarmCare on 1, Tumble then Surprise on 2 and nothing on 3, each a
        // quarter of the time.
        switch ( Random.Range( 0, 4 ) )
        {
            case 0:
                PlayAnimeAsync( CharaAnime.Glad, false );
                yield return null;
                break;
            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare, false );
                yield return null;
                break;
            case 2:
                PlayAnimeAsync( CharaAnime.Tumble, false );
                yield return null;
                PlayAnimeAsync( CharaAnime.Surprise, false );
                yield return null;
                break;
        }
    }
}
