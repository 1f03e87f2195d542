/*
 * Holds at WAIT_ENABLE_EVENT, saving progress, until the PuzzleUnlocked and NyanOval tutorials
 * have both ended and the active puzzle event IDs include 2. It then plays Akindo speeches 66 and
 * 67.
 */
using UnityEngine;

public class Tutorial_PuzzleEventNewYear2017 : TutorialBase2<Tutorial_PuzzleEventNewYear2017> {
	public enum StateList {
		WAIT_ENABLE_EVENT,
		SPEECH_01,
		SPEECH_02,
		}

	// イベントナンバー
	private readonly int PUZZLE_EVENT_NO = 2;

	//-----------------------------------------------------
	public void WAIT_ENABLE_EVENT() {
		SaveProgress();
	}

	// 戦友が生まれました
	public void SPEECH_01() {
		Speech(Tutorial.SpeechCatType.AKINDO, 66, 0.0f, true);
	}

	// 戦友と一緒に訓練して技を覚えましょう。（複数あります）パズルベースで訓練をするとき、既に覚えている技を戦友が使ってくれます。
	public void SPEECH_02() {
		Speech(Tutorial.SpeechCatType.AKINDO, 67, 0.0f, true);
	}

	protected override void Update() {

		base.Update();
		
		switch (Progress) {

		case (int)StateList.WAIT_ENABLE_EVENT:
			// パズルチュートリアル終了 + おトドチュートリアル終了
			if( TutorialController.IsTutorialEnd("PuzzleUnlocked") && TutorialController.IsTutorialEnd("NyanOval") ) {
				PuzzleEventModel pem = EventController.GetInstance().GetPuzzleEvent();
				// A null event model or ID list keeps the tutorial waiting instead of failing, and
				// the test repeats on each Update.
				if ( pem != null && pem.nowEventIDs != null &&
				    pem.nowEventIDs.Contains( PUZZLE_EVENT_NO )) {
					NextTutorial();
				}
			}
			break;
		}
	}
}
