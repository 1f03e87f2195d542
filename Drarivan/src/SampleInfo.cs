/*
 * Draws a label describing the iTween library and a button that opens its web page, using Unity's
 * immediate-mode GUI each time OnGUI runs.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour {
	//instructions:
	void OnGUI(){
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		
		// BeginHorizontal must be matched by EndHorizontal, or GUILayout reports a layout error.
		GUILayout.BeginHorizontal();
		GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		if(GUILayout.Button("http://itween.pixelplacement.com"))Application.OpenURL("http://itween.pixelplacement.com");
		GUILayout.EndHorizontal();
	}
}
