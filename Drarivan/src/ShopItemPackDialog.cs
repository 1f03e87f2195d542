/*
 * Shows a pack of items bought with rubies, with a confirmation panel and optional bonus items.
 * SetUp builds the item icons, title and price as in the coin variant, and also fills the bonus
 * tag and the confirmation text. PurchaseButton only opens the confirmation panel. ButtonYes,
 * guarded by m_isPurchase, calls PurchaseItem, which hands the charge to WebRequest.CheckRuby with
 * OnPurchaseFinished as the callback. On success, that callback grants the pack items plus one of
 * each bonus item listed for the pack, then runs the completion callback. Unlike the coin dialog,
 * nothing here closes the dialog after a purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopItemPackDialog : DialogBase
{
	//-----------------------------
	// 定数.
	//-----------------------------
	private static readonly float THREE_LINE_WIDTH = 250.0f;
	/// <summary>
	/// Half the spacing for a row of two items. Rows of three use ±THREE_LINE_WIDTH with a centre
	/// item at x 0.
	/// </summary>
	private static readonly float TWO_LINE_WIDTH = 160.0f;

	/// <summary>
	/// A single row sits at MIDDLE_POS_Y. Packs of four or five items use two rows, at UPPER_POS_Y
	/// and LOWER_POS_Y.
	/// </summary>
	private static readonly float UPPER_POS_Y = 66.0f;
	private static readonly float MIDDLE_POS_Y = -33.0f;
	private static readonly float LOWER_POS_Y = -132.0f;

	/// <summary> アイテム表示レイアウト </summary>
	private readonly Vector3[][] ITEM_LAYOUT = new Vector3[][]{
		new Vector3[]{	new Vector3( 0, MIDDLE_POS_Y, -1.0f),},

		new Vector3[]{	new Vector3( -TWO_LINE_WIDTH, MIDDLE_POS_Y, -1.0f),
						new Vector3( TWO_LINE_WIDTH, MIDDLE_POS_Y, -1.0f),},

		new Vector3[]{	new Vector3( -THREE_LINE_WIDTH, MIDDLE_POS_Y, -1.0f),
						new Vector3( 0, MIDDLE_POS_Y, -1.0f),
						new Vector3( THREE_LINE_WIDTH, MIDDLE_POS_Y, -1.0f),},

		new Vector3[]{	new Vector3( -TWO_LINE_WIDTH, UPPER_POS_Y, -1.0f),
						new Vector3( TWO_LINE_WIDTH, UPPER_POS_Y, -1.0f),
						new Vector3( -TWO_LINE_WIDTH, LOWER_POS_Y, -1.0f),
						new Vector3( TWO_LINE_WIDTH, LOWER_POS_Y, -1.0f),},

		new Vector3[]{	new Vector3( -THREE_LINE_WIDTH, UPPER_POS_Y, -1.0f),
						new Vector3( 0, UPPER_POS_Y, -1.0f),
						new Vector3( THREE_LINE_WIDTH, UPPER_POS_Y, -1.0f),
						new Vector3( -TWO_LINE_WIDTH, LOWER_POS_Y, -1.0f),
						new Vector3( TWO_LINE_WIDTH, LOWER_POS_Y, -1.0f),},
	};

	//-----------------------------
	// 変数.
	//-----------------------------
	[SerializeField]
	private UnityEngine.Object m_itemPrefab;
	[SerializeField]
	private Transform m_itemRoot;

	[SerializeField]
	private TextMeshHelper m_titleText;
	[SerializeField]
	private TextMeshHelper m_priceText;
	[SerializeField]
	private TextMeshHelper m_priceSubText;

	/// <summary>
	/// Confirmation panel. It is hidden at the end of SetUp, shown by PurchaseButton, and hidden
	/// again by ButtonNo or CloseButton.
	/// </summary>
	[SerializeField]
	private GameObject m_confirmRoot;
	[SerializeField]
	private TextMeshHelper m_confirmText;
	[SerializeField]
	private TextMeshHelper m_confirmRubyText;

	/// <summary>
	/// Bonus tag. It is shown only when m_bonusList has an entry for the pack.
	/// </summary>
	[SerializeField]
	private GameObject m_bonusTag;
	[SerializeField]
	private ItemIconSprite m_bonusItemIcon;
	[SerializeField]
	private TextMeshHelper m_bonusText;

	/// <summary>
	/// Item objects spawned by SetUp. They are destroyed in FinishClose.
	/// </summary>
	private List<GameObject> m_packItemList = new List<GameObject>();

	private ItemList m_packageID;
	private List<ItemData> m_items;

	/// <summary>
	/// Set when ButtonYes starts a purchase and cleared only in OnPurchaseFinished. Further Yes
	/// presses before the callback runs are ignored.
	/// </summary>
	private bool m_isPurchase = false;
	
	private Action m_onComplete = null;
	private Action m_onCancel = null;

	/// <summary>
	/// Extra items per pack ID. Every listed item is granted once on a successful purchase, but
	/// SetUp displays only the first one.
	/// </summary>
	private	Dictionary<ItemList, List<ItemList>> m_bonusList = new Dictionary<ItemList, List<ItemList>>{
		{ItemList.PACK_SECOND_ANI,new List<ItemList> {ItemList.SECONDANNIVAKINDOSTATUE}},
		{ItemList.PACK_THIRD_ANNI,new List<ItemList>{ItemList.ANIV3RDSAILOR}},
	};

	//-------------------------------------
	/// <summary>
	/// アイテムデータのクラス
	/// </summary>
	public class ItemData
	{
		public ItemList	itemList;
		public int		num;

		public ItemData(){}
	}

	
	//-------------------------------------
	/// <summary>
	/// ショップアイテム購入.
	/// </summary>
	public void SetUp(ItemList _packageID, List<ItemData> _items, Action _onComplete, Action _onCancel)
	{
		m_packageID = _packageID;
		m_items = _items;
		m_onComplete = _onComplete;
		m_onCancel = _onCancel;

		// 初期状態ではボーナスは会ったら表示するだけ
		m_bonusTag.SetActive (false);
			
		// Only the Ruby field is read from these parameters, for the displayed price. The amount
		// sent to CheckRuby comes from GetRubyPrice.
		ItemListParam.InnerClass itemList = GameController.GetItemParam(_packageID);

		// アイテム生成
		foreach(var data in _items)
		{
			// Each item starts at Vector3.back under the root. ReplaceItemIcon later moves it to
			// its slot.
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(m_itemPrefab);
			obj.transform.parent = m_itemRoot;
			obj.transform.localPosition = Vector3.back;
			obj.transform.localScale = Vector3.one;

			// The prefab must carry a ShopPackItem component, or this call fails on a null
			// reference.
			obj.GetComponent<ShopPackItem>().SetItem(data.itemList, data.num);
			m_packItemList.Add(obj);
		}

		// ボーナスの設定を上書き
		if (m_bonusList.ContainsKey (_packageID)) {
			// The tag was hidden earlier in SetUp, so it stays hidden when the entry is null or
			// empty.
			List<ItemList> bonusItemList = m_bonusList [_packageID];
			if (bonusItemList != null && bonusItemList.Count > 0) {
				// とりあえず先頭のみ対応
				ItemList bonusItemID = bonusItemList [0];

				m_bonusTag.SetActive (true);
				m_bonusItemIcon.SetSprite (bonusItemID);
				// Fixes the bonus icon size at 150×150.
				m_bonusItemIcon.SetScale (new Vector2(150,150));
				// The bonus item's name, looked up by its enum name, fills the placeholder in the
				// ITEM_PACK_BONUS format string.
				m_bonusText.SetText (string.Format (GameString.GetString ("ITEM_PACK_BONUS", false, true), GameString.GetString (bonusItemID.ToString (), false, true)));
  			}
		}

		// アイテム名の設定.
		string packTitle = ItemNameCache.ToStringCache(_packageID) + "_PACK";
		// The title key is the cached pack name plus "_PACK". If no such string exists, the
		// generic pack title is used.
		if(GameString.HasString(packTitle))
		{
			m_titleText.SetText( GameString.GetString(packTitle, false, true));
		}
		else
		{
			m_titleText.SetText( GameString.GetString("ITEM_PACK_TITLE", false, true));
		}
		
		// テキスト設定
		m_priceSubText.SetText(GameString.GetString("ITEM_PACK_TOTAL_PRICE", false, true));
		// The confirmation text takes the pack name, looked up by its enum name.
		m_confirmText.SetText(string.Format(GameString.GetString("ITEM_PACK_PURCHASE_CONFIRM", false, true), GameString.GetString(_packageID.ToString(), false, true)));

		// アイテム位置調整.
		ReplaceItemIcon();
		
		// 値段を表示.
		SetPrice(itemList.Ruby);

		// 確認メニュー表示OFF.
		m_confirmRoot.SetActive(false);
	}


	// ボタン押したとき通知.
	public override void ButtonReleased( ButtonManager iButton ){
		switch(iButton.name){
		case "PurchaseButton":
			// Only opens the confirmation panel. The purchase itself starts on ButtonYes.
			m_confirmRoot.SetActive(true);
			break;
		case "CancelButton":
			if(m_onCancel != null)
			{
				m_onCancel();
			}
			break;
		// Purchase path. m_isPurchase stops a repeated press from sending a second request.
		case "ButtonYes":
			if(!m_isPurchase)
			{
				m_isPurchase = true;
				PurchaseItem();
			}
			break;
		case "ButtonNo":
		// Both buttons only hide the confirmation panel.
		case "CloseButton":
			m_confirmRoot.SetActive(false);
			break;
		default:
			break;
		}
	}

	
	//--------------------------
	public override bool IsMoneyEnable()
	{
		return true;
	}

	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		// SetUp appends to m_packItemList without clearing it, so a reused dialog depends on this
		// cleanup to start empty.
		for(int i = 0; i < m_packItemList.Count; ++i)
		{
			UnityEngine.Object.Destroy(m_packItemList[i]);
		}
		m_packItemList.Clear();
		
		gameObject.SetActive(false);
	}
	//--------------------------

	/// <summary> アイテム表示を置き換え </summary>
	private void ReplaceItemIcon()
	{
		// Zero items, or more than five, only log an error. The items then stay at their spawn
		// position.
		if ( m_packItemList.Count <= 0 ||
			 m_packItemList.Count > ITEM_LAYOUT.Length )
		{
			Debug.LogError( "Item Pack is Over." );
			return;
		}

		// アイテム個数に応じた配置レイアウトを取得
		Vector3[] layout = ITEM_LAYOUT[m_packItemList.Count - 1];
		// The layout row is picked by item count minus one. For example, 5 items use row 4: three
		// items at y 66 (x -250, 0, 250) and two at y -132 (x ±160).
		for(int i = 0; i < m_packItemList.Count; ++i)
		{
			m_packItemList[i].transform.localPosition = layout[i];
		}
	}
	

	/// <summary> 値段を設定 </summary>
	private void SetPrice( int _price )
	{
		string price = Util.Number2StringComma(_price);
		m_priceText.SetText( price );
		// The same formatted price is shown in the confirmation panel.
		m_confirmRubyText.SetText( price );
	}

	private void PurchaseItem()
	{
		// 確認処理はかませない.
		int price = GameController.GetRubyPrice(m_packageID);
		// No ruby is charged here. The outcome arrives through OnPurchaseFinished, and
		// m_isPurchase stays set until then.
		WebRequest.sInstance.CheckRuby( UseRubyType.shopitem_decoparts.ToString(), 
											             price.ToString(), 
														 m_packageID, 
														 false, 
														 OnPurchaseFinished);
	}

	private void OnPurchaseFinished(bool isSuccess)
	{
		// The flag is cleared before the result is checked, so a failure also allows another
		// attempt. On failure nothing else happens, and the confirmation panel stays open.
		m_isPurchase = false;
		
		if(isSuccess) 
		{
			// アイテム発行
			foreach(var data in m_items)
			{
				PlayerController.AddBoxItemList(data.itemList, data.num);
			}

			// ボーナスで渡すアイテムの処理を実施
			if (m_bonusList.ContainsKey (m_packageID)) 
			{
				List<ItemList> bonusItems = m_bonusList [m_packageID];
				
				// One of each listed bonus item is granted. The display in SetUp shows only the
				// first.
				foreach (ItemList bonusItemData in bonusItems) 
				{
					PlayerController.AddBoxItemList(bonusItemData, 1);
				}
			}
		
			if(m_onComplete != null)
			{
				m_onComplete();
			}
		}
	}
}
