/*
 * Turns a shelf's children on while the shelf lies within the UI camera's vertical view plus a
 * margin, and off outside it, checked each LateUpdate from the parent's and its own local y.
 */
using UnityEngine;

public class Shelf : MonoBehaviour {
	float cameraPositionY;
	[SerializeField] float mergin = 400f;
	float inCameraSize;
	bool beforeActive = false;
	int beforeChildCount = -1;
	
	void Awake(){
		Camera inCam = UICamera.Get ();
		// Example: an orthographicSize of 320 with the default margin of 400 gives 720, so shelves
		// with |y| below 720 stay active.
		inCameraSize = inCam.orthographicSize + mergin;
	}
	void LateUpdate(){
		_SetChildActive (_IsVisiable ());
	}
	bool _IsVisiable(){
		float y ;
		{
			Vector3 parentPosition = transform.parent.localPosition;
            y = parentPosition.y + transform.localPosition.y;
		}
		return Mathf.Abs (y) < inCameraSize;
	}
	void _SetChildActive(bool active){
		// Children are touched only when visibility or the child count has changed since the last
		// pass, so newly added children are also brought in line.
		if (active == beforeActive && transform.childCount == beforeChildCount) {
			return;
		}
		beforeActive = active;
		beforeChildCount = transform.childCount;
        foreach (Transform child in transform)
        {
			GameObject go = child.gameObject;
			// SetActive is called only for children whose state differs.
			if(go.activeSelf ^ active){
				go.SetActive(active);
			}
		}
	}
	public void ForceSetChildActive(){
		// Clears the cached state so the next LateUpdate reapplies visibility to any children
		// present.
		beforeActive = false;
		beforeChildCount = 0;
	}
}
