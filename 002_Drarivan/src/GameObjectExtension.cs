using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// Puts the object under the parent and keeps its local position, rotation and scale as they were.
	/// </summary>
	public static void SetParent(GameObject child, Transform parent)
	{
		Transform t = child.transform;
		Vector3 pos = t.localPosition;
		Quaternion rot = t.localRotation;
		Vector3 scale = t.localScale;
		t.parent = parent;
		t.localPosition = pos;
		t.localRotation = rot;
		t.localScale = scale;
	}
}
