/*
 * Records each object removed while put-away mode is active and puts them back later, last removed
 * first. Placement code calls IsPutAway to decide whether an object may be removed, and calls
 * EnqueueInfo to push a snapshot of it onto m_Info. The one and all buttons pop those snapshots in
 * a coroutine that rebuilds each object on the map and takes it back out of the player's box.
 * isResponeLock blocks every button while that coroutine runs. Ending the mode, by the close
 * button or by the window leaving PUTAWAY, saves if anything is still stacked, sends an action log
 * of what stays removed and empties the stack.
 */
using Drarivan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// <para>かたづける モード</para>
/// <para>デコレーションを一括撤去する機能</para>
/// <para>Stackで最後に取った物から1つずつ／すべて配置する</para>
/// </summary>
public class PutAwayModeController : MonoBehaviour {

    private const int BUTTON_CLOSE = 100;
    private const int BUTTON_ONE_PUTAWAY = 101;
    private const int BUTTON_ALL_PUTAWAY = 102;

    /// <summary>
    /// Snapshot of one removed object: its item, map coordinate, whether it was turned and, for a
    /// CDP_MAIN object, its sub items. Respone rebuilds the object from these four values alone.
    /// </summary>
    private struct Info {
        public ItemList item;
        public Vector2Int pos;
        public bool isTurned;
        public CDPInfo cdp;
        public Info(ItemList item, Vector2Int pos, bool isTurned, CDPInfo cdp) {
            this.item = item;
            this.pos = pos;
            this.isTurned = isTurned;
            this.cdp = cdp;
        }
    }
    /// <summary>
    /// Left as default, with sub null, for any object that is not CDP_MAIN. Respone and
    /// SendActionLog treat a null or empty sub list as an ordinary object.
    /// </summary>
    private struct CDPInfo {
        public List<ItemList> sub;
        public CDPInfo(List<ItemList> sub) {
            this.sub = sub;
        }
    }

    [Serializable]
    public class ReverseButton {
        public exSprite iconSprite;
        public exSprite sprite;
        public ButtonManager button;
    }

    private static PutAwayModeController m_Instance;

    [SerializeField]
    private ReverseButton m_One;

    [SerializeField]
    private ReverseButton m_All;

    private bool m_isUnlocked;
    private bool m_isMode;
    private bool m_isResponeLock;
    /// <summary>
    /// Last in, first out, so ResponeOne undoes the most recent removal and ResponeAll restores in
    /// reverse removal order.
    /// </summary>
    private Stack<Info> m_Info = new Stack<Info>();

    private PutAwayModeController() { }

    /// <summary>
    /// 同時配置できる最大数
    /// </summary>
    private static int MAX_RESPONE_COUNT = 10;

    /// <summary>
    /// 最低でも1個は置く
    /// </summary>
    private static int MIN_RESPONE_COUNT = 1;

    /// <summary>
    /// 最低限配置するフレームレート
    /// </summary>
    private static float MIN_FPS = 10f;

    #region Get/Set

    public static PutAwayModeController I {
        get { return m_Instance; }
    }

    /// <summary>
    /// しまうモード機能開放
    /// </summary>
    public bool isUnlocked {
        // Creates the putaway record on first read. The setter below does not create it, so it
        // relies on a read having happened first; IsPutAway reads before it writes.
        get {
            if (SaveDataManager.GetSaveData().m_commonData.putawayData == null) {
                SaveDataManager.GetSaveData().m_commonData.putawayData = new PutAwayModel();
            }
            return SaveDataManager.GetSaveData().m_commonData.putawayData.isUnlocked;
        }
        set { SaveDataManager.GetSaveData().m_commonData.putawayData.isUnlocked = value; }
    }

    /// <summary>
    /// しまうモードかどうか
    /// </summary>
    public bool isMode {
        get { return m_isMode; }
        // UpdateButtonState runs before m_isMode is assigned, so the refresh reads the mode held
        // before this set.
        set {
            UpdateButtonState();
            m_isMode = value;
        }
    }

    /// <summary>
    /// 戻せない時、操作できない状態
    /// </summary>
    public bool isResponeLock {
        get; set;
    }

    #endregion

    void Awake() {
        m_Instance = this;
    }

    void Update() {
        // Ends the mode as soon as any code switches the window away from PUTAWAY, so leaving by
        // another route still saves, logs and clears the stack.
        if (isMode && UIWindowInGameSceneSwitcher.I.GetWindowType() != WindowType.PUTAWAY) {
            FinishMode();
        }
    }

    /// <summary>
    /// しまうモードボタンクリック時
    /// </summary>
    /// <param name="iButton"></param>
    public void ButtonReleased(ButtonManager iButton) {
        // All three buttons do nothing while a restore coroutine holds isResponeLock, so a second
        // restore cannot pop the stack under a running one.
        switch (iButton.ButtonNo) {
            case BUTTON_CLOSE:
                if (I.isResponeLock == false) {
                    /* ウィンドウを閉じる */
                    UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
                    /* シェアボタン出現 */
                    UIController.sInstance.SetShareIcon(true, false);

                    /* モード終了 */
                    FinishMode();
                }
                break;
            case BUTTON_ONE_PUTAWAY:
                if (I.isResponeLock == false) {
                    ResponeOne();
                }
                break;
            case BUTTON_ALL_PUTAWAY:
                if (I.isResponeLock == false) {
                    ResponeAll();
                }
                break;
        }
    }

    /// <summary>
    /// しまうモードで操作できるかを判定する
    /// </summary>
    /// <param name="objectManager"></param>
    /// <param name="shopType"></param>
    /// <returns></returns>
    public bool IsPutAway(ObjectManager objectManager, ShopType shopType) {
        // Unlocking is sticky: once the first map's tutorial check passes, the flag is saved and
        // the check is skipped on later calls. Until then every object is refused.
        if (isUnlocked == false) {
            /* チュートリアルを終わらす必要がある */
            if (PlayerController.sInstance.IsFirstMap() && TutorialController.IsTutorialEnd("PAM")) {
                /* 一度解放したので次回から解放 */
                isUnlocked = true;
            } else {
                /* 解放されていないのでNG */
                return false;
            }
        }

        // Refusals come before the allowances, so the statue or an item
        // ItemUtility.IsSecondIslandCatShop flags is refused even if its shop type would be
        // allowed.
        if (ItemUtility.IsSecondIslandCatShop(objectManager.m_Item)) {
            return false;
        }

        /* 女神の石像はNG */
        if (objectManager.m_Item == ItemList.GODDESSSTATUES) {
            return false;
        }

        /* 小物デコはOK */
        if (ItemUtility.IsShopTypeDecoparts(shopType)) {
            return true;
        }

        /* デコパーツまとめOK */
        if (shopType == ShopType.CDP_MAIN) {
            return true;
        }

        /* 耕すことで作りだした畑はOK */
        if (objectManager.m_Item == ItemList.FIELD) {
            // A field counts only while empty. A missing FieldManager or any state other than NONE
            // means it stays.
            var fieldManager = objectManager.GetComponent<FieldManager>();
            if (fieldManager == null || fieldManager.m_State != FieldManager.FieldState.NONE) {
                /* 何かが設置されているならダメ */
                return false;
            }
            return true;
        }

        /* 花壇はOK */
        if (objectManager.m_Item == ItemList.FLOWERBED) {
            var flowerBed = objectManager.GetComponent<FlowerBedManager>();
            if (flowerBed == null || flowerBed.m_GrowState != FlowerBedManager.GrowState.NONE) {
                /* 何かが設置されているならダメ */
                return false;
            }
            return true;
        }

        /* イベント牧場はOK */
        if (shopType == ShopType.EVENTBREED) {
            var breed = objectManager.GetComponent<EventBreedManager>();
            // Refused while the event's score report is enabled, while breeding or while it holds
            // a completion item; otherwise it can be removed.
            if (ScoreEventUtil.IsScoreEventReportEnable((int)breed.m_EventType) || breed.IsBreeding() || breed.HasCompletionItem()) {
                /* スコアイベント開催中、育成中、十分育成している場合はダメ */
                return false;
            }
            return true;
        }

        /* アップグレードイベント設置物はOK */
        UpgradeEventManager upEvent = null;
        // Any object with an UpgradeEventManager is removable unless its event is active. Objects
        // matching none of the cases above fall through to false.
        if ((upEvent = objectManager.GetComponent<UpgradeEventManager>()) != null) {
            if (upEvent.IsActiveEvent()) {
                /* イベント実施中のものは抜く事ができない */
                return false;
            }
            return true;
        }


        /* ここまで来たらダメ */
        return false;
    }

    /// <summary>
    /// 削除対象をStackに入れる
    /// </summary>
    /// <param name="objectManager"></param>
    public void EnqueueInfo(ObjectManager objectManager) {
        /* しまうモードじゃなければやらない */
        if (isMode == false) {
            return;
        }

        // The default CDPInfo has a null sub list, which marks a plain object.
        CDPInfo cDPInfo = new CDPInfo();
        /* デコパーツまとめだったら情報を保存 */
        if (GameController.GetItemParam(objectManager.m_Item).ShopType == ShopType.CDP_MAIN) {
            var cdp = objectManager.GetComponent<CustomDecoPartsObject>();
            // The sub items are read here, while the group still exists, because Respone needs
            // them to rebuild it.
            cDPInfo = new CDPInfo(cdp.GetSubObjectsItem());
        }

        m_Info.Push(new Info(objectManager.m_Item, objectManager.m_Coord, objectManager.HasTurned, cDPInfo));

        /* ボタンの有効化／無効化 */
        UpdateButtonState();
    }

    /// <summary>
    /// ボタンの無効化 / 有効化
    /// </summary>
    private void UpdateButtonState() {
        // Both buttons are live only while in mode with at least one snapshot; otherwise they are
        // disabled and greyed.
        if (isMode && 0 < m_Info.Count) {
            m_One.button.ButtonEnable = true;
            m_One.sprite.color = Color.white;
            m_One.iconSprite.color = Color.white;

            m_All.button.ButtonEnable = true;
            m_All.sprite.color = Color.white;
            m_All.iconSprite.color = Color.white;
        } else {
            m_One.button.ButtonEnable = false;
            m_One.sprite.color = ColorTable.SPRITE_GRAY;
            m_One.iconSprite.color = ColorTable.SPRITE_GRAY;

            m_All.button.ButtonEnable = false;
            m_All.sprite.color = ColorTable.SPRITE_GRAY;
            m_All.iconSprite.color = ColorTable.SPRITE_GRAY;
        }
    }

    /// <summary>
    /// 最後にしまったものを1つ戻す
    /// </summary>
    private void ResponeOne() {
        if (0 < m_Info.Count) {
            // The lock is taken before the coroutine starts and is released only in its completion
            // callback. That callback also refreshes the buttons for the now smaller stack.
            isResponeLock = true;
            /* コルーチン開始 */
            StartCoroutine(_ResponeCoroutine(false, () => {
                isResponeLock = false;
                /* ボタンの有効無効を更新 */
                UpdateButtonState();
            }));
        } else {
            Debug.LogWarning("Info doesn't exist.");
        }
    }

    /// <summary>
    /// しまっているものをすべて戻す
    /// </summary>
    private void ResponeAll() {
        if (0 < m_Info.Count) {
            // Same lock pattern as ResponeOne, but the coroutine keeps popping batches until the
            // stack is empty.
            isResponeLock = true;
            /* コルーチン開始 */
            StartCoroutine(_ResponeCoroutine(true, () => {
                isResponeLock = false;
                /* ボタンの有効無効を更新 */
                UpdateButtonState();
            }));
        } else {
            Debug.LogWarning("Info doesn't exist.");
        }
    }

    /// <summary>
    /// 戻すコルーチン
    /// </summary>
    /// <param name="isAll"></param>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    private IEnumerator _ResponeCoroutine(bool isAll, Action onComplete) {

        // Batch size per frame, changed only when restoring everything.
        int responeInOneFrame = 1;
        float fps = 0f;

        ObjectManager objectManager = null;
        do {
            /* 一括で戻す場合の動的な数処理 */
            if (isAll) {
                // Frame rate is taken from the last frame's deltaTime. Example: starting at 1 with
                // 25 snapshots and a steady rate above 10, the batches are 2, 3, 4, 5, 6, then the
                // last 5. A frame below 10 fps cuts the batch by 2, never below 1, and no batch
                // exceeds 10 or the stack size.
                fps = 1 / Time.deltaTime;
                if (fps < MIN_FPS) {
                    responeInOneFrame = Mathf.Min(m_Info.Count, Mathf.Max(MIN_RESPONE_COUNT, responeInOneFrame - 2));
                } else {
                    responeInOneFrame = Mathf.Min(m_Info.Count, Mathf.Min(MAX_RESPONE_COUNT, responeInOneFrame + 1));
                }
            }

            // With isAll false the batch stays at 1 and the do loop runs once, so exactly one
            // snapshot is restored.
            for (int i = 0; i < responeInOneFrame; i++) {
                var info = m_Info.Pop();
                // Keeps the last restored object to aim the camera; if the last Respone returns
                // null, the camera move below is skipped.
                objectManager = Respone(info);
            }

            /* 負荷を考慮して次のフレームから配置 */
            yield return null;

        } while (isAll && 0 < m_Info.Count);

        if (objectManager != null) {
            GameCamera.MoveHighSpeed(objectManager.transform.localPosition + new Vector3(0f, 2f, 0f));
        }

        // ライン演出の整理
        GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
        // Both connection checkers run once after all restores rather than once per object.
        GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();

        // onComplete runs only after the camera move and line checks, so the buttons stay locked
        // until the whole restore has settled.
        onComplete();
    }

    /// <summary>
    /// 戻す
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private ObjectManager Respone(Info info) {
        ObjectManager objectManager = null;

        // A non-empty sub list selects the CDP path, which rebuilds the group with its sub items
        // and passes the turned flag in. The other path rebuilds the item and turns it afterwards.
        if (info.cdp.sub != null && 0 < info.cdp.sub.Count()) {
            objectManager = GameController.sInstance.RepositCDPDirectPos(info.item, info.cdp.sub, info.pos, info.isTurned);
            if (objectManager != null) {
                CustomDecoPartsObject cdpObject = objectManager.GetComponent<CustomDecoPartsObject>();

                cdpObject.SetPosition(info.pos);
                // The group is registered with the CDP box using the sub items read back from the
                // rebuilt object.
                GameController.sInstance.CDPBox.OnAddObjects(cdpObject, info.pos, cdpObject.GetSubObjectsItem());
                // Map occupancy is written over the object's edge length before SetOnMap, in both
                // paths.
                MapController.sInstance.SetObjectType(objectManager.m_Coord, objectManager.EdgeLength(), (int)info.item, objectManager);
                objectManager.SetOnMap(info.pos, (int)info.item);

                // The item leaves the player's box only once rebuilding succeeded. A null result
                // changes nothing and is returned as it is.
                PlayerController.RemoveBoxItemList(info.item);
            }
        } else {
            objectManager = GameController.sInstance.ItemReposit(info.item, false, info.pos, false);

            if (objectManager != null) {
                MapController.sInstance.SetObjectType(objectManager.m_Coord, objectManager.EdgeLength(), (int)info.item, objectManager);
                objectManager.SetOnMap(info.pos, (int)info.item);
                if (info.isTurned) {
                    objectManager.ObjectTurn();
                }

                PlayerController.RemoveBoxItemList(info.item);
            }
        }

        return objectManager;
    }

    /// <summary>
    /// しまったアイテムのアクションログを投げる
    /// </summary>
    /// <param name="info"></param>
    private void SendActionLog(Stack<Info> info) {
        List<int> actionItemList = new List<int>();

        // Drains the passed stack by popping, so the caller's stack is empty afterwards. Ids are
        // listed most recent first, each CDP followed by its sub items; entries with no item param
        // are skipped.
        while (0 < info.Count) {
            var stored = info.Pop();
            var item = GameController.GetItemParam(stored.item);

            if (item != null) {
                actionItemList.Add(item.ObjectId);

                /* CDPの場合はその中身もアクションログとして取得しておく */
                if (stored.cdp.sub != null && 0 < stored.cdp.sub.Count()) {
                    foreach (var sub in stored.cdp.sub) {
                        var subItem = GameController.GetItemParam(sub);

                        if (subItem != null) {
                            actionItemList.Add(subItem.ObjectId);
                        }
                    }
                }
            }
        }

        // Sent even when the list is empty.
        WebRequest.sInstance.sendActionLog("pam", JSONSerializer.Serialize(actionItemList));
    }

    /// <summary>
    /// モード開始処理 (the HUD's put-away button)
    /// </summary>
    public void StartMode(ButtonManager iButton) {
        // The window is switched first so that Update, which ends the mode whenever the window is
        // not PUTAWAY, does not finish it on the next frame.
        UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.PUTAWAY);
        I.isMode = true;
    }

    /// <summary>
    /// モード終了処理
    /// </summary>
    private void FinishMode() {
        I.isMode = false;

        // The count is checked before SendActionLog empties the stack. A save happens only when
        // some removals were never restored.
        if (0 < m_Info.Count) {
            /* 戻す分ロールバック取るために飛ばす */
            GameController.SaveAll();
        }

        /* モード終了時にアクションログを発生させる */
        SendActionLog(m_Info);

        /* Stackの中身を削除 */
        m_Info.Clear();
    }
}
