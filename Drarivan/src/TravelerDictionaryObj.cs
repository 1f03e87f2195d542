/*
 * Opens the traveler dictionary when pressed.
 */
using UnityEngine;

//* TravelerDictionaryObj
public class TravelerDictionaryObj : MonoBehaviour {
	public void OnPressed() {
		UIController.OpenTravelerDictionary();
	}
}
