/*
 * Tutorial that introduces the cruise-ship customer. The camera flies to the cruise-ship locator,
 * and a PATTERN006 customer is generated with a fixed order ID. The camera then tracks the
 * customer with touch disabled, and an arrow marks it until the order dialog is frontmost. After
 * that, the tutorial waits for the customer to reach the cruise-ship-in state. Step methods run on
 * entry to each StateList state, while Update polls Progress for the three waiting states. A step
 * that cannot find the locator or a customer logs an error and advances rather than stalling.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_Island2Start3 : TutorialBase2<Tutorial_Island2Start3>
{
	/// <summary>
	/// チュートリアル用注文ID
	/// </summary>
	static	int	TUTORIAL_ORDER_ID = 0;
	
	/// <summary>
	/// The order matters: Update compares Progress against these values cast to int.
	/// </summary>
	public enum StateList
	{
		FOCUS_CRUISESHIP,
		SPEECH60,
		SUMMON_CUSTOMER,
		TRACK_CUSTOMER,
		WAIT_TAP_CUSTOMER,
		CUSTOMERSPEECH1,
		WAIT_CLEAR_ORDER,
		CUSTOMERSPEECH2,
		SPEECH61,
	};

	/// <summary>
	/// 自身のインスタンス
	/// </summary>
	public static Tutorial_Island2Start3 sInstance = null;

	/// <summary>
	/// Camera tracking and the in-game arrow both use this, so they hold the same offset from the
	/// customer.
	/// </summary>
	private static Vector3 m_GameCameraOffset = new Vector3( 0.0f, 3.0f, -1.0f );

	Customer		m_Customer = null;
	DialogBase		m_DialogOrderShopIsland2 = null;


	public	void	FOCUS_CRUISESHIP()	//［特になし］クルーズ船ロケーター周辺にクローズアップする。
	{
		SaveProgress();

		// クルーズ船ロケーター取得
		Transform cruiseShipLocater = GameController.sInstance.m_Game.transform.FindChild("CruiseShipLocater");
		if(cruiseShipLocater == null)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}

		// クルーズ船ロケーターへ移動
		GameCamera.MoveHighSpeed( cruiseShipLocater.position, -1.0f );
		// The next step is delayed 1.5 seconds after the high-speed camera move starts.
		NextTutorial( 1.5f );
	}
	public	void	SPEECH60()	//［ネコ］音が聞こえた方に何かあったのかな？
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 60, 0f, true);
	}
	public	void	SUMMON_CUSTOMER()	//［特になし］クルーズ船カスタマーを作成する。
	{
		SaveProgress();

		List<OrderShopModel.SpecialPresent> presentList = new List<OrderShopModel.SpecialPresent>();
		
		OrderShopModel.SpecialPresent special = new OrderShopModel.SpecialPresent();
		special.ItemId = -1;
		special.ItemCount = 0;
		presentList.Add (special);
		
		// The coin count is drawn for the same customer pattern and order ID that are passed to
		// TutorialGenerateOrder.
		int howMany = CustomerUtil.LotNyanCoinCount(Customer.CUSTOMER_ID.PATTERN006, TUTORIAL_ORDER_ID);
		OrderShopModel.CustomerData customerData = CustomerManager.sInstance.TutorialGenerateOrder( TUTORIAL_ORDER_ID, Customer.CUSTOMER_ID.PATTERN006, howMany, presentList, false, string.Empty);

		m_Customer = CustomerManager.sInstance.TutorialGenerateCustomer(customerData);
		
		NextTutorial(0f);
	}
	public	void	TRACK_CUSTOMER()	//［特になし］クルーズ船カスタマーをトラッキングする。
	{
		SaveProgress();
		// Touch stays disabled through tracking and is re-enabled by WAIT_TAP_CUSTOMER.
		TouchController.m_TouchableFlag = false;	// タッチ禁止

		List<Customer> Customer_List = CustomerManager.GetCustomerList();
		if(Customer_List == null || Customer_List.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}
		
		// The first listed customer is taken as the tutorial customer, replacing the reference set
		// in SUMMON_CUSTOMER.
		m_Customer = Customer_List[0];
		GameCamera.StartTracking(m_Customer.transform, m_GameCameraOffset);
	}
	public	void	WAIT_TAP_CUSTOMER()	//［特になし］カスタマーを操作可能にして矢印を表示。
	{
		SaveProgress();
		TouchController.m_TouchableFlag = true;	// タッチ解禁
		GameCamera.StopTracking();

		List<Customer> Customer_List = CustomerManager.GetCustomerList();
		if(Customer_List == null || Customer_List.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}
		
		m_Customer = Customer_List[0];
		this.line.ActiveGameArrow(m_GameCameraOffset,m_Customer.transform);
	}
	public	void	CUSTOMERSPEECH1()	// ハムスターいつもの方が暑いとー
	{
		Speech(Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG,1,1f,false);
	}
	public	void	WAIT_CLEAR_ORDER()	//［特になし］出現したカスタマーを取得し、注文がクリアされるのを待つ。
	{
		SaveProgress();
		List<Customer> Customer_List = CustomerManager.GetCustomerList();
		if(Customer_List == null || Customer_List.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return;
		}
		
		m_Customer = Customer_List[0];
	}
	public	void	CUSTOMERSPEECH2()	//　寒いから、　温かい飲み物で温まりたいニャー
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CUSTOMER_PATTERN006,2,0f,true);
	}
	public	void	SPEECH61()	//［ネコ］ホットドリンク大繁盛。これでニャンコインも手に入ったよ。
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 61, 0f, true);
	}
	

	protected override	void	Update()
	{
		base.Update();
		
		if(sInstance == null)sInstance = this;
		
		switch(Progress)
		{
		case (int)StateList.TRACK_CUSTOMER:
			// Unity's null comparison is also true for a destroyed customer object, so removing
			// the customer ends tracking.
			if(m_Customer==null)	//カスタマー消されたら進行
			{
				NextTutorial();
			}
			else
			{
				// CruiseShipGo and Wait keep tracking. Any other state counts as fully arrived and
				// advances, including a customer heading out.
				switch(m_Customer.State)
				{
				case CharacterState.Customer_CruiseShipGo:	// とりあえず見切れている時
				case CharacterState.Customer_Wait:	//クルーズ他行動中
					break;
				default:
					NextTutorial();	// 他は完全に登場後（外へ行くケースもありえる）とする
					break;
				}
			}
			break;
		case (int)StateList.WAIT_TAP_CUSTOMER:
			if(m_DialogOrderShopIsland2==null)
			{
				// The dialog is looked up once and cached for later frames.
				m_DialogOrderShopIsland2 = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<DialogBase>();
			}
			if(m_DialogOrderShopIsland2!=null)
			{
				// Advances once the island-2 order dialog is the frontmost dialog.
				if(Singleton<DialogManager>.I.IsForefront(m_DialogOrderShopIsland2))
				{
					NextTutorial();
				}
			}
			break;
		case (int)StateList.WAIT_CLEAR_ORDER:
			// Advances when the customer reaches the CruiseShipIn state.
			if(m_Customer.State == CharacterState.Customer_CruiseShipIn)	//カスタマー消えたい
			{
				NextTutorial();
			}
			break;
		}
	}
}
