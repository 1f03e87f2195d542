/*
 * Marks a field for enum-style inspector display by finding an enum from its type name and
 * building both lookups between member names and their positions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnumPropertyAttribute : PropertyAttribute
{

	public readonly System.Type enumType;

	public readonly Dictionary<string, int> name2index;

	public readonly string[] index2name;

	public EnumPropertyAttribute(string enumTypeName)
	{
		// Type.GetType returns null for a name it cannot resolve, and Enum.GetValues then throws.
		this.enumType = System.Type.GetType(enumTypeName);
		this.name2index = new Dictionary<string, int>();
		var names = new List<string>();

		foreach (object value in System.Enum.GetValues(this.enumType))
		{
			var stringValue = value.ToString();
			// Two members with the same value give the same name twice, and Add throws on the
			// duplicate key.
			this.name2index.Add(stringValue, names.Count);
			names.Add(stringValue);
		}

		this.index2name = names.ToArray();
	}
}
