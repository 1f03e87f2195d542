/*
 * Records what a worn accessory item brings: its Accessory components, the AccessoryPart flags it
 * covers, a special motion with its color, and a cached item-list lookup by GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターが装着しているIDを保持しとく用のスクリプト
/// </summary>
public class WearAccessoryInfo : MonoBehaviour
{
	[SerializeField]
	private List<Accessory> m_AccessoryList = new List<Accessory>();
	public List<Accessory> AccessoryList
	{
		get { return m_AccessoryList; }
	}
	[SerializeField]
	private CharaAnime m_SpecialMotion;
	public bool CatColorUse;
	public CharaAnime SpecialMotion
	{
		get { return m_SpecialMotion; }
		set { m_SpecialMotion = value; }
	}
	public Color CatColor = new Color(1.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color m_SpecialMotionColor = Color.white;
	public Color SpecialMotionColor
	{
		get { return m_SpecialMotionColor; }
		set { m_SpecialMotionColor = value; }
	}

	public Dictionary<string, Accessory> AccessoryDictionary
	{
		get
		{
			// Built fresh on every access and keyed by GameObject name; two accessories with the
			// same name make Dictionary.Add throw.
			var dic = new Dictionary<string, Accessory>();
			foreach (var accessory in AccessoryList)
			{
				if (accessory != null)
				{
					dic.Add(accessory.name, accessory);
				}
			}
			return dic;
		}
	}

	[SerializeField]
	List<AccessoryPart> m_AccessoryParts;

	public AccessoryPart Part
	{
		get {
			// ORs every listed part, so HEAD and EYE give HEAD|EYE; an empty list gives the zero
			// value.
			int parts = 0;
			foreach (var accessoryPart in m_AccessoryParts)
			{
				parts |= (int)accessoryPart;
			}
			return (AccessoryPart)parts;
		}
	}

	ItemList m_ItemList = ItemList.NONE;

	public ItemList ToItemList () {
		// Caches the name lookup; if the lookup returns NONE, it repeats on every call.
		if (m_ItemList == ItemList.NONE)
		{
			m_ItemList = GameController.GetItemNameByName(name);
		}
		return m_ItemList;
	}

	#region EditorGUI
	public void EditorAddAccessoryPart(AccessoryPart part)
	{
		// Keeps the list free of duplicate parts.
		if (m_AccessoryParts.Contains(part))
			return;

		m_AccessoryParts.Add(part);
	}

	public void EditorRemoveAccessoryPart(AccessoryPart part)
	{
		if (!m_AccessoryParts.Contains(part))
			return;

		m_AccessoryParts.Remove(part);
	}

	public List<AccessoryPart> EditorGetAccessoryPart()
	{
		return m_AccessoryParts;
	}
	#endregion
}
