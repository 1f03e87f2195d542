/*
 * Lays out one shop shelf. It reuses or instantiates an item object for each entry in a Data,
 * positions the items along the shelf and hides unused ones. It then styles the frame, badge,
 * label and category button from serialized layout lists matched by type name. Item taps and
 * category button releases go to the callbacks given to CreateShelf. CreateShelf can run again on
 * the same shelf because item objects are pooled by index in m_shopItemList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopShelf : MonoBehaviour
{
	/// <summary>
	/// These set the left edge and the step for plain items, so indexes 0 to 3 sit at x -360, -120,
	/// 120 and 360.
	/// </summary>
	public static readonly float BASE_POSITION_LEFT_ALIGMENT = -360.0f;
	public static readonly float DICETANCE_LEFT_ALIGMENT = 240.0f;

	[SerializeField] private GameObject m_shopItemPrefab;

	//棚タイプで可変
	[SerializeField] private ShopShelfCategoryButton m_categoryButton;
	[SerializeField] private exSpriteBorder m_ShelfSpriteBorder;

	[SerializeField] private GameObject m_BadgeObject;
	[SerializeField] private exSprite m_BadgeSprite;
	[SerializeField] private exSprite m_BadgeIconSprite;
	[SerializeField] private TextMeshHelper m_BadgeTextMeshHelper;

	[SerializeField] private GameObject m_LabelObject;
	[SerializeField] private TextMeshHelper m_LabelTextMeshHelper;
	[SerializeField] private exSpriteBorder m_LabelSpriteBorder;

	[SerializeField] private List<ShopShelfLayout.ShelfLayout> m_shelfLayoutList;
	[SerializeField] private List<ShopShelfLayout.BadgeLayout> m_badgeLayoutList;
	[SerializeField] private List<ShopShelfLayout.LabelLayout> m_labelLayoutList;
	

	private Transform m_transformCache;
	public Transform m_transform { get{ return m_transformCache ?? (m_transformCache = transform); } }

	/// <summary>
	/// Holds per-shelf values copied from a ShopLayoutModel; m_itemDataList starts empty.
	/// </summary>
	public class Data
	{
		public int m_index;
		public bool m_isDeploy;
		public string m_category;
		public string m_badgeName;
		public string m_badgeType;
		public string m_labelName;
		public string m_labelType;
		public string m_shelfType;
		public string m_fileName;
		public List<ShopItem.Data> m_itemDataList;

		public Data()
		{
		}

		public Data(ShopLayoutModel layout)
		{
			m_index = 0;
			m_category = layout.Category;
			m_isDeploy = layout.IsDeploy;
			// Each underscore becomes a line break in the badge text, so "A_B" shows on two lines.
			m_badgeName = layout.Name.Replace("_", "\r\n");
			m_badgeType = layout.BadgeType;
			m_labelName = layout.LabelName;
			m_labelType = layout.LabelType;
			m_shelfType = layout.ShelfType;
			m_fileName = layout.fileName;
			m_itemDataList = new List<ShopItem.Data>();
		}
	}

	private List<ShopItem> m_shopItemList = new List<ShopItem>();
	public Data m_shopShelfData;
	private Action<int> m_onTapItemCallBack;
	private Action<string> m_onTapCategoryCallBack;

	/*
	 * Method.
	 */
	public void CreateShelf(ShopShelfController controller, Data shelfData, HashSet<ItemList> _newItems, Action<int> onTapItemCallBack, Action<string> onTapCategoryCallBack)
	{
		// The data and callbacks are stored before the null check, so a null shelfData clears the
		// previous data and hides the shelf.
		m_shopShelfData = shelfData;
		m_onTapItemCallBack = onTapItemCallBack;
		m_onTapCategoryCallBack = onTapCategoryCallBack;

		if(shelfData == null)
		{
			gameObject.SetActive(false);
			return;
		}

		int _nums = shelfData.m_itemDataList.Count;
		int balance = 0;
		for (int i = 0; i < _nums; i++)
		{
			var _data = shelfData.m_itemDataList[i];
			GameObject _item;
			ShopItem m_item;

			// Items are pooled by index. An existing item in slot i is reused; otherwise a new one
			// is instantiated and appended.
			if (m_shopItemList.Count > i && m_shopItemList[i] != null)
			{
				_item = m_shopItemList[i].gameObject;
				m_item = m_shopItemList[i];
			}
			else
			{
				_item = GameObject.Instantiate(m_shopItemPrefab);
				m_item = _item.GetComponent<ShopItem>();
				m_shopItemList.Add(m_item);
			}

			var param = GameController.GetItemParam((ItemList)_data.m_itemId);

			_item.transform.parent = this.transform;
			_item.transform.localScale = Vector3.one;

			// Item id 35 is always centred, whatever its shop type.
			if (_data.m_itemId == 35)
			{
				_item.transform.localPosition = new Vector3(0, 0, 0);
				
			}			
			else if (param.ShopType == ShopType.ITEMPACK || param.ShopType == ShopType.ITEMPACK_COIN)
			{
				// A single pack is centred, and two packs sit at x -160 and 200. When there are
				// three, only index 0 is placed, at -240.
				if (_nums == 1)
				{
					_item.transform.localPosition = new Vector3(0, 0, 0);
				}
				else if (_nums == 2)
				{
					_item.transform.localPosition = new Vector3(-160.0f + 360.0f*i, 0, 0);
				}
				else if (_nums == 3 && i == 0)
				{
					_item.transform.localPosition = new Vector3(-240.0f, 0, 0);
					// balance moves later plain items one slot right. After a pack at index 0 of
					// three, item 1 lands at -360 + 240*2 = 120.
					balance++;
				}
				else
				{
					Debug.LogError("ItemPack max 2 per Shelf.");
				}
			}
			else
			{
				// Plain items are left-aligned at z -0.5; for example i 2 with balance 0 gives
				// -360 + 480 = 120.
				_item.transform.localPosition = new Vector3(BASE_POSITION_LEFT_ALIGMENT + DICETANCE_LEFT_ALIGMENT * (i+balance), 0, -0.5f);
			}

			m_item.Show(controller, i);
			// The new mark is set only when a non-null _newItems contains this item's id.
			m_item.SetItem(_data, _newItems != null && _newItems.Contains((ItemList)_data.m_itemId), OnTappedShopItem);
		}

		// 使われていないオブジェクトは非表示にしておく
		if(_nums < m_shopItemList.Count)
		{
			// Pooled items beyond this data's count are hidden, not destroyed, so a later shelf
			// with more items can reuse them.
			for(int i = _nums; i < m_shopItemList.Count; i++)
			{
				m_shopItemList[i].Hide();
			}
		}
		
		// Styling reads m_shopShelfData, which was set at the top of this method.
		SetShelfLayout();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Each layout list is searched for the first entry whose enum name equals the data's type
	/// string. If none matches, the frame keeps its current look and the badge is hidden.
	/// </summary>
	private void SetShelfLayout()
	{
		if (m_shopShelfData == null) return;
		string layoutType = m_shopShelfData.m_shelfType;
		ShopShelfLayout.ShelfLayout dataLayout = null;
		foreach (ShopShelfLayout.ShelfLayout layout in m_shelfLayoutList)
		{
			if (layout.m_shelfType.ToString().Equals(layoutType))
			{
				dataLayout = layout;
				break;
			}
		}
		if (dataLayout != null)
		{
			m_ShelfSpriteBorder.SetBorder(dataLayout.m_border, m_ShelfSpriteBorder.atlas);
			m_ShelfSpriteBorder.color = dataLayout.m_color;
		}

		//バッジバナレイアウト
		string badgeType = m_shopShelfData.m_badgeType;
		ShopShelfLayout.BadgeLayout badgeLayout = null;
		foreach(ShopShelfLayout.BadgeLayout layout in m_badgeLayoutList){
			if(layout.m_badgeType.ToString().Equals(badgeType)){
				badgeLayout = layout;
				break;
			}
		}
		if(badgeLayout != null){
			SpriteUtility.SetSpriteFromName3(m_BadgeSprite, badgeLayout.m_badgeImageName, ItemMaterialType.Default);
			m_BadgeSprite.color = badgeLayout.m_badgeColor;

			SpriteUtility.SetSpriteFromName3(m_BadgeIconSprite, badgeLayout.m_badgeIconImageName, ItemMaterialType.Default);
			m_BadgeIconSprite.color = badgeLayout.m_badgeIconColor;
			m_BadgeIconSprite.scale = new Vector2(badgeLayout.m_badgeIconScale, badgeLayout.m_badgeIconScale);

			m_BadgeTextMeshHelper.SetColor(badgeLayout.m_textColor);

			// The badge shows only when a layout matches and the badge name is non-empty.
			if(!string.IsNullOrEmpty(m_shopShelfData.m_badgeName)){
				m_BadgeSprite.gameObject.SetActive(true);
				m_BadgeTextMeshHelper.SetText(m_shopShelfData.m_badgeName);
			}else{
				m_BadgeSprite.gameObject.SetActive(false);
			}
			
		}else{
			m_BadgeSprite.gameObject.SetActive(false);
		}

		//ラベルバナレイアウト
		string labelType = m_shopShelfData.m_labelType;
		ShopShelfLayout.LabelLayout labelLayout = null;
		foreach(ShopShelfLayout.LabelLayout layout in m_labelLayoutList){
			if(layout.m_Type.ToString().Equals(labelType)){
				labelLayout = layout;
				break;
			}
		}

		// The label shows only for a matched type other than "NONE" with a non-empty name;
		// otherwise it is hidden.
		if ((labelType != null) && (labelLayout != null) && (m_shopShelfData.m_labelType != "NONE") && !string.IsNullOrEmpty(m_shopShelfData.m_labelName)) 
		{
			m_LabelObject.SetActive (true);
			m_LabelTextMeshHelper.SetColor (labelLayout.m_textColor);
			m_LabelTextMeshHelper.SetText (m_shopShelfData.m_labelName);
			m_LabelSpriteBorder.color = labelLayout.m_color;
		} else 
		{
			m_LabelObject.SetActive (false);
		}

		// Shelves that are not deployed show the category button with their file name's icon, and
		// deployed shelves hide it.
		if (!m_shopShelfData.m_isDeploy) {
			m_categoryButton.SetSprite(m_shopShelfData.m_fileName);
		}else{
			m_categoryButton.Hide();
		}
	}
	
	/// <summary>
	/// Calls Destroy on each pooled item, clears the data, then destroys this shelf's GameObject.
	/// </summary>
	public void Destroy()
	{
		foreach(var item in m_shopItemList)
		{
			item.Destroy();
		}

		m_shopShelfData = null;
		DestroyObject(gameObject);
	}

	/*
	 * Event.
	 */
	
	// アイテムが選ばれた時のイベント
	public void OnTappedShopItem(int itemId)
	{
		if(m_onTapItemCallBack != null){
			m_onTapItemCallBack(itemId);			
		}
	}

	public void CategoryButtonReleased()
	{
		if(m_onTapCategoryCallBack != null){
			// Passes this shelf's category string to the callback.
			m_onTapCategoryCallBack(m_shopShelfData.m_category);
		}
	}

	/// <summary>
	/// ショップアイテムを検索する
	/// </summary>
	/// <returns>The item transform by item identifier.</returns>
	/// <param name="itemId">Item identifier.</param>
	public Transform FindItemTransformByItemId(int itemId)
	{
		// Searches every pooled item, hidden ones included, and returns the first with a matching
		// id, or null.
		foreach (var item in m_shopItemList)
		{
			if (itemId == item.ItemId)
			{
				return item.transform;
			}
		}
		return null;
	}
}
