/*
 * Drives a hammock decoration that one character at a time can use, moving m_Main (and m_Shadows
 * while swinging) every frame through a small state machine run by the OnUpdate coroutine. When
 * idle it bobs up and down. StartDeco switches to swinging for the time left on m_timer, after
 * which the hammock lowers to the ground and sets END, which IsStateEnd reports. IsUsable reserves
 * the single action bit in m_useBit, and Finish clears it and resets position, state and timer
 * once nothing is reserved.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;



public class RainbowHammock : DecopartsManager
{

    // ==========================================================
    // ============= Function
    // ==========================================================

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
	/// On first activation both Awake and OnEnable call this; stopping before starting keeps a
	/// single OnUpdate running.
	/// </summary>
	private void InitState()
    {
        ResetAll();

        // String-based StopCoroutine only stops routines started by the same string, which is why
        // StartCoroutine also uses the name.
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
    }

	private void toggleUpDownState()
    {
        switch(m_updownstate)
        {
            case UpDownState.UP:
                m_updownstate = UpDownState.DOWN;
                break;
            case UpDownState.DOWN:
                m_updownstate = UpDownState.UP;
                break;
        }

    }

    private void toggleSwingState()
    {
        switch(m_swingstate)
        {
            case SwingState.LEFT:
                m_swingstate = SwingState.RIGHT;
                break;
            case SwingState.RIGHT:
                m_swingstate = SwingState.LEFT;
                break;
        }
    }


    public override bool IsBusy()
    {
        return m_useBit != 0;
    }

    public override bool IsAllBusy()
    {
        return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        int bit = 1 << entryPointIndex;
        // Entry point index 0 maps to bit 1, the only CUSTOMER_00 bit.
        return (m_useBit & bit) == bit;
    }

    /// <summary>
    /// Refills the timer to 26 seconds and starts lowering; OnPrepare sets END once the hammock
    /// reaches the ground.
    /// </summary>
    public void PrepareDeco()
    {
        ResetTimer();
        m_state = State.PREPARE;
    }

    /// <summary>
    /// The swing lasts whatever m_timer holds, i.e. counted from the last ResetTimer in PrepareDeco
    /// or ResetAll.
    /// </summary>
    public void StartDeco()
    {
        m_state = State.SWING;
        m_swingstate = SwingState.LEFT;
        m_updownstate = UpDownState.UP;
    }

    public void ReleaseDeco()
    {
        m_state = State.DEFAULT;
        m_swingstate = SwingState.NONE;
    } 

    public bool IsStateEnd()
    {
        return m_state == State.END;
    }

    public Vector3 GetPos()
    {
        return m_Main.localPosition; 
    }

    /// <summary>
    /// Runs once per frame for the object's lifetime; END has no case, so in END the hammock stays
    /// still until another call changes m_state.
    /// </summary>
    System.Collections.IEnumerator OnUpdate()
    {
        
        //ハンモックの動作
        while(true)
        {
            switch(m_state)
            {
                case State.DEFAULT:
                    OnDefault();
                    break;
                case State.SWING:
                    OnSwing();
                    break;
                case State.PREPARE:
                    OnPrepare();
                    break;
            }
            yield return null;
        }
    }

	private void UpAndDown(bool notDown=false)
    {
        //現在ステートにより上下を変える
        float step = m_updownstate == UpDownState.UP ? 0.005f : -0.005f;

        // While swinging (notDown true), the height is capped at 0.3 instead of 1.
        float maxPos = notDown ? 0.3f : 1f;

        //0層超えるか移動後の位置が上限を超えるか。そのときは状態をタグル、それ以外は移動
        if(m_Main.localPosition.y + step <= 0f || m_Main.localPosition.y + step >= maxPos)
        {
            toggleUpDownState();
        }
        else
        {
            // With notDown, downward steps are skipped: during the swing the hammock rises to the
            // 0.3 cap, flips to DOWN there and then holds that height for the rest of the swing.
            if(!notDown || (notDown && m_updownstate!=UpDownState.DOWN)){
            m_Main.localPosition = new Vector3(m_Main.localPosition.x, m_Main.localPosition.y + step, m_Main.localPosition.z);
            }
        }

    }

    private void Swing()
    {
        // Moves 0.0018 per frame with x between 0 and 0.1; StartDeco begins with LEFT, which here
        // increases x.
        float step = m_swingstate == SwingState.LEFT ? 0.0018f : -0.0018f;

        //0層超えるか移動後の位置が0.1すぎるか。そのときは状態をタグル、それ以外は移動
        if(m_Main.localPosition.x + step <= 0f || m_Main.localPosition.x + step >= 0.1f)
        {
            toggleSwingState();
        }
        else
        {
            // The shadows take the same x step so they stay under the hammock; the bound check
            // uses only m_Main.
            m_Shadows.localPosition = new Vector3(m_Shadows.localPosition.x + step, m_Shadows.localPosition.y, m_Shadows.localPosition.z);
            m_Main.localPosition = new Vector3(m_Main.localPosition.x + step, m_Main.localPosition.y, m_Main.localPosition.z);
        }
    }

    // ==========================================================
    // ============= 状態ごとの更新関数
    // ==========================================================

    /// <summary>
    /// 待機状態
    /// </summary>
    void OnDefault()
    {
        UpAndDown();
    }

    /// <summary>
    /// 入力後の動作（揺れあり）
    /// </summary>
    void OnSwing()
    {
        //一定時間たつまでは動く
        m_timer -=Time.deltaTime;

        // m_timer loses frame time each update; once it goes negative the swing ends and lowering
        // begins.
        if(m_timer >= 0f)
        {
            UpAndDown(true);
            Swing();        
        }
        else
        {        
            m_state = State.PREPARE;
        }

    }

    /// <summary>
    /// 準備状態（ハンモックがすべて降りるまで）
    /// </summary>
    void OnPrepare()
    {
        // Sets DOWN so the direction matches the descent, which itself uses its own fixed step of
        // 0.01.
        if(m_updownstate == UpDownState.UP)
        {
            m_updownstate = UpDownState.DOWN;
        }

        float step = -0.01f;

        //0層超えるか移動後の位置が0を超えた。そのときは準備終了
        if(m_Main.localPosition.y - 0.01f <= 0f)
        {
            // Stops once the next step would reach 0, so the final height is left above 0 and at
            // most 0.01 rather than exactly 0.
            m_state = State.END;
        }
        else
        {
            m_Main.localPosition = new Vector3(m_Main.localPosition.x, m_Main.localPosition.y + step, m_Main.localPosition.z);
        }
    }

    /// <summary>
    /// Puts the hammock and shadows back at x 0 while keeping their heights; the swing direction is
    /// left unchanged.
    /// </summary>
    private void ResetAll()
    {
        m_state = State.DEFAULT;
        m_updownstate  = UpDownState.UP;
        m_Main.localPosition = new Vector3(0f, m_Main.localPosition.y, m_Main.localPosition.z);
        m_Shadows.localPosition = new Vector3(0f, m_Shadows.localPosition.y, m_Shadows.localPosition.z);

        ResetTimer();
    }

    private void ResetTimer()
    {
        m_timer = 26f;            
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// Clears the bit for _type, matching the 1 &lt;&lt; type set in IsUsable; for CUSTOMER_00 that
    /// is bit 1.
    /// </summary>
    public void Finish(ActionType _type)
    {
        m_useBit &= ~(1 << (int)_type);

        if (m_useBit == 0)
        {
            ResetAll();
        }
    }

	protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //どれか使用中ならnull
        if(IsAllBusy())
        {
            return null;
        }

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        Vector3 entryPos = RevisionTurn(m_EntryPoint);

            // There is only one entry point, and distance is checked before a free action is
            // chosen.
            if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

            ActionType type = GetFreeAction();

            //全部使ってたらnullを返す
            if(type == ActionType.MAX)
            {
                return null;
            }

        // Reserves before returning, so the next IsUsable call sees the hammock as fully busy.
        m_useBit |= (1 << (int)type);

        var param = new RoutineParam();
            param.entryPoint = entryPos;
            param.jumpPoint = RevisionTurn(m_JumpPoint);
            param.type = type;

            return CreateParam(CharacterState.Decoparts_RainbowHammock, param);        
        }
    

    private Vector3 GetRoutePoints(ActionType _type)
    {
        switch(_type)
        {
            case ActionType.CUSTOMER_00:
                return m_JumpPoint;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Returns MAX when the only bit is taken. Otherwise it orders the map keys by random Guids and
    /// returns the action of the first free bit; with one entry this is always CUSTOMER_00.
    /// </summary>
    public ActionType GetFreeAction()
    {
        if (!IsFreeAction(ActionType.BIT_CUSTOMER_00))
            return ActionType.MAX;

        var orderStateDict = new Dictionary<int, int>() { { (int)ActionType.BIT_CUSTOMER_00, (int)ActionType.CUSTOMER_00 } };
        List<int> keys = orderStateDict.Keys.OrderBy(key => {return System.Guid.NewGuid();}).ToList();

                foreach (int key in keys)
                {
            if (IsFreeAction((ActionType)key))
                        return (ActionType)orderStateDict[key];
        }
        
        return ActionType.MAX;
    }

    private bool IsFreeAction(ActionType _typeBit)
    {
        // True unless every bit in _typeBit is already set.
        return (m_useBit & (int)_typeBit) != (int)_typeBit;
    }
    
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public ActionType type;
    }

    /// <summary>
    /// Holds both action indexes and their bits: CUSTOMER_00 is 0, BIT_CUSTOMER_00 and BIT_ALL are
    /// 1, and MAX, following BIT_ALL, is 2 and means no free action.
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00,
        BIT_CUSTOMER_00 = 1 << CUSTOMER_00,
        BIT_ALL = BIT_CUSTOMER_00,
        MAX,
    }
    
    // ==========================================================
    // ============================== Property
    // ==========================================================
    
    [SerializeField] private Transform m_Main;
    [SerializeField] private Transform m_Shadows;
    [SerializeField] private Vector3 m_EntryPoint;
    [SerializeField] private Vector3 m_JumpPoint;

    private State m_state;
    private int m_useBit;
    private UpDownState m_updownstate;
    private SwingState m_swingstate;
    /// <summary>
    /// Seconds left in the swing, set to 26 by ResetTimer.
    /// </summary>
    private float m_timer;

    enum State
    {
        DEFAULT,
        SWING,
        PREPARE,
        END
    }

    enum UpDownState
    {
        UP,
        DOWN
    }

    enum SwingState
    {
        NONE,
        LEFT,
        RIGHT
    }
}
