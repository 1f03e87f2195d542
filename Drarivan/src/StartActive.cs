/*
 * When Start runs, activates the child transform named "Bg" if one exists.
 */
using UnityEngine;

public class StartActive : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Transform child = this.transform.FindChild ("Bg");
		if (child != null) {
			child.gameObject.SetActive(true);
		}
	}
}
