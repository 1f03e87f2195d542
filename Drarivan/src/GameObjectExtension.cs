using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// Puts the object under the parent and keeps its local position, rotation and scale as they were.
	/// </summary>
	public static void SetParent(this GameObject child, Transform parent)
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

	public static void SetlocalPosition(this GameObject obj, Vector3 position)
	{
		obj.transform.localPosition = position;
	}

	public static Vector3 GetlocalPosition(this GameObject obj)
	{
		return obj.transform.localPosition;
	}

	public static void SetlocalOneScale(this GameObject obj)
	{
		obj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Looks for the component on the object, then on each parent up to the root.
	/// </summary>
	public static T GetComponentInParents<T>(this GameObject obj) where T : Component
	{
		for (Transform t = obj.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}
}
