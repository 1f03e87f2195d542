/*
 * Returns a stored 2D offset shifted by this object's local position.
 */
using UnityEngine;

public class IslandGroup : MonoBehaviour {
	public Vector2[] positions;
	public Vector2 GetPosition(int i){
		return this.positions[i] + (Vector2)this.transform.localPosition;
	}
}
