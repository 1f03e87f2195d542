/*
 * Lays out a row of CommonIcon slots across a fixed shelf width and pools them. m_iconList holds
 * every instance ever created, and m_freeIconList holds those free for reuse. Reset hides all
 * icons and marks them free. Initialize takes free icons first and instantiates a new one only
 * when none is left. Icon presses pass through OnPressedIcon to the shelf's callback. Without a
 * Reset between fills, earlier icons stay active and new ones are created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonShelf : MonoBehaviour
{
	public enum Layout
	{
		LEFT = 0,
		CENTER = 1,
		RIGHT = 2
	}

	public class ItemData
	{
		public int id;

		public ItemList itemIcon;

		public int price;

		public ItemList priceIcon;

		public Vector2 iconScale;

		public bool isSoldOut;
	}

	private static readonly string[] s_shelfList = new string[6] { "shop_tana_1", "shop_tana_2", "shop_tana_3", "shop_tana_4", "shop_tana_seizou", "shop_tana_sp" };

	[SerializeField]
	private float SHELF_WIDTH = 900f;

	[SerializeField]
	private int ICON_COUNT = 4;

	[SerializeField]
	private UnityEngine.Object m_iconPrefab;

	private List<CommonIcon> m_iconList = new List<CommonIcon>();

	private List<CommonIcon> m_freeIconList = new List<CommonIcon>();

	[SerializeField]
	private Transform m_iconRoot;

	[SerializeField]
	private exSpriteBorder m_shelfSprite;

	private Action<CommonIcon> m_onPressed;

	private int m_id;

	private GameObject m_parent;

	private Transform m_cacheTrans;

	public int ShelfID => m_id;

	public GameObject Parent => m_parent;

	public exSpriteBorder GetShelfBorder()
	{
		return m_shelfSprite;
	}

	public Transform CacheTrans => m_cacheTrans;

	private void Awake()
	{
		m_cacheTrans = base.transform;
	}

	public void SetParent(GameObject parent)
	{
		m_parent = parent;
	}

	public virtual void Reset()
	{
		m_freeIconList.Clear();
		for (int i = 0; i < m_iconList.Count; i++)
		{
			m_iconList[i].gameObject.SetActive(value: false);
			m_freeIconList.Add(m_iconList[i]);
		}
		m_id = -1;
		m_onPressed = null;
	}

	public void Initialize(int id, List<ItemData> _items, Layout _layout, Action<CommonIcon> _onPressed)
	{
		m_id = id;
		m_onPressed = _onPressed;
		float startX = 0f;
		// With the default 900 width and 4 icons, each slot is 225 wide.
		float slotWidth = SHELF_WIDTH / ICON_COUNT;
		switch (_layout)
		{
		case Layout.LEFT:
			// LEFT puts the first center at −(450 − 112.5) = −337.5, whatever the item count.
			startX = 0f - (SHELF_WIDTH / 2f - SHELF_WIDTH / ICON_COUNT / 2f);
			break;
		case Layout.CENTER:
			// CENTER with 3 items starts at −2·112.5 = −225, giving −225, 0 and 225.
			startX = ((_items.Count > 1) ? (0f - (_items.Count - 1) * (SHELF_WIDTH / ICON_COUNT / 2f)) : 0f);
			break;
		case Layout.RIGHT:
			// RIGHT with 3 items starts at 450 − 2·225 − 112.5 = −112.5, so the last item lands at
			// 337.5, the rightmost slot.
			startX = SHELF_WIDTH / 2f - (_items.Count - 1) * (SHELF_WIDTH / ICON_COUNT) - SHELF_WIDTH / ICON_COUNT / 2f;
			break;
		}
		for (int i = 0; i < _items.Count; i++)
		{
			CommonIcon commonIcon;
			if (m_freeIconList.Count > 0)
			{
				commonIcon = m_freeIconList[0];
				commonIcon.gameObject.SetActive(value: true);
				m_freeIconList.Remove(commonIcon);
			}
			else
			{
				GameObject iconObject = (GameObject)UnityEngine.Object.Instantiate(m_iconPrefab);
				commonIcon = iconObject.GetComponent<CommonIcon>();
				m_iconList.Add(commonIcon);
			}
			if (commonIcon != null)
			{
				commonIcon.CacheTrans.parent = m_iconRoot;
				commonIcon.CacheTrans.localPosition = new Vector3(startX + slotWidth * i, 0f, -1f);
				commonIcon.CacheTrans.localScale = Vector3.one;
				commonIcon.Initialize(this, _items[i].id, _items[i].itemIcon, _items[i].iconScale, OnPressedIcon);
				// Sold-out items get a disabled collider and a gray tint.
				commonIcon.EnableCollider(!_items[i].isSoldOut);
				// The price is set only when there is a currency icon and a nonzero price;
				// otherwise the icon's CommonPrice is left untouched.
				if (_items[i].priceIcon != ItemList.NONE && _items[i].price != 0)
				{
					CommonPrice commonPrice = commonIcon.GetComponent<CommonPrice>();
					if (commonPrice != null)
					{
						commonPrice.SetPrice(_items[i].priceIcon, _items[i].price, GameString.GetString("SHOP_SOLDOUT"), _items[i].isSoldOut);
					}
				}
			}
			else
			{
				Debug.LogError("IconPrefab is not have CommonIcon Script");
			}
		}
	}

	private void OnPressedIcon(CommonIcon _icon)
	{
		if (m_onPressed != null)
		{
			m_onPressed(_icon);
		}
	}

	/// <summary>
	/// Builds a new list on each call, holding the instances that are not in the free list.
	/// </summary>
	public List<CommonIcon> GetIconList()
	{
		List<CommonIcon> usedIcons = new List<CommonIcon>();
		foreach (CommonIcon icon in m_iconList)
		{
			if (!m_freeIconList.Contains(icon))
			{
				usedIcons.Add(icon);
			}
		}
		return usedIcons;
	}
}
