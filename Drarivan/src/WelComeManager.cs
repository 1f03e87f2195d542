/*
 * Runs the arrival sequence for first-time customers as a per-frame state machine driven from
 * Update. Customer IDs are queued with RegistFirstCustomer. While the machine is in WAIT with a
 * non-empty queue and a game camera, ExecWait shows the ship marker effect; once the ship is
 * touched and EffectStart's checks pass, it locks touch input and lines free-walking cats up on
 * the pier. Later states move the camera to the ship, send the cats to the bridge, spawn one
 * customer per queued ID, play their jumps out of the ship one at a time and show a first-talk
 * dialog for each. Finally the machine waits for every greeting before Clear returns it to WAIT
 * and re-enables touch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 新規入港演出管理クラス.
/// </summary>
public class WelComeManager : Singleton<WelComeManager>
{
    /// <summary>
    /// Starts at WAIT, the zero value; EffectStart and the Exec methods advance it, and Clear
    /// resets it.
    /// </summary>
    private WelComeManager.STATE m_State;					// 状態.
	/// <summary>
	/// ID taken from the queue by the latest NextCustomer call; NONE after Clear.
	/// </summary>
	private Customer.CUSTOMER_ID m_CustomerID;				// NPCID.
    /// <summary>
    /// Queue of IDs awaiting arrival; RegistFirstCustomer keeps out duplicates and PATTERN006, and
    /// NextCustomer removes one ID per call.
    /// </summary>
    private List<Customer.CUSTOMER_ID> m_WelcomeList = new List<Customer.CUSTOMER_ID>();	// 入港演出リスト.
	private Camera m_GameCamera;							// ゲームカメラ.
	private CruiseShip m_CruiseShip;						// 船.
    /// <summary>
    /// Order ID passed to CreateNewCustomer; -1 until NextCustomer finds customer data, and it
    /// keeps the previous customer's value when none is found.
    /// </summary>
    private int m_OrderID = -1;								// 注文ID.
	private bool m_ComeShip;								// 船が入ってきたか.
	private bool m_CameraMove;								// カメラがまだ動いているか.
    /// <summary>
    /// Customers spawned during CAMERA, in spawn order; m_WaitIndex walks it during the jump and
    /// speech phases.
    /// </summary>
    private List<Customer> m_CustomerList   = new List<Customer>();
    /// <summary>
    /// Free-walking cats captured by FreeCatWelCome; m_ParamArray holds the target for the cat at
    /// the same index.
    /// </summary>
    private Character[] m_CharacterArray;                   // 歩き終わったキャラ
    private CharacterState_WelCome_GotoBridge.PARAM[] m_ParamArray;     // パラメーター

	/// <summary>
	/// Accumulates from NEWCUSTOMER_WAIT on and is not reset between speeches, so only the first
	/// dialog waits for the 8-second threshold in ExecComeShip.
	/// </summary>
	private float m_WaitTime;								// 待ち時間.


    /// <summary>
    /// Scratch parameter that FreeCatWelCome replaces with a new instance for every slot it fills.
    /// </summary>
    private CharacterState_WelCome_GotoBridge.PARAM param = new CharacterState_WelCome_GotoBridge.PARAM();


	/// <summary>
	/// Set by the speech dialog's close callback and polled by ExecJumpCustomer.
	/// </summary>
	private bool m_SpeechFinish;							// セリフが終了したかどうか.
	private Customer m_Customer;							// NPC.
	/// <summary>
	/// Shared cursor: it indexes cats in VISIBLE_WAIT and then customers in the jump and speech
	/// phases, and is reset to 0 between phases.
	/// </summary>
	private int m_WaitIndex;								// 最後の待ち処理の乗客カウント番号.
    /// <summary>
    /// When set and its ID matches the one just taken from the queue, NextCustomer uses its order
    /// ID instead of the CustomerManager data.
    /// </summary>
    private OrderShopModel.CustomerData m_ForceCustomerData;

    /// <summary>
    /// Queue length captured in FORCE_POSITION, before ExecCamera drains the queue; passed to
    /// CreateNewCustomer as the total.
    /// </summary>
    private int m_WelcomeMax;    // 最大お客


    /// <summary>
    /// 入港演出管理ステートタイプ.
    /// </summary>
    public enum STATE
    {
        WAIT = 0,       // 待機.
        READY_WAIT,     // 船の移動停止待ち判定まち.
        SELECT,         // 対象選定.
        VISIBLE_WAIT,   // 見えない待ち.
        VISIBLE_SHIP,   // 船を見せる.

        FORCE_POSITION, // 強制位置取り状態.
        CAMERA,         // カメラ演出待ち.

        NEWCUSTOMER_WAIT,   // お客を船から出す.
        NEWCUSTOMER_JUMP_WAIT, // お客(複数)ジャンプ待ち.

        COME_SHIP,      // 船到着.
        JUMP_CUSTOMER,  // お客(単数)の表示.
        GLAD_WAIT,      // 挨拶終わり待ち.

        NUM,
    }

    /// <summary>
    /// Instantiated once per speech; it must carry SpeechManager and CustomerUISprite components,
    /// since OpenSpeechDialog reads both.
    /// </summary>
    [SerializeField]
    private Object m_SpeechDialogPrefab = null;

    /// <summary>
    /// 初期化処理.
    /// </summary>
    protected override void Initialize()
    {
	}


	/// <summary>
	/// 登録されていないならお客様を登録する.
	/// </summary>
	/// <param name="_customerID">お客様ID.</param>
	public void RegistFirstCustomer(Customer.CUSTOMER_ID _customerID)
    {
        // 公園側にNPCは表示しない.
        if ( _customerID == Customer.CUSTOMER_ID.PATTERN006 )
        {
            // PATTERN006 is never queued, so it gets no arrival sequence.
            return;
        }

		// Repeated registrations of an ID are ignored, so each ID appears at most once in the
		// queue.
		if( !m_WelcomeList.Contains( _customerID ) )
        {
			m_WelcomeList.Add( _customerID );
		}
	}


    /// <summary>
    /// カスタマーリストを返す.
    /// </summary>
    /// <returns></returns>
    public List<Customer.CUSTOMER_ID> GetCustomerList()
    {
        // Returns the queue itself, not a copy; a caller's changes alter what arrives.
        return m_WelcomeList;
    }

    /// <summary>
    /// 準備が出来ているか.
    /// </summary>
    /// <returns></returns>
    public bool IsReady()
    {
		// True only while no sequence is running.
		if( IsState( STATE.WAIT ) )
        {
			return true;
		}

		return false;
    }

    /// <summary>
    /// ステートが一緒かどうか.
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public bool IsState( STATE state )
    {
        if( m_State == state )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 自由にしているねこを使って、入港演出.
    /// </summary>
    private void FreeCatWelCome()
    {
        // 自由にしているネコを取る.
        m_CharacterArray = CatController.GetFreeWalkCat();

        // Without free cats, both arrays keep their previous values (null after Clear), and the
        // later states skip the cat steps.
        if ( m_CharacterArray == null )
        {
            return;
        }

        if( m_CharacterArray.Length <= 0 )
        {
            return;
        }

        m_ParamArray = new CharacterState_WelCome_GotoBridge.PARAM[m_CharacterArray.Length];

        // 1,歩く場所を決める.
        Vector3 pos = CruiseShipManager.sInstance.GetPortLine1();

        int cnt = 0;
        param = new CharacterState_WelCome_GotoBridge.PARAM();
        param.Pos = pos;
        param.Direction = Character.DIRECTION.BackRight;

        // 待機待ちさせる.
        m_CharacterArray[0].ChangeState(CharacterState.WelCome_Wait, param);
        m_ParamArray[0] = param;

        // Stops at index 15. Even and odd i alternate sides of the line with growing distance: i=0
        // gives (+0.8, -0.4), i=1 gives (-0.8, +0.4) and i=2 gives (+1.6, -0.8).
        for (int i = 0; (i < m_CharacterArray.Length -1) && i < 15; ++i)
        {
            pos = CruiseShipManager.sInstance.GetPortLine1();
            // 例 i = 0, pos.x = 2, pos.y = -1, i = 1,pos.x = -2, pos.y = 1.
            if (i % 2 == 0)
            {
                pos.x += ((i / 2) + 1) * 0.8f;
                pos.y -= ((i / 2) + 1) * 0.4f;
            }
            else
            {
                pos.x -= ((i / 2) + 1) * 0.8f;
                pos.y += ((i / 2) + 1) * 0.4f;
            }


            param = new CharacterState_WelCome_GotoBridge.PARAM();
            param.Pos = pos;
            param.Direction = Character.DIRECTION.BackRight;

            // 待機待ちさせる.
            m_CharacterArray[i+1].ChangeState(CharacterState.WelCome_Wait, param);
            m_ParamArray[i+1] = param;
        }

        cnt = 15;
        if (m_CharacterArray.Length > cnt)
        {
            pos = CruiseShipManager.sInstance.GetPortLine2();

            param = new CharacterState_WelCome_GotoBridge.PARAM();
            param.Pos = pos;
            param.Direction = Character.DIRECTION.Back;

            // 待機待ちさせる.
            m_CharacterArray[15].ChangeState(CharacterState.WelCome_Wait, param);
            m_ParamArray[15] = param;


            for (int i = cnt; (i < m_CharacterArray.Length - 1) && i < cnt + 8; ++i)
            {
                pos = CruiseShipManager.sInstance.GetPortLine2();
                if ((i) % 2 == 0)
                {
                    pos.x -= ((i - cnt) / 2 + 1) * 0.8f;
                    pos.y -= ((i - cnt) / 2 + 1) * 0.4f;
                }
                else
                {
                    pos.x += ((i - cnt) / 2 + 1) * 0.8f;
                    pos.y += ((i - cnt) / 2 + 1) * 0.4f;
                }

                param = new CharacterState_WelCome_GotoBridge.PARAM();
                param.Pos = pos;
                param.Direction = Character.DIRECTION.Back;

                // 待機待ちさせる.
                m_CharacterArray[i + 1].ChangeState(CharacterState.WelCome_Wait, param);
                m_ParamArray[i + 1] = param;
            }
        }

        cnt = 23;
        if (m_CharacterArray.Length > cnt)
        {
            pos = CruiseShipManager.sInstance.GetPortLine2();
            pos -= new Vector3(1.0f, 0, 0);

            param = new CharacterState_WelCome_GotoBridge.PARAM();
            param.Pos = pos;
            param.Direction = Character.DIRECTION.Back;

            // 待機待ちさせる.
            m_CharacterArray[cnt].ChangeState(CharacterState.WelCome_Wait, param);
            m_ParamArray[cnt] = param;


            for (int i = cnt; (i < m_CharacterArray.Length - 1) && i < 30; ++i)
            {
                pos = CruiseShipManager.sInstance.GetPortLine2();
                if ((i) % 2 == 0)
                {
                    pos.x -= ((i - cnt) / 2 + 1) * 0.8f;
                    pos.y -= ((i - cnt) / 2 + 1) * 0.4f;
                }
                else
                {
                    pos.x += ((i - cnt) / 2 + 1) * 0.8f;
                    pos.y += ((i - cnt) / 2 + 1) * 0.4f;
                }

                pos -= new Vector3(1.0f, 0, 0);

                param = new CharacterState_WelCome_GotoBridge.PARAM();
                param.Pos = pos;
                param.Direction = Character.DIRECTION.Back;

                // 待機待ちさせる.
                m_CharacterArray[i + 1].ChangeState(CharacterState.WelCome_Wait, param);
                m_ParamArray[i + 1] = param;
            }
        }
    }

    /// <summary>
    /// 毎フレームの更新処理.
    /// </summary>
    private void Update()
    {
        // One Exec call per frame; states without a case, such as READY_WAIT, do nothing.
        switch( m_State )
        {
        case STATE.WAIT:              // 待機.  
            ExecWait();
                break;
        case STATE.SELECT:              // 対象選定.
            ExecSelect();
                break;
        case STATE.VISIBLE_WAIT:        // 見えない待ち.
            ExecVisibleWait();
                break;
        case STATE.VISIBLE_SHIP:        // 船を見せる.
			ExecVisibleShip();
                break;
        case STATE.FORCE_POSITION:      // 強制位置取り状態.
            ExecForcePosition();
                break;
        case STATE.CAMERA:              // カメラ演出待ち.
            ExecCamera();
                break;
        case STATE.NEWCUSTOMER_WAIT:    // お客を船から出す.
			ExecNewCustomerWait();
                break;
        case STATE.NEWCUSTOMER_JUMP_WAIT: // お客(複数)ジャンプ待ち.
			ExecNewCustomerJumpWait();
                break;
        case STATE.COME_SHIP:           // 船到着.
			ExecComeShip();
                break;
        case STATE.JUMP_CUSTOMER:       // お客(単数)の表示.
            ExecJumpCustomer();
                break;
        case STATE.GLAD_WAIT:           // 挨拶終わり待ち.
            ExecGladWait();
                break;
        }
    }

    /// <summary>
    /// クリア.
    /// </summary>
	private void Clear( bool flag = true )
    { 
        m_Customer	= null;
		m_CustomerID        = Customer.CUSTOMER_ID.NONE;

		m_ComeShip      = false;
        m_CameraMove    = false;
		m_WaitTime		= 0.0f;

		m_SpeechFinish  = false;
		m_OrderID       = -1;
		m_WaitIndex     = 0;
        m_ForceCustomerData = null;

		m_State			= STATE.WAIT;

        // m_CustomerList は削除.
        if( flag )
		{
			// Passing false keeps the spawned customers, cats and ship and resets only the
			// per-customer fields; the only call here uses the default.
			m_CustomerList.Clear();

			m_CruiseShip	= null;
			m_CharacterArray	= null;
			m_ParamArray		= null;
            m_WelcomeMax = 0;

			// タッチ制限をオンにする.
			TouchController.m_TouchableFlag = true;
        }
	}


    /// <summary>
    /// 新規の入港チェック.
    /// </summary>
	/// <returns>開始したかどうか</returns>
	public bool CheckNewCustomer()
    {
        // Requires WAIT, a non-empty queue and an existing game camera; it only reports and starts
        // nothing.
        if( m_State != STATE.WAIT )
        {
            return false;
        }

        if( m_WelcomeList.Count > 0 )
        {
            Camera gamecamera = GameCamera.Get();
            if( gamecamera == null )
            {
                return false;
            }

            return true;
		}

        return false;
    }


	/// <summary>
	/// 演出を開始するかのチェック.
	/// </summary>
	/// <returns></returns>
	private bool CheckReady()
	{
		// Each gate must pass in turn: a pending arrival, no open dialog, touch not locked by a
		// running sequence, and the ship not moving.
		if( CheckNewCustomer() == false )
		{
			return false;
		}

        // ダイアログ中はだめ.
        if( Singleton<DialogManager>.I.IsShowingDialog() )
        {
            return false;
        }

		// 演出中はだめ.
		if( TouchController.m_TouchableFlag == false )
		{
			return false;
		}

		// 船が移動中はだめ.
		if( CruiseShipManager.sInstance.CruiseShipMove == true )
		{
			return false;
		}

		return true;
	}


    /// <summary>
    /// 演出をする準備.
    /// </summary>
	/// <returns>開始したかどうか</returns>
	public bool EffectStart()
    {
		// 演出を開始できるなら開始する.
		if( CheckReady() )
		{
	        // The camera is looked up once and then cached.
	        if( m_GameCamera == null )
	        {
	            m_GameCamera = GameCamera.Get();
	        }

	        // 船
	        m_CruiseShip = CruiseShipManager.sInstance.CurrentCruiseShip();

			// Locking touch here also makes CheckReady fail until Clear restores it, so a second
			// touch cannot restart the sequence.
			TouchController.m_TouchableFlag = false;
		
	        // 自由にしているねこを取る.
	        FreeCatWelCome();

			// 次のお客を非表示. カスタマーマネージャーに置きたいが.
			CustomerManager.sInstance.ForceUpdateVisitor( false );

	        // カットインの非表示.
	        CustomerManager.sInstance.ApplyCruiseShipInWait();

	        m_State = STATE.SELECT;
		    return true;
        }

		return false;
    }

    /// <summary>
    /// 待機中の処理.
    /// </summary>
    private void ExecWait()
    {
        // While FriendIslandController.In() is true, nothing is checked, and any pending ship
        // touch stays set.
        if (FriendIslandController.In())
        {
            return;
        }

		// なければ、新規客を探す.
		if( CheckNewCustomer() )
		{
			// 新規客登場
			CruiseShipManager.sInstance.CreateNewCustomerEffect();
		}

		// 押されて演出が行われたら終了する.
		if( GameController.TouchCruiseShip == true )
		{
			// The touch flag is consumed only when the sequence starts; otherwise it stays set and
			// is retried next frame.
			if( EffectStart() )
			{
				GameController.TouchCruiseShip = false;
			}
		}
    }

    /// <summary>
    /// 対象セレクト決定時.
    /// </summary>
    private void ExecSelect()
    {
		// Starts a fast camera track toward the ship's end position; ExecVisibleShip waits for it
		// to finish.
		GameCamera.StartTrackingHighSpeed( CruiseShipManager.sInstance.CruiseEndPosition.transform, Vector2.zero, 7f );

        m_State = STATE.VISIBLE_WAIT;
    }

    /// <summary>
    /// 未表示待機時.
    /// </summary>
    private void ExecVisibleWait()
    {
		List<Customer> customers = CustomerManager.sInstance.GetCustomer();
		// Holds while any customer is still jumping into the ship.
		for( int i = 0; i < customers.Count; i++ )
		{
			if( customers[i].State == CharacterState.Customer_CruiseShipInJump)
			{
				return;
			}
		}

        if( m_CharacterArray != null )
        {
            if( m_CharacterArray.Length > 0 )
            {
                // Releases one cat per frame toward the bridge, using its slot from
                // FreeCatWelCome; after the last cat, the cursor resets for reuse with customers.
                m_CharacterArray[m_WaitIndex].ChangeState(CharacterState.WelCome_GotoBridge, m_ParamArray[m_WaitIndex]);
                m_WaitIndex++;
                if (m_CharacterArray.Length <= m_WaitIndex)
                {
                    m_WaitIndex = 0;
        			m_State = STATE.VISIBLE_SHIP;
                }

            }
            else
            {
                m_State = STATE.VISIBLE_SHIP;
            }
        }
        else
        {
			m_State = STATE.VISIBLE_SHIP;
        }
    }


	/// <summary>
	/// 船を表示する.
	/// </summary>
	private void ExecVisibleShip()
    {
		// 追跡が終わっていなけれなにもせずにリターン.
		if( GameCamera.IsTrackingFinish() == false )
		{
			return;
		}

        m_State = STATE.FORCE_POSITION;
	}

    /// <summary>
    /// 強制位置取り状態.
    /// </summary>
    private void ExecForcePosition()
    { 
        int cnt = 0;
        Vector3 gotObj = Vector3.zero;
        CharacterStateBase stateObj;

		// Cats still walking but off-screen are taken out of their walk, placed at the port
		// entrance and restarted in WelCome_GotoPosition with their route parameter. Cats already
		// in WelCome_End are skipped, and on-screen walkers keep walking.
		if (m_CharacterArray != null)
		{
			for (int i = 0; i < m_CharacterArray.Length; ++i) {
				stateObj = m_CharacterArray[i].CurrentState;
				if (stateObj.State == CharacterState.WelCome_End) 
				{
					continue;
				}

				if (stateObj.State == CharacterState.WelCome_GotoBridge)
				{
					if (stateObj.character.IsRendered == false)
					{
						CharacterState_WelCome_GotoBridge.PARAM param = null;

						CharacterState_WelCome_GotoBridge gotopath = m_CharacterArray[i].GetStateClass<CharacterState_WelCome_GotoBridge>();
						if( gotopath != null )
						{
							param = gotopath.routineParam;
						}

						stateObj.character.Exit(m_CharacterArray[i].CurrentState);

						stateObj.character.SetPositionByCoord(Customer.PortEntrance);
						stateObj.character.ChangeState(CharacterState.WelCome_GotoPosition, param);

						cnt++;
					}
				}
			}
		}

        // Captured before ExecCamera empties the queue.
        m_WelcomeMax = m_WelcomeList.Count;

		// 仮置
		m_State = STATE.CAMERA;
    }

	/// <summary>
	/// 演出中.
	/// </summary>
	private void ExecCamera( )
    {
        // Spawns one customer per frame until the queue is empty, passing its spawn index and the
        // total. A null result is not added, so the list can be shorter than m_WelcomeMax.
        if( NextCustomer() == false )
        {
            m_State = STATE.NEWCUSTOMER_WAIT;
            return;
        }
        Customer cus = CustomerManager.sInstance.CreateNewCustomer( m_CustomerID, m_OrderID, m_CustomerList.Count, m_WelcomeMax );
        if (cus != null)
        {
            m_CustomerList.Add(cus);
        }
    }

    /// <summary>
    /// お客を船から吐き出す待ち.
    /// </summary>
    private void ExecNewCustomerWait()
    {
        m_WaitTime += Time.deltaTime;

		// Waits until the current customer is ready, then starts its jump with its index; only the
		// first customer triggers the effect and the camera track.
		if( m_CustomerList[m_WaitIndex].State == CharacterState.Customer_EventNewCustomerWait )
        {
			if( m_CustomerList[m_WaitIndex] != null )
			{
				m_CustomerList[m_WaitIndex].ChangeState( CharacterState.Customer_EventNewCustomerJump, m_WaitIndex );

				if( m_WaitIndex == 0 )
				{
	                GameController.sInstance.EventCustomerEffect( m_CustomerList[0].transform );
					// カメラの動作.
					GameCamera.StartTrackingHighSpeed( m_CustomerList[0].transform, Vector2.zero, 7f );
				}

	            m_State = STATE.NEWCUSTOMER_JUMP_WAIT;
			}
        }
	}

    /// <summary>
    /// ジャンプ終了時待ち.
    /// </summary>
    private void ExecNewCustomerJumpWait()
    {
        m_WaitTime += Time.deltaTime;

		// Moves on once the current customer reaches Customer_EventNewCustomer; after the last
		// one, the cursor resets and the speeches begin.
		if( m_CustomerList[m_WaitIndex].State == CharacterState.Customer_EventNewCustomer )
		{
            ++m_WaitIndex;
            if(m_CustomerList.Count > m_WaitIndex)
            {
                m_State = STATE.NEWCUSTOMER_WAIT;
                return;
            }
		}
        if (m_CustomerList.Count <= m_WaitIndex)
        {
            m_WaitIndex = 0;
            m_State = STATE.COME_SHIP;
        }
    }

    /// <summary>
    /// 船が到着した時の処理.
    /// </summary>
    private void ExecComeShip()
    {
        m_WaitTime += Time.deltaTime;

        // m_WaitTime has counted since the first NEWCUSTOMER_WAIT frame, so the first dialog opens
        // 8 seconds after the jumps began and later customers pass at once.
        if( m_WaitTime >= 8.0f )
        {
            if( m_CustomerList.Count > m_WaitIndex )
            {
				// セリフを表示する.
				OpenSpeechDialog( m_CustomerList[m_WaitIndex].CustomerId );
            }

			m_State = STATE.JUMP_CUSTOMER;
        }
    }


    /// <summary>
    /// お客のジャンプ時.
    /// </summary>
    private void ExecJumpCustomer()
    {
		// セリフが終了したら.
		if( m_SpeechFinish )
		{
	        // Advances after each dialog closes; once all customers have spoken, each enters the
	        // glad-wait state and camera tracking stops.
	        ++m_WaitIndex;
	        if (m_CustomerList.Count <= m_WaitIndex)
	        {
	            for (int i = 0; i < m_CustomerList.Count; ++i)
	            {
	                m_CustomerList[i].ChangeState(CharacterState.Customer_EventNewCustomerGladWait);
	            }

	            m_WaitTime = 0.0f;

				GameCamera.StopTracking();
				m_State = STATE.GLAD_WAIT;
				return;
			}

			// Clearing the flag keeps the next customer from being skipped; after the final
			// customer, Clear resets it instead.
			m_SpeechFinish = false;
	        m_State = STATE.COME_SHIP;
		}
    }


    /// <summary>
    /// 最後の待ち.
    /// </summary>
    private void ExecGladWait()
    {
        // Returns until every customer reports GladWait; an empty list passes at once.
        for (int i = 0; i < m_CustomerList.Count; ++i)
        {
            if (m_CustomerList[i].GladWait)
            {
            }
            else
            {
                return;
            }
        }

        // Ends the customers and cats before Clear drops the references to them.
        for (int i = 0; i < m_CustomerList.Count; ++i)
        {
            m_CustomerList[i].ChangeState(CharacterState.Customer_EventNewCustomerEnd);
        }

        // ネコたちの終了.
        if (m_CharacterArray != null)
        {
            for (int i = 0; i < m_CharacterArray.Length; i++)
            {
                m_CharacterArray[i].ChangeState(CharacterState.WelCome_End);
            }
        }

		
		// マーカー舟を消す.
		CruiseShipManager.sInstance.ReleaseNewCustomerEffect();
		
        // クリア.
        Clear();
    }


    /// <summary>
    /// 次の新規お客を探す.
    /// </summary>
    /// <returns>まだいるかどうか</returns>
    private bool NextCustomer()
    {
        // An empty queue makes ExecCamera move on to the jump phase.
        if( m_WelcomeList.Count <= 0 )
        {
            return false;
        }

		// Prefers the first entry, in CustomerManager.m_CustomerData order, whose ID is queued.
		// For example, queue [A, B] with data listing B before A picks B. Otherwise the queue head
		// is taken.
		m_CustomerID = Customer.CUSTOMER_ID.NONE;

        // 先にイベントのお客がいるか探してはじく.
        for( int i = 0; i < CustomerManager.m_CustomerData.Count; i++ )
        {
            for( int j = 0; j < m_WelcomeList.Count; j++ )
            {
                if( CustomerManager.m_CustomerData[i].CustomerId == m_WelcomeList[j] )
                {
					m_CustomerID = m_WelcomeList[j];
					break;
				}
			}

			if( m_CustomerID != Customer.CUSTOMER_ID.NONE )
			{
				break;
			}
        }

		// 取れなかったら取る.
		if( m_CustomerID == Customer.CUSTOMER_ID.NONE )
		{
			m_CustomerID = m_WelcomeList[0];
		}


		// 削除.
		m_WelcomeList.Remove( m_CustomerID );

		// ID入手.
		OrderShopModel.CustomerData model = CustomerManager.sInstance.GetCustomerData( m_CustomerID );
		// The forced data applies only to the matching ID.
		if( m_ForceCustomerData != null )
		{
			if( m_ForceCustomerData.CustomerId == m_CustomerID )
			{
				model = m_ForceCustomerData;
			}
		}
		if( model != null )
		{
			m_OrderID = model.OrderId;
		}




		return true;
    }

	public void OpenSpeechDialog( Customer.CUSTOMER_ID _customerID )
	{
        // バックグランドエフェクトを消す.
        BackGroundAnimation.sInstance.SetBg( true, true ); // ターンエンド移動

        // The prefab is instantiated as a GameObject and both components are read from its root.
        var speechDialog = Instantiate(m_SpeechDialogPrefab) as GameObject;
		SpeechManager speech = speechDialog.GetComponent<SpeechManager>();
		CustomerUISprite customer = speechDialog.GetComponent<CustomerUISprite>();

        // The customer sprite is set only after the dialog reports that loading has finished.
        speech.SetLoadCompleteAction(() =>
        {
            customer.SetCustomerSprite(_customerID);
        });

        // On close, flags completion for ExecJumpCustomer, undoes the background change and
        // destroys the object the callback receives.
        speech.SetParam(
			(_o) => 
			{
				// セリフのダイアログ終了時.
	            m_SpeechFinish = true;

                BackGroundAnimation.sInstance.SetBg( false, true ); // ターンエンド移動
                GameObject.Destroy( _o.gameObject );
			}, GetSpeechText( _customerID ), UICamera.Get() );
	}

	private string GetSpeechText( Customer.CUSTOMER_ID _customerID )
	{
		// Builds the speech key from the enum name; PATTERN006, for example, would give
		// FIRST_TALK_PATTERN006.
		StringBuilder sb = new StringBuilder();
		sb.Append("FIRST_TALK_").Append( _customerID.ToString() );
		return sb.ToString();
	}
}
