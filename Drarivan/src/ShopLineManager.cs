/*
 * Runs the shop's customer queue: on each tick of about one second it counts free places against
 * MaxVisitorCount and keeps one pending spawn timer per free place in m_CatWaitTimeList. When a
 * timer is due it spawns a visitor, reusing a cat from m_WaitCats or creating one. Visitors move
 * between m_WaitCats and m_VisitCats, and UpformLine re-slots the line after any of them leaves.
 * AddItem tallies the items handed over for the selected order. When every required count is met,
 * it pays the costs and rewards and frees the cat. The first map also drives walk paths, and the
 * other maps only update the UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopLineManager : MonoBehaviour {


	public static ShopLineManager sInstance;

	[SerializeField]
	private Vector3 m_ForSpawnPos;
	[SerializeField]
	private Vector3 m_ForTurnPos;
	[SerializeField]
	private Vector3 m_BackSpawnPos;
	[SerializeField]
	private Vector3 m_BackTurnPos;
	[SerializeField]
	private List<Vector3> m_VisitorPosition = new List<Vector3>();
	[SerializeField]
	private List<Vector3> m_VisitorPrePosition = new List<Vector3>();
	public List<long> m_CatWaitTimeList = new List<long>();

	// Cat prefabs
	[SerializeField]
	private OrderIsland1CatManager m_OrderCatPrefab;
	[SerializeField]
	private OrderIsland1Character m_OrderCharacterPrefab;
	[SerializeField]
	private GameObject m_OrderCharacterOptionPrefab;
	private Transform m_CachedOptionList;

	// Cat lists
	public List<OrderIsland1CatManager> m_AllCats;
	public List<OrderIsland1CatManager> m_WaitCats;
	public List<OrderIsland1CatManager> m_VisitCats;
	public OrderIsland1CharaManager		m_SelectCat;

	/// <summary>
	/// Base visitor cap, indexed by shop level, so the level must be 0 to 4. For example, level 2
	/// gives 7.
	/// </summary>
	private int[] m_MaxNormalVisitorCount = new int[5]{ 3, 5, 7, 9, 11 };

	public GameObject m_ExpObj;
	public GameObject m_MoneyObj;

	private float m_DeltaTime;

	private int m_ClearOrderId;
	/// <summary>
	/// Items handed over so far for the selected order, one slot per order line. Only slots 0 to 2
	/// are checked against the order.
	/// </summary>
	private int[] m_SetItemCount = new int[4];
	public int m_SelectOrderId;

	public Vector3 TutorialSpawnPos {
		get {
			return m_ForTurnPos;
		}
	}

	private OrderList m_OrderList {
		get {
			return GameController.sInstance.m_OrderList;
		}
	}

	private void Awake() {
		sInstance = this;
	}

	private void Update() {
		// Time is accumulated rather than read directly, so the one-second step survives uneven
		// frames. The leftover beyond one second is dropped when the counter resets.
		m_DeltaTime += Time.deltaTime;

		if( 1.0f < m_DeltaTime ) {
			m_DeltaTime = 0.0f;

			UpdateAfterOneSec();
		}
	}

	private void UpdateAfterOneSec() {
		if (_HasVisitorUnlocked() && m_VisitCats.Count < MaxVisitorCount())
		{
			// Free places in the line. The branches below keep exactly this many pending timers:
			// spawn when the counts match, top up when short, trim when over.
			int restCatCount = MaxVisitorCount() - m_VisitCats.Count;
			if (restCatCount == m_CatWaitTimeList.Count)
			{
				for (int i = 0; i < m_CatWaitTimeList.Count; i++)
				{
					// Only the first due timer spawns a cat each tick, and the early return leaves
					// any other due timers for later ticks.
					if (0 < GameController.GetDiffTime(m_CatWaitTimeList[i]))
					{
						// Spawn
						SetVisitor();

						if (0 < m_CatWaitTimeList.Count)
						{
							// Remove spawned cat time
							m_CatWaitTimeList = m_CatWaitTimeList.Where(
								(timer) => { return timer != m_CatWaitTimeList.Min(); }).ToList();
						}

						if (!PlayerController.sInstance.IsFirstMap())
						{
							UIController.UpdateOrderLineList();
						}
						return;
					}
				}
			}
			else if (restCatCount > m_CatWaitTimeList.Count)
			{
				// New timers are staggered by index. With an empty list and 3 free places, this
				// adds GetAfterTime(0), GetAfterTime(3) and GetAfterTime(6).
				for (int i = m_CatWaitTimeList.Count; i < restCatCount; i++)
				{
					// Initialize with spawn time (seconds) of other cats
					m_CatWaitTimeList.Add(GameController.GetAfterTime(3 * i));
				}
			}
			else
			{
				// Remove timers exceeds
				int count = 0;
				while (restCatCount < m_CatWaitTimeList.Count)
				{
					m_CatWaitTimeList.RemoveAt(m_CatWaitTimeList.Count - 1);
					count++;
					// This caps the number of removals at the count of all cats, so the trimming
					// loop cannot run on without end.
					if (count > m_AllCats.Count)
					{
						break;
					}
				}
			}
		}
	}

	public static int MaxVisitorCount() {

		bool isUsedFishingOrder = false;

		if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
		{
			isUsedFishingOrder = TutorialController.IsTutorialEnd("FishingOrderComplete");
		}
		else
		{
			isUsedFishingOrder = FishingController.sInstance != null && FishingController.sInstance.IsUnlockFishOrder();
		}

		if (isUsedFishingOrder || FishingController.GetLevel() >= 4)
		{
			// Fishing orders add extra places on top of the normal cap. This applies once the
			// fishing order is unlocked, or finished in the first-map tutorial, or at fishing
			// level 4 and above.
			return sInstance.m_MaxNormalVisitorCount[ShopLevelController.GetShopLevel()] + FishingController.GetFishingOrderLimit();
		}

		return sInstance.m_MaxNormalVisitorCount[ShopLevelController.GetShopLevel()];
	}

	private bool _HasVisitorUnlocked()
	{
		// Visitors appear only from player level 5, and only with a shop level of 0 or more.
		return PlayerController.GetLevel() >= 5 && ShopLevelController.GetShopLevel() >= 0;
	}

    private OrderIsland1CatManager _SetVisitor(Vector3? startPos, int orderId, bool skipLineStart, CatLooks looks, List<OrderShopModel.SpecialPresent> specialPresents, bool isOnline) {

		// m_VisitorPosition fixes how many places exist. Without this guard, the index by
		// m_VisitCats.Count below would run past the end of the position lists.
		if (m_VisitorPosition.Count <= m_VisitCats.Count) {
			Debug.LogWarning("Cat count is more than max count.");
			return null;
		}

		OrderIsland1CatManager cat = GetWaitDefaultStateCat();

		List<Vector3> posList = new List<Vector3>();
		if (PlayerController.sInstance.IsFirstMap())
		{
			// Setting start point 
			if (startPos != null)
			{
				cat.m_StartPos = startPos.Value;
				cat.m_Character.transform.localPosition = startPos.Value;
			}
			if (cat.m_Character.transform.localPosition == Vector3.zero)
			{
				// A brand-new character is set partway along the spawn-to-turn path, in proportion
				// to how full the line is. For example, with 2 of 5 visitors it starts 40% of the
				// way. It then walks to the turn point, its pre-position and its place.
				Vector3 startPos2 = Vector3.Lerp(m_ForSpawnPos, m_ForTurnPos, (float)m_VisitCats.Count / MaxVisitorCount());
				cat.m_StartPos = startPos2;
				cat.m_Character.transform.localPosition = startPos2;
				posList.Add(m_ForTurnPos);
				posList.Add(m_VisitorPrePosition[m_VisitCats.Count]);
				posList.Add(m_VisitorPosition[m_VisitCats.Count]);
			}
			else if (cat.m_Character.transform.localPosition == m_VisitorPosition[m_VisitCats.Count])
			{
				posList.Add(cat.m_Character.transform.localPosition);
			}
			else if (cat.m_Character.transform.localPosition == TutorialSpawnPos)
			{
				posList.Add(m_VisitorPrePosition[m_VisitCats.Count]);
				posList.Add(m_VisitorPosition[m_VisitCats.Count]);
			}
			else if (skipLineStart)
			{
				// With skipLineStart, the cat starts between its pre-position and the turn point,
				// again scaled by how full the line is, and skips the walk from the spawn point.
				Vector3 posStart = Vector3.Lerp(m_VisitorPrePosition[m_VisitCats.Count], m_ForTurnPos, (float)m_VisitCats.Count / MaxVisitorCount());
				cat.m_StartPos = posStart;
				cat.m_Character.transform.localPosition = posStart;
				posList.Add(m_VisitorPrePosition[m_VisitCats.Count]);
				posList.Add(m_VisitorPosition[m_VisitCats.Count]);
			}
			else
			{
				Vector3 posStart = m_ForSpawnPos;
				cat.m_StartPos = posStart;
				cat.m_Character.transform.localPosition = posStart;
				posList.Add(m_ForTurnPos);
				posList.Add(m_VisitorPrePosition[m_VisitCats.Count]);
				posList.Add(m_VisitorPosition[m_VisitCats.Count]);
			}
		}
		else if (PlayerController.sInstance.IsSecondMap())
		{
			if (startPos != null)
			{
				cat.m_StartPos = startPos.Value; //_island2 cat spawn start pos
			}
		}
		// Order Random
		if (orderId == -1) {
			if (OrderUtilIsland1.sInstance.IsFishingOrder()) {
				cat.SetCatParam(OrderUtilIsland1.sInstance.GetFishOrderId(), posList, looks, specialPresents, isOnline);
			}
			else if (OrderUtilIsland1.sInstance.IsFlowerBedOrder()) {
				cat.SetCatParam(OrderUtilIsland1.sInstance.GetReceptionFlowerBedOrderId(), posList, looks, specialPresents, isOnline);
			}
			else {
				cat.SetCatParam(OrderUtilIsland1.sInstance.GetOrderId(), posList, looks, specialPresents, isOnline);
			}
		}
		else {
			cat.SetCatParam(orderId, posList, looks, specialPresents, isOnline);
		}
		// The cat moves from the waiting pool into the line. m_VisitCats.Count then grows, so the
		// next visitor takes the next place index.
		m_VisitCats.Add(cat);
		m_WaitCats.Remove(cat);

		if (!PlayerController.sInstance.IsFirstMap())
		{
			UIController.UpdateOrderLineList();
		}
		return cat;
	}

	/// Returns a cat instance such that it is waiting for an order at the start.
	private OrderIsland1CatManager GetWaitDefaultStateCat() {
		// Reuse happens only on the first map and only for a waiting cat in the WAITDEFAULT state.
		// Otherwise a new cat is built and registered in both the waiting pool and m_AllCats.
		OrderIsland1CatManager cat = null;
        if (PlayerController.sInstance.IsFirstMap())
		{
			// Reuse cat
			foreach (var tmpCat in m_WaitCats)
			{
				if(tmpCat.m_Character.CharaState == OrderIsland1Character.State.WAITDEFAULT) {
					cat = tmpCat;
					break;
				}
			}
		}
		// If there are no usable cats
		if (null == cat)
		{
			cat = GenerateNewVisitor();
			m_WaitCats.Add(cat);
			m_AllCats.Add(cat);
		}
		return cat;
	}

	// Return a cat instance initialize parameter not yet
	private OrderIsland1CatManager GenerateNewVisitor() {
		OrderIsland1CatManager cat = Instantiate(m_OrderCatPrefab);
		cat.transform.parent = transform;
		// The clone suffix uses the count of all cats before this one is added, giving each new
		// cat its own index in its name.
		cat.transform.name = cat.transform.name.Replace("(Clone)", "_" + m_AllCats.Count);
		cat.transform.localScale = Vector3.one;
		cat.transform.localPosition = Vector3.zero;

		if (PlayerController.sInstance.IsFirstMap())
		{
			// Only the first map builds a visible character with its option list. On other maps
			// m_Character is never set here.
			OrderIsland1Character character = Instantiate(m_OrderCharacterPrefab);

			// Create the option list
			GameObject tile = Instantiate(m_OrderCharacterOptionPrefab);
			character.m_OptionList = tile.transform;
			tile.transform.parent = character.transform;
			tile.transform.localPosition = Vector3.zero;

			character.transform.parent = cat.transform;
			character.transform.name = character.transform.name.Replace("(Clone)", "_" + m_AllCats.Count);
			character.transform.localScale = Vector3.one;
			// A new character starts at the back spawn point, where leaving cats walk off.
			character.transform.localPosition = m_BackSpawnPos;

			cat.m_Character = character;
			character.m_CatManager = cat;
		}

		return cat;
	}
	
    public OrderIsland1CatManager SetVisitor()
	{
        return _SetVisitor(null, -1, false, null, null, false);
    }

    public OrderIsland1CatManager SetVisitor(int orderId)
	{
        return _SetVisitor(null, orderId, false, null, null, false);
    }

    public OrderIsland1CatManager SetVisitor(Vector3 startPos, int orderId)
	{
        return _SetVisitor(startPos, orderId, false, null, null, false);
    }

	public OrderIsland1CatManager SetVisitor(Vector3 startPos, int orderId, bool skipLineStart, CatLooks looks = null, List<OrderShopModel.SpecialPresent> specialPresents = null, bool isOnline = false)
	{
		return _SetVisitor(startPos, orderId, skipLineStart, looks, specialPresents, isOnline);
    }

    private void SetClearCat(int exp, int orderId) {
		OrderIsland1CatManager cat = null;
		// The selected cat is found by reference in m_AllCats, and nothing happens if it is not
		// registered.
		foreach(var tmpCat in m_AllCats) {
			if(tmpCat == m_SelectCat) {
				cat = tmpCat;
				break;
			}
		}

		if (null == cat)
		{
			return;
		}

		if (PlayerController.sInstance.IsFirstMap())
		{
			// The cat is nudged by (1, -1, -1) before walking out through the back turn point to
			// the back spawn point.
			cat.m_Character.transform.localPosition = cat.m_Character.transform.localPosition + new Vector3( 1.0f, -1.0f, -1.0f );

			List<Vector3> posList = new List<Vector3>();
			posList.Add(cat.m_Character.transform.localPosition);
			posList.Add(m_BackTurnPos);
			posList.Add(m_BackSpawnPos);
			cat.m_Character.SetCharaParam(OrderIsland1Character.State.CLEARMOTION, posList);
		}

		m_ClearOrderId = orderId;

		if (PlayerController.sInstance.IsFirstMap())
		{
			CreateExp(exp, cat.transform);
		}
		else
		{
			PlayerController.AddDummyExperience(exp);
			UIController.UpdateDisplayExp();
		}

		if (PlayerController.sInstance.IsFirstMap())
		{
			UpformLine();
		}

		// Timers already pending count toward the cap, so a clear adds a 3-second respawn timer
		// only when the line plus pending spawns is still short of MaxVisitorCount.
		int allVisitCount = m_VisitCats.Count + m_CatWaitTimeList.Count;
		if (allVisitCount < MaxVisitorCount())
		{
			m_CatWaitTimeList.Add(GameController.GetAfterTime(3));
		}
	}

	public void ClearCat() {
		// This only moves the selected cat from the line back to the waiting pool. Walking and
		// rewards are handled elsewhere.
		foreach(var tmpCat in m_AllCats) {
			if(tmpCat == m_SelectCat) {
				m_WaitCats.Add(tmpCat);
				m_VisitCats.Remove(tmpCat);
				return;
			}
		}
	}

	public void ByeBye(OrderIsland1CharaManager manager) {
		OrderIsland1CatManager cat = null;
		foreach(var tmpCat in m_AllCats) {
			// The cat is matched by GameObject name, which works because GenerateNewVisitor gives
			// each cat a name with its own index.
			if(tmpCat.name == manager.name) {
				cat = tmpCat;
				break;
			}
		}

		if (null == cat)
		{
			return;
		}

		if (PlayerController.sInstance.IsFirstMap())
		{
			cat.m_Character.transform.localPosition = cat.m_Character.transform.localPosition + new Vector3( 1.0f, -1.0f, -1.0f );

			List<Vector3> posList = new List<Vector3>();
			posList.Add(cat.m_Character.transform.localPosition);
			posList.Add(m_BackTurnPos);
			posList.Add(m_BackSpawnPos);

			manager.m_Character.SetCharaParam(OrderIsland1Character.State.BYEBYEMOTION, posList);
		}

		if (null != cat)
		{
			m_WaitCats.Add(cat);
			m_VisitCats.Remove(cat);

			int allVisitCount = m_VisitCats.Count + m_CatWaitTimeList.Count;
			if (allVisitCount < MaxVisitorCount())
			{
				// A cat that leaves without an order gets a much longer respawn timer, 300, than a
				// cleared one, 3.
				m_CatWaitTimeList.Add(GameController.GetAfterTime(300));
			}
		}

		if (PlayerController.sInstance.IsFirstMap())
		{
			UpformLine();
		}
	}

	public void ByeByeAllCat() {
		while(0 < m_VisitCats.Count) {
			// The loop ends only because each ByeBye call removes the first cat from m_VisitCats.
			// That happens when the cat's name is found in m_AllCats.
			ByeBye(m_VisitCats[0]);
		}
	}

	public void UpformLine() {
		// The line is compacted: the cat at index i is sent to m_VisitorPosition[i]. Cats already
		// waiting walk there from where they stand, and moving cats get it added as a target.
		for( int i = 0; i < m_VisitCats.Count; ++i ) {
			List<Vector3> posList = new List<Vector3>();
			OrderIsland1CatManager cat = m_VisitCats[i];
			if (cat.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP)
			{
				if (cat.m_Character.transform.localPosition != m_VisitorPosition[i])
				{
					posList.Add(cat.m_Character.transform.localPosition);
					posList.Add(m_VisitorPosition[i]);
					cat.m_Character.SetCharaParam(OrderIsland1Character.State.MOVESTART, posList);
				}
			}
			else
			{
				cat.m_Character.AddTargetPos(m_VisitorPosition[i], true);
			}
		}
	}

	private void CreateExp(int expPoint, Transform cat) {
		GameObject expStar = Instantiate(m_ExpObj);
		expStar.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;

		// The cat's world position is turned into screen space and then into the UI camera's
		// space, so the star appears over the cat. Local z is then fixed at -6.
		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint( cat.position );
		expStar.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y, 0 ) ); 
		expStar.transform.localPosition = new Vector3( expStar.transform.localPosition.x, expStar.transform.localPosition.y, -6 );

		expStar.GetComponent<UIExpStarAnimation>().m_AddExpPoint = expPoint;

		expStar.GetComponent<UIExpStarAnimation>().m_OrderFlag = true;
		expStar.GetComponent<UIExpStarAnimation>().m_OrderId = m_ClearOrderId;
	}

	public void SelectOrder(int id) {
		m_SelectOrderId = id;
	}

	public bool AddItem( int orderNum, ItemList item, int count = 1 ) {

		// The order is looked up from m_SelectOrderId, so SelectOrder must be called before items
		// are added.
		OrderList.InnerClass orderData = m_OrderList.Param[m_SelectOrderId];

		switch (orderNum)
		{
		case 0:
			// A slot is refused once it already holds its required count. The check runs before
			// adding, so an add with count above 1 can go past the requirement. For example, with
			// 2 of 3 required, adding 2 gives 4.
			if (orderData.OrderCount_0 <= m_SetItemCount[orderNum])
				return false;
			break;
		case 1:
			if (orderData.OrderCount_1 <= m_SetItemCount[orderNum])
				return false;
			break;
		case 2:
			if (orderData.OrderCount_2 <= m_SetItemCount[orderNum])
				return false;
			break;
		}

		m_SetItemCount[orderNum] += count;

		UIController.sInstance.GetShopOrderDialog().AddItemCount(orderNum, m_SetItemCount[orderNum]);

		// When complete, the required items are removed from the inventory and counted for events
		// and missions. The tallies are then reset and the rewards, exp and money are granted. The
		// cat is freed last.
		if (IsCompleate(orderData))
		{
			if (orderData.Order_0 != ItemList.NONE)
			{
				PlayerController.AddItemCount(orderData.Order_0, -orderData.OrderCount_0);
				OrderCountEventController.I.AddOrderItemCount(orderData.Order_0, orderData.OrderCount_0);

				MissionController.I.AddCount(MissionType.ORDERITEM, orderData.OrderCount_0, orderData.Order_0);
			}
			if (orderData.Order_1 != ItemList.NONE)
			{
				PlayerController.AddItemCount(orderData.Order_1, -orderData.OrderCount_1);
				OrderCountEventController.I.AddOrderItemCount(orderData.Order_1, orderData.OrderCount_1);

				MissionController.I.AddCount(MissionType.ORDERITEM, orderData.OrderCount_1, orderData.Order_1);
			}
			if (orderData.Order_2 != ItemList.NONE)
			{
				PlayerController.AddItemCount(orderData.Order_2, -orderData.OrderCount_2);
				OrderCountEventController.I.AddOrderItemCount(orderData.Order_2, orderData.OrderCount_2);

				MissionController.I.AddCount(MissionType.ORDERITEM, orderData.OrderCount_2, orderData.Order_2);
			}

			ResetItemCount();

			// Rewards
			float timeDeley = AddPresent();

			UIController.sInstance.GetShopOrderDialog().SetClearAnimation(timeDeley, m_SelectOrderId);

			AchievementController.sInstance.CountUp("TOTAL_CLEAR_ORDER", 1);
			
			MissionController.I.AddCount(MissionType.ORDER , 1, -1);

			int exp = (OrderCoinExpController.I.IsExpEventEnable(m_SelectOrderId, 1)) ? GetOrderExpEvent() : GetOrderExp();
			PlayerController.AddExperience(exp);

			int money = (OrderCoinExpController.I.IsCoinEventEnable(m_SelectOrderId, 1)) ? GetOrderMoneyEvent() : GetOrderMoney();
			PlayerController.AddMoney(money, false, "ShopLineManager::AddItem");
			if (money != 0)
			{
				WebRequest.sInstance.sendGetMoneyActionLog(money, "OrderId:" + m_SelectOrderId, "none");
			}

			ClearCat();

			TutorialController.OnClearOrder(m_SelectCat);

			if (m_OrderList.IsFishingOrder(m_SelectOrderId))
			{
				Tutorial_FishingOrderComplete.OnFinishFishingOrder();
			}
		}
		// The result is true whenever the item was accepted, whether or not the order is now
		// complete.
		return true;
	}

	private bool IsCompleate(OrderList.InnerClass selectOrder)
	{
		// All three slots must reach their required counts. A slot with a required count of 0 is
		// always met.
		if (m_SetItemCount[0] < selectOrder.OrderCount_0 ||
			m_SetItemCount[1] < selectOrder.OrderCount_1 ||
			m_SetItemCount[2] < selectOrder.OrderCount_2)
		{
			return false;
		}
		return true;
	}

	public void ResetItemCount() {
		for( int i = 0; i < m_SetItemCount.Length; i++ ) {
			m_SetItemCount[i] = 0;
		}
	}

	/// \return The wait time of the animation of object to give a customer (4 seconds when giving special item)
	private float AddPresent()
	{
		// number is the display slot of each shown reward. The delay starts at 4 and becomes 8
		// once any special item is shown.
		int number = 0;
		float animationDelay = 4.0f;
		List<Pair<ItemList, int>> addItemLog = new List<Pair<ItemList, int>>();

		// Add special item
		OrderIsland1CharaManager customer = m_SelectCat.GetComponent<OrderIsland1CharaManager>();
		foreach (var spItem in customer.m_SpecialItemList)
		{
			// This static flag is checked only inside the loop, so it takes effect only if the
			// customer has at least one special-item entry. It then gives two fixed items, clears
			// the flag and ends the loop.
			if (OrderIsland1CharaManager.m_CertainlyGetSpecialItem)
			{
				for (int i = 0; i < 2; i++)
				{
					ItemList item = i == 0 ? ItemList.FUTUNE_B_SP : ItemList.OMIKUJI_B_SP;

					GameObject uiItem = (GameObject)Instantiate( Resources.Load( "UISpecialItem" ) );
					uiItem.transform.parent = UIController.sInstance.GetShopOrderDialog().transform;
					uiItem.transform.localPosition = Vector3.zero;
					uiItem.GetComponent<UISpecialItemManager>().SetItem(item, 1, i);
					UIController.sInstance.GetShopOrderDialog().m_SpecialItems.Add(uiItem);

					ItemUtility.AddItem(item, 1);
				}
				animationDelay = 8.0f;
				OrderIsland1CharaManager.m_CertainlyGetSpecialItem = false;
				break;
			}

			if (spItem == null) { continue; }

			if (spItem.ItemId == -1) { continue; }

			ItemList getItem = GameController.sInstance.m_ItemList.Param[spItem.ItemId].ObjectName;
			if (ItemGetCountEventUtil.IsHalloween2015Item(getItem) && !ItemGetCountEventUtil.IsHalloween2015EventEnable())
			{
				Debug.Log("@@@ Not adds " + getItem);
				continue;
			}

			ItemList dispItem = getItem;

			ItemListParam.InnerClass itemListParam = GameController.GetItemParam(getItem);
			if (itemListParam != null)
			{
				// A puzzle piece the player already holds at least divCnt of is shown as an
				// exchange piece. The item actually granted stays getItem.
				if (itemListParam.ShopType == ShopType.PUZZLE_PIECE)
				{
					PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
					foreach (PuzzleParam.Param param in puzzleParam.Params)
					{
						if (param.pieceID == getItem)
						{
							long cnt = PlayerController.GetItemCount(getItem);

							if (cnt >= param.divCnt)
							{
								// Getting exchange piece
								dispItem = ItemList.PUZZLE_EXCHANGE_PIECE;
								break;
							}
						}
					}
				}
			}

			int count = spItem.ItemCount;

			GameObject specialItem = (GameObject)Instantiate( Resources.Load( "UISpecialItem" ) );
			specialItem.transform.parent = UIController.sInstance.GetShopOrderDialog().transform;
			specialItem.transform.localPosition = Vector3.zero;
			specialItem.GetComponent<UISpecialItemManager>().SetItem(dispItem, count, number);
			UIController.sInstance.GetShopOrderDialog().m_SpecialItems.Add(specialItem);

			int eventId = GameController.GetEventId(getItem);
			// Event items 2 and 3 also raise a running-total item and refresh the event currency
			// counter. All other items go through ItemUtility.AddItem.
			switch (eventId)
			{
			case 2:
				// Perl-Fun-Assy-I
				PlayerController.AddItemCount(getItem, count);
				PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, count);

				if (EventCurrencyCounterManager.sInstance != null)
				{
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
				}
				break;
			case 3:
				// P-Kids Coin 
				PlayerController.AddItemCount(getItem, count);
				PlayerController.AddItemCount(ItemList.PKIDSCOINTOTAL, count);

				if (EventCurrencyCounterManager.sInstance != null)
				{
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PKIDSCOIN).ToString());
				}
				break;
			default:
				ItemUtility.AddItem(getItem, count);
				break;
			}

			addItemLog.Add(new Pair<ItemList, int>(getItem, count));

			animationDelay = 8.0f;
			++number;
		}

		// Logging and the item-get counts cover only the special-item entries. The two fixed flag
		// items are not included.
		if (0 < addItemLog.Count)
		{
			WebRequest.sInstance.sendGetItemByOrderActionLog(addItemLog);
			foreach (var item in addItemLog)
			{
				ItemGetCountEventUtil.AddItemGetCount(item.Key, item.Value);
			}
			ItemGetCountEventUtil.SendItemGetCountDate();
		}

		return animationDelay;
	}

	public void ClearOrderFieldAction() {
		// The exp here matches what AddItem grants, and SetClearCat then plays the exit and exp
		// star. On maps other than the first it adds dummy exp.
		int exp = (OrderCoinExpController.I.IsExpEventEnable(m_SelectOrderId, 1)) ? GetOrderExpEvent() : GetOrderExp();

		SetClearCat( exp, m_SelectOrderId );
	}

	public int GetOrderExp() {
		return m_OrderList.Param[m_SelectOrderId].ExperiencePoint;
	}

	public int GetOrderExpEvent() {
		int orderExp = GetOrderExp();
		// Event bonus is rounded up. For example, with 10 exp and a rate of 0.25, the result is 10
		// + ceil(2.5) = 13.
		return orderExp + Mathf.CeilToInt(orderExp * OrderCoinExpController.I.GetExpUpRate(1));
	}

	public int GetOrderMoney() {
		return GetOrderMoney(m_SelectOrderId);
	}

	public int GetOrderMoney(int orderId) {
		// Base money plus the facility bonus. For example, with 100 money and a magnification of
		// 0.15, it gives 100 + 15 = 115.
		return m_OrderList.Param[orderId].Money + GetOrderMoneyEnhanceOnly(orderId);
	}

	public int GetOrderMoneyEvent() {
		int orderMoney = GetOrderMoney();
		return orderMoney + Mathf.CeilToInt(orderMoney * OrderCoinExpController.I.GetCoinUpRate(1));
	}

	public int GetOrderMoneyEnhanceOnly(int orderId) {
		return Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland1OrderMagnification(orderId) * m_OrderList.Param[orderId].Money);
	}



	public int GetOrderDifficulty(int orderId)
	{
		return m_OrderList.Param[orderId].Difficulty;
	}

	public void ByeByeFieldAction() {
	}

	public Transform GetOrderCharacterOption() {
		// One option list is created on first use and reused after that. It is parked far from the
		// origin at x -10000.
		if( m_CachedOptionList == null ) {
			m_CachedOptionList = Instantiate(m_OrderCharacterOptionPrefab).transform;
			m_CachedOptionList.parent = transform;
			m_CachedOptionList.transform.position = new Vector3( -10000, 0, 0 );
		}

		return m_CachedOptionList;
	}

	public void GetCustomer(List<OrderIsland1CatManager> list) {
		// The list is appended to, not cleared, with waiting cats first and then cats in the line.
		list.AddRange(m_WaitCats);
		list.AddRange(m_VisitCats);
	}
}
