/*
 * Runs an accessory shop in which mannequins on scrolling shelves wear items from four sections:
 * coordinate sets, recommendations, head and body. Shelves are built from network-supplied row
 * lists, filtered by sale status and shop type. A shelf's mannequins are only generated once it
 * scrolls within ±650 of the view: CheckShowMannequinss walks CachedShelfScripts and starts one
 * coroutine per item, each waiting for its accessory info to load. Each LateUpdate reveals
 * mannequins whose loads have finished and sets load priority by distance from the UI camera. Taps
 * are routed by button object name: mannequins try items on through m_CachedWearingWear, and the
 * confirm buttons either dress at once or first open a purchase speech dialog, for one character
 * or for every cat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;

public class AccessoryShopDialog : AccessoryDialogBase
{
    /// <summary>
    /// Prefix of coordinate mannequin and button names, in the form prefix + head + "_" + body;
    /// ButtonReleased recognizes it and strips it to recover both names.
    /// </summary>
    protected static readonly string COORDINATE_NAME_TOP = "COORDINATE_";
    /// <summary>
    /// Prefix of recommendation mannequin and button names; stripping it leaves the bare accessory
    /// info name, which is the key in m_RecommendMannequins.
    /// </summary>
    protected static readonly string RECOMMEND_NAME_TOP = "RECOMMEND_";

    [SerializeField]
    private TextMeshHelper m_allSetButtonText;

    /// <summary>
    /// Inclusive on-screen window in scroll-local units, tested against scroll y plus shelf local
    /// y. For example, scroll y 300 with shelf y -800 gives -500, which is inside; shelf y -1000
    /// gives -700, which is outside.
    /// </summary>
    private readonly float SHOW_MANNEQUIN_MAX_HEIGHT = 650f;
    private readonly float SHOW_MANNEQUIN_MIN_HEIGHT = -650f;

    /// <summary>
    /// Backing list for CachedShelfScripts; it is null after ClearCachedShelfScripts until the
    /// property is read again.
    /// </summary>
    private List<AccessoryShopShelf> m_CachedShelfScripts;
    /// <summary>
    /// Lazily flattens all shelf scripts in a fixed order: coordinate, recommend, head, body. It
    /// refills only when empty, so with no shelves every read rebuilds (finding nothing). Once it
    /// is filled, shelves added later are not picked up until ClearCachedShelfScripts drops the
    /// list.
    /// </summary>
    private List<AccessoryShopShelf> CachedShelfScripts
    {
        get
        {
            if (m_CachedShelfScripts == null)
            {
                m_CachedShelfScripts = new List<AccessoryShopShelf>();
            }

            if (m_CachedShelfScripts.Count == 0)
            {
                m_CachedShelfScripts.AddRange(GetShopShelfComponents(m_CoordinateShelfs, AccessoryShopShelf.ShelfType.COORDINATE));
                m_CachedShelfScripts.AddRange(GetShopShelfComponents(m_RecommendShelfs, AccessoryShopShelf.ShelfType.RECOMMEND));
                m_CachedShelfScripts.AddRange(GetShopShelfComponents(m_HeadShelfs, AccessoryShopShelf.ShelfType.HEAD));
                m_CachedShelfScripts.AddRange(GetShopShelfComponents(m_BodyShelfs, AccessoryShopShelf.ShelfType.BODY));
            }
            return m_CachedShelfScripts;
        }
    }

    /// <summary>
    /// Puts the game character's current accessories on the preview character, then seeds
    /// m_CachedWearingWear from them so the try-on starts from the present outfit.
    /// </summary>
    protected override void StartOpen()
    {
        base.StartOpen();

        m_UICharacterAccessory.SetAccessories(m_GameCharacterAccessory.GetAccessoryPrefabList(), false);
        m_UICharacterAnime.SyncAccessoryAnime(true);

        foreach (Accessory obj in m_GameCharacterAccessory.GetAccessoryList())
        {
            // 現在装着しているものを登録しておく
            WearAccessoryInfo wearAccessoryInfo = obj.wearAccessoryInfo;
            // Entries are keyed by info name and checked first, because Add would throw on a
            // duplicate key; when two accessories share one info, the first one registers.
            if (wearAccessoryInfo != null &&
                m_CachedWearingWear.ContainsKey(wearAccessoryInfo.name) == false)
            {
                m_CachedWearingWear.Add(wearAccessoryInfo.name, wearAccessoryInfo);
            }
        }

        m_OKButtonText.SetTextByKeyString("WEAR_UI_CHANGE", true);
        m_allSetButtonText.SetText(GameString.GetString("ACCESSORY_SHOP_ALL_CHANGE_BUTTON", false, true));

        // ボタンの初期化
        SetActiveWebButton(AccessoryNetworkHelper.m_IsShowAccessoryNews);
    }

    /// <summary>
    /// Turns the far camera off once the dialog is fully open; StartClose turns it back on.
    /// </summary>
    protected override void FinishOpen()
    {
        GameController.CameraFarOff();
    }

    /// <summary>
    /// The camera is restored, then the base close runs, then pending mannequin loads are cancelled
    /// and the shelf cache is dropped, so the next open rebuilds the shelf list from new shelves.
    /// </summary>
    protected override void StartClose()
    {
        GameController.CameraFarOn();

        base.StartClose();
        CancelLoad();
        // 以降の参照で積極キャッシュをしないようにする
        ClearCachedShelfScripts();
    }

    /// <summary>
    /// Destroys every mannequin and shelf in all four sections so the Generate methods rebuild from
    /// scratch. Each badge is moved back under the scroll object before the shelves are destroyed,
    /// because the Reposit methods parent it to shelf 0 and it would otherwise be destroyed along
    /// with that shelf.
    /// </summary>
    protected override void ReloadAssortment()
    {
        #region コーデショップ
        // 生成したマネキンの消去
        foreach (var mannequin in m_CoordinateMannequins.Values)
        {
            Object.Destroy(mannequin.gameObject);
        }
        // The dictionaries must be emptied because the generators and coroutines skip or reuse
        // keys that are already present.
        m_CoordinateMannequins.Clear();
        // バッジの消去
        m_Badges.Coordinate.transform.parent = m_ScrollObj.transform;
        // 棚の消去
        foreach (GameObject obj in m_CoordinateShelfs.Values)
        {
            Object.Destroy(obj.gameObject);
        }
        // Emptied so that GenerateCoordinateShelfs, which skips indices already present, creates
        // every shelf again.
        m_CoordinateShelfs.Clear();
        #endregion

        #region おすすめショップ
        // 生成したマネキンの消去
        foreach (var mannequin in m_RecommendMannequins.Values)
        {
            Object.Destroy(mannequin.gameObject);
        }
        m_RecommendMannequins.Clear();
        // バッジの消去
        m_Badges.Recommend.transform.parent = m_ScrollObj.transform;
        // 棚の消去
        foreach (GameObject obj in m_RecommendShelfs.Values)
        {
            Object.Destroy(obj.gameObject);
        }
        m_RecommendShelfs.Clear();
        #endregion

        #region 頭
        // 生成したマネキンの消去
        foreach (var mannequin in m_HeadMannequins.Values)
        {
            Object.Destroy(mannequin.gameObject);
        }
        m_HeadMannequins.Clear();
        // バッジの消去
        m_Badges.Head.transform.parent = m_ScrollObj.transform;
        // 棚の消去
        foreach (GameObject obj in m_HeadShelfs.Values)
        {
            Object.Destroy(obj.gameObject);
        }
        m_HeadShelfs.Clear();
        #endregion

        #region 胴
        // 生成したマネキンの消去
        foreach (var mannequin in m_BodyMannequins.Values)
        {
            Object.Destroy(mannequin.gameObject);
        }
        m_BodyMannequins.Clear();
        // バッジの消去
        m_Badges.Body.transform.parent = m_ScrollObj.transform;
        // 棚の消去
        foreach (GameObject obj in m_BodyShelfs.Values)
        {
            Object.Destroy(obj.gameObject);
        }
        m_BodyShelfs.Clear();
        #endregion
    }

    protected override void LoadRegisteredWearAccessoryInfo()
    {
        // ショップではRegister取得には該当しない
    }

    /// <summary>
    /// Routes by button object name. Mannequin buttons are renamed to match their mannequin, so the
    /// prefix checks catch mannequin taps; any unmatched button just refreshes the buy button text.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        base.ButtonReleased(iButton);

        if (iButton.name == "PositiveButton" || iButton.name == "AllSetButton") // 着せ替えるを押した時の処理
        {
            // AllSetButton targets every cat from CatController.GetAllCat; PositiveButton targets
            // only m_GameCharacterAccessory.
            var isAllCatWear = (iButton.name == "AllSetButton");

            // Both lists are snapshots taken at release time. The purchase path's callback dresses
            // from these snapshots, while the no-purchase path reads m_CachedWearingWear only when
            // its callback runs.
            List<WearAccessoryInfo> buyTargets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            // 既に所持している部位のオブジェクトを削除処理としてリストに渡しておく
            List<WearAccessoryInfo> haveTargets = GetHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            // ボタンの文言を変更する
            UpdateBuyButton(buyTargets);
            // Captured by the callbacks below, so they act on the characters chosen when the
            // button was released.
            List<CharacterAccessoryManager> charaList = new List<CharacterAccessoryManager>();
            if (isAllCatWear)
            {
                foreach (Character chara in CatController.GetAllCat())
                {
                    charaList.Add(chara.m_AccessoryManager);
                }
            }
            else
            {
                charaList.Add(m_GameCharacterAccessory);
            }

            // 購入対象が存在していなければ
            if (buyTargets.Count == 0)
            {
                // 購入確認を行わずに、着せ替えのみを行い、ダイアログを閉じる
                System.Action onClickPositiveButton = () =>
                {
                    // Every target is stripped before the cached wear is applied, so nothing
                    // outside m_CachedWearingWear survives; with an empty cache the character is
                    // left bare. Visibility is requested after each wear is set.
                    foreach (var chara in charaList)
                    {
                        // 着せ替える前に一度全部外しておく
                        chara.UnSetAccessoryAll();
                        // 現在装着しているものを上書きして行く
                        if (m_CachedWearingWear.Count != 0)
                        {
                            foreach (var obj in m_CachedWearingWear.Values)
                            {
                                chara.SetAccessories(obj.AccessoryList, true);
                                chara.ReqVisibleOnLoadComplete();
                            }
                        }
                    }
                    // Closes this dialog by its object name; on the all-cat path this happens only
                    // when the confirmation dialog invokes the action.
                    UIController.CloseDialog(name);
                };

                // For all cats, a confirmation dialog holds the action and runs it from its own
                // positive button; a single character is dressed immediately.
                if (isAllCatWear)
                {
                    m_OKButtonText.SetTextByKeyString("WEAR_UI_CHANGE", true);
                    UIController.sInstance.OpenDialogAccessoryAllSet(onClickPositiveButton);
                }
                else
                {
                    onClickPositiveButton();
                }
            }
            else
            {
                PrintLogCached();

                // Passes the items to buy plus three callbacks. The first receives one
                // WearAccessoryInfo and re-dresses the preview with it; the second is
                // EmptyCallback; the third builds the dressing action from the snapshots, running
                // it directly or through the all-cat confirmation.
                UIController.sInstance.OpenDialogAccessorySpeech(
                buyTargets,
                (wearAccessoryInfo) =>
                {
                    // Clears whatever UnSetSamePart removes before the item's accessories are set,
                    // so they are not layered on what was there. The price refresh afterwards
                    // looks up the info's object name among the recommend, head and body
                    // mannequins only.
                    m_GameCharacterAccessory.UnSetSamePart(wearAccessoryInfo);
                    m_GameCharacterAccessory.SetAccessories(wearAccessoryInfo.AccessoryList, true);
                    SetWearMannequinPrice(wearAccessoryInfo.gameObject.name);
                },
                this.EmptyCallback,
                () =>
                {

                    System.Action onClickPositiveButtonOption = () =>
                    {
                        foreach (var chara in charaList)
                        {
                            // 着せ替える前に一度全部外しておく
                            chara.UnSetAccessoryAll();
                            // 現在装着しているものを上書きして行く
                            foreach (var obj in haveTargets)
                            {
                                // Owned items are applied first and bought items after, each
                                // preceded by UnSetSamePart, so a bought item is applied after any
                                // owned one on the same part.
                                chara.UnSetSamePart(obj);
                                chara.SetAccessories(obj.AccessoryList, true);
                            }
                            foreach (var obj in buyTargets)
                            {
                                chara.UnSetSamePart(obj);
                                chara.SetAccessories(obj.AccessoryList, true);
                            }
                            // Visibility is requested once per character after all items are set,
                            // unlike the no-purchase path, which requests it per cached wear.
                            chara.ReqVisibleOnLoadComplete();
                        }
                        // ポップアップを閉じる
                        UIController.CloseDialog(name);
                    };

                    if (isAllCatWear)
                    {
                        m_OKButtonText.SetTextByKeyString("WEAR_UI_CHANGE", true);
                        UIController.sInstance.OpenDialogAccessoryAllSet(onClickPositiveButtonOption);
                    }
                    else
                    {
                        onClickPositiveButtonOption();
                    }
                }
                );
            }
        }
        else if (iButton.name.IndexOf(RECOMMEND_NAME_TOP) == 0) // マネキンを押した時の処理
        {
            // The stripped name is the info name; while that mannequin is still loading, the tap
            // only plays the close sound (if a SoundManager instance exists) and is ignored.
            if (!CheckLoadComplete(iButton.name.Replace(RECOMMEND_NAME_TOP, string.Empty)))
            {
                if (EL_Singleton<SoundManager>.GetInstance() != null)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonClose);
                }
                return;
            }

            // Tries the single item on; OnTapRecommendMannequin searches the accessory tables in a
            // fixed order.
            OnTapRecommendMannequin(iButton.name.Replace(RECOMMEND_NAME_TOP, string.Empty));

            // After the try-on changes, the buy button text is rebuilt from whatever
            // GetNotHavingWearAccessoryInfo returns for the current cache.
            List<WearAccessoryInfo> buyTargets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            UpdateBuyButton(buyTargets);

            // 現在のボタン書き換え
            List<WearAccessoryInfo> targets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            UpdateBuyButton(targets);
        }
        else if (iButton.name.IndexOf(COORDINATE_NAME_TOP) == 0) // マネキンを押した時の処理
        {
            // 上下服判定
            var names = iButton.name.Replace(COORDINATE_NAME_TOP, string.Empty).Split('_');

            // For example, "COORDINATE_hatA_shirtB" strips to "hatA_shirtB" and splits into
            // ["hatA", "shirtB"]. The load check joins these as "hatAshirtB", with no separator,
            // which matches the m_CoordinateMannequins key.
            if (!CheckLoadComplete(names[0] + names[1]))
            {
                if (EL_Singleton<SoundManager>.GetInstance() != null)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonClose);
                }
                return;
            }

            OnTapCoordinateMannequin(names[0], names[1]);

            List<WearAccessoryInfo> buyTargets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            UpdateBuyButton(buyTargets);

            // 現在のボタン書き換え
            List<WearAccessoryInfo> targets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            UpdateBuyButton(targets);
        }
        else if (iButton.name == "CopyButton")
        {
            // Hides this dialog's object instead of closing it, so StartClose (camera restore,
            // load cancel, cache clear) does not run here; touch input is re-enabled for the copy
            // dialog.
            UIController.sInstance.OpenDialogAccessoryCopy(this);
            TouchController.m_TouchableFlag = true;
            gameObject.SetActive(false);
        }
        else if (iButton.name == "AnchorButton_Closet")
        {
            // The try-on cache is emptied before switching, so the closet is opened for the same
            // character with nothing left staged in this dialog.
            m_CachedWearingWear.Clear();
            UIController.CloseDialog(name);
            UIController.OpenDialogAccessoryCloset(m_GameCharacter);
        }
        else if (iButton.name == "AnchorButton_Web")
        {
            // The button only shows when AccessoryNetworkHelper.m_IsShowAccessoryNews was true at
            // open.
            UIController.sInstance.OpenNewsDialog("/accessory/show");
        }
        else
        {
            List<WearAccessoryInfo> targets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList());
            UpdateBuyButton(targets);
        }
    }

    public override bool IsMoneyEnable() { return false; }

    public override bool IsBackgroundEnable() { return false; }

    #region コーデショップ
    /// <summary>
    /// Creates one shelf per filtered coordinate row and skips indices that already exist, so
    /// repeated calls only add missing shelves. Zero rows yields no coordinate shelves, and then
    /// RepositCoordinateBadge hides the badge.
    /// </summary>
    protected override void GenerateCoordinateShelfs()
    {
        var enableShelf = GetEnableCoordinateShelfItems(AccessoryNetworkHelper.GetCoordinateSpace());
        var shelfCount = Mathf.Max(0, enableShelf.Count);

        for (var i = 0; i < shelfCount; ++i)
        {
            // 既に生成済みなら正しいものである証拠である
            if (m_CoordinateShelfs.ContainsKey(i) == true)
            {
                continue;
            }

            GameObject prefabShelf = Instantiate(m_Prefabs.CoordinateShelf.gameObject);
            Transform tranShelf = prefabShelf.transform;
            tranShelf.parent = m_ScrollObj.transform;
            // Shelf i sits at SHELF_POSITION_COEFFICIENT.y times i, so shelves stack by equal
            // steps; recommend shelves continue the sequence after the coordinate count.
            tranShelf.localPosition = new Vector3(
                SHELF_POSITION_COEFFICIENT.x,
                SHELF_POSITION_COEFFICIENT.y * i,
                SHELF_POSITION_COEFFICIENT.z);
            tranShelf.localScale = Vector3.one;

            CoordinateShelf scriptCoordinateShelf = prefabShelf.transform.GetComponent<CoordinateShelf>();
            // Only the first coordinate shelf shows its label.
            if (i == 0)
            {
                scriptCoordinateShelf.ShowLabel();
            }
            else
            {
                scriptCoordinateShelf.HideLabel();
            }


            m_CoordinateShelfs.Add(i, prefabShelf);
        }
    }

    /// <summary>
    /// Setting Transform.parent keeps the world transform, so local position and scale are
    /// reassigned to place the badge at BADGE_POSITION_OFFSET on shelf 0.
    /// </summary>
    protected override void RepositCoordinateBadge()
    {
        if (m_CoordinateShelfs.Count == 0)
        {
            m_Badges.Coordinate.SetActive(false);
        }
        else
        {
            m_Badges.Coordinate.SetActive(true);
            var tran = m_Badges.Coordinate.transform;
            tran.parent = m_CoordinateShelfs[0].transform;
            tran.localPosition = BADGE_POSITION_OFFSET;
            tran.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// コーデショップのマネキン生成
    /// </summary>
    /// <param name="height">高さ</param>
    private void GenerateCoordinateMannequin(int height)
    {
        var enableShelf = GetEnableCoordinateShelfItems(AccessoryNetworkHelper.GetCoordinateSpace());

        if (height < enableShelf.Count)
        {
            var items = enableShelf[height];

            for (var i = 0; i < items.items.Count; ++i)
            {
                var head = (ItemList)items.items[i].headId;
                var body = (ItemList)items.items[i].bodyId;
                StartCoroutine(_GenerateCoordinateMannequinSingle(items, head, body, height, i));
            }
        }
        else
        {
            Debug.LogError("Invalid height.");
        }
    }
    /// <summary>
    /// Requests the head info, then the body info, polling once per frame for each. weight is the
    /// item's column within the row, and height selects the parent shelf.
    /// </summary>
    private IEnumerator _GenerateCoordinateMannequinSingle(AccessoryCoordinateShelfModel enableShelf, ItemList headItemList, ItemList bodyItemList, int height, int weight)
    {
        // アクセサリーの取得
        var headRequest = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(headItemList);
        while (headRequest.isDone == false)
        {
            yield return null;
        }

        // アクセサリーの取得
        var bodyRequest = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(bodyItemList);
        while (bodyRequest.isDone == false)
        {
            yield return null;
        }

        var headInfo = headRequest.asset as WearAccessoryInfo;
        var bodyInfo = bodyRequest.asset as WearAccessoryInfo;

        // 既に生成済みなら正しいものである証拠である
        if (m_CoordinateMannequins.ContainsKey(headInfo.name + bodyInfo.name) == true)
        {
            // A mannequin that already exists is only reset, which makes a refresh pass idempotent
            // instead of duplicating mannequins.
            AccessoryMannequin mannequin = m_CoordinateMannequins[headInfo.name + bodyInfo.name];
            mannequin.NormalCharacterAccessoryManager.Reset();
        }
        else
        {
            // マネキンの生成
            AccessoryMannequin mannequin = (AccessoryMannequin)Instantiate(m_Prefabs.AccessoryMannequin);
            Transform tran = mannequin.transform;
            // 必要なオブジェクトをセット
            tran.name = COORDINATE_NAME_TOP + headInfo.name + "_" + bodyInfo.name;
            // The shelf for height must already be in m_CoordinateShelfs; GenerateCoordinateShelfs
            // has to run before mannequins are generated.
            tran.parent = m_CoordinateShelfs[height].transform;
            tran.localScale = Vector3.one;
            // Places item weight out of the row's item count along the shelf.
            tran.localPosition = GetDisplayPosition(weight, enableShelf.items.Count);
            mannequin.NormalCharacterButton.gameObject.name = tran.name;
            headInfo.AccessoryList.ForEach(obj =>
            {
                mannequin.NormalCharacterAccessoryManager.SetAccessory(obj, false);
                mannequin.SyncAccessoryAnime();
            });
            bodyInfo.AccessoryList.ForEach(obj =>
            {
                mannequin.NormalCharacterAccessoryManager.SetAccessory(obj, false);
                mannequin.SyncAccessoryAnime();
            });
            mannequin.NormalCharacter.SetLeft();
            mannequin.NormalCharacterButton.CallBackClass = this.gameObject;
            mannequin.NormalCharacterButton.SetDefaultScale(new Vector3(100f, 100f, 1f));
            // Coordinate mannequins hide their price; recommend mannequins show it through
            // SetWearMannequinPrice.
            mannequin.ToHidePrice();
            SetWearMannequinCoordinate(mannequin);
            SetWearMannequinSpecialPose(headInfo, bodyInfo, mannequin);
            mannequin.NormalCharacterAnimeManager.SyncAccessoryAnime(true);

            m_CoordinateMannequins.Add(headInfo.name + bodyInfo.name, mannequin);
            // New mannequins end reset, like reused ones; the StartLoad calls in
            // CheckShowMannequinss are what begin loading while the shelf is in view.
            mannequin.NormalCharacterAccessoryManager.Reset();
        }

        yield return null;
    }

    /// <summary>
    /// Keeps a head/body pair only when both are on sale, both have item params, and both are
    /// ACCESSORIES_BUYABLE; rows left empty are dropped. For source rows [A,B] and [C] where C
    /// fails, the result is one row, [A,B], so indices can shift.
    /// </summary>
    private List<AccessoryCoordinateShelfModel> GetEnableCoordinateShelfItems(List<AccessoryCoordinateShelfModel> baseSpace)
    {
        var retSpace = new List<AccessoryCoordinateShelfModel>();

        foreach (var row in baseSpace)
        {
            // Only items is filled on the new row model; no other field of the source row is
            // copied.
            var addRow = new AccessoryCoordinateShelfModel();
            addRow.items = new List<AccessoryCoordinateParts>();
            foreach (var item in row.items)
            {
                var headItemList = (ItemList)item.headId;
                var bodyItemList = (ItemList)item.bodyId;

                var headIsSalesEnable = EL_Singleton<AccessoryManager>.GetInstance().IsSalesEnable(headItemList);
                var bodyIsSalesEnable = EL_Singleton<AccessoryManager>.GetInstance().IsSalesEnable(bodyItemList);
                if (headIsSalesEnable == false)
                {
                    continue;
                }

                if (bodyIsSalesEnable == false)
                {
                    continue;
                }

                var headItemListParam = GameController.GetItemParam(headItemList);
                var bodyItemListParam = GameController.GetItemParam(bodyItemList);

                if (headItemListParam == null)
                {
                    continue;
                }
                if (headItemListParam.ShopType != ShopType.ACCESSORIES_BUYABLE)
                {
                    continue;
                }

                if (bodyItemListParam == null)
                {
                    continue;
                }
                if (bodyItemListParam.ShopType != ShopType.ACCESSORIES_BUYABLE)
                {
                    continue;
                }

                addRow.items.Add(item);
            }

            if (0 < addRow.items.Count())
            {
                retSpace.Add(addRow);
            }
        }

        return retSpace;
    }
    #endregion

    #region おすすめショップ
    /// <summary>
    /// Follows the same incremental pattern as the coordinate shelves, but keeps at least one shelf
    /// and places shelves below the coordinate ones. With 3 coordinate shelves, recommend shelf 0
    /// sits at coefficient y times 3.
    /// </summary>
    protected override void GenerateRecommendShelfs()
    {
        var enableShelf = GetEnableRecommendShelfItems(AccessoryNetworkHelper.GetRecommendSpace());
        // With zero filtered rows the section still gets one shelf, so its badge is shown.
        var shelfCount = Mathf.Max(1, enableShelf.Count);

        for (int i = 0; i < shelfCount; ++i)
        {
            // 既に生成済みなら正しいものである証拠である
            if (m_RecommendShelfs.ContainsKey(i) == true)
            {
                continue;
            }

            GameObject prefabShelf = Instantiate(m_Prefabs.RecommendShelf);
            Transform tranShelf = prefabShelf.transform;
            tranShelf.parent = m_ScrollObj.transform;

            // コーデの棚の分だけ下にずらしておく
            tranShelf.localPosition = new Vector3(
                SHELF_POSITION_COEFFICIENT.x,
                SHELF_POSITION_COEFFICIENT.y * (i + m_CoordinateShelfs.Count),
                SHELF_POSITION_COEFFICIENT.z);
            tranShelf.localScale = Vector3.one;

            m_RecommendShelfs.Add(i, prefabShelf);
        }
    }

    /// <summary>
    /// Attaches the badge to recommend shelf 0 and resets local position and scale after the
    /// reparent; with no shelves the badge is hidden.
    /// </summary>
    protected override void RepositRecommendBadge()
    {
        if (m_RecommendShelfs.Count == 0)
        {
            m_Badges.Recommend.SetActive(false);
        }
        else
        {
            m_Badges.Recommend.SetActive(true);
            Transform tran = m_Badges.Recommend.transform;
            tran.parent = m_RecommendShelfs[0].transform;
            tran.localPosition = BADGE_POSITION_OFFSET;
            tran.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// While the state is OPEN, in-view shelves are regenerated every frame. After FINISH_OPEN or
    /// OPENED they are only shown or reset, and during auto-scrolling no visibility pass runs at
    /// all.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (GetState() == PanelState.OPEN)
        {
            CheckShowMannequinss(true);
        }

        if (!m_IsAutoScrolling)
        {
            if (GetState() == PanelState.FINISH_OPEN ||
                GetState() == PanelState.OPENED)
            {
                CheckShowMannequinss(false);
            }
        }
    }

    #endregion

    #region シェルフコンポーネント系
    /// <summary>
    /// Reads shelfs[i] by key, so keys must run contiguously from 0, as the generators add them.
    /// Each shelf is stamped with its index and type so GenerateMannequinFromShelf can map it back.
    /// </summary>
    private List<AccessoryShopShelf> GetShopShelfComponents(Dictionary<int, GameObject> shelfs, AccessoryShopShelf.ShelfType type)
    {
        var ret = new List<AccessoryShopShelf>();
        for (int i = 0; i < shelfs.Count; ++i)
        {
            AccessoryShopShelf shelf = shelfs[i].GetComponent<AccessoryShopShelf>();
            shelf.m_Index = i;
            shelf.m_Type = type;
            ret.Add(shelf);
        }
        return ret;
    }
    /// <summary>
    /// A shelf with no mannequins generates them once it enters the window. A shelf with mannequins
    /// regenerates only in refresh mode, then starts loading each mannequin while in view and
    /// resets each one otherwise, so scrolling away and back restarts loading.
    /// </summary>
    private void CheckShowMannequinss(bool isRefresh)
    {
        // スクロールの位置
        var scrollPosition = m_ScrollObj.transform.localPosition.y;
        foreach (var scriptShelf in CachedShelfScripts)
        {
            var position = scrollPosition + scriptShelf.CachedTransform.localPosition.y;
            // 画面内に入っているか
            var isInScroll = SHOW_MANNEQUIN_MAX_HEIGHT >= position && position >= SHOW_MANNEQUIN_MIN_HEIGHT;

            if (scriptShelf.CachedMannequins.Count == 0)
            {
                // 初回なので生成
                if (isInScroll)
                {
                    GenerateMannequinFromShelf(scriptShelf);
                }
            }
            else
            {
                // Refresh mode reruns the coroutines, which find the existing keys, so recommend
                // prices get refreshed and mannequins are reset rather than duplicated.
                if (isRefresh)
                {
                    if (isInScroll)
                    {
                        GenerateMannequinFromShelf(scriptShelf);
                    }
                }

                // マネキンを見せていい時と悪い時で処理を切り替え
                foreach (var mannequin in scriptShelf.CachedMannequins)
                {
                    if (isInScroll)
                    {
                        mannequin.NormalCharacterAccessoryManager.StartLoad();
                    }
                    else
                    {
                        mannequin.NormalCharacterAccessoryManager.Reset();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shelf types that match no case generate nothing.
    /// </summary>
    private void GenerateMannequinFromShelf(AccessoryShopShelf shelf)
    {
        switch (shelf.m_Type)
        {
            case AccessoryShopShelf.ShelfType.COORDINATE:
                GenerateCoordinateMannequin(shelf.m_Index);
                break;

            case AccessoryShopShelf.ShelfType.RECOMMEND:
                GenerateRecommendMannequin(shelf.m_Index);
                break;

            case AccessoryShopShelf.ShelfType.HEAD:
                GenerateHeadMannequin(shelf.m_Index);
                break;

            case AccessoryShopShelf.ShelfType.BODY:
                GenerateBodyMannequin(shelf.m_Index);
                break;
        }
    }

    /// <summary>
    /// Each shelf script is cleared and the list dropped; the next read of CachedShelfScripts
    /// rebuilds the list and restamps index and type.
    /// </summary>
    private void ClearCachedShelfScripts()
    {
        if (m_CachedShelfScripts == null)
        {
            return;
        }

        foreach (var obj in m_CachedShelfScripts)
        {
            obj.Clear();
        }
        m_CachedShelfScripts = null;
    }

    #endregion

    /// <summary>
    /// Runs after this frame's Update, so priorities and visibility reflect the loads that
    /// CheckShowMannequinss just started or reset.
    /// </summary>
    void LateUpdate()
    {
        UpdatePriority();
    }

    /// <summary>
    /// Cancels in-flight accessory loads for all four mannequin groups; StartClose calls it before
    /// the shelf cache is dropped.
    /// </summary>
    private void CancelLoad()
    {
        CancelLoad(m_CoordinateMannequins);
        CancelLoad(m_RecommendMannequins);
        CancelLoad(m_HeadMannequins);
        CancelLoad(m_BodyMannequins);
    }

    /// <summary>
    /// Mannequins with no character or accessory manager are skipped.
    /// </summary>
    private void CancelLoad(Dictionary<string, AccessoryMannequin> dic)
    {
        // 安全装置
        if (dic == null)
        {
            return;
        }

        if (dic.Count <= 0)
        {
            return;
        }

        foreach (var obj in dic)
        {
            if (obj.Value.NormalCharacter != null &&
                obj.Value.NormalCharacter.m_AccessoryManager != null)
            {
                obj.Value.NormalCharacter.m_AccessoryManager.CancelLoad();
            }
        }
    }
    /// <summary>
    /// Coordinate mannequins are passed with fast set, so any coordinate mannequin still loading
    /// gets IMMEDIATE priority wherever it is.
    /// </summary>
    private void UpdatePriority()
    {
        // 下に表示されている新しいパーツ達からロードする
        UpdatePriority(m_BodyMannequins);

        // 次点で装飾系
        UpdatePriority(m_HeadMannequins);

        // おすすめは画面内優先で装備を出すので最後
        UpdatePriority(m_RecommendMannequins);

        // コーデは常に優先
        UpdatePriority(m_CoordinateMannequins, true);
    }

    /// <summary>
    /// Loaded mannequins get their body shown, and ReqVisible is sent only when SetBodyVisible
    /// reports true. Unloaded ones are hidden and prioritized by world y distance from the UI
    /// camera: with the camera at 0, y 420 gets IMMEDIATE and y 620 gets HIGH.
    /// </summary>
    private void UpdatePriority(Dictionary<string, AccessoryMannequin> dic, bool fast = false)
    {
        // 安全装置
        if (dic == null)
        {
            return;
        }

        if (dic.Count <= 0)
        {
            return;
        }

        if (m_ScrollObj == null)
        {
            return;
        }

        Camera targetCamera = UICamera.Get();
        if (targetCamera == null)
        {
            return;
        }

        foreach (var obj in dic)
        {
            if (obj.Value.NormalCharacter != null &&
                obj.Value.NormalCharacter.m_AccessoryManager != null)
            {
                bool isError = false;
                // ロード完了したものは表示する
                if (obj.Value.NormalCharacter.m_AccessoryManager.IsLoadComplete(out isError))
                {
                    // ロード完了していたら表示する
                    if (obj.Value.SetBodyVisible(true))
                    {
                        obj.Value.NormalCharacter.m_AccessoryManager.ReqVisible();
                    }
                }
                else
                {
                    obj.Value.SetBodyVisible(false);
                    // ロード完了してないものは
                    var position = obj.Value.transform.position;
                    if (Mathf.Abs(position.y - targetCamera.transform.position.y) <= 500 || fast)
                    {
                        // 画面内のスクロール用のレイヤーの範囲内に入っているものだけは高最優先にする
                        obj.Value.NormalCharacter.m_AccessoryManager.SetPriority(ResourceLoader.PRIORITY.IMMEDIATE);
                    }
                    else
                    {
                        // 画面外なら低優先
                        obj.Value.NormalCharacter.m_AccessoryManager.SetPriority(ResourceLoader.PRIORITY.HIGH);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refilters the recommend rows and starts one coroutine per item on row height; an
    /// out-of-range index is logged.
    /// </summary>
    private void GenerateRecommendMannequin(int height)
    {
        var enableShelf = GetEnableRecommendShelfItems(AccessoryNetworkHelper.GetRecommendSpace());
        if (height < enableShelf.Count)
        {
            var items = enableShelf[height];

            for (var i = 0; i < items.items.Count; ++i)
            {
                // Recommend row items are plain ints cast to ItemList.
                var item = (ItemList)items.items[i];
                StartCoroutine(_GenerateRecommendMannequinSingle(items, item, height, i));
            }
        }
        else
        {
            Debug.LogError("Invalid height.");
        }
    }

    /// <summary>
    /// Waits for one info request, then either refreshes and resets the existing mannequin keyed by
    /// the info name or builds a new one under shelf height.
    /// </summary>
    private IEnumerator _GenerateRecommendMannequinSingle(AccessoryRecommendShelfModel enableShelf, ItemList itemList, int height, int weight)
    {
        // アクセサリーの取得
        var request = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(itemList);
        while (request.isDone == false)
        {
            yield return null;
        }

        WearAccessoryInfo accessoryInfo = request.asset as WearAccessoryInfo;

        if (m_RecommendMannequins.ContainsKey(accessoryInfo.name) == true)
        {
            // A reused mannequin has its price rewritten, so an item bought since it was built
            // shows as sold out after a refresh pass.
            AccessoryMannequin mannequin = m_RecommendMannequins[accessoryInfo.name];
            // 価格だけ書き換え対応
            SetWearMannequinPrice(accessoryInfo.name, mannequin);

            // 削除
            mannequin.NormalCharacterAccessoryManager.Reset();
        }
        else
        {
            // マネキンの生成
            AccessoryMannequin mannequin = (AccessoryMannequin)Instantiate(m_Prefabs.AccessoryMannequin);
            // 必要なオブジェクトをセット
            Transform tran = mannequin.transform;
            // The object is named prefix + info name, but the dictionary key is the bare info
            // name, which is what SetWearMannequinPrice(string) and OnTapRecommendMannequin
            // receive.
            tran.name = RECOMMEND_NAME_TOP + accessoryInfo.name;
            tran.parent = m_RecommendShelfs[height].transform;
            tran.localScale = Vector3.one;
            tran.localPosition = GetDisplayPosition(weight, enableShelf.items.Count);
            mannequin.NormalCharacterButton.gameObject.name = tran.name;
            accessoryInfo.AccessoryList.ForEach(obj =>
            {
                mannequin.NormalCharacterAccessoryManager.SetAccessory(obj, false);
                mannequin.SyncAccessoryAnime();
            });
            mannequin.NormalCharacter.SetLeft();
            mannequin.NormalCharacterButton.CallBackClass = this.gameObject;
            mannequin.NormalCharacterButton.SetDefaultScale(new Vector3(100f, 100f, 1f));
            SetWearMannequinPrice(accessoryInfo.name, mannequin);
            SetWearMannequinRecommend(mannequin);
            SetWearMannequinSpecialPose(accessoryInfo, mannequin);
            mannequin.NormalCharacterAnimeManager.SyncAccessoryAnime(true);

            m_RecommendMannequins.Add(accessoryInfo.name, mannequin);
            mannequin.NormalCharacterAccessoryManager.Reset();
        }

        yield return null;
    }

    /// <summary>
    /// Keeps on-sale items that have params: ACCESSORIES_BUYABLE always, and ACCESSORIES_NONBUYABLE
    /// only when the player owns at least one. Any other shop type and any empty row are dropped.
    /// </summary>
    private List<AccessoryRecommendShelfModel> GetEnableRecommendShelfItems(List<AccessoryRecommendShelfModel> baseSpace)
    {
        var retSpace = new List<AccessoryRecommendShelfModel>();

        foreach (var row in baseSpace)
        {
            var addRow = new AccessoryRecommendShelfModel();
            addRow.items = new List<int>();
            foreach (var item in row.items)
            {
                var itemList = (ItemList)item;

                if (EL_Singleton<AccessoryManager>.GetInstance().IsSalesEnable(itemList) == false)
                {
                    continue;
                }

                var param = GameController.GetItemParam(itemList);
                if (param != null)
                {
                    if (param.ShopType == ShopType.ACCESSORIES_BUYABLE)
                    {
                        addRow.items.Add(item);
                    }
                    else if (param.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
                    {
                        // 期間限定の場合は持っている場合のみ表示する
                        if (0 < PlayerController.GetItemCount(itemList))
                        {
                            addRow.items.Add(item);
                        }
                    }
                }
            }

            if (0 < addRow.items.Count)
            {
                retSpace.Add(addRow);
            }
        }

        return retSpace;
    }

    #region マネキン共通生成

    /// <summary>
    /// Checks recommend, then head, then body mannequins, and the first match wins. Coordinate
    /// mannequins are never found here, and an unknown name does nothing.
    /// </summary>
    protected void SetWearMannequinPrice(string name)
    {
        if (m_RecommendMannequins.ContainsKey(name))
        {
            SetWearMannequinPrice(name, m_RecommendMannequins[name]);
        }
        else if (m_HeadMannequins.ContainsKey(name))
        {
            SetWearMannequinPrice(name, m_HeadMannequins[name]);
        }
        else if (m_BodyMannequins.ContainsKey(name))
        {
            SetWearMannequinPrice(name, m_BodyMannequins[name]);
        }
    }

    /// <summary>
    /// With a held count of exactly 0 the mannequin shows in stock with a Ruby or Coin price,
    /// chosen by isRuby. For example, 0 held with isRuby false shows the price as Coin; 1 held
    /// shows sold out.
    /// </summary>
    protected override void SetWearMannequinPrice(string name, AccessoryMannequin mannequin)
    {
        var itemName = GameController.GetItemNameByName(name);
        if (PlayerController.GetItemCount(itemName) == 0)
        {
            // 在庫有
            mannequin.ToInStock();

            var priceParam = GameController.sInstance.m_ItemList.GetPrice(itemName);
            if (priceParam.isRuby == true)
            {
                mannequin.SetPrice(priceParam.count, "Ruby");
            }
            else
            {
                mannequin.SetPrice(priceParam.count, "Coin");
            }
        }
        else
        {
            // 所持
            mannequin.ToSoldOut();
        }
    }

    /// <summary>
    /// Coordinate mannequins receive the same marker as recommendations through EnableRecommend.
    /// </summary>
    protected void SetWearMannequinCoordinate(AccessoryMannequin mannequin)
    {
        mannequin.EnableRecommend();
    }

    protected void SetWearMannequinRecommend(AccessoryMannequin mannequin)
    {
        mannequin.EnableRecommend();
    }

    /// <summary>
    /// Resolves the head name through the Head, Eye and Mouth tables and the body name through
    /// BodyUp and BodyDown, taking the first non-null entry. The tap is forwarded only when both
    /// names resolve; otherwise it is ignored.
    /// </summary>
    protected void OnTapCoordinateMannequin(string headName, string bodyName)
    {
        WearAccessoryInfo wearHead = null;
        WearAccessoryInfo wearBody = null;

        if (EL_Singleton<AccessoryManager>.GetInstance().Head[headName] != null)
        {
            wearHead = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Head[headName].asset;
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().Eye[headName] != null)
        {
            wearHead = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Eye[headName].asset;
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().Mouth[headName] != null)
        {
            wearHead = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Mouth[headName].asset;
        }

        if (EL_Singleton<AccessoryManager>.GetInstance().BodyUp[bodyName] != null)
        {
            wearBody = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().BodyUp[bodyName].asset;
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().BodyDown[bodyName] != null)
        {
            wearBody = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().BodyDown[bodyName].asset;
        }

        if (wearHead != null && wearBody != null)
        {
            OnTapMannequin(wearHead, wearBody);
        }
    }

    /// <summary>
    /// Searches Head, Eye, Mouth, BodyUp and BodyDown in that order and passes on the first hit; a
    /// name found in none does nothing.
    /// </summary>
    protected void OnTapRecommendMannequin(string wearName)
    {
        if (EL_Singleton<AccessoryManager>.GetInstance().Head[wearName] != null)
        {
            OnTapMannequin((WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Head[wearName].asset);
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().Eye[wearName] != null)
        {
            OnTapMannequin((WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Eye[wearName].asset);
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().Mouth[wearName] != null)
        {
            OnTapMannequin((WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Mouth[wearName].asset);
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().BodyUp[wearName] != null)
        {
            OnTapMannequin((WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().BodyUp[wearName].asset);
        }
        else if (EL_Singleton<AccessoryManager>.GetInstance().BodyDown[wearName] != null)
        {
            OnTapMannequin((WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().BodyDown[wearName].asset);
        }
    }

    #endregion

    #region ボタン制御
    /// <summary>
    /// The path is relative to this dialog's transform, and a missing child is ignored.
    /// </summary>
    private void SetActiveWebButton(bool value)
    {
        // Webボタンの表示を切り替える
        var buttonObj = transform.FindChild("Header/AnchorButton_Web");
        if (buttonObj != null)
        {
            buttonObj.gameObject.SetActive(value);
        }
    }
    #endregion
}
