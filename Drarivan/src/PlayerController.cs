/*
 * Holds the player's progress state (level, money, cat coins, medals, experience, item stock,
 * facility counts, shop unlock sets and the scrapbook box) and exposes it mostly through static
 * methods that reach the one instance stored by Awake. Real values and display values are kept
 * side by side: real ones change at once, while the Dummy/Display ones feed the UI animation and
 * are moved separately by their own setters or by SyncDummyLevel. Gaining experience calls
 * AddLevel, which grants that level's rewards, unlocks shop items, notifications and season
 * decorations, and reports to analytics and the server. Most static members dereference sInstance
 * without a null check, so Awake must have run before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerController : MonoBehaviour
{
    public const int FACILITIES = 40; // 施設の数（＝起動できる施設の最大数）

    /// <summary>
    /// Length of the array that SetEventFacilityCount builds; EVENT_FACILITY_ID values cast to int
    /// index into it, so every id must stay below this count.
    /// </summary>
    public const int EVENT_FACILITYS = 2;

    public const int UNLOCK_MOVE_MODE_LEVEL = 9;   // 配置移動モードがアンロックされるレベル

    public const int UNLOCK_NOTIFY_LEVEL = 11;  // リモート通知がアンロックされるレベル

    public static PlayerController sInstance;       // instance

    public ItemListParam m_ItemList;    // アイテムリスト
    public LevelController m_LvController;    // レベル情報

    /// <summary>
    /// Static, so it is shared by all instances; SetUserId writes it only while it is still zero or
    /// negative, so the first positive id sticks.
    /// </summary>
    public static int m_UserId;     // ユーザーID

    public int m_Level;     // レベル
    /// <summary>
    /// Display copy of m_Level; AddDummyLevel steps it one at a time for the level-up animation,
    /// while SetLevel and SyncDummyLevel copy the real level into it.
    /// </summary>
    public int m_DummyLevel;     // 演出レベル
    public long m_Money;   // お金
    public long m_DummyMoney; //　演出マネー
    /// <summary>
    /// AddMoney passes this field as the running total to AddMoneyInternal, which adds the absolute
    /// value of every accepted change, whether gain or spend.
    /// </summary>
    public long m_AllUseMoney = 0;  // 　いままで使ったお金
    public long m_AllGetMoney = 0;  // 　いままでもらったお金
    public int m_AllCatCount = 0;   // 所持猫総数
    public int m_WorkingCatCount = 0; // 仕事に従事している猫総数
    /// <summary>
    /// GetFreeCatCount computes its result as all cats minus working cats and does not read this
    /// field.
    /// </summary>
    public int m_FreeCatCount = 0; // 空いている猫の数
    public int m_CatCoin = 0;   // ねこコイン数
    public int m_DisplayCatCoin = 0;  // 演出用ねこコイン数
    public int m_Ruby;      // ネコメダル数
    public int m_Experience;     // 経験値
    public int m_DummyExperience;     // 演出用経験値
    /// <summary>
    /// Written only by SetNextLevelExperience; GetNextLevelExperience reads the level table instead
    /// of this field.
    /// </summary>
    public int m_NextLevelExperience;     // 次のレベルまでに必要な経験値
    /// <summary>
    /// Indexed by the int value of ItemList; Awake sizes it to the item table, so any ItemList
    /// value must be a valid row of m_ItemList.Param.
    /// </summary>
    public int[] m_ItemCount;      // アイテムの所持数
    public int m_MaxBarnCount;     // 納屋限界ストック値
    public int m_MaxSiloCount;     // サイロ限界ストック値
    /// <summary>
    /// Set to true by AddDummyLevel whether or not the level-up dialog is opened there; read and
    /// cleared through GetLvUpFlag and SetLvUpFlag.
    /// </summary>
    public bool m_LvUpFlag = false;

    /// <summary>
    /// Indexed by facility id; SetFacilityCount pads it to FACILITIES entries, and
    /// GetFacilityReservableCount never reports less than 3 for an entry.
    /// </summary>
    public int[] m_FacilityCount;   // 施設　ストック残り
    /// <summary>
    /// Rebuilt from scratch by SetEventFacilityCount with EVENT_FACILITYS entries, each indexed by
    /// an EVENT_FACILITY_ID.
    /// </summary>
    public int[] m_EventFacilityCount;

    /// <summary>
    /// Returned by LoodFinishing; no method in this class writes it.
    /// </summary>
    public bool m_LoodFinishingFlag;

    private bool m_HasPresent = false; // 納品台に置いたものがあるかどうか

    /// <summary>
    /// Holds the enum's default value until SetMapType is called; GetMaxWorker uses it as an index
    /// into m_maxWorkerTable.
    /// </summary>
    private MAP_TYPE m_curMap;

    public long m_SpecialOrderVisitDate;

    /// <summary>
    /// Maps an item to how many of it are registered; RemoveBoxItemList deletes the key once its
    /// count falls to zero, so a present key means at least one entry as long as only these methods
    /// change it.
    /// </summary>
    public Dictionary<ItemList, int> m_BoxItemList2 = new Dictionary<ItemList, int>();  // らくがき帳登録リスト

    /// <summary>
    /// A list, so the same id can appear more than once; AddPresentId adds only non-negative ids.
    /// </summary>
    public List<long> m_AcceptedPresentIds;  // 受け取ったプレゼントId

    public int m_LatestNewsId;  // 受け取った最新ニュース

    /// <summary>
    /// A set, so unlocking an item that is already unlocked leaves it unchanged;
    /// AddShopLineItemList reports whether the item was new.
    /// </summary>
    public HashSet<ItemList> m_UnlockedShopItemList = new HashSet<ItemList>();  // ショップのアイテムリスト

    public HashSet<ItemList> m_NewShopItemList = new HashSet<ItemList>();    // NEW表示のあるshopのアイテムリスト

    /// <summary>
    /// Coordinates of rotated objects; GetTurnObjectMapId and SetTurnObjectCoord read and replace
    /// this set, while the tile set below is reached through GetTurnTileCoord and SetTurnTileCoord.
    /// </summary>
    public HashSet<Vector2Int> m_TurnObjectCoord = new HashSet<Vector2Int>();    // 回転したり
    public HashSet<Vector2Int> m_TurnTileMapId = new HashSet<Vector2Int>();    // 回転したり

    public FriendListInfoModel m_MyIslandInfo;

    /// <summary>
    /// One entry per MAP_TYPE, indexed by the enum's int value, so the order must match the enum;
    /// both maps currently allow FACILITIES workers.
    /// </summary>
    private int[] m_maxWorkerTable = new int[] { FACILITIES, FACILITIES };
    public int GetMaxWorker()
    {
        return GetMaxWorker(m_curMap);
    }
    /// <summary>
    /// Casts the map type straight to an index, so only the first two MAP_TYPE values are accepted
    /// by the two-entry table.
    /// </summary>
    public int GetMaxWorker(MAP_TYPE _type)
    {
        return m_maxWorkerTable[(int)_type];
    }

    public delegate void AddItemHandler(ItemList item, int cnt);
    #region EVENT

    /// <summary>
    /// The backing event is static while the accessor is on the instance, so handlers subscribed
    /// through any instance are shared and stay subscribed after that instance is replaced.
    /// </summary>
    private static event AddItemHandler m_onAddItem;
    public event AddItemHandler OnAddItem
    {
        add
        {
            // Removing before adding means subscribing the same handler twice still leaves a
            // single subscription, so AddItemCount calls it once per addition.
            m_onAddItem -= value;
            m_onAddItem += value;
        }

        remove { m_onAddItem -= value; }
    }
    #endregion

    #region Getter・Setter
    /// <summary>
    /// Returns whatever Awake last stored; it is null until some instance has woken up.
    /// </summary>
    public static PlayerController I
    {
        get { return sInstance; }
    }
    public bool HasPresent
    {
        get { return m_HasPresent; }
        set { m_HasPresent = value; }
    }
    public MAP_TYPE GetMapType()
    {
        return m_curMap;
    }
    public bool IsFirstMap()
    {
        return GetMapType() == MAP_TYPE.FIRST_MAP;
    }
    public bool IsSecondMap()
    {
        return GetMapType() == MAP_TYPE.SECOND_MAP;
    }
    /// <summary>
    /// Decided only from save data: the second island counts as opened once its saved data block
    /// exists.
    /// </summary>
    public bool IsSecondMapOpened()
    {
        return SaveDataManager.GetSaveData().m_secondIslandData != null;
    }
    #endregion

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // Every static accessor below works through this reference, which is why they can only be
        // used after Awake.
        sInstance = this;
        // アイテムの数と同じ配列にする
        m_ItemCount = new int[m_ItemList.Param.Length];
    }

    /// <summary>
    /// 初期化終了のフラグを取得
    /// </summary>
    public static bool LoodFinishing()
    {
        // No null check, unlike GetLevel, so calling this before Awake throws.
        return sInstance.m_LoodFinishingFlag;
    }

    /// <summary>
    /// ユーザーIDを設定
    /// </summary>
	public static void SetUserId(int id)
    {
        Debug.Log("id:"+id);
        // Only the first positive id is kept; later calls are logged but do not overwrite it.
        if (m_UserId <= 0)
        {
            m_UserId = id;
        }
    }

    /// <summary>
    /// ユーザーIDを取得
    /// </summary>
    public static int GetUserId()
    {
        return m_UserId;
    }

    /// <summary>
    /// レベルアップ
    /// </summary>
    public static void AddLevel()
    {
        // The level rises first so every step below, including the reward lookup in
        // AddLevelItemSet and the notification and season checks, works with the new level.
        sInstance.m_Level++;
        // ページビュートラッキング GoogleAnalytics計測
        Native.TrackPageView("/Level/" + sInstance.m_Level);

        // Experience restarts at zero for the new level; AddExperience then re-adds any surplus
        // after this call returns.
        SetExperience(0);

        // ショップ商品追加
        AddLevelItemSet();

        // イベントの時限解放処理
        EventController.sInstance.UpdateEventUI();

        // レベルによるシーズン解放処理追加
        if (sInstance.m_Level >= 10)
        {
            // Runs on every level-up from level 10 on; repeated calls only re-add items the
            // unlocked set already holds.
            sInstance.SeasenDecoAdd();
        }

        // プッシュ通知を設定する
        if (sInstance.m_Level == UNLOCK_NOTIFY_LEVEL)
        {
            // Equality, not at-least, so registration happens exactly once when level 11 is
            // reached through AddLevel; SetRemoteNotification checks the level again itself.
            SetRemoteNotification();
        }

        sInstance.AddRequiredFishingLvAndPlayerLvItems();

        UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);

        // レベルアップログ送信
        WebRequest.sInstance.sendUserLevelUpActionLog();

        // レベルアップ後のデイリーミッションを再取得
        Bits facility = FacilityUtil.CountFacilityBits();
        // Daily missions are fetched again with the current facility bits so that missions for the
        // new level can be returned; no callback is passed.
        WebRequest.sInstance.ReqGetMissions(facility, null);
    }
    public static void AddDummyLevel()
    {
        // Only the display copy moves here; the real level was already raised through AddLevel.
        sInstance.m_DummyLevel++;
        // The display experience bar restarts at zero for the next display level;
        // AddDummyExperience re-adds any surplus after this.
        SetDummyExperience(0);
        sInstance.m_LvUpFlag = true;


        // The dialog and jingle appear only when no touch is in progress, touch is enabled and no
        // other dialog is in front; otherwise only the flag above records the pending level-up.
        if (!TouchController.GetTouchingFlag()&&TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null)
        {
            UIController.OpenDialog("DialogLevelUp");
            var soundManager = SoundManager.GetInstance();
            soundManager.PlayJingle(SoundManager.JINGLE.LevelUp);
        }
        UIController.SetLevel();
    }
    public static int GetDummyLevel()
    {
        return sInstance.m_DummyLevel;
    }
    public static int GetLevel()
    {
        // レベルを求めるのは初期化処理が終わってから
        if (sInstance == null)
        {
            // Before Awake there is no instance, so level 1 is reported; callers such as
            // IsMoveModeActived and CanRemoteNotify then treat the player as not yet unlocked.
            return 1;
        }
        // 演出レベルは演出値に出てるからフェードが終わるまで変わらない
        return sInstance.m_Level;
    }
    /// <summary>
    /// 演出用レベルの同期
    /// </summary>
    public static void SyncDummyLevel()
    {
        // Used to make the display level catch up when the animated steps are not played.
        sInstance.m_DummyLevel = sInstance.m_Level;
    }
    /// <summary>
    /// レベルを設定
    /// </summary>
    public static void SetLevel(int lv)
    {
        // Sets the real and display levels together, so no level-up animation is pending
        // afterwards.
        sInstance.m_Level = lv;
        sInstance.m_DummyLevel = lv;
        UIController.SetLevel();
    }
    /// <summary>
    /// マップのタイプを保存
    /// </summary>
    public static void SetMapType(MAP_TYPE _type)
    {
        sInstance.m_curMap = _type;
    }

    /// <summary>
    /// お金を加算.実際の増減関数
    /// </summary>
    public static bool AddMoneyInternal(long addMoney, ref long money, ref long allGetMoney,string tag)
    {
        // A change that would leave the balance negative is refused before anything is logged or
        // changed; for example a balance of 300 with addMoney -500 returns false and leaves both
        // totals as they were.
        if ((money + addMoney) < 0)
        {
            return false;
        }

        // Logged before the balance changes, so the balance written into the log is the amount
        // held before this spend.
        _LogMoney(addMoney,tag);

        // Gains and spends both add their absolute value to the running total, so a spend of -200
        // and a gain of +200 each raise it by 200.
        money += addMoney;
        if (addMoney > 0)
        {
            allGetMoney += addMoney;
        }
        else
        {
            allGetMoney += Util.Abs(addMoney);
        }
        if (addMoney > 0)
        {
            // Achievements and missions are counted only for gains; both controllers may be absent
            // and are then skipped.
            if (AchievementController.sInstance != null)
            {
                // 実績用データのコイン獲得数をカウントアップ
                AchievementController.sInstance.CountUp("TOTAL_GET_COIN", (int)addMoney);
                // 実績用データのコイン残高を更新
                AchievementController.sInstance.Overwrite("TOTAL_COIN", (int)money);
            }
            // ミッション進捗チェック
            if (MissionController.I != null)
            {
                MissionController.I.AddCount(MissionType.COIN, (int)addMoney);
            }
        }
        return true;
    }

    public static bool CheckCoin(int addMoney)
    {
        if (sInstance == null)
        {
            return false;
        }
        // A positive or zero amount always passes; a negative one passes only when the balance
        // covers it, e.g. balance 100 with -100 passes and with -101 fails.
        if (addMoney < 0 && sInstance.m_Money < -addMoney)
        {
            return false;
        }
        return true;
    }

    public static bool CheckCatCoin(int addCatCoin)
    {
        if(sInstance == null ){
            return false;
        }
        if( addCatCoin < 0 &&sInstance.m_CatCoin < -addCatCoin){
            return false;
        }
        return true;
    }

    /// <summary>
    /// お金を加算
    /// </summary>
    public static bool AddMoney(long addMoney, bool sound = false, string tag = "unknown")
    {
        // 減らすときだけフラグを経て自動セーブを実行
        if (addMoney < 0)
        {
            // The save is requested before the change is attempted, so it is scheduled even when
            // the deduction is then refused.
            AutoSave.SaveWhenNextFrame();
        }

        if (!FriendIslandController.In())
        {
            // On the player's own island the change goes to m_Money with m_AllUseMoney as the
            // running total; on a friend's island it is routed to FriendIslandController instead.
            return AddMoneyInternal(addMoney, ref sInstance.m_Money, ref sInstance.m_AllUseMoney,tag);
        }
        return FriendIslandController.AddMoneyToMyIsland(addMoney);
    }

    // 高額の支出を日時付きでログに記録する
    private static void _LogMoney(long money,string tag)
    {
        // Only spends of one million or more are recorded, and never while on a friend's island;
        // gains and smaller spends return here.
        if(money > -1000000 || FriendIslandController.In()){
            return;
        }
        var s = SaveDataManager.GetSaveData();
        if(s == null || s.m_commonData == null){
            return;
        }
        var l = s.m_commonData.useMoneyLog;
        if(l == null){
            return;
        }
        // Trims from the oldest end until fewer than 15 remain, so after the insert below the log
        // holds at most 15 entries, newest first.
        while(l.logs.Count >= 15){
            l.logs.RemoveAt(l.logs.Count-1);
        }
        // Entry format is time/spend in units of 10000/balance/tag; a spend of 2,500,000 is
        // written as 250 in the second field.
        var content = System.DateTime.Now.ToString("MMddHHmm") + "/" + (-money/10000)+"/" +sInstance.m_Money + "/" + tag;
        l.logs.Insert(0,content);
    }

    /// <summary>
    /// ダミー用のお金を加算
    /// ボーロ回収用。演出で、本体がすぐ増えるように
    /// </summary>
    public static void AddDummyMoney(long addMoney, bool sound = true)
    {
        sInstance.m_DummyMoney += addMoney;
        UIController.SetMoney(sound);
    }

    /// <summary>
    /// 指定量のコインを所持しているか
    /// </summary>
    public static bool HasMoney(int price)
    {
        // The price is added, so a cost is passed as a negative number: money 500 with price -500
        // gives true, with -501 gives false.
        return 0 <= sInstance.m_Money + price;
    }

    /// <summary>
    /// お金を取得
    /// </summary>
    public static long GetMoney()
    {
        // On a friend's island the player's own money is fetched through FriendIslandController
        // rather than from m_Money.
        return FriendIslandController.In() ? FriendIslandController.GetMoneyFromMyIsland() : sInstance.m_Money;
    }
    /// <summary>
    /// 演出用のマネーを取得
    /// </summary>
    public static long GetDummyMoney()
    {
        return sInstance.m_DummyMoney;
    }
    /// <summary>
    /// お金を設定
    /// </summary>
    public static void SetMoney(long money)
    {
        sInstance.m_Money = money;
        UIController.SetMoney(false);
    }
    /// <summary>
    /// ダミーのお金を設定
    /// （ボーロ演出用）
    /// </summary>
    public static void SetDummyMoney(long money, bool sound = true)
    {
        sInstance.m_DummyMoney = money;
        UIController.SetMoney(sound);
    }
    /// <summary>
    /// いままでに使ったお金を取得
    /// </summary>
    public static long GetAllUseMoney()
    {
        return sInstance.m_AllUseMoney;
    }
    /// <summary>
    /// いままで使ったお金
    /// </summary>
    /// <param name="count"></param>
    public static void SetAllUseMoney(long count)
    {
        sInstance.m_AllUseMoney = count;
    }
    /// <summary>
    /// いままでにもらったお金を取得
    /// </summary>
    public static long GetAllGetMoney()
    {
        return sInstance.m_AllGetMoney;
    }
    /// <summary>
    /// いままでもらったお金をセット
    /// </summary>
    public static void SetAllGetMoney(long count)
    {
        sInstance.m_AllGetMoney = count;
    }
    /// <summary>
    /// ねこコインの取得
    /// </summary>
    public static int GetCatCoin()
    {
        return sInstance.m_CatCoin;
    }

    /// <summary>
    /// ねこコインを設定
    /// </summary>
    public static void SetCatCoin(int cnt)
    {
        sInstance.m_CatCoin = cnt;
        // The same value is mirrored into the item counts under CATCOIN so item-based lookups and
        // shutter displays see the cat coin balance too.
        SetItemCount(ItemList.CATCOIN, sInstance.m_CatCoin);
    }

    /// <summary>
    /// ねこコインを加算.トランザクション禁止！
    /// </summary>
    public static int AddCatCoin(int cnt, string type)
    {
        if (cnt < 0)
        {
            // A negative amount is turned into a subtraction, so the shortage check and the use
            // log in SubCatCoin apply to it as well.
            return SubCatCoin(cnt * -1, type);
        }

        WebRequest.sInstance.sendGetCatCoinActionLog(cnt, type);
        SetCatCoin(sInstance.m_CatCoin + cnt);
        return sInstance.m_CatCoin;
    }
    /// <summary>
    /// ねこコインを減算.トランザクション禁止！
    /// </summary>
    public static int SubCatCoin(int cnt, string type)
    {
        if (sInstance.m_CatCoin < cnt)
        {
            //足りないのでエラー表示と、整合性を取る
            Debug.LogError("Shortage CatCoin!!!");
            // On shortage nothing changes and no log is sent; the return value is the would-be
            // negative balance, e.g. 3 held and 5 requested gives -2.
            return sInstance.m_CatCoin - cnt;
        }
        WebRequest.sInstance.sendUseCatCoinActionLog(cnt, type);

        SetCatCoin(sInstance.m_CatCoin - cnt);
        return sInstance.m_CatCoin;
    }

    /// <summary>
    /// 演出ねこコインの取得
    /// </summary>
    public static int GetDisplayCatCoin()
    {
        return sInstance.m_DisplayCatCoin;
    }

    /// <summary>
    /// 演出ねこコインを設定
    /// </summary>
    public static void SetDisplayCatCoin(int cnt, bool isSoundEnable)
    {
        sInstance.m_DisplayCatCoin = cnt;
        UIController.SetCatCoin(isSoundEnable);
    }
    
    /// <summary>
    /// 演出ねこコインを増加
    /// </summary>
    public static void AddDisplayCatCoin(int cnt, bool isSoundEnable)
    {
        sInstance.m_DisplayCatCoin += cnt;
        UIController.SetCatCoin(isSoundEnable);
    }

    /// <summary>
    /// 所持総猫数を増加
    /// </summary>
    public static void AddAllCatCount(int addAllCatCount)
    {
        sInstance.m_AllCatCount += addAllCatCount;
        UIController.SetCatCount();
        // The achievement receives the new total rather than the increment, and the static
        // missions are refreshed because they can depend on that total.
        AchievementController.sInstance.Overwrite("TOTAL_WORK_NYANKO", sInstance.m_AllCatCount);

        MissionController.I.UpdateStaticMissionState();
    }

    /// <summary>
    /// 稼働猫数を増加
    /// </summary>
    public static void AddWorkingCatCount(int addWorkingCatCount)
    {
        sInstance.m_WorkingCatCount += addWorkingCatCount;
        UIController.SetCatCount();
    }

    /// <summary>
    /// 所持総猫数を取得
    /// </summary>
    public static int GetAllCatCount()
    {
        return sInstance.m_AllCatCount;
    }

    /// <summary>
    /// 所持総猫数を取得（もう一方のマップにいる猫を含む数）
    /// </summary>
    /// <returns></returns>
    public static int GetTotalCatCount()
    {
        // 現在のマップにいる猫の数
        int count = GetAllCatCount() - CatController.sInstance.GetMovingCatCount();

        // The count above is the current map's cats minus those GetMovingCatCount reports; the
        // saved total of the other island is then added from save data.
        SaveDataModel_2 data = SaveDataManager.GetSaveData();

        // もう一方のマップにいる猫の数を加算
        if (I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            // 現在が二の島で、もう一方が一の島
            count += data.m_firstIslandData.nyanko.total;
        }
        else
        {
            // 現在が一の島で、もう一方が二の島（二の島アンロック済みの場合）
            if (data.m_secondIslandData != null)
            {
                // On the first island the second island's cats are added only after that island
                // exists in save data; on the second island the first island's data is read
                // without a check.
                count += data.m_secondIslandData.nyanko.total;
            }
        }

        return count;
    }

    /// <summary>
    /// 所持総猫数を設定
    /// </summary>
    public static void SetAllCatCount(int count)
    {
        sInstance.m_AllCatCount = count;
        UIController.SetCatCount();
    }

    /// <summary>
    /// 該当猫数を取得
    /// </summary>
    public static int GetWarkingCatCount()
    {
        return sInstance.m_WorkingCatCount;
    }

    /// <summary>
    /// 空いている猫の数を取得
    /// </summary>
    public static int GetFreeCatCount()
    {
        // Derived on every call from the two counters instead of stored, e.g. 12 cats with 9
        // working gives 3.
        int freeCatCount = GetAllCatCount() - GetWarkingCatCount();
        return freeCatCount;
    }

    /// <summary>
    /// ネコメダル枚数を更新
    /// </summary>
    public static bool UpdateRuby(int count, bool sound = true)
    {
        // Negative counts are rejected and the stored value kept, but the UI is refreshed either
        // way and false is returned.
        if (count >= 0)
        {
            sInstance.m_Ruby = count;
            UIController.SetRuby(sound);
            return true;
        }
        UIController.SetRuby(sound);
        return false;
    }

    /// <summary>
    /// 枚数を取得
    /// </summary>
    public static int GetRuby()
    {
        return sInstance.m_Ruby;
    }

    /// <summary>
    /// 経験値を加算
    /// </summary>
    public static void AddExperience(int addExperience)
    {
        // The threshold is the experience needed at the current level; any surplus is carried over
        // by recursion, so one large gain can raise several levels.
        sInstance.m_Experience += addExperience;
        if (GetExperience() >= GetNextLevelExperience())
        {
            // レベルアップ
            int res = GetExperience() - GetNextLevelExperience();
            AddLevel();
            // Example: 80 of 100 plus 50 gives 130, so res is 30; AddLevel resets experience to 0,
            // and this call adds 30 against the next level's threshold.
            AddExperience(res);
        }
    }

    /// <summary>
    /// ダミーの経験値を加算
    /// </summary>
    public static void AddDummyExperience(int addExperience)
    {
        // Mirrors AddExperience on the display values, using the display level's threshold, so the
        // animated bar can pass several levels one step at a time.
        sInstance.m_DummyExperience += addExperience;
        if (GetDummyExperience() >= GetDummyNextLevelExperience())
        {
            // レベルアップ
            int res = GetDummyExperience() - GetDummyNextLevelExperience();
            AddDummyLevel();
            AddDummyExperience(res);
        }
        // The UI refresh and the sound run on every call, including each recursive call made after
        // a display level-up.
        UIController.UpdateDisplayExp();

        SoundManager.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
    }

    /// <summary>
    /// 経験値を取得
    /// </summary>
    public static int GetExperience()
    {
        return sInstance.m_Experience;
    }

    /// <summary>
    /// 演出用経験値を取得
    /// </summary>
    public static int GetDummyExperience()
    {
        return sInstance.m_DummyExperience;
    }

    /// <summary>
    /// 経験値を設定
    /// </summary>
    public static void SetExperience(int exp)
    {
        sInstance.m_Experience = exp;
    }
    /// <summary>
    /// 演出用の経験値を設定
    /// </summary>
    public static void SetDummyExperience(int exp)
    {
        sInstance.m_DummyExperience = exp;
        UIController.UpdateDisplayExp();
    }

    /// <summary>
    /// 次のレベルに必要な経験値を取得
    /// </summary>
    public static int GetNextLevelExperience()
    {
        // Indexes the level table by level number, so the table needs a row for every reachable
        // level, and the row holds the experience needed to leave that level.
        int exp = sInstance.m_LvController.Param[GetLevel()].Experience;
        return exp;
    }

    /// <summary>
    /// 演出レベルの次のレベルに必要な経験値を取得
    /// </summary>
    public static int GetDummyNextLevelExperience()
    {
        int exp = sInstance.m_LvController.Param[GetDummyLevel()].Experience;
        return exp;
    }

    /// <summary>
    /// 次のレベルに必要な経験値を設定
    /// </summary>
    public static void SetNextLevelExperience(int exp)
    {
        sInstance.m_NextLevelExperience = exp;
        UIController.UpdateDisplayExp();
    }

    /// <summary>
    /// アイテムの所持数を設定
    /// </summary>
    public static void SetItemCount(ItemList itemID, int cnt)
    {
        if (itemID == ItemList.NONE)
        {
            return;
        }
        // Apart from NONE there is no range check, unlike GetItemCount, so an out-of-range item
        // throws here.
        sInstance.m_ItemCount[(int)itemID] = cnt;
        ShutterNormalManager.UpdateShutterItem(itemID, cnt);
    }

    /// <summary>
    /// アイテムの所持数を加算
    /// </summary>
    public static bool AddItemCount(ItemList addItemKind, int addItemCount)
    {
        if (addItemKind == ItemList.NONE)
        {
            return false;
        }

        //達成処理に使うじゃないか！
        TutorialController.OnGetItem(addItemKind, addItemCount);

        // 実績関係
        if (addItemCount > 0)
        {
            // Achievements and missions count the full requested amount, before any puzzle-piece
            // cap below reduces it.
            AchievementController.sInstance.CountUpItem(addItemKind, addItemCount);

            // ミッション進捗チェック
            if (MissionController.I != null)
            {
                MissionController.I.AddCountFilter(MissionType.ITEM, addItemKind, addItemCount);
            }
        }

        // Only puzzle pieces are capped; items with no parameter entry or another shop type are
        // added in full.
        ItemListParam.InnerClass param = GameController.GetItemParam(addItemKind);

        if (param != null)
        {
            if (param.ShopType == ShopType.PUZZLE_PIECE)
            {
                // The cap is the sum of divCnt over every puzzle that uses this piece, so a piece
                // shared by two puzzles of 4 and 5 divisions caps at 9.
                int maxcount = 0;
                PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
                foreach (PuzzleParam.Param v in puzzleParam.Params)
                {
                    if (v.pieceID == addItemKind)
                    {
                        maxcount += v.divCnt;
                    }
                }

                // Example: cap 9, holding 7, adding 5: room is 2, so 3 go to PUZZLE_EXCHANGE_PIECE
                // and 2 to this piece; already holding 10 gives room 0 and all 5 are exchanged.
                if ((sInstance.m_ItemCount[(int)addItemKind] + addItemCount) > maxcount)
                {
                    int overcount = Mathf.Max(0, maxcount - sInstance.m_ItemCount[(int)addItemKind]);
                    // The recursive call runs the full path for the exchange piece, including its
                    // own tutorial, achievement, mission and event callbacks.
                    AddItemCount(ItemList.PUZZLE_EXCHANGE_PIECE, addItemCount - overcount);
                    // Only the remaining room is added below; a full stock drops the addition to 0.
                    addItemCount = overcount;
                }

            }
        }

        // Negative counts are also applied here, so this method both adds and removes stock.
        sInstance.m_ItemCount[(int)addItemKind] += addItemCount;

        ShutterNormalManager.UpdateShutterItem(addItemKind, sInstance.m_ItemCount[(int)addItemKind]);

        // Handlers receive the amount actually added to this item after any cap, not the requested
        // amount.
        if (m_onAddItem != null) {
            m_onAddItem(addItemKind, addItemCount);
        }
        return true;
    }

    /// <summary>
    /// アイテムの所持数を取得
    /// </summary>
    public static int GetItemCount(ItemList ItemKind)
    {
        int itemkind = (int)ItemKind;
        // Out-of-range values, including negative ones, read as 0 instead of throwing.
        if (itemkind < 0 || sInstance.m_ItemCount.Length <= itemkind)
        {
            return 0;
        }
        return sInstance.m_ItemCount[itemkind];
    }

    /// <summary>
    /// アイテムが指定した個数以上か
    /// </summary>
    public static bool IsItemSufficient(ItemList item, int count)
    {
        var index = (int)item;
        if (index < 0 || sInstance.m_ItemCount.Length <= index)
        {
            return false;
        }
        return count <= sInstance.m_ItemCount[index];
    }

    /// <summary>
    /// アイテムが指定した個数以上か
    /// </summary>
    public static bool IsItemSufficient(Dictionary<ItemList, int> targets)
    {
        // Every requirement must be met; an empty dictionary returns true, and the first shortfall
        // stops the check.
        foreach (var kvp in targets)
        {
            if (!IsItemSufficient(kvp.Key,kvp.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// アイテム配列からまとめて設定
    /// </summary>
    public static void SetItemCount(int[] itemlist)
    {
        // Copies only as many entries as both arrays hold: a shorter input leaves the remaining
        // counts unchanged, and a longer one has its extra entries ignored.
        Array.Copy(itemlist, sInstance.m_ItemCount, Mathf.Min(itemlist.Length, sInstance.m_ItemCount.Length));
    }

    /// <summary>
    /// 納屋限界ストック完成回数を加算
    /// </summary>
    public static void AddMaxBarnCount(int addCount)
    {
        sInstance.m_MaxBarnCount += addCount;
    }

    /// <summary>
    /// 納屋限界ストック完成回数を加算
    /// </summary>
    public static int GetMaxBarnCount()
    {
        return sInstance.m_MaxBarnCount;
    }

    /// <summary>
    /// サイロ限界ストック値を加算
    /// </summary>
    public static void AddMaxSiloCount(int addCount)
    {
        sInstance.m_MaxSiloCount += addCount;
    }
    public static int GetMaxSiloCount()
    {
        return sInstance.m_MaxSiloCount;
    }
    public static void SetLvUpFlag(bool flag)
    {
        sInstance.m_LvUpFlag = flag;
    }
    public static bool GetLvUpFlag()
    {
        return sInstance.m_LvUpFlag;
    }

    /// <summary>
    /// 施設の起動回数を取得する。
    /// </summary>
    /// <param name="facilityId">施設のID</param>
    /// <returns>施設の起動回数</returns>
    public static int GetFacilityReservableCount(int facilityId)
    {
        // Never reports less than 3: a stored 1 gives 3 and a stored 5 gives 5.
        return Mathf.Max(sInstance.m_FacilityCount[facilityId], 3);
    }

    /// <summary>
    /// イベント施設の起動回数を取得する。
    /// </summary>
    /// <param name="eventFacilityId">施設のID</param>
    /// <returns>施設の起動回数</returns>
    public static int GetEventFacilityReservableCount(EVENT_FACILITY_ID eventFacilityId)
    {
        // Same floor of 3 as the regular facilities, so an event facility stored as 0 is reported
        // as 3.
        return Mathf.Max(sInstance.m_EventFacilityCount[(int)eventFacilityId], 3);
    }

    /// <summary>
    /// 施設の起動回数をリストで設定する。
    /// </summary>
    /// <param name="list">施設の起動回数</param>
    public static void SetFacilityCount(int[] list)
    {
        // A list already of FACILITIES length or longer is stored as given, with no copy; a
        // shorter one is copied into a new array of FACILITIES entries.
        int[] tmp = list;
        if (list.Length < FACILITIES)
        {
            tmp = new int[FACILITIES];
            for (int i = 0; i < list.Length; i++)
            {
                tmp[i] = list[i];
            }

            // Example: a 35-entry list keeps its values at indices 0 to 34 and gets 3 at indices
            // 35 to 39.
            for (int i = list.Length; i < tmp.Length; i++)
            {
                //未設定は3を入れる
                tmp[i] = 3;
            }
        }

        sInstance.m_FacilityCount = tmp;
    }

    /// <summary>
    /// 施設の起動回数を加算する。
    /// </summary>
    /// <param name="facilityId">施設のID</param>
    public static void AddFacilityCount(int facilityId)
    {
        // No bounds check; the array must already have been set by SetFacilityCount.
        sInstance.m_FacilityCount[facilityId]++;
    }

    /// <summary>
    /// イベント施設の起動回数を初期化する。
    /// </summary>
    public static void SetEventFacilityCount()
    {
        // Replaces any earlier counts, so calling it resets the event facilities to their starting
        // values.
        int[] tmp = new int[EVENT_FACILITYS];
        // Only LAWSONSHOP starts at 3; the other event facility starts at 0, which the getter
        // still reports as 3.
        tmp[(int)EVENT_FACILITY_ID.LAWSONSHOP] = 3;

        sInstance.m_EventFacilityCount = tmp;
    }

    /// <summary>
    /// イベント施設の起動回数を加算する。
    /// </summary>
    /// <param name="eventFacilityId">施設のID</param>
    public static void AddEventFacilityCount(EVENT_FACILITY_ID eventFacilityId)
    {
        sInstance.m_EventFacilityCount[(int)eventFacilityId]++;
    }

    /// <summary>
    /// 特別オーダーの受けた時刻をセットする
    /// </summary>
    /// <param name="date">受けた時刻</param>
    public static void SetSpecialOrderVisitDate(long date)
    {
        sInstance.m_SpecialOrderVisitDate = date;
    }

    /// <summary>
    /// 特別オーダーの受けた時刻を返す
    /// </summary>
    /// <returns>受けた時刻</returns>
    public static long GetSpecialOrderVisitDate()
    {
        return sInstance.m_SpecialOrderVisitDate;
    }

    public static void AddBoxItemList(ItemList item, int n = 1)
    {
        // Adds n to an existing count or creates the entry with n, so registering an item twice
        // with the default gives a count of 2.
        Dictionary<ItemList, int> list = sInstance.m_BoxItemList2;
        int count;
        if (list.TryGetValue(item, out count))
        {
            // Key が存在する場合
            list[item] = count + n;
        }
        else
        {
            // Key が存在しない場合
            list.Add(item, n);
        }
    }

    public static void RemoveBoxItemList(ItemList item)
    {
        // Decrements by one per call and removes the key when the count reaches zero; an item not
        // in the box is ignored.
        Dictionary<ItemList, int> list = sInstance.m_BoxItemList2;
        int count;
        if (list.TryGetValue(item, out count))
        {
            // Key が存在する場合
            count -= 1;
            if (count <= 0)
            {
                list.Remove(item);
            }
            else
            {
                list[item] = count;
            }
        }
    }

    public static bool InBox(ItemList item)
    {
        // True as long as the item still has an entry, i.e. it was registered more times than
        // removed through these methods.
        return sInstance.m_BoxItemList2.ContainsKey(item);
    }

    public static int GetCountInBox(ItemList item)
    {
        int count;
        if (sInstance.m_BoxItemList2.TryGetValue(item, out count))
        {
            // Key が存在する場合
            return count;
        }
        return 0;
    }

    public static Dictionary<ItemList, int> GetBox()
    {
        // Returns the live dictionary, so changes made by the caller alter the stored box
        // directly.
        return sInstance.m_BoxItemList2;
    }

    /// <summary>
    /// NEW表示されるショップアイテムリストを設定
    /// </summary>
    public static void SetNewShopItemList(HashSet<ItemList> list)
    {
        // Replaces the set reference rather than merging, so entries held before are dropped and
        // later changes to the passed set show up here.
        sInstance.m_NewShopItemList = list;
    }

    /// <summary>
    /// NEW表示されるショップアイテムリストを取得
    /// </summary>
    public static HashSet<ItemList> GetNewShopItemList()
    {
        return sInstance.m_NewShopItemList;
    }

    /// <summary>
    /// NEW表示されるショップのアイテムを追加
    /// </summary>
    /// <param name="item"></param>
    public static void AddNewShopItemList(ItemList item)
    {
        sInstance.m_NewShopItemList.Add(item);
    }

    /// <summary>
    /// NEW表示されているアイテムを削除
    /// </summary>
    /// <param name="item"></param>
    public static void RemoveNewShopItemList(ItemList item)
    {
        // The Contains check only guards the removal; removing an absent item from a HashSet
        // changes nothing anyway.
        if (sInstance.m_NewShopItemList.Contains(item))
        {
            sInstance.m_NewShopItemList.Remove(item);
        }
    }

    /// <summary>
    /// 指定したアイテムがNEW表示されるリストの中にあればTrue
    /// </summary>
    public static bool CheckNewShopItemList(ItemList item)
    {
        return sInstance.m_NewShopItemList.Contains(item);
    }

    /// <summary>
    /// アイテムをアンロックしているリストに追加
    /// </summary>
    /// <param name="item"></param>
    public static bool AddShopLineItemList(ItemList item)
    {
        // Returns true only when the item was not already unlocked.
        return sInstance.m_UnlockedShopItemList.Add(item);
    }

    /// <summary>
    /// アイテムをアンロックしているリストから削除
    /// </summary>
    /// <param name="item"></param>
    public static void RemoveShopLineItemList(ItemList item)
    {
        if (sInstance.m_UnlockedShopItemList.Contains(item))
        {
            sInstance.m_UnlockedShopItemList.Remove(item);
        }
    }

    /// <summary>
    /// アンロック済みのアイテムのリストを返す
    /// </summary>
    public static HashSet<ItemList> GetUnlockedShopLineItemList()
    {
        return sInstance.m_UnlockedShopItemList;
    }

    /// <summary>
    /// アンロック済みのアイテムのリストをセットする
    /// </summary>
    /// <param name="list"></param>
    public static void SetUnlockedShopLineItemList(HashSet<ItemList> list)
    {
        // Replaces the whole unlocked set; the passed set is kept by reference.
        sInstance.m_UnlockedShopItemList = list;
    }

    /// <summary>
    /// 指定したアイテムがアンロックされているかのチェック
    /// </summary>
    public static bool CheckShopLineItem(ItemList item)
    {
        return sInstance.m_UnlockedShopItemList.Contains(item);
    }

    /// <summary>
    /// オブジェクトの回転情報を返す
    /// </summary>
    public static HashSet<Vector2Int> GetTurnObjectMapId()
    {
        return sInstance.m_TurnObjectCoord;
    }

    /// <summary>
    /// オブジェクトの回転情報を更新する
    /// </summary>
    public static void SetTurnObjectCoord(HashSet<Vector2Int> turnMapId)
    {
        sInstance.m_TurnObjectCoord = turnMapId;
    }

    /// <summary>
    /// オブジェクトの回転情報を返す
    /// </summary>
    public static HashSet<Vector2Int> GetTurnTileCoord()
    {
        return sInstance.m_TurnTileMapId;
    }

    /// <summary>
    /// タイルの回転情報を更新する
    /// </summary>
    public static void SetTurnTileCoord(HashSet<Vector2Int> turnMapId)
    {
        sInstance.m_TurnTileMapId = turnMapId;
    }

    /// <summary>
    /// 受けとったプレゼントIDを保存
    /// </summary>
    public static void AddPresentId(long id)
    {
        // Negative ids are ignored; duplicates are not checked, so the same id can be stored
        // twice.
        if (0 <= id)
        {
            sInstance.m_AcceptedPresentIds.Add(id);
        }
    }

    /// <summary>
    /// 受けとったプレゼントIDを削除
    /// </summary>
    public static void RemovePresentId(long id)
    {
        // Removes only the first occurrence when the id was stored more than once.
        if (sInstance.m_AcceptedPresentIds.Contains(id))
        {
            sInstance.m_AcceptedPresentIds.Remove(id);
        }
    }

    /// <summary>
    /// 受け取ったプレゼントIDをすべて返す
    /// </summary>
    public static List<long> GetPresentIds()
    {
        return sInstance.m_AcceptedPresentIds;
    }

    /// <summary>
    /// 最後に受け取ったニュースIDを保存
    /// </summary>
    public static void SetLatestNewsId(int id)
    {
        sInstance.m_LatestNewsId = id;
    }

    /// <summary>
    /// 最後に受け取ったニュースIDを取得
    /// </summary>
    public static int GetLatestNewsId()
    {
        return sInstance.m_LatestNewsId;
    }

    /// <summary>
    /// 保持している種の数を返す
    /// </summary>
    public static int GetSeedCount()
    {
        int count = 0;

        // Sums the stock of every seed type listed by FlowerBedSettingsUtil, so the result is the
        // total seed count across types.
        foreach (var seed in FlowerBedSettingsUtil.I.FlowerSeedList)
        {
            count += GetItemCount(seed);
        }

        return count;
    }

    /// <summary>
    /// 移動モードがアンロックされているかどうか
    /// </summary>
    /// <returns></returns>
    public static bool IsMoveModeActived()
    {
        return UNLOCK_MOVE_MODE_LEVEL <= GetLevel();
    }

    /// <summary>
    /// リモート通知登録
    /// レベルキャップを解除した時点で呼ばれる
    /// </summary>
    public static void SetRemoteNotification()
    {
        // The level check is repeated here so the method does nothing below level 11 even when
        // called from elsewhere.
        if(!CanRemoteNotify()){
            return;
        }

        NetworkNative.createRegistrationId();
    }

    /// <summary>
    /// リモート通知解放チェック
    /// </summary>
    public static bool CanRemoteNotify()
    {
        return UNLOCK_NOTIFY_LEVEL <= GetLevel();
    }

    /// <summary>
    /// レベルにちなんだアイテムを追加、解除
    /// </summary>
    public static void AddLevelItemSet()
    {
        // Reads the level table row for the current level, which AddLevel has already raised, so
        // the rewards are those of the level just reached.
        int lv = GetLevel();
        int coin = 0;
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemListParams = GameController.sInstance.m_ItemList;
        List<ItemList> unLockItems = new List<ItemList>();

        // Each of the six reward slots below follows the same steps; a slot is skipped when it is
        // empty or the function its item belongs to is still locked.
        if (levelController.Param[lv].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_0].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_0);
            // Items are granted to stock when the slot carries a positive count, except coins,
            // which are paid once through AddMoney after all slots.
            if (levelController.Param[lv].LevelUnLockItemCount_0 > 0 && levelController.Param[lv].LevelUnLockItem_0 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_0, levelController.Param[lv].LevelUnLockItemCount_0);
            }
            if (levelController.Param[lv].LevelUnLockItem_0 != ItemList.NONE)
            {
                // Shop types other than NONE and DEFAULT are unlocked with a NEW badge plus their
                // color variations; DEFAULT items are unlocked without a badge; shop type NONE
                // only receives the stock above.
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_0].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_0].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_0);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_0);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_0);
                }
                else if (levelController.Param[lv].LevelUnLockItem_0 == ItemList.COIN)
                {
                    // Assigned, not added, so when several slots grant coins the amount of the
                    // last coin slot is the one paid.
                    coin = levelController.Param[lv].LevelUnLockItemCount_0;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_0].ShopType == ShopType.DEFAULT)
                {
                    // DEFAULT items join the unlocked set without a NEW badge.
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_0);
                }
            }
        }
        // Same steps as the first slot for the second reward column.
        if (levelController.Param[lv].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_1].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_1);
            if (levelController.Param[lv].LevelUnLockItemCount_1 > 0 && levelController.Param[lv].LevelUnLockItem_1 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_1, levelController.Param[lv].LevelUnLockItemCount_1);
            }
            if (levelController.Param[lv].LevelUnLockItem_1 != ItemList.NONE)
            {
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_1].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_1].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_1);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_1);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_1);
                }
                else if (levelController.Param[lv].LevelUnLockItem_1 == ItemList.COIN)
                {
                    coin = levelController.Param[lv].LevelUnLockItemCount_1;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_1].ShopType == ShopType.DEFAULT)
                {
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_1);
                }
            }
        }
        // Same steps as the first slot for the third reward column.
        if (levelController.Param[lv].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_2].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_2);
            if (levelController.Param[lv].LevelUnLockItemCount_2 > 0 && levelController.Param[lv].LevelUnLockItem_2 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_2, levelController.Param[lv].LevelUnLockItemCount_2);
            }
            if (levelController.Param[lv].LevelUnLockItem_2 != ItemList.NONE)
            {
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_2].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_2].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_2);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_2);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_2);
                }
                else if (levelController.Param[lv].LevelUnLockItem_2 == ItemList.COIN)
                {
                    coin = levelController.Param[lv].LevelUnLockItemCount_2;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_2].ShopType == ShopType.DEFAULT)
                {
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_2);
                }
            }
        }
        // Same steps as the first slot for the fourth reward column, plus the special case for one
        // item below.
        if (levelController.Param[lv].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_3].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_3);
            if (levelController.Param[lv].LevelUnLockItemCount_3 > 0 && levelController.Param[lv].LevelUnLockItem_3 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_3, levelController.Param[lv].LevelUnLockItemCount_3);
            }
            if (levelController.Param[lv].LevelUnLockItem_3 != ItemList.NONE)
            {
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_3].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_3].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_3);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_3);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_3);

                    // This item is unlocked like the others but has its NEW badge taken off again
                    // right away.
                    if (levelController.Param[lv].LevelUnLockItem_3 == ItemList.CHICKENCOOP)
                    {
                        RemoveNewShopItemList(levelController.Param[lv].LevelUnLockItem_3);
                    }
                }
                else if (levelController.Param[lv].LevelUnLockItem_3 == ItemList.COIN)
                {
                    coin = levelController.Param[lv].LevelUnLockItemCount_3;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_3].ShopType == ShopType.DEFAULT)
                {
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_3);
                }
            }
        }
        // Same steps as the first slot for the fifth reward column.
        if (levelController.Param[lv].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_4].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_4);
            if (levelController.Param[lv].LevelUnLockItemCount_4 > 0 && levelController.Param[lv].LevelUnLockItem_4 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_4, levelController.Param[lv].LevelUnLockItemCount_4);
            }
            if (levelController.Param[lv].LevelUnLockItem_4 != ItemList.NONE)
            {
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_4].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_4].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_4);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_4);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_4);
                }
                else if (levelController.Param[lv].LevelUnLockItem_4 == ItemList.COIN)
                {
                    coin = levelController.Param[lv].LevelUnLockItemCount_4;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_4].ShopType == ShopType.DEFAULT)
                {
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_4);
                }
            }
        }
        // Same steps as the first slot for the sixth reward column.
        if (levelController.Param[lv].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_5].FunctionType))
        {
            unLockItems.Add(levelController.Param[lv].LevelUnLockItem_5);
            if (levelController.Param[lv].LevelUnLockItemCount_5 > 0 && levelController.Param[lv].LevelUnLockItem_5 != ItemList.COIN)
            {
                AddItemCount(levelController.Param[lv].LevelUnLockItem_5, levelController.Param[lv].LevelUnLockItemCount_5);
            }
            if (levelController.Param[lv].LevelUnLockItem_5 != ItemList.NONE)
            {
                if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_5].ShopType != ShopType.NONE && itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_5].ShopType != ShopType.DEFAULT)
                {
                    AddNewShopItemList(levelController.Param[lv].LevelUnLockItem_5);
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_5);
                    ColorVariationDecoAdd(levelController.Param[lv].LevelUnLockItem_5);
                }
                else if (levelController.Param[lv].LevelUnLockItem_5 == ItemList.COIN)
                {
                    coin = levelController.Param[lv].LevelUnLockItemCount_5;
                }
                else if (itemListParams.Param[(int)levelController.Param[lv].LevelUnLockItem_5].ShopType == ShopType.DEFAULT)
                {
                    AddShopLineItemList(levelController.Param[lv].LevelUnLockItem_5);
                }
            }
        }

        // Runs even when coin is 0; AddMoneyInternal then changes no value and skips the
        // achievement and mission counts.
        AddMoney(coin, false, "AddLevelItemSet");
        // The server log is sent only for a real coin reward.
        if (coin != 0)
        {
            WebRequest.sInstance.sendGetMoneyActionLog(coin, "LevelUp", "none");
        }

        // 斧・ツルハシのみレベル6で落札対象になる
        if (lv == 6)
        {
            // Triggered only on reaching exactly level 6.
            GameController.AXandPICKAXSell();
        }
    }

    /// <summary>
    /// 条件に合致するアイテムのカラーバリエ増加
    /// </summary>
    public static void ColorVariationDecoAdd(ItemList item)
    {
        List<ItemList> variationList = new List<ItemList>();
        ItemList CheckItem = item;

        // Only the listed base items have variations; any other item leaves the list empty and
        // nothing is added.
        switch (CheckItem)
        {
            case ItemList.FLOWERRED:
                {
                    variationList.Add(ItemList.FLOWERLIGHTBLUE);
                    variationList.Add(ItemList.FLOWERWHITE);
                    variationList.Add(ItemList.FLOWERPINK);
                    variationList.Add(ItemList.FLOWERYELLOW);
                    variationList.Add(ItemList.FLOWERPURPLE);
                }
                break;
            case ItemList.CHAIRBROWN:
                {
                    variationList.Add(ItemList.CHAIRWHITE);
                    variationList.Add(ItemList.CHAIRBLACK);
                    variationList.Add(ItemList.CHAIRRED);
                    variationList.Add(ItemList.CHAIRYELLOW);
                    variationList.Add(ItemList.CHAIRBLUE);
                }
                break;
            case ItemList.WOODFENCE:
                {
                    variationList.Add(ItemList.BLACKFENCE);
                    variationList.Add(ItemList.BROWNFENCE);
                    variationList.Add(ItemList.REDFENCE);
                    variationList.Add(ItemList.YELLOWFENCE);
                    variationList.Add(ItemList.BLUEFENCE);
                    variationList.Add(ItemList.PINKFENCE);
                    variationList.Add(ItemList.PURPLEFENCE);
                    variationList.Add(ItemList.DARKBLUEFENCE);
                    variationList.Add(ItemList.GREENFENCE);
                    variationList.Add(ItemList.ORANGEFENCE);
                }
                break;
            case ItemList.TULIP:
                {
                    variationList.Add(ItemList.TULIPWHITE);
                    variationList.Add(ItemList.TULIPYELLOW);
                }
                break;
            case ItemList.CATCUSHION:
                {
                    variationList.Add(ItemList.BLUECUSHION);
                    variationList.Add(ItemList.YELLOWCUSHION);
                }
                break;
            case ItemList.ROSERED:
                {
                    variationList.Add(ItemList.ROSE);
                    variationList.Add(ItemList.ROSEBLUE);
                }
                break;
            case ItemList.WHITEBENCH:
                {
                    variationList.Add(ItemList.BLACKBENCH);
                    variationList.Add(ItemList.BROWNBENCH);
                    variationList.Add(ItemList.REDBENCH);
                    variationList.Add(ItemList.YELLOWBENCH);
                    variationList.Add(ItemList.BLUEBENCH);
                }
                break;
            case ItemList.HYDRANGEA:
                {
                    variationList.Add(ItemList.HYDRANGEARED);
                }
                break;
        }

        // Variations are unlocked and also badged as NEW, matching how the base item itself is
        // treated by AddLevelItemSet.
        for (int i = 0; i < variationList.Count; i++)
        {
            AddNewShopItemList(variationList[i]);
            AddShopLineItemList(variationList[i]);
        }
    }

    /// <summary>
    /// レベル条件を満たしているカラーバリエリストを参照する場合に使う
    /// </summary>
    public static void ColorVariationDecoAddUpDate()
    {
        // Rebuilds the variation unlocks from whatever base items are already unlocked, so
        // variations follow their base item even when it was unlocked elsewhere.
        List<ItemList> variationList = new List<ItemList>();

        if (GetUnlockedShopLineItemList().Contains(ItemList.FLOWERRED))
        {
            variationList.Add(ItemList.FLOWERLIGHTBLUE);
            variationList.Add(ItemList.FLOWERWHITE);
            variationList.Add(ItemList.FLOWERPINK);
            variationList.Add(ItemList.FLOWERYELLOW);
            variationList.Add(ItemList.FLOWERPURPLE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.CHAIRBROWN))
        {
            variationList.Add(ItemList.CHAIRWHITE);
            variationList.Add(ItemList.CHAIRBLACK);
            variationList.Add(ItemList.CHAIRRED);
            variationList.Add(ItemList.CHAIRYELLOW);
            variationList.Add(ItemList.CHAIRBLUE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.WOODFENCE))
        {
            variationList.Add(ItemList.BLACKFENCE);
            variationList.Add(ItemList.BROWNFENCE);
            variationList.Add(ItemList.REDFENCE);
            variationList.Add(ItemList.YELLOWFENCE);
            variationList.Add(ItemList.BLUEFENCE);
            variationList.Add(ItemList.PINKFENCE);
            variationList.Add(ItemList.PURPLEFENCE);
            variationList.Add(ItemList.DARKBLUEFENCE);
            variationList.Add(ItemList.GREENFENCE);
            variationList.Add(ItemList.ORANGEFENCE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.TULIP))
        {
            variationList.Add(ItemList.TULIPWHITE);
            variationList.Add(ItemList.TULIPYELLOW);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.CATCUSHION))
        {
            variationList.Add(ItemList.BLUECUSHION);
            variationList.Add(ItemList.YELLOWCUSHION);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.ROSERED))
        {
            variationList.Add(ItemList.ROSE);
            variationList.Add(ItemList.ROSEBLUE);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.WHITEBENCH))
        {
            variationList.Add(ItemList.BLACKBENCH);
            variationList.Add(ItemList.BROWNBENCH);
            variationList.Add(ItemList.REDBENCH);
            variationList.Add(ItemList.YELLOWBENCH);
            variationList.Add(ItemList.BLUEBENCH);
        }
        if (GetUnlockedShopLineItemList().Contains(ItemList.HYDRANGEA))
        {
            variationList.Add(ItemList.HYDRANGEARED);
        }

        // Only the unlocked set is touched, with no NEW badge, so repeated calls change nothing
        // once the variations are present.
        for (int i = 0; i < variationList.Count; i++)
        {
            AddShopLineItemList(variationList[i]);
        }
    }

    /// <summary>
    /// シーズンのショップへ追加
    /// </summary>
    public void SeasenDecoAdd()
    {
        // Walks the whole item table once, unlocking by shop type and unlock level.
        for (int i = 0; i < m_ItemList.Param.Length; i++)
        {
            // Season and non-season items are unlocked regardless of level.
            if (m_ItemList.Param[i].ShopType == ShopType.SEASON || m_ItemList.Param[i].ShopType == ShopType.NONSEASON)
            {
                AddShopLineItemList(m_ItemList.Param[i].ObjectName);
            }
            // Decorations are unlocked once their unlock level is at or below the current level;
            // AddLevel calls this after raising the level, so the new level's decorations are
            // included.
            if (m_ItemList.Param[i].ShopType == ShopType.DECORATION && m_ItemList.Param[i].UnLockLevel <= GetLevel())
            {
                AddShopLineItemList(m_ItemList.Param[i].ObjectName);
            }
        }
    }

    /// <summary>
    /// 街づくりのレベルを超えて解禁するアイテムを追加する
    /// アイテムがアクティブであれば追加し，既にショップに含まれるアイテムは追加しない
    /// </summary>
    public void AddRequiredFishingLvAndPlayerLvItems(bool addNewShopItem = true)
    {
        // Only items returned by GetItemsRequiredFishingLv are considered, and of those only
        // buildings are added.
        foreach (var item in m_ItemList.GetItemsRequiredFishingLv())
        {
            // An item must pass its own level check and its function unlock, and must not already
            // be in the shop, so repeated calls add nothing twice.
            if (item.IsUnlockedLevel && FunctionController.I.IsFunctionUnlocked(item.FunctionType) && !CheckShopLineItem(item.ObjectName))
            {
                if (item.ShopType == ShopType.BUILDING)
                {
                    AddShopLineItemList(item.ObjectName);
                    // Passing false unlocks the building without a NEW badge; AddLevel uses the
                    // default true.
                    if(addNewShopItem){
                        AddNewShopItemList(item.ObjectName);
                    }
                }
            }
        }
    }
}
