/*
 * Sets the orthographic size of the attached camera from its pixel aspect ratio on Awake, and on
 * every update while alwaysUpdate is on.
 */
using UnityEngine;

/*
 * カメラのサイズを切りかえるスクリプト
 */
[ExecuteInEditMode()]
public class CameraSizeSwitch : MonoBehaviour {

	[SerializeField] private float[] switchAspect = new float[]{1.34f}; // 切りかえるアスペクト比
	[SerializeField] private float[] cameraSize = new float[]{400f,500f}; // 指定数は [切りかえる数+1] の数で

	// エディタ上でリアルタイムにみながら確認したい場合に
	public bool alwaysUpdate;
	
	private void _Resize(){
		Camera attachCamera = GetComponent<Camera>();
		if(attachCamera == null) return;
		
		float aspect = attachCamera.pixelWidth / (float)attachCamera.pixelHeight;
		
		// 指定形が配列の数が1つならデフォルトを無視
		float setCameraSize = cameraSize[0];
		// The last threshold that the aspect exceeds wins, so thresholds should rise in order.
		// With the defaults, 16:9 (about 1.78) gives 500 and 4:3 (about 1.33) gives 400.
		for (int i = 0; i < switchAspect.Length; i++) {
			if(switchAspect[i] < aspect) setCameraSize = cameraSize[i+1]; // より細長いアスペクトなら切り替え
		}
		// カメラに設定
		attachCamera.orthographicSize = setCameraSize;
	}
	
	void Awake(){
		_Resize();
	}
	
	void Update(){
		if(alwaysUpdate) _Resize();
	}
}
