/*
 * Shows the traveler treasure dictionary: a grid of treasure icons with held-kind and total
 * counts, a detail view for one treasure, and a reward hint panel. Opening switches the BGM,
 * builds or reuses the icons through the CreateDictionary coroutine, and asks the server for newly
 * earned rewards, unlocking colours and announcing them in text dialogs. Tapping an icon with an
 * unclaimed treasure claims it through WebRequest before the detail view opens; any other tap
 * opens the detail directly. Opened runs the touch-driven scroll on each call and forwards drag
 * deltas and their eased inertia to the hint dialog while it is active. Closing refreshes the home
 * dictionary state and restores the main BGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drarivan.Models;
using Drarivan;

public class TravelerDictionaryDialog : DialogBase {
    [SerializeField] TravelerDictionaryDetail m_detail;
    [SerializeField] TravelerDialogDictionaryHint m_hintDialog;
    [SerializeField] Object m_iconPrefab;
    [SerializeField] TextMeshHelper m_getKindText;
    [SerializeField] TextMeshHelper m_getCountText;
    [SerializeField] Transform m_detailView;
    /// <summary>
    /// Touch handlers react only when the hit transform is this one; hits on anything else are
    /// ignored.
    /// </summary>
    [SerializeField] Transform m_subScrollCollision;
    [SerializeField] GameObject m_scrollCollider;

    /// <summary>
    /// Caps the per-update drag delta sent to the hint dialog: a 350-unit move is sent as 200, and
    /// -350 as -200.
    /// </summary>
    static readonly float SCROLL_MAX_SPEED = 200.0f;
    /// <summary>
    /// Length in seconds of the inertia after a release; m_scrollTime counts down from this value.
    /// </summary>
    static readonly float SCROLL_TIME = 1.0f;
    /// <summary>
    /// Icons per grid row; CreateIcon wraps to the next row after this many.
    /// </summary>
    readonly int ROW_COUNT = 5;
    private BGMClips m_bgm = BGMClips.BGM_TravelerDictionary_DL;

    /// <summary>
    /// Local x for each slot in a row, indexed by the column counter in CreateIcon, so it needs at
    /// least ROW_COUNT entries.
    /// </summary>
    float[] m_rowPosTable = new float[] { -460.0f, -230.0f, 0.0f, 230.0f, 460.0f };
    /// <summary>
    /// Negative, so each later row is placed 320 units lower.
    /// </summary>
    float m_columnHeight = -320.0f;
    ItemList DICTIONARY_START = ItemList.TREASURE_001;
    ItemList DICTIONARY_END = ItemList.TREASURE_020;
    ItemList[] DICTIONARY_IGNORE = new ItemList[] { };

    /// <summary>
    /// Icons persist across openings; CreateIcon finds them by treasure id, and a non-empty list
    /// also stops CreateDictionary from cloning the ruled lines again.
    /// </summary>
    List<TravelerDictionaryIcon> m_cacheIconList = new List<TravelerDictionaryIcon>();
    bool m_isTouchBegin = false;
    bool m_isTouch = false;
    Vector3 m_beginPos;
    Vector3 m_inputPos;
    /// <summary>
    /// Last per-update drag delta; after release it is kept as the starting speed of the inertia.
    /// </summary>
    Vector3 m_prevMove = Vector3.zero;
    float m_scrollTime = SCROLL_TIME;
    /// <summary>
    /// Scroll state captured in Awake, so SetActiveScroll can restore it after scrolling has been
    /// disabled.
    /// </summary>
    ScrollState m_defaultState;

    /// <summary>
    /// Filled by ReqTravelerRewardList and kept after a success, so a later failed request can
    /// still show the earlier lists.
    /// </summary>
    List<TravelerBookItemCollectionAchievementModel> m_collectRewardList;
    List<TravelerBookItemTotalAchievementModel> m_totalRewardList;

    public List<TravelerBookItemCollectionAchievementModel> GetCollectionRewards() { return m_collectRewardList; }
    public List<TravelerBookItemTotalAchievementModel> GetTotalRewards() { return m_totalRewardList; }
    //==================================================
    // オーバーライド
    //==================================================
    protected override void Awake() {
        base.Awake();

        // 初期化
        m_defaultState = m_ScrollState;
    }

    // Scroll状態の制御
    public void SetActiveScroll(bool isActive) {
        // NONE disables scrolling; true restores the state saved in Awake rather than a fixed
        // value.
        m_ScrollState = (isActive) ? m_defaultState : ScrollState.NONE;
    }

    // ボタンを押した時の処理
    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.ButtonNo) {
            case 0:// 戻る
                UIController.CloseDialogNonAnimation(this.name);
                break;
            case 1:// 報酬受領ダイアログを開く
                // Each press fetches the lists again, and the reward dialog opens only from the
                // request's callbacks.
                WebRequest.sInstance.ReqTravelerRewardList(result => {
                    m_collectRewardList = result.collect;
                    m_totalRewardList = result.total;
                    OpenRewardDialog();
                },
                error => {
                    // 古いデータでも表示できるように
                    if (m_collectRewardList != null && m_totalRewardList != null) {
                        OpenRewardDialog();
                    } else {
                        UIController.OpenNetworkErrorDialog();
                    }
                });
                break;
        }
    }

    //報酬表示開く
    void OpenRewardDialog() {
        m_hintDialog.gameObject.SetActive(true);
        // Scrolling is set to NONE inside the callback passed to Open, before the hint dialog is
        // initialised.
        m_hintDialog.Open(delegate () {
            SetActiveScroll(false);
            m_hintDialog.Initialize();
        });
    }

    void RequestTotalRewardList(System.Action _onComplete, System.Action _onError) {

    }

    public void OnPressedDetail(ButtonManager btn) {
        // Closes the detail view with a 0.2-second shrink; the view is deactivated when the shrink
        // ends.
        StartCoroutine(OnViewDetail(0.2f, false));
    }

    /// <summary>
    /// Scales the detail view linearly between 0 and 1 over timer seconds. With timer 0.2, at 0.05
    /// s the scale is 0.25 when opening and 0.75 when closing. The assignment after the loop snaps
    /// to the exact end value, because the loop stops at whatever fraction the last frame reached.
    /// </summary>
    IEnumerator OnViewDetail(float timer, bool _isOpen) {
        m_detailView.localScale = Vector3.one * ((_isOpen) ? 0.0f : 1.0f);
        m_detailView.gameObject.SetActive(true);
        float t = 0.0f;
        while (t < timer) {
            float v = t / timer;
            m_detailView.localScale = Vector3.one * ((_isOpen) ? v : 1.0f - v);
            t += Time.deltaTime;
            yield return null;
        }
        m_detailView.localScale = Vector3.one * ((_isOpen) ? 1.0f : 0.0f);
        // Active state follows _isOpen only after the animation, so a closing view stays visible
        // while it shrinks.
        m_detailView.gameObject.SetActive(_isOpen);
    }

    //==================================================
    // ダイアログ開閉
    //==================================================

    // 開き始め
    protected override void StartOpen() {
        // The detail view starts hidden on every opening.
        m_detailView.gameObject.SetActive(false);
        // The BGM switch is chained: SE stop and fade-in run in the fade-out callback, after the
        // current track has faded.
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, delegate () {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            SoundManager.GetInstance().FadeinBGM(1.0f, m_bgm);
        });
        // ディクショナリと図鑑情報を更新
        StartCoroutine(CreateDictionary());
        // Claims rewards earned since the last check. The error callback is empty, so a failure
        // only means no reward notices appear.
        WebRequest.sInstance.ReqUpdateTravelerRewards((rewards) => {
            if (rewards != null && rewards.Count > 0) {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet);
                bool hasColor = false;
                bool hasOther = false;
                // A colour reward unlocks a character colour at once; any other reward type only
                // sets hasOther.
                foreach (var reward in rewards) {
                    if (reward is TravelerColorRewardModel) {
                        var m = (TravelerColorRewardModel)reward;
                        EL_Singleton<TravelerController>.GetInstance().UnlockCharaColor(m.travelerColorId);
                        hasColor = true;
                    } else {
                        hasOther = true;
                    }
                }
                // Dialog order: if there are other rewards, the general notice comes first and the
                // colour notice, if any, opens when it closes. Colour rewards alone get their own
                // single notice.
                if (hasOther) {
                    // 図鑑属性の報酬・色カス
                    UIController.OpenCommonTextDialog(GameString.GetString("TRAVELER_GET_DICTIONARY_REWARD"), 10.0f, delegate () {
                        if (hasColor) {
                            UIController.OpenCommonTextDialog(GameString.GetString("TRAVELER_GET_DICTIONARY_REWARD_COLOR"), 10.0f);
                        }
                    });
                } else {
                    // 色カスのみ
                    if (hasColor) {
                        UIController.OpenCommonTextDialog(GameString.GetString("TRAVELER_GET_DICTIONARY_REWARD_ONLY_COLOR"), 10.0f);
                    }
                }
            }
        }, delegate (Drarivan.Error error) { });
    }

    // 開いている間
    protected override void Open() {

    }
    // 開いた時
    protected override void FinishOpen() {
        // カメラの位置調整
        GameController.CameraFarOff();
    }

    // 開いた時
    protected override void Opened() {
        // ヒントダイアログの制御
        if(m_hintDialog.gameObject.activeInHierarchy) {
            m_hintDialog.OnUpdate();
        }
        //スクロールの挙動をここで描く。
        m_isTouch = false;
        // Both flags are cleared before CheckTouch, so UpdateScroll sees them set only if a touch
        // handler sets them after this reset.
        m_isTouchBegin = false;
        CheckTouch();

        UpdateReverb();

        OverLimitCheck();

        //慣性のスクロール。
        UpdateScroll();
    }


    // 閉じ始め
    protected override void StartClose() {
        // ホームの情報を更新
        EL_Singleton<TravelerController>.GetInstance().UpdateDictionary();
        // カメラの位置調整
        GameController.CameraFarOn();
        // Mirrors StartOpen: fades the dictionary track out, then stops SE and fades in the main
        // BGM.
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, delegate () {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            SoundManager.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM());
        });
    }

    // 閉じている間
    protected override void Close() {

    }

    // 閉じた時
    protected override void FinishClose() {
        // The object is deactivated only once the close sequence has finished.
        gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable() {
        return false;
    }

    //--------------------------------
    // ディクショナリの生成
    //--------------------------------
    IEnumerator CreateDictionary() {
        // Rounded up: 23 treasures with 5 per row gives 5, so a partly filled last row counts.
        int maxColumn = (TravelerController.I.GetEnableTreasureParams().Length + ROW_COUNT - 1) / ROW_COUNT;
        // Top offset shared by SetLimit and CreateIcon, so the scroll limit and the icon rows line
        // up.
        Vector3 basePos = new Vector3(0.0f, -30.0f, 0.0f);

        Transform lines = transform.FindChild("BgBase/Scroller/Lines");
        GameObject line = lines.FindChild("Line").gameObject;
        Vector3 startPos = line.transform.localPosition;
        // Lines are cloned only while no icons are cached, which is the first opening; later
        // openings reuse the clones.
        if(m_cacheIconList.Count == 0) {//初回
            for (int i = 0; i < maxColumn; ++i) {//6行すつ
                for (int j = 1; j <= 6; ++j) {
                    GameObject lineClone = Instantiate(line);
                    lineClone.SetParent(lines);
                    lineClone.SetlocalPosition(startPos + new Vector3(0, -80 * (i * 6 + j), 0.0f));
                    lineClone.SetlocalOneScale();
                }
            }
        }

        //スクロールの上限を設定する。
        SetLimit(-((maxColumn - 1) * m_columnHeight) + basePos.y);

        // The limit just set works out to (maxColumn - 1) * 320 - 30, for example 1250 for five
        // rows. The yield puts icon creation off to the next frame.
        yield return null;

        CreateIcon(basePos);

        // ゲットした数の取得
        int kind = 0;
        // kind counts treasures held at least once, and total sums all held counts; counts 3, 0
        // and 2 give kind 2 and total 5.
        int total = 0;
        foreach (TravelerTreasureParam.Param param in EL_Singleton<TravelerController>.GetInstance().GetEnableTreasureParams()) {
            int tempCnt = PlayerController.GetItemCount(param.id);
            total += tempCnt;
            if (tempCnt > 0) {
                kind++;
            }
        }
        // Shows the held kinds in colour over the number of enabled treasures.
        m_getKindText.SetText("<color='#00E6DB'>" + kind + "</color>/" + EL_Singleton<TravelerController>.GetInstance().GetEnableTreasureParams().Length);
        m_getCountText.SetText(string.Format(GameString.GetString("TRAVELER_TOTAL_COUNT"), total));

        yield return null;
    }
    //--------------------------------
    // アイコンの生成
    //--------------------------------
    void CreateIcon(Vector3 basePos) {
        // column runs from 0 to ROW_COUNT-1 and row goes up after each full row, so treasure n
        // (from 0) sits at column n % 5, row n / 5.
        int column = 0;
        int row = 0;

        foreach (TravelerTreasureParam.Param data in EL_Singleton<TravelerController>.GetInstance().GetEnableTreasureParams()) {
            // キャッシュ
            TravelerDictionaryIcon icon = m_cacheIconList.FirstOrDefault(c => c.GetID() == data.id);
            GameObject obj;
            if (icon == null) {
                obj = (GameObject)Instantiate(m_iconPrefab);
                obj.transform.parent = m_ScrollObj.transform;
                // For example, the seventh treasure (column 1, row 1) is placed at x -230, y -30 -
                // 320 = -350, z -1.
                obj.transform.localPosition = basePos + new Vector3(m_rowPosTable[column % ROW_COUNT], row * m_columnHeight, -1.0f);
                obj.transform.localScale = Vector3.one;
                icon = obj.GetComponent<TravelerDictionaryIcon>();
                m_cacheIconList.Add(icon);
            } else {
                obj = icon.gameObject;
            }
            // Initialised on every opening, cached or not, so the id and tap callback are set each
            // time.
            icon.Initialize(this, data.id, OnTappedIcon);
            // The New badge is set only for treasures that are held but not yet claimed. This loop
            // never clears it; OnTappedIcon does that after a successful claim.
            if (!EL_Singleton<TravelerController>.GetInstance().IsDictionaryReceived(data.id)) {
                if (PlayerController.GetItemCount(data.id) > 0) {
                    // ゲット状態
                    icon.SetNew(true);
                }
            }

            column++;
            if (column >= ROW_COUNT) {
                column -= ROW_COUNT;
                row++;
            }
        }
    }

    public void OnTappedIcon(TravelerDictionaryIcon icon) {
        var item = icon.GetID();
        // If the treasure is already claimed or not held, there is nothing to claim, so only the
        // detail view opens.
        if (EL_Singleton<TravelerController>.GetInstance().IsDictionaryReceived(item) || PlayerController.GetItemCount(item) <= 0) {
            // 詳細ビュー開く
            OpenDetailView(item, false);
        } else {
            // The claim request carries the current held count.
            WebRequest.sInstance.ReqTravelerReward(item, PlayerController.GetItemCount(item), (reward) => {
                var model = (ItemRewardModel)reward;

                // 詳細ビュー開く
                OpenDetailView(item, true);

                // On success the detail view was opened with isRecv true, which marks the treasure
                // claimed locally; the New badge clears when the accept dialog closes.
                UIController.OpenFishingAchieveAcceptDialog(
                    FishingAchieveAcceptDialog.AcceptType.Accept,
                    delegate () {
                        icon.SetNew(false);
                    }
                );
            },
            (error) => {
                // On failure the detail view still opens, but the treasure is not marked claimed,
                // so a later tap tries the claim again.
                OpenDetailView(item, false);

                // ネットワークエラー
                UIController.OpenFishingAchieveAcceptDialog(
                    FishingAchieveAcceptDialog.AcceptType.NetworkError,
                    delegate () {
                    }
                );
            });
        }
    }

    /// <summary>
    /// When isRecv is true, the treasure is marked claimed in TravelerController before the view
    /// grows in over 0.2 s.
    /// </summary>
    void OpenDetailView(ItemList item, bool isRecv) {
        // 詳細ビュー
        m_detail.Initialize(TravelerController.I.GetTreasureParam(item));
        if (isRecv) {
            TravelerController.I.SetDictionaryReceived(item);
        }
        StartCoroutine(OnViewDetail(0.2f, true));
    }

    //--------------------------------
    //スクロールシークエンス。
    //--------------------------------
    void UpdateScroll() {

        //シークエンスはタッチ用。
        if(m_isTouchBegin == false) {
            // Skipped on the update in which a touch begins, so the first delta is measured from
            // the next move.
            if(m_isTouch) {
                // Per-update drag delta; m_beginPos then moves forward, so the next delta is
                // relative to this position.
                m_prevMove = m_inputPos - m_beginPos;
                m_beginPos = m_inputPos;
                if(m_hintDialog.gameObject.activeInHierarchy) {
                    m_hintDialog.AddScroll(Vector3.up * Mathf.Min(SCROLL_MAX_SPEED, Mathf.Max(-SCROLL_MAX_SPEED, m_prevMove.y)));
                }
                // Each drag update resets the inertia timer to the full SCROLL_TIME.
                m_scrollTime = SCROLL_TIME;
            } else if(Mathf.Abs(m_prevMove.y) > Util.Epsilon) {
                m_scrollTime -= Time.deltaTime;
                if(m_scrollTime <= 0.0f) {
                    // Inertia has ended; zeroing the move skips this branch until the next drag.
                    m_prevMove = Vector3.zero;
                } else {
                    // Division binds first: with SCROLL_TIME 1, an m_scrollTime of 0.75 gives
                    // progress 0.25. The easing receives that progress, the release speed
                    // m_prevMove.y and an end value of 0.
                    float a = Util.EasingCubicIn(SCROLL_TIME - m_scrollTime / SCROLL_TIME, m_prevMove.y, 0.0f);
                    if(m_hintDialog.gameObject.activeInHierarchy) {
                        m_hintDialog.AddScroll(Vector3.up * a);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Both positions start equal, so the first drag delta is measured from where the touch began.
    /// </summary>
    protected override void OnTouchBegin(Vector3 pos, RaycastHit obj) {
        if(obj.transform != m_subScrollCollision) {
            return;
        }
        m_isTouch = true;
        m_isTouchBegin = true;
        m_beginPos = pos;
        m_inputPos = pos;
    }

    protected override void OnTouchMove(Vector3 pos, RaycastHit obj) {
        if(obj.transform != m_subScrollCollision) {
            return;
        }
        m_isTouch = true;
        m_inputPos = pos;
    }

    protected override void OnTouchEnd(Vector3 pos, RaycastHit obj) {
        if(obj.transform != m_subScrollCollision) {
            return;
        }
        // m_prevMove is left as it is, so once no drag is reported, UpdateScroll continues with
        // inertia from the last delta.
        m_isTouch = false;
    }
}
