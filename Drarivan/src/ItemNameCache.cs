/*
 * Gives ItemList enum values cached names and a serializable wrapper. ToStringCache stores each
 * value's name in a static dictionary keyed by its integer, so ToString runs once per distinct
 * value. ItemListProperty keeps the enum and its name for serialization, and converts implicitly
 * to and from ItemList and to int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class ItemNameCache
{
	private static Dictionary<int, string> m_cache = new Dictionary<int, string>();

	public static string ToStringCache(this ItemList _item)
	{
		string value;
		if (m_cache.TryGetValue((int)_item, out value))
		{
			return value;
		}
		value = _item.ToString();
		// TryGetValue above ensures the key is absent here, so Add does not throw for a repeated
		// value.
		m_cache.Add((int)_item, value);
		return value;
	}
}

[Serializable]
public class ItemListProperty
{
	[SerializeField]
	private string enumValueString;
	[SerializeField]
	private ItemList enumValue;

	public ItemListProperty(ItemList value)
	{
		enumValue = value;
		enumValueString = value.ToString();
	}

	public override string ToString()
	{
		return enumValue.ToString();
	}

	public override int GetHashCode()
	{
		return enumValue.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		ItemListProperty itemListProperty = obj as ItemListProperty;
		// Only enumValue is compared, so a differing enumValueString does not affect equality,
		// matching GetHashCode.
		return itemListProperty != null && enumValue == itemListProperty.enumValue;
	}

	public static implicit operator ItemList(ItemListProperty property)
	{
		return property.enumValue;
	}

	public static implicit operator ItemListProperty(ItemList value)
	{
		return new ItemListProperty(value);
	}

	public static implicit operator int(ItemListProperty property)
	{
		return (int)property.enumValue;
	}
}
