/*
 * Lays out a popup of harvest icons. SetUI picks the unlocked, harvestable function items that the
 * player's level has reached and orders them by unlock level. It then chooses one of three
 * background scales and position tables by how many items remain. Each item's rank in that order
 * picks its position slot, and every serialized icon with that item ID is placed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HarvestPopUpHelper : MonoBehaviour
{
	[Serializable]
	public class IconInfo
	{
		public exSprite m_icon;

		public ItemList m_itemID;
	}

	[SerializeField]
	private List<IconInfo> m_iconList;

	public exSprite m_Bg;

	/// <summary>
	/// Background scales, paired index for index with the three icon position tables below.
	/// </summary>
	private static Vector2[] m_BgScaleList = new Vector2[3]
	{
		new Vector2(1f, 1f),
		new Vector2(1.5f, 1.5f),
		new Vector2(2f, 2f)
	};

	private static Vector3[] m_IconPositionList1 = new Vector3[2]
	{
		new Vector3(-100f, 200f, -1f),
		new Vector3(-225f, 100f, -1f)
	};

	private static Vector3[] m_IconPositionList2 = new Vector3[5]
	{
		new Vector3(-100f, 275f, -1f),
		new Vector3(-230f, 200f, -1f),
		new Vector3(-330f, 90f, -1f),
		new Vector3(-240f, 330f, -1f),
		new Vector3(-360f, 215f, -1f)
	};

	private static Vector3[] m_IconPositionList3 = new Vector3[15]
	{
		new Vector3(-75f, 360f, -1f),
		new Vector3(-180f, 315f, -1f),
		new Vector3(-280f, 240f, -1f),
		new Vector3(-390f, 170f, -1f),
		new Vector3(-460f, 85f, -1f),
		new Vector3(-120f, 465f, -1f),
		new Vector3(-245f, 405f, -1f),
		new Vector3(-345f, 345f, -1f),
		new Vector3(-445f, 270f, -1f),
		new Vector3(-545f, 185f, -1f),
		new Vector3(-215f, 510f, -1f),
		new Vector3(-330f, 485f, -1f),
		new Vector3(-430f, 425f, -1f),
		new Vector3(-530f, 350f, -1f),
		new Vector3(0f, 0f, -1f)
	};

	public static int ICON_POSITION_SIZE_1_COUNT
	{
		get
		{
			return m_IconPositionList1.Count();
		}
	}

	public static int ICON_POSITION_SIZE_2_COUNT
	{
		get
		{
			return m_IconPositionList2.Count();
		}
	}

	public static int ICON_POSITION_SIZE_3_COUNT
	{
		get
		{
			return m_IconPositionList3.Count();
		}
	}

	public void SetUI()
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		List<ItemListParam.InnerClass> harvestItems = new List<ItemListParam.InnerClass>();
		List<ItemList> shownItems = new List<ItemList>();
		for (int i = 0; i < itemList.Param.Length; i++)
		{
			if (itemList.Param[i].ShopType == ShopType.FUNCTION)
			{
				if (FunctionController.I.IsFunctionUnlocked(itemList.Param[i].FunctionType) && HarvestUtil.IsHarvestEnable(itemList.Param[i].ObjectName))
				{
					harvestItems.Add(itemList.Param[i]);
				}
			}
		}
		// Sorted by ascending unlock level, so lower-level items take the earlier position slots.
		harvestItems.Sort((ItemListParam.InnerClass a, ItemListParam.InnerClass b) => a.UnLockLevel - b.UnLockLevel);
		for (int j = 0; j < harvestItems.Count; j++)
		{
			if (harvestItems[j].UnLockLevel <= PlayerController.GetLevel())
			{
				shownItems.Add(harvestItems[j].ObjectName);
			}
		}
		// All icons start hidden; only icons that match a shown item are turned back on below.
		for (int k = 0; k < m_iconList.Count; k++)
		{
			m_iconList[k].m_icon.gameObject.SetActive(false);
		}
		m_Bg.gameObject.SetActive(true);
		Vector3[] iconPositions = null;
		// More than 5 items use the 15-slot table, 3 to 5 use the 5-slot table, and 0 to 2 use the
		// 2-slot table; e.g. 4 items give scale 1.5 and positions from the second table.
		if (ICON_POSITION_SIZE_2_COUNT < shownItems.Count)
		{
			m_Bg.scale = m_BgScaleList[2];
			iconPositions = m_IconPositionList3;
		}
		else if (ICON_POSITION_SIZE_1_COUNT < shownItems.Count)
		{
			m_Bg.scale = m_BgScaleList[1];
			iconPositions = m_IconPositionList2;
		}
		else
		{
			m_Bg.scale = m_BgScaleList[0];
			iconPositions = m_IconPositionList1;
		}
		for (int l = 0; l < shownItems.Count; l++)
		{
			IEnumerable<IconInfo> enumerable = from o in m_iconList
				where o.m_itemID == shownItems[l]
				select o;
			foreach (IconInfo item in enumerable)
			{
				item.m_icon.gameObject.SetActive(true);
				// The transform scale is reset to one, so only the sprite scale from GetIconScale
				// sizes the icon.
				item.m_icon.transform.localScale = Vector3.one;
				item.m_icon.scale = GetIconScale(item.m_itemID);
				item.m_icon.transform.localPosition = iconPositions[l];
			}
		}
	}

	private Vector2 GetIconScale(ItemList item)
	{
		// Only COTTON is drawn smaller; every other item keeps unit scale.
		switch (item)
		{
		case ItemList.COTTON:
			return new Vector2(0.85f, 0.85f);
		default:
			return Vector2.one;
		}
	}
}
