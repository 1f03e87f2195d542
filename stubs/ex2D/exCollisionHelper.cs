// Stand-in for the ex2D plug-in's collision helper: fits the box collider to its plane.
using UnityEngine;

public class exCollisionHelper : MonoBehaviour
{
	public bool autoResizeCollision;
	public bool autoLength;
	public float length = 0.2f;

	void LateUpdate()
	{
		if (!autoResizeCollision) return;
		var plane = GetComponent<exSpriteBase>();
		var box = GetComponent<BoxCollider>();
		if (plane == null || box == null) return;
		var r = plane.boundingRect;
		float depth = autoLength ? Mathf.Min(r.width, r.height) : length;
		box.center = new Vector3(r.center.x, r.center.y, 0);
		box.size = new Vector3(r.width, r.height, depth);
	}
}
