// The start: the debug tools that the scenes held in a development build, the item atlas, and the GUI presses and typing.
using System;
using System.Linq;
using NyankoDebug;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	// The item icons' atlas: one dynamic atlas with an element per item ("Item" + its id in four digits, as SpriteUtility
	// asks for it) and one per fishing rod's broken picture (its BreakImageKey, which the rod box's icon shows by name), of a
	// plain size, trimmed to the whole of it (a sprite takes its size from the trim); its textures load through DynamicAtlas
	// (blank where no art is registered).
	const int ITEM_ICON_SIZE = 64;

	static partial void BuildBootDebug()
	{
		// The debug console lives on a lasting object while the build is not a release.
		if (!Property.release) Object.DontDestroyOnLoad(new GameObject("DebugCommandGUI").AddComponent<DebugCommandGUI>().gameObject);
	}

	static partial void BuildIslandDebug()
	{
		var gc = Object.FindObjectOfType<GameController>();
		if (!Property.release) gc.gameObject.AddComponent<DebugMenu>();
		var atlas = ScriptableObject.CreateInstance<exAtlas>();
		atlas.name = "ItemAtlas";
		atlas.dynamic = true;
		atlas.elements.AddRange(gc.m_ItemList.Param.Select(row => new exAtlas.Element { name = "Item" + row.ObjectId.ToString("D4"), originalWidth = ITEM_ICON_SIZE, originalHeight = ITEM_ICON_SIZE, trimRect = new Rect(0, 0, ITEM_ICON_SIZE, ITEM_ICON_SIZE) }));
		atlas.elements.AddRange(Rows<FishingRodParam.Param>("FishingRodParam").Select(rod => new exAtlas.Element { name = rod.BreakImageKey, guid = rod.BreakImageKey, originalWidth = ITEM_ICON_SIZE, originalHeight = ITEM_ICON_SIZE, trimRect = new Rect(0, 0, ITEM_ICON_SIZE, ITEM_ICON_SIZE) }));
		gc.itemAtlasList = new[] { atlas };
	}

	/// <summary>
	/// A press and release of the GUI control with this label (the n-th of that label in the last OnGUI pass) through the
	/// fed mouse; false when the last pass drew no such control.
	/// </summary>
	public static bool PressGUI(string label, int n = 0)
	{
		RunFrames(1);
		Rect[] places = EngineLoop.GUIControls(label);
		if (places.Length <= n) return false;
		var point = new Vector3(places[n].center.x, Screen.height - places[n].center.y, 0f);
		EngineLoop.FeedMouse(point, true, false);
		RunFrames(1);
		EngineLoop.FeedMouse(point, false, false);
		RunFrames(1);
		return true;
	}

	/// <summary>Types text on the next frame: Input.inputString and the focused GUI text field get it.</summary>
	public static void Type(string text)
	{
		EngineLoop.FeedText(text);
		RunFrames(1);
	}
}
