/*
 * Shows one shop item in a confirm dialog and routes the player's choice back to the caller. SetUI
 * decides how the item is presented. Buy-style shop types go through SetDialog, which picks the
 * currency, texts, icon and special cases; any other shop type uses a single "get" button. SetUI
 * then places the price icon by the length of the price text, lays out option badges through
 * OptionCheck, and enlarges the layout for product items. Icons load asynchronously with their
 * renderers off, and LateUpdate turns each renderer on once loading finishes. StartClose calls
 * CloseUI, which cancels pending loads and hides the icons before the next item is shown.
 */
using System;
using System.Collections.Generic;
using DynamicAtlas;

public class ShopAkindoDialog : DialogBase
{
	/// <summary>
	/// Fixed icon scales, keyed by the ItemList value cast to int. In SetDialog, a hit here
	/// replaces the computed fit-to-180 scale. A key therefore only takes effect if it equals the
	/// numeric value of the item passed in (not the substituted texture item), and SetUI's non-buy
	/// path never reads this table.
	/// </summary>
	private static Dictionary<int, UnityEngine.Vector2> ICON_TEXTURE_SCALE = new Dictionary<int, UnityEngine.Vector2>{
		{ 642, new UnityEngine.Vector2(0.8f, 0.8f)},
		{ 282, new UnityEngine.Vector2(1.3f, 1.3f)},
		{ 283, new UnityEngine.Vector2(1.3f, 1.3f)},
		{ 300, new UnityEngine.Vector2(1.2f, 1.2f)},
		{ 298, new UnityEngine.Vector2(1.2f, 1.2f)},
		{ 1100, new UnityEngine.Vector2(1.4f, 1.4f)},
		{ 721, new UnityEngine.Vector2(1.5f, 1.5f)},
		{ 2769, new UnityEngine.Vector2(1.5f, 1.5f)},
		{ 729, new UnityEngine.Vector2(1.7f, 1.7f)},
		{ 299, new UnityEngine.Vector2(1.8f, 1.8f)},
		{ 1350, new UnityEngine.Vector2(1.8f, 1.8f)},
		{ 349, new UnityEngine.Vector2(2.2f, 2.2f)},
		{ 212, new UnityEngine.Vector2(2.2f, 2.2f)},
		{ 659, new UnityEngine.Vector2(2.2f, 2.2f)},
		{ 522, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 523, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 524, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 525, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 526, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 527, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 528, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 529, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 530, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 531, new UnityEngine.Vector2(2.0f, 2.0f)},
		{ 714, new UnityEngine.Vector2(2.0f, 2.0f)},
		{1283, new UnityEngine.Vector2(2.0f, 2.0f)},
		{1108, new UnityEngine.Vector2(-1.6f, 1.6f)},
	};

	/// <summary>
	/// Buy or close button positions, indexed by (int)AkindoShopType in both SetUI and SetDialog.
	/// Only shop types whose numeric value is 0, 1 or 2 have an entry here.
	/// </summary>
	private UnityEngine.Vector3[] m_ButtonPosition = new UnityEngine.Vector3[]
	{
		new UnityEngine.Vector3(150f, -205f, -1f),
		new UnityEngine.Vector3(0f, -205f, -1f),
		new UnityEngine.Vector3(0f, -270f, -1f),
	};

	/// <summary>
	/// Price icon position indexed by the length of the formatted price text minus one, so lengths
	/// 1 to 11 map to entries 0 to 10. For example, a 5-character price text reads entry 4 (60,
	/// -20, -1), and texts of 9 to 11 characters move the icon to x = 20. SetUI skips the lookup
	/// for any length outside 1..11.
	/// </summary>
	private readonly UnityEngine.Vector3[] NORMAL_PRICE_POS = new UnityEngine.Vector3[]
	{
		new UnityEngine.Vector3(60f, -20f, -1f),
		new UnityEngine.Vector3(60f, -20f, -1f),
		new UnityEngine.Vector3(60f, -20f, -1f),
		UnityEngine.Vector3.zero,
		new UnityEngine.Vector3(60f, -20f, -1f),
		new UnityEngine.Vector3(60f, -20f, -1f),
		new UnityEngine.Vector3(60f, -20f, -1f),
		UnityEngine.Vector3.zero,
		new UnityEngine.Vector3(20f, -20f, -1f),
		new UnityEngine.Vector3(20f, -20f, -1f),
		new UnityEngine.Vector3(20f, -20f, -1f),
	};

	/// <summary>
	/// Widgets for the single-price display. SetUI and SetDialog toggle its parent against
	/// SalePriceParam.parent, so only one price block is visible at a time.
	/// </summary>
	[Serializable]
	public class PriceParam
	{
		public UnityEngine.GameObject	parent;
		public exSprite					icon;
		public TextMeshHelper			price;
	}

	/// <summary>
	/// Widgets for the discounted display. priceBefore always shows the item list's BuyMoney, while
	/// priceAfter shows m_Price, whichever currency m_Price was chosen from.
	/// </summary>
	[Serializable]
	public class SalePriceParam
	{
		public UnityEngine.GameObject	parent;
		public exSprite					iconBefore;
		public TextMeshHelper			priceBefore;
		public exSprite					iconAfter;
		public TextMeshHelper			priceAfter;

	}

	public TextMeshHelper m_AkindoText;

	public TextMeshHelper m_NameText;
	public exSprite m_IconTexture;

	public UnityEngine.GameObject m_BuyButton;
	public UnityEngine.GameObject m_NotBuyButton;

	public TextMeshHelper m_BuyButtonText;
	public TextMeshHelper m_NotBuyButtonText;

	[UnityEngine.SerializeField] private PriceParam				m_NormalPrice;
	[UnityEngine.SerializeField] private SalePriceParam			m_SalePrice;

	public UnityEngine.GameObject m_FacilityDecoLevel;

	/// <summary>
	/// Displayed price amount. Every SetUI path assigns it, either in its own "get" branch or
	/// inside SetDialog, before SetUI measures its text length to position the price icons.
	/// </summary>
	private int m_Price = 0;

	/// <summary>
	/// Reads through to the GameController singleton on every access, so it always reflects the
	/// current item list rather than a copy taken at setup.
	/// </summary>
	private ItemListParam m_ItemListParam { get { return GameController.sInstance.m_ItemList; } }

	/// <summary>
	/// Created once on first need and then reused on later calls. It is assigned to the item icon's
	/// mesh filter only when that icon has an atlas.
	/// </summary>
	private UnityEngine.Mesh m_DynamicMesh;
	private UnityEngine.Mesh m_StaticMesh;

	/// <summary>
	/// Secondary price icon, shown only when an item has both a cat-coin price and a nonzero coin
	/// price. SetUI places it 64 units below the normal price icon.
	/// </summary>
	[UnityEngine.SerializeField]
	private exSprite m_subPriceIcon;
	[UnityEngine.SerializeField]
	private TextMeshHelper m_subPriceText;

	/// <summary>
	/// SetUI resets these borders to 560 and 320 on every call. The product-item branch then
	/// enlarges them to 700 and 460, so the reset keeps a previous product item's size from
	/// carrying over.
	/// </summary>
	[UnityEngine.SerializeField]
	private exSpriteBorder m_DialogBorder;
	[UnityEngine.SerializeField]
	private exSpriteBorder m_DialogInnerBorder;
	[UnityEngine.SerializeField]
	private exSpriteBorder m_DialogYesBorder;
	[UnityEngine.SerializeField]
	private exSpriteBorder m_DialogNoBorder;


	// オプション処理用
	public TextMeshHelper m_OptionInvolvedWithCatText;
	/// <summary>
	/// Each option badge GameObject pairs with a background border. ResetOptionParam hides every
	/// badge and restores default positions and heights. OptionCheck then activates the badges that
	/// apply and appends each one with its background to m_OptionList and m_OptionBgList.
	/// </summary>
	public UnityEngine.GameObject m_OptionInvolvedWithCat;
	public exSpriteBorder m_OptionInvolvedWithCatBg;
	public UnityEngine.GameObject m_OptionSoundDecoParts;
	public exSpriteBorder m_OptionSoundDecoPartsBg;
	public UnityEngine.GameObject m_OptionTileDecoParts;
	public exSpriteBorder m_OptionTileDecoPartsBg;
	public UnityEngine.GameObject m_OptionMoveDecoParts;
	public exSpriteBorder m_OptionMoveDecoPartsBg;
	public UnityEngine.GameObject m_OptionFunassyiDecoparts;
	public exSpriteBorder m_OptionFunassyiDecopartsBg;
	public UnityEngine.GameObject m_OptionGachapinDecoparts;
	public exSpriteBorder m_OptionGachapinDecopartsBg;
	public UnityEngine.GameObject m_OptionMukkuDecoparts;
	public exSpriteBorder m_OptionMukkuDecopartsBg;
	public UnityEngine.GameObject m_OptionPKidsDecoparts;
	public exSpriteBorder m_OptionPKidsDecopartsBg;
	/// <summary>
	/// Shown during a short-building event that still has time remaining. It is never added to
	/// m_OptionList, so the count-based badge layout ignores it; the same holds for the sale badge
	/// below.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_OptionShortBuilding;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_OptionSaleBuilding;


	/// <summary>
	/// The plain positions are used only when exactly three badges are shown. The Default positions
	/// serve one- and two-badge layouts and the reset state.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_FirstOptionPosition;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_FirstOptionDefaultPosition;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_SecondOptionPosition;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_SecondOptionDefaultPosition;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_ThirdOptionPosition;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector3 m_ThirdOptionDefaultPosition;
	/// <summary>
	/// Backgrounds return to m_OptionBgDefaultHeight on reset. m_OptionBgHeight is applied to every
	/// listed background only in the three-badge layout.
	/// </summary>
	[UnityEngine.SerializeField]
	private float m_OptionBgDefaultHeight;
	[UnityEngine.SerializeField]
	private float m_OptionBgHeight;


	/// <summary>
	/// Sub-panel for PRODUCT_MAIN and PRODUCT_SUB items. SetUI activates the matching half, and
	/// HideFacilityDeco turns both off during every ResetOptionParam.
	/// </summary>
	[UnityEngine.SerializeField]
	private FacilityDecoBuyDialog m_FacilityDecoBuyDialog;
	/// <summary>
	/// Overlay sprites that ShopIconHelper.ItemIconOptionCheck may switch on for an item. Every
	/// loop over them skips the inactive ones, which leaves their renderers untouched.
	/// </summary>
	[UnityEngine.SerializeField]
	private exSprite[] m_ItemOptions;


	/// <summary>
	/// Item chosen by the last SetUI call, after any cruise-ship substitution. The accept callback
	/// and the tutorial notification both receive this value.
	/// </summary>
	ItemList m_SelectItem = ItemList.NONE;


	/// <summary>
	/// Both callbacks are overwritten on every SetUI call, and their parameters default to null, so
	/// a caller that omits them clears any earlier handlers.
	/// </summary>
	private System.Action<ItemList>	m_onTapAcceptButtonCallBack = null;
	private System.Action			m_onTapCancelButtonCallBack = null;


	// 増設ショップで追加する要素のPrefab
	[UnityEngine.SerializeField]
	private ExtendShopIconManager	m_ExtendShopIconPrefab	= null;
	/// <summary>
	/// Backing field for ExtendShopIcon. It stays null until the property is first read.
	/// </summary>
	private ExtendShopIconManager	m_ExtendShopIcon		= null;
	/// <summary>
	/// Creates the extension icon from the prefab on first read. It is parented under the
	/// "Purchase" child at (-200, -100, -2), with its ButtonManager and BoxCollider disabled so the
	/// copy does not react to taps. Both SetUI paths read this property to hide the icon, so the
	/// first call of either one creates the instance. The prefab and a "Purchase" child must both
	/// exist at that point.
	/// </summary>
	private ExtendShopIconManager ExtendShopIcon {
		get {
			if(m_ExtendShopIcon == null) {
				// インスタンス作成
				m_ExtendShopIcon = UnityEngine.Object.Instantiate(m_ExtendShopIconPrefab) as ExtendShopIconManager;
				m_ExtendShopIcon.transform.parent		= transform.FindChild("Purchase");
				m_ExtendShopIcon.transform.localPosition= new UnityEngine.Vector3(-200f, -100f, -2f);

				// 動きがおかしくなるのでシューターを無効化
				m_ExtendShopIcon.GetComponent<ButtonManager>().enabled = false;

				// ColliderをOFFにする
				m_ExtendShopIcon.GetComponent<UnityEngine.BoxCollider>().enabled = false;
			}
			return m_ExtendShopIcon;
		}
	}
	/// <summary>
	/// Assigned in the scene. Each SetUI path hides it, and only the cruise-ship extension case in
	/// SetDialog shows it again.
	/// </summary>
	public ExtendCruiseShipIconManager m_ExtendCruiseShipIcon;

	public TextMeshHelper m_CopyRightText;
	/// <summary>
	/// Rebuilt by OptionCheck on every call. The order of Add calls decides which slot each badge
	/// takes; in the three-badge layout, the first badge added lands at the third position.
	/// </summary>
	public List<UnityEngine.GameObject> m_OptionList = new List<UnityEngine.GameObject>();
	public List<exSpriteBorder> m_OptionBgList = new List<exSpriteBorder>();

	/// <summary>
	/// Cancels pending icon loads and hides the price icon, item icon and active overlay renderers.
	/// This keeps a reopened dialog from showing the previous item before LateUpdate reveals the
	/// new one. StartClose calls this method.
	/// </summary>
	public void CloseUI () {
		// お金アイコン
		if (m_NormalPrice.icon != null) {
			m_NormalPrice.icon.GetComponent<UnityEngine.Renderer>().enabled = false;
		}

		// アイテム画像
		if (m_IconTexture != null) {
			m_IconTexture.CancelLoad();
			m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;
		}

		// アイコンのオプション
		if (m_ItemOptions != null) {
			for (int ii = 0 ; ii < m_ItemOptions.Length ; ++ii) {
				if (m_ItemOptions[ii].gameObject.activeInHierarchy) {
					m_ItemOptions[ii].CancelLoad();
					m_ItemOptions[ii].GetComponent<UnityEngine.Renderer>().enabled = false;
				} else {
					// アイテムのアイコン置き換えで非表示にしてあったもの
				}
			}
		}

		if(m_FacilityDecoLevel != null)
		{
			m_FacilityDecoLevel.SetActive(false);
		}
	}

	/// <summary>
	/// 表示前の値設定
	/// </summary>
	/// <param name="item">Item.</param>
	public void SetUI (ItemList item, global::AkindoShopType type, System.Action<ItemList> onTapAcceptButton = null, System.Action onTapCancelButton = null) {

		bool extendCruiseShip = false;
		// 増設可能なクルーザー
		if(item == ItemList.CRUISESHIP_EXTEND) {
			// The extension entry is replaced by the ship item for the level MapController reports
			// for argument 1. If no data comes back, item stays CRUISESHIP_EXTEND and the dialog
			// treats it as an ordinary item.
			ItemListParam.InnerClass param = GameController.GetCruiseShipData(MapController.GetCruiseShipLevel(1));
			if (param != null) {
				item = param.ObjectName;
				extendCruiseShip = true;
			}
		}

		// This is stored after the substitution, so the accept callback receives the concrete ship
		// item rather than the extension entry.
		m_SelectItem			= item;
		m_onTapAcceptButtonCallBack = onTapAcceptButton;
		m_onTapCancelButtonCallBack = onTapCancelButton;
		// These resets restore the base layout. The product-item branch further down moves the
		// icon, texts and buttons, and without the resets those moves would persist into the next
		// item.
		m_IconTexture.gameObject.SetActive (true);
		// ベースの座標に戻しておく
		m_IconTexture.transform.localPosition = new UnityEngine.Vector3 (-120, -20, -1);
		// 高さリセット
		m_DialogBorder.height = 560;
		m_DialogInnerBorder.height = 320;
		// Yes and No buttons sit at y = -205 by default. Product items that are not sold out move
		// them to y = -270.
		m_DialogYesBorder.transform.localPosition = new UnityEngine.Vector3(160.6318f, -205f, -1f);
		m_DialogNoBorder.transform.localPosition = new UnityEngine.Vector3(-129.917f, -205f, -8.549988f);
		// AkindoText sits at y = 241 by default. Product items move it to y = 300.
		m_AkindoText.gameObject.transform.localPosition = new UnityEngine.Vector3(0, 180f + 61f, -2);

		// 共通処理
		ItemListParam itemParam = GameController.sInstance.m_ItemList;

		// Purchase, AkindoPurchase, FacilityToDecoDepot and FacilitySoldOut all go through
		// SetDialog; the two branches make the same call. Every other shop type falls to the
		// single-button "get" path below.
		if(type == AkindoShopType.Purchase || type == AkindoShopType.AkindoPurchase || type == AkindoShopType.FacilityToDecoDepot)
		{
			// 購入、施設アイテムをデコパーツに変換
			SetDialog(itemParam, item, type, extendCruiseShip);
		}
		else if(type == AkindoShopType.FacilitySoldOut)
		{
			// 施設レベルアップしたので施設を消す
			SetDialog(itemParam, item, type, extendCruiseShip);
		}
		else
		{
			// The "get" path shows a single button with no cancel button, placed by the shop
			// type's entry in m_ButtonPosition. Its price always comes from the coin price.
			m_AkindoText.SetTextByKeyString ("AKINDO_LOST_PRESENT_TEXT");
			m_BuyButtonText.SetTextByKeyString ("SHOP_GET");

			m_BuyButton.SetActive(true);
			m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
			m_NotBuyButton.SetActive(false);

			m_Price = GameController.GetCoinPrice(item);
			// When a discount is active, the sale block shows the list BuyMoney as the before
			// price and the coin price as the after price; otherwise the normal block shows the
			// coin price.
			if(ShopItemDiscountController.I.IsDiscountEnable(item))
			{
				m_NormalPrice.parent.SetActive(false);
				m_SalePrice.parent.SetActive(true);
				m_SalePrice.priceBefore.SetText(Util.Number2StringComma(GameController.sInstance.m_ItemList.Param[(int)item].BuyMoney));
				m_SalePrice.priceAfter.SetText(Util.Number2StringComma(m_Price));
			}
			else
			{
				m_SalePrice.parent.SetActive(false);
				m_NormalPrice.parent.SetActive(true);
				m_NormalPrice.price.SetText(Util.Number2StringComma(m_Price));
			}

			m_NameText.SetTextByKeyString (ItemNameCache.ToStringCache(itemParam.Param[(int)item].ObjectName));
			m_NameText.transform.localPosition = new UnityEngine.Vector3(0.0f, 115.0f, -2);

			// Automatic atlas loading is switched off so that the explicit CancelLoad,
			// SetItemSprite3 and LoadDynamicSprite sequence below controls when the sprite loads.
			m_IconTexture.dynamicAtlasAutoLoad = false;
			m_IconTexture.loadAsync = true;
			m_IconTexture.gameObject.SetActive (true);
			m_IconTexture.color = new UnityEngine.Color (1f, 1f, 1f);

			// The "get" path always shows the coin icon at unit scale, even when the sale block is
			// the one shown.
			SpriteUtility.SetSpriteFromName(m_NormalPrice.icon, "IconAtlasCoin", ItemMaterialType.Default);
			m_NormalPrice.icon.scale = new UnityEngine.Vector2 (1f, 1f);

			// 増設ショップ追加オブジェクトを非表示
			ExtendShopIcon.gameObject.SetActive(false);
			m_ExtendCruiseShipIcon.gameObject.SetActive(false);

			// 読み込んでたら一旦キャンセル
			m_IconTexture.CancelLoad();
			SpriteUtility.SetItemSprite3(m_IconTexture, item, ItemMaterialType.Default);
			//アイテムを透明にして、動的に読み込み、フェードイン
			m_IconTexture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			m_IconTexture.SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			// The renderer stays off until LateUpdate sees that the load and blit have completed.
			// This prevents a partially loaded sprite from being drawn.
			m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;

			// DynamicSprite用はDatamicMesh
			if ( m_IconTexture.atlas != null )
			{
				// One mesh instance is kept and reused for the dynamic-atlas sprite instead of
				// allocating a new one on every call.
				if ( m_DynamicMesh == null )
				{
					m_DynamicMesh = new UnityEngine.Mesh();
				}
				m_IconTexture.meshFilter.mesh = m_DynamicMesh;
			}

			float size = 0f;
			float scale = 0f;

			// Fits the longer side of the icon to 180 units. For example, a sprite 90 wide and 60
			// tall uses size 90, giving a scale of 2 on both axes.
			if( m_IconTexture.width - m_IconTexture.height < 0 ) {
				size = m_IconTexture.height;
			} else {
				size = m_IconTexture.width;
			}
			scale = 180f/size;

			m_IconTexture.scale = new UnityEngine.Vector2( scale, scale );

			// アイテムのアイコン置き換え処理
			ShopIconHelper.ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);
			// Hidden again after the overlay helper runs, so the icon still waits for LateUpdate
			// to reveal it.
			m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;

			// Every overlay's pending load is cancelled. Only the active overlays restart at
			// IMMEDIATE priority and are hidden until LateUpdate reveals them.
			for(int ii = 0; ii < m_ItemOptions.Length; ii++)
			{
				m_ItemOptions[ii].CancelLoad();
				if (m_ItemOptions[ii].gameObject.activeInHierarchy) {
					m_ItemOptions[ii].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
					m_ItemOptions[ii].SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
					m_ItemOptions[ii].GetComponent<UnityEngine.Renderer>().enabled = false;
				} else {
					// アイテムのアイコン置き換えで非表示にしてあったもの
				}

			}

		}

		// お金アイコンの位置調整
		int priceLength = Util.Number2StringComma(m_Price).Length;

		// The range check keeps the index inside NORMAL_PRICE_POS's 11 entries. A longer price
		// text leaves the icons wherever they were.
		if(1 <= priceLength && priceLength <= 11)
		{

			// お金の種類でアイコンとテキストの位置調整
			UnityEngine.Vector3 pos = NORMAL_PRICE_POS[priceLength-1];
			m_NormalPrice.icon.transform.localPosition = pos;
			// Sale icons sit 50 units above and below the normal icon's position, so the before
			// and after prices stack around the same spot.
			m_SalePrice.iconBefore.transform.localPosition = new UnityEngine.Vector3(pos.x, pos.y+50, pos.z);
			m_SalePrice.iconAfter.transform.localPosition = new UnityEngine.Vector3(pos.x, pos.y-50, pos.z);
			m_subPriceIcon.transform.localPosition = m_NormalPrice.icon.transform.localPosition + UnityEngine.Vector3.down * 64;
		}

		// Runs for every shop type and rebuilds the option badges for the resolved item.
		OptionCheck(item);

		if ( itemParam != null )
		{
			// Product items get a taller layout. The sub-panel is enabled, texts move up, the icon
			// shrinks, and the borders grow.
			if( itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN ||
				itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB)
			{
				// データ取得
				FacilityDecoCsv.InnerClass deco = GameController.GetFacilityDecoParam(item);

				if( m_FacilityDecoBuyDialog != null )
				{
					// MAIN and SUB are checked separately, so exactly one half of the sub-panel is
					// enabled for a product item.
					if( itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN )
					{
						m_FacilityDecoBuyDialog.SetMainActive(true, item);
					}
					if( itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB )
					{
						m_FacilityDecoBuyDialog.SetSubActive(true, item);
					}
				}

				if( m_AkindoText != null )
				{
					m_AkindoText.transform.localPosition = new UnityEngine.Vector3(0, 300, -2);
				}

				if( m_NameText != null )
				{
					m_NameText.transform.localPosition = new UnityEngine.Vector3(0, 190.0f, -2);
				}

				if( m_IconTexture != null )
				{
					// The icon shrinks by 10 percent; for example, a scale of 2.0 becomes 1.8. It
					// is centred when the item is already in the player's box and shifted to x =
					// -150 otherwise.
					UnityEngine.Vector2 scale = m_IconTexture.scale;
					scale.x = scale.x * 0.9f;
					scale.y = scale.y * 0.9f;
					m_IconTexture.scale = scale;

					if (PlayerController.InBox (itemParam.Param [(int)item].ObjectName)) {
						m_IconTexture.transform.localPosition = new UnityEngine.Vector3 (0, 50, -1);
					} else {
						m_IconTexture.transform.localPosition = new UnityEngine.Vector3 (-150, 50, -1);
					}
				}

				if( m_DialogBorder != null )
				{
					m_DialogBorder.height = 700;
				}

				if( m_DialogInnerBorder != null )
				{
					m_DialogInnerBorder.height = 460;
				}

				// お金アイコンの位置調整
				UnityEngine.Vector3 moneyPos = m_NormalPrice.icon.transform.localPosition;
				// The icon is raised by 20 units, but any shop type other than FacilitySoldOut
				// then overwrites it with the fixed (0, 45, -1). The raise therefore only remains
				// in the sold-out case.
				moneyPos.y = moneyPos.y + 20;
				m_NormalPrice.icon.transform.localPosition = moneyPos;

				if(type != AkindoShopType.FacilitySoldOut)
				{

					m_NormalPrice.icon.transform.localPosition = new UnityEngine.Vector3(0, 45, -1);

					if( m_DialogYesBorder != null )
					{
						// The buttons move down to y = -270 to match the taller 700-unit border.
						m_DialogYesBorder.transform.localPosition = new UnityEngine.Vector3(160.6318f, -270f, -1f);
					}
					if( m_DialogNoBorder != null )
					{
						m_DialogNoBorder.transform.localPosition = new UnityEngine.Vector3(-129.917f, -270f, -8.549988f);
					}
				}
			}
		}

		// For product items this replaces the text SetDialog chose, because it runs after every
		// other text assignment in SetUI.
		if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_MAIN)
		{
			 m_AkindoText.SetText(GameString.GetString("AKINDO_PURCHASE_TEXT5"));
		}
		if(itemParam.Param[(int)item].ShopType == ShopType.PRODUCT_SUB)
		{
			 m_AkindoText.SetText(GameString.GetString("AKINDO_PURCHASE_TEXT6"));
		}

		switch(itemParam.Param[(int)item].CopyRightType)
		{
		case CopyRightType.NONE:
			m_CopyRightText.gameObject.SetActive(false);
			break;
		case CopyRightType.SNOOPY:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString("COPYRIGHT_PEANUTS");
			break;
		default:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString("COPYRIGHT_" + Enum.GetName(typeof(CopyRightType), itemParam.Param[(int)item].CopyRightType));
			break;
		}

		// This is the last step of SetUI; revealing the icon is left to LateUpdate.
		m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	/// <summary>
	/// 表示前の値設定(漁船用)
	/// </summary>
	public void SetUIFisheryBoat(ItemListParam.InnerClass param, UnityEngine.GameObject dialogShop, System.Action<ItemList> onTapAcceptButton, System.Action onTapCancelButton)
	{

		// Fills the boat purchase view by looking up child objects by path under "Purchase", so
		// every path used below must exist in the hierarchy. The price icon shows rubies when
		// price.isRuby is set and coins otherwise. This method does not change m_SelectItem,
		// m_Price or the stored callbacks.
		ItemList item = param.ObjectName;

		UnityEngine.Transform purchaseButtonArea = this.transform.FindChild("Purchase");

		ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(param.ObjectName);

		// アイテムの画像
		purchaseButtonArea.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(param.ObjectName);
		// アイテムの名前
		purchaseButtonArea.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());
		// 価格テキスト
		purchaseButtonArea.FindChild("PriceIcon").GetComponent<ItemIconSprite>().SetSprite((price.isRuby == false) ? ItemList.COIN : ItemList.RUBY);
		// The amount comes from GetPrice's count for the boat, not from m_Price.
		purchaseButtonArea.FindChild("PriceIcon/PriceText").GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(price.count));
		// ボタン名
		purchaseButtonArea.FindChild("FisheryBoatBuyButton/PurchaseText").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_EXTEND");
		purchaseButtonArea.FindChild("NonPurchaseBoatButton/NonPurchaseText").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTEXTEND");

		// ダイアログ開いたときのコールバックの再生成を防止する為に毎回上書きする
		purchaseButtonArea.FindChild("FisheryBoatBuyButton").GetComponent<ButtonManager>().CallBackClass = dialogShop;
		purchaseButtonArea.FindChild("NonPurchaseBoatButton").GetComponent<ButtonManager>().CallBackClass = dialogShop;

		// If the fishery level-up tutorial has not been completed, it is told that a new boat was
		// tapped.
		if ( !TutorialController.IsTutorialEnd( "LevelUpFishery" ) )
		{
			Tutorial_LevelUpFishery.OnTapNewBoat();
		}

	}

	/// <summary>
	/// ダイアログタイプで分岐
	/// </summary>
	private void SetDialog(ItemListParam itemParam, ItemList item, AkindoShopType type, bool extendCruiseShip)
	{
		// 落とし物ダイアログならボタンを減らせ、文章を変更
		if(itemParam.Param[(int)item].IsSiloItem == true)
		{
			// Default text is chosen by priority. Silo items come first, then animals on the
			// second map, then the general purchase text. The special cases further down may
			// replace it.
			m_AkindoText.SetTextByKeyString ("AKINDO_LOST_PURCHASE_TEXT");
		}
		// ISLAND2での動物用テキスト
		else if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP && ItemUtility.IsAnimalAllItem(item)) {
			m_AkindoText.SetTextByKeyString ("ISLAND2_PURCHASE_ANIMAL");
		}
		else
		{
			m_AkindoText.SetTextByKeyString ("AKINDO_PURCHASE_TEXT");
		}
		m_NotBuyButtonText.SetTextByKeyString ("SHOP_NOTBUY");
		m_BuyButtonText.SetTextByKeyString ("SHOP_BUY");

		// Both buttons are shown, and only the buy button is positioned from m_ButtonPosition. The
		// sold-out case at the end hides the buy button again.
		m_BuyButton.SetActive(true);
		m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
		m_NotBuyButton.SetActive(true);
		m_NormalPrice.icon.gameObject.SetActive (true);
		m_NormalPrice.price.gameObject.SetActive (true);
		// This only toggles which block is visible. The texts for both blocks are filled after the
		// currency is chosen.
		if(ShopItemDiscountController.I.IsDiscountEnable(item))
		{
			m_NormalPrice.parent.SetActive(false);
			m_SalePrice.parent.SetActive(true);
		}
		else
		{
			m_NormalPrice.parent.SetActive(true);
			m_SalePrice.parent.SetActive(false);
		}

		// All candidate prices are read first, because the currency choice below compares several
		// of them.
		int coinPrice = GameController.GetCoinPrice(item);
		int rubyPrice = GameController.GetRubyPrice(item);
		int catMoneyPrice = GameController.GetCatCoinPrice(item);
		int eventId = GameController.GetEventId(item);
		int eventCurrencyPrice = GameController.GetEventCurrencyPrice(item);

		// どのお金を表示させるのか
		if (eventId > 0)
		{
			// The currency is chosen by priority. An event id above 0 uses the event currency;
			// otherwise a cat price above 0 with a coin price of 0 uses cat coins; otherwise a
			// coin price of -1 uses rubies; otherwise coins are used. For example, coin 0 and cat
			// 50 shows 50 cat coins, while coin 0 and cat 0 shows a coin price of 0.
			m_Price = eventCurrencyPrice;

			// Event ids 1 to 3 each set their own icon, and ids 2 and 3 load theirs dynamically
			// and report the blit. Any other positive id keeps the icon's current sprite and only
			// gets the 0.6 scale below.
			switch (eventId)
			{
			case 1:	SpriteUtility.SetSpriteFromName(m_NormalPrice.icon, "IconAtlasSnoopyCoin", ItemMaterialType.Default);	break;
			case 2:
				m_NormalPrice.icon.CancelLoad();
				SpriteUtility.SetSpriteFromName(m_NormalPrice.icon, "Item1908", ItemMaterialType.Default);
				m_NormalPrice.icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_NormalPrice.icon, "Item1908");
				break;
			case 3:
				m_NormalPrice.icon.CancelLoad();
				SpriteUtility.SetSpriteFromName(m_NormalPrice.icon, "IconAtlasGk", ItemMaterialType.Default);
				m_NormalPrice.icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_NormalPrice.icon, "IconAtlasGk");
				break;
			}

			m_NormalPrice.icon.scale = new UnityEngine.Vector2 (0.6f, 0.6f);
		}
		else if (catMoneyPrice > 0 && coinPrice == 0)
		{
			m_Price = catMoneyPrice;
			// This sprite comes straight from the UI atlas instead of going through SpriteUtility.
			m_NormalPrice.icon.SetSprite (UIController.sInstance.m_UIAtlas, UIController.sInstance.m_UIAtlas.GetIndexByName ("NyanCoin") );
			m_NormalPrice.icon.scale = new UnityEngine.Vector2 (0.6f, 0.6f);
		}
		else if( coinPrice == -1)
		{
			m_Price = rubyPrice;

			SpriteUtility.SetSpriteFromName( m_NormalPrice.icon, "IconAtlasRuby", ItemMaterialType.Default);
			m_NormalPrice.icon.scale = new UnityEngine.Vector2 (1f, 1f);

		}
		else
		{
			m_Price = coinPrice;

			SpriteUtility.SetSpriteFromName( m_NormalPrice.icon, "IconAtlasCoin", ItemMaterialType.Default);
			m_NormalPrice.icon.scale = new UnityEngine.Vector2 (1f, 1f);
		}
		// Whatever currency was chosen, the normal block shows m_Price.
		m_NormalPrice.price.SetText(Util.Number2StringComma(m_Price));

		// The before price always shows BuyMoney, even when the after price is in another
		// currency.
		m_SalePrice.priceBefore.SetText(Util.Number2StringComma(GameController.sInstance.m_ItemList.Param[(int)item].BuyMoney));
		m_SalePrice.priceAfter.SetText(Util.Number2StringComma(m_Price));

		// サブプライスの表示
		if (catMoneyPrice > 0 && coinPrice != 0)
		{
			// The sub price appears when the item has a cat price and a nonzero coin price, and a
			// coin price of -1 counts as nonzero. For example, coin 100 and cat 5 shows 100 coins
			// as the main price with 5 cat coins below.
			m_subPriceText.gameObject.SetActive(true);
			m_subPriceIcon.gameObject.SetActive(true);
			m_subPriceText.SetText(Util.Number2StringComma(catMoneyPrice));

			SpriteUtility.SetSpriteFromName(m_subPriceIcon, "NyanCoin", ItemMaterialType.Default);
			m_subPriceIcon.scale = new UnityEngine.Vector2 (0.65f, 0.65f);
		}
		else
		{
			m_subPriceText.gameObject.SetActive(false);
			m_subPriceIcon.gameObject.SetActive(false);
		}

		m_NameText.SetTextByKeyString( ItemNameCache.ToStringCache(itemParam.Param[(int)item].ObjectName) );
		m_NameText.transform.localPosition = new UnityEngine.Vector3(0.0f, 115.0f, -2);

		// アイテム名の文字数が多いとフォントを小さく
		int maxTextLengthInline = 0;
		// Measures the longest line of the displayed name. For example, a two-line name with lines
		// of 3 and 4 characters gives 4, so the size stays at 11; a longest line of 23 or more
		// characters drops the size to 9.
		foreach(string str in m_NameText.m_TextMesh.text.Split(new char[] {'\n'}))
		{
			maxTextLengthInline = UnityEngine.Mathf.Max(maxTextLengthInline, str.Length);
		}


		if( 23 <= maxTextLengthInline )
		{
			m_NameText.m_TextMesh.characterSize = 9;
		}
		else
		{
			m_NameText.m_TextMesh.characterSize = 11;
		}

		// Sets the sprite source. The bulk variants reuse their base item's sprite, and the
		// sold-out subpart count below also reads this substituted value.
		ItemList textureItem = item;

		// 同じ見た目のもので売ってるやつはここで変換
		switch(item)
		{
		case ItemList.AX10:
			textureItem = ItemList.AX;
			break;
		case ItemList.PICKAX10:
			textureItem = ItemList.PICKAX;
			break;
		}

		m_IconTexture.dynamicAtlasAutoLoad = false;
		m_IconTexture.loadAsync = true;
		// 読み込んでたら一旦キャンセル
		m_IconTexture.CancelLoad();
		SpriteUtility.SetItemSprite3(m_IconTexture, textureItem, ItemMaterialType.Default );

		m_IconTexture.color = new UnityEngine.Color (1f, 1f, 1f);
		// The colour is reset to white first so the icon starts from neutral. ColorVariationDeco
		// then receives the real item, not textureItem.
		GameController.ColorVariationDeco(item, m_IconTexture);
		//アイテムを透明にして、動的に読み込み、フェードイン
		m_IconTexture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		m_IconTexture.SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;

		// DynamicSprite用はDatamicMesh
		if ( m_IconTexture.atlas != null )
		{
			if ( m_DynamicMesh == null )
			{
				m_DynamicMesh = new UnityEngine.Mesh();
			}
			m_IconTexture.meshFilter.mesh = m_DynamicMesh;
		}

		// The table lookup uses the real item and takes precedence. Otherwise the longer side is
		// fitted to 180; for example, width 60 and height 120 gives 180 / 120 = 1.5.
		UnityEngine.Vector2 scale = UnityEngine.Vector2.zero;
		// 制作された公式のものなので、スケール変数で、独自スケールを決める
		if ( ICON_TEXTURE_SCALE.TryGetValue((int)item, out scale) )
		{
			m_IconTexture.scale = scale;
		}
		else
		{
			float _scale = 0f;

			if( m_IconTexture.width - m_IconTexture.height < 0 ) {
				_scale = 180f/m_IconTexture.height;
			} else {
				_scale = 180f/m_IconTexture.width;
			}
			m_IconTexture.scale = new UnityEngine.Vector2( _scale, _scale );
		}

		// 増設ショップ追加オブジェクトを非表示
		ExtendShopIcon.gameObject.SetActive(false);
		// Both extension icons are hidden before the special cases below, which may show one of
		// them again.
		m_ExtendCruiseShipIcon.gameObject.SetActive(false);

		// アイテムのアイコン置き換え処理
		ShopIconHelper.ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);
		// Hidden again after the overlay helper runs, so LateUpdate stays in control of revealing
		// the icon.
		m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = false;

		// Same overlay reload as in SetUI's "get" path: every pending load is cancelled, and only
		// active overlays restart at IMMEDIATE priority.
		for(int ii = 0; ii < m_ItemOptions.Length; ii++)
		{
			m_ItemOptions[ii].CancelLoad();
			if (m_ItemOptions[ii].gameObject.activeInHierarchy) {
				m_ItemOptions[ii].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
				m_ItemOptions[ii].SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
				m_ItemOptions[ii].GetComponent<UnityEngine.Renderer>().enabled = false;
			} else {
				// アイテムのアイコン置き換えで非表示にしてあったもの
			}

		}

		// ねこの場合は特殊処理を記入
		if (item == ItemList.NYANKO)
		{
			// 値段をNYANKOのみ変更する
			m_Price = GameController.GetCoinPrice(item);
			// The special cases are mutually exclusive and run after the currency choice. This
			// branch and the shop extension branch both reset m_Price to the coin price and
			// rewrite the normal price text, but leave the price icon as chosen above.
			m_NormalPrice.price.SetText(Util.Number2StringComma(m_Price));

			m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT2");	// ◯こ目の引っ越しクルーバンを購入しますか？

			// NotBuyButtonのテキストを引っ越しし取りやめる時用に変更
			m_NotBuyButtonText.SetTextByKeyString ("SHOP_NOTMOVE");
			m_BuyButtonText.SetTextByKeyString ("SHOP_MOVE");
			m_NameText.SetTextByKeyString("SHOP_MOVE_NAME");
		}
		else if (item == ItemList.EXTENDSHOP)
		{
			// 増設可能であれば増設オブジェクトを表示
			ExtendShopIcon.gameObject.SetActive(true);
			// The extension icon is shown and then filled by UISet after the texts are changed.
			// Its first access may instantiate it.
			m_Price = GameController.GetCoinPrice(item);
			m_NormalPrice.price.SetText(Util.Number2StringComma(m_Price));

			m_AkindoText.SetTextByKeyString("AKINDO_EXTEND_SHOP_TEXT");

			m_NotBuyButtonText.SetTextByKeyString ("SHOP_NOTEXTEND");
			m_BuyButtonText.SetTextByKeyString ("SHOP_EXTEND");
			m_NameText.SetTextByKeyString("EXTENDTITLE");
			ExtendShopIcon.UISet();
		}
		else if (extendCruiseShip)
		{
			// The item icon is hidden because the cruise-ship extension icon stands in for it.
			m_ExtendCruiseShipIcon.gameObject.SetActive(true);

			m_AkindoText.SetTextByKeyString("AKINDO_EXTEND_SHIP_TEXT");

			m_NotBuyButtonText.SetTextByKeyString ("SHOP_NOTEXTEND");
			m_BuyButtonText.SetTextByKeyString ("SHOP_EXTEND");
			m_NameText.SetTextByKeyString("EXTENDTITLE");

			m_IconTexture.gameObject.SetActive(false);

			m_ExtendCruiseShipIcon.UISet();
		}
		else if (IsItemReposit(item))
		{
			// リポジットの場合は画面配置を変更
			m_IconTexture.transform.localPosition = new UnityEngine.Vector3(0, -20, -1);
			// The reposit layout centres the icon and hides the price icon and the sale block.
			// This branch is only reached when none of the earlier special cases matched.
			m_NormalPrice.icon.gameObject.SetActive(false);
			m_SalePrice.parent.SetActive(false);

			m_AkindoText.SetTextByKeyString("AKINDO_REPOSIT");

			m_NotBuyButtonText.SetTextByKeyString ("SHOP_NOTPUT");
			m_BuyButtonText.SetTextByKeyString ("SHOP_PUT");
		}

		// 施設に空きがないので買えない
		if(type == AkindoShopType.FacilitySoldOut)
		{
			// The sold-out case shows the facility level panel, hides the buy button and price
			// icon, and turns the cancel button into a close button placed at this shop type's
			// button position.
			m_FacilityDecoLevel.SetActive(true);
			m_NormalPrice.icon.gameObject.SetActive(false);
			m_BuyButton.SetActive(false);
			m_NotBuyButtonText.SetTextByKeyString("FACILITY_DECO_DIALOG_CLOSE");
			m_NotBuyButton.SetActive(true);
			m_NotBuyButton.transform.localPosition = m_ButtonPosition[(int)type];

			// 施設に装飾できるサブパーツの数
			int decoCount = GameController.GetFacilityDecoSubCount(textureItem, true);

			// Lights subpart indicators 1 to 3 up to decoCount; for example, a count of 2 turns on
			// SubDeco1 and SubDeco2 and turns SubDeco3 off. A missing child is skipped.
			for(int ii=0; ii < 3; ii++)
			{
				UnityEngine.Transform iconOnTransform = m_FacilityDecoLevel.transform.FindChild("SubDeco"+(ii+1)+"/IconOn");
				if(iconOnTransform != null)
				{
					if(ii < decoCount)
					{
						iconOnTransform.gameObject.SetActive(true);
					}
					else
					{
						iconOnTransform.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// リポジット対象のアイテムか
	/// </summary>
	/// <returns><c>true</c>, if item reposit was ised, <c>false</c> otherwise.</returns>
	/// <param name="item">Item.</param>
	private bool IsItemReposit(ItemList item)
	{
		// Returns true only for items already in the player's box whose shop type or item is in
		// the list below. Items that are not in the box are never treated as reposit items.
		if(PlayerController.InBox(item) == true)
		{
			ShopType type = m_ItemListParam.Param[(int)item].ShopType;

			if(ItemUtility.IsShopTypeDecoparts(type) ||
				type == ShopType.EVENTBREED ||
				type == ShopType.UPGRADEEVENT ||
				type == ShopType.PRODUCT_MAIN ||
				type == ShopType.PRODUCT_SUB ||
				type == ShopType.EASEL ||
				item == ItemList.FIELD ||
				item == ItemList.FLOWERBED ||
				item == ItemList.FLORISTFLOWERBOOK ||
				item == ItemList.FACILITYENHANCER ||
				item == ItemList.ACCESSORYSHOP ||
				TouchController.IsEventFacility(ItemNameCache.ToStringCache(item)) ||
				TouchController.IsFacility(ItemNameCache.ToStringCache(item)) )
			{
				return true;
			}
		}

		return false;
	}

	public void OptionCheck(ItemList item)
	{
		// The reset runs first so that badges and list entries from the previous item are cleared
		// before new ones are added.
		ResetOptionParam();

		// ねこ関連のオプション
		if ((GameController.sInstance.m_ItemList.Param[(int)item].OptionIconType & ShopOptionIconType.CAT) != 0)
		{
			// OptionIconType is a bit mask tested flag by flag. The fixed order of cat, move,
			// sound and tile, followed by the series checks, sets the order of m_OptionList and so
			// each badge's slot.
			m_OptionInvolvedWithCat.SetActive(true);
			m_OptionInvolvedWithCatText.SetTextByKeyString("SHOPADDCATTEXT");
			m_OptionList.Add(m_OptionInvolvedWithCat);
			m_OptionBgList.Add(m_OptionInvolvedWithCatBg);
		}

		// 動くデコパーツのオプション
		if ((GameController.sInstance.m_ItemList.Param[(int)item].OptionIconType & ShopOptionIconType.MOVE) != 0)
		{
			m_OptionMoveDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionMoveDecoParts);
			m_OptionBgList.Add(m_OptionMoveDecoPartsBg);
		}

		// 音の出るデコパーツのオプション
		if ((GameController.sInstance.m_ItemList.Param[(int)item].OptionIconType & ShopOptionIconType.SOUND) != 0)
		{
			m_OptionSoundDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionSoundDecoParts);
			m_OptionBgList.Add(m_OptionSoundDecoPartsBg);
		}

		// タイルのデコパーツのオプション
		if ((GameController.sInstance.m_ItemList.Param[(int)item].OptionIconType & ShopOptionIconType.TILE) != 0)
		{
			m_OptionTileDecoParts.SetActive(true);
			m_OptionList.Add(m_OptionTileDecoParts);
			m_OptionBgList.Add(m_OptionTileDecoPartsBg);
		}

		// 工事短縮対応
		if (EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null
		&& EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey(item)
		&& 0.0f < EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[item].eventRemaining)
		{
			// The badge appears while the event is running, except for facilities already in the
			// player's box. When the event condition fails, the reset has already hidden it.
			if (PlayerController.InBox(item) == true && TouchController.IsFacility(item.ToString()) == true) {
				m_OptionShortBuilding.SetActive(false);
			} else {
				m_OptionShortBuilding.SetActive(true);
			}
		}

		if(ShopItemDiscountController.I.IsDiscountEnable(item))
		{
			// The sale badge follows the same box and facility exception as the short-building
			// badge.
			if (PlayerController.InBox(item) == true && TouchController.IsFacility(item.ToString()) == true) {
				m_OptionSaleBuilding.SetActive(false);
			} else {
				m_OptionSaleBuilding.SetActive(true);
			}
		}

		// A fixed set of item names adds the same series badge. The switch reads ObjectName from
		// the item list entry rather than the item argument.
		switch(GameController.sInstance.m_ItemList.Param[(int)item].ObjectName) {
			case ItemList.FUNASSYIHOUSE:
			case ItemList.FUNASSYIDOME:
			case ItemList.FUNASSYISTAGE:
			case ItemList.FUNASSYIBALLOON:
			case ItemList.FUNASSYIARCH:
			case ItemList.FUNASSYIFOUNTAIN:
			case ItemList.FUNASSYIPEAR:
			case ItemList.FUNASSYITABLE:
			case ItemList.FUNASSYICHAIR:
			case ItemList.FUNASSYITRAMPOLINE:
			case ItemList.FUNASSYITRAMPOLINE2:
			case ItemList.FUNASSYICUSHION:
			case ItemList.FUNASSYIDOLL:
			case ItemList.FUNASSYISTAND:
			case ItemList.FUNASSYICLUSH:
			case ItemList.FUNASSYICOOL:
			case ItemList.FUNASSYIPARTYTABLE:
			case ItemList.FUNASSYISWING:
			case ItemList.FUNASSYIFACECUSHION:
			case ItemList.FUNASSYISHEET:
			case ItemList.FUNASSYIUMBRELLA:
			case ItemList.FUNASSYIPEAR2:

				m_OptionFunassyiDecoparts.SetActive(true);
				m_OptionList.Add(m_OptionFunassyiDecoparts);
				m_OptionBgList.Add(m_OptionFunassyiDecopartsBg);
				break;
		}

		// The three series checks are exclusive, so at most one of these badges is added and the
		// first match wins.
		if (PKidsSettings.I.IsPKidsDecoparts(item)) {
			// PKidsのやつ
			m_OptionPKidsDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionPKidsDecoparts);
			m_OptionBgList.Add(m_OptionPKidsDecopartsBg);
		} else if (GachapinSettings.I.IsGachapinDecoparts(item)) {
			// ガチャピンのやつ
			m_OptionGachapinDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionGachapinDecoparts);
			m_OptionBgList.Add(m_OptionGachapinDecopartsBg);
		} else if (MukkuSettings.I.IsMukkuDecoparts(item)) {
			m_OptionMukkuDecoparts.SetActive(true);
			m_OptionList.Add(m_OptionMukkuDecoparts);
			m_OptionBgList.Add(m_OptionMukkuDecopartsBg);
		}

		// オプションの数でレイアウトが異なるので配置など行う
		switch(m_OptionList.Count)
		{
			// Layout depends on how many badges were added. With three, every background takes
			// m_OptionBgHeight and the first badge added goes to the third position. With two or
			// one, the badges use the default positions. Zero badges, or more than three, keep the
			// positions ResetOptionParam set.
			case 3:
				foreach(exSpriteBorder border in m_OptionBgList)
				{
					border.height = m_OptionBgHeight;
				}
				m_OptionList[0].transform.localPosition = m_ThirdOptionPosition;
				m_OptionList[1].transform.localPosition = m_SecondOptionPosition;
				m_OptionList[2].transform.localPosition = m_FirstOptionPosition;
				break;
			case 2:
				m_OptionList[0].transform.localPosition = m_SecondOptionDefaultPosition;
				m_OptionList[1].transform.localPosition = m_FirstOptionDefaultPosition;
				break;
			case 1:
				m_OptionList[0].transform.localPosition = m_SecondOptionDefaultPosition;
				break;
		}
	}

	public void ResetOptionParam() {
		if(m_OptionList.Count != 0){
			m_OptionList.Clear();
		}
		if(m_OptionBgList.Count != 0){
			m_OptionBgList.Clear();
		}

		// The cat badge defaults to the second position and every other badge defaults to the
		// first. Backgrounds return to the default height because the three-badge layout changes
		// it.
		m_OptionInvolvedWithCat.transform.localPosition = m_SecondOptionDefaultPosition;
		m_OptionInvolvedWithCatBg.height = m_OptionBgDefaultHeight;
		m_OptionInvolvedWithCat.SetActive(false);
		m_OptionSoundDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionSoundDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionSoundDecoParts.SetActive(false);
		m_OptionTileDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionTileDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionTileDecoParts.SetActive(false);
		m_OptionMoveDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionMoveDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionMoveDecoParts.SetActive(false);
		m_OptionFunassyiDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionFunassyiDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionFunassyiDecoparts.SetActive(false);
		m_OptionGachapinDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionGachapinDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionGachapinDecoparts.SetActive(false);
		m_OptionMukkuDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionMukkuDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionMukkuDecoparts.SetActive(false);
		m_OptionPKidsDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionPKidsDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionPKidsDecoparts.SetActive(false);
		// These two badges are not in the lists, so they are hidden here directly.
		m_OptionShortBuilding.SetActive(false);
		m_OptionSaleBuilding.SetActive(false);

		// その他初期化
		HideFacilityDeco();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void LateUpdate () {
		// お金アイコン
		if ( m_NormalPrice.icon != null ) {
			// MeshFilter OFFなことがあるので
			if ( m_NormalPrice.icon.meshFilter.mesh == null ) {
				// A fresh mesh is created whenever the price icon's mesh filter has none, and this
				// check repeats every frame.
				m_NormalPrice.icon.meshFilter.mesh = new UnityEngine.Mesh();
			}
		}

		// アイテム画像
		if (m_IconTexture != null) {
			// The item icon can be revealed in two ways. A dynamic sprite is shown once its load
			// is complete and the blit is reported; the && order means NotifyBlitComplete is only
			// called after the load completes. A sprite from a non-dynamic atlas is shown at once
			// and committed. Both checks require the renderer to be off, so neither repeats once
			// the icon is visible.
			if ( m_IconTexture.IsLoadComplete()
			 && DynamicSpriteManager.NotifyBlitComplete(m_IconTexture)
			 && m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled == false )
			{
				m_IconTexture.UpdateDynamicAtlasMesh();
				m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = true;
			}

			if ( m_IconTexture.atlas != null
			&& m_IconTexture.atlas.dynamic == false
			&& m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled == false )
			{
				m_IconTexture.GetComponent<UnityEngine.Renderer>().enabled = true;
				m_IconTexture.Commit();
			}
		}

		// アイコンのオプション
		if (m_ItemOptions != null) {
			// Active overlays are revealed under the same load and blit conditions.
			// NotifyBlitComplete is checked last here, so it is only called for loaded overlays
			// that are still hidden.
			for (int ii = 0 ; ii < m_ItemOptions.Length ; ++ii) {
				if (m_ItemOptions[ii].gameObject.activeInHierarchy
				 && m_ItemOptions[ii].IsLoadComplete()
				 && m_ItemOptions[ii].GetComponent<UnityEngine.Renderer>().enabled == false
				 && DynamicSpriteManager.NotifyBlitComplete(m_ItemOptions[ii])
				) {
					m_ItemOptions[ii].UpdateDynamicAtlasMesh();
					m_ItemOptions[ii].GetComponent<UnityEngine.Renderer>().enabled = true;
				} else {
					// アイテムのアイコン置き換えで非表示にしてあったもの
				}
			}
		}
	}

	/// <summary>
	/// はいボタンクリック
	/// </summary>
	/// <param name="iButton">Button.</param>
	public void OnTappedAcceptButton(ButtonManager iButton)
	{
		// The accept callback is optional, but the tutorial is always told about the tap, with the
		// button name and the selected item's name.
		if(m_onTapAcceptButtonCallBack != null)
		{
			m_onTapAcceptButtonCallBack(m_SelectItem);
		}
		TutorialController.OnShopButtonReleased( iButton.name, m_SelectItem.ToString(), true );
	}
	public void SetOnTappedAcceptButtonCallBack(System.Action<ItemList> onTapAcceptButton = null)
	{
		// Replaces the handler set by SetUI; passing nothing clears it.
		m_onTapAcceptButtonCallBack = onTapAcceptButton;
	}

	/// <summary>
	/// いいえボタンクリック
	/// </summary>
	public void OnTappedCancelButton()
	{
		// The cancel callback runs before the dialog is closed without animation, looked up by
		// this object's name.
		if(m_onTapCancelButtonCallBack != null)
		{
			m_onTapCancelButtonCallBack();
		}
		UIController.CloseDialogNonAnimation(this.name, null);
	}
	public void SetOnTappedCancelButtonCallBack(System.Action onTapCancelButton = null)
	{
		// Replaces the cancel handler set by SetUI; passing nothing clears it.
		m_onTapCancelButtonCallBack = onTapCancelButton;
	}

	/// <summary>
	///  施設装飾詳細ダイアログを非表示
	/// </summary>
	private void HideFacilityDeco()
	{
		// Turns off both halves of the product sub-panel. It does nothing when the panel is not
		// assigned.
		if( m_FacilityDecoBuyDialog != null )
		{
			m_FacilityDecoBuyDialog.SetMainActive(false );
			m_FacilityDecoBuyDialog.SetSubActive(false );
		}
	}

	/// <summary>
	/// 開く開始前に呼び出し
	/// </summary>
	protected override void StartOpen()
	{
	}
	/// <summary>
	/// 開く処理アニメーションの呼び出し
	/// </summary>
	protected override void Open()
	{
	}
	/// <summary>
	/// 開く処理終了
	/// </summary>
	protected override void FinishOpen()
	{
	}

	/// <summary>
	/// 開ききった
	/// </summary>
	protected override void Opened()
	{
		// Once the dialog is fully open, it runs the base class's touch check.
		CheckTouch();
	}
	/// <summary>
	/// 閉じ始める前に呼び出し
	/// </summary>
	protected override void StartClose()
	{
		// Loads are cancelled and icons hidden as closing starts, so nothing keeps loading into a
		// dialog that is going away.
		CloseUI();
	}
	/// <summary>
	/// 閉まる処理アニメーションの呼び出し
	/// </summary>
	protected override void Close()
	{
	}
	/// <summary>
	/// 閉じ終わった
	/// </summary>
	protected override void FinishClose()
	{
		// Closing ends by deactivating the whole dialog object.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// インスタントで出すように
	/// </summary>
	protected override bool DontPlayOpenAnimation
	{
		get	{
			// Returning true makes the dialog appear instantly without an opening animation.
			return true;
		}
	}

	public override bool IsMoneyEnable()
	{
		// Always reports true to the base dialog.
		return true;
	}

}
