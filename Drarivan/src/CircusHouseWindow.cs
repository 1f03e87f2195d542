/*
 * Runs a room decoration that characters enter through numbered entry points, and drives its door,
 * window, light and particle effects. Occupancy is one bit mask, used: IsUsable claims the first
 * free entry near a character and builds a RoutineParam from the matching slot of each per-entry
 * array, and Finish later clears that entry's bit. Door and window opens are counted, so each
 * CloseDoor or CloseWindow must match an earlier open, and the closed model returns only when its
 * count reaches zero. The light coroutines and the illuminated sprites check IsBusy, so they react
 * to the same mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 窓・通気口（マイルーム）.
/// </summary>
public class CircusHouseWindow : DecopartsManager
{
    /// <summary>
    /// 家タイプ.
    /// </summary>
    public enum HouseType
    {
        CIRCUS,
        ALICE,
    }

    /// <summary>
    /// 行動タイプ.
    /// </summary>
    public enum ActionType
    {
        SIT,
        SLEEP,
        WINDOWJUMP,
        TOWERJUMP,
    }

    /// <summary>
    /// 再生パラメータ.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 middlePoint;
        public Vector3 sleepPoint;
        public ActionType actionType;
        public float thresholdPointReachTime;
        public float stayPointReachTime;

        /// <summary>
        /// Index of the claimed entry; useFlag holds its bit (1 &lt;&lt; index), which is the value
        /// Finish expects so it can release that entry.
        /// </summary>
        public int    index;
        public int    useFlag;
    }

    //----------------------------------------------------------
    // public変数
    //----------------------------------------------------------

    public float StayAnimTime = 0.8f;           // トランポリンで滞在にかかる時間
    /// <summary>
    /// Minimum number of seconds between two true results from CanExitRoom.
    /// </summary>
    public float ExitRoomInterval = 1f;         // 出る間隔
    public float WindowJumpHeight = 2f;         // 窓ジャンプ時の加算Ｙ
    public int MinStayCount = 3;
    public int MaxStayCount = 5;
    public float ReverseOffset;

    //----------------------------------------------------------
    // SerializeField
    //----------------------------------------------------------

    [SerializeField]
    private HouseType m_HouseType;

    /// <summary>
    /// These per-entry arrays are read with the same index as m_EntryPoint, so each must be at
    /// least as long as m_EntryPoint.
    /// </summary>
    [SerializeField]
    private ActionType[] m_ActionType;

    [SerializeField]
    private Vector3[] m_EntryPoint;

    [SerializeField]
    private Vector3[] m_ThresholdPoint;

    [SerializeField]
    private Vector3[] m_MiddlePoint;

    [SerializeField]
    private Vector3[] m_StayPoint;

    [SerializeField]
    private Vector3[] m_SleepPoint;

    [SerializeField]
    private float[] m_ThresholdPointReachTime;

    [SerializeField]
    private float[] m_StayPointReachTime;

    [SerializeField]
    private bool m_SimultaneousUse;             // ガチャ玉等、広い場所で複数人が一斉にアクションできる.

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_CircusHouseWindow;

    [SerializeField]
    private GameObject m_CloseDoorObject;

    [SerializeField]
    private GameObject[] m_OpenDoorObject;

    [SerializeField]
    private GameObject m_CloseWindowObject;

    [SerializeField]
    private GameObject[] m_OpenWindowObject;

    [SerializeField]
    private GameObject m_LightList;

    [SerializeField]
    private GameObject m_WindowLight;

    [SerializeField]
    private List<ParticleEmitter> m_ConfettiParticles;

    [SerializeField]
    private List<Vector3> m_ConfettiParticlePosition;

    [SerializeField]
    private List<ParticleEmitter> m_CardList;

    [SerializeField]
    private List<ParticleEmitter> m_HeartList;

    [SerializeField]
    private exSprite[] m_IlluminateLightLists;

    [SerializeField]
    private float illuminateFadeTime = 1.4f;

    [SerializeField]
    private Vector3 m_TrumpPointOffset;         // 調整用トランプ座標オフセット

    [SerializeField]
    private bool enableRouteEdit;               // ルート編集のためのフラグ.


    //----------------------------------------------------------
    // private変数
    //----------------------------------------------------------

    //	使用状態フラグ.
    private int used;

    // ドアを開く操作回数.
    private int m_LockRequestCount;
    /// <summary>
    /// Counts opens not yet matched by a close. The closed door model returns only when this is
    /// zero, and while it is above zero _ShowLight leaves the door lights alone.
    /// </summary>
    private int m_OpenDoorRequestCount;
    private int m_OpenWindowRequestCount;
    /// <summary>
    /// Set once the illuminated sprites have faded in for the current occupancy, so repeated
    /// ShowLight calls don't restart the fade; Finish and ResetDoor clear it.
    /// </summary>
    private bool illuminateLightFirst;
    /// <summary>
    /// Time.time of the last exit CanExitRoom allowed.
    /// </summary>
    private float m_LastExitTime;


    //----------------------------------------------------------
    // public変数
    //----------------------------------------------------------

    public Vector3 ReverseOffsetPoint;          // のぼりツノのオフセット

    //----------------------------------------------------------
    // village override
    //----------------------------------------------------------

    /// <summary>
    /// 入口座標を参照.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        // Passed through RevisionTurn, the same conversion IsUsable applies before its distance
        // check, so callers get the same positions.
        return RevisionTurn( m_EntryPoint );
    }

    /// <summary>
    /// 使用中であるかどうか.
    /// </summary>
    public override bool IsBusy()
    {
        //	いずれかのポジションが使用中のとき.
        return used != 0;
    }

    /// <summary>
    /// 全て使用中であるか.
    /// </summary>
    public override bool IsAllBusy()
    {
        // 全入口使用中かどうか
        bool allBusy = !m_SimultaneousUse && used != 0;
        // 全入口使用中かどうか((1 << 入口総数) - 1)
        allBusy = allBusy || (m_SimultaneousUse && used == ((1 << m_EntryPoint.Length) - 1));
        // With three entries and simultaneous use on, all busy needs used == (1 << 3) - 1 = 7,
        // bits 0b111. With simultaneous use off, any set bit already counts as all busy, so only
        // one character can use the part at a time.
        return allBusy;
    }

    /// <summary>
    /// アニメーション中であるか.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return !m_SimultaneousUse ? this.IsBusy() : this.IsAllBusy();
    }

    /// <summary>
    /// 使用しているかどうか.
    /// </summary>
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        if ( m_SimultaneousUse )
        {
            // Shift binds tighter than &, so this reads (1 << index) & used. For index 2 and used
            // 0b101, 4 & 5 = 4, which is busy.
            return (1 << entryPointIndex & used) != 0;

        } else {

            //	いずれかのポジションが使用中のとき.
            return used != 0;
        }
    }


    /// <summary>
    /// キャラが管理下から離れる時間が来た時呼び出す.
    /// </summary>
    public void Finish( int pIndex )
    {
        // pIndex is used as a bit mask, not an index: passing the useFlag from IsUsable (1 << i)
        // clears entry i alone.
        used &= ~pIndex;

        if ( !this.IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0 )
        {
            // IsBusy() is false here, so this fades the illuminated sprites out, and clearing
            // illuminateLightFirst lets the next ShowLight fade them in again.
            base.StartCoroutine( this._IlluminateLightsUp( this.IsBusy(), this.illuminateFadeTime ) );
            if ( this.illuminateLightFirst )
            {
                this.illuminateLightFirst = false;
            }
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        used = 0;
    }

    //----------------------------------------------------------
    // インスタンス関数
    //----------------------------------------------------------

    /// <summary>
    /// 使用可能チェック.
    /// </summary>
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        // 自分以外が全て使用中であるかチェック
        if ( this.IsAllBusy() )
        {
            // 利用不可
            return null;
        }


        //	座標.
        Vector3 pos = chara.transform.localPosition - base.transform.localPosition;

        //	入り口から探索.
        for ( int i = 0; i < m_EntryPoint.Length; ++i )
        {
            //	該当位置の座標.
            Vector3 v = this.RevisionTurn( m_EntryPoint[ i ] );

            //	フラグを割り出し.
            int useFlag = 1 << i;

            //	既に使われている.
            if ( (useFlag & used) != 0 )
            {
                // Each bit of used marks one taken entry, so a set bit skips that entry.
                continue;
            }

            //	距離が遠い？.
            if ( (v - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
                // Squared lengths are compared, so no square root is needed. The first free entry
                // within range is taken, and entries later in the array are only tried if earlier
                // ones fail.
                continue;
            }

            //	使用済みにする.
            used = used | useFlag;

            //	再生用のパラメータ生成.
            RoutineParam param = new RoutineParam();

            param.entryPoint  = this.RevisionTurn( m_EntryPoint[ i ] );
            param.thresholdPoint  = this.RevisionTurn( m_ThresholdPoint[ i ] );
            param.stayPoint   = this.RevisionTurn( m_StayPoint[ i ] );
            param.middlePoint = this.RevisionTurn( m_MiddlePoint[ i ] );
            param.sleepPoint  = this.RevisionTurn( m_SleepPoint[ i ] );
            param.actionType  = m_ActionType[ i ];
            param.index = i;
            // The bit is set in used before the parameter is built, so a second character checked
            // in the same frame can't claim this entry.
            param.useFlag = useFlag;

            param.thresholdPointReachTime = this.m_ThresholdPointReachTime[ i ];
            param.stayPointReachTime = this.m_StayPointReachTime[ i ];

            return this.CreateParam( changeState, param );
        }

        // Reached when every entry is taken or none is close enough.
        return null;
    }

    /// <summary>
    /// ドア,アニメーションロック
    /// </summary>
    public void RequestLockAnimation( bool isLock )
    {
        if ( isLock )
        {
            // Lock and unlock calls must be paired; while the count is above zero,
            // PlayTapAnimation and PlayAnimation return without playing.
            this.m_LockRequestCount++;
        }
        else
        {
            this.m_LockRequestCount--;
        }

    }

    /// <summary>
    /// ドアを開く.
    /// </summary>
    public void OpenDoor()
    {
        if ( m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
        {
            m_CloseDoorObject.SetActive( false );
            _DoorEvent( true );
            // The count rises only when both door models exist, the same test CloseDoor uses
            // before lowering it, so the two stay in step.
            m_OpenDoorRequestCount += 1;
        }

        // Lights are turned off while the door stands open.
        this.HideRight();
    }

    /// <summary>
    /// 窓を開ける.
    /// </summary>
    public void OpenWindow()
    {
        if ( m_CloseWindowObject != null && m_OpenWindowObject.Length > 0 )
        {
            m_CloseWindowObject.SetActive( false );

            // 窓ごとの光は消す
            if ( this.m_WindowLight != null )
            {
                // Opening the window also turns off its own light; _ShowLight doesn't touch it
                // again until the window count falls back to zero.
                this.m_WindowLight.SetActive( false );
            }

            _WindowEvent( true );
            m_OpenWindowRequestCount += 1;
        }
    }

    /// <summary>
    /// ドアを閉じる.
    /// </summary>
    public void CloseDoor()
    {
        // キャラがドアを出入りする度、ローカルのドア状態が変換される
        if ( m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
        {
            this.m_OpenDoorRequestCount--;
        }

        // For example, two characters open the door (count 2); the first close leaves 1, so the
        // door stays open, and only the second close shows the closed model again.
        if ( this.m_OpenDoorRequestCount == 0 && m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
        {
            m_CloseDoorObject.SetActive( true );
            _DoorEvent( false );
        }

        // ShowLight runs on every close, even while other opens are still counted.
        this.ShowLight();
    }

    /// <summary>
    /// 窓を閉じる.
    /// </summary>
    public void CloseWindow()
    {
        if ( m_CloseWindowObject != null && m_OpenWindowObject.Length > 0 )
        {
            this.m_OpenWindowRequestCount--;
        }

        if ( this.m_OpenWindowRequestCount == 0 && m_CloseWindowObject != null && m_OpenWindowObject.Length > 0 )
        {
            m_CloseWindowObject.SetActive( true );
            _WindowEvent( false );
        }
    }

    /// <summary>
    /// ドア,窓リセット
    /// </summary>
    public void ResetDoor()
    {
        if ( m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
        {
            m_CloseDoorObject.SetActive( true );
            // Counts are forced to zero here rather than lowered, so any CloseDoor still pending
            // afterwards would take the count below zero.
            m_OpenDoorRequestCount = 0;
            _DoorEvent( false );
        }
        if ( m_CloseWindowObject != null && m_OpenWindowObject.Length > 0 )
        {
            m_CloseWindowObject.SetActive( true );
            m_OpenWindowRequestCount = 0;
            _WindowEvent( false );
        }
        if ( m_LightList != null )
        {
            var _coroutine = _ShowLight();
            StopCoroutine( _coroutine );
            // Turns off every child light and, when nothing is busy, fades out the illuminated
            // sprites.
            this.HideRight();
        }

        this.illuminateLightFirst = false;

        if ( m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0 )
        {
            // リセット時にはすぐに消滅させる
            StartCoroutine( this._IlluminateLightsUp( false, this.illuminateFadeTime ) );
        }
    }

    /// <summary>
    /// ライトを光らせる.
    /// </summary>
    public void ShowLight()
    {
        if ( m_LightList != null )
        {
            StartCoroutine( _ShowLight() );
        }


        // The fade-in runs only once per occupancy; later calls while still busy only restart the
        // flicker.
        if ( this.IsBusy() && !illuminateLightFirst )
        {
            illuminateLightFirst = true;
            if ( m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0 )
            {
                base.StartCoroutine( this._IlluminateLightsUp( this.IsBusy(), this.illuminateFadeTime ) );
            }
        }

    }

    /// <summary>
    /// ライトを消す.
    /// </summary>
    public void HideRight()
    {
        if ( m_LightList != null )
        {
            for ( int i = 0; i < m_LightList.transform.childCount; ++i )
            {
                m_LightList.transform.GetChild( i ).gameObject.SetActive( false );
            }
        }

        if ( !this.IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0 )
        {
            base.StartCoroutine( this._IlluminateLightsUp( false, this.illuminateFadeTime ) );
        }
    }

    /// <summary>
    /// 向かい部屋のスプライトを点灯/消灯
    /// </summary>
    private IEnumerator _IlluminateLightsUp( bool lightUp, float time )
    {
        float t = time;
        float _t = 0.0f;

        while ( _t < t )
        {
            for ( int i = 0; i < this.m_IlluminateLightLists.Length; ++i )
            {
                if ( lightUp )
                {
                    // Alpha rises linearly with elapsed time: with time 1.4, after 0.7 seconds the
                    // colour is white at alpha 0.5.
                    this.m_IlluminateLightLists[ i ].color   = Color.Lerp( new Color( 1.0f, 1.0f, 1.0f, 0.0f ), Color.white, _t / t );
                    this.m_IlluminateLightLists[ i ].enabled = lightUp;
                
                } else {
                    // Fading out has no gradual step: the sprite is set transparent and disabled
                    // on each frame of the loop.
                    this.m_IlluminateLightLists[ i ].color   = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
                    this.m_IlluminateLightLists[ i ].enabled = lightUp;
                }
            }

            yield return null;

            // Time advances after the yield, so the first frame is drawn at alpha 0. If time is
            // zero or less, the loop never runs and the sprites are left as they were.
            _t = _t + Time.deltaTime;
        }

        yield return null;
    }

    /// <summary>
    /// ライトを光らせる.
    /// </summary>
    private IEnumerator _ShowLight()
    {
        // One interval between 1 and 5 seconds is picked per coroutine run and reused for every
        // toggle.
        float t = UnityEngine.Random.Range( 1.0f, 5.0f );

        while ( this.IsBusy() )
        {
            // Random.Range with ints excludes the upper bound, giving 0 to 99; values above 50 are
            // 51 to 99, so each tick shows the lights with a 49 in 100 chance.
            bool visible = (this.IsBusy() && UnityEngine.Random.Range( 0, 100 ) > 50);

            //	子どものライトを表示.
            for ( int i = 0; i < m_LightList.transform.childCount; ++i )
            {
                // While any door open is counted, the door lights keep their current state.
                if ( m_OpenDoorRequestCount == 0 )
                {
                    m_LightList.transform.GetChild( i ).gameObject.SetActive( visible );
                }
            }

            if ( m_OpenWindowRequestCount == 0 && this.m_WindowLight != null )
            {
                this.m_WindowLight.SetActive( visible );
            }

            yield return new WaitForSeconds( t );
        }

        // Once the part is free, the child lights are turned off one per frame.
        for ( int i = 0; i < m_LightList.transform.childCount; ++i )
        {
            m_LightList.transform.GetChild( i ).gameObject.SetActive( false );
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Shows or hides all of the open-door models together.
    /// </summary>
    private void _DoorEvent( bool visible )
    {
        for ( int i = 0; i < this.m_OpenDoorObject.Length; ++i )
        {
            this.m_OpenDoorObject[ i ].SetActive( visible );
        }
    }

    private void _WindowEvent( bool visible )
    {
        for ( int i = 0; i < this.m_OpenWindowObject.Length; ++i )
        {
            this.m_OpenWindowObject[ i ].SetActive( visible );
        }
    }

    /// <summary>
    /// 外へ出て良いか.
    /// </summary>
    public bool CanExitRoom()
    {
        // For example, with an interval of 1: last exit at 10.0, a call at 10.5 returns false, and
        // a call at 11.2 returns true and records 11.2. A false result doesn't move the timer.
        if ( Time.time - m_LastExitTime > ExitRoomInterval )
        {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }

    /// <summary>
    /// タップアニメーションを再生.
    /// </summary>
    public void PlayTapAnimation()
    {
        if ( this.IsAnimating() )
        {
            return;
        }

        if ( this.IsLockingAnimation() )
        {
            return;
        }

        // Either tap clip is played only if the Animation component holds it, so parts with
        // neither clip do nothing.
        if ( this.GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
        {
            this.GetComponent<Animation>().Play( "DecopartsTap" );
        }

        if ( this.GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
        {
            this.GetComponent<Animation>().Play( "DecopartsTap2" );
        }
    }

    /// <summary>
    /// アニメーションを再生.
    /// </summary>
    public virtual void PlayAnimation()
    {
        if ( this.IsAnimating() )
        {
            return;
        }

        if ( this.IsLockingAnimation() )
        {
            return;
        }

        // The int Range excludes its upper bound, so with 4 clips n is 0 to 2 and the name is
        // DecoHouse0 to DecoHouse2.
        int n = UnityEngine.Random.Range( 0, this.GetComponent<Animation>().GetClipCount() - 1 );
        this.GetComponent<Animation>().Play( "DecoHouse" + n );
    }

    /// <summary>
    /// アニメ中か.
    /// </summary>
    public bool IsAnimating()
    {
        // Unity's == also reports a destroyed object as null. Returning true here, and when no
        // Animation component exists, makes the play methods return early.
        if ( this == null )
        {
            return true;
        }

        Animation anim = this.GetComponent<Animation>();
        if ( anim == null )
        {
            return true;
        }

        return anim.isPlaying;
    }

    /// <summary>
    /// アニメーションロック中か.
    /// </summary>
    bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    /// <summary>
    /// パーティクルを再生.
    /// </summary>
    public void PlayParticles()
    {
        if ( m_ConfettiParticles == null || m_ConfettiParticles.Count == 0 )
        {
            return;
        }

        // Turned parts use the second list slot, so both particle lists need two entries when the
        // part can be turned.
        int idx = IsTurned() ? 1 : 0;

        GameObject o = Instantiate( m_ConfettiParticles[ idx ].gameObject );
        o.SetParent( transform );
        // The copy is parented to this part and placed at the stored position after RevisionTurn.
        o.transform.localPosition = RevisionTurn( m_ConfettiParticlePosition[ idx ] );
        o.SetActive( true );
    }

    /// <summary>
    /// ポイントパーティクルを再生.
    /// </summary>
    public void SetPointParticles( Vector3 point )
    {
        if ( m_CardList == null || m_CardList.Count == 0 ||
             m_HeartList == null || m_HeartList.Count == 0 )
        {
            return;
        }

        int idx = IsTurned() ? 1 : 0;

        GameObject o = null;

        // Range(0, 2) returns 0 or 1, so a heart and a card are equally likely; the default branch
        // is never taken.
        int rnd = UnityEngine.Random.Range( 0, 2 );
        
        switch ( rnd )
        {
            case 0: o = Instantiate( m_HeartList[ idx ].gameObject ); break;
            case 1: o = Instantiate( m_CardList[ idx ].gameObject ); break;
            default: break;
        }

        if ( o != null )
        {
            o.SetParent( transform );
            // The caller's point is used as a local position, shifted by the turned trump offset.
            o.transform.localPosition = point + RevisionTurn( m_TrumpPointOffset );
            o.SetActive( true );
        }
    }
}
