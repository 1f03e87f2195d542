/*
 * Picks which Island2 order a customer places and which special present items come with it.
 * GetOrderId narrows the order table in stages: first by player level and unlocked item functions,
 * then by built facilities, then by the customer's preference point. The level-and-facility result
 * and the per-customer results are kept in an OrderUtilIsland2Cache keyed on level and facility
 * count. It then keeps orders aimed at that customer, or else orders aimed at nobody, and draws
 * one weighted by preference. SetSpecialPresentItem draws present items from a copied seed list,
 * and SetSpecialPresentItemReLot redraws during the present event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrderUtilIsland2
{
    /// <summary>
    /// Also bounds how many order item slots IsOrderItemFunctionEnable checks and how many present
    /// items a customer can hold.
    /// </summary>
    const int SPECIAL_ITEM_MAX_COUNT = 2;	// サービスアイテムの最大数

    /// <summary>
    /// Backing field for sInstance, created on first access and kept in this static field
    /// afterwards, so the cache below persists across calls.
    /// </summary>
    private static OrderUtilIsland2 m_Island2OrderUtil;		// r2側のオーダーユーティリティ

    /// <summary>
    /// Callers reach this class through sInstance, so the cached candidate lists live as long as
    /// that single instance.
    /// </summary>
    private OrderUtilIsland2Cache m_CacheSystem = new OrderUtilIsland2Cache();

    public static OrderUtilIsland2 sInstance
    {

        get
        {
            if (m_Island2OrderUtil == null)
            {
                m_Island2OrderUtil = new OrderUtilIsland2();
            }

            return m_Island2OrderUtil;
        }


    }



    /// <summary>
    /// OrderId指定でOderListIsland2を取得する.
    /// </summary>
    /// <param name="orderId"></param>
    /// <returns></returns>
    public OrderListIsland2.InnerClass GetOrderListIsland2(int orderId)
    {
        // Returns null rather than throwing for a negative id, a missing GameController, an
        // unbuilt order list or an id past the end, so the id can be used directly as an index
        // into Param.
        if (orderId < 0)
        {
            return null;
        }

        if (GameController.sInstance == null)
        {
            return null;
        }

        // オーダーリストが生成されていないの場合はnullを返す
        if (GameController.sInstance.OrderListIsland2 == null)
        {
            return null;
        }

        if (GameController.sInstance.OrderListIsland2.Param.Length <= orderId)
        {
            return null;
        }

        return GameController.sInstance.OrderListIsland2.Param[orderId];
    }


    /// <summary>
    /// First filtering stage: orders whose level range covers the current player level and whose
    /// item functions are unlocked.
    /// </summary>
    private List<OrderListIsland2.InnerClass> GetEnableLevelOrders()
    {
        int playerLv = PlayerController.GetLevel();
        return ExtractionNormalOrder(playerLv);
    }
    /// <summary>
    /// Reads the order table from GameController on every access; nothing is stored here.
    /// </summary>
    private OrderListIsland2 m_OrderList
    {
        get
        {
            return GameController.sInstance.OrderListIsland2;
        }
    }




    /// <summary>
    /// 選択したお客様が頼みそうなオーダーを決める.
    /// 母数が0の時は必ず商品を注文する.
    /// </summary>
    /// <param name="customerId"></param>
    /// <returns></returns>
    public int GetOrderId(Customer.CUSTOMER_ID customerId)
    {
        // 友人だったら無条件に0
        if (FriendIslandController.In())
        {
            return 0;
        }

        // Level and facility count are the cache key; a change in either one makes the next call
        // rebuild both cache layers.
        int playerLv = PlayerController.GetLevel();
        int facilityCount = FacilityBuildController.sInstance.GetCount();
        List<OrderListIsland2.InnerClass> facilityCachedOrder = null;
        List<OrderListIsland2.InnerClass> customerCachedOrder = null;

        // 顧客キャッシュが有効なら何もキャッシュに更新と候補の取得はしない.
        if (m_CacheSystem.IsCustomerCacheEnable(customerId, playerLv, facilityCount))
        {
            facilityCachedOrder = m_CacheSystem.GetFacilityCachedOrder();
            customerCachedOrder = m_CacheSystem.GetCustomerCachedOrder(customerId);
        }
        // 顧客キャッシュが無効で施設キャッシュが有効なら施設キャッシュの内容から、顧客キャッシュの絞り込みを行う.
        else if (m_CacheSystem.IsFacilityCacheEnable(playerLv, facilityCount))
        {
            facilityCachedOrder = m_CacheSystem.GetFacilityCachedOrder();
            customerCachedOrder = GetEnablePreferenceOrders(customerId, facilityCachedOrder);
            // Adding is safe here because reaching this branch means the dictionary is null or
            // lacks this customer, since the facility key already matched.
            m_CacheSystem.UpdateCustomerCachedOrder(customerId, customerCachedOrder);
        }
        // どちらも無効なら.
        else
        {
            // Full rebuild: level filter, then facility filter, then preference filter; storing
            // the facility list clears every customer entry before this customer's list is added
            // back.
            List<OrderListIsland2.InnerClass> levelCachedOrder = GetEnableLevelOrders();
            facilityCachedOrder = GetEnableFacilityOrders(levelCachedOrder);
            customerCachedOrder = GetEnablePreferenceOrders(customerId, facilityCachedOrder);

            m_CacheSystem.UpdateFacilityCachedOrder(playerLv, facilityCount, facilityCachedOrder);
            m_CacheSystem.UpdateCustomerCachedOrder(customerId, customerCachedOrder);
        }

        // GetTargetCustomer builds new lists, so the cached lists keep orders for all targets and
        // this targeting filter runs on every call. Example: for customer C, orders naming C
        // replace untargeted ones; if none name C, untargeted orders remain and orders naming only
        // others are dropped.
        customerCachedOrder = GetTargetCustomer(customerCachedOrder, customerId);
        facilityCachedOrder = GetTargetCustomer(facilityCachedOrder, customerId);

        // Preference-filtered candidates come first. If none survive, a targeted facility-unlocked
        // order is picked uniformly, ignoring preference points. With nothing left, order 0 is
        // returned.
        if (0 < customerCachedOrder.Count)
        {
            return ChoicePreferenceOrder(customerId, customerCachedOrder);
        }
        else if (0 < facilityCachedOrder.Count)
        {
            // Int Random.Range excludes its upper bound, so each index from 0 to Count-1 can be
            // picked.
            return facilityCachedOrder[Random.Range(0, facilityCachedOrder.Count)].Id;
        }
        else
        {
            return 0;		// 0番は必ず注文できます.
        }
    }


    /// <summary>
    /// リストの中から、引数のお客様を注文できるものを絞り込む.
    /// お客様が定義されているものが優先される.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="customerId"></param>
    /// <returns></returns>
    private List<OrderListIsland2.InnerClass> GetTargetCustomer(List<OrderListIsland2.InnerClass> list, Customer.CUSTOMER_ID customerId)
    {
        OrderListIsland2.InnerClass order = null;
        List<OrderListIsland2.InnerClass> focusedOrder = new List<OrderListIsland2.InnerClass>();			// お客様候補で定義されているもの.
        List<OrderListIsland2.InnerClass> normalOrder = new List<OrderListIsland2.InnerClass>();			// お客様無指定で設定されているもの.
        List<OrderListIsland2.InnerClass> returnValue;														// 返却するリスト

        // 一つずつみて対象となるものを決める.
        for (int i = 0; i < list.Count; i++)
        {
            order = list[i];

            // お客様無指定で注文できかつ、targetCustomerが無指定のもの.
            if (order != null)
            {
                bool isHasTargetCustomer = false;
                // Scans every target slot and skips NONE slots. The first slot equal to customerId
                // puts the order in the focused list and stops the scan. An order naming only
                // other customers lands in neither list.
                for (int j = 0, max = order.GetTargetCustomerCount(); j < max; j++)
                {
                    Customer.CUSTOMER_ID targetCustomer = order.GetTargetCustomer(j);

                    // お客様無指定の場合
                    if (targetCustomer == Customer.CUSTOMER_ID.NONE)
                    {
                        continue;
                    }
                    isHasTargetCustomer = true;
                    // 同じ場合は.
                    if (targetCustomer == customerId)
                    {
                        focusedOrder.Add(order);
                        break;
                    }
                }
                // Only an order with every target slot empty is open to any customer.
                if (!isHasTargetCustomer)
                {
                    normalOrder.Add(order);
                }
            }
        }

        // お客様候補で定義されているものが存在する場合はそららを返却.
        if (0 < focusedOrder.Count)
        {
            // Focused orders replace the untargeted ones entirely rather than being merged with
            // them.
            returnValue = focusedOrder;
        }
        // そうでなければ、お客様候補が無いものを返却.
        else
        {
            returnValue = normalOrder;
        }

        return returnValue;
    }



    /// <summary>
    /// レベルで表示できるオーダーを抽出する.
    /// </summary>
    /// <param name="playerLv"></param>
    /// <returns></returns>
    private List<OrderListIsland2.InnerClass> ExtractionNormalOrder(int playerLv)
    {
        // Util.IsInRange decides the level bounds, and each entry must also pass
        // IsOrderItemFunctionEnable. LINQ yields a fresh list, so later stages and the cache never
        // alter Param.
        return m_OrderList.Param.Where(c => Util.IsInRange(playerLv, c.MinLevel, c.MaxLevel) && IsOrderItemFunctionEnable(c)).ToList();
    }


    /// <summary>
    /// 引数で指定されているオーダーから、
    /// 施設で解禁されているものだけを返却する.
    /// </summary>
    /// <param name="orders"></param>
    /// <returns></returns>
    private List<OrderListIsland2.InnerClass> GetEnableFacilityOrders(List<OrderListIsland2.InnerClass> orders)
    {
        List<OrderListIsland2.InnerClass> enableFacilityOrders = new List<OrderListIsland2.InnerClass>();
        foreach (OrderListIsland2.InnerClass order in orders)
        {
            // オーダーに必要な施設が全て解禁されているかどうか
            var isEnable = true;
            // An order passes only if every unlock-build slot up to GetItemCount is NONE or
            // already built; one missing facility excludes it.
            for (int count = 0, max = order.GetItemCount(); count < max; count++)
            {
                ItemList itemUnlockItem = order.GetUnlockBuild(count);
                if (itemUnlockItem != ItemList.NONE && !FacilityBuildController.sInstance.IsExist(itemUnlockItem))
                {
                    isEnable = false;
                    break;
                }
            }
            // オーダーに必要な施設が解禁されているならリストに追加
            if (isEnable)
            {
                enableFacilityOrders.Add(order);
            }
        }
        return enableFacilityOrders;
    }

    /// <summary>
    /// オーダーリストから指定したお客にオーダーに対する愛されてる度が0以上のオーダーを取り出す
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="orders"></param>
    /// <returns></returns>
    private List<OrderListIsland2.InnerClass> GetEnablePreferenceOrders(Customer.CUSTOMER_ID customerId, List<OrderListIsland2.InnerClass> orders)
    {
        // Skips null entries and orders whose preference point is -1. A point of 0 keeps the order
        // as a candidate, even though ChoicePreferenceOrder can never draw it.
        var enabledOrders = new List<OrderListIsland2.InnerClass>();
        var orderListIsland2 = GameController.sInstance.OrderListIsland2;
        foreach (OrderListIsland2.InnerClass order in orders)
        {
            if (order == null)
            {
                continue;
            }

            // 0の値も含める
            if (orderListIsland2.GetPreferencePoint(customerId, order) == -1)
            {
                continue;
            }
            enabledOrders.Add(order);
        }
        return enabledOrders;
    }

    /// <summary>
    /// 愛されてる度による抽選を行いOrderIdを抽出する
    /// </summary>
    /// <param name="customerId"></param>
    /// <param name="orders"></param>
    /// <returns></returns>
    private int ChoicePreferenceOrder(Customer.CUSTOMER_ID customerId, List<OrderListIsland2.InnerClass> orders)
    {
        var orderListIsland2 = GameController.sInstance.OrderListIsland2;
        // Weighted draw where each order owns a window as wide as its preference point along the
        // running sum. Example: points 3, 0 and 5 total 8; a draw of 0 to 2 returns the first
        // order, 3 to 7 the third, and the zero-point order has an empty window.
        int totalPreferencePoint = 0;
        foreach (OrderListIsland2.InnerClass order in orders)
        {
            totalPreferencePoint += orderListIsland2.GetPreferencePoint(customerId, order);
        }

        // The upper bound is excluded, so the draw lands in 0 to total-1 and inside exactly one
        // window when the total is positive.
        int lotteryNumber = Random.Range(0, totalPreferencePoint);
        int sumPreferencePoint = 0;
        int index = 0;
        foreach (OrderListIsland2.InnerClass order in orders)
        {
            var point = orderListIsland2.GetPreferencePoint(customerId, order);
            if (sumPreferencePoint <= lotteryNumber && lotteryNumber < sumPreferencePoint + point)
            {
                return order.Id;
            }
            sumPreferencePoint += point;
            index++;
        }
        // Reached when no window contains the draw, as when every point is 0; order 0 is then
        // returned.
        return 0;
    }



    /// <summary>
    /// Returns true when a target slot names customerId or when every slot is NONE, and false when
    /// the order names only other customers. This is the same rule GetTargetCustomer applies,
    /// checked for a single order.
    /// </summary>
    private bool IsOrderTargetCustomer(OrderListIsland2.InnerClass order, Customer.CUSTOMER_ID customerId)
    {
        int targetCustomerCount = order.GetTargetCustomerCount();

        bool isHasTargetCustomer = false;

        for (int i = 0; i < targetCustomerCount; i++)
        {
            Customer.CUSTOMER_ID index = order.GetTargetCustomer(i);

            if (index != Customer.CUSTOMER_ID.NONE)
            {
                isHasTargetCustomer = true;
                if (index == customerId)
                {
                    return true;
                }
            }

        }

        if (isHasTargetCustomer)
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// オーダー内のサービスアイテムが解放されているかどうか
    /// </summary>
    /// <param name="order">オーダー</param>
    /// <returns>解放されているか</returns>
    private bool IsOrderItemFunctionEnable(OrderListIsland2.InnerClass order)
    {
        ItemListParam itemList = GameController.sInstance.m_ItemList;

        // Checks only the first SPECIAL_ITEM_MAX_COUNT order item slots. Each non-NONE item is
        // looked up in the item table using its enum value as the index, and one locked function
        // rejects the whole order.
        for (int i = 0; i < SPECIAL_ITEM_MAX_COUNT; i++)
        {
            ItemList itemName = order.GetOrderItem(i);

            if (itemName == ItemList.NONE)
            {
                continue;
            }

            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)itemName].FunctionType))
            {
                return false;
            }
        }

        return true;
    }



    /// <summary>
    /// チュートリアルが完了していない場合は何もしない
    /// 指定数以下になるようにスペシャルアイテムを抽選
    /// </summary>
    /// <param name="data"></param>
    public void SetSpecialPresentItem(OrderShopModel.CustomerData data)
    {
        // These early returns happen before any draw, so the event flag at the end is not set in
        // those cases either.
        if (!TutorialController.IsTutorialEnd("Ax"))
        {
            return;
        }

        if (SPECIAL_ITEM_MAX_COUNT <= data.SpecialItems.Count)
        {
            return;
        }

        // Works on a copy from GetPresentSeed, so removals after a win leave the shared settings
        // untouched.
        List<SpecialPresentRateParam.InnerClass> presentSeed = GetPresentSeed();

        for (int i = 0; i < SPECIAL_ITEM_MAX_COUNT; i++)
        {
            if (SPECIAL_ITEM_MAX_COUNT <= data.SpecialItems.Count)
            {
                break;
            }

            // The total is recomputed on each pass because a winning item's entries are removed
            // from the seed. Each entry weighs the last value of its Rate list.
            float sumRate = 0;
            foreach (SpecialPresentRateParam.InnerClass item in presentSeed)
            {
                sumRate += GetSpecialPresentRate(item);
            }

            // Example: weights 10, 30 and 60 for A, NONE and B total 100. A draw of 25 passes 10
            // and stops at 40, the NONE entry, so this pass adds nothing; a draw of 70 adds B.
            float prob = Random.Range(0f, sumRate);
            float currentProb = 0.0f;

            foreach (SpecialPresentRateParam.InnerClass lotItem in presentSeed)
            {
                currentProb += GetSpecialPresentRate(lotItem);

                if (prob <= currentProb)
                {
                    // A NONE win ends this pass with no item, and the loop may still try again on
                    // its next pass.
                    if (lotItem.ItemName == ItemList.NONE)
                    {
                        break;
                    }

                    data.SpecialItems.Add(new OrderShopModel.SpecialPresent()
                    {
                        ItemId = (int)lotItem.ItemName,
                        ItemCount = lotItem.Count,
                    });

                    // Removes every seed entry with the winning item name, so the next pass cannot
                    // add the same item twice.
                    presentSeed.RemoveAll(c => c.ItemName == lotItem.ItemName);
                    break;
                }
            }
        }

        // オーダープレゼントイベント期間中はオンライン報酬を持たせる
        if (EventController.IsOrderPresentEvent())
        {
            data.IsOnline = true;
        }
    }

    /// <summary>
    /// 再抽選
    /// </summary>
    /// <param name="data"></param>
    public void SetSpecialPresentItemReLot(OrderShopModel.CustomerData data)
    {
        // オーダープレゼントイベント期間ではない場合は何もしない
        if (!EventController.IsOrderPresentEvent())
        {
            return;
        }

        // オンライン報酬を持ってる場合は何もしない
        if (data.IsOnline)
        {
            return;
        }

        // チュートリアルが完了していない場合は何もしない
        if (!TutorialController.IsTutorialEnd("Ax"))
        {
            return;
        }

        // オンライン報酬となるもの（イベント報酬だけだとオンラインアイコンが出ないので選ばれないようにしておく。）しか持っていなかったら
        if (data.SpecialItems.Count == 1 && data.SpecialItems[0].ItemId == -1)
        {
            // データを削除して再抽選.
            data.SpecialItems.RemoveAt(0);
            // The tutorial and event checks have already passed and the list is now empty, so the
            // redraw runs its passes and sets IsOnline again.
            this.SetSpecialPresentItem(data);
        }
        // Runs on every call that gets past the three guards, whether or not a redraw happened.
        OrderUtilCommon.Finalize(data.SpecialItems);
    }

    /// <summary>
    /// 抽選のたねを作る処理.
    /// 施設が解禁されていないオーダーアイテムが含まれていた場合は
    /// 存在しない施設で作るオーダーアイテムなので、ここで除外する.
    /// なしにする.
    /// </summary>
    /// <returns></returns>
    private List<SpecialPresentRateParam.InnerClass> GetPresentSeed()
    {
        // Builds new entries instead of reusing the settings objects, so the caller may remove
        // from the list freely. An item that is NONE, has a locked function or has an unlock level
        // above the player's becomes a NONE entry but keeps its Count and Rate. Its weight then
        // becomes odds of no present rather than being shared among the other items.
        List<SpecialPresentRateParam.InnerClass> presentSeed = new List<SpecialPresentRateParam.InnerClass>();

        foreach (SpecialPresentRateParam.InnerClass itemParam in OrderPresentSettings.I.SPECIAL_PRESENT_RATE_PARAMS)
        {
            SpecialPresentRateParam.InnerClass newData = new SpecialPresentRateParam.InnerClass();
            ItemListParam.InnerClass item = GameController.GetItemParam(itemParam.ItemName);
            if (itemParam.ItemName != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(item.FunctionType) && item.UnLockLevel <= PlayerController.GetLevel())
            {
                newData.ItemName = itemParam.ItemName;
            }
            else
            {
                newData.ItemName = ItemList.NONE;
            }
            newData.Count = itemParam.Count;
            newData.Rate = itemParam.Rate;
            presentSeed.Add(newData);
        }

        return presentSeed;
    }

    /// <summary>
    /// 抽選確率リストの一番大きい確率を返却する.
    /// これはレベルが異なる複数の確率を参照しているので、
    /// その対応
    /// </summary>
    /// <param name="itemParam"></param>
    /// <returns></returns>
    float GetSpecialPresentRate(SpecialPresentRateParam.InnerClass itemParam)
    {
        // A missing or empty Rate list gives weight 0. Otherwise the last element is used, not a
        // computed maximum.
        if (itemParam.Rate == null || itemParam.Rate.Count <= 0)
        {
            // 設定していないので最大確率は0;
            return 0.0f;
        }

        return itemParam.Rate[itemParam.Rate.Count - 1];
    }
}
