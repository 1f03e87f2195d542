/*
 * Schedules the game's local push notifications from the timers of the current island.
 * AllLocalNotificationSend is the entry point. After the push-setting and friend-island checks it
 * resets m_TimeList, and the CreateNotification methods each scan one kind of object and append at
 * most one positive number of seconds: fields, animal pens, fruit trees, facility construction,
 * facility processing and the timers saved for the other map. The largest value in the list is
 * then registered as one notification with id 7. The no-access reminder is registered on its own,
 * also with id 7, and never enters the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan;

public class LocalNotificationManageer : MonoBehaviour {
    //通知を送る文字列
    private const string GAME_TITLE = "GAME_TITLE";
    private const string FARM_COMPLETE = "LOCALNOTIFICATION_FARM_COMPLETE";
    private const string PRODUCT_COMPLETE = "LOCALNOTIFICATION_PRODUCT_COMPLETE";
    private const string BUILDING_COMPLETE = "LOCALNOTIFICATION_BUILDING_COMPLETE";
    private const string FACILITY_COMPLETE = "LOCALNOTIFICATION_FACILITY_COMPLETE";
    private const string STAR_METEORITE = "LOCALNOTIFICATION_STAR_METEORITE";
    private const string NOACCESS = "LOCALNOTIFICATION_NOACCESS";
    private const string ALLCOMPLETE = "LOCALNOTIFICATION_ALL_COMPLETE";

    //通知を送る時間(秒)
    private int m_FieldTime;
    private int m_AnimalTime;
    private int m_BuildingTime;
    private int m_FacilityTime;
    private int m_StarMeteoriteTime;
    private int m_NoAccessTime;

    //通知を送る時間のリスト
    private List<int> m_TimeList = new List<int>();

    //未ログイン時プッシュ間隔日数
    private int NoAccessLocalNotificationDay = 3;

    /// <summary>
    /// 農場プッシュ通知
    /// </summary>
    void CreateNotificationFarm() {
        int min_time = 0;
        // Despite its name, min_time ends up as the largest positive remaining time over all
        // fields. Values of 0 or less count as nothing pending, so with remaining times 30, 0 and
        // 90 the result is 90.
        foreach (FieldManager f in GameController.sInstance.FieldBox) {
            if (f.GetRemainingTime() > 0)
            {
                if (min_time < f.GetRemainingTime())
                {
                    min_time = f.GetRemainingTime();
                }                
            }
        }

        // If the box is empty or nothing is pending, min_time stays 0 and nothing is added, so
        // this source drops out of the final maximum.
        if (min_time > 0)
        {
            m_TimeList.Add(min_time);
        }
    }

    /// <summary>
    /// 動物プッシュ通知
    /// </summary>
    void CreateNotificationAnimal() {
        //飼育場の中にある
        DomesticAnimalManager min_domesticAnimalManager = null;
        // Only the direct children of these four pen containers are scanned; the containers
        // themselves are not checked.
        Transform[] animalTransform = new Transform[] { GameController.sInstance.m_ChickenCoopBox.transform, 
                                                                                            GameController.sInstance.m_ApiaryBox.transform, 
                                                                                            GameController.sInstance.m_CowPastureBox.transform, 
                                                                                            GameController.sInstance.m_PigPenBox.transform };
        int min_time = 0;
        for (int i = 0; i < animalTransform.Length; ++i)
        {
            foreach (Transform animal in animalTransform[i])
            {
                // Children without a DomesticAnimalManager are skipped, so other objects placed in
                // a pen container do not affect the result.
                DomesticAnimalManager d = animal.GetComponent<DomesticAnimalManager>();
                if (d != null)
                {
                    if (d.GetRemainingTime() > 0)
                    {
                        if (min_time < d.GetRemainingTime())
                        {
                            min_time = d.GetRemainingTime();
                            // Remembers the pen holding the current largest time; it changes only
                            // when a strictly larger time is found, so the first pen wins on ties.
                            min_domesticAnimalManager = d;
                        }
                    }
                }
            }
        }

        if (min_time > 0)
        {
            if (min_domesticAnimalManager != null)
            {
                string item_name = min_domesticAnimalManager.name;

                switch (item_name)
                {
                    case "CHICKENCOOP":
                        item_name = ItemList.EGG.ToString();
                        break;
                    case "APIARY":
                        item_name = ItemList.HONEY.ToString();
                        break;
                    case "COWPASTURE":
                        item_name = ItemList.MILK.ToString();
                        break;
                    case "PIGPEN":
                        item_name = ItemList.PORK.ToString();
                        break;

                    default:
                        break;
                }
            }

            // Only the time goes into the list, whether or not a pen was found or its name matched
            // a case above.
            m_TimeList.Add(min_time);
        }
    }

    /// <summary>
    /// 木プッシュ通知
    /// </summary>
    void CreateNotificationTree() {
        //果樹箱の中にある
        TreeManager min_treeManager = null;
        int min_time = 0;
        // Same largest-positive scan as the farm and animal methods, over the direct children of
        // the valuable-tree box.
        foreach (Transform valuableTree in GameController.sInstance.m_ValuableTreeBox.transform) {
            TreeManager t = valuableTree.GetComponent<TreeManager>();
            if(t != null)
            {
                if (t.GetRemainingTime() > 0)
                {
                    if (min_time < t.GetRemainingTime())
                    {
                        min_time = t.GetRemainingTime();
                        min_treeManager = t;
                    }
                }
            }
        }

        if (min_time > 0)
        {
            if(min_treeManager != null)
            {
                string item_name = min_treeManager.name;

                switch (item_name)
                {
                    case "BANANATREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.BANANA);
                        break;
                    case "APPLETREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.APPLE);
                        break;
                    case "CACAOTREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.CACAO);
                        break;
                    case "COCONUTTREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.COCONUT);
                        break;
                    case "PEARTREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.PEAR);
                        break;
                    case "ALMONDTREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.ALMOND);
                        break;
                    case "COFFEETREE":
                        item_name = ItemNameCache.ToStringCache(ItemList.COFFEEBEANS);
                        break;

                    default:
                        break;
                }
            }

            m_TimeList.Add(min_time);
        }
    }

    /// <summary>
    /// 建物プッシュ通知
    /// </summary>
    void CreateNotificationBuilding() {
        int min_time = 0;
        // The same facility set is scanned again in CreateNotificationFacility; here only the
        // construction timer counts, and there the processing timer.
        foreach (ProcessingFacilityManager p in GameController.GetFacilityTransforms()) {
            if(p.GetBuildingRemainingTime() > 0)
            {
                if (min_time < p.GetBuildingRemainingTime())
                {
                    min_time = p.GetBuildingRemainingTime();
                }
            }
        }

        if(min_time > 0)
        {
            m_TimeList.Add(min_time);
        }
    }

    /// <summary>
    /// 加工施設プッシュ通知
    /// </summary>
    void CreateNotificationFacility() {
        int min_time = 0;
        // Uses the processing timer GetRemainingTime, so a facility can feed both this list entry
        // and the construction one.
        foreach (ProcessingFacilityManager p in GameController.GetFacilityTransforms()) {
            if(p.GetRemainingTime() > 0)
            {
                if (min_time < p.GetRemainingTime())
                {
                    min_time = p.GetRemainingTime();
                }
            }
        }

        if(min_time > 0)
        {
            m_TimeList.Add(min_time);
        }
    }

    /// <summary>
    /// 未ログイン時(三日後)プッシュ通知
    /// </summary>
    void CreateNotificationNoAccess() {
        int id = 7;
        string title = GameString.GetString(GAME_TITLE);
        string body = GameString.GetString(NOACCESS);
        // 3 days give 3 × 24 × 60 × 60 = 259200 seconds.
        int afterSeconds = NoAccessLocalNotificationDay * 24 * 60 * 60;
        // Registered directly, not added to m_TimeList, so it never competes in the maximum chosen
        // by AllLocalNotificationSend.
        LocalNotificationPlugin.Register(id, title, body, afterSeconds);
    }

    /// <summary>
    /// 裏でずっと遊んでる簡単なチート対策(2014/6/4追記)
    /// </summary>
    void CreateNotificationOtherMap() {
        //表示されている方の島じゃない方の通知が遅いと怒る。
        //友達島でも動くので、友達島の場合はメインの方を通知に表示する。
        SaveDataManager.IslandObjectTime timerList = null;
        //セーブは常に表示している方だけ行われているようなので
        //どの島でも別の島の方が遅いと判断する。
        //建物は建築しているものが一つしかないので、その値のみを考慮する
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
            // Always reads the map that is not being shown, because only the shown map's objects
            // are scanned by the other methods.
            timerList = SaveDataManager.GetTimerList(MAP_TYPE.FIRST_MAP);
        } else {
            timerList = SaveDataManager.GetTimerList(MAP_TYPE.SECOND_MAP);
        }

        if (timerList == null) {
            // No saved timers for the other map means that map adds nothing.
            return;
        }

        // Picks the latest completion timestamp across crops, animals, trees, facilities and every
        // building entry.
        long maxCompleteTime = timerList.cropLongTime;
        if (maxCompleteTime < timerList.animalLongTime) {
            maxCompleteTime = timerList.animalLongTime;
        }

        if (maxCompleteTime < timerList.treeLongTime) {
            maxCompleteTime = timerList.treeLongTime;
        }

        if (maxCompleteTime < timerList.facilityLongTime) {
            maxCompleteTime = timerList.facilityLongTime;
        }

        foreach (long buildingTime in timerList.buildingTimeList) {
            if (maxCompleteTime < buildingTime) {
                maxCompleteTime = buildingTime;
            }
        }

        if (maxCompleteTime > 0) {
            //DiffTimeの計算だと
            //現在時刻 - 完成時刻　の差分を取ってしまうので-1倍
            long diffDate = GameController.GetDiffTime(maxCompleteTime) * -1;
            if (diffDate > 0) {
                // The long is narrowed to int to fit the list used for the delay in seconds.
                m_TimeList.Add((int)diffDate);
            }
        }
    }

    /// <summary>
    /// 全てのプッシュ通知（最後のプッシュ通知ボーナスID導入のおかげで全部のプッシュ通知が届く事はなくなりました）
    /// </summary>
    public void AllLocalNotificationSend() {
        // With push turned off in the preferences, nothing is registered, not even the no-access
        // reminder.
        if (!PrefsAccessor.GetUsePush()) {
            return;
        }

        //フレンドアイランドにいないときだけ、
        //ローカルプッシュの登録をする。
        if (FriendIslandController.In()) {
            return;
        }

        //通知するリストを初期化
        m_TimeList = new List<int>();

        // Each call can append at most one value; the order does not affect the result because
        // only the maximum is used.
        CreateNotificationFarm();
        CreateNotificationAnimal();
        CreateNotificationTree();
        CreateNotificationBuilding();
        CreateNotificationFacility();
        CreateNotificationNoAccess();
        CreateNotificationOtherMap();

        //通知パラメーターを設定
        int int_count = 0;
        // Picks the largest delay, so with [120, 3600, 900] the notification is set for 3600
        // seconds.
        for (int i = 0; i < m_TimeList.Count; ++i) {
            if (m_TimeList[i] > int_count) {
                int_count = m_TimeList[i];
            }
        }//最大値を取得

        // Same id as the no-access reminder registered in CreateNotificationNoAccess.
        int id = 7;
        string title = GameString.GetString(GAME_TITLE);
        string body = GameString.GetString(ALLCOMPLETE);

        //通知
        if (int_count > 0)
        {
            // When every source added nothing, int_count stays 0 and no completion notification is
            // registered.
            LocalNotificationPlugin.Register(id, title, body, int_count);
        }        
    }
}//LocalNotificationManageer
