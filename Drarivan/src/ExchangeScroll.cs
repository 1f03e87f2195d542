using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroll list that shows exchange entries as shelves. Each shelf is one line that has at least one
/// object, and shelves are numbered across all groups in order. The first shelf of each group also
/// carries that group's badge.
/// </summary>
public class ExchangeScroll : ScrollControllerBase
{
	[SerializeField]
	private GameObject m_badgePrefab;

	[SerializeField]
	private exGUIBorder[] m_borderList;

	private ExchangeDataModel m_data;

	/// <summary>
	/// Index i holds the shelf number of group i's first shelf, or -1. OnShelfCreated searches this
	/// list to decide which shelf gets a badge.
	/// </summary>
	private List<int> m_shelfTopNo = new List<int>();

	private Action<CommonIcon> m_onTapped;

	/// <summary>
	/// Number of usable lines across all groups. IsCreateShelf accepts shelf numbers from 0 to this
	/// minus one.
	/// </summary>
	private int m_totalShelfCount;

	/// <summary>
	/// Call this before any shelves are created, because IsCreateShelf and OnShelfCreated rely on
	/// the count and numbering built here. Example: groups with 2, 0 and 3 usable lines give
	/// m_shelfTopNo [0, -1, 2] and a total of 5.
	/// </summary>
	public void SetData(ExchangeDataModel _data, Action<CommonIcon> _onTapped)
	{
		m_data = _data;
		m_onTapped = _onTapped;
		m_totalShelfCount = 0;
		m_shelfTopNo.Clear();
		for (int i = 0; i < m_data.groupList.Count; i++)
		{
			// Counts only lines with a non-empty objList, as GetLineData and GetGroupData do;
			// a group with no such line gets -1 so it never matches a shelf.
			int lineCount = 0;
			if (m_data.groupList[i].lineList != null)
			{
				foreach (ExchangeLine line in m_data.groupList[i].lineList)
				{
					if (line.objList != null && line.objList.Count > 0)
					{
						lineCount++;
					}
				}
			}
			m_shelfTopNo.Add(lineCount > 0 ? m_totalShelfCount : -1);
			m_totalShelfCount += lineCount;
		}
	}

	/// <summary>
	/// Reads the entry's isLimit again and applies it to every icon with that ID on the current
	/// shelves. A limited entry loses its collider and is shown as sold out.
	/// </summary>
	public void UpdateData(int _exchangeID)
	{
		ExchangeObject exchangeData = GetExchangeData(_exchangeID);
		if (exchangeData == null)
		{
			return;
		}
		foreach (CommonShelf shelf in GetShelfList())
		{
			foreach (CommonIcon icon in shelf.GetIconList())
			{
				if (icon.GetID() == _exchangeID)
				{
					icon.EnableCollider(!exchangeData.isLimit);
					CommonPrice price = icon.GetComponent<CommonPrice>();
					if (price != null)
					{
						price.SetSoldout(exchangeData.isLimit);
					}
				}
			}
		}
	}

	/// <summary>
	/// Searches all groups, lines and objects in order and returns the first object with the ID, or
	/// null.
	/// </summary>
	private ExchangeObject GetExchangeData(int _exchangeID)
	{
		foreach (ExchangeGroup group in m_data.groupList)
		{
			foreach (ExchangeLine line in group.lineList)
			{
				foreach (ExchangeObject obj in line.objList)
				{
					if (obj.id == _exchangeID)
					{
						return obj;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only numbers inside the range counted by SetData build a shelf, so with zero usable lines no
	/// shelf is created.
	/// </summary>
	protected override bool IsCreateShelf(int no)
	{
		if (no < 0 || no > m_totalShelfCount - 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Resets the badge shelf so the object can be reused for another shelf number.
	/// </summary>
	protected override void OnShelfDeactivate(GameObject obj)
	{
		CommonBadgeShelf shelf = obj.GetComponent<CommonBadgeShelf>();
		shelf.Reset();
	}

	/// <summary>
	/// Builds shelf no from its line: one item per object, priced by that object's first source
	/// item and count.
	/// </summary>
	protected override void OnShelfCreated(GameObject obj, int no)
	{
		ExchangeLine lineData = GetLineData(no);
		ExchangeGroup groupData = GetGroupData(no);
		if (lineData == null || groupData == null)
		{
			Debug.Log("Group Data or Line Data is not Found.");
			return;
		}
		List<CommonShelf.ItemData> list = new List<CommonShelf.ItemData>();
		for (int i = 0; i < lineData.objList.Count; i++)
		{
			CommonShelf.ItemData itemData = new CommonShelf.ItemData();
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(lineData.objList[i].layout.showID);
			itemData.id = lineData.objList[i].id;
			itemData.itemIcon = lineData.objList[i].layout.showID;
			itemData.priceIcon = lineData.objList[i].itemList.sourceItems[0].itemID;
			itemData.price = lineData.objList[i].itemList.sourceItems[0].count;
			// Bait icons get a fixed 125 x 125 size. Silo or barn items scale their icon size by
			// 60 and all others by 100, so an item scale of 1.2 x 1 becomes 72 x 60 or 120 x 100.
			if (itemParam.ShopType == ShopType.FISHINGBAIT)
			{
				itemData.iconScale = new Vector2(125f, 125f);
			}
			else if (itemParam.IsSiloItem || itemParam.IsBarnItem)
			{
				itemData.iconScale = new Vector2(itemParam.IconScaleX, itemParam.IconScaleY) * 60f;
			}
			else
			{
				itemData.iconScale = new Vector2(itemParam.IconScaleX, itemParam.IconScaleY) * 100f;
			}
			itemData.isSoldOut = lineData.objList[i].isLimit;
			list.Add(itemData);
		}
		CommonShelf.Layout layout = (CommonShelf.Layout)lineData.layout.layoutType;
		// Moves the shelf to x -100 and keeps its y and z.
		obj.transform.localPosition = new Vector3(-100f, obj.transform.localPosition.y, obj.transform.localPosition.z);
		CommonBadgeShelf shelf = obj.GetComponent<CommonBadgeShelf>();
		shelf.Initialize(no, list, layout, m_onTapped);
		exSpriteBorder shelfBorder = shelf.GetShelfBorder();
		if (shelfBorder != null)
		{
			// The group's border is looked up by name. If no entry in m_borderList matches, the
			// shelf border is left unchanged.
			exGUIBorder border = GetBorder(groupData.layout.shelfName);
			if (border != null)
			{
				shelfBorder.SetBorder(border, shelfBorder.atlas);
				shelfBorder.color = groupData.layout.color;
				shelfBorder.Commit();
			}
		}
		// Only a shelf that is some group's first shelf gets a badge. The loop finds that group
		// and copies its badge settings.
		if (!m_shelfTopNo.Contains(no))
		{
			return;
		}
		for (int j = 0; j < m_shelfTopNo.Count; j++)
		{
			if (m_shelfTopNo[j] == no)
			{
				ExchangeGroup.Layout layout2 = m_data.groupList[j].layout;
				CommonBadge.InitData initData = new CommonBadge.InitData();
				initData.bgName = layout2.badgeName;
				initData.bgColor = layout2.badgeColor;
				initData.iconName = layout2.badgeIconName;
				initData.text = layout2.badgeText;
				initData.textColor = layout2.badgeTextColor;
				initData.labelText = layout2.labelText;
				initData.labelTextColor = layout2.labelTextColor;
				shelf.SetBadge(initData);
				break;
			}
		}
	}

	/// <summary>
	/// Walks the lines in the same order that SetData counts them, skipping empty groups and lines,
	/// so shelf no maps to the matching line. Returns null past the end.
	/// </summary>
	private ExchangeLine GetLineData(int no)
	{
		int lineIndex = 0;
		foreach (ExchangeGroup lineListGroup in m_data.groupList)
		{
			if (lineListGroup.lineList == null || lineListGroup.lineList.Count <= 0)
			{
				continue;
			}
			foreach (ExchangeLine lineData in lineListGroup.lineList)
			{
				if (lineData.objList == null || lineData.objList.Count <= 0)
				{
					continue;
				}
				if (lineIndex == no)
				{
					return lineData;
				}
				lineIndex++;
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the same walk as GetLineData but returns the group that holds line no.
	/// </summary>
	private ExchangeGroup GetGroupData(int no)
	{
		int lineIndex = 0;
		foreach (ExchangeGroup lineListGroup in m_data.groupList)
		{
			if (lineListGroup.lineList == null || lineListGroup.lineList.Count <= 0)
			{
				continue;
			}
			foreach (ExchangeLine lineData in lineListGroup.lineList)
			{
				if (lineData.objList != null && lineData.objList.Count > 0)
				{
					if (lineIndex == no)
					{
						return lineListGroup;
					}
					lineIndex++;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first border whose name matches exactly, or null.
	/// </summary>
	private exGUIBorder GetBorder(string name)
	{
		for (int i = 0; i < m_borderList.Length; i++)
		{
			if (m_borderList[i].name == name)
			{
				return m_borderList[i];
			}
		}
		return null;
	}
}
