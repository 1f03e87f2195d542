using System.Collections.Generic;
using UnityEngine;

public class AccessorySpeechDialog : DialogBase
{
    /// <summary>
    /// Groups the label and sprite references of one panel. m_Total supplies the price labels and
    /// sprites, and m_UIParts the name and sale end date texts.
    /// </summary>
    [System.Serializable]
    public class Parts
    {
        public TextMeshHelper nameText;

        public exSprite coinSprite;
        public TextMeshHelper coinPrice;

        public exSprite rubySprite;
        public TextMeshHelper rubyPrice;

        public TextMeshHelper saleEndDateText;
    }

    // 総額
    public Parts m_Total = null;
    public Transform m_EditorTotalTrans;

    // UI情報
    public Parts m_UIParts = null;
    public List<Transform> m_EditorPartsListTrans;

    // 装備用コントローラー
    [SerializeField] AccessoryMannequin m_AccessoryMannequin = null;

    // キャラクター情報
    [SerializeField] private CharacterAccessoryManager m_CharacterAccessory = null;
    [SerializeField] private CharacterAnimeManager m_CharacterAnime = null;

    // 購入時のエフェクト
    [SerializeField] private Vector3 m_PurchaseParticleUIPos;
    [SerializeField] private GameObject m_PurchaseParticleUIPrefab;
    [SerializeField] private GameObject m_SpecialMotion;

    [SerializeField] private TextMeshHelper m_CopyRightText;
    
    // 装備一覧
    List<WearAccessoryInfo> m_WearAccessoriesList = null;

    // 現在表示中の装備Index
    int m_CurrentWearAccesoryIndex = 0;

    // 有効化ボタンが押されたときの動作
    private System.Action<WearAccessoryInfo> m_OnAccept;

    // 無効化ボタンが押されたときの動作
    private System.Action m_OnCancel;

    // 購入完了時の動作
    private System.Action m_OnFinish;

    // ボタンロックフラグ
    private bool m_IsButtonLock = false;

    /// <summary>
    /// Name font sizes picked by the longest line of the item name: 18 characters or more use 7,
    /// exactly 17 use 9, exactly 16 use 10, and anything shorter uses 11.
    /// </summary>
    const int TEXT_MIN_SIZE = 9;
    const int TEXT_MIN_SIZE2 = 10;
    const int TEXT_MIN_SIZE3 = 7;
    const int TEXT_NORMAL_SIZE = 11;

    /**
     * \brief ボタンが離されたときの処理
     * \param iButton 離されたボタン
     */
    public override void ButtonReleased(ButtonManager iButton)
    {
        // ボタンがロックされているなら、何もしない
        if (m_IsButtonLock)
        {
            return;
        }

        // While a ruby check holds the lock, every button is ignored. Close and Cancel behave the
        // same: the cancel callback runs before the dialog closes, so SetUp must have supplied it.
        switch (iButton.name)
        {
            // 閉じる
            case "CloseButton":
                m_OnCancel();

                // ウィンドウを閉じる
                UIController.CloseDialog(name);
                break;
            // 購入
            case "PurchaseButton":
                StartPurchase();

                break;
            // キャンセル
            case "CancelButton":
                m_OnCancel();

                // ウィンドウを閉じる
                UIController.CloseDialog(name);
                break;
        }
    }

    /// <summary>
    /// Each frame, the mannequin body is hidden until the character's accessories report loaded,
    /// and then shown. ReqVisible is requested only when SetBodyVisible(true) returns true.
    /// </summary>
    private void LateUpdate()
    {
        if(m_AccessoryMannequin != null && m_CharacterAccessory != null)
        {
            bool isCheckHelmetVisibility;
            if (m_CharacterAccessory.IsLoadComplete(out isCheckHelmetVisibility))
            {                
                if(m_AccessoryMannequin.SetBodyVisible(true))
                {
                    m_CharacterAccessory.ReqVisible();
                }
            }
            else
            {
                m_AccessoryMannequin.SetBodyVisible(false);
            }
        }
    }
    
    /// <summary>
    /// 購入の開始
    /// </summary>
    private void StartPurchase()
    {
        // アクセサリー
        WearAccessoryInfo wearWeaponInfo = m_WearAccessoriesList[m_CurrentWearAccesoryIndex];
        // The price comes from the entry at the current index, so this always buys the set
        // currently on screen.
        ItemList item = wearWeaponInfo.ToItemList();
        int coinPrice = GameController.GetCoinPrice(item);
        int rubyPrice = GameController.GetRubyPrice(item);

        // ルビーで購入する場合
        bool isPurchaseOfRuby = coinPrice == -1;
        // A coin price of -1 marks a ruby purchase. Any other value, including 0, is paid in
        // coins.
        if (isPurchaseOfRuby)
        {
            // 購入処理（ルビー）
            PurchaseOfRuby(item, rubyPrice);
        }
        else
        {
            // 購入処理（コイン）
            PurchaseOfCoin(item, coinPrice);
        }
    }

    /// <summary>
    /// 購入処理（ルビー）
    /// </summary>
    private void PurchaseOfRuby(ItemList item, int price)
    {
        // The buttons stay locked until the server reply calls OnSuccessCheckRuby or
        // OnFailedCheckRuby, so no second purchase or close can start while the check is pending.
        m_IsButtonLock = true;
        WebRequest.sInstance.CheckRuby(System.Enum.GetName(typeof(UseRubyType), UseRubyType.buy_accessory), price.ToString(), item, false, null);
    }

    // ルビー確認要求送信２失敗
    public void OnFailedCheckRuby()
    {
        m_IsButtonLock = false;
    }

    // ルビー確認要求送信２成功
    public void OnSuccessCheckRuby()
    {
        // Only the success path finishes the purchase. Failure just unlocks, leaving the same
        // entry on screen for another try.
        m_IsButtonLock = false;

        // 購入処理終了
        FinishPurchase();
    }

    /// <summary>
    /// 購入処理（コイン）
    /// </summary>
    private void PurchaseOfCoin(ItemList itemList, int price)
    {
        // コイン購入可能かどうか
        bool isPurchaseFlg = PlayerController.AddMoney(-1 * price);
        // AddMoney with the negated price reports whether the purchase can go through. Only then
        // is dummy money adjusted, the spend logged and the purchase finished.
        if (isPurchaseFlg)
        {
            PlayerController.AddDummyMoney(-1 * price, true);

            // コイン確認用書き込み
            WebRequest.sInstance.sendUseMoneyActionLog(price, itemList.ToString());

            // 購入処理終了
            FinishPurchase();
        }
        else
        {
            // コインの獲得コインが足りていないので、警告を出す
            // 不足しているコイン
            int returnCoin = (int)PlayerController.GetMoney() - price;
            // GetMoney minus the price is negative when the player is short, so its absolute value
            // is the shortfall. With 300 coins and a price of 1000 it is -700, and LostMoney is
            // 700.
            Dictionary<string, int> setKeyToIntDic = new Dictionary<string, int>();
            setKeyToIntDic.Add("LostMoney", Mathf.Abs(returnCoin));

            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, setKeyToIntDic);
        }
    }

    /// <summary>
    /// 購入処理終了
    /// </summary>
    private void FinishPurchase()
    {
        // アイテム情報を変更する
        PlayerController.AddItemCount(m_WearAccessoriesList[m_CurrentWearAccesoryIndex].ToItemList(), 1);

        // 購入したアイテムを受け渡す
        m_OnAccept(m_WearAccessoriesList[m_CurrentWearAccesoryIndex]);

        // The index advances only after the item count and accept callback have used the current
        // entry, since both read it through the index.
        ++m_CurrentWearAccesoryIndex;

        // 次のUIをセットアップする
        if (m_CurrentWearAccesoryIndex < m_WearAccessoriesList.Count)
        {
            // The purchase effect is spawned only when another entry follows. The last purchase
            // closes the dialog instead.
            PurchaseParticleUI();
            SetUpNextUI(m_WearAccessoriesList[m_CurrentWearAccesoryIndex]);
        }
        // ウィンドウを閉じる
        else
        {
            m_OnFinish();

            UIController.CloseDialog(name);
        }
    }

    /// <summary>
    /// 開く動作開始時（何もしない）
    /// </summary>
    protected override void Open()
    {
    }

    /// <summary>
    /// 開く動作終了時（何もしない）
    /// </summary>
    protected override void FinishOpen()
    {
    }

    /// <summary>
    /// 開いた時（ボタンを押させるようにする）
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();
    }

    /// <summary>
    /// 閉じる動作開始時
    /// </summary>
    protected override void StartClose()
    {
    }

    /// <summary>
    /// 閉じる動作開始時（何もしない）
    /// </summary>
    protected override void Close()
    {
    }

    /// <summary>
    /// 閉じる動作終了時
    /// </summary>
    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// インベントリにいても表示するかどうか
    /// </summary>
    /// <returns>表示するかどうか</returns>
    public override bool IsMoneyEnable()
    {
        return true;
    }

    /// <summary>
    /// 情報のセットアップ
    /// </summary>
    /// <param name="wearAccessoryInfos">表示するアイテム一覧</param>
    /// <param name="onAccept">有効化された場合</param>
    /// <param name="onCancel">無効化された場合</param>
    /// <param name="onFinish">購入完了時の動作</param>
    public void SetUp(List<WearAccessoryInfo> wearAccessoryInfos, System.Action<WearAccessoryInfo> onAccept, System.Action onCancel, System.Action onFinish)
    {
        // 商品の情報を保存
        m_WearAccessoriesList = wearAccessoryInfos;
        // The list must hold at least one entry, because entry 0 is shown immediately.
        m_CurrentWearAccesoryIndex = 0;

        m_OnAccept = onAccept;
        m_OnCancel = onCancel;
        m_OnFinish = onFinish;

        // UIをセットアップする
        SetUpNextUI(wearAccessoryInfos[m_CurrentWearAccesoryIndex]);
    }

    private void SetUpNextUI(WearAccessoryInfo wearAccessoryInfo)
    {
        // 総額
        int totalRubyPrice = 0;
        int totalCoinPrice = 0;

        // 名前
        m_UIParts.nameText.SetTextByKeyString(wearAccessoryInfo.name);

        // Sizing measures the text actually set on the mesh after key lookup, taking its longest
        // newline-separated line. For example, lines of 12 and 17 characters give maxLen 17 and
        // size 9.
        if(m_UIParts.nameText.m_TextMesh != null && m_UIParts.nameText.m_TextMesh.text != null)
        {
            int maxLen = 0;
            foreach(string str in m_UIParts.nameText.m_TextMesh.text.Split('\n'))
            {
                maxLen = Mathf.Max(maxLen, str.Length);
            }

            if(maxLen >= 18)
            {
                m_UIParts.nameText.SetCharacterSize(TEXT_MIN_SIZE3);
            }
            else if(maxLen >= 17)
            {
                m_UIParts.nameText.SetCharacterSize(TEXT_MIN_SIZE);
            }
            else if(maxLen >= 16)
            {
                m_UIParts.nameText.SetCharacterSize(TEXT_MIN_SIZE2);
            }
            else
            {
                m_UIParts.nameText.SetCharacterSize(TEXT_NORMAL_SIZE);
            }
        }
        else
        {
            m_UIParts.nameText.SetCharacterSize(TEXT_NORMAL_SIZE);
        }



        int coinPrice = GameController.GetCoinPrice(wearAccessoryInfo.ToItemList());
        int rubyPrice = GameController.GetRubyPrice(wearAccessoryInfo.ToItemList());

        // ルビーで購入する場合
        bool isPurchaseOfRuby = coinPrice == -1;
        // Only one total is kept; the other is set to -1, which SetUpTotalPrice uses to decide
        // which currency to show.
        if (isPurchaseOfRuby)
        {
            totalCoinPrice = -1;
            totalRubyPrice = rubyPrice;
        }
        // コインで購入する場合
        else
        {
            totalCoinPrice = coinPrice;
            totalRubyPrice = -1;
        }

        // スペシャルモーション
        if(wearAccessoryInfo.SpecialMotion == CharaAnime.None)
        {
            m_SpecialMotion.SetActive(false);
        }
        else
        {
            m_SpecialMotion.SetActive(true);
        }

        // セール情報
        ItemList eventItem = wearAccessoryInfo.ToItemList();
        // The end date is shown only when the sale table has an entry for this item id with a
        // non-empty ed value. Otherwise the text is cleared, so the previous entry's date does not
        // remain.
        if (EventController.SHOP_ACCESSORY_DICTIONARY.ContainsKey((int)eventItem) && !string.IsNullOrEmpty(EventController.SHOP_ACCESSORY_DICTIONARY[(int)eventItem].ed))
        {
            string endDate = string.Format(GameString.GetString("ACCESSORY_SALE_END_DATE"), EventController.SHOP_ACCESSORY_DICTIONARY[(int)eventItem].ed);
            m_UIParts.saleEndDateText.SetText(endDate);
        }
        else
        {
            m_UIParts.saleEndDateText.SetText(string.Empty);
        }

        // 著作権表示
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;

        // Item parameters are indexed directly by the item id, so the id must lie within Param.
        ItemListParam.InnerClass itemGearSp = itemListParam.Param[(int)eventItem];
        
        if (itemGearSp.CopyRightType == CopyRightType.NONE)
        {
            m_CopyRightText.gameObject.SetActive(false);
        }
        else
        {
            m_CopyRightText.gameObject.SetActive(true);
            m_CopyRightText.SetTextByKeyString("COPYRIGHT_" + System.Enum.GetName(typeof(CopyRightType), itemGearSp.CopyRightType));
        }



        // 装備委譲
        m_CharacterAccessory.UnSetAccessoryAll();
        // All accessories were removed just before, so none from the previous entry stay on the
        // preview. Animation is resynced after each accessory is attached.
        wearAccessoryInfo.AccessoryList.ForEach((Accessory gear) =>
        {
            m_CharacterAccessory.SetAccessory(gear);
            m_CharacterAnime.SyncAccessoryAnime();
        });

        // 総額セットアップ
        SetUpTotalPrice(totalCoinPrice, totalRubyPrice);
    }

    /// <summary>
    /// 総額表示をセットアップする
    /// </summary>
    private void SetUpTotalPrice(int totalCoinPrice, int totalRubyPrice)
    {
        // ルビーでの購入か？
        bool isPurchaseOfRuby = (totalCoinPrice == -1);

        // Both price labels get text, but only the panel matching the currency is active, so the
        // -1 written to the unused label stays hidden.
        m_Total.rubyPrice.SetText(Util.Number2StringComma(totalRubyPrice));
        m_Total.rubyPrice.gameObject.SetActive(isPurchaseOfRuby);
        m_Total.rubySprite.gameObject.SetActive(isPurchaseOfRuby);

        m_Total.coinPrice.SetText(Util.Number2StringComma(totalCoinPrice));
        m_Total.coinPrice.gameObject.SetActive(!(isPurchaseOfRuby));
        m_Total.coinSprite.gameObject.SetActive(!(isPurchaseOfRuby));
    }

    /// <summary>
    /// 購入時のUI表示
    /// </summary>
    private void PurchaseParticleUI()
    {
        GameObject ui = GameObject.Instantiate(m_PurchaseParticleUIPrefab) as GameObject;
        Transform uiTransform = ui.transform;
        // Parenting to the dialog with unit local scale places the effect at
        // m_PurchaseParticleUIPos in the dialog's own space.
        uiTransform.parent = this.transform;
        uiTransform.localScale = Vector3.one;
        uiTransform.localPosition = m_PurchaseParticleUIPos;
    }
}
