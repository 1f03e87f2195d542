/*
 * Plays a character's trip through a many-door house: it runs to the entry point, waits
 * WaitTimeOnTop seconds, follows the param's StartRoute and then, unless an abort was requested,
 * its ReverseRoute. Each route step aims the character, may open a door or window, moves or acts
 * according to its ActionState, may close it again, and may end the route. The exit field links
 * the two: if neither route reached an end step, the character is handed to GotoDecoparts;
 * otherwise it plays a random animation and walks to the end point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------
//
//--------------------------------------
public class CharacterState_Decoparts_ManyDoorHouse : CharacterState_DecopartsBase {
    ////////////////////////////////////////
    //
    //Public
    //
    ////////////////////////////////////////

    public CharacterState_Decoparts_ManyDoorHouse( Character chara
                                                 , CharacterAnimeManager anime
                                                 , object param
                                                 , bool resume )
        : base( chara, anime, CharacterState.Decoparts_ManyDoorHouse ) { }

    //--------------------------------------------------------
    public override void OnFinished () {
        RestoreShadow();
        base.OnFinished();
        SetRotate( 0f );

        // m_Param is only set once DecopartsRoutine has run, so a state that finishes before then
        // skips Finish.
        if ( (decoparts != null) && (m_Param != null) ) {
            ( decoparts as ManyDoorHouse ).Finish( m_Param.useFlag, m_Param.index );
        }
    }

    //--------------------------------------------------------
    protected override IEnumerator OnDecopartsMoving () {
        // The shadow is turned on here because a JUMP step switches it off in flight and can be
        // interrupted before it turns it back on.
        RestoreShadow();
        SetRotate( 0f );
        animeManager.SetActiveShadow( true );

        if ( decoparts != null ) {
            ( decoparts as ManyDoorHouse ).KillPlay();
        }
        // This method has no yield, so the lines above run as soon as it is called, and the caller
        // iterates the base enumerator directly.
        return base.OnDecopartsMoving();
    }

    //--------------------------------------------------------
    protected override IEnumerator DecopartsRoutine ( object param_, bool resumed ) {
        //インスタンス取得
        m_Decoparts = decoparts as ManyDoorHouse;

        //パラメータ取得
        m_Param = param_ as ManyDoorHouse.RoutineParam;

        //入場地点
        Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.EntryPoint;

        //エンド地点
        Vector3 endPoint = (m_Decoparts.transform.localPosition + m_Param.EndPoint);

        //キャラクター入場位置へ移動
        GotoRunningLiner( entryPoint, false, true );
        animeManager.PlayLoop( CharaAnime.Wait, false );

        //屋根に登る待ち時間
        yield return new WaitForSeconds( m_Decoparts.WaitTimeOnTop );

        //入場
        RunAsyncAndBlockedResume( _GoRoute( m_Param.StartRoute ), null, null );
        yield return null;

        //終了リクエストされた場合を考慮して再チェック
        if ( !RequestingAbort() ) {
            //退場
            RunAsyncAndBlockedResume( _GoRoute( m_Param.ReverseRoute ), null, null );
            yield return null;

            //体を戻す
            if ( exit == false ) {
                // Reached when neither route hit an end step: the character is handed to the
                // GotoDecoparts state and this state exits.
                character.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param( objManager ) );
                yield return null;
                Exit();
                yield return null;
            }

            //終了
            if ( exit ) {
                // An end step in StartRoute only stops that route, and ReverseRoute still runs, so
                // exit is true here if either route hit one; it is cleared before the closing
                // animation.
                exit = false;
                //アニメーション
                RunAsyncAndBlockedResume( _RandomAnimation(), null, null );
                yield return null;

                //立つ場所に向けて向きべき
                SetLookDirection( endPoint );

                //立つ場所へ移動
                GotoWalkLiner( endPoint );
                yield return null;
            }
        }
    }

    ////////////////////////////////////////
    //
    //Private
    //
    ////////////////////////////////////////

    private IEnumerator _GoRoute( ManyDoorHouse.Route[] pRoutes, bool reverse = false ) {
        //--------------------------------------------------------
        //ルートデータ数分回す
        for ( int i = 0; i < pRoutes.Length; ++i ) {
            //指定したルート取得
            ManyDoorHouse.Route _Route = pRoutes[ i ];

            //アクション状態を一時保存
            ManyDoorHouse.ActionState _State = _Route.State;

            // Each step moves from wherever the character stands now to the step's Point, which,
            // unlike the entry and end points, gets no house offset added.
            ManyDoorHouse.ActionState _Action = _State;

            //現在位置
            Vector3 _FromPoint = GetPosition();

            //目標位置
            Vector3 _ToPoint = _Route.Point;

            //ベースアニメ
            CharaAnime _BaseAnime = CharaAnime.Run;

            //進む方向設定
            character.Direction = _GetDirection( _FromPoint, _ToPoint );

            //正面に振り向く
            if ( _Route.IsSetFront ) {
                // A front-facing step overrides the travel direction: Right on a turned house,
                // Left otherwise; JUMP steps use the opposite pair.
                character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
                yield return null;
            }

            //エフェクトのみドアを開く
            if ( _Route.DoorOpen ) {
                // The second argument of the door and window events is false to open and true to
                // close, matching the closing calls below.
                m_Decoparts.DoorEvents( _Route.DoorIndex, false );
                yield return null;
            }

            //アニメーションドアを開く
            if ( _Route.AnimeDoorOpen == true ) {
                //アニメーションクリップの長さを渡す
                float _time = m_Decoparts.GetAnimationClip( _Route.DoorIndex, false );
                
                //すでにドアが閉まっていたら
                if ( m_Decoparts.GetCurrentDoor( _Route.DoorIndex ).DoorState == ManyDoorHouse.Door.State.CLOSE ) {
                    // The open animation and its wait run only while the door is CLOSE, so an
                    // already open door costs no time.
                    m_Decoparts.DoorAnimeEvents( _Route.DoorIndex, false );//開く判定
                    // _SimpleWait waits twice the clip length while looping Wait: a 0.5 second
                    // clip holds the character for about 1 second.
                    RunAsyncAndBlockedResume( _SimpleWait( _time ), null, null );
                }

                yield return null;
            }

            //アニメーション窓を開く
            if ( _Route.AnimeWindowOpen == true ) {
                //アニメーションクリップの長さを渡す
                float _time = m_Decoparts.GetAnimationWindowClip( _Route.DoorIndex, false );
                
                //窓が閉まっていたら
                if ( m_Decoparts.GetCurrentDoor( _Route.DoorIndex ).DoorState == ManyDoorHouse.Door.State.CLOSE ) {
                    // The window branch also checks the state of the door at the same index, read
                    // through GetCurrentDoor.
                    m_Decoparts.WindowAnimeEvents( _Route.DoorIndex, false );//開く判定
                    RunAsyncAndBlockedResume( _SimpleWait( _time ), null, null );
                }

                yield return null;
            }

            //ドア以外を使っているならポイントライトを発光させる
            if ( !m_Decoparts.UseAnimationDoor ) {
                // On a house without animated doors this runs on every step, whatever the step's
                // action.
                m_Decoparts.LightUp();
            }
            yield return null;


            //アクション可変
            switch ( _Action ) {
                //通常移動
                case ManyDoorHouse.ActionState.RUN:
                case ManyDoorHouse.ActionState.CRAWL:
                case ManyDoorHouse.ActionState.WALK:
                    // RUN keeps the Run animation set above, CRAWL picks the back or front crawl
                    // from the direction just set, and WALK uses Walk.
                    if ( _Action == ManyDoorHouse.ActionState.CRAWL ) {
                        //進む方向に合わせて向きを代入
                        _BaseAnime = ( character.IsBack() || character.Direction == Character.DIRECTION.BackLeft || character.Direction == Character.DIRECTION.BackRight )
                                     ? CharaAnime.CrawlBack
                                     : CharaAnime.CrawlFront;
                    }
                    else if ( _Action == ManyDoorHouse.ActionState.WALK ) {
                        _BaseAnime = CharaAnime.Walk;
                    }

                    animeManager.PlayLoop( _BaseAnime, false );

                    //自力で移動
                    float _Now_Time  = 0f;
                    float _Move_Time = _Route.ReachTime;

                    while ( _Now_Time < _Move_Time ) {
                        _Now_Time += Time.deltaTime;
                        // Vector3.Lerp clamps its fraction to 0..1, so the last frame lands
                        // exactly on the target: with ReachTime 1.0 and 0.3 second frames the
                        // fractions are 0.3, 0.6, 0.9, then 1.2 clamped to 1. A ReachTime of 0 or
                        // less skips the loop and leaves the character at its start.
                        Vector3 _Position = Vector3.Lerp( _FromPoint, _ToPoint, _Now_Time / _Move_Time );
                        SetPosition( _Position );

                        yield return null;
                    }

                    yield return null;
                    break;

                //座る
                case ManyDoorHouse.ActionState.SIT:
                case ManyDoorHouse.ActionState.OUTSIDE_SIT:
                    _BaseAnime = CharaAnime.Sit;

                    animeManager.PlayLoop( _BaseAnime, false );
                    // The sit loop starts first, then the step holds for the house's play time.
                    RunAsyncAndBlockedResume( _SitAction( m_Decoparts.GetPlayTime(), _BaseAnime ), null, null );
                    yield return null;
                    break;

                //何かする
                case ManyDoorHouse.ActionState.ACTION:
                    _BaseAnime = CharaAnime.Wait;

                    animeManager.PlayLoop( _BaseAnime, false );
                    // Action steps cycle random poses for the house's play time.
                    RunAsyncAndBlockedResume( _WaitAction( m_Decoparts.GetPlayTime() ), null, null );
                    yield return null;
                    break;

                //普通のジャンプ・横移動ジャンプ
                case ManyDoorHouse.ActionState.NORMAL_JUMP:
                    Vector3 _Offset = Vector3.zero;

                    //ジャンプで移動
                    PlayJumpMotionAsync( _ToPoint + _Offset, _Route.JumpSpeed );
                    yield return null;

                    break;
                    
                //寝る
                case ManyDoorHouse.ActionState.SLEEP:
                    Character.DIRECTION _SitDirection;
                    // Faces right or left by x, and, unlike _GetDirection, adds Back only when the
                    // target lies 0.3 or more below the start.
                    _SitDirection = ( ( ( _FromPoint.x < _ToPoint.x ) ? Character.DIRECTION.Right : Character.DIRECTION.Left )
                                    | ( ( _FromPoint.y < ( _ToPoint.y + 0.3f ) ) ? Character.DIRECTION.Front : Character.DIRECTION.Back ) );

                    character.Direction = _SitDirection;

                    // SleepBegin plays while the character slides to the target, then Sleeping
                    // loops from the exact target for the play time.
                    animeManager.Play( CharaAnime.SleepBegin );

                    //自力で移動
                    float _MoveTime2 = 0f;
                    float _MaxTime2  = _Route.ReachTime;

                    while ( _MoveTime2 < _MaxTime2 ) {
                        _MoveTime2 += Time.deltaTime;
                        SetPosition( Vector3.Lerp( _FromPoint, _ToPoint, _MoveTime2 / _MaxTime2 ) );

                        yield return null;
                    }

                    //目標位置を代入
                    animeManager.PlayLoop( CharaAnime.Sleeping, false );

                    SetPosition( _ToPoint );

                    WaitForSecondWithRequestingAbort( m_Decoparts.GetPlayTime() );
                    yield return null;
                    yield return null;

                    break;

                //窓から出ていく
                case ManyDoorHouse.ActionState.JUMP:
                    // The curve's control point is the midpoint of start and end, plus half of
                    // JumpOffset, plus twice the character's jump vector, which gives a quadratic
                    // arc.
                    Vector3 jumpPosition  = (_FromPoint + _ToPoint + m_Decoparts.JumpOffset) * 0.5f + Character.JumpVector * 2f;
                    Bezier2 bezier        = new Bezier2( _FromPoint, jumpPosition, _ToPoint );
                    // The flight lasts exactly one length of the JumpThrough clip.
                    float   time          = animeManager.GetAnimeLength(CharaAnime.JumpThrough);

                    // Faces the opposite way from front-facing steps: Left on a turned house,
                    // Right otherwise.
                    character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

                    animeManager.Play(CharaAnime.Jump1);
                    // Waits for the take-off clip to finish before the character leaves the
                    // ground.
                    while (animeManager.IsPlaying())
                    {
                        yield return null;
                    }

                    animeManager.PlayLoop(CharaAnime.JumpThrough, false);
                    animeManager.SetActiveShadow(false);

                    for (float curTime = 0f; curTime < time; curTime += Time.deltaTime)
                    {
                        float timeRate = Mathf.Clamp01(curTime / time);
                        Vector3 point = bezier.GetPointAtTime(timeRate);

                        SetPosition(point);

                        yield return null;
                    }

                    // The loop stops before the fraction reaches 1, so the end point is set
                    // explicitly before landing.
                    SetPosition( bezier.GetPointAtTime(1.0f) );
                    animeManager.Play(CharaAnime.Jump3);
                    while (animeManager.IsPlaying())
                    {
                        yield return null;
                    }

                    animeManager.SetActiveShadow(true);
                    yield return null;
                    break;
            }

            //ジャンプ移動と睡眠の後は閉める処理をしない
            if ( _Action != ManyDoorHouse.ActionState.NORMAL_JUMP && _Action != ManyDoorHouse.ActionState.SLEEP ) {
                //エフェクトのみドアを閉める
                if ( _Route.DoorClose ) {
                    // Doors and windows stay open after NORMAL_JUMP and SLEEP steps, even when
                    // their close flags are set.
                    m_Decoparts.DoorEvents( _Route.DoorIndex, true );
                    yield return null;
                }

                //アニメーションドアを閉める
                if ( _Route.AnimeDoorClose ) {
                    m_Decoparts.DoorAnimeEvents( _Route.DoorIndex, true );
                    yield return null;
                }

                //アニメーション窓を閉める
                if ( _Route.AnimeWindowClose ) {
                    m_Decoparts.WindowAnimeEvents( _Route.DoorIndex, true );
                    yield return null;
                }
            }

            //終了フラグが立っていたら
            if ( _Route.end ) {
                // An end step stops this route at once, skipping any later steps, and makes
                // DecopartsRoutine take the closing branch instead of handing off to
                // GotoDecoparts.
                exit = true;
                yield break;
            }
        }
    }
    //--------------------------------------------------------
    //
    //--------------------------------------------------------
    private Character.DIRECTION _GetDirection ( Vector3 from, Vector3 to ) {
        // The y test gives Back whenever the target is higher or less than 0.3 below the start:
        // going from y 1.0 to y 0.8 gives Back, while going to y 0.6 gives Front.
        Character.DIRECTION _Direction = ( ( ( from.x < to.x ) ? Character.DIRECTION.Right : Character.DIRECTION.Front )
                          | ( ( from.y < ( to.y + 0.3f ) ) ? Character.DIRECTION.Back : Character.DIRECTION.Front ) );

        return _Direction;
    }

    //--------------------------------------------------------
    //
    //--------------------------------------------------------
    private IEnumerator _RandomAnimation () {
        // Integer Random.Range(0, 3) yields 0, 1 or 2, so one of the three cases always runs.
        switch ( UnityEngine.Random.Range( 0, 3 ) ) {
            case 0:
                PlayAnimeAsync( CharaAnime.Glad );
                yield return null;
                break;
            case 1:
                PlayAnimeAsync( CharaAnime.FarmCare );
                yield return null;
                break;
            case 2:
                PlayAnimeAsync( CharaAnime.Surprise );
                yield return null;
                break;
        }
        yield return null;
    }

    //----------------------------------
    //
    //----------------------------------
    //時間を渡すだけの待ち時間
    private IEnumerator _SimpleWait ( float time ) {
        float _t = 0;

        animeManager.PlayLoop( CharaAnime.Wait, false );

        // The loop runs for twice the given time, not once.
        while ( _t < time * 2 ) {
            _t += Time.deltaTime;
            yield return null;
        }
    }

    //----------------------------------
    //ダンスや何か中途で行動する
    //----------------------------------
    private IEnumerator _WaitAction ( float pInterval ) {
        //何かのアクションが始まる時間
        float _PlayTime = pInterval;

        //経過時間
        float _NowTime = 0f;

        //アクションタイマー
        float _ActionTime = 0f;

        //行動の間隔乱数
        float _ActionInterval = 0f;

        //ダンスが終わるまで繰り返す
        while ( _NowTime < _PlayTime ) {
            //一周したら
            if ( _ActionTime == 0 ) {
                // Runs when _ActionTime is zero, which happens on the first frame and on the frame
                // after a pose's interval has elapsed; each pose holds for four times its clip
                // length, so a 0.5 second FastTurn lasts 2 seconds.
                switch ( UnityEngine.Random.Range( 0, 4 ) ) {
                    //取り合えず振り返り
                    case 0:
                        _ActionInterval = animeManager.GetAnimeLength( CharaAnime.FastTurn ) * 4;
                        animeManager.PlayLoop( CharaAnime.FastTurn, false );
                        break;
                    //取り合えず決めポーズ
                    case 1:
                        _ActionInterval = animeManager.GetAnimeLength( CharaAnime.SigPose ) * 4;
                        animeManager.PlayLoop( CharaAnime.SigPose, false );
                        break;
                    //漁師（釣り成功）
                    case 2:
                        _ActionInterval = animeManager.GetAnimeLength( CharaAnime.FishingSuccess ) * 4;
                        animeManager.PlayLoop( CharaAnime.FishingSuccess, false );
                        break;
                    //最終的にダンス
                    case 3:
                        _ActionInterval = animeManager.GetAnimeLength( CharaAnime.Dance ) * 4;
                        animeManager.PlayLoop( CharaAnime.Dance, false );
                        break;
                }

            }

            //どちらも進める
            _NowTime    += Time.deltaTime;
            _ActionTime += Time.deltaTime;

            //一周したら
            if ( _ActionInterval < _ActionTime ) {
                // Resetting to exactly 0 triggers a new random pose on the next frame; the last
                // pose is cut off when the overall play time runs out.
                _ActionTime = 0;
            }

            //更新
            yield return null;
        }

        yield return null;
    }

    //----------------------------------
    //おすわりアクション（すぐ終わるやつ）
    //----------------------------------
    private IEnumerator _SitAction ( float interval, CharaAnime pAnime ) {
        //何かのアクションが始まる時間
        float _WaitTime = interval;

        //経過時間
        float _NowTime = 0f;

        //失礼かもしれないが仮初期化
        float _DefTime       = 0f;
        // The wait lasts interval seconds; _DefTime only cycles with the clip length and does not
        // end the loop.
        float _DefMotionTime = animeManager.GetAnimeLength( pAnime );

        //待ち時間が終わるまで繰り返す
        while ( _NowTime < _WaitTime ) {
            //どちらも進める
            _DefTime += Time.deltaTime;
            _NowTime += Time.deltaTime;

            //モーションが終わるまで回す
            if ( _DefMotionTime < _DefTime ) {
                _DefTime = 0;
            }

            yield return null;
        }
    }

    //----------------------------------
    //
    //----------------------------------
    private void UpdateCharacterDivision( bool IsEnteringRoom ) {

        // Entering faces back and to the left on a turned layout; leaving faces front and to the
        // opposite side.
        if(IsEnteringRoom)
        {
            character.SetBack();

            if( objManager.HasTurned == true)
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

            if ( objManager.HasTurned == true ) {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

    ////////////////////////////////////////
    //
    //変数宣言
    //
    ////////////////////////////////////////

    //----------------------------------
    //Private
    //----------------------------------
    private ManyDoorHouse.RoutineParam m_Param;
    /// <summary>
    /// Set at the start of DecopartsRoutine and read by _GoRoute for doors, timing and facing.
    /// </summary>
    private ManyDoorHouse m_Decoparts;
    /// <summary>
    /// Set by _GoRoute when a step has end set; DecopartsRoutine reads and clears it to choose
    /// between the closing animation and handing off to GotoDecoparts.
    /// </summary>
    private bool exit;
}
