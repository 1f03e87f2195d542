/*
 * Shows merchant speech 45, moves the camera close to the beach cell, then points an arrow there
 * and waits for signboard 7 to be tapped; IsAbort returns ExtendFieldManager.IsExtendNum(35).
 */
using UnityEngine;

/// <summary>
/// 砂浜拡張チュートリアル
/// </summary>
public class Tutorial_ExtendSandyBeach : TutorialBase2<Tutorial_ExtendSandyBeach>
{
	//--------------------------------------------------------------
	// State

	enum StateList {
		DELAY = 0,
		MSG,
		MOVECAMERA,
		ARROW,
	}

	// 看板Idと警告表示の位置
	private int SIGNBOARD_ID = 7;
	/// <summary>
	/// Cell x is 10 + 15 = 25, y is -3; the arrow and camera both use it.
	/// </summary>
	readonly Vector2Int TARGET_POS = new Vector2Int(10 + 15, -3);


	//--------------------------------------------------------------
	// チュートリアル本体

	public void DELAY()
	{
		NextTutorial();
	}

	public void MSG()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 45, 0.0f, true);
	}

	/// <summary>
	/// 移動カメラ
	/// </summary>
	public void MOVECAMERA()
	{
		MoveCameraOnField(TARGET_POS, NEAR_CAMERA_SIZE);
		NextTutorial();
	}

	/// <summary>
	/// 見る
	/// </summary>
	public void ARROW()
	{
		SaveProgress();
		// Lifts the arrow 4 units and shifts it -6 on z, with no x offset.
		ActiveGameArrow(MapController.sInstance.GetPositionByCoord(TARGET_POS) + new Vector3(0,4f,-6f));
		WaitTapExtend(SIGNBOARD_ID);
	}

	/// <summary>
	/// アボートチェック
	/// </summary>
	public override bool IsAbort()
	{
		return ExtendFieldManager.IsExtendNum(35);
	}
}
