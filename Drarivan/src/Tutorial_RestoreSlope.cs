/*
 * Runs as a state machine in which each StateList member names the method for that step. DELAY and
 * MOVECAMERA advance at once. MSG1 saves progress before the speech, and ARROW saves before
 * waiting on a tap.
 */
using UnityEngine;
/// <summary>
/// Shows a merchant line, then points an arrow at the slope at map cell (14, 30).
/// </summary>
public class Tutorial_RestoreSlope : TutorialBase2<Tutorial_RestoreSlope> {
	/// <summary>
	/// MOVECAMERA and ARROW both read this one cell, so changing it moves the camera target and the
	/// arrow together.
	/// </summary>
	private readonly Vector2Int POS = new Vector2Int( 14, 30 );
	//======================================
	// enum
	//======================================

	private enum StateList {
		DELAY,
		MSG1,
		MOVECAMERA,
		ARROW,
	};

	//======================================
	// public Method
	//======================================
	//==============================
	#region  State関数	                 
	//==============================
	//======================================
	// State
	//======================================

	public void DELAY() {
		NextTutorial( 0f );
	}

	public void MSG1() {
		SaveProgress();
        Speech(SpeechCatType.AKINDO, 26 );		
	}

	public void MOVECAMERA() {
		MoveCameraOnField(POS,TutorialBase.NEAR_CAMERA_SIZE);
		NextTutorial(0f);
	}

	public void ARROW() {
		SaveProgress();
		// The cell position is offset by (0, 3, -5) before the arrow is placed there.
		ActiveGameArrow(MapController.sInstance.GetPositionByCoord(POS)
							 + new UnityEngine.Vector3( 0f, 3f, -5f) );
        WaitTapExtend(4);
	}

	//==============================
	#endregion
	//==============================
}
