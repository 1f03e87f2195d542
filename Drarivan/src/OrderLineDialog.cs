/*
 * Shows two horizontally scrolled queues of order cards, one per island, filled from
 * ShopLineManager and CustomerManager. SetupOrderLine refills both card pools and then picks a
 * queue: m_ShowingMapType survives closing, so a reopened dialog keeps the last tab, and only
 * while it is MAX does the player's current map decide. The two Show methods swap the visible
 * objects, restyle the header tabs and set the scroll limit from the over count the matching
 * update left behind, so an update must come first. StartOpen loads customer part textures when
 * the second queue is unlocked, and FinishClose releases them under the same check.
 */
using UnityEngine;
using System.Collections.Generic;


public class OrderLineDialog : DialogBase {

	private const int ISLAND1_MAX_CAT_COUNT = 17;
	private const int ISLAND2_MAX_CAT_COUNT = 17;

	/// <summary>
	/// 一覧に並ぶ人数
	/// </summary>
	private const int ORDER_MENU_IN = 3;

	/// <summary>
	/// 子パーツの配置の左右の位置
	/// </summary>
	private const float CHILD_POSITION = 380.0f;

	/// <summary>
	/// 非選択時のボタンの色
	/// </summary>
	private static Color COLOR_DARK = new Color32(232, 192, 183, 255);

	/// <summary>
	/// Groups the pieces of one island tab that the Show methods restyle: m_Rocater is scaled,
	/// m_Button recolored (and its GameObject toggled by StartOpen), and m_Text recolored.
	/// </summary>
	[System.Serializable]
	public class HeaderButton {
		public Transform m_Rocater;
		public exSprite m_Button;
		public exSprite m_Icon;
		public TextMeshHelper m_Text;
	}

	//自分の島

	[SerializeField] private GameObject m_InformationBadge;

	/// <summary>
	/// １島目のオブジェクト
	/// </summary>
	[SerializeField] private List<GameObject> m_Island1Objects;

	/// <summary>
	/// １島目のご奉仕リスト
	/// </summary>
	[SerializeField] private OrderLineDialogIsland1Cat m_OrderLineDialogCat1Prefab;

	/// <summary>
	/// １島目のご奉仕リスト
	/// </summary>
	[SerializeField] private Transform m_Island1ListPanel;

	/// <summary>
	/// １島目のご奉仕ボタン
	/// </summary>
	[SerializeField] private HeaderButton m_Island1Header;

	/// <summary>
	/// 1島目のご奉仕リスト
	/// </summary>
	public List<OrderLineDialogIsland1Cat> m_Island1List;

	/// <summary>
	/// 1島目のご奉仕リストでオーバーした数
	/// </summary>
	public int m_Island1OverCount;


	//メラメラの島

	/// <summary>
	/// ２島目のオブジェクト
	/// </summary>
	[SerializeField] private List<GameObject> m_Island2Objects;

	/// <summary>
	/// ２島目のご奉仕リスト
	/// </summary>
	[SerializeField] private OrderLineDialogIsland2Cat m_OrderLineDialogCat2Prefab;

	/// <summary>
	/// ２島目のご奉仕リスト入れ
	/// </summary>
	[SerializeField] private Transform m_Island2ListPanel;

	/// <summary>
	/// ２島目のご奉仕ボタン
	/// </summary>
	[SerializeField] private HeaderButton m_Island2Header;

	/// <summary>
	/// 2島目のご奉仕リスト
	/// </summary>
	public List<OrderLineDialogIsland2Cat> m_Island2List;

	/// <summary>
	/// 2島目のご奉仕リストでオーバーした数
	/// </summary>
	public int m_Island2OverCount;

	/// <summary>
	/// 現在対表示中のマップ(開いた時の初期化に使用)
	/// </summary>
	MAP_TYPE m_ShowingMapType = MAP_TYPE.MAX;

	/// <summary>
	/// Cached once in Awake so SwitchEmmitter can toggle emission on open and close without
	/// searching again; GetComponentsInChildren without arguments only returns emitters on objects
	/// active at that moment.
	/// </summary>
	private ParticleEmitter[] m_ParticleEmitters;

	/// <summary>
	/// 自分の一覧を表示中かどうか
	/// </summary>
	private bool m_IsIsland1Showing;

	//==============================================================================
	/*!
	 *	@brief	初期化処理
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	void Awake() {
		m_ParticleEmitters = transform.GetComponentsInChildren<ParticleEmitter>();
	}

	//==============================================================================
	/*!
	 *	@brief	リストの更新
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	public override bool UpdateOrderLine() {
		// Refreshes both queues without switching tabs or touching the badge, unlike
		// SetupOrderLine; the over counts change here, but the scroll limit is only reapplied by a
		// later Show call.
		UpdateIsland1List(ShopLineManager.sInstance.m_VisitCats, ShopLineManager.sInstance.m_CatWaitTimeList);
		UpdateIsland2List(CustomerManager.m_CustomerData, CustomerManager.sInstance.m_CustomerWaitTimeList);
		return true;
	}

	//==============================================================================
	/*!
	 *	@brief	テクスチャの解放
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	public void TextureRelease() {
		_UnloadTexture();
	}

	//==============================================================================
	/*!
	 *	@brief	ボタンが押された際の処理
	 *	@param	iButton ボタン情報
	 *	@return	none
	 */
	//==============================================================================
	public override void ButtonReleased(ButtonManager iButton) {
		// Dispatches on the pressed button's GameObject name, so renaming a button in the scene
		// disconnects it from its case here.
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(this.name);
			break;
		case "ChangeIsland1Button":
			ShowIsland1List();
			break;
		case "ChangeIsland2Button":
			ShowIsland2List();
			// Opening the second queue's tab clears the notice badge and tells the tutorial step,
			// if an instance exists, about the tap.
			DisableInformationBadge();
			TutorialNotify();
			break;
		}
	}

	//==============================================================================
	/*!
	 *	@brief 自分の一覧表示 + ボタンの制御
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void ShowIsland1List() {

		// Recorded so the next SetupOrderLine reopens this tab regardless of the map the player is
		// on.
		m_ShowingMapType = MAP_TYPE.FIRST_MAP;
		m_IsIsland1Showing = true;
		{//自分の一覧を表示する
			foreach(GameObject g in m_Island1Objects) {
				g.SetActive(true);
			}
			foreach(GameObject g in m_Island2Objects) {
				g.SetActive(false);
			}
			// Each card past the three that fit is one CHILD_POSITION wide, so the limit moves
			// left by that much per extra card: five cards give an over count of 2 and a limit of
			// 2 × -380 = -760, while three or fewer cards leave a limit of 0.
			if(0 < m_Island1OverCount) {
				SetLimit(m_Island1OverCount * -CHILD_POSITION);
			}
			else {
				SetLimit(0);
			}
		}
      	{//ボタンの制御

			// The active tab is enlarged to 1.15 and drawn white with the brighter text color,
			// while the other shrinks to 0.9 with COLOR_DARK; ShowIsland2List applies the mirror
			// image, so the two methods must change together.
			m_Island1Header.m_Rocater.localScale = new Vector3(1.15f, 1.15f, 1);
			m_Island1Header.m_Button.color = Color.white;
			m_Island1Header.m_Text.SetColor(new Color32(192, 129, 66, 255));

			m_Island2Header.m_Rocater.localScale = new Vector3(0.9f, 0.9f, 1);
			m_Island2Header.m_Button.color = COLOR_DARK;
			m_Island2Header.m_Text.SetColor(new Color32(145, 83, 0, 255));
      	}
	}

	//==============================================================================
	/*!
	 *	@brief メラメラの一覧表示 + ボタンの制御
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void ShowIsland2List() {
		
		m_ShowingMapType = MAP_TYPE.SECOND_MAP;
		m_IsIsland1Showing = false;
      	{//メラメラの一覧を表示する
	        foreach(GameObject g in m_Island1Objects) {
				g.SetActive(false);
			}
			foreach(GameObject g in m_Island2Objects) {
				g.SetActive(true);

			}
			if(0 < m_Island2OverCount) {
				SetLimit(m_Island2OverCount * -CHILD_POSITION);
			}
			else {
				SetLimit(0);
			}
      	}
      	{//ボタンの制御

			m_Island1Header.m_Rocater.localScale = new Vector3(0.9f, 0.9f, 1);
			m_Island1Header.m_Button.color = COLOR_DARK;
			m_Island1Header.m_Text.SetColor(new Color32(145, 83, 0, 255));

			m_Island2Header.m_Rocater.localScale = new Vector3(1.15f, 1.15f, 1);
			m_Island2Header.m_Button.color = Color.white;
			m_Island2Header.m_Text.SetColor(new Color32(192, 129, 66, 255));

      	}
	}

	//==============================================================================
	/*!
	 *	@brief	ダイアログが開かれる際の動作（演出前）
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
    protected override void StartOpen() {
		// The tab buttons are shown only when the second queue is unlocked; while locked both tabs
		// are hidden and the queue shown is chosen purely by SetupOrderLine.
		if(CustomerManager.sInstance.m_IsSecondOrderLineUnlocked) {
			CustomerManager.LoadCustomerPartsTexture();
			m_Island1Header.m_Button.gameObject.SetActive(true);
			m_Island2Header.m_Button.gameObject.SetActive(true);
		}else{
			m_Island1Header.m_Button.gameObject.SetActive(false);
			m_Island2Header.m_Button.gameObject.SetActive(false);
		}
		// Runs after the texture load above, and fills the second-island cards.
		SetupOrderLine();

		// Resets the scroll content to its start (x 0) on each opening, with z kept at -1.
		m_ScrollObj.transform.localPosition = new Vector3(0, 0, -1);
		
		SwitchEmmitter(true);
    }

    //==============================================================================
    /*!
     *	@brief	ダイアログが開かれた際の動作（演出後）
     *	@param	none
     *	@return	none
     */
    //==============================================================================
    protected override void Opened() {
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();//オーバーしていたら表示をリロードする
		}

	//==============================================================================
	/*!
	 *	@brief	ダイアログが閉じる演出後の処理
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	protected override void FinishClose() {

		// If the shop order dialog is still active with a cat selected, it is made the forefront
		// panel again once this dialog has closed.
		ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
		if(dialog.gameObject.activeSelf && dialog.m_SelectCatName != string.Empty) {//選択ペットいるかチェック
			Singleton<DialogManager>.I.ForefrontPanel = dialog;
		}


		SwitchEmmitter(false);
		this.gameObject.SetActive(false);

		// Uses the same flag as the load in StartOpen so the load made when opening is matched by
		// a release here.
		if(CustomerManager.sInstance.m_IsSecondOrderLineUnlocked) {
			CustomerManager.ReleaseCustomerPartsTexture();
		}

	}

	//==============================================================================
	/*!
	 *	@brief	注文一覧の更新
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	public void SetupOrderLine() {

		//オーダーのリスト作成
		{
			// Both lists are rebuilt before the tab is chosen, because the Show methods read the
			// over counts these updates set.
			UpdateIsland1List(ShopLineManager.sInstance.m_VisitCats, ShopLineManager.sInstance.m_CatWaitTimeList);
			UpdateIsland2List(CustomerManager.m_CustomerData, CustomerManager.sInstance.m_CustomerWaitTimeList);
		}

		//表示するオーダーリストの選択
		if(m_ShowingMapType == MAP_TYPE.FIRST_MAP ||
			(m_ShowingMapType == MAP_TYPE.MAX && PlayerController.sInstance.IsFirstMap()))
		{
			ShowIsland1List();
		}else if(	m_ShowingMapType == MAP_TYPE.SECOND_MAP ||
			(m_ShowingMapType == MAP_TYPE.MAX && PlayerController.sInstance.IsSecondMap()) )
		{
			ShowIsland2List();
		}

		// The badge is cleared first and turned back on below only when, with the player on the
		// first map and the second queue unlocked, some second-island card belongs to a customer
		// still waiting for a welcome; the scan stops at the first such card.
		DisableInformationBadge();

		if(PlayerController.sInstance.IsFirstMap() && CustomerManager.sInstance.m_IsSecondOrderLineUnlocked) {//２島目のオーダーリストに来たら初来店者がいるかチェック

			//２島目のリストで チェック
			foreach (OrderLineDialogIsland2Cat cat in m_Island2List) {
				// Null cards and cards whose customer id is still NONE are logged and skipped
				// rather than queried.
				if(cat == null) {
					Debug.LogWarning("Invalid Order. Cat information is null.");
					continue;
				}
				//初期化されていないのがダメです
				if(cat.GetCustomerId() == Customer.CUSTOMER_ID.NONE) {
					Debug.LogWarning("Order dialog hasn't set cat information.");
					continue;
				}
				
				if(CustomerManager.sInstance.IsCustomerWaitingWelcome(cat.GetCustomerId())) {
					EnableInformationBadge();
					break;
				}
			}
		}
	}

	//==============================================================================
	/*!
	 *	@brief	パーティクルの表示切り替え
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void SwitchEmmitter(bool visible) {
		// Only flips emission; StartOpen turns it on and FinishClose turns it off.
		foreach (var emitter in m_ParticleEmitters) {
			emitter.emit = visible;
		}
	}

	//==============================================================================
	/*!
	 *	@brief	自分の島のご奉仕リストの更新
	 *	@param	visitorCatList	来店ネコ
	 *	@param	waitCatTimeList	まだ来ていない相手
	 *	@return	none
	 */
	//==============================================================================
	private void UpdateIsland1List(List<OrderIsland1CatManager> visitorCatList, List<long> waitCatTimeList) {
		// On a friend's island the method returns at once, leaving the cards and
		// m_Island1OverCount as they were.
		if(FriendIslandController.In()) {
			return;
		}

		int visitorCatsCount = visitorCatList.Count;
		int waitCatTimeCount = waitCatTimeList.Count;

		int listCount = visitorCatsCount + waitCatTimeCount;
		// Loops over the larger of the needed and pooled card counts: the pool only grows, and
		// pooled cards beyond what is needed are hidden rather than destroyed. Example: 2 visiting
		// cats, 3 wait times and 7 pooled cards run i from 0 to 6; 0–1 become menu or move cards,
		// 2–4 wait cards with roteNo 0–2, and 5–6 are hidden.
		int roopCount = Mathf.Max(listCount, m_Island1List.Count);

		for(int i = 0; i < roopCount; i++) {
			//必要分を足す
			if(m_Island1List.Count < i + 1) {
				// Since i rises by one and the pool grows here whenever it is too short,
				// m_Island1List[i] exists for the rest of the iteration.
				m_Island1List.Add(GenerateIsland1Cat());
			}

			//お知らせの管理
			if(i < waitCatTimeCount + visitorCatsCount) {//必要な分がリストにあるとき

				m_Island1List[i].gameObject.SetActive(true);
				// Scale is reset because pooled cards are reused across updates.
				m_Island1List[i].transform.localScale = Vector3.one;

				if(i < visitorCatsCount) {//来店しているネコの時
					// Cards are laid out left to right, card i at x = i × CHILD_POSITION, e.g. the
					// fourth card (i = 3) at 1140.
					m_Island1List[i].transform.localPosition = new Vector3(i * CHILD_POSITION, 0);

					OrderIsland1CatManager orderManager = visitorCatList[i];

					if(orderManager != null) {
						orderManager.SetSpecialPresentItemReLot();
					}

					//メラメラからここに来たら今ここで止まってる場合はを使用
					if(PlayerController.sInstance.IsFirstMap()) {
						if(orderManager.m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP) {
							m_Island1List[i].SetOrderLineMenu(orderManager);
						} else {
							m_Island1List[i].SetOrderLineMove();
						}
					} else {
						m_Island1List[i].SetOrderLineMenu(orderManager);
					}
				} else {//来るまでの時間を出す

					m_Island1List[i].transform.localPosition = new Vector3(i * CHILD_POSITION, 0);
					// Wait cards are indexed from zero after the visitors, so with 2 visitors card
					// i = 4 reads waitCatTimeList[2].
					int roteNo = i - visitorCatList.Count;
					if(roteNo <= waitCatTimeList.Count) {
						m_Island1List[i].SetOrderLineWait(roteNo, waitCatTimeList[roteNo], 300L);
					}
				}
			} else if(i < m_Island1List.Count) {
				m_Island1List[i].gameObject.SetActive(false);
			}

		}
		// Number of cards beyond the ORDER_MENU_IN that fit on screen; zero or negative when all
		// fit, which the Show methods treat as no scrolling.
		m_Island1OverCount = (listCount) - ORDER_MENU_IN;
	}

	//==============================================================================
	/*!
	 *	@brief	火星・土星のご奉仕リストの更新
	 *	@param	visitorCatList	来店ネコ
	 *	@param	waitCatTimeList	まだ来ていない相手
	 *	@return	none
	 */
	//==============================================================================
	private void UpdateIsland2List(List<OrderShopModel.CustomerData> visitorCatList, List<long> waitCatTimeList) {
		// On a friend's island the second queue and m_Island2OverCount are likewise left
		// unchanged.
		if(FriendIslandController.In()) {
			return;
		}
		int visitorCatsCount = visitorCatList.Count;
		int waitCatTimeCount = waitCatTimeList.Count;
		int listCount = visitorCatsCount + waitCatTimeCount;
		int roopCount = Mathf.Max(listCount, m_Island2List.Count);


		for(int i = 0; i < roopCount; i++) {

			//まだない場合は足す
			if(m_Island2List.Count < i + 1) {
				m_Island2List.Add(GenerateIsland2Cat());
			}

			//必要な分のデータがリストにあるときは必要な分だけ表示する
			if(i < waitCatTimeCount + visitorCatsCount) {

				m_Island2List[i].gameObject.SetActive(true);
				m_Island2List[i].transform.localScale = Vector3.one;

				if(i < visitorCatsCount) {//来店しているネコの時

					m_Island2List[i].transform.localPosition = new Vector3(i * CHILD_POSITION, 0);

					//パーティクル出力リクエスト
					OrderUtilIsland2.sInstance.SetSpecialPresentItemReLot(visitorCatList[i]);

					// A visiting customer's card shows the menu when its Customer exists and is
					// waiting, or when none exists and the player is not on the second map; it
					// shows the moving state when the Customer exists but is not waiting, or when
					// none exists while the player is on the second map.
					Customer userCharacter = CustomerManager.sInstance.GetCustomerID(visitorCatList[i].CustomerId);
					//存在してない場合
					if(userCharacter == null) {
						//２島目に来てたらもう町の住民じゃないので存在してない場合は生成しています
						if(PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP) {
							m_Island2List[i].SetOrderLineMove();
						} else {
							m_Island2List[i].SetOrderLineMenu(visitorCatList[i]);
						}
					} else if(userCharacter.IsWaiting()) {//お待ちいただいている場合
						m_Island2List[i].SetOrderLineMenu(visitorCatList[i]);
					} else {//待っていない場合
						m_Island2List[i].SetOrderLineMove();
					}
				} else {
					//来るまでの時間を出す

					m_Island2List[i].transform.localPosition = new Vector3(i * CHILD_POSITION, 0);
					int roteNo = i - visitorCatList.Count;
					if(roteNo <= waitCatTimeList.Count) {
						m_Island2List[i].SetOrderLineWait(roteNo, waitCatTimeList[roteNo], 300L);
					}
						
				}
			} else if(i < m_Island2List.Count) {
				m_Island2List[i].gameObject.SetActive(false);
			}
		}
		// Feeds ShowIsland2List's scroll limit the same way m_Island1OverCount feeds the first
		// queue's.
		m_Island2OverCount = (listCount) - ORDER_MENU_IN;
	}

	//==============================================================================
	/*!
	 *	@brief	自分の島のご奉仕リストの生成
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private OrderLineDialogIsland1Cat GenerateIsland1Cat() {

		// Creates the card under the first-island panel at position zero and unit scale, leaving
		// placement to the caller; Unity appends "(Clone)" to instantiated names, and it is
		// stripped so the card keeps the prefab's name.
		GameObject cat = Instantiate(m_OrderLineDialogCat1Prefab.gameObject);
		Transform trans = cat.transform;
		trans.parent = m_Island1ListPanel.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;
		trans.name = trans.name.Replace("(Clone)", "");

		return trans.GetComponent<OrderLineDialogIsland1Cat>();
	}

	//==============================================================================
	/*!
	 *	@brief	火星・土星のご奉仕リストの生成
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private OrderLineDialogIsland2Cat GenerateIsland2Cat() {
		
		// Same steps as GenerateIsland1Cat, with the second-island prefab and panel.
		GameObject cat = Instantiate(m_OrderLineDialogCat2Prefab.gameObject);
		Transform trans = cat.transform;
		trans.parent = m_Island2ListPanel.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;
		trans.name = trans.name.Replace("(Clone)", "");

		return trans.GetComponent<OrderLineDialogIsland2Cat>();
	}

	//==============================================================================
	/*!
	 *	@brief	おしらせバッチ表示
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	public void EnableInformationBadge() {
		// Public, so other code can raise the badge as well; SetupOrderLine clears it on every
		// setup, and the second tab's button clears it when pressed.
		m_InformationBadge.SetActive(true);
	}

	//==============================================================================
	/*!
	 *	@brief	おしらせバッチを非表示
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void DisableInformationBadge() {
		m_InformationBadge.SetActive(false);
	}

	private void TutorialNotify() {
		// Does nothing when no instance of that tutorial is present.
		if(Tutorial_UnlockIsland2OrderList.sInstance != null) {
			Tutorial_UnlockIsland2OrderList.sInstance.OnTapIsland2ListPanel();
		}
	}

	/// <summary>
	/// Returns the scaled tab transform (m_Rocater) of the second island rather than its button
	/// sprite.
	/// </summary>
	public Transform GetIsland2Header() {
		return m_Island2Header.m_Rocater;
	}

	public override bool IsMoneyEnable() {
		return false;
	}

}
