/*
 * Runs a shell decoration with one customer slot, shown by switching among three child models and
 * stepping a small state machine in a coroutine. IsUsable claims the slot bit in m_useBit when a
 * character is close to the entry point. It packs the entry, target, animation and active time
 * into a parameter for the Decoparts_BubbleSeaShell state. Callers drive the models through
 * PrepareDeco, StartDeco and ReleaseDeco and poll IsStateEnd to learn when the prepare countdown
 * has run out. Finish frees the slot and shows the closed model.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleSeaShell : DecopartsManager
{
    /// <summary>
    /// お部屋配置時は最初に表示されているモデルが候補となります。
    /// しかし、装飾時はひらくアニメーションが最初に再生される事になっています
    /// </summary>

    [SerializeField]
    private Transform m_Main;

    [SerializeField]
    private Transform m_DuringShell;
    [SerializeField]
    private Transform m_OpenShell;
    [SerializeField]
    private Transform m_CloseShell;

    [SerializeField]
    private Vector3 m_EntryPoint; // キャラクターの入口座標

    [SerializeField]
    private Vector3 m_TargetPoint; // キャラクターの目的地座標

    [SerializeField]
    private float m_activeTime = 18.0f; // アクティブ時間

    [SerializeField]
    private CharaAnime m_charaAnime;    // キャラクターのアニメーション情報

    private State m_state;  // 状態
    private int m_useBit;   // 使用フラグ
    private float m_timer;  // アニメーション終了時間

    public enum CharaType
    {
        CROUCH = 0,
        SLEEP = 1,
        DANCE = 2,
    }

    public enum ActionType
    {
        CUSTOMER_00 = 0,
        /// <summary>
        /// Bit values share the enum with the index: BIT_CUSTOMER_00 is 1 &lt;&lt; 0 = 1 and
        /// BIT_ALL equals it. MAX follows BIT_ALL and so takes the value 2; GetFreeAction returns
        /// it to mean no free action.
        /// </summary>
        BIT_CUSTOMER_00 = ( 1 << CUSTOMER_00 ),
        BIT_ALL = BIT_CUSTOMER_00,
        MAX,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 targetPoint;

        public ActionType type;

        // キャラクターアニメ
        public CharaAnime charaAnime;

        // アクティブ時間
        public float activeTime;
    }

    /// <summary>
    /// Only PREPARE advances by itself, to END once the timer expires; every other change of state
    /// comes from the public calls or Finish.
    /// </summary>
    private enum State
    {
        DEFAULT = 0,    // 初期状態
        ACTIVE,         // アクティブ状態
        PREPARE,        // 準備状態
        END,
    }

    protected override void Awake()
    {
        base.Awake();
        m_useBit = 0;
        InitState();
    }

    private void OnEnable()
    {
        InitState();
    }

    /// <summary>
    /// Unity halts coroutines when the GameObject is deactivated, so OnEnable restarts the loop.
    /// Stopping by name first keeps a second loop from running when Awake and OnEnable both fire on
    /// first activation.
    /// </summary>
    private void InitState()
    {
        ResetAll();
        StopCoroutine( "OnUpdate" );
        StartCoroutine( "OnUpdate" );
    }

    /// <summary>
    /// ビジー状態検査.
    /// </summary>
    /// <returns>真:ビジー,偽:未使用可</returns>
    public override bool IsBusy()
    {
        return ( m_useBit != 0 );
    }

    /// <summary>
    /// ビジー状態検査.
    /// </summary>
    /// <returns>真:ビジー,偽:未使用可</returns>
    public override bool IsAllBusy()
    {
        // True once the customer bit is set; with a single slot this gives the same answer as
        // IsBusy.
        return ( m_useBit & (int)ActionType.BIT_ALL ) == (int)ActionType.BIT_ALL;
    }

    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
       // Entry index 0 maps to bit 1, the CUSTOMER_00 bit, matching the single entry point
       // returned by GetEntryPoints.
       int bit = 1 << entryPointIndex;
       return ( m_useBit & bit ) == bit;
    }

    /// <summary>
    /// Shows only the in-between model and restarts the countdown. OnUpdate then decrements m_timer
    /// each frame until it drops below zero and the state becomes END.
    /// </summary>
    public void PrepareDeco()
    {
        m_CloseShell.gameObject.SetActive( false );
        m_DuringShell.gameObject.SetActive( true );
        m_OpenShell.gameObject.SetActive( false );
        ResetTimer();
        m_state = State.PREPARE;
    }

    /// <summary>
    /// アクティブ状態開始.
    /// </summary>
    public void StartDeco()
    {
        m_DuringShell.gameObject.SetActive( false );
        m_OpenShell.gameObject.SetActive( true );
        m_CloseShell.gameObject.SetActive( false );
        ResetTimer();
        m_state = State.ACTIVE;
    }

    /// <summary>
    /// アクティブ状態解除.
    /// </summary>
    public void ReleaseDeco()
    {
        m_OpenShell.gameObject.SetActive( false );
        m_DuringShell.gameObject.SetActive( false );
        m_CloseShell.gameObject.SetActive( true );
        m_state = State.DEFAULT;
    }

    /// <summary>
    /// アクティブ状態終了検査.
    /// </summary>
    /// <returns>真:アクティブ状態終了,偽:アクティブ状態未終了</returns>
    public bool IsStateEnd()
    {
        return ( m_state == State.END );
    }

    /// <summary>
    /// 現在座標取得.
    /// </summary>
    /// <returns>現在座標</returns>
    public Vector3 GetPos()
    {
        return m_Main.localPosition;
    }

    /// <summary>
    /// アップデート.
    /// </summary>
    /// <returns>イテレータ</returns>
    private IEnumerator OnUpdate()
    {
        // Runs once per frame while the coroutine lives. OnDefault and OnActive do nothing, so
        // DEFAULT and ACTIVE hold until a public call changes m_state. END matches no case and
        // just idles.
        while( true )
        {
            switch( m_state )
            {
                case State.DEFAULT:
                    OnDefault();
                    break;
                case State.ACTIVE:
                    OnActive();
                    break;
                case State.PREPARE:
                    OnPrepare();
                    break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 初期状態時の挙動.
    /// </summary>
    private void OnDefault()
    {
    }

    /// <summary>
    /// アクティブ状態時の挙動.
    /// </summary>
    private void OnActive()
    {
    }

    /// <summary>
    /// 準備状態時の挙動.
    /// </summary>
    private void OnPrepare()
    {
        m_timer -= Time.deltaTime;
        if( m_timer < 0.0f )
        {
            m_state = State.END;
        }
    }

    /// <summary>
    /// 状態初期化.
    /// </summary>
    private void ResetAll()
    {
        m_state = State.DEFAULT;
        ResetTimer();
    }

    /// <summary>
    /// 時間のリセット.
    /// </summary>
    private void ResetTimer()
    {
        // The countdown starts from the base-class constant ENTRY_DISTANCE_LIMIT_SQR, read as
        // seconds by OnPrepare.
        m_timer = ENTRY_DISTANCE_LIMIT_SQR;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( new Vector3[]{ m_EntryPoint } );
    }

    public void Finish( ActionType _type )
    {
        // For CUSTOMER_00 (0) this clears bit 1. Once no bit remains, the state machine returns to
        // DEFAULT with a fresh timer; the closed model is shown either way.
        m_useBit &= ~( 1 << (int)_type );
        if( m_useBit == 0 )
        {
            ResetAll();
        }
        m_OpenShell.gameObject.SetActive( false );
        m_DuringShell.gameObject.SetActive( false );
        m_CloseShell.gameObject.SetActive( true );
    }

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if( IsAllBusy() )
        {
            return null;
        }

        // 現在位置算出
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
        // The distance test uses all three axes of the offset against the base-class limit
        // ENTRY_DISTANCE_LIMIT_SQR.
        Vector3 entryPoint = RevisionTurn( m_EntryPoint );

        // 距離が遠い場合は利用不可
        if( ( entryPoint - charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
        {
            return null;
        }

        // 利用可能な行動種類取得
        ActionType type = GetFreeAction();

        // 行動の種類が見つからない場合は利用不可
        if( type == ActionType.MAX )
        {
            return null;
        }
        
        // 利用状態に変更
        m_useBit |= ( 1 << (int)type );

        // 登録
        var param = new RoutineParam();
        // The slot bit is already set by now, so IsAllBusy rejects every further character until
        // Finish clears it.
        param.entryPoint = entryPoint;
        param.type = type;
        param.targetPoint = RevisionTurn( m_TargetPoint );
        param.charaAnime = m_charaAnime;
        param.activeTime = m_activeTime;
        return CreateParam(CharacterState.Decoparts_BubbleSeaShell, param);
    }
    
    /// <summary>
    /// 利用可能な行動種類取得
    /// </summary>
    /// <returns>行動種類</returns>
    public ActionType GetFreeAction()
    {
        // 全部いっぱいだったら無いかなー
        if( !IsFreeAction( ActionType.BIT_CUSTOMER_00 ) )
        {
            return ActionType.MAX;
        }

        // 順番にフラグを内部でランダムに立てていく
        Dictionary<int,int> dict = new Dictionary<int,int>();
        // Keys are bit values and values are action indexes. Ordering the keys by a fresh Guid
        // each randomizes the order in which free actions are tried; with the single entry the
        // list is just [1], mapped back to CUSTOMER_00.
        dict.Add( (int)ActionType.BIT_CUSTOMER_00, (int)ActionType.CUSTOMER_00 );
        List<int> bitValueList = dict.Keys.OrderBy( key => Guid.NewGuid() ).ToList();

        // チェックして、使える行動を返す
        foreach( int i in bitValueList )
        {
            if( IsFreeAction( (ActionType)i ) )
            {
                return (ActionType)dict[i];
            }
        }

        // 使えそうなものがなければ終わり
        return ActionType.MAX;
    }

    /// <summary>
    /// 利用有効チェック
    /// </summary>
    /// <returns>真:利用可能,偽:利用不可能</returns>
    private bool IsFreeAction( ActionType _typeBit )
    {
        // True unless every bit of _typeBit is already set in m_useBit; e.g. with m_useBit 1 and
        // BIT_CUSTOMER_00 it returns false.
        return !( ( m_useBit & (int)_typeBit ) == (int)_typeBit );
    }

}
