/*
 * Picks the order id for each cat visiting the Island 1 shop, through one lazily created shared
 * instance. GetOrderId draws from the normal order table: it first gives a held rare item its own
 * order, then steers away from the difficulties and item combinations that visiting cats already
 * hold. The fishing, flower-bed and event pickers apply their own filters and fall back to
 * GetOrderId in their own cases. IsFishingOrder and IsFlowerBedOrder decide whether such an order
 * should be offered by counting visiting orders of that kind. Candidate lists are cached under a
 * player, fishing or event key and rebuilt only when that key changes, or after ResetOrderCache
 * zeroes the keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class OrderUtilIsland1
{
    //　フィッシング・オーダーの割合
    private const float FISH_ORDER_RATE = 0.5f;

    // 珍しいアイテムの場合はprior優先する
    [System.Serializable]
    public class PriorOrderParam
    {
        /// <summary>
        /// While the player holds at least one of this item, GetOrderId offers orderId ahead of any
        /// normal order.
        /// </summary>
        public ItemList itemList;
        public int orderId;
        /// <summary>
        /// Present table that GetRareItemPresents returns for orderId.
        /// </summary>
        public List<SpecialPresentRateParam.InnerClass> specialItem;

        public PriorOrderParam(ItemList itemList, int orderId, List<SpecialPresentRateParam.InnerClass> specialItem)
        {
            this.itemList = itemList;
            this.orderId = orderId;
            this.specialItem = specialItem;
        }
    }

    /// <summary>
    /// GetRareItemOrderId checks these entries in list order. ExtractionNormalOrder uses
    /// IsRareItemOrderId to keep their order ids out of the normal pool.
    /// </summary>
    private List<PriorOrderParam> m_PriorOrderList = new List<PriorOrderParam>()
    {
        new PriorOrderParam(ItemList.FACILITYENHANCERAREITEM, 12999, new List<SpecialPresentRateParam.InnerClass>()
        {
            new SpecialPresentRateParam.InnerClass(ItemList.EXPLORERTIMBER, 5, new List<float>() { 0f, 1.4f, 1.4f, 1.4f, 1.4f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSPRINGNORMAL, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSPRINGGOOD, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSPRINGBEST, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSUMMERNORMAL, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSUMMERGOOD, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDSUMMERBEST, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDAUTUMNNORMAL, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDAUTUMNGOOD, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FLORISTSEEDAUTUMNBEST, 30, new List<float>() { 0f, 0.9f, 0.9f, 0.9f, 0.9f }),
            new SpecialPresentRateParam.InnerClass(ItemList.FACILITYBLUEPRINT1, 1, new List<float>() { 0f, 0.5f, 0.5f, 0.5f, 0.5f })
        }),

    };

    /// <summary>
    /// ネコに割り振るオーダーごと
    /// </summary>
    private const int FishFishGold1_OrderId = 3221;
    /// <summary>
    /// Both gold fish order ids are offered only through GetSpecialFishOrderId and are excluded
    /// from the fishing pool in ExtractionFishOrder.
    /// </summary>
    private const int FishFishGold2_OrderId = 3222;


    /// <summary>
    /// Backing field for sInstance; the instance is created on first access and reused afterwards.
    /// </summary>
    private static OrderUtilIsland1 m_Island1OrderUtil;
    /// <summary>
    /// Cache keys: each list below is rebuilt only when the matching live value differs from its
    /// key. Fishing level is tracked twice because the normal pool and the fishing pool are
    /// refreshed independently.
    /// </summary>
    private int m_CachedPlayerLv, m_CachedPlayerFishingLv, m_CachedPlayerFishingLvFromNormalOrder, m_CachedFlowerBedLv, m_CachedEventId;
    private List<OrderList.InnerClass> m_CachedOrders;
    private List<OrderList.InnerClass> m_CachedFishOrders;
    private List<OrderList.InnerClass> m_CachedFlowerBedOrders;
    private List<OrderList.InnerClass> m_CachedEventOrders;

    #region Properties
    public static OrderUtilIsland1 sInstance
    {
        get
        {
            if (m_Island1OrderUtil == null)
            {
                m_Island1OrderUtil = new OrderUtilIsland1();
            }
            return m_Island1OrderUtil;
        }
    }

    /// <summary>
    /// Reads the table through GameController on every access, so each cached list holds entries
    /// from whichever table was current when it was built.
    /// </summary>
    private OrderList m_OrderList
    {
        get
        {
            return GameController.sInstance.m_OrderList;
        }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// オーダーのデータがキャッシュされるので、アドオン後の取得を忘れないように。
    /// </summary>
    public void ResetOrderCache()
    {
        // Zeroing the keys makes the next call to each extractor see a mismatch and rebuild, as
        // long as the live level or event id is nonzero. The cached lists themselves stay in place
        // until then.
        m_CachedPlayerLv = 0;
        m_CachedPlayerFishingLv = 0;
        m_CachedPlayerFishingLvFromNormalOrder = 0;
        m_CachedFlowerBedLv = 0;
        m_CachedEventId = 0;
    }

    public int GetOrderId()
    {
        // Friend islands get 0 instead of a table order; the other Get pickers do the same.
        if (FriendIslandController.In())
        {
            return 0;
        }
        List<int> visitorOrderIdList = GetVisitingOrderIdList();
        // A held rare item wins outright; -1 means no rare item applies.
        int priorOrderId = GetRareItemOrderId(visitorOrderIdList);
        if (priorOrderId != -1)
        {
            return priorOrderId;
        }

        // Collects the difficulties already present in the shop, so that candidates sharing one of
        // them can be set aside below.
        var lowerDifficults = (from id in visitorOrderIdList
                               select m_OrderList.Param[id].Difficulty).Distinct().ToList();

        int playerLv = PlayerController.GetLevel();
        int fishingLv = FishingController.GetLevel();
        // Rebuilds the normal pool only when the player level or the fishing level has changed
        // since the last build.
        if (playerLv != m_CachedPlayerLv ||
            fishingLv != m_CachedPlayerFishingLvFromNormalOrder)
        {
            m_CachedOrders = ExtractionNormalOrder(playerLv, fishingLv);
            m_CachedPlayerLv = playerLv;
            m_CachedPlayerFishingLvFromNormalOrder = fishingLv;
        }

        List<OrderList.InnerClass> targetOrders = m_CachedOrders;
        // Example: visitors hold difficulties 1 and 2, and the pool has orders of difficulty 1, 2
        // and 3; only the difficulty-3 orders remain. If every candidate shares a visitor
        // difficulty, the full pool is kept.
        List<OrderList.InnerClass> notSameDifficultyOrders = (from c in m_CachedOrders
                                                              where !lowerDifficults.Contains(c.Difficulty)
                                                              select c).ToList();
        if (0 < notSameDifficultyOrders.Count)
        { // 取れなかったときは_orders
            targetOrders = notSameDifficultyOrders;
        }

        // Next drops candidates whose item-combination hash matches a visitor's, so two cats do
        // not ask for the same items. The returned list is a reused field and is valid only until
        // the next call.
        List<OrderList.InnerClass> orders = GetNotSameOrders(targetOrders, visitorOrderIdList);
        if (0 < orders.Count)
        {
            targetOrders = orders;
        }

        // どこからも取れなければ同じのも含めて取る
        return targetOrders[UnityEngine.Random.Range(0, targetOrders.Count)].OrderId;
    }

    public int GetFishOrderId()
    {
        if (FriendIslandController.In())
        {
            return 0;
        }
        // まだユーザーに開放されていない時はふつうのオーダーを出力。
        if (FishingController.sInstance.HasExtended()){
            // Reached only once fishing has been extended. A held gold fish comes first, then a
            // random order from the fishing pool for the current fishing level.
            List<int> visitorOrderIdList = GetVisitingOrderIdList();
            int specialfishOrderId = GetSpecialFishOrderId(visitorOrderIdList);
            if(specialfishOrderId > 0){ // 0は出ない
                return specialfishOrderId;
            }
            // フィッシングの釣り具合で変える。
            List<OrderList.InnerClass> orders = ExtractionFishOrder();
            // An empty fishing pool falls back to a normal order.
            if (orders == null || orders.Count <= 0)
            {
                return GetOrderId();
            }
            int orderIndex = UnityEngine.Random.Range(0, orders.Count);
            return orders[orderIndex].OrderId;
        }
        else{
            return GetOrderId();
        }
    }

    /// <summary>
    /// Gold 1 is checked first: if it is held and a visiting cat already has its order, -1 is
    /// returned without looking at gold 2. Gold 2 is considered only when no gold 1 is held. The
    /// result is either one of the two ids or -1.
    /// </summary>
    public int GetSpecialFishOrderId(List<int> visitorOrderIdList){
        if(PlayerController.GetItemCount(ItemList.FISHFISHGOLD1) > 0){
            foreach(var orderId in visitorOrderIdList){
                if(orderId == FishFishGold1_OrderId){
                    return -1;
                }
            }
            return FishFishGold1_OrderId;
        }
        if (PlayerController.GetItemCount(ItemList.FISHFISHGOLD2) > 0)
        {
            foreach (var orderId in visitorOrderIdList)
            {
                if (orderId == FishFishGold2_OrderId)
                {
                    return -1;
                }
            }
            return FishFishGold2_OrderId;
        }
        return -1;

    }

    /// <summary>
    /// Linear search of m_PriorOrderList. ExtractionNormalOrder also calls this to keep prior
    /// orders out of the normal pool.
    /// </summary>
    public bool IsRareItemOrderId(int orderId)
    {
        for (int paramIndex = 0; paramIndex < m_PriorOrderList.Count; paramIndex++)
        {
            if (m_PriorOrderList[paramIndex].orderId == orderId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the matching entry's list object itself; an unknown order id yields a new empty
    /// list.
    /// </summary>
    public List<SpecialPresentRateParam.InnerClass> GetRareItemPresents(int orderId)
    {
        for (int paramIndex = 0; paramIndex < m_PriorOrderList.Count; paramIndex++)
        {
            if (m_PriorOrderList[paramIndex].orderId == orderId)
            {
                return m_PriorOrderList[paramIndex].specialItem;
            }
        }
        return new List<SpecialPresentRateParam.InnerClass>();
    }

    /// <summary>
    /// 珍しいアイテムを持っていて、来店中のオーダーに無ければそのorderidを返す。無ければ-1を返す
    /// </summary>
    private int GetRareItemOrderId(List<int> visitorOrderIdList)
    {
        // Entries are tried in list order. One whose order is already with a visitor is skipped,
        // so the next held rare item can be offered instead.
        for (int itemIndex = 0; itemIndex < m_PriorOrderList.Count; itemIndex++)
        {
            if (0 < PlayerController.GetItemCount(m_PriorOrderList[itemIndex].itemList))
            {
                if (visitorOrderIdList.Any(num => num == m_PriorOrderList[itemIndex].orderId))
                {
                    continue;
                }
                return m_PriorOrderList[itemIndex].orderId;
            }
        }
        return -1;
    }

    /// <summary>
    /// 花壇お手入れで、お手入れ後に渡す予定のアイテムを所持している数でオーダーを推す。
    /// お手入れ後のオーダー建つ率は、必要な花の推す得ている数が半分以上かどうかで決定する
    /// 条件を満たすアイテムが無い場合は花壇お手入れに関係ないオーダーを出す
    /// </summary>
    public int GetReceptionFlowerBedOrderId()
    {
        if (FriendIslandController.In())
        {
            return 0;
        }
        // レベル制限でオーダーが出ないようにする
        if (PlayerController.GetLevel() < FlowerBedSettings.ORDER_UNLOCK_MIN_LEVEL || FlowerBedSettings.ORDER_UNLOCK_MAX_LEVEL < PlayerController.GetLevel())
        {
            // Outside the unlock level range, the normal picker is used.
            return GetOrderId();
        }

        //　現在受注中のオーダーも欲しがるアイテムからは除外する
        List<int> visitorOrderIdList = ShopLineManager.sInstance.m_VisitCats.Select(g => g.GetComponent<OrderIsland1CharaManager>()).Where(cat => cat.m_Character.m_CharaState != OrderIsland1Character.State.CLEARMOTION && cat.m_Character.m_CharaState != OrderIsland1Character.State.BYEBYEMOTION).Select(cat => cat.m_OrderId).ToList();

        // Here visitors are filtered by state on every map, unlike GetVisitingOrderIdList, which
        // filters only on the first map.
        int specialfishOrderId = GetSpecialFishOrderId(visitorOrderIdList);
        if (specialfishOrderId > 0)
        { // 0は出ない
            return specialfishOrderId;
        }

        /*プレイヤーLvでオーダーを取得する*/
        List<OrderList.InnerClass> orders = ExtractionFlowerBedOrder();
        // Collects candidates for which the player holds enough of at least half of the required
        // items.
        List<OrderList.InnerClass> enabledOrder = new List<OrderList.InnerClass>();

        foreach (var order in orders)
        {
            //オーダーに含まれるアイテム数
            int totalitem = 0;
            //オーダーに含まれるアイテムから手持ち数を満たすアイテム数
            int satisfyitem = 0;

            // Example: an order needs three items and the player holds enough of two, so 2/3 ≈
            // 0.67 passes. One of three gives 0.33 and fails; one of two gives exactly 0.5 and
            // passes. Slots set to NONE are not counted.
            if (order.Order_0 != ItemList.NONE)
            {
                totalitem++;
                if (order.OrderCount_0 <= PlayerController.GetItemCount(order.Order_0))
                {
                    satisfyitem++;
                }
            }

            if (order.Order_1 != ItemList.NONE)
            {
                totalitem++;
                if (order.OrderCount_1 <= PlayerController.GetItemCount(order.Order_1))
                {
                    satisfyitem++;
                }
            }

            if (order.Order_2 != ItemList.NONE)
            {
                totalitem++;
                if (order.OrderCount_2 <= PlayerController.GetItemCount(order.Order_2))
                {
                    satisfyitem++;
                }
            }

            //オーダーのアイテム数半数以上を達成していれば出現候補とする
            if (0.5f <= (float)(satisfyitem) / (float)(totalitem))
            {
                enabledOrder.Add(order);
            }
        }

        //　花壇オーダーのアイテムは花壇お手入れでしかいらないので、他で使うためにオーダーを埋めてあげる
        if (enabledOrder.Count == 0)
        {
            // No order is close enough, so any flower-bed order is picked from the level's pool.
            return orders[UnityEngine.Random.Range(0, orders.Count)].OrderId;
        }
        else
        {
            return enabledOrder[UnityEngine.Random.Range(0, enabledOrder.Count)].OrderId;
        }
    }

    /// <summary>
    /// Exposes ExtractionNormalOrder for any level pair without reading or writing the cache.
    /// </summary>
    public List<OrderList.InnerClass> TestExtractionNormalOrder(int playerLv, int fishingLv)
    {
        return this.ExtractionNormalOrder(playerLv, fishingLv);
    }

    /// <summary>
    /// The normal pool keeps orders that meet all four conditions: the player level range contains
    /// playerLv, the order is not a prior order, the fishing range fits fishingLv, and every item
    /// belongs to an unlocked function.
    /// </summary>
    private List<OrderList.InnerClass> ExtractionNormalOrder(int playerLv, int fishingLv)
    {
        return (from c in m_OrderList.Param
                where Util.IsInRange(playerLv, c.OrderMinLevel, c.OrderMaxLevel) &&
                        !IsRareItemOrderId(c.OrderId) &&
                    IsAvailableFishingLv(c, fishingLv) &&
                    IsOrderItemFunctionEnable(c)
                select c).ToList();
    }

    private List<OrderList.InnerClass> ExtractionFishOrder()
    {
        // Rebuilt only when the fishing level has changed. The pool keeps orders whose fishing
        // range contains that level and whose OrderMinLevel is 999, minus the two gold fish orders
        // and any order with locked items.
        if (m_CachedPlayerFishingLv != FishingController.GetLevel())
        {
            m_CachedFishOrders = new List<OrderList.InnerClass>();
            OrderList.InnerClass orderParam = null;
            for (int orderId = 0; orderId < m_OrderList.Param.Length; orderId++)
            {
                orderParam = m_OrderList.Param[orderId];
                if (orderParam.OrderFishMinLevel <= FishingController.GetLevel() &&
                    orderParam.OrderFishMaxLevel >= FishingController.GetLevel() &&
                    orderParam.OrderMinLevel == 999 &&
                    orderParam.OrderId != FishFishGold1_OrderId &&
                     orderParam.OrderId != FishFishGold2_OrderId &&
                    IsOrderItemFunctionEnable(orderParam))
                {
                    m_CachedFishOrders.Add(orderParam);
                }
            }
            m_CachedPlayerFishingLv = FishingController.GetLevel();
        }
        return m_CachedFishOrders;
    }

    /// <summary>
    /// Applies the same filter as ExtractionFlowerBedOrder for a given level, without caching.
    /// </summary>
    public List<OrderList.InnerClass> TestExtractionFlowerBedOrder(int playerLv)
    {
        int level = playerLv;
        return (from c in m_OrderList.Param
                where c.OrderFlowerBedMinLevel <= level && level <= c.OrderFlowerBedMaxLevel &&
                        c.OrderMinLevel == 999 && IsOrderItemFunctionEnable(c)
                select c).ToList();
    }

    //　プレイヤーの花壇LVで一度中身を取得したらキャッシュして使いまわす
    private List<OrderList.InnerClass> ExtractionFlowerBedOrder()
    {
        // The cache is keyed on player level, which is compared against each order's flower-bed
        // range fields.
        int level = PlayerController.GetLevel();
        if (m_CachedFlowerBedLv != level)
        {
            m_CachedFlowerBedLv = level;

            m_CachedFlowerBedOrders = (from c in m_OrderList.Param
                                       where c.OrderFlowerBedMinLevel <= level && level <= c.OrderFlowerBedMaxLevel &&
                                               c.OrderMinLevel == 999 && IsOrderItemFunctionEnable(c)
                                       select c).ToList();
        }

        // An empty pool is logged as an error and still returned as is.
        if (m_CachedFlowerBedOrders.Count == 0)
        {
            Debug.LogError("Order list is invalid.");
        }

        return m_CachedFlowerBedOrders;
    }

    private bool IsAvailableFishingLv(OrderList.InnerClass c, int fishingLv)
    {
        // A minimum fishing level of zero passes at any fishing level; otherwise the fishing level
        // must be in range.
        if (c.OrderFishMinLevel == 0)
        {
            return true;
        }
        return Util.IsInRange(fishingLv, c.OrderFishMinLevel, c.OrderFishMaxLevel);
    }

    private List<int> GetVisitingOrderIdList()
    {
        // On the first map, cats in the clear or bye-bye motion are left out, so orders that are
        // finishing do not count. On other maps, every cat in line counts.
        if (PlayerController.sInstance.IsFirstMap())
        {
            return ShopLineManager.sInstance.m_VisitCats.Select(g => g.GetComponent<OrderIsland1CharaManager>()).Where(cat => cat.m_Character.m_CharaState != OrderIsland1Character.State.CLEARMOTION && cat.m_Character.m_CharaState != OrderIsland1Character.State.BYEBYEMOTION).Select(cat => cat.m_OrderId).ToList();
        }
        else
        {
            return ShopLineManager.sInstance.m_VisitCats.Select(g => g.GetComponent<OrderIsland1CharaManager>()).Select(cat => cat.m_OrderId).ToList();
        }
    }

    public bool HasFishOrder()
    {

        // Shares ExtractionFishOrder's cache, so this call may rebuild it.
        List<OrderList.InnerClass> orders = ExtractionFishOrder();
        return (orders != null && orders.Count > 0);

    }
    public bool HasFlowerBedOrder()
    {
        List<OrderList.InnerClass> orders = ExtractionFlowerBedOrder();
        return (orders != null && orders.Count > 0);
    }

    public int GetRandomEventOrderId(int eventId)
    {
        if (FriendIslandController.In())
        {
            return 0;
        }
        int nowLv = PlayerController.GetLevel();
        // Rebuilt when the event id changes or nothing has been built yet. It keeps orders for
        // that event whose player level range includes the current level, with both ends
        // inclusive. A change in player level alone does not trigger a rebuild.
        if (m_CachedEventOrders == null || m_CachedEventId != eventId)
        {
            m_CachedEventOrders = (from c in m_OrderList.Param
                                   where c.EventId == eventId && c.OrderMinLevel <= nowLv && !(nowLv > c.OrderMaxLevel)
                                   select c).ToList();

            m_CachedEventId = eventId;
        }

        if (m_CachedEventOrders.Count == 0)
        {
            Debug.LogError("Event order count is 0.");
            // When no event order matches, the error is logged and a normal order is returned
            // instead.
            return GetOrderId();
        }
        return m_CachedEventOrders[UnityEngine.Random.Range(0, m_CachedEventOrders.Count)].OrderId;
    }

    /// <summary>
    /// Reused across calls to avoid allocating; each GetNotSameOrders call clears and refills it.
    /// </summary>
    List<OrderList.InnerClass> notSameOrders = new List<OrderList.InnerClass>();
    private List<OrderList.InnerClass> GetNotSameOrders(List<OrderList.InnerClass> orders, List<int> visitorOrderIdList)
    {
        notSameOrders.Clear();
        // Compares orders by the item-combination hash in GameController.OrderHashList, indexed by
        // order id. Orders with different ids but the same items therefore count as the same.
        HashSet<ulong> hashSetVisitors = new HashSet<ulong>();
        foreach (int visitorId in visitorOrderIdList)
        {
            hashSetVisitors.Add(GameController.OrderHashList[visitorId]);
        }

        foreach (OrderList.InnerClass c in orders)
        {
            if (!hashSetVisitors.Contains(GameController.OrderHashList[c.OrderId]))
            {
                notSameOrders.Add(c);
            }
        }
        return notSameOrders;
    }

    // フィッシングのオーダーかどうか
    public bool IsFishingOrder()
    {
        // Until the fishing-order tutorial has ended, fishing orders are held back only while the
        // fishing level is below 4.
        if (!TutorialController.IsTutorialEnd("FishingOrderComplete")
            && FishingController.GetLevel() < 4)
        {
            return false;
        }

        // フィッシングのオーダーが一つも建てなかったら終了
        if (!HasFishOrder()) { return false; }

        // フィッシングオーダーの数をカウント
        int count = 0;
        // Stops early with false once the number of visiting fishing orders reaches
        // GetFishingOrderLimit. For example, with a limit of 2, a second fishing visitor blocks
        // another.
        foreach (OrderIsland1CharaManager cat in ShopLineManager.sInstance.m_VisitCats)
        {
            if (GameController.sInstance.m_OrderList.IsFishingOrder(cat.m_OrderId))
            {
                ++count;
                if (FishingController.GetFishingOrderLimit() <= count)
                {
                    return false;
                }
            }
        }

        // フィッシングオーダーが無ければ即True。でなければ一定確率でTrue
        if (count == 0)
        {
            return true;
        }

        // With FISH_ORDER_RATE at 0.5, about half of these calls return true when one or more
        // fishing orders are already present.
        return (UnityEngine.Random.value < FISH_ORDER_RATE);
    }

    public bool IsFlowerBedOrder()
    {
        // レベルで解放されていなければfalse
        if (PlayerController.GetLevel() < FlowerBedSettings.ORDER_UNLOCK_MIN_LEVEL || FlowerBedSettings.ORDER_UNLOCK_MAX_LEVEL < PlayerController.GetLevel())
        {
            // Uses the same level gate as GetReceptionFlowerBedOrderId.
            return false;
        }

        // 花壇お手入れオーダーが建てられなかったら終了
        if (!HasFlowerBedOrder())
        {
            return false;
        }

        int count = 0;
        // Returns false as soon as the visiting flower-bed orders reach ORDER_MAX_CAT_COUNT. With
        // no such visitor it returns true; otherwise it returns true with probability ORDER_RATE.
        foreach (OrderIsland1CatManager cat in ShopLineManager.sInstance.m_VisitCats)
        {
            if (GameController.sInstance.m_OrderList.IsFlowerBedOrder(cat.m_OrderId))
            {
                ++count;
                if (FlowerBedSettings.ORDER_MAX_CAT_COUNT <= count)
                {
                    return false;
                }
            }
        }

        // 花壇お手入れのオーダーがゼロなら即True
        if (count == 0)
        {
            return true;
        }

        return UnityEngine.Random.value < FlowerBedSettings.ORDER_RATE;
    }

    public static ulong GenerateOrderHash(OrderList.InnerClass order)
    {
        ItemList[] items =
        {
            order.Order_0,
            order.Order_1,
            order.Order_2,
        };
        // Sorting makes the hash depend only on which items the order holds, not on their slots.
        Array.Sort(items); // 昇順にソートしておく
        ulong result = 0;

        // ３つのアイテムの組み合わせなので C[ItemList_Max,3]通り以下であることがわかる。
        // sizeof(ulong)=8byteなので、３重ループとの整合性は保証される。
        foreach (ItemList orderItem in items)
        {
            // Treats the three sorted values as digits in base 3900. Example: values 5, 0, 2 sort
            // to 0, 2, 5; the result goes 0, then 2, then 5 + 2*3900 = 7805.
            result = (ulong)orderItem + result * (3900);
        }
        return result;
    }

    /// <summary>
    /// An order is usable only if the function of each item that is not NONE, looked up through the
    /// item table, is unlocked; empty slots are ignored.
    /// </summary>
    private bool IsOrderItemFunctionEnable(OrderList.InnerClass order)
    {
        ItemListParam itemList = GameController.sInstance.m_ItemList;
        if (order.Order_0 != ItemList.NONE && false == FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_0].FunctionType))
        {
            return false;
        }
        if (order.Order_1 != ItemList.NONE && false == FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_1].FunctionType))
        {
            return false;
        }
        if (order.Order_2 != ItemList.NONE && false == FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_2].FunctionType))
        {
            return false;
        }

        return true;
    }
    #endregion Methods

}
