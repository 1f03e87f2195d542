/*
 * Shows merchant speech 11, moves the camera close to field cell (9, 6), and points an arrow there
 * while waiting for extension 0 to be tapped; IsAbort returns ExtendFieldManager.IsExtendNum(0).
 */
using UnityEngine;

/// <summary>
/// 土地拡張チュートリアル
/// </summary>
public class Tutorial_ExtendField : TutorialBase2<Tutorial_ExtendField>
{
	//--------------------------------------------------------------
	// State

	enum StateList {
		DELAY = 0,
		MSG1,
		MOVECAMERA,
		ARROW,
	}

	// 網付き看板Idと警告表示の位置
	readonly Vector2Int POS = new Vector2Int(9, 6);


	//--------------------------------------------------------------
	// チュートリアル本体

	public void DELAY()
	{
		NextTutorial();
	}

	public void MSG1()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 11, 0.0f, true);
	}

	/// <summary>
	/// 移動カメラ
	/// </summary>
	public void MOVECAMERA()
	{
		MoveCameraOnField(POS, NEAR_CAMERA_SIZE);
		NextTutorial();
	}

	/// <summary>
	/// 見る
	/// </summary>
	public void ARROW()
	{
		SaveProgress();
		// The arrow sits 4 units above the cell position and is shifted -1.75 on x and -6 on z.
		ActiveGameArrow(MapController.sInstance.GetPositionByCoord(POS) + new Vector3(-1.75f,4f,-6f));
		WaitTapExtend(0);
	}

	public void MSG2()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 15, 0.0f, true);
	}

	public override bool IsAbort()
	{
		return ExtendFieldManager.IsExtendNum(0);
	}
}
