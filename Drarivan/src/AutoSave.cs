/*
 * Saves the game every interval seconds and then unloads unused assets, but holds the save back
 * while TouchController reports moving mode.
 */
using UnityEngine;

public class AutoSave : MonoBehaviour {
	
	private float time = 0f;
	[SerializeField]
	private float interval = 3f;
	private static AutoSave sInstance = null;
	
	private void Awake(){
		sInstance = this;
	}
	
	private void Update () {
		time += Time.deltaTime;
		if(time < interval || TouchController.IsMovingMode()){
			return;
		}
		time = 0f;
		GameController.SaveAll ();

		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Sets the timer to interval so the next Update saves, unless moving mode is active.
	/// </summary>
	public static void SaveWhenNextFrame(bool isBackup = false){
		if(sInstance != null){
			sInstance.time = sInstance.interval;
		}
	}
}
