/*
 * Rotates the assigned body about its local Z axis, zeroing X and Y, in the editor as well as at
 * runtime.
 */
using UnityEngine;

/**
*	スプリング View
*/
[    ExecuteInEditMode]
public class SpringView : MonoBehaviour {
	[    SerializeField]
	public GameObject body;

	public void SetSpringBodyRotate( float angle ) {
		body.transform.localEulerAngles = new Vector3(0,0,angle);
	}
}
