/*
 * Runs an event production facility. The player picks an item from a sorted menu, and SetItem
 * spends its materials and adds it to a wait queue. Update calls ItemCountDown, which moves the
 * head of the queue into a completion stock once its wait time has passed since cookingStartTime.
 * m_WaitItemList and waitTimeList stay aligned by index, and waitTime mirrors the head entry.
 * Completed items appear as pooled sprites, and tapping the facility either opens the menu dialog
 * or trades the first completed item for event points. StartSet expects the queue and start time
 * to be restored before it is called.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// イベント用施設
/// </summary>
public class EventFacilityManager : MonoBehaviour
{
    //--------------------------------------------定数
    public const int MIN_FRAME_COUNT = 3;           //キュー内アイテムの最小数
    /// <summary>
    /// Caps the wait queue in AddWaitItemList and sets the threshold IsCreatingFull treats as full.
    /// </summary>
    public const int MAX_FRAME_COUNT = 3;          //キュー内アイテムの最大数

    //--------------------------------------------インスペクタ
    [SerializeField]
    public EVENT_FACILITY_ID eventFacilityId = EVENT_FACILITY_ID.NONE;

    public ItemList ticketItem = ItemList.NONE;         // 引き替えチケットアイテム
    /// <summary>
    /// Currency credited with EventFacilityPoint each time a completed item is tapped.
    /// </summary>
    public ItemList pointItem = ItemList.NONE;          // ポイント

    /// <summary>
    /// Prefab spawned once per credited point in CreateGetItem; it must carry a
    /// UIGetDropItemAnimation component.
    /// </summary>
    public GameObject getItem;
    public GameObject expStarParent;
    /// <summary>
    /// Prefab, parent and per-slot local positions for completion sprites. The stock cap is checked
    /// once before a fever item adds two entries, so from five stocked items the stock can reach
    /// seven, and positions must cover every index GenerateCompletionItem is given.
    /// </summary>
    public CompleteItemSettings completeItemSettings = new CompleteItemSettings();

    //--------------------------------------------フィールド
    [NonSerialized]
    public BuildingCoverAnimationManager buildingCoverAnimationManager;

    // イベント用施設が制作しているアイテムのメニューリスト
    [HideInInspector]
    public List<ItemList> itemMenuList = new List<ItemList>();
    // 制作時間のリスト
    [HideInInspector]
    public List<float> waitTimeList = new List<float>();
    // 完成したアイテムの表示スプライトリスト
    [HideInInspector]
    public List<exSprite> completionItemSprites = new List<exSprite>();
    // 完成アイテムをタップしたときに出てくるアイテム
    [HideInInspector]
    public exSprite[] completionItem = new exSprite[9];

    /// <summary>
    /// Set to the elapsed time since cookingStartTime on each countdown; deltaTime returns to 0
    /// when an item completes.
    /// </summary>
    [HideInInspector]
    public float deltaTime;
    [HideInInspector]
    public float fixedTime;
    /// <summary>
    /// Production time of the queue head, copied from waitTimeList[0].
    /// </summary>
    [HideInInspector]
    public float waitTime;
    /// <summary>
    /// Start time of the head item in GameController's time units; 0 marks the facility idle (see
    /// FinishWorkingCat and StartSet).
    /// </summary>
    [HideInInspector]
    public long cookingStartTime;

    /// <summary>
    /// Gates ItemCountDown in Update; cleared on each completion and set again only while items
    /// remain.
    /// </summary>
    bool m_CountDownStartFlag = false;
    /// <summary>
    /// When set, the head item completes on the next countdown regardless of elapsed time.
    /// </summary>
    bool m_ShortTimeFlag = false;
    /// <summary>
    /// Keeps m_ShortTimeFlag set from item to item until the queue is drained.
    /// </summary>
    bool m_ShortTimeAllFlag = false;
    ItemList m_CachedEventFacilityItemList = ItemList.NONE;
    /// <summary>
    /// Production queue: index 0 is the item in progress, and the list stays aligned index by index
    /// with waitTimeList.
    /// </summary>
    List<EventFacilityWaitItem> m_WaitItemList = new List<EventFacilityWaitItem>();
    /// <summary>
    /// Completion stock; entry i is drawn by completionItemSprites[i].
    /// </summary>
    List<EventFacilityCompItem> m_CompletionItemList = new List<EventFacilityCompItem>();

    /// <summary>
    /// Item parameter table, indexed by the integer value of ItemList.
    /// </summary>
    private ItemListParam.InnerClass[] m_Param { get { return GameController.sInstance.m_ItemList.Param; } }

    /// <summary>
    /// Orders by ascending unlock level, then by ObjectId. For example, levels 3 and 5 give -2, so
    /// the level 3 item sorts first; at equal levels, ObjectIds 12 and 7 give 5, so ObjectId 7
    /// comes first.
    /// </summary>
    private class ItemMenuComparer : Comparer<ItemList>
    {
        public override int Compare(ItemList x, ItemList y)
        {
            var item = GameController.sInstance.m_ItemList;

            if (item.Param[(int)x].UnLockLevel == item.Param[(int)y].UnLockLevel)
            {
                return item.Param[(int)x].ObjectId - item.Param[(int)y].ObjectId;
            }

            return item.Param[(int)x].UnLockLevel - item.Param[(int)y].UnLockLevel;
        }
    }

    // 仮
    Character m_WaitingChara = null;


    void Awake()
    {
        // Registration and the matching Unregister in OnDestroy keep EventFacilityBox in step with
        // live facilities.
        GameController.sInstance.EventFacilityBox.Register(this);
    }

    void OnDestroy()
    {
        GameController.sInstance.EventFacilityBox.Unregister(this);
    }

    /// <summary>
    /// The countdown runs before the off-screen check, so production keeps advancing while the
    /// facility is off camera. Only the sprite visibility work is skipped off screen.
    /// </summary>
    void Update()
    {
        // 時間を進める
        if (!FriendIslandController.In() && m_CountDownStartFlag)
            ItemCountDown();

        // 施設とカメラとの位置関係チェック
        if (GameCamera.OutOfScreen(this.transform.position + Vector3.up, 7.5f))
            return;

        // 施設上の完成アイテムには表示位置のずれを防ぐため1フレーム待ち処理を適用する

        for (int i = 0, len = completionItemSprites.Count; i < len; ++i)
        {
            var sprite = completionItemSprites[i];

            if (!sprite.enabled || !sprite.gameObject.activeInHierarchy)
                continue;

            // Unloaded sprites stay hidden. A loaded sprite is shown only once NotifyBlitComplete
            // returns true, so its renderer can remain off for the frame in which the blit is
            // still pending.
            if (sprite.IsLoadComplete())
            {
                if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
                    sprite.GetComponent<Renderer>().enabled = true;
            }
            else
                sprite.GetComponent<Renderer>().enabled = false;
        }
    }

    public bool IsActiveEvent()
    {
        // A facility with queued work counts as active even after its event has ended, so the
        // queue can still be opened.
        if (IsCreating()) return true;
        return EventController.IsActiveEventFacility(eventFacilityId);
    }

    /// <summary>
    /// Empty hook here; StartSet, FinishWorkingCat and OpenEventFacility call StopWorking.
    /// </summary>
    public virtual void StartWorking()
    {
        return;
    }

    public virtual void StopWorking()
    {
        return;
    }

    // 施設起動判定
    public void StartSet()
    {
        // Resumes only when a start time was saved and the queue is non-empty. Wait times are
        // appended without clearing, so waitTimeList must be empty on entry to stay aligned with
        // the queue.
        if (0 != cookingStartTime && 0 < m_WaitItemList.Count)
        {
            StopWorking();
            for (int i = 0; i < m_WaitItemList.Count; i++)
            {
                waitTimeList.Add(GetWaitTime(m_WaitItemList[i]));
            }
            waitTime = waitTimeList[0];
            m_CountDownStartFlag = true;
            // The character returned here is kept in m_WaitingChara.
            var targetChara = CatController.ResumeEventFacility_Welsatec(this);
            m_WaitingChara = targetChara;
        }
        else
        {
            StopWorking();
        }
    }

    // 制作時間を更新
    public void UpdateWaitTimeList()
    {
        // Rebuilds every wait time from the current queue; when the queue is empty, waitTime keeps
        // its old value.
        waitTimeList.Clear();
        for (int i = 0; i < m_WaitItemList.Count; ++i)
        {
            waitTimeList.Add(GetWaitTime(m_WaitItemList[i]));
        }

        if(0 < m_WaitItemList.Count)
            waitTime = waitTimeList[0];
    }

    // 施設タップ判定
    public void OnTap()
    {
        // Decides by counting active completion sprites, not by m_CompletionItemList.
        if (GetCompletionItemCount() == 0)
            ShowEventFacilityDialog();
        else
            OnTapCompletionItem();
    }

    private void ShowEventFacilityDialog()
    {
        // The dialog opens only while the event or queued work is active, and the menu is rebuilt
        // on every opening.
        if (!IsActiveEvent())
            return;

        SetUpItemMenuList();
        UIController.SetEventFacility(this);
    }

    /// <summary>
    /// Gathers the names of event facilities that are placed, stored in the box, or present in the
    /// object list of the current map (map type 0 reads FIRST_MAP, any other reads SECOND_MAP).
    /// </summary>
    static HashSet<string> GetAlreadyEventFacility()
    {
        var set = new HashSet<string>();

        //配置済かチェック
        foreach (EventFacilityManager evt in GameController.GetEventFacilityTransforms())
        {
            set.Add(evt.name);
        }

        //クレートにあるかチェック
        foreach (string evtName in EventFacilityUtil.GetEventFacilityNames())
        {
            ItemList item = GameController.GetItemNameByName(evtName);
            if (PlayerController.InBox(item))
            {
                set.Add(evtName);
            }

            //インベントリor島の木箱にも事前配置あるかチェック
            Dictionary<Vector2Int, int> inventory = SaveDataManager.GetObjectList((int)PlayerController.I.GetMapType() == 0 ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP);
            if (inventory != null)
            {
                // Any stored object whose value equals the facility's item id marks that facility
                // name as present.
                foreach (int i in inventory.Values)
                {
                    if (i == (int)item)
                    {
                        set.Add(evtName);
                    }
                }
            }
        }

        return set;
    }

    // 作成アイテムのメニューリストを作る
    void SetUpItemMenuList()
    {
        // Takes every ItemList value except NONE whose function is unlocked and whose
        // EventFacilityId matches this facility, then filters and sorts the result.
        itemMenuList.Clear();
        List<ItemList> menuList = new List<ItemList>();

        foreach (ItemList itemName in Enum.GetValues(typeof(ItemList)))
        {
            if (itemName == ItemList.NONE)
                continue;
            if (!EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(m_Param[(int)itemName].FunctionType))
                continue;
            if (m_Param[(int)itemName].EventFacilityId == eventFacilityId || m_Param[(int)itemName].EventFacilityId == this.eventFacilityId)
                menuList.Add(itemName);
        }

        HashSet<string> alreadyEventSet = null;
        foreach (ItemList i in menuList)
        {
            //被り防止。有償木箱分を除外
            if (m_Param[(int)i].EventFacilityId != EVENT_FACILITY_ID.NONE && m_Param[(int)i].EventFacilityId != this.eventFacilityId)
            {
                if (alreadyEventSet == null)
                    alreadyEventSet = GetAlreadyEventFacility();

                if (alreadyEventSet.Contains(m_Param[(int)i].EventFacilityId.ToString()))
                    continue;
            }

            itemMenuList.Add(i);
        }

        itemMenuList.Sort(new ItemMenuComparer());
    }

    // 素材の消費、素材のShutterに反映、アイテム制作開始、制作時間の取得
    public bool SetItem(int itemIndex, ref bool isFeverItem)
    {
        bool deducted = true;
        var materialList = new Dictionary<ItemList, int>(ItemListComparer.Default);

        if (m_Param[itemIndex].AnyThingShopType == ShopType.NONE)
        {
            if (m_Param[itemIndex].Material_0 != ItemList.NONE)
            {
                deducted = PlayerController.AddItemCount(m_Param[itemIndex].Material_0, -m_Param[itemIndex].MaterialCount_0);
                materialList.Add(m_Param[itemIndex].Material_0, m_Param[itemIndex].MaterialCount_0);
            }
            if (deducted && m_Param[itemIndex].Material_1 != ItemList.NONE)
            {
                deducted = PlayerController.AddItemCount(m_Param[itemIndex].Material_1, -m_Param[itemIndex].MaterialCount_1);
                materialList.Add(m_Param[itemIndex].Material_1, m_Param[itemIndex].MaterialCount_1);
            }
            if (deducted && m_Param[itemIndex].Material_2 != ItemList.NONE)
            {
                deducted = PlayerController.AddItemCount(m_Param[itemIndex].Material_2, -m_Param[itemIndex].MaterialCount_2);
                materialList.Add(m_Param[itemIndex].Material_2, m_Param[itemIndex].MaterialCount_2);
            }
            if (deducted && m_Param[itemIndex].Material_3 != ItemList.NONE)
            {
                deducted = PlayerController.AddItemCount(m_Param[itemIndex].Material_3, -m_Param[itemIndex].MaterialCount_3);
                materialList.Add(m_Param[itemIndex].Material_3, m_Param[itemIndex].MaterialCount_3);
            }
        }
        else
        {
            Debug.LogError("Request item is invalid type.");
            return false;
        }

        if (deducted == false)
        {
            Debug.Log("EventFacility couldn't create specified item " + (ItemList)itemIndex);
            return false;
        }

        // isFeverItem is always reported as false here, so items queued through SetItem are never
        // fever items.
        isFeverItem = false;

        var existItems = new Dictionary<ItemList, int>(ItemListComparer.Default);
        // existItems holds the menu items that pass the level, bait, function and fishing-level
        // checks, with the player's current counts, and serves as the shutter's secondary sort.
        for (int i = 0; i < itemMenuList.Count; i++)
        {
            if (m_Param[(int)itemMenuList[i]].IsUnlockedLevel == true &&
                FishingController.IsUnlockBait(itemMenuList[i]) == true &&
                EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(m_Param[(int)itemMenuList[i]].FunctionType) &&
                m_Param[(int)itemMenuList[i]].UnLockFishingLevel <= FishingController.GetLevel())
            {
                existItems.Add(itemMenuList[i], PlayerController.GetItemCount(itemMenuList[i]));
            }
        }
        // Shutterに反映
        ShutterParentManager.sInstance.SetStepSort(isEnable: true, Items: materialList, SecondSort: existItems);
        ShutterNormalManager.sInstance.SetInnerShutter(materialList, existItems, false);

        // 時間計算
        if (m_WaitItemList.Count == 0)
        {
            // 時間計算の準備	
            cookingStartTime = GameController.GetNowTime();
        }

        // 生成キューにアイテムをストック
        var newItem = new EventFacilityWaitItem((ItemList)itemIndex, isFeverItem);
        m_WaitItemList.Add(newItem);
        UIController.SetEventFacilityReserve(m_WaitItemList, this, false);

        // イベント施設の待ち時間計算
        waitTimeList.Add(GetWaitTime(newItem));
        waitTime = waitTimeList[0];          //最初の１つめはすぐに制作にかかる

        // 起動判定開始
        m_CountDownStartFlag = true;
        return true;
    }

    public List<EventFacilityWaitItem> GetWaitItemList()
    {
        return m_WaitItemList;
    }

    /// <summary>
    /// frameCount must lie between 0 and the queue count. The insert is ignored when the queue is
    /// full, and waitTimeList is left untouched, so UpdateWaitTimeList is what brings the two back
    /// in line.
    /// </summary>
    public void AddWaitItemList(int frameCount, ItemList item, bool isFeverItem)
    {
        // 生成キューが満タンでなければストックへ
        if (m_WaitItemList.Count < MAX_FRAME_COUNT)
            m_WaitItemList.Insert(frameCount, new EventFacilityWaitItem(item, isFeverItem));
    }

    // フィーバー品の場合の準備中アイテムを返す
    public EventFacilityWaitItem GetBlankWaitItem()
    {
        // Returns the first non-fever entry, or null when the queue is empty or holds only fever
        // items.
        for (int i = 0; i < m_WaitItemList.Count; ++i)
        {
            if (m_WaitItemList[i].isFeverItem == false)
            {
                return m_WaitItemList[i];
            }
        }
        return null;
    }

    // 時間ストッパー
    public void ItemCountDown()
    {
        // 経過時間
        deltaTime = GameController.GetDiffTime(cookingStartTime);
        fixedTime = GameController.GetDiffTime(cookingStartTime);

        // システム時間変更対策
        if (deltaTime < 0)
            cookingStartTime = GameController.GetNowTime();

        // 経過時間が制作時間を超えたか判定
        if (waitTime <= deltaTime || m_ShortTimeFlag)
        {
            m_CountDownStartFlag = false;
            deltaTime = 0;
            // Tells the ruby dialog that the running timer has finished.
            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").m_FinishTimerFlag = true;

            // 完成アイテムをストック
            SetCompletionItem(m_WaitItemList[0].item, m_WaitItemList[0].isFeverItem);
            m_WaitItemList.Remove(m_WaitItemList[0]);
            UIController.SetEventFacilityReserve(m_WaitItemList, this, true);
            waitTimeList.Remove(waitTimeList[0]);
            // Once no wait times remain, FinishWorkingCat sets cookingStartTime to 0, marking the
            // facility idle.
            if (waitTimeList.Count == 0)
            {
                FinishWorkingCat();
            }
            if (0 < m_WaitItemList.Count && 0 < waitTimeList.Count)
            {
                m_CountDownStartFlag = true;
                if(!m_ShortTimeFlag)
                    cookingStartTime += (long)(waitTime * 1000 * 1000 * 10);
                else
                    cookingStartTime = GameController.GetNowTime();
                waitTime = waitTimeList[0];
                // A single shortcut lasts for one item. The skip-all flag keeps m_ShortTimeFlag
                // set, so each following Update completes one more item until the queue empties.
                if(!m_ShortTimeAllFlag)
                    m_ShortTimeFlag = false;
            }
            else
            {
                m_ShortTimeFlag = false;
                m_ShortTimeAllFlag = false;
            }
        }
    }

    public int GetEventFacilityReservableCount()
    {
        return PlayerController.GetEventFacilityReservableCount(this.eventFacilityId);
    }

    public void AddEventFacilityCount()
    {
        PlayerController.AddEventFacilityCount(this.eventFacilityId);
    }

    public void SetShortTimeFlag()
    {
        m_ShortTimeFlag = true;
    }

    public void SetShortTimeAllFlag()
    {
        m_ShortTimeFlag = true;
        m_ShortTimeAllFlag = true;
    }

    /// <summary>
    /// Nothing is added once six or more items are stocked. A fresh fever item adds two entries,
    /// while a load adds one, because the saved stock already holds both entries.
    /// </summary>
    public void SetCompletionItem(ItemList item, bool isFerverItem, bool isLoad = false)
    {
        //６つまでしか完成アイテムはストック出来ない
        if (6 <= m_CompletionItemList.Count)
            return;

        // 完成通常アイテムキューに追加
        if (isFerverItem == false)
        {
            m_CompletionItemList.Add(new EventFacilityCompItem(item, isFerverItem));
            SetCompletionItemIcon();
        }
        else
        {
            // ロード時はフィーバー品なら２重に追加しない
            if (isLoad)
            {
                m_CompletionItemList.Add(new EventFacilityCompItem(item, isFerverItem));
                SetCompletionItemIcon();
            }
            else
            {
                //フィーバー品のみ2個排出する
                for (int i = 0; i < 2; i++)
                {
                    m_CompletionItemList.Add(new EventFacilityCompItem(item, isFerverItem));
                    SetCompletionItemIcon();
                }
            }
        }

        UIController.CloseMineEventFacilityUI(this);
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<EventFacilityCompItem> GetCompletionItemList()
    {
        return this.m_CompletionItemList;
    }

    // ストックの増減による見た目の設定
    void SetCompletionItemIcon()
    {
        for (int i = 0; i < m_CompletionItemList.Count; i++)
        {
            if (completionItemSprites.Count <= i)
                completionItemSprites.Add(GenerateCompletionItem(i));
        }

        for (int i = 0; i < completionItemSprites.Count; ++i)
        {
            completionItemSprites[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_CompletionItemList.Count; ++i)
        {
            completionItemSprites[i].gameObject.SetActive(true);
            completionItemSprites[i].CancelLoad();
            SpriteUtility.SetItemSprite3(completionItemSprites[i], m_CompletionItemList[i].item);
            completionItemSprites[i].LoadDynamicSprite();

            completionItemSprites[i].GetComponent<Renderer>().enabled = false;
        }

        // 全部屋建造完了後に完成アイテムを生成して、バグが起こるのの解消処理
        if (GetCompletionItemCount() == completionItemSprites.Count)
        {
            UIController.CloseEventFacility();
        }

    }

    // 完成品をタップしたとき、アイテムを出して経験値と数を増やす
    void OnTapCompletionItem()
    {
        // Expects a non-empty stock; OnTap reaches this only when an active sprite exists. The
        // head is removed only if the points were credited.
        var type = m_CompletionItemList[0].item;
        var param = GameController.sInstance.m_ItemList.Param[(int)m_CompletionItemList[0].item];

        //1未満らしいやん
        int day = 1 >= param.EventFacilityItemCount ? 1 : param.EventFacilityItemCount;

        // EventFacilityPointをカウントアップ
        if (PlayerController.AddItemCount(this.pointItem, param.EventFacilityPoint) == true)
        {
            EventFacilityPointCounterManager.sInstance.SetCount(true);
            // CreateGetItem reads the position of sprite slot 0, which stays fixed even as the
            // stock shifts forward.
            StartCoroutine(CreateGetItem(pointItem, param.EventFacilityPoint, 0));

            m_CompletionItemList.Remove(m_CompletionItemList[0]);
            SetCompletionItemIcon();
            GameController.CreateExpStar(this.expStarParent.gameObject, Vector3.back, param.ObjectName, true);
        }
    }

    // 完成アイテムがUIに吸い込まれるように飛んでいく
    IEnumerator CreateGetItem(ItemList itemName, int count, float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < count; i++)
        {
            GameObject item = Instantiate(getItem);		//UIを作る
            item.transform.parent = UIController.sInstance.m_ShutterIcon;

            Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(completionItemSprites[0].transform.position);
            item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
            item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1);

            item.GetComponent<UIGetDropItemAnimation>().SetItemSprite(itemName, new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0));
            yield return new WaitForSeconds(0.1f);
        }
    }

    // 完成品ストックの数を調べる
    public int GetCompletionItemCount()
    {
        int count = 0;
        for (int i = 0; i < completionItemSprites.Count; ++i)
        {
            if (completionItemSprites[i].gameObject.activeSelf)
                count++;
        }

        return count;
    }


    // 残り時間の取得 近似値
    public int GetRemainingTime()
    {
        int totalTime = 0;
        if (0 < waitTimeList.Count)
        {
            for (int i = 0; i < waitTimeList.Count; i++)
            {
                totalTime += (int)waitTimeList[i];
            }
        }
        return totalTime;
    }

    /// <summary>
    /// For skip-all, queued items are grouped by type, with the count and the ruby cost from
    /// getShortageRubyCount summed per type; entries whose wait time truncates to 0 are skipped.
    /// For example, A(60), A(60), B(30) log A with count 2 and B with count 1. A single skip logs
    /// the head with the given ruby string and expects a non-empty queue.
    /// </summary>
    public void SendSkipTimeActionLog(bool isSkipAll, String useRuby, UseRubyType useRubyType)
    {
        if (isSkipAll)
        {
            // 経過素材ごとに項目を整理して送る
            var itemList = new List<ItemList>();
            var itemCount = new List<int>();
            var rubyCount = new List<int>();

            // 時間短縮されるだろう料理を計算する
            for (int i = 0; i < m_WaitItemList.Count; ++i)
            {
                var currentItem = m_WaitItemList[i].item;
                if (currentItem == ItemList.NONE)
                    continue;

                // This local hides the waitTime field; it reads the entry aligned with index i.
                float waitTime = this.waitTimeList[i];
                if ((int)waitTime <= 0)
                    continue;

                bool canAdd = false;
                for (int j = 0; j < itemList.Count; ++j)
                {
                    ItemList itemInList = itemList[j];
                    if (itemInList == currentItem)
                    {

                        // 同じアイテムなら計算済みなので片方の経過時間を足す
                        itemCount[j] = itemCount[j] + 1;
                        int waitTimeRubyCount = GameController.getShortageRubyCount((long)waitTime);
                        rubyCount[j] = rubyCount[j] + waitTimeRubyCount;
                        canAdd = true;
                        break;
                    }
                }

                if (canAdd == false)
                {
                    // 違うアイテムなので単独で取る
                    itemList.Add(currentItem);
                    itemCount.Add(1);
                    int waitTimeRubyCount = GameController.getShortageRubyCount((long)waitTime);
                    rubyCount.Add(waitTimeRubyCount);
                }
            }

            for (int i = 0; i < itemList.Count; ++i)
            {
                if (itemList[i] != ItemList.NONE)
                {
                    SendLog(itemList[i], rubyCount[i].ToString(), itemCount[i], useRubyType);
                }
            }
        }
        else
        {
            // 単独のログ
            ItemList itemList = m_WaitItemList[0].item;
            if (itemList != ItemList.NONE)
            {
                SendLog(itemList, useRuby, 1, useRubyType);
            }
        }
    }

    /// <summary>
    /// A real item is logged under its enum name with the facility name as parent; otherwise the
    /// GameObject name is the target and the parent is empty.
    /// </summary>
    private void SendLog(ItemList itemList, String useRuby, int count, UseRubyType useRubyType)
    {
        UseRubyType _rubyType = useRubyType;
        string targetName = string.Empty;
        string parentName = string.Empty;
        if (itemList != ItemList.NONE)
        {
            targetName = itemList.ToString();
            GetEventFacilityInfoInEventFacilityId _getEventFacilityInfoInEventFacilityId = new GetEventFacilityInfoInEventFacilityId(this.eventFacilityId);
            parentName = _getEventFacilityInfoInEventFacilityId.GetName();
        }
        else
        {
            targetName = this.name;
        }

        WebRequest.sInstance.sendSkiptimeActionLog(_rubyType.ToString(), targetName, parentName, count, useRuby);
    }

    // カーテンが開いてイベントの終わった施設が出てくる
    void OnTapCompletionEventFacility()
    {
        ItemListParam item = GameController.sInstance.m_ItemList;
        // The GameObject name must match an ItemList member, or Enum.Parse throws. The reward is
        // ten times the item's experience.
        ItemList itemName = (ItemList)(int)Enum.Parse(typeof(ItemList), this.name);
        PlayerController.AddExperience(item.Param[(int)itemName].ExperiencePoint * 10);
        StartCoroutine(OpenEventFacility());
    }

    /// <summary>
    /// Locks touch, focuses the camera and plays the drumroll, then after 5 s reveals the facility
    /// with particles, and after 2 more seconds unlocks touch and removes the effect: about 7 s in
    /// all.
    /// </summary>
    IEnumerator OpenEventFacility()
    {
        TutorialController.OnStartEffect();
        TouchController.m_TouchableFlag = false;

        TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0, 3.5f, 0), 8);
        UIController.sInstance.ShowClackerParticle(null);

        transform.localPosition += new Vector3(0, 0, -300);

        GameObject effect = Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = this.transform;
        effect.transform.position = this.transform.position + new Vector3(0, 3, 3);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);

        //ここで止めておかないと、running_animationで上書きされてしまう
        float _zValue = transform.localPosition.z;

        yield return new WaitForSeconds(5);

        var pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x, pos.y, _zValue);

        for (int i = 0; i < completionItemSprites.Count; ++i)
        {
            completionItemSprites[i].gameObject.SetActive(false);
        }

        StopWorking();
        transform.localPosition += new Vector3(0, 0, 300);
        UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, this.transform, new Vector3(0, 0, 5), 1.5f);

        // 紐付いているBgを非表示
        foreach (Transform tf in effect.transform)
        {
            if (tf.name == "Bg")
            {
                tf.gameObject.SetActive(false);
                break;
            }
        }

        yield return new WaitForSeconds(2);

        UIController.sInstance.HideClackerParticle();
        TouchController.m_TouchableFlag = true;
        Destroy(effect);
        TutorialController.OnStopEffect();
    }

    public void PurchaseSet()
    {
        return;
    }

    Character GetWaitingChara()
    {
        return m_WaitingChara;
    }

    public void FinishWorkingCat()
    {
        StopWorking();
        // A zero start time is what StartSet reads as having nothing to resume.
        cookingStartTime = 0;
    }

    // 制作キューの完成時間の計算
    float GetWaitTime(EventFacilityWaitItem waitItem)
    {
        int itemListId = (int)waitItem.item;
        if (m_Param[itemListId].EventFacilityId == eventFacilityId)
        {
            return m_Param[itemListId].WaitTime;
        }
        return 0;
    }

    // 列挙値のキャッシュをreturn
    public ItemList eventFacilityItemList()
    {
        // NONE doubles as "not cached", so a lookup that returns NONE is repeated on every call.
        if (m_CachedEventFacilityItemList == ItemList.NONE)
        {
            m_CachedEventFacilityItemList = GameController.GetItemNameByName(eventFacilityId.ToString());
        }
        return m_CachedEventFacilityItemList;
    }

    public bool CanStorage()
    {
        // Storable only when nothing is stocked and nothing is queued.
        return !HasCompletedItem() && !IsCreating();
    }

    public bool IsCreating()
    {
        return (0 < m_WaitItemList.Count);
    }

    public bool IsCreatingFull()
    {
        // True once the queue holds MAX_FRAME_COUNT (3) or more items.
        return (0 < m_WaitItemList.Count) && !(m_WaitItemList.Count < MAX_FRAME_COUNT);
    }

    public bool IsCreatingItem(ItemList target)
    {
        for (int i = 0; i < m_WaitItemList.Count; ++i)
        {
            if (m_WaitItemList[i].item == target)
                return true;
        }
        return false;
    }

    public bool IsCreatingFever()
    {
        // Reports whether the item currently in production, not any later one, is a fever item.
        if (0 < m_WaitItemList.Count && m_WaitItemList[0].isFeverItem)
            return true;

        return false;
    }

    public bool HasCompletedItem()
    {
        return 0 < m_CompletionItemList.Count;
    }

    public int EventFacilityItemListId()
    {
        GetEventFacilityInfoInEventFacilityId _getEventFacilityInfoInEventFacilityId = new GetEventFacilityInfoInEventFacilityId(this.eventFacilityId);
        return (int)_getEventFacilityInfoInEventFacilityId.GetItemList();
    }

    [Serializable]
    public class CompleteItemSettings
    {
        public exSprite prefab;
        public Transform box;
        public List<Vector3> positions;
    }

    exSprite GenerateCompletionItem(int index)
    {
        // index selects the slot position; an index beyond positions throws.
        var completionItemSprite = (exSprite)Instantiate(completeItemSettings.prefab);
        Transform item = completionItemSprite.transform;
        item.parent = completeItemSettings.box;
        item.localPosition = completeItemSettings.positions[index];
        item.localScale = Vector3.one;
        return completionItemSprite;
    }
}
