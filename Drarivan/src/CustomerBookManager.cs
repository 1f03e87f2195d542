/*
 * Keeps the per-customer record book that is saved and loaded as one model: counters for welcome
 * and cleared orders, a friendship point total, and a four-slot array of achievement states for
 * each customer. Recording calls bump the counters and then UpdateAchieveRecord promotes any slot
 * whose threshold from the book settings has been reached, while the UI later marks slots received
 * and flags records as opened or welcomed. The query methods derive ranks, pending-event flags,
 * progress ratios and remaining counts from those same records. Records are keyed by the customer
 * enum's integer value as a string, and the Debug methods rebuild them by replaying cleared
 * orders.
 */
using UnityEngine;

public class CustomerBookManager : MonoBehaviour
{

    /// <summary>
    /// Per-slot achievement state, stored as its int value (0, 1, 2) in IsAchieveClearedList; the
    /// update methods here only ever move a slot forward through these values.
    /// </summary>
    public enum AchieveState
    {
        NOT_CLEAR,
        CLEARED_NOT_RECEIVE,
        CLEARED_RECEIVED,

    }

    /// <summary>
    /// Set in Awake so other components, and GetCountRemaining below, reach the manager without
    /// holding a reference; a later Awake on another instance overwrites it.
    /// </summary>
    public static CustomerBookManager sInstance;
    [SerializeField]
    private CustomerCatBookSetting m_BookSettings;

    /// <summary>
    /// CreateSaveData hands this model itself out for saving and LoadSaveData replaces it
    /// wholesale, so every query below reads whatever was last loaded.
    /// </summary>
    private CustomerBookModel m_SaveData = new CustomerBookModel();
    public CustomerBookModel CreateSaveData() { return m_SaveData; }
    public void LoadSaveData(CustomerBookModel model) { m_SaveData = model; }

    [SerializeField]
    private ParticleEmitter m_StarParticle;

    public CustomerCatBookSetting BookSettings { get { return m_BookSettings; } }


    private void Awake()
    {
        sInstance = this;
    }

    void TapBook()
    {
        UIController.OpenCustomerBookDialog();
    }


    /// <summary>
    /// Shows the book by restoring its scale rather than deactivating the object, and marks it
    /// unlocked in the save; the star particle object is activated with emission left off.
    /// </summary>
    public void ApperCustomerBook()
    {
        m_SaveData.isUnlocked = true;
        transform.localScale = Vector3.one;
        m_StarParticle.gameObject.SetActive(true);
        m_StarParticle.emit = false;
    }

    /// <summary>
    /// Mirror of ApperCustomerBook: scale zero hides the book while the component keeps running,
    /// and the unlocked flag is cleared in the save.
    /// </summary>
    public void HideCustomerBook()
    {
        m_SaveData.isUnlocked = false;
        transform.localScale = Vector3.zero;
        m_StarParticle.gameObject.SetActive(false);
        m_StarParticle.emit = false;
    }



    //----------------------------------------
    //record



    public int AddWelcomeOrderCount(Customer.CUSTOMER_ID customerId)
    {
        // The key is the enum's integer in decimal, e.g. an id with value 12 becomes "12"; a
        // missing record is created on first contact so the increment below has a target.
        string customerKey = ((int)customerId).ToString();
        if (!m_SaveData.achievement.ContainsKey(customerKey))
        {
            m_SaveData.achievement.Add(customerKey, new CustomerBookModel.Info());
        }

        // The welcome count is separate from fpoint, so UpdateAchieveRecord here only re-checks
        // the slots against the unchanged fpoint; the new welcome count is returned to the caller.
        m_SaveData.achievement[customerKey].wcount++;
        var param = m_BookSettings.GetParam(customerId);
        UpdateAchieveRecord(m_SaveData.achievement[customerKey], param);
        return m_SaveData.achievement[customerKey].wcount;
    }

    public void AddClearOrderCount(Customer.CUSTOMER_ID customerId)
    {
        string customerKey = ((int)customerId).ToString();
        if (!m_SaveData.achievement.ContainsKey(customerKey))
        {
            m_SaveData.achievement.Add(customerKey, new CustomerBookModel.Info());
        }

        var param = m_BookSettings.GetParam(customerId);
        m_SaveData.achievement[customerKey].ocount++;
        // Each cleared order adds one friendship point, capped at the last threshold
        // Counts[TITLE_COUNT - 1], while ocount keeps counting past it. E.g. with that threshold
        // at 30, a 31st cleared order leaves fpoint at 30 and raises ocount to 31.
        m_SaveData.achievement[customerKey].fpoint++;
        m_SaveData.achievement[customerKey].fpoint = Mathf.Min(m_SaveData.achievement[customerKey].fpoint, param.Counts[CustomerCatBookSetting.TITLE_COUNT - 1]);
        UpdateAchieveRecord(m_SaveData.achievement[customerKey], param);

        // Called after the record is updated, so whatever Check reads already includes this order.
        CustomerBookGameObject.sInstance.Check();
    }

    /// <summary>
    /// Promotes each still-uncleared slot i to CLEARED_NOT_RECEIVE once fpoint reaches Counts[i];
    /// slots already cleared or received are left alone, so a claimed reward is never reset here.
    /// E.g. Counts {1, 5, 15, 30} and fpoint 5 turn slots 0 and 1 to 1 and leave slots 2 and 3 at
    /// 0.
    /// </summary>
    private void UpdateAchieveRecord(CustomerBookModel.Info record, CustomerCatBookSetting.InnerClass info)
    {
        if (record.IsAchieveClearedList[0] == (int)AchieveState.NOT_CLEAR)
        {
            record.IsAchieveClearedList[0] = info.Counts[0] > record.fpoint ? (int)AchieveState.NOT_CLEAR : (int)AchieveState.CLEARED_NOT_RECEIVE;
        }
        if (record.IsAchieveClearedList[1] == (int)AchieveState.NOT_CLEAR)
        {
            record.IsAchieveClearedList[1] = info.Counts[1] > record.fpoint ? (int)AchieveState.NOT_CLEAR : (int)AchieveState.CLEARED_NOT_RECEIVE;
        }
        if (record.IsAchieveClearedList[2] == (int)AchieveState.NOT_CLEAR)
        {
            record.IsAchieveClearedList[2] = info.Counts[2] > record.fpoint ? (int)AchieveState.NOT_CLEAR : (int)AchieveState.CLEARED_NOT_RECEIVE;
        }
        if (record.IsAchieveClearedList[3] == (int)AchieveState.NOT_CLEAR)
        {
            record.IsAchieveClearedList[3] = info.Counts[3] > record.fpoint ? (int)AchieveState.NOT_CLEAR : (int)AchieveState.CLEARED_NOT_RECEIVE;
        }
    }

    public void UpdateAcceptAchieveRecord(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK rank)
    {
        // Marks the slot whose index is the rank's int value as received; nothing happens for a
        // customer with no record.
        string customerKey = ((int)customerId).ToString();
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            m_SaveData.achievement[customerKey].IsAchieveClearedList[(int)rank] = (int)AchieveState.CLEARED_RECEIVED;
        }
    }

    public bool HasAnyEvent()
    {
        // True if any customer with at least one friendship point has a cleared but unclaimed slot
        // or has not been opened; customers with zero points never count, even when unopened.
        foreach (var record in m_SaveData.achievement.Values)
        {
            if (record.fpoint == 0)
            {
                continue;
            }

            if (record.IsAchieveClearedList[0] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[1] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[2] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[3] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                !record.opened
                )
            {
                return true;
            }
        }
        return false;
    }

    public bool HasEvent(Customer.CUSTOMER_ID customerId)
    {
        // Same test as HasAnyEvent for one customer; false when the customer has no record.
        string customerKey = ((int)customerId).ToString();
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
            if (record.fpoint == 0)
            {
                return false;
            }
            if (record.IsAchieveClearedList[0] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[1] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[2] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[3] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                !record.opened
                )
            {
                return true;
            }
        }

        return false;
    }

    public bool HasNotReceive(Customer.CUSTOMER_ID customerId)
    {
        // Unlike HasEvent, this ignores fpoint and the opened flag and only looks for a cleared,
        // unclaimed slot.
        string customerKey = ((int)customerId).ToString();
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
            if (record.IsAchieveClearedList[0] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[1] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[2] == (int)AchieveState.CLEARED_NOT_RECEIVE ||
                record.IsAchieveClearedList[3] == (int)AchieveState.CLEARED_NOT_RECEIVE
                )
            {
                return true;
            }
        }

        return false;
    }

    //あえて解放

    public void UpdateOpened(Customer.CUSTOMER_ID customerId)
    {
        // Only flags an existing record; an id that has never been recorded stays without one, so
        // HasEvent keeps returning false for it.
        string customerKey = ((int)customerId).ToString();
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
            record.opened = true;
        }
    }


    //ご挨拶



    public bool HasWelcomeMessaged(Customer.CUSTOMER_ID customerId)
    {
        string customerKey = ((int)customerId).ToString();
        // The && keeps the indexer from running when the key is absent, so an unrecorded customer
        // gives false.
        return m_SaveData.achievement.ContainsKey(customerKey) && m_SaveData.achievement[customerKey].hasWelcomed;
    }
    public void UpdateWelcomeMessaged(Customer.CUSTOMER_ID customerId)
    {
        // Like UpdateOpened, this needs a record already created by one of the Add methods.
        string customerKey = ((int)customerId).ToString();
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
            record.hasWelcomed = true;
        }
    }

    public bool IsFriend(Customer.CUSTOMER_ID customerId)
    {
        string customerKey = ((int)customerId).ToString();
        // Among these methods only AddClearOrderCount raises fpoint, so a customer becomes a
        // friend after its first cleared order.
        return m_SaveData.achievement.ContainsKey(customerKey) && 0 < m_SaveData.achievement[customerKey].fpoint;
    }

    public int GetOrderCount(Customer.CUSTOMER_ID customerId)
    {
        string customerKey = ((int)customerId).ToString();
        // Indexes the record directly, so callers must only ask about customers that already have
        // one; the methods below that index without ContainsKey share this precondition.
        return m_SaveData.achievement[customerKey].ocount;
    }



    public CustomerCatBookSetting.RANK GetRank(Customer.CUSTOMER_ID customerId)
    {
        // The rank is set by the first slot still NOT_CLEAR: LOCK for no record or zero points,
        // RANK5 when all four slots are cleared or received. E.g. states {2, 1, 0, 0} return RANK3
        // because slot 2 is the first uncleared one.
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record;
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            record = m_SaveData.achievement[customerKey];
            if (record.fpoint == 0)
            {
                return CustomerCatBookSetting.RANK.LOCK;
            }
            if (record.IsAchieveClearedList[0] == (int)AchieveState.NOT_CLEAR)
            {
                return CustomerCatBookSetting.RANK.RANK1;
            }
            if (record.IsAchieveClearedList[1] == (int)AchieveState.NOT_CLEAR)
            {
                return CustomerCatBookSetting.RANK.RANK2;
            }
            if (record.IsAchieveClearedList[2] == (int)AchieveState.NOT_CLEAR)
            {
                return CustomerCatBookSetting.RANK.RANK3;
            }
            if (record.IsAchieveClearedList[3] == (int)AchieveState.NOT_CLEAR)
            {
                return CustomerCatBookSetting.RANK.RANK4;
            }
            return CustomerCatBookSetting.RANK.RANK5;
        }

        return CustomerCatBookSetting.RANK.LOCK;
    }

    public CustomerCatBookSetting.RANK GetNotReceiveAchievement(Customer.CUSTOMER_ID customerId)
    {
        // Walks from the highest slot down and returns the highest one still at 1
        // (CLEARED_NOT_RECEIVE), or LOCK if none; slot 3 maps to RANK4 and slot 0 to RANK1.
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record;
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            record = m_SaveData.achievement[customerKey];
            if (record.isAchieveClearedList[3] == 1)
            {
                return CustomerCatBookSetting.RANK.RANK4;
            }
            if (record.isAchieveClearedList[2] == 1)
            {
                return CustomerCatBookSetting.RANK.RANK3;
            }
            if (record.isAchieveClearedList[1] == 1)
            {
                return CustomerCatBookSetting.RANK.RANK2;
            }
            if (record.isAchieveClearedList[0] == 1)
            {
                return CustomerCatBookSetting.RANK.RANK1;
            }
        }

        return CustomerCatBookSetting.RANK.LOCK;
    }

    public CustomerCatBookSetting.RANK GetReceivedRank(Customer.CUSTOMER_ID customerId)
    {
        // Same descending walk as GetNotReceiveAchievement but for value 2 (CLEARED_RECEIVED),
        // giving the rank of the highest claimed slot or LOCK.
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record;
        if (m_SaveData.achievement.ContainsKey(customerKey))
        {
            record = m_SaveData.achievement[customerKey];
            if (record.IsAchieveClearedList[3] == 2)
            {
                return CustomerCatBookSetting.RANK.RANK4;
            }
            if (record.IsAchieveClearedList[2] == 2)
            {
                return CustomerCatBookSetting.RANK.RANK3;
            }
            if (record.IsAchieveClearedList[1] == 2)
            {
                return CustomerCatBookSetting.RANK.RANK2;
            }
            if (record.IsAchieveClearedList[0] == 2)
            {
                return CustomerCatBookSetting.RANK.RANK1;
            }
        }

        return CustomerCatBookSetting.RANK.LOCK;
    }


    public float GetCountPercent(Customer.CUSTOMER_ID customerId)
    {
        var param = m_BookSettings.GetParam(customerId);
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
        var rank = GetRank(customerId);

        // For RANK2 to RANK4 the ratio is fpoint over the threshold one index below the rank
        // number, clamped to 1; LOCK and RANK1 show empty. E.g. RANK3 with Counts[2] = 15 and
        // fpoint 6 gives 0.4.
        switch (rank)
        {
            case CustomerCatBookSetting.RANK.LOCK:
            case CustomerCatBookSetting.RANK.RANK1:
                return 0f;
            case CustomerCatBookSetting.RANK.RANK2:
                {
                    float numer = record.fpoint;
                    return Mathf.Min(1f, numer / param.Counts[1]);
                }
            case CustomerCatBookSetting.RANK.RANK3:
                {
                    float lastCount = Mathf.Max(0, record.fpoint);
                    float numer = lastCount;
                    return Mathf.Min(1f, numer / param.Counts[2]);
                }
            case CustomerCatBookSetting.RANK.RANK4:
                {
                    float lastCount = Mathf.Max(0, record.fpoint);
                    float numer = lastCount;
                    return Mathf.Min(1f, numer / param.Counts[3]);
                }

            case CustomerCatBookSetting.RANK.RANK5:
                return 1f;
        }

        return 0f;
    }

    /// <summary>
    /// 次のランクまでに必要な残り数
    /// </summary>
    public int GetCountRemaining(Customer.CUSTOMER_ID customerId)
    {
        var param = m_BookSettings.GetParam(customerId);
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
        // Remaining points are measured from the highest received rank rather than from GetRank,
        // so the count targets the threshold just above the last claimed reward. E.g. received
        // RANK1, Counts[1] = 5 and fpoint 3 give 2, and the Max holds it at 0 once that threshold
        // is passed.
        var rank = sInstance.GetReceivedRank(customerId);
        switch (rank)
        {
            case CustomerCatBookSetting.RANK.LOCK:
                return 0;
            case CustomerCatBookSetting.RANK.RANK1:
                return Mathf.Max(0, (param.Counts[1] - record.fpoint));
            case CustomerCatBookSetting.RANK.RANK2:
                return Mathf.Max(0, (param.Counts[2] - record.fpoint));
            case CustomerCatBookSetting.RANK.RANK3:
                return Mathf.Max(0, (param.Counts[3] - record.fpoint));
            case CustomerCatBookSetting.RANK.RANK4:
            case CustomerCatBookSetting.RANK.RANK5:
                return 0;
        }
        return 0;
    }

    public int GetTotalRemaining(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK selectRank)
    {
        var param = m_BookSettings.GetParam(customerId);
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
        // Unclamped gap between the chosen rank's threshold and fpoint, so it turns negative once
        // fpoint passes it; e.g. RANK3 with Counts[2] = 15 and fpoint 20 returns -5.
        switch (selectRank)
        {
            case CustomerCatBookSetting.RANK.RANK2:
                return (param.Counts[1] - record.fpoint);
            case CustomerCatBookSetting.RANK.RANK3:
                return (param.Counts[2] - record.fpoint);
            case CustomerCatBookSetting.RANK.RANK4:
                return (param.Counts[3] - record.fpoint);
            case CustomerCatBookSetting.RANK.LOCK:
            case CustomerCatBookSetting.RANK.RANK5:
            default:
                return 0;
        }

    }

    public int GetRemaining(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK selectRank)
    {
        var param = m_BookSettings.GetParam(customerId);
        string customerKey = ((int)customerId).ToString();
        CustomerBookModel.Info record = m_SaveData.achievement[customerKey];
        // Returns the chosen rank's threshold itself, not a difference; the record lookup above
        // still needs an existing record.
        switch (selectRank)
        {
            case CustomerCatBookSetting.RANK.RANK2:
                return (param.Counts[1]);
            case CustomerCatBookSetting.RANK.RANK3:
                return (param.Counts[2]);
            case CustomerCatBookSetting.RANK.RANK4:
                return (param.Counts[3]);
            case CustomerCatBookSetting.RANK.LOCK:
            case CustomerCatBookSetting.RANK.RANK5:
            default:
                return 0;
        }

    }

    public void DebugLock()
    {
        // Wipes every customer record, returning every rank to LOCK.
        m_SaveData.achievement.Clear();
    }

    public void DebugUnlockRank1()
    {
        // Rebuilds from scratch: one cleared order per showable customer leaves each fpoint at 1,
        // and each call also runs the scene Check.
        m_SaveData.achievement.Clear();

        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {
                AddClearOrderCount(info.CustomerId);
            }
        }
    }

    public void DebugUnlockRank2()
    {
        m_SaveData.achievement.Clear();

        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {
                // Replays Counts[1] cleared orders so fpoint lands exactly on the second threshold
                // and slot 1 becomes claimable.
                for (int i = 0; i < info.Counts[1]; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }
            }
        }

    }


    public void DebugUnlockRank2Before()
    {
        m_SaveData.achievement.Clear();

        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {
                // Stops one order short of Counts[1], so the next real cleared order crosses the
                // threshold.
                for (int i = 0; i < info.Counts[1] - 1; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }
            }
        }

    }


    public void DebugUnlockRank3()
    {
        m_SaveData.achievement.Clear();
        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {

                // Lands fpoint exactly on Counts[2], clearing slots up to index 2.
                for (int i = 0; i < info.Counts[2]; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }
            }
        }


    }

    public void DebugUnlockRank3Before()
    {
        m_SaveData.achievement.Clear();
        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {

                // One short of Counts[2], leaving slot 2 one order from clearing.
                for (int i = 0; i < info.Counts[2] - 1; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }
            }
        }


    }

    public void DebugUnlockRank4()
    {
        m_SaveData.achievement.Clear();

        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {
                // Lands fpoint on Counts[3], clearing all four slots.
                for (int i = 0; i < info.Counts[3]; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }

            }
        }
    }

    public void DebugUnlockRank4Before()
    {
        m_SaveData.achievement.Clear();
        foreach (var info in m_BookSettings.Param)
        {
            if (info.IsShowEnable)
            {
                // One short of Counts[3], leaving the last slot one order from clearing.
                for (int i = 0; i < info.Counts[3] - 1; i++)
                {
                    AddClearOrderCount(info.CustomerId);
                }

            }
        }
    }

}
