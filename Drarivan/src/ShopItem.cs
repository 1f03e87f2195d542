/*
 * Drives one shelf slot of the shop. SetItem stores a Data record, may turn a sold-out entry into
 * a locked one, hides every layout and builds one view: locked, on sale, sold out, in a box, or a
 * dedicated upgrade icon for item ids 39 and 2371. The chosen view then fills the price tag
 * through SetInformationView. Each view calls Init, which cancels pending sprite loads, hides the
 * renderers and arms a small state machine that Update walks frame by frame: request sprites, wait
 * for loading and blitting, refresh meshes, then switch renderers back on. Show records the shelf
 * context and slot index, which the facility-deco frame logic reads when a view is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DynamicAtlas;

public class ShopItem : MonoBehaviour {

	/// <summary>
	/// Root of the layout used by the on-sale, sold-out, in-box and special upgrade views;
	/// HideAllItem turns it off together with m_lockedObject, and each view method turns one of the
	/// two back on.
	/// </summary>
	[SerializeField] private GameObject m_unlockedObject;		/// 販売中の商品のゲームオブジェクト
	[SerializeField] private exSprite   m_unlockedItemIcon;		/// 販売中の商品のアイコン
	[SerializeField] private GameObject m_lockedObject;			/// 販売開始前の商品のゲームオブジェクト
	[SerializeField] private exSprite   m_lockedItemIcon;		/// 販売開始前の商品のアイコン
	/// <summary>
	/// Extra sprites drawn beside the main icon. They load with the main and locked icons, but the
	/// loading, blit and visibility checks only consider entries whose GameObject is active in the
	/// hierarchy.
	/// </summary>
	[SerializeField] private exSprite[] m_ItemIconOptions;		/// オプションを表示する用の棚
	[SerializeField] private ExtendShopIconManager m_ExtendShopIconPrefab;	/// 住宅土地アイコン
	/// <summary>
	/// Instance created from m_ExtendShopIconPrefab the first time item 39 is shown, then reused;
	/// it stays null until then, which is why every view null-checks it before hiding it.
	/// </summary>
	private ExtendShopIconManager m_CachedExtendShopIcon = null;
	/// <summary>
	/// Sprite on that same instance, tinted grey or white by the extend-shop view; its being null
	/// is the test that triggers instantiation.
	/// </summary>
	private exSprite              m_ExtendShopIcon       = null;
	[SerializeField] private ExtendCruiseShipIconManager m_ExtendCruiseShipIconPrefab;	/// 船アイコン
	/// <summary>
	/// Cruise-ship counterpart of the two fields above, created on first use by item 2371 and
	/// reused afterwards.
	/// </summary>
	private ExtendCruiseShipIconManager m_CachedExtendCruiseShipIcon = null;
	private exSprite                    m_ExtendCruiseShipIcon       = null;
	[SerializeField] private GameObject m_NewIcon;				/// N字アイコン
	[SerializeField] private GameObject m_HoldIcon;				/// 箱入りアイコン
	/// <summary>
	/// Standard price tag: board, currency icon and price text. The sold-out, in-box and special
	/// views reuse the same board with other colours, widths and visible children.
	/// </summary>
	[SerializeField] private PriceLableParam m_NormalPrice;		/// 通常表示用のプライス
	[System.Serializable]
	private class PriceLableParam {
		public exSpriteBorder board;							/// ボードデータ
		public exSprite icon;									/// アイコンデータ
		public TextMeshHelper price;							/// 価格テキストデータ
	}
	/// <summary>
	/// Sold-out tints for the item icon, the price board and the sold-out text. The sold-out view,
	/// the maxed-out special upgrade views and a sold-out item pack all apply the same three.
	/// </summary>
	private readonly Color m_SoldOutColor          = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	private readonly Color m_SoldOutPriceTagColor  = new Color(0.34f, 0.29f, 0.29f, 1.0f);
	private readonly Color m_SoldOutTextColor      = new Color(0.9f, 0.8f, 0.54f, 1.0f);
	/// <summary>
	/// Board colour for in-box items; SetInformationView applies it together with m_HoldScale and
	/// the shop_icon_5 sprite.
	/// </summary>
	private readonly Color m_HoldTagColor          = new Color(1.0f, 0.82f, 0.21f, 1.0f);
	/// <summary>
	/// Price-icon scales: m_HoldScale for SHOP_IN_BOX, m_CoinScale for every other display type.
	/// </summary>
	private readonly Vector2 m_HoldScale           = new Vector2(0.7f, 0.7f);
	private readonly Vector2 m_CoinScale           = new Vector2(0.3f, 0.3f);
	private readonly Vector2 m_EventCurrencyScale  = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// Local position of the price-tag currency icon, indexed by the character count of the
	/// formatted price minus one, clamped at 0. For example, a five-character price string selects
	/// index 4, (-58, 0, -1), so longer prices push the icon further left.
	/// </summary>
	private readonly Vector3[] PRICE_TEXT_POS = new Vector3[]{
		new Vector3(-15.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 0
      , new Vector3(-25.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 1
      , new Vector3(-45.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 2
      , Vector3.zero						//.............通常				LogicalPixelSize : 3
      , new Vector3(-58.0f, 0.0f, -1.0f)	//.............イベント通貨メダル	LogicalPixelSize : 4
      , new Vector3(-70.0f, 0.0f, -1.0f)	//.............イベント通貨メダル	LogicalPixelSize : 5
      , new Vector3(-88.0f, 0.0f, -1.0f)	//.............イベント通貨メダル	LogicalPixelSize : 6
      , Vector3.zero						//.............イベント通貨メダル	LogicalPixelSize : 7
      , new Vector3(-87.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 8
      , new Vector3(-89.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 9
      , new Vector3(-96.0f, 0.0f, -1.0f)	//.............通常				LogicalPixelSize : 10
	};
	/// <summary>
	/// Character size (Key) and font size (Value) for the price TextMesh. The end of
	/// SetInformationView indexes this by the formatted length itself, not minus one, so a
	/// five-character price reads entry 5, (9, 35), and a price of 0 reads entry 0.
	/// </summary>
	private readonly KeyValuePair<int, int>[] PRICE_TEXT_SIZE = new KeyValuePair<int, int>[]{
		new KeyValuePair<int, int>( 9 , 35 )	//.............通常				LogicalPixelSize : 0
      , new KeyValuePair<int, int>( 9 , 35 )	//.............通常				LogicalPixelSize : 1
      , new KeyValuePair<int, int>( 9 , 35 )	//.............通常				LogicalPixelSize : 2
	  , new KeyValuePair<int, int>( 9 , 35 )	//.............通常				LogicalPixelSize : 3
	  , new KeyValuePair<int, int>( 0 , 0 )		//.............イベント通貨メダル	LogicalPixelSize : 4(イベント通貨メダルの場合は大きなサイズを使うので非表示)
      , new KeyValuePair<int, int>( 9 , 35 )	//.............イベント通貨メダル	LogicalPixelSize : 5
      , new KeyValuePair<int, int>( 9 , 35 )	//.............イベント通貨メダル	LogicalPixelSize : 6
	  , new KeyValuePair<int, int>( 9 , 35 )	//.............イベント通貨メダル	LogicalPixelSize : 7
	  , new KeyValuePair<int, int>( 0 , 0 )		//.............イベント通貨メダル	LogicalPixelSize : 8(イベント通貨メダルの場合は大きなサイズを使うので非表示)
      , new KeyValuePair<int, int>( 7 , 20 )	//.............通常				LogicalPixelSize : 9
      , new KeyValuePair<int, int>( 7 , 20 )	//.............通常				LogicalPixelSize : 10
      , new KeyValuePair<int, int>( 7 , 20 )	//.............通常				LogicalPixelSize : 11
	};
	/// <summary>
	/// Price board width for the normal and sale tags, indexed like PRICE_TEXT_POS by formatted
	/// length minus one. For example, a three-character price uses index 2 and width 200; entries 3
	/// and 7 hold 0.
	/// </summary>
	private readonly float[] PRICE_BOARD_WIDTH = new float[]{
		200.0f	//.............通常				LogicalPixelSize : 0
      , 200.0f	//.............通常				LogicalPixelSize : 1
      , 200.0f	//.............通常				LogicalPixelSize : 2
	  , 0.0f	//.............通常				LogicalPixelSize : 3 ※特別使い道が無いけど一応作っとく
	  , 200.0f	//.............イベント通貨メダル	LogicalPixelSize : 4
      , 200.0f	//.............イベント通貨メダル	LogicalPixelSize : 5
      , 220.0f	//.............イベント通貨メダル	LogicalPixelSize : 6
	  , 0.0f	//.............イベント通貨メダル	LogicalPixelSize : 7 ※特別使い道が無いけど一応作っとく
	  , 220.0f	//.............イベント通貨メダル	LogicalPixelSize : 8
      , 220.0f	//.............通常				LogicalPixelSize : 9
      , 220.0f	//.............通常				LogicalPixelSize : 10
	};

	/// <summary>
	/// Tag shown instead of the normal board while ShopItemDiscountController reports a discount:
	/// old price with its icon, an arrow, and the new price with its icon.
	/// </summary>
	[SerializeField] private SalePriceLableParam m_SalePrice;	/// 価格が変動している場合の表示用のプライス
	[System.Serializable]
	private class SalePriceLableParam {
		public exSpriteBorder   board;							/// ボードデータ
		public exSprite         iconBefore;						/// 安くなる前の値段の後ろに表示するアイコンデータ
		public TextMeshHelper   priceBefore;					/// 安くなる前の値段テキストデータ
		public TextMeshHelper   arrow;							/// 変動した時の矢印
		public exSprite         iconAfter;						/// 安くなった後の値段の後ろに表示するアイコンデータ
		public TextMeshHelper   priceAfter;						/// 安くなった後の値段テキストデータ
	}
	/// <summary>
	/// Three rows for the discount tag: row 0 positions the icon before the old price, row 1 the
	/// arrow, row 2 the icon before the new price. Rows 0 and 2 are indexed by the new price's
	/// formatted length minus one. Row 1 uses the old price (the item's BuyMoney) instead, so the
	/// arrow moves right as the old price gets longer.
	/// </summary>
	public Vector3[][] m_SalePricePosition = new Vector3[][]{
		new Vector3[]{														//.............安くなる前のアイコン
			new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 0
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 1
		  , new Vector3(-50.0f, 19.0f, -1.0f)							//.............通常				LogicalPixelSize : 2
		  , Vector3.zero												//.............通常				LogicalPixelSize : 3
		  , new Vector3(-63.0f, 19.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 4
		  , new Vector3(-76.0f, 19.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 5
		  , new Vector3(-93.0f, 19.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 6
		  , Vector3.zero												//.............イベント通貨メダル	LogicalPixelSize : 7
		  , new Vector3(-92.0f, 19.0f, -1.0f)							//.............通常				LogicalPixelSize : 8
		  , new Vector3(-95.0f, 19.0f, -1.0f)							//.............通常				LogicalPixelSize : 9
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 10
		}
	  , new Vector3[]{														//.............矢印
			new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 0
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 1
		  , new Vector3(90.0f, 14.0f, -1.0f)							//.............通常				LogicalPixelSize : 2
		  , Vector3.zero												//.............通常				LogicalPixelSize : 3
		  , new Vector3(110.0f, 14.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 4
		  , new Vector3(130.0f, 14.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 5
		  , new Vector3(150.0f, 14.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 6
		  , Vector3.zero												//.............イベント通貨メダル	LogicalPixelSize : 7
		  , new Vector3(180.0f, 14.0f, -1.0f)							//.............通常				LogicalPixelSize : 8
		  , new Vector3(200.0f, 14.0f, -1.0f)							//.............通常				LogicalPixelSize : 9
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 10
		}
	  , new Vector3[]{														//.............安くなった後のアイコン
			new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 0
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 1
		  , new Vector3(-45.0f, -15.0f, -1.0f)							//.............通常				LogicalPixelSize : 2
		  , Vector3.zero												//.............通常				LogicalPixelSize : 3
		  , new Vector3(-58.0f, -15.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 4
		  , new Vector3(-70.0f, -15.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 5
		  , new Vector3(-88.0f, -15.0f, -1.0f)							//.............イベント通貨メダル	LogicalPixelSize : 6
		  , Vector3.zero												//.............イベント通貨メダル	LogicalPixelSize : 7
		  , new Vector3(-87.0f, -15.0f, -1.0f)							//.............通常				LogicalPixelSize : 8
		  , new Vector3(-89.0f, -15.0f, -1.0f)							//.............通常				LogicalPixelSize : 9
		  , new Vector3(0.0f, 0.0f, -1.0f)								//.............通常				LogicalPixelSize : 10
		}
	};

	/// <summary>
	/// Layout for the item-pack tag, where one text holds both the summed material price and the
	/// pack price; the strike values are handed to ShopItemSetOption.SetPriceStrike.
	/// </summary>
	private class PackTrans {
		public float boardWidth;								/// ボードの幅
		public float iconPosX;									/// アイコンのX位置
		public float strikePosX;								/// 取り消し線のX位置
		public float strikeSizeY;								/// 取り消し線のYサイズ
		public float strikeRotZ;								/// 取り消し線のZ回転
		public PackTrans(float _bw, float _ipx, float _spx, float _ssy, float _srz) {
			boardWidth  = _bw;
			iconPosX    = _ipx;
			strikePosX  = _spx;
			strikeSizeY = _ssy;
			strikeRotZ  = _srz;
		}
	}
	/// <summary>
	/// One row per total digit count from 3 to 7, counted as the plain ToString lengths of the pack
	/// price and the material total added together; the row index is that count minus 3. For
	/// example, a pack price of 500 and a material total of 1200 give 3 + 4 = 7, so row 4 applies:
	/// width 270, icon x -110, strike x -35.8, height 1.25, rotation 253.7.
	/// </summary>
	private readonly PackTrans[] ItemPackTransTable = new PackTrans[]{
		new PackTrans(160.0f,  -54.0f, -11.1f, 0.7f,  243.0f)	//.............合計桁数 : 3
	  , new PackTrans(180.0f,  -65.5f, -24.2f, 0.7f,  243.0f)	//.............合計桁数 : 4
	  , new PackTrans(210.0f,  -80.8f, -24.2f, 0.85f, 243.0f)	//.............合計桁数 : 5
	  , new PackTrans(240.0f,  -90.0f, -38.0f, 1.0f,  243.0f)	//.............合計桁数 : 6
	  , new PackTrans(270.0f, -110.0f, -35.8f, 1.25f, 253.7f)	//.............合計桁数 : 7
	};

	/// <summary>
	/// Secondary currency icon. SetInformationView gives it the NyanCoin sprite when a two-currency
	/// purchase type includes CATCOIN, and hides it for a single currency.
	/// </summary>
	[SerializeField] private exSprite m_subPriceIcon;			/// サブ価格アイコン
	[SerializeField] private TextMeshHelper m_subPriceText;		/// サブ価格THM
	/// <summary>
	/// Per-view texts. The sold-out text also carries the SHOP_SEARCHFOR label for NYANKO, the
	/// ten-set text shows for items 231 and 232, and the four-set text shows for item 13 on the
	/// unlocked view.
	/// </summary>
	[SerializeField] private TextMeshHelper m_SoldOutText;		/// 売り切れテキス
	[SerializeField] private TextMeshHelper m_TenSetText;		/// 絵の具バケツ「10色セット」用テキス
	[SerializeField] private TextMeshHelper m_FourSetText;		/// マイバケツ「4色専用」用テキス
	/// <summary>
	/// One object per recognised option-flag combination. CatOptionIconCheck clears them all, then
	/// its else-if chain turns on at most one of them.
	/// </summary>
	[SerializeField] private GameObject m_CatOptionIcon;        /// 肉球オプションアイコン
	[SerializeField] private GameObject m_SoundOptionIcon;      /// 音符オプションアイコン
	[SerializeField] private GameObject m_TileOptionIcon;       /// タイルオプションアイコン
	[SerializeField] private GameObject m_CatSoundOptionIcon;   /// 肉球＋音符オプションアイコン
	[SerializeField] private GameObject m_CatTileOptionIcon;    /// 肉球＋タイルオプションアイコン
	[SerializeField] private GameObject m_MoveOptionIcon;       /// 移動オプションアイコン
	[SerializeField] private GameObject m_CDPOptionIcon;        /// カスタムパーツオプションアイコン
	[SerializeField] private GameObject m_SoundAndMoveOptionIcon;/// 音符＋移動オプションアイコン
	/// <summary>
	/// Shown only for the exact Cat | FacMainDeco combination. Its icon sprite loads with the
	/// renderer off, and Update enables the renderer once both load and blit have completed.
	/// </summary>
	[SerializeField] private GameObject m_FacilityDecoOption;	/// 施設デコ用オプションアイコン
	[SerializeField] private exSprite   m_FacilityDecoOptionIcon;/// 施設デコ用オプションアイコン用アイコン
	[System.Serializable]
	public class OptionIcon {
		public GameObject premium;								/// プレミアムアイコン
		public GameObject facilityMain;							/// 施設デコ専用が付いている家具用アイコン
		public GameObject facilitySub;							/// 施設デコ専用が付いていない家具用アイコン
		public GameObject cdp;									/// カスタムパーツ
	}
	/// <summary>
	/// Markers set independently after the combination chain: premium while
	/// ShopIconHelper.HasNotItem holds, cdp while the custom-parts count is zero, and facilityMain
	/// or facilitySub by shop type.
	/// </summary>
	[SerializeField] private OptionIcon m_OptionIcon = new OptionIcon();

	[SerializeField] private GameObject m_LockedIcon;									/// さわれない時のアイコン
	[SerializeField] private exSprite m_NextUnlockLevelIcon;							/// 次の解禁レベル
	[SerializeField] private exSprite m_NextUnlockFishingLevelIcon;						/// 次の解禁レベル(釣り竿)
	/// <summary>
	/// Used for the fishing unlock icon. When both unlock levels are positive, the icon moves 150
	/// units to the right of this position.
	/// </summary>
	private readonly Vector3 m_NextUnlockLevelIconDefaultPosition = new Vector3(-73.91907f, -58.66333f, -2.0f);
	/// <summary>
	/// Shadow under the item. SetItemIconPositionAndShadow moves it per shop type and item, and
	/// hides it for DECORATION, SEASON and NONSEASON items.
	/// </summary>
	[SerializeField] private GameObject m_Shadow;										/// 商品の影部分の棚
	[SerializeField] private UnityEngine.Object m_setOptionPrefab;                      /// セットオプションプレハブ.
	/// <summary>
	/// Instance of m_setOptionPrefab under the unlocked root. An unsold item pack creates it on
	/// first use, a sold-out pack hides it, and an ITEMPACK_COIN or any other non-pack type
	/// destroys it.
	/// </summary>
	private GameObject m_setOption;														/// セットオプション.
	/// <summary>
	/// Facility-deco frames. HideAllItem turns all three off, and FacilityDecoApply turns on the
	/// main frame for PRODUCT_MAIN or one of the sub frames for PRODUCT_SUB.
	/// </summary>
	[SerializeField] private exSprite         m_FacilityDecoMainBorder;					/// [施設デコ用枠線]を合わせる用
	[SerializeField] private exSpriteBorder   m_FacilityDecoSubBorder;					/// [施設デコ用枠線]を合わせる用
	[SerializeField] private exSpriteBorder   m_FacilityDecoSubArrowBorder;				/// [施設デコ用枠線]を合わせる用

	/// <summary>
	/// shortTime shows while a short-building event has time left; salePrice shows while a discount
	/// is active. Both appear only for the SHOP_UNLOCKED display type.
	/// </summary>
	[SerializeField] private BuildingOption m_BuildingOption;
	[Serializable]
	private class BuildingOption{
		public GameObject shortTime;	/// 期間短縮建物中
		public GameObject salePrice;	/// 値下げ中
	}

	/// <summary>
	/// Picks the view SetItem builds. CheckDisplayType can rewrite SOLD_OUT to SHOP_LOCKED, and
	/// SoldOut() writes SOLD_OUT into the stored record.
	/// </summary>
	public enum DisplayType {
		NONE = -1,
		SHOP_LOCKED = 0,		/// 手前の方にある　ロックされた商品
		SHOP_UNLOCKED = 1,		/// 手前の方にある　ロックされていない商品
		SOLD_OUT = 2,			/// 売り切れ（販売済み）商品
		SHOP_IN_BOX = 3,		/// 段ボールの中にある商品
	}
	/// <summary>
	/// Caller-owned record kept by reference, so the display-type rewrites in CheckDisplayType and
	/// SoldOut are seen by anyone holding the same object. An m_itemId of -1 keeps the loader
	/// waiting in INIT_WAIT.
	/// </summary>
	public class Data {
		public int m_itemId;
		public ShopPurchaseType m_purchaseType;
		public DisplayType m_displayType;
		public int m_price;
		public int m_catCoinPrice;
		public int m_unlockLevel;
		public int m_unlockFishingLevel;
		public bool m_isSoldOut;
	}

	/// <summary>
	/// Loading progress walked by Update. m_State starts at WAIT, the enum's zero value, so nothing
	/// loads until Init moves it to INIT_WAIT; READY ends the work.
	/// </summary>
	public enum STATE {
		WAIT,				/// 待機
		INIT_WAIT,			/// 初期化待機
		LOADING,			/// 読み込み中待機
		VISIBLE,			/// 表示
		READY,				/// 描画される様になった
		NUM,
	};
	/// <summary>
	/// Bit flags built in CatOptionIconCheck. Each icon is matched against one exact value, not a
	/// subset: Cat | Sound (0x03) selects the combined icon, while Cat | Sound | Tile (0x07)
	/// matches no icon branch.
	/// </summary>
	public enum OptionType
	{
		None         = 0x00,	//.........................
		Cat          = 0x01,	//.........................
		Sound        = 0x02,	//.........................
		Tile         = 0x04,	//.........................
		FacMainDeco  = 0x08,	//.........................
		FacSubDeco   = 0x10,	//.........................
		Move         = 0x20,	//.........................
		CDP          = 0x40,	//.........................
	}
	private Data m_itemData;
	/// <summary>
	/// Item parameter table from GameController. CatOptionIconCheck indexes it directly with the
	/// int value of the ItemList item; the other methods go through GameController.GetItemParam.
	/// </summary>
	private ItemListParam.InnerClass[] m_ItemListParam { get { return GameController.sInstance.m_ItemList.Param; } }
	private ItemList m_item;
	private Action<int> m_callBack;
	private STATE m_State;
	/// <summary>
	/// Set by SetItem. It keeps the new icon on even when the player's new-item list lacks the
	/// item, and it decides the icon's z in NewCheck.
	/// </summary>
	private bool m_isNew = false;
	/// <summary>
	/// Both values are set by Show and read only by FacilityDecoApply, so they take effect the next
	/// time a view is built.
	/// </summary>
	private bool m_BelongingsFlag;
	private int  m_Index;

	public int ItemId { get { return m_itemData.m_itemId; } }

	/// <summary>
	/// Tap collider of the icon the current view uses. It is null on the locked view, and the
	/// sold-out view enables it only for PRODUCT_MAIN items.
	/// </summary>
	private BoxCollider m_itemCollider;
	public BoxCollider      ItemCollider  { get { return m_itemCollider; } }
	/// <summary>
	/// New-icon z values: -5 when the caller flagged the item new, -3 when only the player's
	/// new-item list marks it.
	/// </summary>
	private readonly float NEW_ICON_LIMIT_Z   = -5;
	private readonly float NEW_ICON_DEFAULT_Z = -3;

#region Update
	/// <summary>
	/// Advances the loading state machine once per frame. It then separately polls the
	/// facility-deco icon, whose renderer CatOptionIconCheck left disabled.
	/// </summary>
	void Update(){
		switch (m_State) {
		case STATE.WAIT:
			break;
		case STATE.INIT_WAIT:
			// An item id of -1 holds the slot in INIT_WAIT without requesting anything.
			if (m_itemData.m_itemId != -1){
				// SpriteLoad only requests the sprites at IMMEDIATE priority; the state moves on
				// at once, and completion is checked in later frames.
				SpriteLoad();
				m_State = STATE.LOADING;
			}
			break;
		case STATE.LOADING:
			StateLoading();
			break;
		case STATE.VISIBLE:
			StateVisible();
			break;
		case STATE.READY:
			break;
		}
		//................................................................ 描画が遅れるスプライトのケア
		if (m_FacilityDecoOption != null && m_FacilityDecoOption.activeInHierarchy){
			// Loading and blit must both be finished before the renderer is enabled. The check
			// repeats every frame while the option object is active, even after it succeeds.
			if (m_FacilityDecoOptionIcon.IsLoadComplete()){
				if (DynamicSpriteManager.NotifyBlitComplete(m_FacilityDecoOptionIcon)){
					((exSprite)m_FacilityDecoOptionIcon).GetComponent<Renderer>().enabled = true;
				}
			}
		}
	}
#endregion

#region 外部から呼び出すやつら

#region アイテム設定
	///<summary>
	///ショップアイテムに商品情報を設定.
	///</summary>
	/// <param name="itemData">アイテムデータ.</param>
	/// <param name="callBack">コールバック.</param>
	public void SetItem(Data itemData, bool isNewItem, Action<int> callBack ){
		// These fields are stored first because CheckDisplayType and every view method read them.
		m_itemData = itemData;
		m_callBack = callBack;
		m_isNew = isNewItem;

		// May rewrite the display type before the switch below reads it.
		CheckDisplayType();

		// Clears both roots, the cached special icons and the deco frames, so a reused slot starts
		// blank before one view is built.
		HideAllItem();
		switch (m_itemData.m_displayType){
		case DisplayType.SHOP_LOCKED:
			// Locked item ( item data exists but not unlocked yet )
			if (m_itemData.m_itemId == 39){
				SetExtendShopItemView();
			} else if (m_itemData.m_itemId == 2371) {
				SetExtendCruiseShipItemView();
			} else {
				SetLockedItemView();
			}
			break;
		case DisplayType.SHOP_UNLOCKED:
			// Unlocked item ( item data exists and on sale )
			if (m_itemData.m_itemId == 39){
				SetExtendShopItemView();
			} else if (m_itemData.m_itemId == 2371) {
				SetExtendCruiseShipItemView();
			} else {
				SetUnlockedItemView();
			}
			break;
		case DisplayType.SOLD_OUT:
			// Sold Out item ( item data exists but not on sale )
			if (m_itemData.m_itemId == 39){
				SetExtendShopItemView();
			} else if (m_itemData.m_itemId == 2371) {
				SetExtendCruiseShipItemView();
			} else {
				SetSoldOutItemView();
			}
			break;
		// The in-box case has no special-id routing, so 39 and 2371 get the standard in-box view
		// here.
		case DisplayType.SHOP_IN_BOX:
			// Item in cardboard box
			SetInBoxItemView();
			break;
		}
		
		// Activated after the view is built. InitSprite then sets loadAsync and turns off
		// dynamicAtlasAutoLoad on each icon group, leaving the actual request to SpriteLoad in
		// Update.
		gameObject.SetActive(true);
		InitSprite();
	}
#endregion

#region 削除
	/// <summary>
	/// アイテム削除
	/// </summary>
	public void Destroy() {
		// Clears the record, then destroys the whole slot object.
		m_itemData = null;
		GameObject.DestroyObject(gameObject);
	}
#endregion

#region 表示
	/// <summary>
	/// Activates the slot and records its context. The flag and index only matter to
	/// FacilityDecoApply, which runs inside the view methods, so they apply on the next SetItem or
	/// SoldOut.
	/// </summary>
	public void Show(ShopShelfController controller, int index) {
		gameObject.SetActive(true);
		
		m_BelongingsFlag = false;
		if (controller != null) {
			// Matched by the controller's GameObject name; any other name, or a null controller,
			// leaves the flag false.
			if (controller.name.Equals("DetailShelfController")) {
				m_BelongingsFlag = true;
			}
		}

		m_Index          = index;
	}
#endregion

#region 非表示
	/// <summary>
	/// Init cancels loads and hides renderers before the object is deactivated. The state is left
	/// at INIT_WAIT, but Update does not run on an inactive object, so loading resumes only once
	/// the slot is active again.
	/// </summary>
	public void Hide() {
		Init();
		gameObject.SetActive(false);
	}
#endregion

#region ボタンクリック時に呼ばれる
	public void ButtonReleased(ButtonManager iButton) {
		// 商品詳細画面を開く処理を呼び出す
		if (m_callBack != null) {
			// The callback receives the item id. A null callback is skipped, but the tutorial
			// notification below still runs.
			m_callBack(m_itemData.m_itemId);
		}

		//猫基地チュートリアル用ショップボタンタップ監視
		ItemList itemIndex = (ItemList)(m_itemData.m_itemId);
		TutorialController.OnShopButtonReleased(iButton.name, itemIndex.ToString(), false);
	}
#endregion

#endregion

#region 状態別処理

#region 全アイテム非表示
	/// <summary>
	/// Only the roots, the cached special icons and the deco frames are turned off here; option
	/// icons, price parts and texts are set by each view method.
	/// </summary>
	void HideAllItem() {
		m_lockedObject.SetActive(false);
		m_unlockedObject.SetActive(false);
		
		if (m_CachedExtendShopIcon  != null) { m_CachedExtendShopIcon.gameObject.SetActive (false); }
		if (m_CachedExtendCruiseShipIcon  != null) { m_CachedExtendCruiseShipIcon.gameObject.SetActive (false); }

		// [施設デコ用枠線を無効化する
		if (m_FacilityDecoMainBorder != null) { m_FacilityDecoMainBorder.gameObject.SetActive(false); }
		if (m_FacilityDecoSubBorder  != null) { m_FacilityDecoSubBorder.gameObject.SetActive(false); }
		if (m_FacilityDecoSubArrowBorder  != null) { m_FacilityDecoSubArrowBorder.gameObject.SetActive(false); }
	}
#endregion

#region ロックアイテムの表示
	void SetLockedItemView() {
		// Builds the locked look: the item sprite scaled to a fixed frame, no collider, and the
		// unlock level labels.
		m_lockedObject.SetActive(true);

		// The sprite waits for SpriteLoad in the state machine. Init below cancels any earlier
		// load, hides the renderers and sets INIT_WAIT before the new sprite is assigned.
		m_lockedItemIcon.loadAsync = true;
		m_lockedItemIcon.dynamicAtlasAutoLoad = false;

		Init();
		
		ItemList name = (ItemList)(m_itemData.m_itemId);
		SpriteUtility.SetItemSprite3(m_lockedItemIcon, name, ItemMaterialType.Default);
		GameController.ColorVariationDeco((ItemList)ItemId, m_lockedItemIcon);

		//------------------
		// アイコンのスケール調整
		//------------------
		float icon_flame_size = 0f;
		float scale = 0f;
		// Scales the longer side of the sprite to 120 units. A 240 by 180 sprite takes its width
		// and gets scale 0.5 on both axes; a 100 by 150 sprite takes its height and gets 0.8.
		if(m_lockedItemIcon.width - m_lockedItemIcon.height < 0)
		{
			icon_flame_size = m_lockedItemIcon.height;	// 縦が長いので縦優先
		}
		else
		{
			icon_flame_size = m_lockedItemIcon.width;		// 横が長いので横優先
		}
		// 0割りは演算できないので1にしておく
		if(icon_flame_size == 0) {
			icon_flame_size = 1;
		}
		scale = 120.0f / icon_flame_size;
		m_lockedItemIcon.scale = new Vector2(scale, scale);
		//------------------
		// アイコンの位置調整
		//------------------
		switch(name) {
		// MISSIONBOARD is raised 16 units. Every other item gets a zero offset, which clears any
		// offset left on a reused slot.
		case ItemList.MISSIONBOARD :
			m_lockedItemIcon.offset = new Vector2(0f, 16f);
			break;
		default :
			m_lockedItemIcon.offset = Vector2.zero;
			break;
		}

		// The locked view keeps no tap collider.
		m_itemCollider = null;

		// アンロックレベルを表示
		int unlockLevel       = m_itemData.m_unlockLevel;
		int unlockFishingLevel= m_itemData.m_unlockFishingLevel;
		// Both labels are found by the child name NextUnlockLevelText. They always receive their
		// number, even when the icon is hidden below because the level is 0 or less.
		TextMeshHelper unlockLevelText        = m_NextUnlockLevelIcon.transform.FindChild("NextUnlockLevelText").gameObject.GetComponent<TextMeshHelper>();
		TextMeshHelper unlockFishingLevelText = m_NextUnlockFishingLevelIcon.transform.FindChild("NextUnlockLevelText").gameObject.GetComponent<TextMeshHelper>();
		unlockLevelText.SetText(unlockLevel.ToString());
		unlockFishingLevelText.SetText(unlockFishingLevel.ToString());
		if (m_itemData.m_unlockLevel > 0) {
			m_NextUnlockLevelIcon.gameObject.SetActive(true);
		}
		else {
			m_NextUnlockLevelIcon.gameObject.SetActive(false);
		}
		if (m_itemData.m_unlockFishingLevel > 0) {
			m_NextUnlockFishingLevelIcon.gameObject.SetActive(true);
		}
		else {
			m_NextUnlockFishingLevelIcon.gameObject.SetActive(false);
		}
		
		// アンロック必要レベル
		Vector3 position=new Vector3();
		// Only the fishing icon is moved. With both levels positive its x shifts by 150, so the
		// default -73.92 becomes 76.08.
		if(m_itemData.m_unlockLevel > 0 && m_itemData.m_unlockFishingLevel > 0) {
			position=m_NextUnlockLevelIconDefaultPosition+Vector3.right*150;
		}
		else {
			position=m_NextUnlockLevelIconDefaultPosition;
		}
		m_NextUnlockFishingLevelIcon.gameObject.transform.localPosition = position;


	}
#endregion
	
#region 商品表示
	/// <summary>
	/// Builds the on-sale look: price or discount tag, option markers, main icon, its position and
	/// shadow, deco frames, set texts, and finally the price tag and new icon.
	/// </summary>
	void SetUnlockedItemView() {
		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(false);
		
		// While a discount is active only the sale board is shown; otherwise the normal board and
		// its icon and price text are turned on explicitly.
		if(ShopItemDiscountController.I.IsDiscountEnable((ItemList)ItemId)) {
			m_NormalPrice .board.gameObject.SetActive(false);
			m_SalePrice   .board.gameObject.SetActive(true);
		}else{
			m_NormalPrice .board.gameObject.SetActive(true);
			m_NormalPrice .icon .gameObject.SetActive(true);
			m_NormalPrice .price.gameObject.SetActive(true);
			m_SalePrice   .board.gameObject.SetActive(false);
		}

		m_SoldOutText.gameObject.SetActive(false);
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);

		// CatOptionIconCheck clears all markers before choosing. Passing SHOP_UNLOCKED is what
		// allows the short-building and sale markers.
		CatOptionIconCheck((ItemList)ItemId, DisplayType.SHOP_UNLOCKED);

		if (m_CachedExtendShopIcon  != null) { m_CachedExtendShopIcon.gameObject.SetActive (false); }
		if (m_CachedExtendCruiseShipIcon  != null) { m_CachedExtendCruiseShipIcon.gameObject.SetActive (false); }
		foreach(exSprite icon in m_ItemIconOptions) {
			icon.gameObject.SetActive(true);
		}

		// アイコンをセット
		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;

		// Init cancels earlier loads, deactivates every option sprite, hides the renderers and
		// sets INIT_WAIT, so Update reloads the sprites after this method returns.
		Init();
		ItemList name = (ItemList)(m_itemData.m_itemId);

		// The MIKOSHI setting is in place when SetItemSprite3 runs. useTextureOffset is then set
		// back to true before the scale and offset helpers.
		if (name == ItemList.MIKOSHI)
		{
			m_unlockedItemIcon.useTextureOffset = false;
		}
		else
		{
			m_unlockedItemIcon.useTextureOffset = true;
		}
		SpriteUtility.SetItemSprite3(m_unlockedItemIcon, name, ItemMaterialType.Default);

		// Used without a null check, so the unlocked icon must carry a BoxCollider. The collision
		// helper, when present, resizes the collider with the sprite.
		m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
		m_itemCollider.enabled = true;
		var itemHelper = m_unlockedItemIcon.GetComponent<exCollisionHelper>();
		if (itemHelper != null) {
			itemHelper.autoResizeCollision = true;
		}

		// White board and icon undo any sold-out tint left on a reused slot.
		m_NormalPrice.board.color  = Color.white;
		m_unlockedItemIcon.color   = Color.white;

		GameController.ColorVariationDeco((ItemList)ItemId, m_unlockedItemIcon);
		
		m_unlockedItemIcon.useTextureOffset = true;
		m_unlockedItemIcon.scale = ShopIconHelper.GetItemIconScale(name, m_unlockedItemIcon);
		m_unlockedItemIcon.offset = ShopIconHelper.GetItemIconOffset(name);
		
		SetItemIconPositionAndShadow(name, m_unlockedItemIcon.gameObject);

		FacilityDecoApply(name);

		// バケツアイテムの場合は「4色専用」or「10色セット」表示をしておく
		if(m_itemData.m_itemId == 13) {
			if(!ForceDispositionManager.IsEnded){
				m_FourSetText.gameObject.SetActive(true);
				m_FourSetText.SetText("4" + GameString.GetString("SHOP_THE_NUMBER"));
			}
		}
		// 10色セットバケツの「10色セット」表示
		if(m_itemData.m_itemId == 231 || m_itemData.m_itemId == 232) {
			m_TenSetText.gameObject.SetActive(true);
		}

		// アイコンオプションチェック
		ShopIconHelper.ItemIconOptionCheck(m_ItemIconOptions, m_unlockedItemIcon, name, this);

		//おさいふフラーの値段取得やで
		ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)m_itemData.m_itemId);
		// CDP_MAIN items show the total from CustomDecoPartsUtil for their object name, with 0
		// passed as the cat-coin price.
		if (itemParam.ShopType == ShopType.CDP_MAIN) {
			SetInformationView(CustomDecoPartsUtil.GetTotalPrice(itemParam.ObjectName), 0);
		}
		else {
			SetInformationView(m_itemData.m_price, m_itemData.m_catCoinPrice);
		}

			// 新商品確認
			NewCheck();
		}
#endregion

#region 売り切れ
	///<summary>
	///売り切れ中に変更.
	///</summary>
	public void SoldOut() {
		// Rewrites the stored record's type so SetInformationView and later reads see SOLD_OUT.
		// Unlike SetItem, it does not reroute items 39 and 2371 to their dedicated views.
		HideAllItem();
		m_itemData.m_displayType = DisplayType.SOLD_OUT;
		
		SetSoldOutItemView();
	}
#endregion
#region 商品(売り切れ状態)表示
	void SetSoldOutItemView() {
		ItemList name = (ItemList)(m_itemData.m_itemId);
		
		m_unlockedObject.SetActive( true );
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(false);
		// The board stays visible while its icon and price text are hidden, leaving only the
		// sold-out text on it.
		m_NormalPrice .board.gameObject.SetActive(true);
		m_NormalPrice .icon .gameObject.SetActive(false);
		m_NormalPrice .price.gameObject.SetActive(false);
		m_SalePrice   .board.gameObject.SetActive(false);
		m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
		m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
		
		m_SoldOutText.gameObject.SetActive(true);
		
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);
		
		CatOptionIconAllOFF();
		CatOptionIconCheck(name, DisplayType.SOLD_OUT);

		if (m_CachedExtendShopIcon  != null) { m_CachedExtendShopIcon.gameObject.SetActive (false); }
		if (m_CachedExtendCruiseShipIcon  != null) { m_CachedExtendCruiseShipIcon.gameObject.SetActive (false); }
		// Option sprites have their loads cancelled and renderers disabled; Init below also
		// deactivates them.
		for(int i=0; i<m_ItemIconOptions.Length; ++i) {
			m_ItemIconOptions[i].CancelLoad();
			m_ItemIconOptions[i].GetComponent<Renderer>().enabled = false;
		}

		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;

		Init();
		SpriteUtility.SetItemSprite3(m_unlockedItemIcon, name, ItemMaterialType.Default);
		
		m_unlockedItemIcon.useTextureOffset = true;
		m_unlockedItemIcon.scale = ShopIconHelper.GetItemIconScale(name, m_unlockedItemIcon);
		m_unlockedItemIcon.offset = ShopIconHelper.GetItemIconOffset(name);
		
		SetItemIconPositionAndShadow(name, m_unlockedItemIcon.gameObject);

		FacilityDecoApply(name);
		
		// Applied after SetItemSprite3 and the position helpers, so the grey tint is the final
		// colour unless the PRODUCT_MAIN case below resets the icon.
		m_NormalPrice.board.color  = m_SoldOutPriceTagColor;
		m_unlockedItemIcon.color   = m_SoldOutColor;
		m_SoldOutText.Color = m_SoldOutTextColor;
		
		// NYANKO gets a wider board (220) and the SHOP_SEARCHFOR label; all other items use 200
		// and SHOP_SOLDOUT.
		if(name == ItemList.NYANKO) {
			m_NormalPrice.board.width = 220.0f;
			m_SoldOutText.SetTextByKeyString("SHOP_SEARCHFOR", true);
		}else{
			m_NormalPrice.board.width = 200.0f;
			m_SoldOutText.SetTextByKeyString("SHOP_SOLDOUT", true);
		}
		// The collider is disabled first. For PRODUCT_MAIN items the icon returns to white and the
		// collider is enabled again, so those stay tappable; every other type, and items without
		// parameters, stay untappable.
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(name);
		if (itemParam != null) {
			m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
			if(m_itemCollider != null)
			{
				m_itemCollider.enabled = false;
			}

			switch (itemParam.ShopType) {
			case ShopType.PRODUCT_MAIN:		m_unlockedItemIcon.color = Color.white;
											if(m_itemCollider != null)
											{
												m_itemCollider.enabled = true;
											}
											break;
			default:									//...........その他
									 break;
			}
		}else{
			m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
			if(m_itemCollider != null)
			{
				m_itemCollider.enabled = false;
			}
		}

		// 新商品情報をクリアしとく
		PlayerController.RemoveNewShopItemList(name);
		
		// 新商品確認
		NewCheck();
	}
#endregion
#region 段ボールの商品表示
	/// <summary>
	/// Follows the same steps as the unlocked view, but with the hold icon on, no discount tag, and
	/// a tag that shows a count instead of a price.
	/// </summary>
	void SetInBoxItemView() {
		m_unlockedObject.SetActive( true );
		m_unlockedItemIcon.gameObject.SetActive(true);
		m_HoldIcon.SetActive(true);
		m_NormalPrice .board.gameObject.SetActive(true);
		m_NormalPrice .icon .gameObject.SetActive(true);
		m_NormalPrice .price.gameObject.SetActive(true);
		m_SalePrice   .board.gameObject.SetActive(false);
		m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
		m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
		
		m_SoldOutText.gameObject.SetActive(false);
		
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);
		
		CatOptionIconAllOFF();
		CatOptionIconCheck((ItemList)ItemId, DisplayType.SHOP_IN_BOX);

		if (m_CachedExtendShopIcon  != null) { m_CachedExtendShopIcon.gameObject.SetActive (false); }
		if (m_CachedExtendCruiseShipIcon  != null) { m_CachedExtendCruiseShipIcon.gameObject.SetActive (false); }
		foreach(exSprite icon in m_ItemIconOptions) {
			icon.gameObject.SetActive(true);
		}
		
		// アイコンをセット
		m_unlockedItemIcon.loadAsync = true;
		m_unlockedItemIcon.dynamicAtlasAutoLoad = false;

		Init();
		ItemList name = (ItemList)(m_itemData.m_itemId);
		SpriteUtility.SetItemSprite3(m_unlockedItemIcon, name, ItemMaterialType.Default);

		if (name == ItemList.MIKOSHI)
		{
			m_unlockedItemIcon.useTextureOffset = false;
		}
		else
		{
			m_unlockedItemIcon.useTextureOffset = true;
		}

		// Used without a null check, so the icon must carry a BoxCollider here as well.
		m_itemCollider = m_unlockedItemIcon.GetComponent<BoxCollider>();
		m_itemCollider.enabled = true;
		var itemHelper = m_unlockedItemIcon.GetComponent<exCollisionHelper>();
		if (itemHelper != null) {
			itemHelper.autoResizeCollision = true;
		}
		
		m_NormalPrice.board.color  = Color.white;
		m_unlockedItemIcon.color   = Color.white;
		
		GameController.ColorVariationDeco((ItemList)ItemId, m_unlockedItemIcon);
		
		m_unlockedItemIcon.useTextureOffset = true;
		m_unlockedItemIcon.scale    = ShopIconHelper.GetItemIconScale(name, m_unlockedItemIcon);
		m_unlockedItemIcon.offset   = ShopIconHelper.GetItemIconOffset(name);
		
		SetItemIconPositionAndShadow(name, m_unlockedItemIcon.gameObject);

		FacilityDecoApply(name);
		
		// アイコンオプションチェック
		ShopIconHelper.ItemIconOptionCheck(m_ItemIconOptions, m_unlockedItemIcon, name, this);
		
		//おさいふフラーの値段取得やで
		ItemListParam.InnerClass itemPara = GameController.GetItemParam(name);
		// The count is passed as the money amount with 0 cat coin. Because the type is
		// SHOP_IN_BOX, SetInformationView prints that count with the hold icon and the hold board
		// colour.
		if (itemPara.ShopType == ShopType.CDP_MAIN) {
			SetInformationView(CustomDecoPartsUtil.GetShopItemCount(name), 0);
		} else {
			SetInformationView(PlayerController.GetCountInBox(name), 0);
		}
		
		// 新商品確認
		NewCheck();
	}
#endregion
#region 住宅土地利用アイコン専用設定
	/// <summary>
	/// View for item 39. Its look depends on the shop level rather than on the record's display
	/// type.
	/// </summary>
	private void SetExtendShopItemView() {
		// The icon is created only once, parented to this slot at z -1 with unit scale, then
		// reused on later calls.
		if (m_ExtendShopIcon == null) {
			var obj = (GameObject)Instantiate(m_ExtendShopIconPrefab.gameObject);
			obj.transform.parent        = this.transform;
			obj.transform.localPosition = new Vector3( 0f ,  0f , -1f);
			obj.transform.localScale    = new Vector3( 1f ,  1f ,  1f);
			m_CachedExtendShopIcon      = obj.GetComponent<ExtendShopIconManager>();
			m_ExtendShopIcon            = obj.GetComponent<exSprite>();

			ButtonManager btn           = obj.GetComponent<ButtonManager>();
			// The instance's button reports to this slot's GameObject.
			btn.CallBackClass           = this.gameObject;
		}
		m_CachedExtendShopIcon.gameObject.SetActive(true);

		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(false);
		m_HoldIcon.SetActive(false);
		m_NormalPrice .board.gameObject.SetActive( true );
		m_SalePrice   .board.gameObject.SetActive( false );
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);

		CatOptionIconAllOFF();
		m_CachedExtendShopIcon.UISet();

		int current = ShopLevelController.GetShopLevel();
		// At shop level 4 or above the tag shows the sold-out look with the collider off. Below
		// that it shows the record's price and cat-coin price with the collider on.
		if (4 <= current) {
			m_NormalPrice .icon .gameObject.SetActive(false);
			m_NormalPrice .price.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
			m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
			m_SoldOutText .gameObject.SetActive(true);

			m_ExtendShopIcon.color          = m_SoldOutColor;
			m_NormalPrice   .board.color    = m_SoldOutPriceTagColor;
			m_SoldOutText   .Color          = m_SoldOutTextColor;

			m_itemCollider                  = m_CachedExtendShopIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled          = false;
			m_NormalPrice  .board.width     = 200.0f;
			m_SoldOutText  .SetTextByKeyString("SHOP_SOLDOUT", true);
		} else {
			m_NormalPrice .icon .gameObject.SetActive(true);
			m_NormalPrice .price.gameObject.SetActive(true);
			m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
			m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
			m_SoldOutText .gameObject.SetActive(false);

			m_ExtendShopIcon.color          = Color.white;
			m_NormalPrice   .board.color    = Color.white;

			m_itemCollider                  = m_CachedExtendShopIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled          = true;
			//おさいふフラーの値段取得やで
			SetInformationView(m_itemData.m_price, m_itemData.m_catCoinPrice);
		}
	}
#endregion

#region 船アップグレードアイコン専用設定
	/// <summary>
	/// View for item 2371, built like the item-39 view but driven by the ship kind returned for
	/// index 0.
	/// </summary>
	private void SetExtendCruiseShipItemView() {

		// Created once and reused, with the same parenting as the extend-shop icon.
		if (m_ExtendCruiseShipIcon == null) {
			var obj = (GameObject)Instantiate(m_ExtendCruiseShipIconPrefab.gameObject);
			obj.transform.parent        = this.transform;
			obj.transform.localPosition = new Vector3( 0f ,  0f , -1f);
			obj.transform.localScale    = new Vector3( 1f ,  1f ,  1f);
			m_CachedExtendCruiseShipIcon      = obj.GetComponent<ExtendCruiseShipIconManager>();
			m_ExtendCruiseShipIcon            = obj.GetComponent<exSprite>();

			ButtonManager btn           = obj.GetComponent<ButtonManager>();
			btn.CallBackClass           = this.gameObject;
		}
		m_CachedExtendCruiseShipIcon.gameObject.SetActive(true);

		m_unlockedObject.SetActive(true);
		m_unlockedItemIcon.gameObject.SetActive(false);
		m_HoldIcon.SetActive(false);
		m_NormalPrice .board.gameObject.SetActive( true );
		m_SalePrice   .board.gameObject.SetActive( false );
		m_TenSetText.gameObject.SetActive(false);
		m_FourSetText.gameObject.SetActive(false);

		CatOptionIconAllOFF();
		m_CachedExtendCruiseShipIcon.UISet();

		CruiseShipInfo.KIND currentShip = MapController.GetCruiseShipLevel(0);
		// A ship kind whose int value is 2 or more gets the sold-out look.
		if (2 <= (int)currentShip) {
			m_NormalPrice .icon .gameObject.SetActive(false);
			m_NormalPrice .price.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
			m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
			m_SoldOutText .gameObject.SetActive(true);

			m_ExtendCruiseShipIcon.color          = m_SoldOutColor;
			m_NormalPrice   .board.color    = m_SoldOutPriceTagColor;
			m_SoldOutText   .Color          = m_SoldOutTextColor;

			m_itemCollider                  = m_CachedExtendCruiseShipIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled          = false;
			m_NormalPrice  .board.width     = 200.0f;
			m_SoldOutText  .SetTextByKeyString("SHOP_SOLDOUT", true);
		} else {
			m_NormalPrice .icon .gameObject.SetActive(true);
			m_NormalPrice .price.gameObject.SetActive(true);
			m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
			m_subPriceText.gameObject.SetActive(false);	// サブ価格用テキスト
			m_SoldOutText .gameObject.SetActive(false);

			m_ExtendCruiseShipIcon.color          = Color.white;
			m_NormalPrice   .board.color    = Color.white;

			m_itemCollider                  = m_CachedExtendCruiseShipIcon.gameObject.GetComponent<BoxCollider>();
			m_itemCollider.enabled          = true;
			//おさいふフラーの値段取得やで
			if (0 < m_itemData.m_price) {
				SetInformationView(m_itemData.m_price, m_itemData.m_catCoinPrice);
			} else {
				SetInformationView(m_itemData.m_catCoinPrice, 0);
			}
		}
	}
#endregion
	
#endregion

#region UpdateInfomationView
	/// <summary>
	/// 値段表示だけ更新する
	/// </summary>
	public void UpdateInfomationView() {
		// Redraws only the price tag from the record's price and cat-coin price, not from the CDP
		// total or the in-box count that those views pass.
		SetInformationView(m_itemData.m_price, m_itemData.m_catCoinPrice);
	}
#endregion
#region SetInformationView
	/// <summary>
	/// 値段表示
	/// </summary>
	/// <param name="money">お金.</param>
	/// <param name="catCoin">猫金.</param>
	void SetInformationView(int money, int catCoin) {
		//おさいふフラーの値段取得やで
		int		iPrice			= 0;
		// The sub price stays 0 unless assigned; together with the layout index, it drives the
		// sizing branches at the end of this method.
		int		iSubPrice		= 0;
		int		iLogicalPixelSize = 0;
		//......................................................................
		//親玉設定
		if(0 < money) {
			iPrice				= money;
			iLogicalPixelSize	= Util.Number2StringComma(money).Length;
		}else if(0 < catCoin) {
			iPrice				= catCoin;
			iLogicalPixelSize	= Util.Number2StringComma(catCoin).Length;
		}
		m_NormalPrice.icon.enabled = true;
		// Resets the price colour, since a sold-out item pack in an earlier call leaves the
		// sold-out text colour on it.
		m_NormalPrice.price.Color = new Color(0.28235295f,0.043137256f,0.043137256f);
		//......................................................................
		//アイコンスケール変更
		if ((DisplayType)m_itemData.m_displayType == DisplayType.SHOP_IN_BOX) {
			m_NormalPrice.icon.scale = m_HoldScale;
			m_NormalPrice.icon.SetSprite(m_NormalPrice.icon.atlas, m_NormalPrice.icon.atlas.GetIndexByName("shop_icon_5"), false);
			m_NormalPrice.board.color = m_HoldTagColor;
		}
		else{
			//アイコンスケール変更	
			m_NormalPrice.icon.scale  = m_CoinScale;
			m_NormalPrice.board.color = Color.white;
			//商品支払い方法からアイコンを設定
			int ShopPurchaseTypeInt = Util.GetBitCount((int)m_itemData.m_purchaseType);
			if(ShopPurchaseTypeInt == 1){
				if(m_itemData.m_purchaseType == ShopPurchaseType.COIN)
				{
					m_NormalPrice.icon.SetSprite(m_NormalPrice.icon.atlas, m_NormalPrice.icon.atlas.GetIndexByName("Coin"), false);
				}else if(m_itemData.m_purchaseType == ShopPurchaseType.RUBY)
				{
					m_NormalPrice.icon.SetSprite(m_NormalPrice.icon.atlas, m_NormalPrice.icon.atlas.GetIndexByName("Ruby"), false);
				}
				else if(m_itemData.m_purchaseType == ShopPurchaseType.CATCOIN)
				{
					m_NormalPrice.icon.SetSprite(UIController.sInstance.m_UIAtlas, UIController.sInstance.m_UIAtlas.GetIndexByName("NyanCoin"), false);
				}
				//サブの価格用猫金は非表示
				m_subPriceIcon.gameObject.SetActive(false);	// サブ価格用アイコン
			}else if(ShopPurchaseTypeInt == 2)
			{
				// With two currencies, coin wins the main icon over ruby, and cat coin, if it is
				// one of the two, goes to the sub icon. COIN | CATCOIN therefore shows the coin
				// icon with the NyanCoin sub icon.
				if((m_itemData.m_purchaseType & ShopPurchaseType.COIN) == ShopPurchaseType.COIN) {
					m_NormalPrice.icon.SetSprite(m_NormalPrice.icon.atlas, m_NormalPrice.icon.atlas.GetIndexByName("Coin"), false);
				}else if((m_itemData.m_purchaseType & ShopPurchaseType.RUBY) == ShopPurchaseType.RUBY)
				{
					m_NormalPrice.icon.SetSprite(m_NormalPrice.icon.atlas, m_NormalPrice.icon.atlas.GetIndexByName("Ruby"), false);
				}

				if((m_itemData.m_purchaseType & ShopPurchaseType.CATCOIN) == ShopPurchaseType.CATCOIN)
				{
					m_subPriceIcon.gameObject.SetActive(true);	// サブ価格用アイコン
					m_subPriceIcon.SetSprite(UIController.sInstance.m_UIAtlas, UIController.sInstance.m_UIAtlas.GetIndexByName("NyanCoin"), false);
				}
			}
		}
		//......................................................................
		//目当ての商品を発見
		ItemList itemKind = (ItemList)(m_itemData.m_itemId);
		// Used unguarded below, so the item must have parameters.
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemKind);
		//セール中
		if(ShopItemDiscountController.I.IsDiscountEnable((ItemList)m_itemData.m_itemId)){
			m_SalePrice.board.width             = PRICE_BOARD_WIDTH[Mathf.Max(0, iLogicalPixelSize - 1)];
			m_SalePrice.iconBefore.transform    .localPosition = m_SalePricePosition[0][Mathf.Max(0, iLogicalPixelSize - 1)];
			m_SalePrice.priceBefore.SetText     (Util.Number2StringComma(itemParam.BuyMoney));
			m_SalePrice.arrow.transform         .localPosition = m_SalePricePosition[1][Mathf.Max(0, Util.Number2StringComma(itemParam.BuyMoney).Length-1)];
			m_SalePrice.iconAfter.transform     .localPosition = m_SalePricePosition[2][Mathf.Max(0, iLogicalPixelSize - 1)];
			m_SalePrice.priceAfter.SetText      (Util.Number2StringComma(money));
		}
		//アイテムパック
		if(itemParam.ShopType == ShopType.ITEMPACK){
			//.....................割引料金を自動計算で結構
			List<ItemList> itemList	= new List<ItemList>();
			int itemPrice			= 0;
			//..........................................................
			if(itemParam.Material_0 != ItemList.NONE){
				itemPrice	+= (GetRubyPrice(itemParam.Material_0) * itemParam.MaterialCount_0);
				itemList.Add(itemParam.Material_0);
			}
			if(itemParam.Material_1 != ItemList.NONE){
				itemPrice	+= (GetRubyPrice(itemParam.Material_1) * itemParam.MaterialCount_1);
				itemList.Add(itemParam.Material_1);
			}
			if(itemParam.Material_2 != ItemList.NONE){
				itemPrice	+= (GetRubyPrice(itemParam.Material_2) * itemParam.MaterialCount_2);
				itemList.Add(itemParam.Material_2);
			}
			if(itemParam.Material_3 != ItemList.NONE){
				itemPrice	+= (GetRubyPrice(itemParam.Material_3) * itemParam.MaterialCount_3);
				itemList.Add(itemParam.Material_3);
			}
			if(itemParam.Material_4 != ItemList.NONE){
				itemPrice	+= (GetRubyPrice(itemParam.Material_4) * itemParam.MaterialCount_4);
				itemList.Add(itemParam.Material_4);
			}
			//..........................................................
			bool IsSoldOutSceneMakeUp	= false;
			//..........................................................
			foreach (ItemList item in itemList) {
				ItemListParam.InnerClass t_itemParam = GameController.GetItemParam(item);
				switch (t_itemParam.ShopType) {
				case ShopType.PRODUCT_MAIN:
					if(  0 < PlayerController.GetCountInBox(item)
					||   0 < GameController.GetFacilityDecoMainCount(item)
					){
						IsSoldOutSceneMakeUp	= true;											//.............家具売り切れの場合SOLD更新
					}
					break;
				default:									//...........その他
						 break;
				}
			}
			// Uses the plain ToString lengths, not the formatted ones. Totals of 2 or less, or 8
			// or more, are logged as unsupported just before the table lookup.
			int iLogicalPixelSizeMakeUp	= (iPrice.ToString().Length + itemPrice.ToString().Length);
			if(   2 >= iLogicalPixelSizeMakeUp
			|| 8 <= iLogicalPixelSizeMakeUp
			){Debug.LogError("Item Pack Price Digit [" + iLogicalPixelSizeMakeUp + "] is not Support.(3<=Digit<=7)");}
			//..........................................................
			PackTrans pack	= ItemPackTransTable[iLogicalPixelSizeMakeUp-3];
			//..........................................................
			if(IsSoldOutSceneMakeUp){
				if(null != m_setOption){
					m_setOption.SetActive(false);
				}
				m_NormalPrice.icon.enabled							= false;
				m_NormalPrice.icon.transform.localPosition			= new Vector3(-84.0f, 0.0f, -1.0f);
				m_NormalPrice.board.color							= m_SoldOutPriceTagColor;
				m_unlockedItemIcon.color							= m_SoldOutColor;
				m_NormalPrice.price.Color							= m_SoldOutTextColor;
				m_NormalPrice.board.width							= 200.0f;
				m_NormalPrice.price.SetTextByKeyString("SHOP_SOLDOUT", true);
				m_itemCollider										= m_unlockedItemIcon.GetComponent<BoxCollider>();
				if(null != m_itemCollider){
					m_itemCollider.enabled							= false;
				}
			}else{
				string Text1		= Util.Number2StringComma(iPrice);
				string Text2		= Util.Number2StringComma(itemPrice);
				// ITEM_PACK_PRICE receives the material total as argument 0 and the pack price as
				// argument 1.
				m_NormalPrice.price.SetText							(string.Format(GameString.GetString("ITEM_PACK_PRICE"), Text2, Text1));
				m_NormalPrice.board.width							= pack.boardWidth;
				m_NormalPrice.icon.enabled							= true;
				m_unlockedItemIcon.color							= Color.white;
				// The set option is created once under the unlocked root with zero position and
				// unit scale, then reused and reactivated.
				if (null == m_setOption) {
					m_setOption										= (GameObject)Instantiate(m_setOptionPrefab);
					m_setOption.transform.parent					= m_unlockedObject.transform;
					m_setOption.transform.localPosition				= Vector3.zero;
					m_setOption.transform.localScale				= Vector3.one;
				}
				m_setOption.SetActive								(true);
				ShopItemSetOption setOption							= m_setOption.GetComponent<ShopItemSetOption>();
				if (null != setOption) {
					setOption.SetLabel(new Vector3(-159.0f,  202.0f, -5.0f),
									   new Vector2(1.0f,     1.0f),
									   new Color(0.972549f,  0.39215687f, 0.3019608f),
									   GameString.GetString("ITEM_PACK_LABEL")
									  );
					// The strike position, height and rotation come from the PackTrans row chosen
					// by the digit count.
					setOption.SetPriceStrike(new Vector3(pack.strikePosX, -34.0f, -5.0f),
											 new Vector2(0.6f, pack.strikeSizeY),
										     Quaternion.Euler(0.0f, 0.0f, pack.strikeRotZ)
											);
				}
				m_NormalPrice.icon.transform.localPosition			= new Vector3(pack.iconPosX, 0.0f, -1.0f);
			}
		}else if(itemParam.ShopType == ShopType.ITEMPACK_COIN){
			m_NormalPrice.price.SetText										(Util.Number2StringComma(iPrice));
			m_NormalPrice.board.width										= PRICE_BOARD_WIDTH[Mathf.Max(0, iLogicalPixelSize - 1)];
			m_NormalPrice.icon.transform.localPosition						= PRICE_TEXT_POS[Mathf.Max(0, iLogicalPixelSize - 1)];
			if(null != m_setOption){
				UnityEngine.Object.Destroy(m_setOption);
				m_setOption													= null;
			}
		}else{
			m_NormalPrice.price.SetText										(Util.Number2StringComma(iPrice));
			m_NormalPrice.board.width										= PRICE_BOARD_WIDTH[Mathf.Max(0, iLogicalPixelSize - 1)];
			m_NormalPrice.icon.transform.localPosition						= PRICE_TEXT_POS[Mathf.Max(0, iLogicalPixelSize - 1)];
			if(null != m_setOption){
				UnityEngine.Object.Destroy(m_setOption);
				m_setOption													= null;
			}
		}
		//......................................................................
		//サブ価格があるよ
		if(0 == iSubPrice){
			m_subPriceText.gameObject.SetActive(false);
			m_NormalPrice.board.scale = Vector2.one;
		}
		else{
			//テキスト設定
			m_subPriceText.gameObject.SetActive(true);
			m_subPriceText.text = Util.Number2StringComma(iSubPrice);
			m_NormalPrice.board.scale = new Vector2(1.0f, 2.0f);
			m_NormalPrice.icon.transform.localPosition += (Vector3.up * 20);
			m_subPriceIcon.transform.localPosition = (m_NormalPrice.icon.transform.localPosition + (Vector3.down * 40));
		}
		//......................................................................
		//複数型の大きさ設定
		TextMesh	textMesheCoin		= m_NormalPrice.price.GetComponent<TextMesh>();
		if (null != textMesheCoin) {
			textMesheCoin.characterSize	= PRICE_TEXT_SIZE[iLogicalPixelSize].Key;
			textMesheCoin.fontSize		= PRICE_TEXT_SIZE[iLogicalPixelSize].Value;
			//...........................................................
			//サブ値段
			TextMesh subTextMeshed		= m_subPriceText.GetComponent<TextMesh>();
			if (null != subTextMeshed) {
				subTextMeshed.characterSize	= textMesheCoin.characterSize;
				subTextMeshed.fontSize		= textMesheCoin.fontSize;
			}
		}
	}
#endregion

	/// <summary>
	/// Reads the Ruby field of the item's parameters; the pack total multiplies it by each material
	/// count.
	/// </summary>
	private int GetRubyPrice(ItemList item){
		return GameController.GetItemParam(item).Ruby;
	}

#region 新商品確認
	/// <summary>
	/// 新商品確認
	/// </summary>
	public void NewCheck() {
		// The new icon shows when either the player's new-item list holds the item or the caller
		// flagged it new.
		if (PlayerController.CheckNewShopItemList((ItemList)m_itemData.m_itemId) || m_isNew) {
			m_NewIcon.SetActive(true);
            
			// For items 135 and 13, z is pulled to at most -5. Mathf.Clamp between z-1 and -5
			// returns -5 when z is above -5 and leaves z alone otherwise, so -3 becomes -5 and -6
			// stays -6.
			if(m_itemData.m_itemId == 135 || m_itemData.m_itemId == 13){
				//............................................................................
				//読み方変えたいので書く
				Vector3 localPosition = m_NewIcon.transform.localPosition;
				localPosition.z = Mathf.Clamp(localPosition.z, localPosition.z - 1, NEW_ICON_LIMIT_Z);
				m_NewIcon.transform.localPosition = localPosition;//.................おわり
			}else{
				//............................................................................
				//通常
				Vector3 localPosition = m_NewIcon.transform.localPosition;
				// Other items use -5 when flagged new by the caller and -3 when only listed by the
				// player controller.
				localPosition.z = m_isNew ? NEW_ICON_LIMIT_Z : NEW_ICON_DEFAULT_Z;
				m_NewIcon.transform.localPosition = localPosition;//.................おわり
			}

		} else {
			m_NewIcon.SetActive(false);
		}
#endregion

	}

#region [施設デコ用枠線を表示する
	/// <summary>
	/// Items without parameters, and slots on the belongings shelf (m_BelongingsFlag), get no frame
	/// from here.
	/// </summary>
	void FacilityDecoApply(ItemList item) {
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		if (param == null) { return; }
		if (m_BelongingsFlag) {
			// 持ち物画面
			return;
		}

		// PRODUCT_MAIN shows only the main frame.
		if (param.ShopType == ShopType.PRODUCT_MAIN) {
			if (m_FacilityDecoMainBorder != null) { m_FacilityDecoMainBorder.gameObject.SetActive(true);  }
			if (m_FacilityDecoSubBorder  != null) { m_FacilityDecoSubBorder.gameObject.SetActive(false);  }
			if (m_FacilityDecoSubArrowBorder  != null) { m_FacilityDecoSubArrowBorder.gameObject.SetActive(false);  }
		}
		if (param.ShopType == ShopType.PRODUCT_SUB) {
			if (m_FacilityDecoMainBorder != null) { m_FacilityDecoMainBorder.gameObject.SetActive(false); }
			if (m_FacilityDecoSubBorder  != null) {
				// Slot index 1 uses the arrow frame instead of the plain sub frame. The width
				// below is set on the plain sub frame for every index: 200 for slots 0 and 3, 380
				// otherwise.
				if (m_Index == 1) {
					m_FacilityDecoSubArrowBorder.gameObject.SetActive(true);
				} else {
					m_FacilityDecoSubBorder.gameObject.SetActive(true);
				}
			}
			// 矢印部分は広めにとる
			if (m_FacilityDecoSubBorder  != null) {
				if (m_Index == 0 || m_Index == 3) {
					m_FacilityDecoSubBorder.width = 200;
				} else {
					m_FacilityDecoSubBorder.width = 380;
				}
			}
		}
	}
#endregion

#region アイテムの位置を調整
	/// <summary>
	/// First resets icon and shadow, so a reused slot loses earlier offsets. Shop-type offsets
	/// follow, then per-item cases that override them by running second; a CHICKEN ends with shadow
	/// y -20 whatever its shop type set.
	/// </summary>
	void SetItemIconPositionAndShadow(ItemList item, GameObject icon) {
		// Read unguarded through param.ShopType, so the item must have parameters.
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		
		// Initialize position
		icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		m_Shadow.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
		
		// Set icon and shadow position
		switch (param.ShopType) {
		case ShopType.NYANKO:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			m_Shadow.transform.localPosition = new Vector3(0.0f, -30.0f, 0.1f);
			break;
		case ShopType.TREE:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			m_Shadow.transform.localPosition = new Vector3(0.0f, -30.0f, 0.1f);
			break;
		case ShopType.PRODUCT_MAIN:
			icon.transform.localPosition = new Vector3(0.0f, 20.0f, -1.0f);
			break;
		case ShopType.PRODUCT_SUB:
			icon.transform.localPosition = new Vector3(0.0f, 20.0f, -1.0f);
			break;
		default:
			break;
		}
		
		switch (item) {
		case ItemList.CHICKEN:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			m_Shadow.transform.localPosition = new Vector3(0.0f, -20.0f, 0.1f);
			break;
		case ItemList.COW:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			m_Shadow.transform.localPosition = new Vector3(0.0f, -20.0f, 0.1f);
			break;
		case ItemList.PIG:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			m_Shadow.transform.localPosition = new Vector3(0.0f, -20.0f, 0.1f);
			break;
		case ItemList.WHITEGHOST:
			icon.transform.localPosition = new Vector3(0.0f, 30.0f, -1.0f);
			break;
		default:
			break;
		}

		// Set display shadow?
		if (param.ShopType == ShopType.DECORATION || param.ShopType == ShopType.SEASON || param.ShopType == ShopType.NONSEASON) {
			m_Shadow.SetActive(false);
		} else {
			m_Shadow.SetActive(true);
		}
	}
#endregion

#region 肉球アイコンのクリア
	/// <summary>
	/// Turns off every option marker, including the building, premium, cdp and facility ones, so a
	/// view can choose fresh markers.
	/// </summary>
	void CatOptionIconAllOFF() {
		m_CatOptionIcon.SetActive(false);
		m_SoundOptionIcon.SetActive(false);
		m_TileOptionIcon.SetActive(false);
		m_CatSoundOptionIcon.SetActive(false);
		m_CatTileOptionIcon.SetActive(false);
		m_BuildingOption.shortTime.SetActive(false);
		m_BuildingOption.salePrice.SetActive(false);
		m_OptionIcon.premium.SetActive(false);
		m_OptionIcon.cdp.SetActive(false);
		m_OptionIcon.facilityMain.SetActive(false);
		m_OptionIcon.facilitySub.SetActive(false);
		m_FacilityDecoOption.SetActive(false);
		m_MoveOptionIcon.SetActive(false);
		m_SoundAndMoveOptionIcon.SetActive(false);
		m_CDPOptionIcon.SetActive(false);
	}
#endregion

#region 肉球アイコンの設定
	void CatOptionIconCheck(ItemList item, DisplayType type) {
		CatOptionIconAllOFF();
		// Five icon bits map from ShopOptionIconType to OptionType, and PRODUCT_MAIN or
		// PRODUCT_SUB adds FacMainDeco or FacSubDeco. A PRODUCT_MAIN item with only the CAT bit
		// gives 0x09, the Cat | FacMainDeco branch, while a PRODUCT_SUB item with CAT gives 0x11
		// and matches no icon branch.
		OptionType optionType = (OptionType)(((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.CAT)  == 0 ? 0 : (int)OptionType.Cat)
											|((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.SOUND) == 0 ? 0 : (int)OptionType.Sound)
											|((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.TILE) == 0 ? 0 : (int)OptionType.Tile)
											|((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.MOVE) == 0 ? 0 : (int)OptionType.Move)
											|((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.CDP)  == 0 ? 0 : (int)OptionType.CDP)
											|((m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_MAIN) ? (int)OptionType.FacMainDeco : 0)
	 										|((m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_SUB)  ? (int)OptionType.FacSubDeco : 0));
		// Exact matches only, tried in order; the first match ends the chain.
		if (optionType == OptionType.Cat)   { m_CatOptionIcon.SetActive(true);    }
		else if (optionType == OptionType.Sound) { m_SoundOptionIcon.SetActive(true);  }
		else if (optionType == OptionType.Tile)  { m_TileOptionIcon.SetActive(true);   }
		else if (optionType == OptionType.Move)  { m_MoveOptionIcon.SetActive(true);   }
		else if (optionType == OptionType.CDP)   { m_CDPOptionIcon.SetActive(true);    }
		else if (optionType == (OptionType.Cat | OptionType.Sound)) { m_CatSoundOptionIcon.SetActive(true);  }
		else if (optionType == (OptionType.Cat | OptionType.Tile))  { m_CatTileOptionIcon.SetActive(true);   }
		else if (optionType == (OptionType.Sound | OptionType.Move)){ m_SoundAndMoveOptionIcon.SetActive(true);   }
		else if (optionType == (OptionType.Cat | OptionType.FacMainDeco)) {
			// Uses the facility-deco parameters' ProductItem sprite at 0.8 times IconSize,
			// requested at IMMEDIATE priority with the renderer off until Update enables it.
			// Without parameters, only the option object is activated.
			FacilityDecoCsv.InnerClass param = GameController.GetFacilityDecoParam(item);
			m_FacilityDecoOptionIcon.CancelLoad();
			m_FacilityDecoOption.SetActive(true);
			if (param != null) {
				SpriteUtility.SetItemSprite3(m_FacilityDecoOptionIcon, param.ProductItem, ItemMaterialType.Default);
				m_FacilityDecoOptionIcon.scale = new Vector2( 0.8f , 0.8f ) * param.IconSize;
				m_FacilityDecoOptionIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
				m_FacilityDecoOptionIcon.GetComponent<Renderer>().enabled = false;
			}
		} else if (EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null && EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey(item) && 0 < EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[item].eventRemaining) {
			// Reached only when no icon combination matched. The short-building marker shows only
			// for SHOP_UNLOCKED, and while that event runs the sale marker below is not evaluated
			// for any type.
			if(type == DisplayType.SHOP_UNLOCKED) {
				m_BuildingOption.shortTime.SetActive(true);
			}
		}else if(ShopItemDiscountController.I.IsDiscountEnable(item) && type == DisplayType.SHOP_UNLOCKED){
			m_BuildingOption.salePrice.SetActive(true);
		}
		// The premium marker is set independently of the chain, and only for items that carry the
		// PREMIUM bit.
		if((m_ItemListParam[(int)item].OptionIconType & ShopOptionIconType.PREMIUM) != 0) {
			m_OptionIcon.premium.SetActive((ShopIconHelper.HasNotItem(item)) ? true : false);
		}
		if (m_ItemListParam[(int)item].ShopType == ShopType.CDP_MAIN) {
			// CDP_MAIN items show the cdp marker while their shop item count is zero.
			if (CustomDecoPartsUtil.GetShopItemCount (item) == 0) {
				m_OptionIcon.cdp.SetActive(true);
			}
		}
		if (m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_MAIN) {
			m_OptionIcon.facilityMain.SetActive(true);
		}
		if (m_ItemListParam[(int)item].ShopType == ShopType.PRODUCT_SUB) {
			m_OptionIcon.facilitySub.SetActive(true);
		}
	}
#endregion

	/// <summary>
	/// For item ids 31, 16, 32 and 17 only, a SOLD_OUT record becomes SHOP_LOCKED while the
	/// player's level is below its unlock level. Unlock level 20 at player level 15 shows the
	/// locked view, and the change is written into the caller's record.
	/// </summary>
	void CheckDisplayType(){
		if(m_itemData.m_itemId == 31 ||
		   m_itemData.m_itemId == 16 ||
		   m_itemData.m_itemId == 32 ||
		   m_itemData.m_itemId == 17){
			if(m_itemData.m_displayType == DisplayType.SOLD_OUT &&  PlayerController.GetLevel() < m_itemData.m_unlockLevel){
				m_itemData.m_displayType = DisplayType.SHOP_LOCKED;
			}
		}
	}
	
#region リソース管理
	// 役割別に名前編集
	void Init()
	{
		// Clear hides the renderers before the state is armed, so nothing shows until StateVisible
		// runs.
		Clear();
		
		m_State = STATE.INIT_WAIT;
	}
	
	/// <summary>
	/// Public. It cancels loads and hides renderers but leaves m_State unchanged, so a READY slot
	/// stays READY with hidden icons until Init runs again.
	/// </summary>
	public void Clear()
	{
		CancelLoad();
		
		SetVisible(false);
	}
	
	/// <summary>
	/// Option sprites are also deactivated, so IsLoading, CheckBlitComplete, ApplyBlitComplete and
	/// SetVisible skip them until something reactivates them.
	/// </summary>
	void CancelLoad()
	{
		if (m_unlockedItemIcon != null) {
			m_unlockedItemIcon.CancelLoad();
		}
		
		if (m_ItemIconOptions != null) {
			for (int i = 0; i < m_ItemIconOptions.Length; i++)
			{
				m_ItemIconOptions[i].CancelLoad();
				m_ItemIconOptions[i].gameObject.SetActive(false);
			}
		}
		
		if (m_lockedItemIcon != null) {
			m_lockedItemIcon.CancelLoad();
		}
	}
	
	// スプライトの初期化
	public void InitSprite()
	{
		// Sets loadAsync and turns off dynamicAtlasAutoLoad on each group; it does not start a
		// load.
		if (m_unlockedItemIcon != null) {
			m_unlockedItemIcon.loadAsync = true;
			m_unlockedItemIcon.dynamicAtlasAutoLoad = false;
		}
		
		if (m_ItemIconOptions != null) {
			for(int i = 0; i < m_ItemIconOptions.Length; i++) {
				m_ItemIconOptions[i].loadAsync = true;
				m_ItemIconOptions[i].dynamicAtlasAutoLoad = false;
			}
		}
		
		if (m_lockedItemIcon != null) {
			m_lockedItemIcon.loadAsync = true;
			m_lockedItemIcon.dynamicAtlasAutoLoad = false;
		}
	}
	
	// スプライトの読み込み
	void SpriteLoad()
	{
		// Option sprites are requested whether active or not, unlike the checks that follow.
		if (m_unlockedItemIcon != null) {
			m_unlockedItemIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
		}
		
		if (m_ItemIconOptions != null) {
			for(int i = 0; i < m_ItemIconOptions.Length; i++) {
				m_ItemIconOptions[i].LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
			}
		}
		
		if (m_lockedItemIcon != null) {
			m_lockedItemIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
		}
	}
	
	void ApplyBlitComplete()
	{
		// Refreshes the meshes once the blit is reported; StateLoading calls it once per load,
		// just before VISIBLE.
		if (m_unlockedItemIcon != null) {
			m_unlockedItemIcon.UpdateDynamicAtlasMesh();
		}
		
		if (m_ItemIconOptions != null) {
			for (int i = 0; i < m_ItemIconOptions.Length; i++) {
				if (m_ItemIconOptions[i].gameObject.activeInHierarchy) {
					m_ItemIconOptions[i].UpdateDynamicAtlasMesh();
				}
			}
		}
		
		if (m_lockedItemIcon != null) {
			m_lockedItemIcon.UpdateDynamicAtlasMesh();
		}
	}
	
	void SetVisible(bool visible)
	{
		// Only option sprites active in the hierarchy are toggled; the main and locked icons are
		// toggled whenever present.
		if (m_unlockedItemIcon != null) {
			m_unlockedItemIcon.GetComponent<Renderer>().enabled = visible;
		}
		
		if (m_ItemIconOptions != null) {
			for (int i = 0; i < m_ItemIconOptions.Length; i++) {
				if (m_ItemIconOptions[i].gameObject.activeInHierarchy) {
					m_ItemIconOptions[i].GetComponent<Renderer>().enabled = visible;
				}
			}
		}
		
		if (m_lockedItemIcon != null) {
			m_lockedItemIcon.GetComponent<Renderer>().enabled = visible;
		}
	}
	
	bool IsLoading()
	{
		// Returns true only when every checked sprite has finished loading. Each unfinished sprite
		// has its priority raised to HIGH on every call, which means every frame while LOADING.
		bool isFinished = true;
		
		if (m_unlockedItemIcon != null && !m_unlockedItemIcon.IsLoadComplete()) {
			m_unlockedItemIcon.SetDynamicSpritePriority(ResourceLoader.PRIORITY.HIGH);
			isFinished = false;
		}
		
		if (m_ItemIconOptions != null) {
			for (int i = 0; i < m_ItemIconOptions.Length; i++) {
				if (m_ItemIconOptions[i].gameObject.activeInHierarchy && !m_ItemIconOptions[i].IsLoadComplete()) {
					m_ItemIconOptions[i].SetDynamicSpritePriority(ResourceLoader.PRIORITY.HIGH);
					isFinished = false;
				}
			}
		}
		
		if (m_lockedItemIcon != null && !m_lockedItemIcon.IsLoadComplete()) {
			m_lockedItemIcon.SetDynamicSpritePriority(ResourceLoader.PRIORITY.HIGH);
			isFinished = false;
		}
		
		return isFinished;
	}
	
	bool CheckBlitComplete()
	{
		// Checks in order: unlocked icon, locked icon, then active option sprites, returning false
		// at the first blit not yet reported.
		if ((m_unlockedItemIcon != null) && !DynamicSpriteManager.NotifyBlitComplete(m_unlockedItemIcon)) {
			return false;
		}
		
		if ((m_lockedItemIcon != null) && !DynamicSpriteManager.NotifyBlitComplete(m_lockedItemIcon)) {
			return false;
		}
		
		if (m_ItemIconOptions != null) {
			for (int i = 0; i < m_ItemIconOptions.Length; i++) {
				if (m_ItemIconOptions[i].gameObject.activeInHierarchy && !DynamicSpriteManager.NotifyBlitComplete(m_ItemIconOptions[i])) {
					return false;
				}
			}
		}
		return true;
	}
	
	// 描画完了待ち
	void StateLoading()
	{
		// A false result means loading is still in progress, so the method waits; the blit check
		// runs only after every load has finished.
		if (!IsLoading()) {
			return;
		}
		
		if (!CheckBlitComplete()) {
		   return;
		}
		
		// Meshes are refreshed before the state changes, so the next frame's SetVisible shows
		// updated geometry.
		ApplyBlitComplete();
		
		m_State = STATE.VISIBLE;
	}
	
	void StateVisible()
	{
		// 可視状態にする
		SetVisible(true);
		
		// Renderers come on here, one frame after the meshes were refreshed; READY then stops
		// further work until Init.
		m_State = STATE.READY;
	}
#endregion
	
	
}
