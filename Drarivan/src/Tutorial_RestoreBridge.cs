/*
 * Plays an Akindo speech about a broken bridge, moves the camera to map coordinate (15, 12), then
 * puts a game arrow over that tile and waits on WaitTapExtend(4). DELAY and MOVECAMERA advance
 * immediately; MSG1 and ARROW save progress.
 */
using UnityEngine;

/* <summary>
 * 壊れた橋を直すチュートリアル
 * </summary>
 */
public class Tutorial_RestoreBridge : TutorialBase2<Tutorial_RestoreBridge> {
	
	private enum StateList {
		DELAY,
		MSG1,
		MOVECAMERA,
		ARROW,
	}
	
	private readonly Vector2Int POS=new Vector2Int(15,12);

	//-----------------------------------------------------
	public void DELAY (){
		NextTutorial ();
	}
	public void MSG1 (){
		SaveProgress ();
		Speech (Tutorial.SpeechCatType.AKINDO, 14);//なんだか歩く場所が減った土地があるニャ； …こわされた橋を直すと自由に歩き回ることができそうだニャ。
		
	}
	public void MOVECAMERA (){
		//カメラ移動
		MoveCameraOnField (POS, TutorialBase.NEAR_CAMERA_SIZE);
		NextTutorial ();
		
	}
	/// <summary>
	/// Offsets the arrow by (0, 3, -5) from the world position of POS.
	/// </summary>
	public void ARROW (){
		SaveProgress ();
		
		//説明矢印
		ActiveGameArrow(MapController.sInstance.GetPositionByCoord(POS)+new Vector3(0,3,-5));
		
		WaitTapExtend(4);
	}
	//-----------------------------------------------------
}
