// Stand-in for the ex2D plug-in's texture atlas asset: named elements with their rectangles on one material.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	[System.Serializable]
	public class Element
	{
		public string name;
		public string guid;
		public int originalWidth;
		public int originalHeight;
		public Rect trimRect;
		public Rect coords;
	}

	public List<Element> elements = new List<Element>();
	public Material material;
	// Small copy of the atlas texture read for touch hit tests.
	public Texture2D touchTexture;
	public bool dynamic;

	public int GetIndexByName(string name)
	{
		return elements.FindIndex(e => e.name == name);
	}

	public string GetGUIDByName(string name)
	{
		int i = GetIndexByName(name);
		return i < 0 ? null : elements[i].guid;
	}

	internal int GetIndexByGUID(string guid)
	{
		return elements.FindIndex(e => e.guid == guid);
	}

	public Element GetElementByGUID(string guid)
	{
		int i = GetIndexByGUID(guid);
		if (i < 0) throw new KeyNotFoundException("exAtlas " + name + " has no element " + guid);
		return elements[i];
	}
}
