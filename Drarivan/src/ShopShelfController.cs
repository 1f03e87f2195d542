/*
 * Drives a scrolling shop from a fixed pool of seven shelf objects that is reused as the view
 * moves through a longer data list. Create lays the pool out vertically and records the top and
 * last shelves. ScrollShelfs then moves every shelf and moves any shelf that crosses a bound to
 * the opposite end, giving it the next or previous data entry. After a drag, Update keeps
 * scrolling with a decaying velocity, and a smoothstep coroutine scrolls to a chosen shelf. Close
 * clears new-item marks and destroys the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopShelfController : MonoBehaviour
{	
	/// <summary>
	/// shelfPrefab
	/// </summary>
	[SerializeField]
	private GameObject m_shopShelfPrefab = null;

	/// <summary>
	/// ShelfList
	/// </summary>
	private List<ShopShelf> m_shopShelfList = new List<ShopShelf>();
	private List<ShopShelf.Data> m_shelfDataList;

	private System.Action<int> m_onTapItemCallBack;
	private System.Action<string> m_onTapCategoryCallBack;

	/// <summary>
	/// Shelf i is created at local y = -350 * i, so the seven shelves span local y 0 to -2100.
	/// </summary>
	private readonly Vector3 SHELF_BASE_POSITION = new Vector3(-100f, 0f, -1f);
	private readonly int SHELF_NUM = 7;
	private readonly float SHELF_DIFF = 350f;

	/// <summary>
	/// Shelves crossing these bounds (3.5 spacings either way) are moved to the opposite end of the
	/// pool.
	/// </summary>
	private readonly float MAX_SHELF_POSITION_Y = 1225f;
	private readonly float MIN_SHELF_POSITION_Y = -1225f;

	private readonly float DUMMY_ITEM_POSITION_Y = 1500f;

	private readonly float AUTO_SCROLL_TIME = 1.2f;

	private IEnumerator m_autoScrollAction = null;

	private bool m_isReverb = false;
	private float m_reverbY = 0f;

	public bool IsAutoScroll {
		get { return m_autoScrollAction != null; }
	}

	[SerializeField]
	private ShopShelf m_topShelf;
	[SerializeField]
	private ShopShelf m_lastShelf;


	public ShopShelf TopShelf {
		get { return m_topShelf; }
	}

	private GameObject m_DummyShopItemObjects = null;
	private List<GameObject> m_DummyShopItem = new List<GameObject>();

	/// <summary>
	/// 新アイテムリスト
	/// </summary>
	private HashSet<ItemList> m_newItems = null;

	private void Update()
	{	
		UpdateReverb();
	}
	
	public void Create(List<ShopShelf.Data> shelfDataList, HashSet<ItemList> _newItems, System.Action<int> onTapItemCallBack, System.Action<string> onTapCategoryCallBack, int shelfStartIndex)
	{
		m_onTapItemCallBack = onTapItemCallBack;
		m_onTapCategoryCallBack = onTapCategoryCallBack;
		m_shelfDataList = shelfDataList;
		m_newItems = _newItems;

		StopAutoScroll();
		m_autoScrollAction = null;

		m_reverbY = 0f;
		m_isReverb = false;
		// m_lastShelf is the last pooled shelf that receives data; with an empty data list no
		// index matches and m_lastShelf keeps its previous value.
		int lastIndex = Mathf.Min(SHELF_NUM, shelfDataList.Count);
		int loopMax = SHELF_NUM;
		int shelfCreateStart = shelfStartIndex;
		// Clamps the start so the pool stays filled. With 10 entries and a start of 8, 8 > 3 gives
		// a start of 3, showing entries 3 to 9. With 5 entries, Max(0, -2) gives 0.
		if (shelfStartIndex < 0) {
			shelfCreateStart = 0;
		
		} else if(shelfStartIndex > shelfDataList.Count - SHELF_NUM){
			shelfCreateStart= Mathf.Max(0,shelfDataList.Count - SHELF_NUM);
		}
		
		for (int i = 0; i < loopMax; ++i) {
			GameObject shelfGameObject = GameObject.Instantiate (m_shopShelfPrefab);
			shelfGameObject.transform.parent = this.transform;
			shelfGameObject.transform.localPosition = SHELF_BASE_POSITION + new Vector3(0f, SHELF_DIFF * i * -1f, 0f);
			shelfGameObject.transform.localScale = Vector3.one;
			ShopShelf shelf = shelfGameObject.GetComponent<ShopShelf> ();
			// Pool shelves past the end of the data get null data.
			if(shelfDataList.Count > i + shelfCreateStart) {
				shelf.CreateShelf (this, shelfDataList [i + shelfCreateStart], m_newItems, OnTappedShopItem, CategoryButtonReleased);
			} else {
				shelf.CreateShelf (this, null, m_newItems, OnTappedShopItem, CategoryButtonReleased);
			}
			
			// Create appends to this list; only Close clears it.
			m_shopShelfList.Add (shelf);
			//一番上のシェルフ,一番下のシェルフを保持
			if (i == 0) {
				m_topShelf = shelf;
			}
			if(i == lastIndex - 1){
				m_lastShelf = shelf;
			}
		}
	}

	public void Close()
	{
		StopReverb ();
		if (m_shelfDataList != null) {
			foreach(var shelfData in m_shelfDataList){
				foreach(var itemData in shelfData.m_itemDataList){
					// Closing the shop removes every listed item from the player's new-item list.
					PlayerController.RemoveNewShopItemList((ItemList)itemData.m_itemId);
				}
			}
		}
		foreach(var shopShelf in m_shopShelfList)
		{
			shopShelf.Destroy();
		}
		
		m_shopShelfList.Clear();
	}
	
	/// <summary>
	/// move the shelfs
	/// </summary>
	/// <param name="moveVector">Move vector.</param>
	public void ScrollShelfs(Vector3 moveVector)
	{	
		if (m_topShelf == null || m_lastShelf == null) {
			return;
		}
		foreach (ShopShelf shopShelf in m_shopShelfList)
		{
			shopShelf.m_transform.position += moveVector;
		}
		
		// Positions are moved in world space but tested in local space. A recycled shelf takes the
		// entry after or before the current end shelf, and only while one exists, so the pool
		// stops at either end of the data.
		foreach (ShopShelf shopShelf in m_shopShelfList)
		{
			if (shopShelf.m_transform.localPosition.y >= MAX_SHELF_POSITION_Y) {
				int nextIndex = m_lastShelf.m_shopShelfData.m_index + 1;
				if (nextIndex < m_shelfDataList.Count) {
					shopShelf.m_transform.localPosition = m_lastShelf.m_transform.localPosition - new Vector3(0f, SHELF_DIFF, 0f);
					shopShelf.CreateShelf (this, m_shelfDataList [nextIndex], m_newItems, OnTappedShopItem, CategoryButtonReleased);
					m_lastShelf = shopShelf;

					// The scan starts from y 0, so only shelves above local y 0 can become the top
					// shelf; if none are, m_topShelf stays the recycled shelf.
					Vector3 maxAxisShelf = Vector3.zero;
					foreach (ShopShelf shelf in m_shopShelfList) {
						if (maxAxisShelf.y < shelf.m_transform.localPosition.y) {
							maxAxisShelf = shelf.m_transform.localPosition;
							m_topShelf = shelf;
						}
					}
				}

			} else if(shopShelf.m_transform.localPosition.y <= MIN_SHELF_POSITION_Y) {
				int nextIndex = m_topShelf.m_shopShelfData.m_index - 1;
				if (nextIndex >= 0) {
					shopShelf.m_transform.localPosition = m_topShelf.m_transform.localPosition + new Vector3(0f, SHELF_DIFF, 0f);
					shopShelf.CreateShelf (this, m_shelfDataList [nextIndex], m_newItems, OnTappedShopItem, CategoryButtonReleased);
					m_topShelf = shopShelf;

					// The same scan for the lowest shelf: only shelves below local y 0 can replace
					// m_lastShelf.
					Vector3 maxAxisShelf = Vector3.zero;
					foreach (ShopShelf shelf in m_shopShelfList) {
						if (maxAxisShelf.y > shelf.m_transform.localPosition.y) {
							maxAxisShelf = shelf.m_transform.localPosition;
							m_lastShelf = shelf;
						}
					}
				}
			}
		}
		// The latest step becomes the inertial velocity used by UpdateReverb.
		m_reverbY = moveVector.y;
		// The background moves opposite to the shelves and at a small scale; a step of 100 scrolls
		// it by -0.32.
		ShopDialog.sInstance.ScrollBackground (new Vector2 (0f, moveVector.y) * -0.0032f);
	}

	/// <summary>
	/// 
	/// 端の位置に移動させる
	/// 
	/// </summary>
	/// <param name="moveVector">Move vector.</param>
	public void MoveShelfs(Vector3 moveVector)
	{	
		foreach (ShopShelf shopShelf in m_shopShelfList)
		{
			shopShelf.transform.localPosition += moveVector;
		}
	}

	public void StartReverb()
	{	
		m_isReverb = true;
	}
	
	public void StopReverb()
	{	
		m_isReverb = false;
	}
	
	private void UpdateReverb()
	{			
		if (m_isReverb)
		{
            // The velocity shrinks by a tenth each frame; from 10 it takes 66 frames to fall to
            // 0.01 and stop.
            m_reverbY *= 0.9f;
                                                    
			ScrollShelfs(new Vector3(0f, m_reverbY, 0f));
            if (Mathf.Abs(m_reverbY) <= 0.01f) {
                StopReverb ();
            }


			// If the first data shelf has been pulled below local y 0, or the final one above it,
			// scrolling snaps back to that shelf.
			if (m_topShelf.m_transform.localPosition.y < 0f && m_topShelf.m_shopShelfData.m_index == 0) {
				AutoScrollToTargetShelf(m_topShelf.m_shopShelfData.m_index);
			}

			
			if (m_lastShelf.m_transform.localPosition.y > 0f && m_lastShelf.m_shopShelfData.m_index == m_shelfDataList.Count - 1) {
				AutoScrollToTargetShelf(m_lastShelf.m_shopShelfData.m_index);
			}
		}
	}
	
	/// <summary>
	/// 指定したシェルフへ移動
	/// </summary>
	/// <param name="targetShelfIndex">Target shelf index.</param>
	public void AutoScrollToTargetShelf(int targetShelfIndex)
	{
		// Distance in local units that would bring the target shelf to y 0. With the top shelf at
		// index 2 and y 100 and a target of 5: 3 * 350 - 100 = 950, since the target sits at 100 -
		// 1050 = -950.
		float target = (targetShelfIndex - m_topShelf.m_shopShelfData.m_index) * SHELF_DIFF - m_topShelf.m_transform.localPosition.y;
		m_isReverb = false;
		m_reverbY = 0f;
		// Cancels inertia and any running auto scroll so only one motion drives the shelves.
		StopAutoScroll();
		m_autoScrollAction = AutoScrollUpdate(AUTO_SCROLL_TIME, target);		
		StartCoroutine(m_autoScrollAction);
	}
	
	/// <summary>
	/// 指定したアイテムIDのシェルフへ移動
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void AutoScrollToTargetItem(int itemId)
	{
		// Each AutoScrollTo method below looks up a data index and does nothing when the lookup
		// returns -1.
		int targetShelfIndex = FindShelfIndexByItemId(itemId);
		
		if (targetShelfIndex >= 0)
		{
			AutoScrollToTargetShelf(targetShelfIndex);
		}
	}

	/// <summary>
	/// 指定したカテゴリータブのシェルフへ移動
	/// </summary>
	/// <param name="category">Category.</param>
	public void AutoScrollToTargetCategory(string category)
	{
		int targetShelfIndex = FindShelfIndexByCategory(category);
		
		if (targetShelfIndex >= 0)
		{
			AutoScrollToTargetShelf(targetShelfIndex);
		}
	}

	/// <summary>
	/// 指定したファイル名のシェルフへ移動
	/// </summary>
	/// <param name="category">File name.</param>
	public void AutoScrollToTargetFilename(string category)
	{
		int targetShelfIndex = FindShelfIndexByFilename(category);
		
		if (targetShelfIndex >= 0)
		{
			AutoScrollToTargetShelf(targetShelfIndex);
		}
	}

	/// <summary>
	/// 指定したバッジのシェルフへ移動
	/// </summary>
	/// <param name="badgeType">Badge type.</param>
	public void AutoScrollToTargetBadge(ShopShelfLayout.BadgeType badgeType)
	{
		int targetShelfIndex = FindShelfIndexByBadgeType(badgeType);
		
		if (targetShelfIndex >= 0)
		{
			AutoScrollToTargetShelf(targetShelfIndex);
		}
	}

	/// <summary>
	/// オートスクロール中断
	/// </summary>
	public void StopAutoScroll()
	{
		if (m_autoScrollAction != null)
		{
			// StopAllCoroutines stops every coroutine on this component, not just the auto scroll.
			StopAllCoroutines();
			StopCoroutine(m_autoScrollAction);
			m_autoScrollAction = null;
		}
	}

	private IEnumerator AutoScrollUpdate(float moveTime, float target) {
		float startTime = Time.time;
		float time = moveTime;
		float value = 0f;
		float movedValue = 0f; 

		// Ends when the time is up or when StopAutoScroll has cleared m_autoScrollAction.
		while((Time.time - startTime) <= time && m_autoScrollAction != null){
			float t = (Time.time - startTime) / time;
			if (t > 1f) {
				t = 1f;
			}
			// Smoothstep easing: t = 0.25 gives 0.15625, t = 0.5 gives 0.5, so motion starts and
			// ends slowly.
			value = t * t * (3 - 2 * t);
			// Only the change since the last frame is passed on, because ScrollShelfs moves
			// relative to the current position.
			float moveValue = (value * target) - movedValue;

			ScrollShelfs(Vector3.up * moveValue);
			movedValue = value * target;
			// Clears the velocity ScrollShelfs just stored, so the auto scroll leaves no inertia
			// behind.
			m_reverbY = 0f;

			yield return null;
		}

		if (m_autoScrollAction != null) {
			// After a normal finish, adds the remainder so the total movement equals the target
			// exactly.
			ScrollShelfs(Vector3.up * (target - movedValue));
			m_autoScrollAction = null;
		}
	}
	
	/// <summary>
	/// アイテムがタッチされた時
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void OnTappedShopItem(int itemId)
	{
		if (m_onTapItemCallBack != null)
		{
			m_onTapItemCallBack(itemId);
		}
	}

	public void CategoryButtonReleased(string category)
	{
		if (m_onTapCategoryCallBack != null)
		{
			m_onTapCategoryCallBack(category);
		}
	}
	
	/// <summary>
	/// Each of these lookups returns the m_index of the first matching data entry, or -1. Each
	/// needs Create to have set the data list.
	/// </summary>
	public int FindShelfIndexByItemId(int itemId)
	{
		foreach (ShopShelf.Data shelfData in m_shelfDataList)
		{
			foreach (ShopItem.Data itemData in shelfData.m_itemDataList)
			{
				if (itemData.m_itemId == itemId)
				{
					return shelfData.m_index;
				}
			}
		}
		
		return -1;
	}

	public int FindShelfIndexByCategory(string category)
	{
		foreach (ShopShelf.Data shelfData in m_shelfDataList)
		{
			if (shelfData.m_category == category)
			{
				return shelfData.m_index;
			}
		}
		
		return -1;
	}

	public int FindShelfIndexByFilename(string name)
	{
		foreach (ShopShelf.Data shelfData in m_shelfDataList)
		{
			if (shelfData.m_fileName == name)
			{
				return shelfData.m_index;
			}
		}
		
		return -1;
	}


	public int FindShelfIndexByBadgeType(ShopShelfLayout.BadgeType badgeType)
	{
		// Shelf data holds the badge as text, so the enum's name is compared.
		string badgeTypeTxt = badgeType.ToString ();
		foreach (ShopShelf.Data shelfData in m_shelfDataList)
		{
			if (shelfData.m_badgeType == badgeTypeTxt)
			{
				return shelfData.m_index;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// 現在生成されているアイテムのTransform取得
	/// </summary>
	public Transform FindShopItem(int _itemID)
	{
		// Searches only the shelves currently built in the pool.
		foreach(ShopShelf shelf in m_shopShelfList)
		{
			Transform item = shelf.FindItemTransformByItemId(_itemID);
			if(item != null){
				return item;
			}
		}

		return null;
	}


	public Transform FindItemTransformByItemId(int itemId)
	{
		foreach (ShopShelf shopShelf in m_shopShelfList) {
			Transform trans = shopShelf.FindItemTransformByItemId(itemId);
			if(trans != null)
			{
				return trans;
			}
		}
		
		//ShopShelfに表示されていなければ、DummyのObjectを返す(ふきだしの生成等に利用)
		if (m_shelfDataList == null || m_shelfDataList.Count <= 0) {
			return null;
		}
		foreach (ShopShelf.Data shelfData in m_shelfDataList)
		{
			int itemNum = 0;
			bool isFind = false;
			foreach (ShopItem.Data itemData in shelfData.m_itemDataList)
			{
				if (itemData.m_itemId == itemId)
				{
					isFind = true;
					break;
				}
				// itemNum ends as the item's position within its shelf and sets the placeholder's
				// x offset.
				++itemNum;
			}
			
			if (!isFind)
			{
				continue;
			}
			if(m_topShelf == null || m_lastShelf == null){
				continue;
			}

			if (m_DummyShopItemObjects == null) {
				m_DummyShopItemObjects = new GameObject();
				m_DummyShopItemObjects.name = "DummyObjects";
				m_DummyShopItemObjects.transform.parent = this.transform;
				m_DummyShopItemObjects.transform.localPosition = SHELF_BASE_POSITION;
			}
			GameObject obj = null;
			Transform transformObj = m_DummyShopItemObjects.transform.Find (itemId.ToString ());
			if (transformObj != null) {
				
				obj = transformObj.gameObject;
			} else {
				obj = new GameObject ();
				transformObj = obj.transform;
				obj.name = itemId.ToString ();
				transformObj.parent = m_DummyShopItemObjects.transform;
			}

			if(shelfData.m_index < m_topShelf.m_shopShelfData.m_index) {
				// The shop icon item is centred at x 0 rather than aligned by its slot.
				if (itemId == (int)ItemList.BUY_01) {		// ショップアイコンだったら
					transformObj.localPosition = new Vector3 (0f, DUMMY_ITEM_POSITION_Y, 0f);
				} else {
					transformObj.localPosition = new Vector3(
						ShopShelf.BASE_POSITION_LEFT_ALIGMENT + ShopShelf.DICETANCE_LEFT_ALIGMENT * itemNum,
						DUMMY_ITEM_POSITION_Y, 
						0f
					);
				}
			} else {
				if (itemId == (int)ItemList.BUY_01) {		// ショップアイコンだったら
					transformObj.localPosition = new Vector3 (0f, DUMMY_ITEM_POSITION_Y * -1f, 0f);
				} else {
					transformObj.localPosition = new Vector3(
						ShopShelf.BASE_POSITION_LEFT_ALIGMENT + ShopShelf.DICETANCE_LEFT_ALIGMENT * itemNum,
						DUMMY_ITEM_POSITION_Y * -1f, 
						0f
					);
				}
			}
			m_DummyShopItem.Add (obj);
			return transformObj;
		}
		
		return null;
	}
}
