/*
 * Gates another dialog behind a one-digit multiplication quiz. StartOpen clears the answer field,
 * draws a question and resets the texts, and OK compares the typed text with the product. A
 * correct answer sets m_HasSucceeded and closes the dialog, whose close callback opens the panel
 * named by m_NextPanel; FinishClose then runs the callback from RegisterOnSuccess and clears it. A
 * wrong answer shows the incorrect text and replaces the question, so the same one is never
 * retried.
 */
using System;
using UnityEngine;

public class ParentalGateDialog : DialogBase {
	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_Title2Text;

	// 正解のテキスト
	public TextMeshHelper m_CorrectText;
	// 不正解のテキスト
	public TextMeshHelper m_IncorrectText;
	// クイズのテキスト
	public TextMeshHelper m_QuestionText;

	// 回答入力欄
	public Keyboard m_InputAnswer;
	/// <summary>
	/// Keyboard opened from the InputAnswer button; set back to null once the keyboard reports a
	/// result.
	/// </summary>
	private Keyboard m_CurrentKeyboard;


	// クイズの情報
	int q0 = 0;//九九の左側の数
	int q1 = 0;//九九の右側の数
	int q2 = 0;//九九の答えに足す数
	int q3 = 0;//九九の答えから引く数
	int answer = 0;//正しい答え


	/// <summary>
	/// Panel to reach after a correct answer, matched by name in Success and cleared once used, so
	/// it has to be set for each opening.
	/// </summary>
	public DialogBase m_NextPanel;

	/// <summary>
	/// The callback runs in FinishClose only after a correct answer and is dropped on every close,
	/// so it must be registered again before each opening.
	/// </summary>
	public void RegisterOnSuccess(System.Action callback){
		m_OnSuccess = callback;
	}

	//==============================================================================
	/*!
	 *	@brief	ダイアログが開かれる際の動作（演出前）
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	protected override void StartOpen() {
		m_InputAnswer.Clear();

		CreateQuestion();
		QuestionTextSet();

		TextSet();

		FirstTextActiveSet();
	}
	protected override void Open() {}

	//==============================================================================
	/*!
	 *	@brief	ダイアログが開き終わった後の動作
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	protected override void FinishOpen() {
	}

	//==============================================================================
	/*!
	 *	@brief	ダイアログが開かれた際の動作（演出後）
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
    protected override void Opened() {
    	CheckTouch();
    }

	//==============================================================================
	/*!
	 *	@brief	ダイアログが閉じる演出前
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	protected override void StartClose() {
	}
	protected override void Close() {}

	/// <summary>
	/// Both are reset in FinishClose, so neither a success nor its callback carries over to the
	/// next opening.
	/// </summary>
	private bool m_HasSucceeded = false;
	private System.Action m_OnSuccess = null;

	//==============================================================================
	/*!
	 *	@brief	ダイアログが閉じる演出後の処理
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	protected override void FinishClose() {
		if(m_HasSucceeded && m_OnSuccess != null) {
			m_OnSuccess();
		}
		m_OnSuccess = null;
		m_HasSucceeded = false;

		this.gameObject.SetActive(false);
	}

	//==============================================================================
	/*!
	 *	@brief	ボタンが押された際の処理
	 *	@param	iButton ボタン情報
	 *	@return	none
	 */
	//==============================================================================
	public override void ButtonReleased(ButtonManager iButton) {
		switch (iButton.name) {
			case "CloseButton":				UIController.CloseDialog(this.name);												break;
			case "InputAnswer":		
				m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
				// Only a SUCCESS result copies the typed text into the field; any other result
				// keeps the previous text.
				m_CurrentKeyboard.Open(delegate (Keyboard.RESULT result, string text) {
					if (result == Keyboard.RESULT.SUCCESS) {
						m_InputAnswer.SetText(text);
					}

					m_CurrentKeyboard = null;
				});														
																											break;
			case "OKButton":		AnswerCheck(); 																break;
		}
	}

	//==============================================================================
	/*!
	 *	@brief	クイズ用の数字を乱数で作成
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void CreateQuestion() {
		// All quiz values are reset, then q0 and q1 are drawn with int Random.Range, whose upper
		// bound is excluded, so both are 1 to 9 and answer is 1 to 81, e.g. 7 and 8 give 56.
		m_HasSucceeded = false;
		q0 = 0;
		q1 = 0;
		q2 = 0;
		q3 = 0;
		answer = 0;

		//答えが負の間繰り返す
		do {
			//クイズ用に１～９までのランダムな数値を生成
			q0 = UnityEngine.Random.Range (1, 10);
			q1 = UnityEngine.Random.Range (1, 10);

			// クイズの答えだけ先に計算
			answer = q0 * q1;
		} while (answer < 0);
	}

	//==============================================================================
	/*!
	 *	@brief	クイズ用テキストの設定
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	public void QuestionTextSet() {
		string no1 = q0.ToString();
		string no2 = q1.ToString();
		
		// The prompt ends at "=" so the player supplies the product, e.g. "7 x 8=".
		m_QuestionText.SetText(no1 + " x " + no2 + "=");
	}

	//==============================================================================
	/*!
	 *	@brief	クイズ用テキストの設定
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void TextSet() {
		m_TitleText.SetTextByKeyString("PROTECTION_TITLE", true);
		m_Title2Text.SetTextByKeyString("PROTECTION_QUESTION", true);
		// Only these three texts are set from string keys; the correct text keeps what the scene
		// gives it.
		m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT", true);
	}

	//==============================================================================
	/*!
	 *	@brief	最初のパレンタルゲート表示抽出テキスト
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void FirstTextActiveSet() {
		// The incorrect and correct texts start hidden; Failure later swaps the second title for
		// the incorrect text.
		m_TitleText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(true);
		m_QuestionText.gameObject.SetActive(true);
		m_IncorrectText.gameObject.SetActive(false);
		m_CorrectText.gameObject.SetActive(false);
	}

	//==============================================================================
	/*!
	 *	@brief	入力された回答をチェック
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void AnswerCheck() {
		// Exact string match with the product's decimal form: for 7 x 8 only "56" passes, while
		// "056" or " 56" fail.
		if (m_InputAnswer.GetText() == answer.ToString()) {
			Success();
		} else {
			Failure();
		}
	}

	//==============================================================================
	/*!
	 *	@brief	パレンタルゲートの正解処理
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void Success() {
		m_HasSucceeded = true;
		// m_HasSucceeded is set before closing so FinishClose runs the registered callback; the
		// next panel is opened from the callback handed to CloseDialog.
		UIController.CloseDialog(this.name, () => {
			//次に遷移するページがセットされていれば、遷移
			if (m_NextPanel != null) {
				switch (m_NextPanel.name) {
					// "DialogAddRuby" is activated and refreshed directly instead of through
					// OpenDialog; names not listed are ignored, though m_NextPanel is still
					// cleared.
					case "DialogAddRuby":
						Native.TrackPageView("/InputParentalGateSccess/Ruby");
                        var dialog = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
						if(dialog != null) {
							dialog.gameObject.SetActive(true);
							dialog.SwitchEmmitterReset();
							dialog.SetItemList();
						}
						break;
					case "DialogConfig":
						Native.TrackPageView("/InputParentalGateSccess/Config");
						UIController.OpenDialog("DialogConfig");
						break;
                    case "DialogConnectMethodSelect":
                        UIController.OpenDialog("DialogConnectMethodSelect");
                        break;
					case "DialogSaving":
						UIController.OpenDialog(m_NextPanel.name);
						break;
					default:
						break;
				}
				m_NextPanel = null;
			}
		});
	}

	//==============================================================================
	/*!
	 *	@brief	パレンタルゲートの不正解処理
	 *	@param	none
	 *	@return	none
	 */
	//==============================================================================
	private void Failure() {
		// 不正解のテキストを表示
		m_IncorrectText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(false);

		// 回答入力欄を初期化
		m_InputAnswer.Clear();
		
		// A fresh question replaces the failed one while the incorrect text stays visible.
		CreateQuestion();
		QuestionTextSet();

		Native.TrackPageView("/InputParentalGateFailure");
	}

	public override bool IsMoneyEnable() {
		return false;
	}
}
