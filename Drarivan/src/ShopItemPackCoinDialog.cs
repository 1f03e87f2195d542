/*
 * Shows a pack of items bought with coins and carries out the purchase. SetUp stores the pack ID,
 * contents and callbacks, spawns one prefab per item under the item root, chooses a title string,
 * arranges the icons from ITEM_LAYOUT and shows the pack's BuyMoney price. PurchaseButton goes
 * through m_isPurchase into PurchaseItem. PurchaseItem deducts coins, adds each item to the box,
 * runs the completion callback and closes the dialog, or opens the money shortage caution if the
 * coins cannot be taken. FinishClose destroys the spawned items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopItemPackCoinDialog : DialogBase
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
	/// Item objects spawned by SetUp, in the same order as the item list. This dialog owns them and
	/// destroys them in FinishClose.
	/// </summary>
	private List<GameObject> m_packItemList = new List<GameObject>();

	private ItemList m_packageID;
	private List<ItemData> m_items;

	/// <summary>
	/// Guards against starting a second purchase while one is running. It is set on the button
	/// press and cleared at the end of PurchaseItem, on both the success and the failure path.
	/// </summary>
	private bool m_isPurchase = false;
	
	private Action m_onComplete = null;
	private Action m_onCancel = null;
	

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

		// Only BuyMoney is read from these parameters, for the displayed price. The amount
		// actually charged comes from GetCoinPrice in PurchaseItem.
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

		// アイテム名の設定.
		string packTitle = ItemNameCache.ToStringCache(_packageID) + "_PACK";
		// The title key is the cached pack name plus "_PACK", so a pack can have its own title. If
		// no such string exists, the generic coin pack title is used.
		if(GameString.HasString(packTitle))
		{
			m_titleText.SetText( GameString.GetString(packTitle, false, true));
		}
		else
		{
			m_titleText.SetText( GameString.GetString("ITEM_PACK_COIN_TITLE", false, true));
		}
		
		// テキスト設定
		m_priceSubText.SetText(GameString.GetString("ITEM_PACK_TOTAL_PRICE", false, true));

		// アイテム位置調整.
		ReplaceItemIcon();
		
		// 値段を表示.
		SetPrice(itemList.BuyMoney);
	}


	// ボタン押したとき通知.
	public override void ButtonReleased( ButtonManager iButton ){
		// Buttons are matched by their GameObject name. Any other name is ignored.
		switch(iButton.name){
		case "PurchaseButton":
			if(!m_isPurchase)
			{
				m_isPurchase = true;
				PurchaseItem();
			}
			break;
		case "CancelButton":
			if(m_onCancel != null)
			{
				m_onCancel();
			}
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
		// Zero items, or more items than ITEM_LAYOUT has rows (five), only log an error. The items
		// then stay at their spawn position.
		if ( m_packItemList.Count <= 0 ||
			 m_packItemList.Count > ITEM_LAYOUT.Length )
		{
			Debug.LogError( "Item Pack is Over." );
			return;
		}

		// アイテム個数に応じた配置レイアウトを取得
		Vector3[] layout = ITEM_LAYOUT[m_packItemList.Count - 1];
		// The layout row is picked by item count minus one. For example, 4 items use row 3: a 2×2
		// grid at x ±160 and y 66 / -132.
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
	}

	private void PurchaseItem()
	{
		// 代金を消費
		int price = GameController.GetCoinPrice(m_packageID);
		// Tag passed to AddMoney, built from the cached pack name.
		string shopType = "ShopDialog::default::" + ItemNameCache.ToStringCache(m_packageID);
		// The price is passed as a negative amount. A true result means the coins were taken, and
		// only then are the items granted.
		if(PlayerController.AddMoney(-price, false, shopType) == true)
		{
			// ダミーコイン減算
			PlayerController.AddDummyMoney(-price, true);
			// A spend is logged only when the price is non-zero.
			if( price != 0 )
			{
				WebRequest.sInstance.sendUseMoneyActionLog( price, m_packageID.ToString() );
			}

			// アイテム発行
			foreach(var data in m_items)
			{
				PlayerController.AddBoxItemList(data.itemList, data.num);
			}

			if(m_onComplete != null)
			{
				m_onComplete();
			}
			
			// Play SE
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Casher, -1 );
			// Closes this dialog by its own GameObject name.
			UIController.CloseDialog( name, null );
		}
		else
		{
			// 購入できないのでコイン屋さんへ誘導
			UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - price);
		}
		
		m_isPurchase = false;
	}
}
