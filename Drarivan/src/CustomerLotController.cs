/*
 * Keeps per-customer order history, decides which customers become unlocked, and picks customers
 * by weighted lottery. Load takes the save object, moves its older order dictionary into
 * orderData2, rebuilds the in-memory totals (order count, item counts overall and per customer),
 * then runs the unlock pass. AddOrder keeps the save object and those same totals in step and runs
 * the unlock pass again. Newly unlocked IDs are appended to the save's unlockList and reported
 * through the action from SetUnlockAction, so that action must be set before Load to hear about
 * unlocks found at load time.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

/********************************************
 * カスタマー解禁情報を取得するのに利用する.
 * 1.セーブデータを読み込む.
 * 2.解禁リストを取得する.
 * 3.抽選を行う.
 * 
 * 何を解禁条件にしているかはLotParamに記載
 *********************************************/
public class CustomerLotController : MonoBehaviour
{
    /// <summary>
    /// Per-customer rows: group ID, lottery weight, required cruise-ship level and the list of
    /// unlock conditions tested by CheckUnlock.
    /// </summary>
    [SerializeField]
    CustomerLotParam m_lotParam;
    /// <summary>
    /// Per-group weight, used by CreateProb as the group's share of a 0–99 roll; a group with
    /// weight &lt;= 0 is never drawn.
    /// </summary>
    [SerializeField]
    CustomerGroupParam m_groupParam;
    /// <summary>
    /// Save object set by Load; every public method below except SetUnlockAction reads it, so Load
    /// has to run first.
    /// </summary>
    CustomerInfo m_customerInfo;
    /// <summary>
    /// Running sum of order counts over all customers, built from orderData2 in Load and raised by
    /// one per AddOrder; it is not part of the save and is rebuilt on each Load.
    /// </summary>
    int m_totalOrder = 0;
    /// <summary>
    /// Total item quantity over all customers and items; the figure an itemID -1 condition is
    /// compared against when its customerID is -1.
    /// </summary>
    int m_allItemCount = 0;
    /// <summary>
    /// Receives each non-empty batch of newly unlocked IDs from UpdateUnlockNewCustomer and
    /// UnlockAllCustomer.
    /// </summary>
    Action<List<Customer.CUSTOMER_ID>> m_unlockCustomer;
    /// <summary>
    /// Item key (the item's ObjectId as a string) to quantity summed over all customers; the table
    /// CheckUnlock uses when a condition's customerID is -1.
    /// </summary>
    Dictionary<string, int> m_TotalItems = new Dictionary<string, int>();
    /// <summary>
    /// Customer ID as int to that customer's total item quantity, used by itemID -1 conditions tied
    /// to one customer.
    /// </summary>
    Dictionary<int, int> m_allItemCountList = new Dictionary<int, int>();

    /// <summary>
    /// Set in Awake; if several instances wake, the last one wins.
    /// </summary>
    public static CustomerLotController sInstance;

    /// <summary>
    /// 総取引数.
    /// </summary>
    public int TotalOrder
    {
        get
        {
            int count = 0;
            foreach (var info in m_customerInfo.orderData2.Values)
            {
                count += info.c;
            }
            // Returns the running total kept in m_totalOrder, which Load and AddOrder maintain.
            return m_totalOrder;
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// セーブデータを読み込む.
    /// </summary>
    public void Load(CustomerInfo _info)
    {
        // ConvertSaveData runs before the totals loop so orders held only in the older orderData
        // dictionary are counted too.
        m_customerInfo = _info;
        ConvertSaveData(m_customerInfo);

        // Example: A with c=2, i={"10":3} and B with c=1, i={"10":1,"12":2} give m_totalOrder 3,
        // m_TotalItems {"10":4,"12":2}, m_allItemCountList {A:3,B:3} and m_allItemCount 6.
        foreach (var pair in m_customerInfo.orderData2)
        {
            m_totalOrder += pair.Value.c;
            foreach (var item in pair.Value.i)
            {
                if (m_TotalItems.ContainsKey(item.Key))
                {
                    m_TotalItems[item.Key] += item.Value;
                }
                else
                {
                    m_TotalItems.Add(item.Key, item.Value);
                }

                // 顧客ID別のアイテムカウンター.
                if (m_allItemCountList.ContainsKey((int)pair.Key))
                {
                    m_allItemCountList[(int)pair.Key] += item.Value;
                }
                else
                {
                    m_allItemCountList.Add((int)pair.Key, item.Value);
                }

                m_allItemCount += item.Value;
            }
        }

        // Unlocks customers whose conditions the loaded history already meets; the callback only
        // hears about them if it was set beforehand.
        UpdateUnlockNewCustomer();
    }

    /// <summary>
    /// Copies each customer's counter from the older orderData format into orderData2, converting
    /// item keys, then empties orderData.
    /// </summary>
    private void ConvertSaveData(CustomerInfo data)
    {
        // 値が存在しなければスキップ.
        if (data.orderData == null)
        {
            // A save without the older dictionary has nothing to move.
            return;
        }
        if (data.orderData.Count == 0)
        {
            return;
        }

        foreach (KeyValuePair<Customer.CUSTOMER_ID, CustomerInfo.Counter> order in data.orderData)
        {
            // 新形式のデータが既に存在すればスキップ.
            var customerID = order.Key;
            // An entry already in orderData2 takes precedence; the older counter for that customer
            // is dropped.
            if (data.orderData2.ContainsKey(customerID))
            {
                continue;
            }

            // まだ存在しなければ書き込み.
            var counter = order.Value;
            var counter2 = new CustomerInfo.Counter2();

            foreach (var item in counter.items)
            {
                // Older counters are keyed by item enum; orderData2 keys by the item's ObjectId
                // string, the same key AddOrder and CheckUnlock build.
                var key = GameController.GetItemParam(item.Key).ObjectId.ToString();
                // If two older items map to the same ObjectId, only the first one's quantity is
                // kept.
                if (!counter2.i.ContainsKey(key))
                {
                    counter2.i.Add(key, item.Value);
                }
            }
            counter2.c = counter.orderCount;

            data.orderData2.Add(customerID, counter2);
        }
        // Leaving an empty dictionary makes later calls stop at the Count check, so each save is
        // converted once.
        data.orderData = new Dictionary<Customer.CUSTOMER_ID, CustomerInfo.Counter>();
    }

    /// <summary>
    /// セーブデータを取得する.
    /// </summary>
    public CustomerInfo GetSaveData()
    {
        // The returned object holds unlockList and orderData2; the totals kept in this class's
        // fields are not part of it.
        return m_customerInfo;
    }

    /// <summary>
    /// カスタマー解禁時に呼ばれる処理を設定する.
    /// </summary>
    public void SetUnlockAction(Action<List<Customer.CUSTOMER_ID>> _unlocked)
    {
        // Replaces any previous action; null turns notification off.
        m_unlockCustomer = _unlocked;
    }

    public bool IsUnlocked(Customer.CUSTOMER_ID _id)
    {
        return m_customerInfo.unlockList.Contains(_id);
    }

    /// <summary>
    /// 指定したカスタマーの取引回数を取得できる.
    /// </summary>
    public int GetOrderCount(Customer.CUSTOMER_ID _id)
    {
        // Customers with no recorded orders report 0.
        if (m_customerInfo.orderData2.ContainsKey(_id))
        {
            return m_customerInfo.orderData2[_id].c;
        }
        return 0;
    }

    /// <summary>
    /// 新規で別のカスタマーを抽選する.
    /// </summary>
    public Customer.CUSTOMER_ID LotteryNewCustomer(List<Customer.CUSTOMER_ID> blackList)
    {
        // Two-stage pick: first a group by percentage, then a customer inside that group by
        // weight; IDs in blackList are left out of both.
        var probData = CreateProb(blackList);

        // Example: group probs 60 then 30 and roll 75: 75 is not < 60, so 15 remains, 15 < 30
        // picks the second group. A roll of 95 passes both and leaves lotGroup at -1.
        var prob = UnityEngine.Random.Range(0, 100);

        int lotGroup = -1;
        foreach (var item in probData.group)
        {
            if (prob < item.Value.prob)
            {
                lotGroup = item.Key;
                break;
            }

            prob -= item.Value.prob;
        }

        // Reached when the group probs sum below the roll, or when no group exists at all.
        if (lotGroup == -1)
        {
            // グループが存在しない場合はノーマルを抽選.
            lotGroup = (int)CustomerGroupParam.GROUP_ID.NORMAL1;
            // ノーマルが見つからない場合は確率が一番高いグループを抽選する.
            if (!probData.group.ContainsKey(lotGroup))
            {
                // Picks the group with the largest prob; on ties the first one seen stays.
                int highProb = 0;
                foreach (var item in probData.group)
                {
                    if(highProb < item.Value.prob)
                    {
                        highProb = item.Value.prob;
                        lotGroup = item.Key;
                    }
                }
            }
        }

        // With no groups (nothing unlocked or everything blacklisted) this fails and NONE is
        // returned.
        if (probData.group.ContainsKey(lotGroup))
        {
            // Example: weights A=3, B=7, totalWeight 10, roll 5: 5 is not < 3, so 2 remains, 2 < 7
            // returns B.
            var id = UnityEngine.Random.Range(0, probData.group[lotGroup].totalWeight);
            foreach (var info in probData.group[lotGroup].weight)
            {
                if (id < info.Value)
                {
                    return (Customer.CUSTOMER_ID)info.Key;
                }
                id -= info.Value;
            }
        }

        // NONE when no group could be chosen or the weight walk found no customer.
        return Customer.CUSTOMER_ID.NONE;
    }

    /// <summary>
    /// 抽選する用の確率ウェイトを作成する.
    /// </summary>
    private ProbData CreateProb(List<Customer.CUSTOMER_ID> blackList)
    {
        // Builds group ID to Group from the unlocked customers, summing each group's customer
        // weights into totalWeight.
        var result = new ProbData();

        var unlockList = new List<Customer.CUSTOMER_ID>();

        foreach (var info in m_customerInfo.unlockList)
        {
            // A null blackList means no filtering.
            if (blackList != null)
            {
                if (blackList.Contains(info))
                {
                    continue;
                }
            }
            unlockList.Add(info);
        }

        foreach (var id in unlockList)
        {
            var gid = m_lotParam.GetParam(id).groupID;
            var weight = m_lotParam.GetParam(id).weight;

            if (!result.group.ContainsKey(gid))
            {
                // 値が存在しなければ作成.
                if (m_groupParam.GetParam(gid).weight <= 0)
                {
                    continue;
                }

                var group = new ProbData.Group();

                group.prob = m_groupParam.GetParam(gid).weight;

                result.group.Add(gid, group);
            }

            // Customer weights are keyed by the customer's int ID; LotteryNewCustomer casts the
            // key back to CUSTOMER_ID.
            result.group[gid].weight.Add((int)id, weight);

            result.group[gid].totalWeight += weight;
        }

        return result;
    }

    /// <summary>
    /// お客に注文を記録する.
    /// </summary>
    public void AddOrder(Customer.CUSTOMER_ID id, Dictionary<ItemList, int> orderList)
    {
        // スコア辞書に存在していなければ新規で作成.
        if (!m_customerInfo.orderData2.ContainsKey(id))
        {
            // Creates the save entry and the per-customer counter on first order so the += steps
            // below have a target.
            m_customerInfo.orderData2.Add(id, new CustomerInfo.Counter2());
        }

        // アイテムカウンター辞書に存在していなければ新規で作成.
        if (!m_allItemCountList.ContainsKey((int)id))
        {
            m_allItemCountList.Add((int)id, 0);
        }

        // この値が null なら処理できない
        if (m_customerInfo.orderData2[id].i == null)
        {
            // A Counter2 whose item dictionary is null would otherwise fail on ContainsKey.
            m_customerInfo.orderData2[id].i = new Dictionary<string, int>();
        }

        foreach (var item in orderList)
        {
            string his;
            {
                // Item enum converted to its ObjectId string, the key format shared with
                // ConvertSaveData and CheckUnlock.
                var key = GameController.GetItemParam(item.Key).ObjectId;
                his = key.ToString();
            }

            // アイテム辞書に存在しなければ新規で作成.
            if (!m_customerInfo.orderData2[id].i.ContainsKey(his))
            {
                m_customerInfo.orderData2[id].i.Add(his, item.Value);
            }
            else
            {
                m_customerInfo.orderData2[id].i[his] += item.Value;
            }

            // すべてのアイテム辞書に存在しなければ新規で作成.
            if (!m_TotalItems.ContainsKey(his))
            {
                m_TotalItems.Add(his, item.Value);
            }
            else
            {
                m_TotalItems[his] += item.Value;
            }

            // Each item's quantity is added to the per-customer table, the overall table and both
            // item totals, keeping all four in step.
            m_allItemCount += item.Value;

            // IDのカウンターを+.
            m_allItemCountList[(int)id] += item.Value;
        }

        // カウンターを加算.
        m_customerInfo.orderData2[id].c++;
        // One call counts as one order regardless of how many items orderList holds.
        m_totalOrder++;

        // Runs the unlock pass right away so conditions met by this order unlock at once.
        UpdateUnlockNewCustomer();
    }

    /// <summary>
    /// 新規解禁できる顧客を更新する
    /// </summary>
    public void UpdateUnlockNewCustomer()
    {
        // Current cruise-ship level, compared against each row's required level.
        var cruise = MapController.GetCruiseShipLevel(0);

        var unlockList = new List<Customer.CUSTOMER_ID>();
        foreach (var item in m_lotParam.param)
        {
            // 解禁リストに存在していればスキップ.
            if (m_customerInfo.unlockList.Contains(item.customerID))
            {
                continue;
            }

            // 客船レベルが足りない場合はスキップ.
            if ((int)item.cruiseShipLevel > (int)cruise)
            {
                // When the current level is NONE the level gate is bypassed and only the
                // conditions below decide.
                if (cruise != CruiseShipInfo.KIND.NONE)
                {
                    continue;
                }
            }

            bool unlock = true;
            // All conditions must pass; a row with an empty condition list unlocks as soon as the
            // level gate allows.
            foreach (var lot in item.lotParam)
            {
                if (!CheckUnlock(lot))
                {
                    unlock = false;
                    break;
                }
            }

            if (unlock)
            {
                // Appended to the save list immediately, so the Contains check above skips this
                // customer on every later pass and it is reported only once.
                m_customerInfo.unlockList.Add(item.customerID);
                unlockList.Add(item.customerID);
            }
        }

        // The callback fires once per pass with every customer unlocked in it, and not at all when
        // nothing was unlocked.
        if (unlockList.Count > 0)
        {
            if (m_unlockCustomer != null)
            {
                m_unlockCustomer(unlockList);
            }
        }
    }

    /// <summary>
    /// 新規解禁チェック.
    /// </summary>
    private bool CheckUnlock(CustomerLotParam.InnerClass.LotParam _target)
    {
        // A count of 0 or less is always met.
        if (_target.count <= 0)
        {
            return true;
        }

        Dictionary<string, int> targetTbl;
        int targetTotalOrder;// トータルの取引回数
        int targetTotalItem;// 制限アイテムの全部の数

        // -1なら全体から取得する.
        if (_target.customerID == -1)
        {
            // customerID -1 compares against totals over all customers.
            targetTbl = m_TotalItems;
            targetTotalOrder = m_totalOrder;
            targetTotalItem = m_allItemCount;
        }
        else
        {
            // Any other customerID compares against that single customer's records.
            var customerID = (Customer.CUSTOMER_ID)_target.customerID;

            // データが存在しない場合は即Fail.
            if (!m_customerInfo.orderData2.ContainsKey(customerID))
            {
                return false;
            }
            targetTbl = m_customerInfo.orderData2[customerID].i;
            targetTotalOrder = m_customerInfo.orderData2[customerID].c;
            // Falls back to 0 when the customer has no item counter entry.
            targetTotalItem = !m_allItemCountList.ContainsKey((int)customerID) ? 0 : m_allItemCountList[(int)customerID];
        }

        // itemIDはその人がどれだけ取引したか.
        if (_target.itemID == -2)
        {
            // 取引数.
            return targetTotalOrder >= _target.count;
        }
        else if (_target.itemID == -1)
        {
            // 商品を何回作成した.
            return targetTotalItem >= _target.count;
        }
        else
        {
            // itemIDは保存データになるので、取得.
            var itemKey = GameController.GetItemParam((ItemList)_target.itemID).ObjectId.ToString();

            // 値が存在するか.
            int count = 0;
            // Example: count 5 for an item the table holds as 3 gives false; 5 or more gives true.
            if (targetTbl.TryGetValue(itemKey, out count))
            {
                // 回数を調査.
                // 必要な数より現在のリストの数が大きければ抽選候補に.
                return count >= _target.count;
            }
        }

        // An item never ordered (key absent) fails the condition.
        return false;
    }

    /// <summary>
    /// 解禁条件テキストを返す.
    /// </summary>
    /// <param name="customerId"></param>
    /// <returns></returns>
    public string GetUnlockText(Customer.CUSTOMER_ID customerId)
    {
        // Builds hint text for a customer's unlock conditions, masking any customer or item name
        // not yet revealed.
        var unlockParam = m_lotParam.GetParam(customerId);

        // 解禁条件があるかどうか
        // 解禁条件が無い場合
        if (unlockParam.lotParam.Count == 0)
        {
            // With no conditions, LEVEL_02 and LEVEL_03 get HINT_13; other levels fall through to
            // HINT_11 at the end.
            if (unlockParam.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_02)
            {
                return GameString.GetString("CUSTOMER_HINT_13");
            }
            if (unlockParam.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_03)
            {
                return GameString.GetString("CUSTOMER_HINT_13");
            }
        }
        // 解禁条件があるかどうか
        // 条件が1個の場合
        else if (unlockParam.lotParam.Count == 1)
        {
            // Each condition is classified by three flags: a specific customer (customerID not
            // -1), a specific item (itemID not -1 or -2) and a non-zero count.
            CustomerLotParam.InnerClass.LotParam data = unlockParam.lotParam[0];

            // お客の取引数に関するものかどうか
            bool bCustomerExist = true;
            if (data.customerID == -1)
                bCustomerExist = false;

            // アイテムの作られた数に関するものかどうか
            bool bItemExist = true;
            // itemID -1 and -2 both clear the flag, so item-total and order-count conditions share
            // the same hint text.
            if (data.itemID == -1 || data.itemID == -2)
                bItemExist = false;

            // 解禁条件の数が指定されているかどうか
            bool bCountExist = true;
            if (data.count == 0)
                bCountExist = false;

            // 条件文作成
            if (bCustomerExist && bItemExist && bCountExist)
                return string.Format(GameString.GetString("CUSTOMER_HINT_6"), GetCustomerName(data.customerID), GetItemName(data.itemID), data.count.ToString());
            if (!bCustomerExist && bItemExist && bCountExist)
                return string.Format(GameString.GetString("CUSTOMER_HINT_3"), GetItemName(data.itemID), data.count.ToString());
            if (bCustomerExist && !bItemExist && bCountExist)
                return string.Format(GameString.GetString("CUSTOMER_HINT_5"), GetCustomerName(data.customerID), data.count.ToString());
            if (!bCustomerExist && !bItemExist && bCountExist)
                return string.Format(GameString.GetString("CUSTOMER_HINT_2"), data.count.ToString());

            // Combinations with a target but no count produce an empty string.
            if (bCustomerExist && bItemExist && !bCountExist)
                return string.Empty;// 不正パラメータ
            if (!bCustomerExist && bItemExist && !bCountExist)
                return string.Empty;// 不正パラメータ
            if (bCustomerExist && !bItemExist && !bCountExist)
                return string.Empty;// 不正パラメータ
            if (!bCustomerExist && !bItemExist && !bCountExist)
                return GameString.GetString("CUSTOMER_HINT_11");
        }
        // 解禁条件があるかどうか
        // 条件が２つの場合
        else if (unlockParam.lotParam.Count == 2)
        {
            // Two conditions: only the combinations below have their own text; any other mix falls
            // through to HINT_11.
            CustomerLotParam.InnerClass.LotParam data0 = unlockParam.lotParam[0];
            CustomerLotParam.InnerClass.LotParam data1 = unlockParam.lotParam[1];

            // 解禁条件0のお客の取引数に関するものかどうか
            bool bCustomerExist0 = true;
            if (data0.customerID == -1)
                bCustomerExist0 = false;

            // 解禁条件1のお客の取引数に関するものかどうか
            bool bCustomerExist1 = true;
            if (data1.customerID == -1)
                bCustomerExist1 = false;

            // 解禁条件0のアイテムの作られた数に関するものかどうか
            bool bItemExist0 = true;
            if (data0.itemID == -1 || data0.itemID == -2)
                bItemExist0 = false;

            // 解禁条件1のアイテムの作られた数に関するものかどうか
            bool bItemExist1 = true;
            if (data1.itemID == -1 || data1.itemID == -2)
                bItemExist1 = false;

            // 解禁条件0の解禁条件の数が指定されているかどうか
            bool bCountExist0 = true;
            if (data0.count == 0)
                bCountExist0 = false;

            // 解禁条件1の解禁条件の数が指定されているかどうか
            bool bCountExist1 = true;
            if (data1.count == 0)
                bCountExist1 = false;

            // 条件文作成
            if (!bCustomerExist0 && !bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1)
                return string.Format(GameString.GetString("CUSTOMER_HINT_4"), GetItemName(data0.itemID), data0.count.ToString(), GetItemName(data1.itemID), data1.count.ToString());
            // Same customer with two specific items: HINT_7, naming the customer once.
            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID == data1.customerID)
            {
                return string.Format(GameString.GetString("CUSTOMER_HINT_7"),
                     GetCustomerName(data0.customerID), GetItemName(data0.itemID), data0.count.ToString(), GetItemName(data1.itemID), data1.count.ToString());
            }
            // Two different customers with order or item-total counts: HINT_8.
            if (bCustomerExist0 && bCustomerExist1 && !bItemExist0 && !bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID)
            {
                return string.Format(GameString.GetString("CUSTOMER_HINT_8"),
                     GetCustomerName(data0.customerID), data0.count.ToString(), GetCustomerName(data1.customerID), data1.count.ToString());
            }

            // Different customers with the same item: HINT_9, naming the item once.
            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID && data0.itemID == data1.itemID)
            {
                return string.Format(GameString.GetString("CUSTOMER_HINT_9"),
                     GetCustomerName(data0.customerID), GetItemName(data0.itemID), data0.count.ToString(),
                     GetCustomerName(data1.customerID), data1.count.ToString()
                );
            }

            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID && data0.itemID != data1.itemID)
            {
                return string.Format(GameString.GetString("CUSTOMER_HINT_10"),
                     GetCustomerName(data0.customerID), GetItemName(data0.itemID), data0.count.ToString(),
                     GetCustomerName(data1.customerID), GetItemName(data1.itemID), data1.count.ToString()
                );
            }
        }
        // Also reached for three or more conditions.
        return GameString.GetString("CUSTOMER_HINT_11");
    }

    /// <summary>
    /// 解禁可能かどうか
    /// </summary>
    public bool IsUnlockable(Customer.CUSTOMER_ID customerId)
    {
        // Follows the same branches as GetUnlockText and returns whether every customer and item
        // that text would name is already revealed.
        var unlockParam = m_lotParam.GetParam(customerId);

        // 解禁条件があるかどうか
        // 条件が1個の場合
        if (unlockParam.lotParam.Count == 1)
        {
            CustomerLotParam.InnerClass.LotParam data = unlockParam.lotParam[0];

            // お客の取引数に関するものかどうか
            bool bCustomerExist = true;
            if (data.customerID == -1)
                bCustomerExist = false;

            // アイテムの作られた数に関するものかどうか
            bool bItemExist = true;
            if (data.itemID == -1 || data.itemID == -2)
                bItemExist = false;

            // 解禁条件の数が指定されているかどうか
            bool bCountExist = true;
            if (data.count == 0)
                bCountExist = false;

            // 条件判定
            if (bCustomerExist && bItemExist && bCountExist)
                return IsUnlockedCustomerName(data.customerID) && IsUnlockedItemName(data.itemID);
            if (!bCustomerExist && bItemExist && bCountExist)
                return IsUnlockedItemName(data.itemID);
            if (bCustomerExist && !bItemExist && bCountExist)
                return IsUnlockedCustomerName(data.customerID);
            // Combinations that name nothing have nothing hidden, so they return true.
            if (!bCustomerExist && !bItemExist && bCountExist)
                return true;

            if (bCustomerExist && bItemExist && !bCountExist)
                return true;// 不正パラメータ
            if (!bCustomerExist && bItemExist && !bCountExist)
                return true;// 不正パラメータ
            if (bCustomerExist && !bItemExist && !bCountExist)
                return true;// 不正パラメータ
            if (!bCustomerExist && !bItemExist && !bCountExist)
                return true;
        }
        // 解禁条件があるかどうか
        // 条件が２つの場合
        else if (unlockParam.lotParam.Count == 2)
        {
            CustomerLotParam.InnerClass.LotParam data0 = unlockParam.lotParam[0];
            CustomerLotParam.InnerClass.LotParam data1 = unlockParam.lotParam[1];

            // 解禁条件0のお客の取引数に関するものかどうか
            bool bCustomerExist0 = true;
            if (data0.customerID == -1)
                bCustomerExist0 = false;

            // 解禁条件1のお客の取引数に関するものかどうか
            bool bCustomerExist1 = true;
            if (data1.customerID == -1)
                bCustomerExist1 = false;

            // 解禁条件0のアイテムの作られた数に関するものかどうか
            bool bItemExist0 = true;
            if (data0.itemID == -1 || data0.itemID == -2)
                bItemExist0 = false;

            // 解禁条件1のアイテムの作られた数に関するものかどうか
            bool bItemExist1 = true;
            if (data1.itemID == -1 || data1.itemID == -2)
                bItemExist1 = false;

            // 解禁条件0の解禁条件の数が指定されているかどうか
            bool bCountExist0 = true;
            if (data0.count == 0)
                bCountExist0 = false;

            // 解禁条件1の解禁条件の数が指定されているかどうか
            bool bCountExist1 = true;
            if (data1.count == 0)
                bCountExist1 = false;

            // 条件判定
            if (!bCustomerExist0 && !bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1)
                return IsUnlockedItemName(data0.itemID) && IsUnlockedItemName(data1.itemID);
            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID == data1.customerID)
            {
                return IsUnlockedCustomerName(data0.customerID) && IsUnlockedItemName(data0.itemID) && IsUnlockedItemName(data1.itemID);
            }
            if (bCustomerExist0 && bCustomerExist1 && !bItemExist0 && !bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID)
            {
                return IsUnlockedCustomerName(data0.customerID) && IsUnlockedCustomerName(data1.customerID);
            }

            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID && data0.itemID == data1.itemID)
            {
                return IsUnlockedCustomerName(data0.customerID) && IsUnlockedItemName(data0.itemID) && IsUnlockedCustomerName(data1.customerID);
            }

            if (bCustomerExist0 && bCustomerExist1 && bItemExist0 && bItemExist1 && bCountExist0 && bCountExist1 && data0.customerID != data1.customerID && data0.itemID != data1.itemID)
            {
                return IsUnlockedCustomerName(data0.customerID) && IsUnlockedItemName(data0.itemID) &&
                IsUnlockedCustomerName(data1.customerID) && IsUnlockedItemName(data1.itemID);
            }
        }
        // Zero conditions, three or more, and unmatched two-condition mixes all count as
        // unlockable.
        return true;
    }

    /// <summary>
    /// 解禁済みのカスタマーであれば名前文字列を返す
    /// 未解禁なら伏せ字を返す
    /// </summary>
    /// <param name="customerIdInt"> CustomerIDの int版 </param>
    private string GetCustomerName(int customerIdInt)
    {
        // Name lookup key is the enum name plus "_NAME".
        var customerID = (Customer.CUSTOMER_ID)customerIdInt;

        if (IsUnlocked(customerID))
        {
            return GameString.GetString(customerID.ToString() + "_NAME");
        }

        // Unrevealed customers show the masked string instead of a name.
        return GameString.GetString("QuestionMark_5");
    }

    /// <summary>
    /// 解禁済みのCustomerIDのカスタマーか判定する
    /// </summary>
    /// <param name="customerIdInt"> CustomerIDの int版 </param>
    private bool IsUnlockedCustomerName(int customerIdInt)
    {
        // Same test as IsUnlocked, taking the int form used in condition rows.
        var customerID = (Customer.CUSTOMER_ID)customerIdInt;

        if (IsUnlocked(customerID))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 解禁済みのItemIDアイテムの名前であれば名前文字列を返す
    /// 未解禁なら伏せ字を返す
    /// </summary>
    /// <param name="itemIdInt"> ItemIDの int 版</param>
    private string GetItemName(int itemIdInt)
    {
        var itemID = (ItemList)itemIdInt;

        // An item is revealed when it has no producing facility or that facility is built.
        var unlockBuild = GetUnlockBuild(itemID);
        // Requires FacilityBuildController.sInstance to exist whenever the item has a facility.
        if (unlockBuild == ItemList.NONE || FacilityBuildController.sInstance.IsExist(unlockBuild))
        {
            return GameString.GetString(itemID.ToString());
        }

        return GameString.GetString("QuestionMark_5");
    }

    /// <summary>
    /// 解禁済みのItemIDのアイテムか判定する
    /// </summary>
    /// <param name="itemIdInt"> ItemIDの int版 </param>
    private bool IsUnlockedItemName(int itemIdInt)
    {
        var itemID = (ItemList)itemIdInt;

        var unlockBuild = GetUnlockBuild(itemID);
        if (unlockBuild == ItemList.NONE || FacilityBuildController.sInstance.IsExist(unlockBuild))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// アイテムを作る施設のItemListを取得する
    /// 施設が無い場合はNONEを返す
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private ItemList GetUnlockBuild(ItemList item)
    { 
        // 空の値だったら
        if ( item == ItemList.NONE ) return ItemList.NONE;

        // Item parameters are indexed by the ItemList value itself; FacilityId -1 means no
        // producing facility.
        int facilityID = GameController.sInstance.m_ItemList.Param[(int)item].FacilityId;
        if (facilityID == -1) return ItemList.NONE;

        // The facility enum's name is looked up as an ItemList name to get the facility's item.
        return GameController.GetItemNameByName(((FACILITY_ID)facilityID).ToString());
    }

    /// <summary>
    /// 全カスタマーを解禁する
    /// </summary>
    public void UnlockAllCustomer()
    {
        // Unlocks every customer in m_lotParam regardless of level or conditions.
        var unlockList = new List<Customer.CUSTOMER_ID>();

        foreach (var item in m_lotParam.param)
        {
            // 解禁リストに存在していればスキップ.
            if (m_customerInfo.unlockList.Contains(item.customerID))
            {
                continue;
            }

            m_customerInfo.unlockList.Add(item.customerID);
            unlockList.Add(item.customerID);
        }

        // Reports only the IDs added by this call, in a single batch.
        if (m_unlockCustomer != null)
        {
            if (unlockList.Count > 0)
            {
                m_unlockCustomer(unlockList);
            }
        }
    }


    /// <summary>
    /// 抽選用の確率データ.
    /// </summary>
    private class ProbData
    {
        /// <summary>
        /// Group ID to that group's lottery data.
        /// </summary>
        public Dictionary<int, Group> group = new Dictionary<int, Group>();

        public class Group
        {
            /// <summary>
            /// Group's share of the 0–99 roll, taken from m_groupParam.
            /// </summary>
            public int prob; // グループ率
            /// <summary>
            /// Sum of the customer weights in weight; the upper bound of the second roll.
            /// </summary>
            public int totalWeight; // 重さ合計
            /// <summary>
            /// Customer int ID to that customer's weight.
            /// </summary>
            public Dictionary<int, int> weight = new Dictionary<int, int>();
        }
    }
}
