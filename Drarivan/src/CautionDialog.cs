/*
 * Shows one reusable caution dialog that explains why a player action cannot go ahead, such as
 * missing crops, cats, coins, gems, tools, bait, rods, facility slots or building materials, and
 * for some causes offers to cover the shortfall with gems. A caller picks a CautionType and passes
 * a string-keyed int dictionary to SetDialogType, or a count to SetShortageRubyType. Both run
 * InitUI to reset the shared layout, then fill the target icon and counter, caution text, hint
 * text and hint image; material shortages also lay out up to four material icons and add up a gem
 * cost. The open and close hooks hide icons and drive the shutter. ButtonReleased reads the type,
 * target item, gem count and callback stored during setup, so setup must run before the player can
 * press a button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The same instance serves every caution, so a field written by one setup (target item, tool
/// count, use-gem function) stays until a later setup overwrites it. Cases that do not set such a
/// field read whatever the previous caution left there.
/// </summary>
public class CautionDialog : DialogBase
{
	//! \brief 型定義
	public enum CautionType
	{
		/// <summary>
		/// NONE is -1, so EMPTY_CROPS is 0 and each later member counts up by one. Besides choosing
		/// the setup branch, the member name is sent in the tracked page path when the gem button
		/// is pressed, and SHORTAGE_MONEY and FULL_FACILITY also use it as their hint sprite name.
		/// </summary>
		NONE = -1,    //!< なし
		EMPTY_CROPS,  //!< 作物なしエラー
		EMPTY_CATS_BUY,   //!< 猫なしエラー(ショップ経由)
		EMPTY_CATS_WAIT,  //!< 猫なしエラー(掲示板経由)
		EMPTY_MULTI_CATS_BUY, //!< 複数猫なしエラー(ショップ経由)
		EMPTY_MULTI_CATS_WAIT,    //!< 複数猫なしエラー(掲示板経由)
		CAT_LIMIT,        //!< イベント猫の配置上限に達した場合
		CAT_MOVING_LIMIT, //!< 猫移動制限
		SHORTAGE_ORDER_ITEM,  //!< 注文アイテム不足エラー
		EMPTY_ANIMAL_HOUSE,   //!< ふごう没収エラー
		SHORTAGE_MONEY,   //!< コイン不足エラー
		SHORTAGE_RUBY,    //!< ルビー不足エラー
		SHORTAGE_CATCOIN, //!< キャットコイン不足エラー
		SHORTAGE_MONEY_CATCOIN,   //!< コインとキャットコイン不足エラー
		SHORTAGE_FACILITY_ITEM,   //!< 建設費用不足エラー
		FULL_FACILITY,    //!< 施設がこれ以上作れない場合
		SHORTAGE_TOOL,    //!< ツール残量不足エラー
		EMPTY_BAIT,       //!< エサなしエラー
		BROKEN_ROD,       //!< 竿が折れた場合
		EXIST_REPAIR_ROD, //!< 竿修復済み
		HINT_BUYABLE_ROD, //!< 釣り上げた魚が竿を所持してない場合
		HINT_EQUIPABLE_ROD,   //!< 釣り上げた魚の竿を所持してて装備してなかった場合
		HINT_LOSE_FISHING,//!< 釣り上げたら竿が折れていた場合
		EMPTY_FLOWER_SEED,//!< フラワー用の種不足
		SHORTAGE_EVENT_CURRENCY,	//!< 季節イベントコイン不足エラー
		EMPTY_EXPLORER_SCOOP,   //!< 探査機用のツール残量不足エラー
		SHORTAGE_BOAT_FACILITY_ITEM,	//!< 太陽船建造アイテム不足エラー
		BOAT_IS_SAILING,	//!< 太陽船出航中エラー
		NOT_READY_ACCESSORY_SHOP,	//!< アクセサリーショップまだ建造してない
		OVER_FACILITY_COUNT_IN_ISLAND,	//!< アイランドに同じ施設が2つ以上配置しようとした場合
		SHORTAGE_ITEM,	//!< アイテム不足エラー
		SHORTAGE_EVENT_BREED,    //!< 季節イベント交配素材不足エラー
		SHORTAGE_EVENT_UPGRADE,    //!< 季節イベント成長素材不足エラー
		NOT_FOUND_MISSIONBOARD,		//!< 施設建設に必要なミッション達成因数不足
		FULL_EVENT_FACILITY,			//!< イベント施設上限数体過エラー
		SHORTAGE_EVENT_FACILITY_ITEM,	//!< イベント施設建設費用不足エラー
		NON_EVENT_FACILITY,				//!< アイランドにイベント施設が配置してない状態で、猫追加しようした場合
		FULL_TICKET_EVENT_FACILITY,			//!< チケットが足りない状態で、猫追加しようした場合
	}

	/// <summary>
	/// Not serialized, so no scene value is kept; StartOpen fetches it from the UI controller each
	/// time the dialog opens, and FinishClose and the gem button use that fetched instance.
	/// </summary>
	[Header("Common")]
	[NonSerialized][SerializeField]
	public ShutterParentManager m_Shutter;


	/// <summary>
	/// InitUI hides every direct child of this group before each caution; SetOrderItemInnerDialog
	/// shows back only a child whose name matches the item category ("ANIMAL", "TREE", "CROPS",
	/// "FLOWERS" or "FOOD").
	/// </summary>
	[SerializeField]
	public Transform m_InformationMain;

	/// <summary>
	/// Caution時使用アイテム情報格納
	/// 一部の施設確認時に、必ず該当施設に預けると共通化を図るために変数で宣言
	/// </summary>
	private Dictionary<string, int> m_DataList;

	/// <summary>閉じた時のコールバック</summary>
	private Action m_Callback;

	// Caution対象のアイテム(選択時アイテム、不足アイテムのどちらか)
	[SerializeField]
	private ItemList m_TargetItem;
	// Caution対象アイテムのカウント(ツールの場合のみ)
	private int m_TargetItemCount;
	/// ターゲットアイテム情報表示用の項目
	[SerializeField]
	public ItemIconSprite m_TargetItemSprite;
	/// <summary>
	/// SetTargetItem and SetTargetItemByName show the parent of this text for a count of zero or
	/// more and hide the border object for a negative count; the border width grows by 15 per
	/// digit.
	/// </summary>
	public TextMeshHelper m_TargetItemCountText;
	public exSpriteBorder m_TargetItemCounterBorder;
	/// 確認分表示用の項目
	[SerializeField]
	public TextMeshHelper m_CautionText;
	/// 確認分補足情報表示用の項目
	[SerializeField]
	public TextMeshHelper m_HintText;
	/// <summary>
	/// Filled through SetHintSprite, either from the dynamic sprite table or from the UI atlas;
	/// FixedUpdate polls it to report when a dynamic load has finished.
	/// </summary>
	[SerializeField]
	public exSprite m_HintSprite;
	/// <summary>
	/// Only the gem-shortage setups hide this icon; InitUI turns it back on for every other
	/// caution.
	/// </summary>
	[SerializeField]
	public GameObject m_HintIcon;

	/// Caution Dialog 種別情報
	private CautionType m_CautionType;

	/// 街メインUIのアトラス
	[SerializeField]
	public exAtlas m_MainAtlas;
	/// 街メインUIのアトラス2
	[SerializeField]
	public exAtlas m_MainAtlas3;
	/// 汎用UIのアトラス
	[SerializeField]
	public exAtlas m_UIAtlas;


	// 素材取得リスト
	private Dictionary<ItemList, int> m_AnimalFruitList = new Dictionary<ItemList, int>()
	{
		{ ItemList.EGG, (int)ItemList.CHICKEN },
		{ ItemList.MILK, (int)ItemList.COW },
		{ ItemList.HONEY, (int)ItemList.BEE },
		{ ItemList.PORK, (int)ItemList.PIG },
		{ ItemList.BANANA, (int)ItemList.BANANATREE },
		{ ItemList.APPLE, (int)ItemList.APPLETREE },
		{ ItemList.CACAO, (int)ItemList.CACAOTREE },
		{ ItemList.COCONUT, (int)ItemList.COCONUTTREE },
		{ ItemList.PEAR, (int)ItemList.PEARTREE },
		{ ItemList.ALMOND, (int)ItemList.ALMONDTREE },
		{ ItemList.COFFEEBEANS, (int)ItemList.COFFEETREE },
	};
	/// HINT11表示アイテムリスト
	private readonly HashSet<ItemList> HINT11_ITEMS = new HashSet<ItemList>
	{
		ItemList.STARCAKE_ITEM,
		ItemList.MINIISLANDSTARISLAND_ITEM,
		ItemList.NAMEKOEVENTFEED0,
		ItemList.NAMEKOEVENTFEED1,
		ItemList.NAMEKOEVENTFEED2,
		ItemList.XMAS16SNOWMAN_ITEM,
		ItemList.ANIV3RDMEDAL,
	};
	Vector3 m_IconDefaultPosition = new Vector3(0, 5, -1);
	Vector3 m_IconLeftPosition = new Vector3(-110, 5, -1);

	/// <summary>
	/// Each child is a material slot whose name doubles as a data key, carrying an ItemIconSprite
	/// and a "CounterBorder/CounterText" child for the shortage number. Material cases show the
	/// group; FinishClose and the gem button hide it again.
	/// </summary>
	[SerializeField]
	public Transform m_FacilityMaterialItems;

	/// <summary>
	/// Hidden by InitUI; shown with a computed cost by the tool, scoop and material cases, and only
	/// when that cost is above zero in the material cases.
	/// </summary>
	[SerializeField]
	public GameObject m_UseRubyButton;
	[SerializeField]
	public GameObject m_AddRubyButton;
	[SerializeField]
	public TextMeshHelper m_RubyCountFont;
	/// <summary>
	/// Passed to the use-gem dialog as the price. InitUI sets it to 1 and the gem cases overwrite
	/// it, so a caution that never computes a cost keeps 1.
	/// </summary>
	int m_RubyCount = 0;

	/// <summary>サイロの拡張枠追加個数</summary>
	private int m_AddSiloCount = 50;
	/// <summary>納屋の拡張枠追加個数</summary>
	private int m_AddBarnCount = 50;

	/// <summary>
	/// Scale used before most hint images; the rod hint uses (1, 1) and the bait factory and bait
	/// images use 1.5 instead.
	/// </summary>
	Vector2 m_DefaultHintSpriteSize = new Vector2(2f, 2f);

	/// <summary>ルビー利用実行関数</summary>
	private Func<GameObject> m_getUseRubyManager = null;

	/// <summary>アイテムパラメータ一覧</summary>
	private ItemListParam.InnerClass[] m_ItemParam
	{
		get
		{
			// The global item table is read on every access. It is indexed by the item's numeric
			// id, so m_ItemParam[(int)ItemList.RUBY] is the gem row, and an id outside the array
			// throws.
			return GameController.sInstance.m_ItemList.Param;
		}
	}

	/// <summary>
	/// ルビー利用実行関数のセット
	/// </summary>
	/// <param name="_func">ルビー利用ダイアログの対象となるオブジェクトを返す関数</param>
	public void SetUseRubyFunction(Func<GameObject> _func)
	{
		// Must be called before the gem button is pressed for a SHORTAGE_ITEM caution; the
		// function itself is invoked only at press time, so the object it returns is resolved
		// then, not at setup.
		m_getUseRubyManager = _func;
	}

	/// <summary>
	/// The shutter is left alone while the processing facility UI is open, so it stays as that UI
	/// set it.
	/// </summary>
	protected override void StartOpen()
	{
		// The shutter is fetched here before anything else touches it, so FinishClose and the gem
		// button rely on StartOpen having run at least once.
		m_Shutter = UIController.sInstance.m_ShutterParent.GetComponent<ShutterParentManager>();
        // 無人島もしくは猫の受け渡し施設起動中ならばシャッタ操作はしない
        if (!ProcessingFacilityUI.isActive())
        {
            // FinishClose restores the shutter under the same ProcessingFacilityUI condition, so
            // the two calls stay paired.
            m_Shutter.AutoClose(true);
        }
		// 必要素材アイコンをtargetItem以外見えなくする
		foreach (Transform t in m_FacilityMaterialItems.transform)
		{
			// Children without an ItemIconSprite are skipped and keep their current renderer
			// state.
			ItemIconSprite sprite = t.GetComponent<ItemIconSprite>();
			if (sprite != null)
			{
				// Only the renderer on the icon object is turned off; its active state and child
				// objects such as the counter are left as set.
				sprite.GetComponent<Renderer>().enabled = false;
			}
		}
		if (m_TargetItemSprite != null)
		{
			// The null check lets the dialog open even when no target icon is wired in the scene.
			m_TargetItemSprite.GetComponent<Renderer>().enabled = false;
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		// Touch checking starts only after the open sequence has finished, not at StartOpen.
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// The material group is hidden and the shutter is restored here rather than in Close, so every
	/// close path, including a close after a gem purchase, resets them.
	/// </summary>
	protected override void FinishClose()
	{
		// Material cases turn this group on during setup, so hiding it here keeps material icons
		// from showing in a later caution that does not use them.
		m_FacilityMaterialItems.gameObject.SetActive(false);
        if (!ProcessingFacilityUI.isActive())
        {
            m_Shutter.SetSlideParam(true);
        }
		// Deactivating the object also stops FixedUpdate polling until the dialog is shown again.
		gameObject.SetActive(false);
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        // Buttons are told apart by their GameObject name; a name not listed in the switch does
        // nothing.
        string buttonName = iButton.name;
        switch (buttonName)
        {
            case "CloseButton":
                // Tutorial hooks check the type before it is reset to NONE below; moving the reset
                // above them would skip the tutorial step.
                if (m_CautionType == CautionType.EMPTY_BAIT && !TutorialController.IsTutorialEnd("FishingLostBait"))
                {
                    Tutorial_FishingLostBait.OnCloseCaution();
                }
                if (m_CautionType == CautionType.BROKEN_ROD && !TutorialController.IsTutorialEnd("FishingRepairRod"))
                {
                    Tutorial_FishingRepairRod.OnCloseCaution();
                }
                m_CautionType = CautionType.NONE;
                // The callback is cleared after it runs, so a second close does not run it again.
                if (m_Callback != null)
                {
                    m_Callback();
                    m_Callback = null;
                }
                // Touch flags are reset before the dialog is closed, so the scene behind can take
                // input once the dialog is gone.
                TouchController.sInstance.ResetUITouchFlags();
                UIController.CloseDialog(name);
                break;
            // The page view is logged with the caution type name before any branch, so every gem
            // tap is counted even when no purchase dialog follows.
            case "RubyButton":
                {
                    // The material group and shutter are reset up front because some branches
                    // below leave the dialog open (no matching order item, no use-gem function, no
                    // event breed object).
                    Native.TrackPageView("/Caution/" + m_CautionType.ToString());
                    m_FacilityMaterialItems.gameObject.SetActive(false);
                    if (!ProcessingFacilityUI.isActive())
                    {
                        m_Shutter.SetSlideParam(true);
                    }
                    // ここでダイアログを閉じてしまうと、WindowStackに残っていた施設の預けるUIが閉じてしまう。
                    // それを防ぐため施設毎に処理を分ける。
                    switch (m_CautionType)
                    {
                        // m_TargetItem was set by the EMPTY_EXPLORER_SCOOP setup; each scoop grade
                        // opens its own detail type, and any other item opens nothing while the
                        // dialog still closes.
                        case CautionType.EMPTY_EXPLORER_SCOOP:
                            if (m_TargetItem == ItemList.EXPLORERSCOOPSTAR)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_SCOOP_STAR);
                            }
                            else if (m_TargetItem == ItemList.EXPLORERSCOOPBEST)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_SCOOP_BEST);
                            }
                            else if (m_TargetItem == ItemList.EXPLORERSCOOPGOOD)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_SCOOP_GOOD);
                            }
                            else if (m_TargetItem == ItemList.EXPLORERSCOOP)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_SCOOP);
                            }
                            // The dialog closes whether or not a purchase dialog was opened above.
                            UIController.CloseDialog(name);
                            break;
                        // The tool count stored at setup is passed on as the amount to buy; only
                        // AX and PICKAX open a purchase, and other tools just close the dialog.
                        case CautionType.SHORTAGE_TOOL:
                            if (m_TargetItem == ItemList.AX)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_AX, 0, m_TargetItemCount);
                            }
                            else if (m_TargetItem == ItemList.PICKAX)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, null, CautionDetailType.SHORTAGE_PICKAX, 0, m_TargetItemCount);
                            }
                            UIController.CloseDialog(name);
                            break;
                        // 注文ショップの該当アイテムに対し購入ダイアログを開く
                        case CautionType.SHORTAGE_ORDER_ITEM:
                            // The order-shop icon matching the target item anchors the purchase
                            // dialog; both the main and island order shops are searched.
                            foreach (exSprite shopSprite in UIController.GetDialog<ShopOrderDialog>("DialogShopOrder").m_ShopItemSprite)
                            {
                                OrderUserItem orderItem = shopSprite.GetComponent<OrderUserItem>();
                                if (orderItem != null && m_TargetItem == orderItem.m_Item)
                                {
                                    // The order item's GameObject is passed as the object the
                                    // purchase dialog works on, and this dialog closes as soon as
                                    // a match opens it.
                                    UIController.OpenUseRubyDialog(m_RubyCount, orderItem.gameObject, CautionDetailType.SHORTAGE);
                                    UIController.CloseDialog(name);
                                    break;
                                }
                            }
                            foreach (exSprite shopSprite in UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2").m_ShopItemSprite)
                            {
                                OrderUserItemIsland2 islandOrderItem = shopSprite.GetComponent<OrderUserItemIsland2>();
                                if (islandOrderItem != null && m_TargetItem == islandOrderItem.m_Item)
                                {
                                    UIController.OpenUseRubyDialog(m_RubyCount, islandOrderItem.gameObject, CautionDetailType.SHORTAGE);
                                    UIController.CloseDialog(name);
                                    break;
                                }
                            }
                            break;
                        // ガチャのように施設内で購入ダイアログが開くものが対象
                        case CautionType.SHORTAGE_ITEM:
                            // Without a function set through SetUseRubyFunction, nothing opens and
                            // the dialog stays up.
                            if (m_getUseRubyManager != null)
                            {
                                // Calling the function here fetches the current target object at
                                // press time.
                                var usedRubyManager = m_getUseRubyManager();
                                UIController.OpenUseRubyDialog(m_RubyCount, usedRubyManager, CautionDetailType.SHORTAGE);
                                UIController.CloseDialog(name);
                            }
                            break;
                        case CautionType.SHORTAGE_EVENT_BREED:
                        case CautionType.SHORTAGE_EVENT_UPGRADE:
                            {
                                EventBreedManager firstEventBreedManager = null;
                                // Only the first child of the event breed box is used; with no
                                // children, nothing opens.
                                foreach (Transform t in GameController.sInstance.EventBreedBox.transform)
                                {
                                    firstEventBreedManager = t.GetComponent<EventBreedManager>();
                                    break;
                                }
                                if (firstEventBreedManager != null)
                                {
                                    // A limit of 0 is passed as the third argument for event
                                    // material purchases.
                                    const int limit = 0;
                                    UIController.OpenUseRubyDialog(m_RubyCount, firstEventBreedManager.gameObject, CautionDetailType.SHORTAGE, limit);
                                    UIController.CloseDialog(name);
                                }
                            }
                            break;
                        case CautionType.SHORTAGE_FACILITY_ITEM:
                            // The processing facility UI singleton is the object the purchase
                            // dialog works on, matching where SetDialogType read the facility
                            // recipe for this type.
                            UIController.OpenUseRubyDialog(m_RubyCount, ProcessingFacilityUI.sInstance.gameObject, CautionDetailType.SHORTAGE);
                            UIController.CloseDialog(name);
                            break;
                        case CautionType.SHORTAGE_EVENT_FACILITY_ITEM:
                            // The event facility UI singleton is passed, the same object whose
                            // target item priced this caution.
                            UIController.OpenUseRubyDialog(m_RubyCount, EventFacilityUI.sInstance.gameObject, CautionDetailType.SHORTAGE);
                            UIController.CloseDialog(name);
                            break;
                        case CautionType.SHORTAGE_BOAT_FACILITY_ITEM:
                            // The fishery manager is passed with the repair detail type for boat
                            // material purchases.
                            UIController.OpenUseRubyDialog(m_RubyCount, FisheryManager.sInstance.gameObject, CautionDetailType.SHORTAGE_REPAIR);
                            UIController.CloseDialog(name);
                            break;
                    }
                }
                break;
            // Offered only by the gem-shortage setups, which show the add button; it opens the gem
            // shop dialog and then closes this one.
            case "AddRuby":
                {
                    UIController.OpenDialog("DialogAddRuby");
                    UIController.CloseDialog(name);
                }
                break;
        }
    }

    /// <summary>
    /// Sprites known to the dynamic sprite table load through it at high priority; any other name
    /// falls back to the UI atlas by GUID.
    /// </summary>
    private void SetHintSprite(exSprite sprite, string name)
    {
        // A null result means the name is not in the dynamic sprite table, which selects the atlas
        // branch below.
        var spriteInfo = SpriteUtility.GetSpriteInfo(sprite, name);
        if (spriteInfo != null)
        {
            // Any pending load is cancelled first, so an earlier request cannot overwrite the new
            // image.
            sprite.CancelLoad();
            SpriteUtility.SetSpriteFromName(sprite, name);
            // The high-priority load finishes later; FixedUpdate notices completion and reports it
            // to the sprite manager.
            sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
        }
        else
        {
            // The sprite is taken from the UI atlas by the GUID matching the name, with no
            // asynchronous load.
            sprite.SetSprite(m_UIAtlas, m_UIAtlas.GetGUIDByName(name));
        }
    }

    /// <summary>
    /// Once the dynamically loaded hint sprite is ready, the sprite manager is notified every
    /// physics tick.
    /// </summary>
    void FixedUpdate() {
		// Polling runs only while the dialog object is active, since FinishClose deactivates it.
		if (m_HintSprite.IsLoadComplete()) {
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (m_HintSprite);
		}
	}

	/// <summary>
	/// Resets the shared layout before each caution: all information groups are hidden, both gem
	/// buttons are off, and the hint text, icon and sprite are shown with default spacing and
	/// position.
	/// </summary>
	private void InitUI()
	{
		// Only direct children are hidden; their own children keep their states and are shown
		// again when the parent is shown.
		foreach (Transform t in m_InformationMain)
		{
			t.gameObject.SetActive(false);
		}

		// Both gem buttons start hidden and each case turns on only the one it needs.
		m_UseRubyButton.SetActive(false);
		m_AddRubyButton.SetActive(false);
		// The gem cost defaults to 1 until a case computes a real price.
		m_RubyCount = 1;

		// These lines undo what earlier cautions may have switched off: the gem-shortage cases
		// hide the hint sprite, text and icon, and the event breed case hides the hint box parent.
		m_HintSprite.gameObject.SetActive(true);
		m_HintText.transform.parent.gameObject.SetActive(true);
		m_HintText.gameObject.SetActive(true);
		m_HintIcon.gameObject.SetActive(true);
		// A four-material layout sets spacing 0.6 and y = 5, so both are reset here to 0.8 and y =
		// 0.
		m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
		m_HintText.transform.localPosition = new Vector3(-280f, 0f, -0.1f);
	}

	/// <summary>
	/// Shows the gem shortage without a data dictionary. It matches the SHORTAGE_RUBY case in
	/// SetDialogType but takes the count directly.
	/// </summary>
	public void SetShortageRubyType (int rubyCount, System.Action callback = null)
	{
		// The stored callback is replaced, so a callback from an earlier caution that was never
		// closed is dropped without running.
		m_CautionType = CautionType.SHORTAGE_RUBY;
		m_Callback = callback;

		InitUI();

		m_HintSprite.gameObject.SetActive(false);
		m_HintText.gameObject.SetActive(false);
		m_HintIcon.gameObject.SetActive(false);
		m_AddRubyButton.SetActive(true);
		// The add button's label is switched to the gem shop text, since the same button object
		// may carry other text.
		m_AddRubyButton.transform.FindChild("RubyText").GetComponent<TextMeshHelper>().SetTextByKeyString("RUBYSHOP");

		// The gem row of the item table supplies the ItemList used for the icon.
		ItemList targetItem = m_ItemParam[(int)ItemList.RUBY].ObjectName;
		// The counter shows the missing gem count in red with comma grouping.
		SetTargetItem(true, targetItem, rubyCount);
		// The count string is passed through SetFormatText, which keeps the number as is unless a
		// localized in-sentence string exists for it.
		SetFormatText(m_CautionText, GameString.GetString("CAUTION6"), new string[] { rubyCount.ToString() });


		m_HintText.SetTextByKeyString("HINT9");
		m_HintSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Entry point for every caution except the direct gem-shortage call. InitUI runs first so
	/// state left by the previous caution (hidden hint parts, buttons, line spacing, gem count)
	/// never carries over; each case then only switches off or changes what it needs.
	/// </summary>
	public void SetDialogType(CautionType type, Dictionary<string, int> data = null, Action callback = null)
    {
        // Type, data and callback are stored before InitUI, so the close and gem buttons see this
        // caution's values even if a case below fails partway.
        m_CautionType = type;
        m_DataList = data;
        m_Callback = callback;

        InitUI();

        switch (type)
        {
            // A count of -1 hides the counter, so only the cat icon shows.
            case CautionType.EMPTY_CATS_BUY:
                // ネコ不足(ショップ経由).
                SetTargetItem(true, ItemList.NYANKO, -1);
                m_CautionText.SetTextByKeyString("CAUTION2");
                m_HintText.SetTextByKeyString("HINT5");

                // The scale is set before the sprite so it applies whichever way SetHintSprite
                // loads the image.
                m_HintSprite.scale = m_DefaultHintSpriteSize;
                SetHintSprite(m_HintSprite, "COMMON_SHOP");

                break;
            case CautionType.EMPTY_CATS_WAIT:
                // ネコ不足(依頼経由).
                SetTargetItem(true, ItemList.NYANKO, -1);
                m_CautionText.SetTextByKeyString("CAUTION2");
                m_HintText.SetTextByKeyString("HINT4");

                m_HintSprite.scale = m_DefaultHintSpriteSize;
                SetHintSprite(m_HintSprite, "COMMON_TIME");

                break;
            case CautionType.EMPTY_MULTI_CATS_BUY:
                // ネコ不足(ショップ経由).
                if (data != null)
                {
                    // The indexer throws when "CatCount" is missing; the null check above guards
                    // only a missing dictionary. The same count feeds the counter and {0} of
                    // CAUTION8.
                    SetTargetItem(true, ItemList.NYANKO, data["CatCount"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION8"), new string[] { data["CatCount"].ToString() });
                    m_HintText.SetTextByKeyString("HINT5");

                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_SHOP");
                }
                else
                {
                    // Nothing is filled in this branch, so the caution and hint texts keep
                    // whatever the previous caution wrote, over the layout InitUI reset.
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.EMPTY_MULTI_CATS_WAIT:
                // ネコ不足(依頼経由).
                if (data != null)
                {
                    SetTargetItem(true, ItemList.NYANKO, data["CatCount"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION8"), new string[] { data["CatCount"].ToString() });
                    m_HintText.SetTextByKeyString("HINT4");

                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_TIME");
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.CAT_LIMIT:
                // Cat limit
                SetTargetItem(true, ItemList.NYANKO, -1);
                // Both texts come from the island key set rather than the main CAUTION and HINT
                // keys.
                m_CautionText.SetTextByKeyString("ISLAND2_CAUTION2");
                m_HintText.SetTextByKeyString("ISLAND2_HINT2");

                m_HintSprite.scale = m_DefaultHintSpriteSize;
                SetHintSprite(m_HintSprite, "COMMON_SHOP");

                break;
            case CautionType.CAT_MOVING_LIMIT:
                // Cat moving limit
                SetTargetItem(true, ItemList.NYANKO, -1);
                m_CautionText.SetTextByKeyString("ISLAND2_CAUTION5");
                m_HintText.SetTextByKeyString("ISLAND2_HINT4");

                // Only the hint text is shown for this case; the hint image is switched off.
                m_HintSprite.gameObject.SetActive(false);
                break;
            case CautionType.EMPTY_CROPS:
                // 作物不足(畑)
                if (data != null)
                {
                    // 選択アイテム情報
                    ItemList item = m_ItemParam[data["ItemId"]].ObjectName;
                    // "ItemId" indexes the item table and ObjectName gives the ItemList for the
                    // icon and text. With the default count of 0 the counter shows a red 0 rather
                    // than being hidden.
                    SetTargetItem(true, item);

                    // The enum name is passed as a word key; SetFormatText swaps it for the
                    // localized in-sentence item name when one exists.
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { item.ToString() });

                    // ヒント情報
                    int fieldItemCount = GameController.GetFieldItemCount(item);
                    // Crops already planted get a wait hint; with none planted, the hint points to
                    // the shop.
                    if (fieldItemCount > 0)
                    {
                        SetFormatText(m_HintText, GameString.GetString("HINT12"), new string[] { item.ToString() });
                        m_HintSprite.scale = m_DefaultHintSpriteSize;
                        SetHintSprite(m_HintSprite, "COMMON_TIME");
                    }
                    else
                    {
                        m_HintText.SetTextByKeyString("HINT1");
                        m_HintSprite.scale = m_DefaultHintSpriteSize;
                        SetHintSprite(m_HintSprite, "COMMON_SHOP");
                    }
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.EMPTY_FLOWER_SEED:
                // 種不足(花壇)
                if (data != null)
                {
                    // 選択アイテム情報
                    ItemList item = m_ItemParam[data["ItemId"]].ObjectName;
                    SetTargetItem(true, item);

                    SetFormatText(m_CautionText, GameString.GetString("CAUTION14"), new string[] { item.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT_FLOWER"), new string[] { item.ToString() });
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.EMPTY_EXPLORER_SCOOP:
                // ツール不足(探査機)
                if (data != null)
                {
                    // 選択アイテム情報
                    m_TargetItem = m_ItemParam[data["ItemId"]].ObjectName;
                    // m_TargetItem is stored here because the gem button later reads it to choose
                    // the scoop detail type.
                    SetTargetItem(true, m_TargetItem);

                    SetFormatText(m_CautionText, GameString.GetString("CAUTION14"), new string[] { m_TargetItem.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT_EXPLORERTOOL"), new string[] { m_TargetItem.ToString() });
                    m_HintSprite.gameObject.SetActive(false);

                    // Price is looked up by the raw id from data, which is assumed to match the
                    // ItemList value.
                    m_RubyCount = GameController.GetRubyPrice((ItemList)data["ItemId"]);
                    // The button is shown whatever the price came to, unlike the material cases
                    // that hide it at 0.
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_BOAT_FACILITY_ITEM:
                // 船作成時アイテム不足メッセージ
                if (data != null)
                {
                    // ターゲットアイテムは表示しない
                    SetTargetItem(false);

                    // The target icon is hidden and the material group replaces it for multi-item
                    // shortages.
                    m_FacilityMaterialItems.gameObject.SetActive(true);

                    // i counts matched children and picks their slot in positions.
                    int i = 0;
                    Vector3[] positions = new Vector3[]
                    {
					new Vector3(-250, 130, -1),
					new Vector3(-85, 130, -1),
					new Vector3(85, 130, -1),
					};
                    // The data holds one id key per material plus a matching "ShortageCount" key,
                    // so half its size is the number of materials. For example, one id key and its
                    // count key give 2 / 2 = 1, and the single icon is centred at x = 0.
                    int itemCountNum = data.Count / 2;
                    // For example, data with two item keys and two "ShortageCount" keys has Count
                    // 4, giving 2 materials placed at x = -85 and x = 85.
                    switch (itemCountNum)
                    {
                        case 1: positions[0] = new Vector3(0, 130, -1); break;
                        case 2: positions[0] = new Vector3(-85, 130, -1); positions[1] = new Vector3(85, 130, -1); break;
                        case 3: positions[0] = new Vector3(-120, 130, -1); positions[1] = new Vector3(0, 130, -1); positions[2] = new Vector3(120, 130, -1); break;
                    }

                    string hintString = string.Empty;

                    // Children are walked in hierarchy order, so icon order on screen follows the
                    // child order, not the order of keys in data.
                    foreach (Transform t in m_FacilityMaterialItems.transform)
                    {
                        // A child's name is its key: for a child named K, data[K] is the item id
                        // and data["ShortageCount" + K] is its missing count.
                        if (data.ContainsKey(t.name))
                        {
                            ItemList item = m_ItemParam[data[t.name]].ObjectName;
                            t.GetComponent<ItemIconSprite>().SetSprite(item);
                            t.localPosition = positions[i];
                            t.gameObject.SetActive(true);

                            // The facility wording of the hint is requested, and each material
                            // adds one line to the hint box.
                            hintString += GetShortageItemHintText(item, true) + "\n";
                            i++;
                            if (data.ContainsKey("ShortageCount" + t.name))
                            {
                                // Without a "ShortageCount" key for this child, its counter text
                                // is left as it was.
                                TextMeshHelper countText = t.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
                                countText.SetText(data["ShortageCount" + t.name].ToString());
                            }
                        }
                        else
                        {
                            t.gameObject.SetActive(false);
                        }
                    }

                    // With three position slots, this layout never places a fourth material.
                    if (i == 4)
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.6f;
                        m_HintText.transform.localPosition = new Vector3(-280f, 5f, -0.1f);
                    }
                    else
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
                    }

                    // This strips the trailing newline. At least one child must match a key in
                    // data, because with an empty string LastIndexOf returns -1 and Remove throws.
                    hintString = hintString.Remove(hintString.LastIndexOf("\n"));
                    // CAUTION7 is shown unformatted; the materials themselves appear only as icons
                    // and hint lines.
                    m_CautionText.SetTextByKeyString("CAUTION7");
                    m_HintText.SetText(hintString);
                    m_HintSprite.gameObject.SetActive(false);

                    // The InitUI default of 1 is cleared so the gem sum below starts from zero.
                    m_RubyCount = 0;

                    // The cost is based on the boat currently in use, not on the ids in data.
                    ItemList facilityId = FisheryController.sInstance.m_UsingBoat;
                    #region 幻の館船建造方法暫定対応
                    // Boats with no shop type use fixed material slots; flower-type boats use the
                    // florist lot list instead. Any other shop type leaves the cost at 0.
                    if (m_ItemParam[(int)facilityId].AnyThingShopType == ShopType.NONE)
                    #endregion 幻の館船建造方法暫定対応
                    {
                        // 足りない素材分のルビー計算
                        ItemList lackItem = m_ItemParam[(int)facilityId].Material_0;
                        int lackCount = 0;
                        // Gem cost is the sum, over up to three materials, of price × (required −
                        // owned), counting only the materials the player is short of. For example,
                        // needing 10 of an item priced 2 while owning 4 adds 2 × 6 = 12.
                        for (int j = 0; j < 3; j++)
                        {
                            // The nested conditional picks slot j's material and required count
                            // from the boat's item row.
                            lackItem = j == 0 ? m_ItemParam[(int)facilityId].Material_0 : j == 1 ? m_ItemParam[(int)facilityId].Material_1 : m_ItemParam[(int)facilityId].Material_2;
                            lackCount = j == 0 ? m_ItemParam[(int)facilityId].MaterialCount_0 : j == 1 ? m_ItemParam[(int)facilityId].MaterialCount_1 : m_ItemParam[(int)facilityId].MaterialCount_2;
                            if (lackItem != ItemList.NONE && PlayerController.GetItemCount(lackItem) < lackCount)
                            {
                                // The owned count is read twice, once for the test and once for
                                // the difference.
                                m_RubyCount += GameController.GetRubyPrice(lackItem) * (lackCount - PlayerController.GetItemCount(lackItem));
                            }
                        }
                    }
                    #region 幻の館船建造方法暫定対応
                    else if (m_ItemParam[(int)facilityId].AnyThingShopType == ShopType.FLOWER)
                    {
                        // The lot list maps each required item to its required count for this
                        // boat.
                        Dictionary<ItemList, int> lotList = FlowerBedSettingsUtil.I.LoadLotFloristGoods(facilityId);
                        foreach (KeyValuePair<ItemList, int> pair in lotList)
                        {
                            ItemList lackItem = pair.Key;
                            int lackCount = pair.Value;
                            if (lackItem != ItemList.NONE && PlayerController.GetItemCount(lackItem) < lackCount)
                            {
                                m_RubyCount += GameController.GetRubyPrice(lackItem) * (lackCount - PlayerController.GetItemCount(lackItem));
                            }
                        }
                    }
                    #endregion 幻の館船建造方法暫定対応

                    // The sum is shown on the gem button text even when the button is then hidden.
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    // The button only appears when at least one material is short; a total of 0
                    // hides it.
                    m_UseRubyButton.SetActive(m_RubyCount > 0);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
			case CautionType.BOAT_IS_SAILING:
				// 船がまだ帰ってない
				if (data != null)
				{
					// Unlike most cases, "ItemId" is cast straight to ItemList here instead of
					// being looked up through the item table.
					ItemList item = (ItemList)data["ItemId"];
					SetTargetItem(true, item, -1);

					// Boat icons are scaled per model; other items keep their current scale.
					switch (item)
					{
						case ItemList.FISHERYBOAT1:
							// Scaling runs after SetTargetItem so it resizes the sprite just set.
							m_TargetItemSprite.SetScale(new Vector2(200, 200));
							break;
						case ItemList.FISHERYBOAT2:
							m_TargetItemSprite.SetScale(new Vector2(180, 180));
							break;
					}

					SetFormatText(m_CautionText, GameString.GetString("CAUTION16"), new string[] { item.ToString() });
					SetFormatText(m_HintText, GameString.GetString("HINT22"), new string[] { item.ToString() });
					m_HintSprite.gameObject.SetActive(false);
				}
				// With null data this case neither fills anything nor logs.
				break;

			#region gm2-5632_1-4344_1-4350幻の館
			case CautionType.SHORTAGE_ORDER_ITEM: // 施設建造アイテム不足
			case CautionType.SHORTAGE_ITEM:  // アイテム不足(注文施設、ガチャ類)
				// Both types share one helper that also prices the shortfall in gems.
				SetDialogTypeShortageItem(data);
				break;
			#endregion gm2-5632_1-4344_1-4350幻の館

			case CautionType.EMPTY_ANIMAL_HOUSE:
                // うさぎ不足（ふごう没収時)
                if (data != null)
                {
                    // "HouseId" and "AnimalId" are both required and both go through the item
                    // table.
                    ItemList houseType = m_ItemParam[data["HouseId"]].ObjectName;
                    ItemList animalType = m_ItemParam[data["AnimalId"]].ObjectName;

                    // ターゲットアイテム
                    SetTargetItem(true, houseType, -1);

                    // 説明文
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION1"), new string[] { houseType.ToString() });
                    // HINT10 takes the animal name as {0} and the house name as {1}.
                    SetFormatText(m_HintText, GameString.GetString("HINT10"), new string[] { animalType.ToString(), houseType.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    // The hint image shows the animal's item sprite rather than a named hint
                    // sprite.
                    SpriteUtility.SetItemSprite3(m_HintSprite, animalType);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_MONEY:
                // コイン不足
                if (data != null)
                {
                    // A fixed row of the item table supplies the coin icon, and "LostMoney" feeds
                    // both the counter and the caution text.
                    ItemList item = m_ItemParam[34].ObjectName;
                    SetTargetItem(true, item, data["LostMoney"]);

                    // The missing amount is shown with comma grouping in the text as well as in
                    // the counter.
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION5"), new string[] { Util.Number2StringComma(data["LostMoney"]) });
                    m_HintText.SetTextByKeyString("HINT3");

                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    // The type name "SHORTAGE_MONEY" is used as the hint sprite name.
                    SetHintSprite(m_HintSprite, type.ToString());
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_RUBY:
                // ルビー不足
                if (data != null)
                {
                    // This branch repeats SetShortageRubyType with the count read from "LostRuby".
                    m_HintSprite.gameObject.SetActive(false);
                    m_HintText.gameObject.SetActive(false);
                    m_HintIcon.gameObject.SetActive(false);
                    m_AddRubyButton.SetActive(true);
                    m_AddRubyButton.transform.FindChild("RubyText").GetComponent<TextMeshHelper>().SetTextByKeyString("RUBYSHOP");

                    ItemList item = m_ItemParam[(int)ItemList.RUBY].ObjectName;
                    SetTargetItem(true, item, data["LostRuby"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION6"), new string[] { data["LostRuby"].ToString() });

                    m_HintText.SetTextByKeyString("HINT9");
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_CATCOIN:
                // キャットコイン不足
                if (data != null)
                {
                    // A fixed row of the item table supplies the cat coin icon; the hint image
                    // reuses the coin shortage sprite.
                    ItemList item = m_ItemParam[2229].ObjectName;
                    SetTargetItem(true, item, data["LostCatCoin"]);
                    SetFormatText(m_CautionText, GameString.GetString("ISLAND2_CAUTION1"), new string[] { Util.Number2StringComma(data["LostCatCoin"]) });
                    m_HintText.SetTextByKeyString("ISLAND2_HINT1");

                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "SHORTAGE_MONEY");
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_MONEY_CATCOIN:
                // コインとキャットコイン不足
                if (data != null)
                {
                    // Both currencies are shown in the material slots; "LostMoney" and
                    // "LostCatCoin" must both be present.
                    ItemList[] item = new ItemList[] { ItemList.COIN, ItemList.CATCOIN };
                    int[] lostData = new int[] { data["LostMoney"], data["LostCatCoin"] };
                    Vector3[] positions = new Vector3[] { new Vector3(-85, 130, -1), new Vector3(85, 130, -1) };

                    // ターゲットアイテムは表示しない
                    SetTargetItem(false);

                    m_FacilityMaterialItems.gameObject.SetActive(true);

                    int i = 0;
                    string hintString = string.Empty;
                    // Two slots are filled in child order, coin first and cat coin second.
                    foreach (Transform t in m_FacilityMaterialItems.transform)
                    {
                        // Only the first two material children are used, for coin then cat coin;
                        // the rest are hidden.
                        if (i < 2)
                        {
                            t.GetComponent<ItemIconSprite>().SetSprite(item[i]);
                            t.localPosition = positions[i];
                            t.gameObject.SetActive(true);
                            // Only the icon's renderer is turned off; the slot and its counter
                            // child stay active.
                            t.GetComponent<Renderer>().enabled = false;
                            TextMeshHelper countText = t.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
                            if (countText != null)
                            {
                                countText.SetText(Util.Number2StringComma(lostData[i]));
                            }
                            // Unlike the material cases, each hint line is the item's enum name,
                            // and the final newline is kept.
                            hintString += item[i].ToString() + "\n";
                            i++;
                        }
                        else
                        {
                            t.gameObject.SetActive(false);
                        }
                    }

                    m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;

                    m_CautionText.SetTextByKeyString("CAUTION7");
                    m_HintText.SetText(hintString);
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_FACILITY_ITEM:
                // 施設建造素材不足
                if (data != null)
                {
                    // ターゲットアイテムは表示しない
                    SetTargetItem(false);

                    m_FacilityMaterialItems.gameObject.SetActive(true);

                    int i = 0;
                    // Four slots are available here, so up to four materials can be placed.
                    Vector3[] positions = new Vector3[] { new Vector3(-250, 130, -1), new Vector3(-85, 130, -1), new Vector3(85, 130, -1), new Vector3(250, 130, -1) };
                    // Same pairing as the boat case: item keys and "ShortageCount" keys count as
                    // one material each. With 4 materials no slot is moved and the default four x
                    // positions from -250 to 250 are used.
                    int itemCountNum = data.Count / 2;
                    switch (itemCountNum)
                    {
                        case 1: positions[0] = new Vector3(0, 130, -1); break;
                        case 2: positions[0] = new Vector3(-85, 130, -1); positions[1] = new Vector3(85, 130, -1); break;
                        case 3: positions[0] = new Vector3(-120, 130, -1); positions[1] = new Vector3(0, 130, -1); positions[2] = new Vector3(120, 130, -1); break;
                    }

                    string hintString = string.Empty;

                    foreach (Transform t in m_FacilityMaterialItems.transform)
                    {
                        if (data.ContainsKey(t.name))
                        {
                            ItemList item = m_ItemParam[data[t.name]].ObjectName;
                            t.GetComponent<ItemIconSprite>().SetSprite(item);
                            t.localPosition = positions[i];
                            t.gameObject.SetActive(true);
                            // As in StartOpen, the icon renderer is disabled while the slot and
                            // counter stay active.
                            t.GetComponent<Renderer>().enabled = false;

                            hintString += GetShortageItemHintText(item, true) + "\n";
                            i++;

                            if (data.ContainsKey("ShortageCount" + t.name))
                            {
                                TextMeshHelper countText = t.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
                                countText.SetText(data["ShortageCount" + t.name].ToString());
                            }
                        }
                        else
                        {
                            t.gameObject.SetActive(false);
                        }
                    }

                    // Four hint lines use tighter spacing and a small upward shift so they fit the
                    // box; any other count uses the spacing InitUI restores.
                    if (i == 4)
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.6f;
                        m_HintText.transform.localPosition = new Vector3(-280f, 5f, -0.1f);
                    }
                    else
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
                    }

                    hintString = hintString.Remove(hintString.LastIndexOf("\n"));
                    m_CautionText.SetTextByKeyString("CAUTION7");
                    m_HintText.SetText(hintString);
                    m_HintSprite.gameObject.SetActive(false);

                    m_RubyCount = 0;
                    // 足りない素材分のルビー計算
                    ItemList lackItem = m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].Material_0;
                    int lackCount = 0;
                    if (m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].AnyThingShopType == ShopType.NONE)
                    {
                        // The facility recipe allows four material slots; a slot set to NONE adds
                        // nothing.
                        for (int i2 = 0; i2 < 4; i2++)
                        {
                            // Slots 0 to 3 are read in turn; a slot with a NONE material adds
                            // nothing.
                            lackItem = i2 == 0 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].Material_0 : i2 == 1 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].Material_1 : i2 == 2 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].Material_2 : m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].Material_3;
                            lackCount = i2 == 0 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].MaterialCount_0 : i2 == 1 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].MaterialCount_1 : i2 == 2 ? m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].MaterialCount_2 : m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].MaterialCount_3;
                            if (lackItem != ItemList.NONE && PlayerController.GetItemCount(lackItem) < lackCount)
                            {
                                m_RubyCount += GameController.GetRubyPrice(lackItem) * (lackCount - PlayerController.GetItemCount(lackItem));
                            }
                        }
                    }
                    else if (m_ItemParam[(int)ProcessingFacilityUI.sInstance.m_TargetItem].AnyThingShopType == ShopType.FLOWER)
                    {
                        // Flower-type facilities are priced from their lot list instead of the
                        // four slots.
                        Dictionary<ItemList, int> lotList = FlowerBedSettingsUtil.I.LoadLotFloristGoods(ProcessingFacilityUI.sInstance.m_TargetItem);
                        foreach (KeyValuePair<ItemList, int> pair in lotList)
                        {
                            lackItem = pair.Key;
                            lackCount = pair.Value;
                            if (lackItem != ItemList.NONE && PlayerController.GetItemCount(lackItem) < lackCount)
                            {
                                m_RubyCount += GameController.GetRubyPrice(lackItem) * (lackCount - PlayerController.GetItemCount(lackItem));
                            }
                        }
                    }

                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(m_RubyCount > 0);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.FULL_FACILITY:
                // 施設上限到達
                if (data != null)
                {
                    // "FacilityId" is turned into its ItemList through the facility info lookup,
                    // which supplies both the icon and {0} of CAUTION3.
                    int facilityId = data["FacilityId"];
                    GetFacilityInfoInFacilityId facility = new GetFacilityInfoInFacilityId(facilityId);
                    ItemList item = facility.GetItemList();

                    SetTargetItem(true, item, -1);

                    SetFormatText(m_CautionText, GameString.GetString("CAUTION3"), new string[] { item.ToString() });
                    // "isFullExtend" equal to 0 means the facility can still be expanded, so the
                    // expand hint with an image is shown; any other value shows the plain limit
                    // hint.
                    if (data["isFullExtend"] == 0)
                    {
                        m_HintText.SetTextByKeyString("HINT6");
                        m_HintSprite.scale = m_DefaultHintSpriteSize;
                        // The type name "FULL_FACILITY" is the hint sprite name, loaded only in
                        // the expandable branch.
                        SetHintSprite(m_HintSprite, type.ToString());
                    }
                    else
                    {
                        m_HintText.SetTextByKeyString("HINT16");
                        m_HintSprite.gameObject.SetActive(false);
                    }
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.SHORTAGE_TOOL:
                // The tool item and its count are stored in fields because the gem button later
                // reads them for the purchase.
                if (data != null)
                {
                    // 選択アイテム情報
                    m_TargetItem = m_ItemParam[data["ItemId"]].ObjectName;
                    m_TargetItemCount = data["ItemCount"];
                    SetTargetItem(true, m_TargetItem);

                    // {0} is the localized tool name and {1} the raw count, formatted directly
                    // without SetFormatText.
                    m_CautionText.SetText(string.Format(GameString.GetString("ISLAND2_CAUTION3"), GameString.GetString(m_TargetItem.ToString()), m_TargetItemCount.ToString()));

                    // ヒント情報
                    SetFormatText(m_HintText, GameString.GetString("HINT11"), new string[] { m_TargetItem.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    // The tool hint reuses the coin shortage image.
                    SetHintSprite(m_HintSprite, "SHORTAGE_MONEY");

                    // Cost is price × the count passed as "ItemCount"; with a price of 3 and a
                    // count of 5 this gives 15.
                    m_RubyCount = GameController.GetRubyPrice((ItemList)data["ItemId"]) * m_TargetItemCount;
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.EMPTY_BAIT:
                #region 幻の館エサ不足エラー処理
                // Bait handling lives in a helper that picks a hint by how the bait is obtained.
                SetDialogTypeEmptyBait(data);
                #endregion
                break;
            case CautionType.BROKEN_ROD:
                // 竿が折れたら
                if (data != null)
                {
                    ItemList item = m_ItemParam[data["ItemId"]].ObjectName;
                    // The target image is the rod's broken image looked up by key rather than the
                    // rod's item icon, and the counter is hidden.
                    SetTargetItemByName(true, FishingController.GetRodParam(item).BreakImageKey, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION11"), new string[] { item.ToString() });
                    m_HintText.SetTextByKeyString("HINT19");
					var hintImageInfo = SpriteUtility.GetSpriteInfo(null, "poleBox");
					// The hint image is shown only when the "poleBox" sprite exists in the dynamic
					// sprite table; otherwise the hint sprite keeps the state InitUI left it in.
					if (hintImageInfo != null)
					{
						// The pole box image is drawn at scale 1 instead of the default 2.
						m_HintSprite.scale = new Vector2(1,1);
						SetHintSprite(m_HintSprite, "poleBox");
						// The sprite is explicitly turned on in case an earlier step hid it.
						m_HintSprite.gameObject.SetActive(true);
					}
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.EXIST_REPAIR_ROD:
                // すでに直しているエラー表示用
                if (data != null)
                {
                    ItemList item = m_ItemParam[data["ItemId"]].ObjectName;
                    ItemList repairItem = m_ItemParam[data["RepairingItemId"]].ObjectName;
                    // "ItemId" names the broken rod in the caution text and "RepairingItemId"
                    // names the rod already being repaired in the hint.
                    SetTargetItemByName(true, FishingController.GetRodParam(item).BreakImageKey, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION12"), new string[] { item.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT20"), new string[] { repairItem.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    // The scale is reset even though the image is hidden, so a later case that
                    // shows it without setting scale starts from the default.
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.HINT_BUYABLE_ROD:
                // 釣り竿ヒント
                if (data != null)
                {
                    // Both "ItemId" and "FishId" must be present, since both keys are read even
                    // though only the fish is displayed.
                    ItemList rodItem = m_ItemParam[data["ItemId"]].ObjectName;
                    ItemList fishItem = m_ItemParam[data["FishId"]].ObjectName;
                    // The target icon is the fish with its counter hidden; SetTargetItem sets it
                    // white, so the black tint below has to come after.
                    SetTargetItem(true, fishItem, -1);
                    // The fish is drawn in black as a silhouette, since this hint runs before the
                    // fish is caught.
                    m_TargetItemSprite.SetColor(Color.black);
                    m_TargetItemSprite.SetScale(new Vector2(180, 180));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fishItem.ToString() });
                    m_HintText.SetTextByKeyString("HINT_ROD2_COMMENT");
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_SHOP");
                    // The shop image is turned on explicitly after loading.
                    m_HintSprite.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.HINT_EQUIPABLE_ROD:
                // 釣り竿ヒント
                if (data != null)
                {
                    ItemList rodItem = m_ItemParam[data["ItemId"]].ObjectName;
                    ItemList fishItem = m_ItemParam[data["FishId"]].ObjectName;
                    SetTargetItem(true, fishItem, -1);
                    // Same silhouette treatment as the buyable-rod hint; only the comment key
                    // differs.
                    m_TargetItemSprite.SetColor(Color.black);
                    m_TargetItemSprite.SetScale(new Vector2(180, 180));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fishItem.ToString() });
                    m_HintText.SetTextByKeyString("HINT_ROD1_COMMENT");
					var hintImageInfo = SpriteUtility.GetSpriteInfo(null, "poleBox");
					if (hintImageInfo != null)
					{
						m_HintSprite.scale = new Vector2(1,1);
						SetHintSprite(m_HintSprite, "poleBox");
						m_HintSprite.gameObject.SetActive(true);
					}
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            case CautionType.HINT_LOSE_FISHING:
                // 釣れた時点でおれていたよ通知
                if (data != null)
                {
                    ItemList rodItem = m_ItemParam[data["ItemId"]].ObjectName;
                    ItemList fishItem = m_ItemParam[data["FishId"]].ObjectName;
                    SetTargetItem(true, fishItem, -1);
                    // The fish silhouette is shown with no hint image for this case.
                    m_TargetItemSprite.SetColor(Color.black);
                    m_TargetItemSprite.SetScale(new Vector2(180, 180));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fishItem.ToString() });
                    m_HintText.SetTextByKeyString("HINT_ROD3_COMMENT");
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
			case CautionType.SHORTAGE_EVENT_CURRENCY:
				// 季節イベントコイン不足
				if (data != null)
				{
					// A fixed row of the item table supplies the event coin icon for both the
					// counter and the hint text.
					ItemList item = m_ItemParam[1619].ObjectName;//SP_EGGPOINT
					SetTargetItem(true, item, data["LostMoney"]);

					// The count is shown as a plain number here, without the comma grouping used
					// for coins.
					SetFormatText(m_CautionText, GameString.GetString("CAUTION17"), new string[] { data["LostMoney"].ToString() });
					SetFormatText(m_HintText, GameString.GetString("HINT23"), new string[] { item.ToString() });

					m_HintSprite.gameObject.SetActive(false);
				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
			case CautionType.NOT_READY_ACCESSORY_SHOP :
				// アクセサリーショップまだ建造してない
				{
					// No data is read, so this case works with a null dictionary.
					SetTargetItem(true, ItemList.ACCESSORYSHOP, -1);
					m_TargetItemSprite.SetScale(new Vector2(180, 180));
					m_CautionText.SetTextByKeyString("CAUTION18");
					m_HintText.SetTextByKeyString("HINT24");
					m_HintSprite.scale = m_DefaultHintSpriteSize;
					SetHintSprite(m_HintSprite, "COMMON_SHOP");
				}
				break;
			case CautionType.OVER_FACILITY_COUNT_IN_ISLAND :
				// アイランドに同じ施設が2つ以上配置しようとした場合
				{
					// This case reads data without a null check, so the caller must pass
					// "FacilityId".
					SetTargetItem(true, (ItemList)data["FacilityId"], -1);
					// The facility icon is resized to 180 after SetTargetItem loads it.
					m_TargetItemSprite.SetScale(new Vector2(180, 180));
					m_CautionText.SetTextByKeyString("ISLAND2_CAUTION4");
					m_HintText.SetTextByKeyString("ISLAND2_HINT3");
					m_HintSprite.gameObject.SetActive(false);
				}
				break;
			#region gm2-3361_1-3175
			case CautionType.SHORTAGE_EVENT_BREED: // EventBreed
			case CautionType.SHORTAGE_EVENT_UPGRADE: // EventUpgrade
				if (data != null)
				{
					SetTargetItem(false);
					m_FacilityMaterialItems.gameObject.SetActive(true);
					Vector3[] positions = new Vector3[]
					{
					new Vector3(-250, 130, -1),
					new Vector3(-85, 130, -1),
					new Vector3(85, 130, -1),
					new Vector3(250, 130, -1),
					};
					// The data holds "Item_0" and may hold "ShortageCount" keys, so materials
					// again count as half the keys.
					int itemCountNum = data.Count / 2;
					switch (itemCountNum)
					{
						case 1: positions[0] = new Vector3(0, 130, -1); break;
						case 2: positions[0] = new Vector3(-85, 130, -1); positions[1] = new Vector3(85, 130, -1); break;
						case 3: positions[0] = new Vector3(-120, 130, -1); positions[1] = new Vector3(0, 130, -1); positions[2] = new Vector3(120, 130, -1); break;
					}
					string hintString = string.Empty;
					int i = 0;
					foreach (Transform t in m_FacilityMaterialItems.transform)
					{
						if (data.ContainsKey(t.name))
						{
							ItemList item = m_ItemParam[data[t.name]].ObjectName;
							t.GetComponent<ItemIconSprite>().SetSprite(item);
							t.localPosition = positions[i];
							t.gameObject.SetActive(true);
							// Only the icon renderer is turned off; the slot and its counter stay
							// visible.
							t.GetComponent<Renderer>().enabled = false;
							hintString += GetShortageItemHintText(item, true) + "\n";
							// The index stops at the last slot, so a fifth matching child sits on
							// the fourth position instead of running past the array.
							if (i < positions.Length - 1)
							{
								i++;
							}
							if (data.ContainsKey("ShortageCount" + t.name))
							{
								TextMeshHelper countText = t.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
								countText.SetText(data["ShortageCount" + t.name].ToString());
							}
						}
						else
						{
							t.gameObject.SetActive(false);
						}
					}
					// "Item_0" must be present; it names the item in the caution text.
					ItemList targetItem = m_ItemParam[data["Item_0"]].ObjectName;
					// Line spacing is reset to 0.8 here regardless of how many materials were
					// placed.
					m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
					// With one material whose hint is null, hintString is "\n"; LastIndexOf gives
					// 0 and Remove(0) leaves an empty string, which the check below uses to hide
					// the hint box.
					hintString = hintString.Remove(hintString.LastIndexOf("\n"));
					if(string.IsNullOrEmpty( hintString))
					{
						// The hint box parent is hidden here; InitUI shows it again for the next
						// caution.
						m_HintText.transform.parent.gameObject.SetActive(false);
					}
					// The caution names only the first material, "Item_0", even when several are
					// shown.
					SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { targetItem.ToString() });
					m_HintText.SetText(hintString);
					m_HintSprite.gameObject.SetActive(false);
					// No gem purchase is offered here, so the cost stays 0 and the button stays
					// hidden. The actual purchase path for these types in ButtonReleased goes
					// through the first event breed object.
					m_RubyCount = 0;
					m_RubyCountFont.SetText(m_RubyCount.ToString());
					m_UseRubyButton.SetActive(m_RubyCount > 0);

				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
			#endregion gm2-3361_1-3175
			case CautionType.NOT_FOUND_MISSIONBOARD:
				// 掲示板が無い
				{
					// Like the accessory shop case, no data is read here.
					SetTargetItem(true, ItemList.MISSIONBOARD, -1);
					m_CautionText.SetTextByKeyString("ERR_NOT_FOUND_MISSIONBOARD");
					m_HintText.SetTextByKeyString("HINT_NOT_FOUND_MISSIONBOARD");
					m_HintSprite.scale = m_DefaultHintSpriteSize;
					SetHintSprite(m_HintSprite, "COMMON_SHOP");
				}
				break;
			case CautionType.FULL_EVENT_FACILITY:
				// 施設上限到達
				if (data != null)
				{
					// "EventFacilityId" is cast to the event facility enum and resolved to its
					// ItemList for the icon and caution text.
					EVENT_FACILITY_ID eventFacilityId = (EVENT_FACILITY_ID)data["EventFacilityId"];
					GetEventFacilityInfoInEventFacilityId eventFacilityInfo = new GetEventFacilityInfoInEventFacilityId(eventFacilityId);
					ItemList itemId = eventFacilityInfo.GetItemList();
					SetTargetItem(true, itemId, -1);
					SetFormatText(m_CautionText, GameString.GetString("CAUTION3"), new string[] { itemId.ToString() });
					m_HintText.SetTextByKeyString("HINT16");
					m_HintSprite.gameObject.SetActive(false);
				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
			case CautionType.NON_EVENT_FACILITY:
				// イベント施設なし
				if (data != null)
				{
					EVENT_FACILITY_ID eventFacilityId = (EVENT_FACILITY_ID)data["EventFacilityId"];
					GetEventFacilityInfoInEventFacilityId eventFacilityInfo = new GetEventFacilityInfoInEventFacilityId(eventFacilityId);
					ItemList itemId = eventFacilityInfo.GetItemList();
					SetTargetItem(true, itemId, -1);
					SetFormatText(m_CautionText, GameString.GetString("CAUTION19"), new string[] { itemId.ToString() });
					m_HintText.SetTextByKeyString("HINT25");
					m_HintSprite.gameObject.SetActive(false);
				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
			case CautionType.FULL_TICKET_EVENT_FACILITY:
				// チケット不足
				if (data != null)
				{
					EVENT_FACILITY_ID eventFacilityId = (EVENT_FACILITY_ID)data["EventFacilityId"];
					// The ticket id is cast straight to ItemList, and its localized name fills {0}
					// of CAUTION20.
					ItemList eventTicketId = (ItemList)data["EventFacilityTicket"];
					GetEventFacilityInfoInEventFacilityId eventFacilityInfo = new GetEventFacilityInfoInEventFacilityId(eventFacilityId);
					ItemList itemId = eventFacilityInfo.GetItemList();
					SetTargetItem(true, itemId, -1);
					// The already localized ticket name goes through SetFormatText, which replaces
					// it again only if an in-sentence string exists for it.
					SetFormatText(m_CautionText, GameString.GetString("CAUTION20"), new string[] { GameString.GetString(eventTicketId.ToString()) });
					m_HintText.SetTextByKeyString("HINT26");
					m_HintSprite.gameObject.SetActive(false);
				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
			case CautionType.SHORTAGE_EVENT_FACILITY_ITEM:
				// イベント施設建造素材不足
				if (data != null)
				{
					// ターゲットアイテムは表示しない
					SetTargetItem(false);

					m_FacilityMaterialItems.gameObject.SetActive(true);
					// Same four-slot layout as the regular facility case.
					Vector3[] positions = new Vector3[]
					{
						new Vector3(-250, 130, -1),
						new Vector3(-85, 130, -1),
						new Vector3(85, 130, -1),
						new Vector3(250, 130, -1),
					};
					int itemCountNum = data.Count / 2;
					switch (itemCountNum)
					{
						case 1: positions[0] = new Vector3(0, 130, -1); break;
						case 2: positions[0] = new Vector3(-85, 130, -1); positions[1] = new Vector3(85, 130, -1); break;
						case 3: positions[0] = new Vector3(-120, 130, -1); positions[1] = new Vector3(0, 130, -1); positions[2] = new Vector3(120, 130, -1); break;
					}
					int i = 0;
					string hintString = string.Empty;
					foreach (Transform t in m_FacilityMaterialItems.transform)
					{
						if (data.ContainsKey(t.name))
						{
							ItemList item = m_ItemParam[data[t.name]].ObjectName;
							t.GetComponent<ItemIconSprite>().SetSprite(item);
							t.localPosition = positions[i];
							t.gameObject.SetActive(true);
							t.GetComponent<Renderer>().enabled = false;
							hintString += GetShortageItemHintText(item, true) + "\n";
							i++;

							if (data.ContainsKey("ShortageCount" + t.name))
							{
								TextMeshHelper countText = t.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
								countText.SetText(data["ShortageCount" + t.name].ToString());
							}
						}
						else
						{
							t.gameObject.SetActive(false);
						}
					}

					if (i == 4)
					{
						m_HintText.GetComponent<TextMesh>().lineSpacing = 0.6f;
						m_HintText.transform.localPosition = new Vector3(-280f, 5f, -0.1f);
					}
					else
					{
						m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
					}

					hintString = hintString.Remove(hintString.LastIndexOf("\n"));
					m_CautionText.SetTextByKeyString("CAUTION7");
					m_HintText.SetText(hintString);
					m_HintSprite.gameObject.SetActive(false);

					m_RubyCount = 0;
					// 足りない素材分のルビー計算
					ItemList lackItem = m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].Material_0;
					int lackCount = 0;
					// Only recipes with no shop type are priced; any other shop type leaves the
					// cost at 0 and the button hidden.
					if (m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].AnyThingShopType == ShopType.NONE)
					{
						// The event facility recipe uses four material slots with the same
						// short-of-it pricing as the regular facility.
						for (int j = 0; j < 4; j++)
						{
							lackItem = j == 0 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].Material_0 : j == 1 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].Material_1 : j == 2 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].Material_2 : m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].Material_3;
							lackCount = j == 0 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].MaterialCount_0 : j == 1 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].MaterialCount_1 : j == 2 ? m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].MaterialCount_2 : m_ItemParam[(int)EventFacilityUI.sInstance.m_TargetItem].MaterialCount_3;
							if (lackItem != ItemList.NONE && PlayerController.GetItemCount(lackItem) < lackCount)
							{
								m_RubyCount += GameController.GetRubyPrice(lackItem) * (lackCount - PlayerController.GetItemCount(lackItem));
							}
						}
					}

					m_RubyCountFont.SetText(m_RubyCount.ToString());
					m_UseRubyButton.SetActive(m_RubyCount > 0);
				}
				else
				{
					Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
				}
				break;
		}
	}

	#region gm2-5632_1-4344_1-4350幻の館
	/// <summary>
	/// Shared by SHORTAGE_ORDER_ITEM and SHORTAGE_ITEM. m_TargetItem is stored here because the gem
	/// button matches it against order shop items. "ItemId" is always read, and "NeedCount" is read
	/// on every path except puzzle pieces.
	/// </summary>
	private void SetDialogTypeShortageItem(Dictionary<string, int> data)
	{
		if (data != null)
		{
			// 選択アイテム情報
			m_TargetItem = m_ItemParam[data["ItemId"]].ObjectName;
			m_TargetItemSprite.SetSprite(m_TargetItem);
			// The counter shows how many the player owns, not how many are missing.
			SetTargetItem(true, m_TargetItem, PlayerController.GetItemCount(m_TargetItem));
			SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { m_TargetItem.ToString() });
			m_HintText.SetText(GetShortageItemHintText(m_TargetItem));
			m_HintSprite.gameObject.SetActive(false);
			// The item's shop type chooses which of the branches below replaces the default text
			// and counter.
			ShopType targetGachaType = m_ItemParam[(int)m_TargetItem].ShopType;
			// Blueprint materials replace the count and caution text set just above with the
			// needed amount.
			if (targetGachaType == ShopType.BLUEPRINT)// 施設建造素材
			{
				// For blueprint materials the counter shows the needed amount, with the default
				// count argument of 0 in SetTargetItem replaced by the call below.
				m_TargetItemCount = data["NeedCount"];
				SetTargetItem(true, m_TargetItem);
				m_CautionText.SetText(string.Format(GameString.GetString("ISLAND2_CAUTION3"), GameString.GetString(m_TargetItem.ToString())
					, m_TargetItemCount.ToString()));
				// ヒント情報
				SetFormatText(m_HintText, GameString.GetString("HINT11"), new string[] { m_TargetItem.ToString() });

			}
			else if (targetGachaType == ShopType.FISH)// 魚
			{
				// Fish hide the counter and show a hint image chosen by where the fish lives.
				SetTargetItem(true, m_TargetItem, -1);
				m_HintSprite.gameObject.SetActive(true);
				// Sea fish point to the boat signboard; other fish point to the bait made at the
				// bait factory, and the target icon is swapped to that bait.
				if (data["Sea"] == (int)FISH_DATA.SEA)
				{
					// "SeaKind" is read only for sea fish, so other fish need only "Sea".
					ItemList sea = (ItemList)data["SeaKind"];
					SetFormatText(m_CautionText, GameString.GetString("HINT_FISH"), new string[] { m_TargetItem.ToString(), sea.ToString() });
					m_HintSprite.scale = new Vector2(1f, 1f);
					m_HintText.SetText(string.Format(GameString.GetString("HINT_BOAT"), GameString.GetString(sea.ToString())));
					SetHintSprite(m_HintSprite, "pelagickanban");
				}
				else
				{
					// The bait is looked up from the fish and fills {1} of HINT_FISH.
					ItemList baitItem = OrderUserItem.GetBait(m_TargetItem);
					SetFormatText(m_CautionText, GameString.GetString("HINT_FISH"), new string[] { m_TargetItem.ToString(), baitItem.ToString() });
					m_HintSprite.scale = new Vector2(1.5f, 1.5f);
					m_HintText.SetText(string.Format(GameString.GetString("HINT_LURE"), GameString.GetString("FISHBAITFACTORY")));
					SetHintSprite(m_HintSprite, "Item0930");
					// The target icon is switched from the fish to its bait.
					m_TargetItemSprite.SetSprite(baitItem);
				}
			}
			else if (targetGachaType == ShopType.PUZZLE_PIECE || m_TargetItem == ItemList.PUZZLE_EXCHANGE_PIECE)
			{
				// This leaves the gem cost at the InitUI value and the button hidden, so puzzle
				// pieces can never be bought with gems from here.
				return;
			}

			// Need minus owned can be zero or negative when the player already has enough; the
			// cost then falls to 0 or below and the button stays hidden.
			int lackCount = data["NeedCount"] - PlayerController.GetItemCount(m_TargetItem);
			// For example, NeedCount 10 with 4 owned and a price of 3 gives (10 − 4) × 3 = 18
			// gems.
			m_RubyCount = lackCount * GameController.GetRubyPrice(m_TargetItem);
			m_RubyCountFont.SetText(m_RubyCount.ToString());
			m_UseRubyButton.SetActive(m_RubyCount > 0);
		}
		else
		{
			Debug.LogError("Dialog Data is not found!!");
		}
	}
	private void SetDialogTypeEmptyBait(Dictionary<string, int> data)
	{
		if (data != null)
		{
			// The whole row is kept because its FacilityId decides which hint is shown.
			ItemListParam.InnerClass targetParam = m_ItemParam[data["ItemId"]];
			ItemList item = targetParam.ObjectName;
			// With the default count of 0 the counter shows a red 0.
			SetTargetItem(true, item);
			SetFormatText(m_CautionText, GameString.GetString("CAUTION10"), new string[] { item.ToString() });
			// エサ工場で作るエサ
			if (targetParam.FacilityId == (int)FACILITY_ID.FISHBAITFACTORY)
			{
				m_HintText.SetTextByKeyString("HINT18");
				m_HintSprite.scale = new Vector2(1.5f, 1.5f);
				SetHintSprite(m_HintSprite, "Item0930");
				m_HintSprite.gameObject.SetActive(true);
			}
			// イベントで手に入るエサ
			else
			{
				m_HintText.SetTextByKeyString("HINT_EVENT_ITEM");
				m_HintSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.LogError("Empty bait dialog Data is not found!!");
		}
	}
	#endregion

	/// <summary>
	/// Fills one information group for the item. A group is shown only when its name matches the
	/// item category: animal products, tree fruits, farm crops, flowers or facility food.
	/// </summary>
	private void SetOrderItemInnerDialog(Transform dialog, int itemId)
	{
		// The item table is read straight from the game controller here, the same table
		// m_ItemParam returns.
		ItemListParam itemData = GameController.sInstance.m_ItemList;
		ItemList setItem = itemData.Param[itemId].ObjectName;
		// The item's category decides which group may show; the group is turned on only when its
		// name matches, so calling this for every group leaves at most the matching one visible.
		switch (setItem)
		{
			#region 動物
			case ItemList.EGG:
			case ItemList.HONEY:
			case ItemList.MILK:
			case ItemList.PORK:
				if (dialog.name == "ANIMAL")
				{
					dialog.gameObject.SetActive(true);

					// Within the group, only a child named "Animal" that carries an exSprite is
					// filled.
					foreach (Transform t in dialog)
					{
						exSprite sprite = t.GetComponent<exSprite>();
						if (sprite != null && t.name == "Animal")
						{
							string animal = string.Empty;

							if (setItem == ItemList.EGG)
							{
								SpriteUtility.SetItemSprite3(sprite, ItemList.CHICKEN);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.CHICKEN.ToString(), false);
								animal = ItemList.CHICKEN.ToString();
							}
							else if (setItem == ItemList.MILK)
							{
								SpriteUtility.SetItemSprite3(sprite, ItemList.COW);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.COW.ToString(), false);
								animal = ItemList.COW.ToString();
							}
							else if (setItem == ItemList.HONEY)
							{
								SpriteUtility.SetItemSprite3(sprite, ItemList.BEE);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.BEE.ToString(), false);
								animal = ItemList.BEE.ToString();
							}
							else if (setItem == ItemList.PORK)
							{
								SpriteUtility.SetItemSprite3(sprite, ItemList.PIG);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.PIG.ToString(), false);
								animal = ItemList.PIG.ToString();
							}
							// The caution text is rich text with the item and animal names
							// coloured, joined by the CAUTION11_1 and CAUTION11_2 fragments.
							SetCautionText("<color='#fa4c65'>"
								+ GameString.GetString(setItem.ToString())
								+ "</color>"
								+ GameString.GetString("CAUTION11_1")
								+ "<color='#fa4c65'>"
								+ GameString.GetString(animal)
								+ "</color>"
								+ GameString.GetString("CAUTION11_2")
							);
						}
					}
				}
				break;
			#endregion
			#region 特殊木
			case ItemList.BANANA:
			case ItemList.APPLE:
			case ItemList.CACAO:
			case ItemList.COCONUT:
			case ItemList.PEAR:
				if (dialog.name == "TREE")
				{
					dialog.gameObject.SetActive(true);

					foreach (Transform t in dialog)
					{
						exSprite sprite = t.GetComponent<exSprite>();
						if (sprite != null && t.name == "Tree")
						{
							string tree = string.Empty;

							switch (setItem)
							{
								// Almond and coffee entries here cannot run, because the outer
								// case only covers five fruits; those two items fall to the
								// default branch.
								case ItemList.BANANA:
									SpriteUtility.SetItemSprite3(sprite, ItemList.BANANATREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.BANANATREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.BANANATREE);
									break;
								case ItemList.APPLE:
									SpriteUtility.SetItemSprite3(sprite, ItemList.APPLETREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.APPLETREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.APPLETREE);
									break;
								case ItemList.CACAO:
									SpriteUtility.SetItemSprite3(sprite, ItemList.CACAOTREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.CACAOTREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.CACAOTREE);
									break;
								case ItemList.COCONUT:
									SpriteUtility.SetItemSprite3(sprite, ItemList.COCONUTTREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.COCONUTTREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.COCONUTTREE);
									break;
								case ItemList.PEAR:
									SpriteUtility.SetItemSprite3(sprite, ItemList.PEARTREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.PEARTREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.PEARTREE);
									break;
								case ItemList.ALMOND:
									SpriteUtility.SetItemSprite3(sprite, ItemList.ALMONDTREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.ALMONDTREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.ALMONDTREE);
									break;
								case ItemList.COFFEEBEANS:
									SpriteUtility.SetItemSprite3(sprite, ItemList.COFFEETREE);
									t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemNameCache.ToStringCache(ItemList.COFFEETREE), false);
									tree = ItemNameCache.ToStringCache(ItemList.COFFEETREE);
									break;
							}

							// Same coloured sentence pattern as the animal group, with the tree
							// name as the source.
							SetCautionText("<color='#fa4c65'>"
								+ GameString.GetString(setItem.ToString())
								+ "</color>"
								+ GameString.GetString("CAUTION11_1")
								+ "<color='#fa4c65'>"
								+ GameString.GetString(tree)
								+ "</color>"
								+ GameString.GetString("CAUTION11_2")
							);
						}
					}
				}
				break;
			#endregion

			#region 作物
			default:
				// Items not listed above, including ALMOND and COFFEEBEANS, are tested in order:
				// farm crop, then flower, then facility food.
				if (m_ItemParam[itemId].ShopType == ShopType.CROP)
				{
					if (dialog.name == "CROPS")
					{
						dialog.gameObject.SetActive(true);

						foreach (Transform t in dialog)
						{
							if (t.name == "TargetItem")
							{
								exSprite sprite = t.GetComponent<exSprite>();
								// The sprite is set by casting itemId to ItemList, so this relies
								// on the table index and enum value matching.
								SpriteUtility.SetItemSprite3(sprite, (ItemList)itemId);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(setItem.ToString(), false);
							}
						}

						SetCautionText("<color='#fa4c65'>"
							+ GameString.GetString(setItem.ToString())
							+ "</color>"
							+ GameString.GetString("CAUTION10")
						);
					}
				}
				#region 花
				else if (m_ItemParam[itemId].ShopType == ShopType.FLOWER)
				{
					if (dialog.name == "FLOWERS")
					{
						dialog.gameObject.SetActive(true);

						foreach (Transform t in dialog)
						{
							if (t.name == "TargetItem")
							{
								exSprite sprite = t.GetComponent<exSprite>();
								SpriteUtility.SetItemSprite3(sprite, (ItemList)itemId);
								t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(setItem.ToString(), false);
							}
						}

						SetCautionText("<color='#fa4c65'>"
							+ GameString.GetString(setItem.ToString())
							+ "</color>"
							+ GameString.GetString("CAUTION14")
						);
					}
				}
				#endregion
				#region 施設食材
				else if (m_ItemParam[itemId].FacilityId > (int)FACILITY_ID.NONE && dialog.name == "FOOD")
				{
					// The facility id from the item row names the facility that makes this food.
					int fId = m_ItemParam[itemId].FacilityId;
					dialog.gameObject.SetActive(true);
					foreach (Transform t in dialog)
					{
						// Every child is read for an exSprite, but only the child named "Facility"
						// uses it.
						exSprite sprite = t.GetComponent<exSprite>();
						if (t.name == "Facility")
						{
							GetFacilityInfoInFacilityId facilityInfo = new GetFacilityInfoInFacilityId(fId);
							ItemList item = facilityInfo.GetItemList();
							// The sprite index is the item's enum value within the sprite's
							// current atlas.
							int spriteIndex = (int)item;
							sprite.SetSprite(sprite.atlas, spriteIndex);
							string facility = facilityInfo.GetName();
							t.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(facility, false);
							SetCautionText("<color='#fa4c65'>"
								+ GameString.GetString(setItem.ToString())
								+ "</color>"
								+ GameString.GetString("CAUTION11_1")
								+ "<color='#fa4c65'>"
								+ GameString.GetString(facility)
								+ "</color>"
								+ GameString.GetString("CAUTION11_3")
							);
						}
					}
				}
				#endregion
				break;
				#endregion 作物
		}
	}

	/// <summary>
	/// After setting the text, the caution text moves to a vertical position based on line count:
	/// one line sits at y = -150, and 0, 2 or 3 lines sit at y = -140. Four or more lines keep the
	/// current position.
	/// </summary>
	private void SetCautionText(string text)
	{
		m_CautionText.SetText(text);
		// The line count is taken after the new text is set, so the position reflects the wrapped
		// result.
		switch (m_CautionText.GetTextLineCount())
		{
			case 0:
				m_CautionText.transform.localPosition = new Vector3(0, -140, -1);
				break;
			case 1:
				m_CautionText.transform.localPosition = new Vector3(0, -150, -1);
				break;
			case 2:
				m_CautionText.transform.localPosition = new Vector3(0, -140, -1);
				break;
			case 3:
				m_CautionText.transform.localPosition = new Vector3(0, -140, -1);
				break;
		}
	}
	private void SetHintText(string text)
	{
		// Unlike SetCautionText, no repositioning follows.
		m_HintText.SetText(text);
	}
	#region 省略メソッド
	/// <summary>
	/// Without a second item, only {0} is filled. The key must not use {1} in that case, or
	/// string.Format throws.
	/// </summary>
	private string GetFormatText(string key, ItemList item1, ItemList item2 = ItemList.NONE)
	{
		// With NONE as the second item, only one argument goes to string.Format.
		if (item2 == ItemList.NONE)
		{
			// Each name is taken from the cached enum string and turned into its in-sentence
			// localized form.
			return string.Format(GameString.GetString(key)
				, GameString.GetStringInSentence(ItemNameCache.ToStringCache(item1)));
		}
		return string.Format(GameString.GetString(key)
			, GameString.GetStringInSentence(ItemNameCache.ToStringCache(item1))
			, GameString.GetStringInSentence(ItemNameCache.ToStringCache(item2)));
	}
	/// <summary>
	/// The string overload always passes two arguments, so its key may use both {0} and {1}.
	/// </summary>
	private string GetFormatText(string key, string item1, string item2)
	{
		return string.Format(GameString.GetString(key)
			, GameString.GetStringInSentence(item1)
			, GameString.GetStringInSentence(item2));
	}

	/// <summary>
	/// Hint line for a missing item, chosen by the first rule that matches: animal or tree
	/// products, fixed items that use HINT11, farm crops, flowers, scoop materials, minerals,
	/// facility goods, fish, exchange items, event items, and event facility items. It returns null
	/// when none apply, and the caller then appends only a newline.
	/// </summary>
	private string GetShortageItemHintText(ItemList targetItem, bool isFacilityHintText = false)
	{
		// Animal products and tree fruits are tested first, so they never reach the shop type
		// checks below.
		if (m_AnimalFruitList.ContainsKey(targetItem))
		{
			ItemList fieldItem = (ItemList)m_AnimalFruitList[targetItem];
			if (isFacilityHintText)
			{
				// The facility-list wording always names the source animal or tree, whether or not
				// the player has one placed.
				return GetFormatText("HINT14", targetItem, fieldItem);
			}
			else
			{
				// If the source is already placed the hint says to wait for it; otherwise it says
				// to get one.
				if (GameController.GetFieldItemCount(fieldItem) > 0)
				{
					return GetFormatText("HINT15", fieldItem, targetItem);
				}
				else
				{
					return GetFormatText("HINT2", fieldItem);
				}
			}
		}
		#region gm2-3221_1-2883
		else if (HINT11_ITEMS.Contains(targetItem))
		{
			// These fixed items are tested before the shop type checks, so they get HINT11
			// whatever their shop type is.
			return GetFormatText("HINT11", targetItem);
		}
		#endregion
		else if (m_ItemParam[(int)targetItem].ShopType == ShopType.CROP)
		{
			// The facility wording HINT13 replaces HINT0 when the hint is for a facility material
			// list.
			return GetFormatText(isFacilityHintText
				? "HINT13"
				: "HINT0"
				, targetItem);
		}
		#region 幻の館 代替花
		else if (m_ItemParam[(int)targetItem].ShopType == ShopType.FLOWER)
		{
			// The flower's variety and seed names fill HINT_FLOWER2 instead of the flower itself.
			return GetFormatText("HINT_FLOWER2",
				FlowerBedSettingsBase.FLOWER_MATERIAL[targetItem].Variety.ToString(),
				FlowerBedSettingsBase.FLOWER_MATERIAL[targetItem].Seed.ToString());
		}
		#endregion 幻の館 代替花
		else if (m_ItemParam[(int)targetItem].ShopType == ShopType.MATERIAL)
        {
            return GetFormatText("HINT_SCOOP", targetItem);
        }
        // ミネラルハンター用鉱石
        else if (m_ItemParam[(int)targetItem].ShopType == ShopType.MINERAL)
        {
            return GetFormatText("HINT_MINERAL", targetItem);
        }
        else if (m_ItemParam[(int)targetItem].FacilityId > (int)FACILITY_ID.NONE)
		{
			// 施設食材出る施設
			GetFacilityInfoInFacilityId facility = new GetFacilityInfoInFacilityId(m_ItemParam[(int)targetItem].FacilityId);
			// HINT7 names the item and the facility item that produces it.
			return GetFormatText("HINT7", targetItem, facility.GetItemList());
		}
		else if (m_ItemParam[(int)targetItem].ShopType == ShopType.FISH)
		{
			// A fish hint also hides the hint image as a side effect.
			m_HintSprite.gameObject.SetActive(false);
			// Sea fish with no bait show the sea kind; all other fish show their bait.
			if(FisheryController.sInstance.IsSeaFish(targetItem) == (int)FISH_DATA.SEA
				&& OrderUserItem.GetBait(targetItem) == ItemList.NONE )
			{
				// Because the FacilityId test comes first, a fish with a facility id gets the
				// facility hint instead of reaching this branch.
				return GetFormatText("HINT_FISH", targetItem, FisheryController.sInstance.GetSeaKind(targetItem));
			}
			else
			{
				return GetFormatText("HINT_FISH2", targetItem, OrderUserItem.GetBait(targetItem));
			}
		}
		else if (targetItem == ItemList.PUZZLE_EXCHANGE_PIECE)
		{
			// The exchange piece hint uses a fixed string with no item name.
			return GameString.GetString("SHORTAGE_EXCHANGE_PIECE_HINT");
		}
		else if (targetItem == ItemList.ANIV3RDPILEPYRAMID_ITEM)
		{
			// 交換所アイテム
			return GetFormatText("SHORTAGE_EXCHANGE_ITEM_HINT",ItemList.ANIV3RDPILEPYRAMID_ITEM);
		}
		else if(ItemUtility.IsEventItem(targetItem))
		{
			// Event items share one fixed hint line.
			return GameString.GetString("HINT_EVENT_ITEM");
		}
		// イベント施設アイテム
		else if (ItemUtility.IsEventFacilityItem(targetItem))
		{
			// {0} is a fixed facility name and {1} the item's own localized name.
			return string.Format(GameString.GetString("HINT_EVENT_FACILITY_ITEM"), GameString.GetString(ItemList.LAWSONSHOP.ToString()), GameString.GetString(targetItem.ToString()));
		}
		else
		{
			// A null return makes the material loops add an empty line, and
			// SetDialogTypeShortageItem sets null as the hint text.
			return null;
		}
	}

	/// <summary>
	/// A negative count hides the counter border. Otherwise the border width is 90 plus 15 per
	/// digit, so 1234 gives 90 + 4 × 15 = 150. The digits are counted without the comma separators
	/// that appear in the shown text.
	/// </summary>
	private void SetTargetItem(bool visibility, ItemList item = ItemList.NONE, int count = 0)
	{
		// Hiding the icon leaves the counter border in whatever state the previous caution set.
		if (!visibility)
		{
			m_TargetItemSprite.gameObject.SetActive(false);
		}
		else
		{
			#region 幻の館のつばめ
			if (count < 0)
			{
				m_TargetItemCounterBorder.gameObject.SetActive(false);
			}
			else
			{
				// The counter is drawn in red and its parent is shown, since a previous negative
				// count may have hidden the border.
				m_TargetItemCountText.Color = Color.red;
				m_TargetItemCountText.SetText(Util.Number2StringComma(count));
				m_TargetItemCountText.transform.parent.gameObject.SetActive(true);
				// Width is based on the raw digit count, not the comma-formatted text.
				m_TargetItemCounterBorder.width = 90 + count.ToString().Length * 15;
			}
			#endregion 幻の館のつばめ
			// The colour is reset to white, which undoes a black silhouette left by a fishing hint
			// caution.
			m_TargetItemSprite.SetColor(Color.white);
			m_TargetItemSprite.SetSprite(item);
			m_TargetItemSprite.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Same as SetTargetItem, but the image is looked up by key and the count is shown without
	/// comma grouping.
	/// </summary>
	private void SetTargetItemByName(bool visibility, string key, int count = 0)
	{
		if (!visibility)
		{
			m_TargetItemSprite.gameObject.SetActive(false);
		}
		else
		{
			#region 幻の館のつばめ
			if (count < 0)
			{
				m_TargetItemCounterBorder.gameObject.SetActive(false);
			}
			else
			{
				m_TargetItemCountText.Color = Color.red;
				// The count is written as plain digits here, while the width rule matches
				// SetTargetItem.
				m_TargetItemCountText.SetText(count.ToString());
				m_TargetItemCountText.transform.parent.gameObject.SetActive(true);
				m_TargetItemCounterBorder.width = 90 + count.ToString().Length * 15;
			}
			#endregion 幻の館のつばめ
			m_TargetItemSprite.SetColor(Color.white);
			// The image is set by key, which lets the rod cases show a broken-rod image that is
			// not an item icon.
			m_TargetItemSprite.SetImage(key);
			m_TargetItemSprite.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// text内の{0},{1},{n}を順次items[n]で置換し、font.textへ設定。
	/// Item、Facility等アイテムの場合 その言葉で置換する。
	/// </summary>
	/// <param name="font">文章を表示するテキストメッシュ</param>
	/// <param name="text">文章基盤</param>
	/// <param name="items">書き換える単語。単語が,アイテムや施設、依頼タイトルの場合、その単語の分割認識していない単語名で検索して、あれば変更</param>
	private void SetFormatText(TextMeshHelper font, string text, string[] items)
	{
		// Each argument is replaced in place with its localized in-sentence form when one exists;
		// otherwise the raw string is used. The caller's array is changed.
		for (int i = 0; i < items.Length; i++)
		{
			// The second argument is passed as true on every lookup; a null result leaves the
			// original word in place.
			string gs = GameString.GetStringInSentence(items[i], true);
			if (gs != null)
			{
				items[i] = gs;
			}
		}
		// The text must have no more placeholders than items, or string.Format throws.
		font.SetText(string.Format(text, items));
	}
	#endregion 省略メソッド

	/// <summary>
	/// This dialog is kept out of the panel stack.
	/// </summary>
	public override bool IsPanelStackEnable
	{
		get
		{
			// Returning false for this property and for IsMoneyEnable below is the dialog's only
			// panel and money-display setting.
			return false;
		}
	}
	/// <summary>
	/// The money display is not shown while this dialog is open.
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
