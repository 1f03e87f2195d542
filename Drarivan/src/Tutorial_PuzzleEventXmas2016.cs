/*
 * Waits, saving progress, until the PuzzleUnlocked tutorial has ended and puzzle event 1 appears
 * in the current event IDs. It then plays Akindo speeches 64 and 65.
 */
using UnityEngine;

public class Tutorial_PuzzleEventXmas2016 : TutorialBase2<Tutorial_PuzzleEventXmas2016> {
	public enum StateList {
		WAIT_ENABLE_EVENT,
		SPEECH_01,
		SPEECH_02,
		}

	// イベントナンバー
	private readonly int PUZZLE_EVENT_NO = 1;

	//-----------------------------------------------------
	public void WAIT_ENABLE_EVENT() {
		SaveProgress();
	}

	// 戦友が生まれました
	public void SPEECH_01() {
		Speech(Tutorial.SpeechCatType.AKINDO, 64, 0.0f, true);
	}

	// 戦友と一緒に訓練して技を覚えましょう。（複数あります）パズルベースで訓練をするとき、既に覚えている技を戦友が使ってくれます。
	public void SPEECH_02() {
		Speech(Tutorial.SpeechCatType.AKINDO, 65, 0.0f, true);
	}

	protected override void Update() {

		base.Update();
		
		switch (Progress) {

		case (int)StateList.WAIT_ENABLE_EVENT:
			// パズルチュートリアル終了
			if( TutorialController.IsTutorialEnd("PuzzleUnlocked") ) {
				PuzzleEventModel pem = EventController.GetInstance().GetPuzzleEvent();
				// A null model or ID list keeps the tutorial at this step, and the test repeats
				// every Update.
				if ( pem != null && pem.nowEventIDs != null &&
				    pem.nowEventIDs.Contains( PUZZLE_EVENT_NO )) {
					NextTutorial();
				}
			}
			break;
		}
	}
}
