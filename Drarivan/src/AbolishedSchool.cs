/*
 * Runs a decoration that characters walk into through one of several slots, play a randomly chosen
 * animation at, and leave, while the same object drives wall clocks from the device's local time.
 * IsUsable checks occupancy and distance, reserves a free slot in enteringCount and isEntry, and
 * returns a RoutineParam wrapped by CreateParam; Finish(index) releases that slot again.
 * OpenDoor/CloseDoor and OpenWindow/CloseWindow keep counters, so the door or window stays open
 * while any user still holds it. Awake must run first, because it sizes isEntry from attracts and
 * the other methods index it. Update refreshes the clock hands every fifth frame and starts an
 * hourly chime coroutine when the hour turns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AbolishedSchool : DecopartsManager {

    [Serializable]
    private
    class Clock {
        public exSprite minuteHand;
        public exSprite hourHand;
    }
    
    [Serializable]
    private
    class CharacterRoutes {
        public Vector3[] route;
    }

    /// <summary>
    /// One character's route through a single slot: the points are already passed through
    /// RevisionTurn, and the animation and its time bounds are fixed when IsUsable builds it.
    /// </summary>
    public class RoutineParam {
        public int pointIndex;
        public Vector3 entryPoint;
        public Vector3[] inPoints;
        public Vector3 actionWaitPoint;
        public Vector3 actionPoint;
        public Vector3[] outPoints;
        public Vector3 exitPoint;
        public CharaAnime anime;
        public float minActionTime;
        public float maxActionTime;
    }

    //他の使用者がいても使用可能かどうか。
    [SerializeField]
    private bool simultaneousUse;
    /// <summary>
    /// Indexed per slot: IsUsable reads entryPoint, actionWaitPoint, actionPoint and exitPoint at
    /// every index below attracts, so each needs at least attracts elements. inPoints and outPoints
    /// are shared by all slots.
    /// </summary>
    [SerializeField]
    private Vector3[] entryPoint;

    [SerializeField]
    private Vector3[] inPoints;

    [SerializeField]
    private Vector3[] outPoints;

    [SerializeField]
    private Vector3[] actionWaitPoint;

    [SerializeField]
    private Vector3[] actionPoint;

    [SerializeField]
    private Vector3[] exitPoint;

    /// <summary>
    /// 設定可能なアニメ
    /// </summary>
    [SerializeField]
    private CharaAnime[] charaAnime;
    /// <summary>
    /// アニメ再生時間(下限)
    /// </summary>
    [SerializeField]
    private float minActionTime;

    [SerializeField]
    private float maxActionTime;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_AbolishedSchool;
    /////ついでに時計も用意
    [SerializeField]
    private Clock[] clocks;

    [SerializeField]
    private SoundManager.SE timeSignalSE;

    [SerializeField]
    private float timeSignalInterval;

    //カウンタ管理で、複数扉や窓に対応

    //扉の管理用
    [SerializeField]
    private GameObject door_close = null;
    [SerializeField]
    private GameObject door_open = null;
    /// <summary>
    /// Number of characters holding a slot; IsUsable raises it and Finish lowers it.
    /// </summary>
    private int enteringCount = 0;
    /// <summary>
    /// Open requests not yet matched by CloseDoor; the door shows closed only when this falls to
    /// zero.
    /// </summary>
    private int openingDoorCount = 0;

    //窓の管理
    [SerializeField]
    private GameObject window_close = null;
    [SerializeField]
    private GameObject window_open = null;
    private int actionCount = 0;

    //エントランス補完
    private List<bool> isEntry = new List<bool>();

    //夜のギミックのアニメーション用
    [SerializeField]
    private string[] animNames;
    [SerializeField]
    private Animation[] phenomAnimations;
    [SerializeField]
    private Animation[] windowAnimations;
    private Animation decoAnimation;
    /// <summary>
    /// Base orientations for the clock hands, tilted and turned left or right in Start;
    /// _CalculateHandRotate adds the hand angle on top.
    /// </summary>
    private Quaternion eyeRotateLeft = Quaternion.identity;
    private Quaternion eyeRotateRight = Quaternion.identity;

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn( entryPoint );
    }

    /// <summary>
    /// With simultaneousUse the object counts as busy only when every slot is taken; otherwise a
    /// single user already makes it busy.
    /// </summary>
    public override bool IsBusy() {
        if( simultaneousUse ) {
            return IsAllBusy();
        }

        return enteringCount > 0;
    }

    public override bool IsAllBusy() {
        // For example, with attracts 2 and two reserved slots this returns true.
        return enteringCount >= attracts;
    }

    /// <summary>
    /// Only shared use tracks each slot separately; exclusive use reports the whole object's state
    /// for every index.
    /// </summary>
    public override bool IsBusyByEntryPoint( int entryPointIndex ) {
        if( simultaneousUse ) {
            return isEntry[entryPointIndex];
        }
        return IsBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsBusy();
    }

    /// <summary>
    /// コルーチン完了時に呼ばれ、
    /// 各インタラクションの終了を登録
    /// </summary>
    public void Finish( int index ) {
        enteringCount--;
        // Clamped so an extra Finish call cannot push the count below zero.
        if( enteringCount < 0 ) {
            enteringCount = 0;
        }
        isEntry[index] = false;
    }

    /// <summary>
    /// 何かしら問題が起きた時、外部から強制的に終了する用。
    /// </summary>
    public void Finish() {
        // Forced reset: all slots and counters are cleared before closing. CloseDoor and
        // CloseWindow then drop their counters to -1, take the close branch and set them back to
        // 0, so both show closed whatever state they were in.
        enteringCount = 0;
        for( int i = 0; i < attracts; ++i ) {
            isEntry[i] = false;
        }
        openingDoorCount = 0;
        actionCount = 0;

        CloseDoor();
        CloseWindow();
    }

    protected override void Awake() {
        base.Awake();
        enteringCount = 0;

        // Sizes isEntry to attracts; IsUsable and Finish() index it with values up to attracts -
        // 1.
        for( int i = 0; i < attracts; ++i ) {
            isEntry.Add( false );
        }

        CloseDoor();
        CloseWindow();

        // Used only by the animation guards and IsAnimating.
        decoAnimation = GetComponent<Animation>();
    }

    public bool IsAnimating() {
        // A destroyed component compares equal to null through Unity's overloaded ==, so it
        // reports itself as animating instead of reading decoAnimation.
        if( this == null ) return true;
        // アニメ中かどうかの判定 アニメ中ならtrue
        return decoAnimation.isPlaying;
    }

    public void PlayWindowAnimation( int index ) {
        if( decoAnimation != null && animNames.Length > 0 && windowAnimations.Length > 0 ) {
            // An index beyond windowAnimations returns without playing anything.
            if( windowAnimations.Length <= index ) {
                return;
            }
            if( IsTurned() ) {
                // Clip names are built from animNames[1], an underscore and the index, plus
                // "___turn" when turned; index 2 gives "<name>_2___turn".
                windowAnimations[index].Play( animNames[1] + "_" + index + "___turn" );
            }
            else {
                windowAnimations[index].Play( animNames[1] + "_" + index );
            }
        }
    }

    public void PlayGhostAnimation( int index ) {
        if( decoAnimation != null && animNames.Length > 0 && phenomAnimations.Length > 0 ) {
            if( IsTurned() ) {
                // Plays clip animNames[0], with "___turn" appended when the decoration is turned.
                phenomAnimations[index].Play( animNames[0] + "___turn" );
            }
            else {
                phenomAnimations[index].Play( animNames[0] );
            }
        }
    }

    /// <summary>
    /// スレッドを立てる前に条件を確認して、
    /// キャラ状態になるかどうか確認する用
    /// </summary>
    protected override Param IsUsable( Character chara ) {

        //排他
        if( simultaneousUse == false && IsBusy() ) {
            // Exclusive use admits no second character while anyone is inside.
            return null;
        }

        // Character position relative to the decoration, in the same local frame as the turned
        // entry points.
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        // The first free slot whose entry point is within range wins; occupied or distant slots
        // are skipped.
        for( int i = 0; i < attracts; ++i ) {
            if( isEntry[i] == true ) continue;

            Vector3 localEntry = GetEntryPoints()[i];
            Vector3 localWait = RevisionTurn( actionWaitPoint[i] );
            Vector3 localAction = RevisionTurn( actionPoint[i] );
            Vector3 localExit = RevisionTurn( exitPoint[i] );

            //範囲内判定
            if( ( localEntry - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

            // The slot is reserved before the parameters are returned; Finish(i) must later
            // release it.
            enteringCount++;
            isEntry[i] = true;

            var routine = new RoutineParam();
            routine.pointIndex = i;
            routine.entryPoint = localEntry;
            routine.inPoints = RevisionTurn( inPoints );
            routine.actionWaitPoint = localWait;
            routine.actionPoint = localAction;
            routine.outPoints = RevisionTurn( outPoints );
            routine.exitPoint = localExit;

            // A null or empty charaAnime array falls back to Wait.
            if( charaAnime != null && charaAnime.Length > 0 )
                routine.anime = charaAnime[Random.Range( 0, charaAnime.Length )];
            else
                routine.anime = CharaAnime.Wait;

            routine.minActionTime = minActionTime;
            routine.maxActionTime = maxActionTime;

            return CreateParam( changeState, routine );
        }

        // Null when every slot is taken or no free entry point is close enough.
        return null;
    }

    //扉の開閉を管理
    public void OpenDoor() {
        // Each call adds one holder. For example, two characters open the door, and the first
        // CloseDoor leaves the count at 1 so it stays open; the second brings it to 0 and it shows
        // closed.
        openingDoorCount++;
        door_close.SetActive( false );
        door_open.SetActive( true );
    }

    public void CloseDoor() {
        openingDoorCount--;
        if( openingDoorCount <= 0 ) {
            door_close.SetActive( true );
            door_open.SetActive( false );
            openingDoorCount = 0;

        }
        return;
    }

    //窓の開閉を管理
    public void OpenWindow() {
        // Window counterpart of OpenDoor: it stays open until as many CloseWindow calls have come
        // in.
        actionCount++;
        window_close.SetActive( false );
        window_open.SetActive( true );
    }

    public void CloseWindow() {

        actionCount--;
        if( actionCount <= 0 ) {
            window_close.SetActive( true );
            window_open.SetActive( false );
            actionCount = 0;
        }
        return;
    }

    void Start() {
        //夜のギミックの目玉の考え方的な… Quaternion.identityは動かない
        eyeRotateLeft = Quaternion.Euler( 30, 0, 0 ) *
               Quaternion.Euler( 0, -45, 0 );
        eyeRotateRight = Quaternion.Euler( 30, 0, 0 ) *
               Quaternion.Euler( 0, 45, 0 );
    }

    private
    Quaternion _CalculateHandRotate( float angle, bool left ) {
        // The hand angle is applied about local Z after the base orientation chosen by left.
        return ( left ? eyeRotateLeft : eyeRotateRight ) *
            Quaternion.AngleAxis( angle, new Vector3( 0f, 0f, 1f ) );
    }

    private
    void _UpdateClock( float hAngle, float mAngle, Clock clock ) {
        // Whether a clock uses the left or right base depends on its hour hand's parent sitting at
        // negative x.
        bool left = clock.hourHand.transform.parent.localPosition.x < 0f;
        // Hands are pinned to their parent's origin so they only rotate about it.
        clock.hourHand.transform.localPosition = Vector3.zero;
        clock.hourHand.transform.localRotation = _CalculateHandRotate( -hAngle, left );

        clock.minuteHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localRotation = _CalculateHandRotate( -mAngle, left );
    }

    /// <summary>
    /// Starts at -1, so the first update never triggers a chime.
    /// </summary>
    int beforeMinute = -1;

    private
    IEnumerator _PlaySE( int count ) {
        if( count == 0 ) {
            // hour % 12 is 0 at midnight and noon, so those hours chime twelve times.
            count = 12;
        }
        for( int i = 0; i < count; ++i ) {
            // One sound per strike, spaced by timeSignalInterval seconds.
            EL_Singleton<SoundManager>.GetInstance().Play( timeSignalSE, 0.8f, Time.frameCount );
            yield return new WaitForSeconds( timeSignalInterval );
        }
    }

    private
    void _UpdateClock() {
        DateTimeOffset now = DateTimeOffset.Now;

        int hour = now.Hour;
        int minute = now.Minute;
        int second = now.Second;
        // Half a degree per minute of the day, using integer division. For example, 15:30 gives
        // (900 + 30) / 2 = 465, which a rotation reads as 105 degrees past a full turn.
        float hAngle = (hour * 60 + minute ) / 2;
        // Six degrees per minute plus 0.1 per second; 10:20:30 gives 120 + 3 = 123.
        float mAngle = minute * 6 + second / 10f;

        // A chime fires only when consecutive updates see the minute roll from 59 to 0; 14:59 to
        // 15:00 strikes 3 times.
        if( beforeMinute == 59 && minute == 0 ) {
            StartCoroutine( _PlaySE( hour % 12 ) );
        }


        beforeMinute = minute;
        foreach( var clock in clocks ) {
            _UpdateClock( hAngle, mAngle, clock );
        }
    }

    protected override void Update() {
        base.Update();

        // Clocks are refreshed every fifth frame, which is often enough to catch the minute
        // rollover.
        if( Time.frameCount % 5 == 0 ) {
            _UpdateClock();
        }
    }

}
