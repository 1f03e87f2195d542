/*
 * Puts a multiplication question in front of the player and opens a chosen panel only after a
 * right answer. Opening the dialog clears the input, makes a new question and shows the question
 * text. The answer is typed through a Keyboard, and OK compares that text with the product. A
 * right answer sets the success flag and closes the dialog, then opens m_NextPanel from the close
 * callback. FinishClose runs the registered callback and resets the state. A wrong answer shows a
 * notice and replaces the question.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;
using Drarivan;
using Drarivan.Networking;

public class ChargeProtectionDialog:DialogBase{
	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_Title2Text;
	public TextMeshHelper m_CorrectText;
	public TextMeshHelper m_IncorrectText;
	public TextMeshHelper m_QuestionText;
	public Keyboard m_InputAnswer;
	Keyboard m_CurrentKeyboard;
	int q0;
	int q1;
	int q2;
	int q3;
	int answer;
	/// <summary>
	/// This is the panel to open after a right answer. Success picks it by GameObject name and
	/// clears it once the dialog has closed.
	/// </summary>
	public DialogBase m_NextPanel;
	bool m_HasSucceeded;
	Action m_OnSuccess;
	/// <summary>
	/// Only one callback is kept, so a later call replaces the earlier one. FinishClose runs it and
	/// then drops it.
	/// </summary>
	public void RegisterOnSuccess(Action callback){
		m_OnSuccess=callback;
	}
	protected override void StartOpen(){
		m_InputAnswer.Clear();
		CreateQuestion();
		QuestionTextSet();
		TextSet();
		FirstTextActiveSet();
	}
	protected override void Open(){
	}
	protected override void FinishOpen(){
	}
	protected override void Opened(){
		CheckTouch();
	}
	protected override void StartClose(){
	}
	protected override void Close(){
	}
	protected override void FinishClose(){
		// The callback runs only after a right answer; closing with CloseButton skips it. Both the
		// flag and the callback are reset so that the next opening starts fresh.
		if(m_HasSucceeded&&(object)m_OnSuccess!=null){
			m_OnSuccess();
		}
		m_OnSuccess=null;
		m_HasSucceeded=false;
		gameObject.SetActive(false);
	}
	public override void ButtonReleased(ButtonManager iButton){
		switch(iButton.name){
			case "CloseButton":
				UIController.CloseDialog(name,null);
				break;
			case "InputAnswer":
				m_CurrentKeyboard=m_InputAnswer.GetComponent<Keyboard>();
				// The typed text is copied into the answer field only when the keyboard reports
				// SUCCESS. m_CurrentKeyboard is cleared in every case.
				m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result,string text){
					if(result==Keyboard.RESULT.SUCCESS){
						m_InputAnswer.SetText(text);
					}
					m_CurrentKeyboard=null;
				});
				break;
			case "OKButton":
				AnswerCheck();
				break;
		}
	}
	void CreateQuestion(){
		m_HasSucceeded=false;
		q0=0;
		q1=0;
		q2=0;
		q3=0;
		answer=0;
		// Each factor comes from 1 to 9, because the int Range excludes 10, so the answer lies
		// between 1 and 81, for example 7 x 8 = 56. The product is never negative, so the loop
		// body runs once.
		do{
			q0=UnityEngine.Random.Range(1,10);
			q1=UnityEngine.Random.Range(1,10);
			answer=q0*q1;
		}while(answer<0);
	}
	public void QuestionTextSet(){
		string num0=q0.ToString();
		string num1=q1.ToString();
		// For example, factors 7 and 8 show as "7 x 8=".
		m_QuestionText.SetText(num0+" x "+num1+"=");
	}
	void TextSet(){
		m_TitleText.SetTextByKeyString("PROTECTION_TITLE",true,string.Empty);
		m_Title2Text.SetTextByKeyString("PROTECTION_QUESTION",true,string.Empty);
		m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT",true,string.Empty);
	}
	void FirstTextActiveSet(){
		m_TitleText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(true);
		m_QuestionText.gameObject.SetActive(true);
		m_IncorrectText.gameObject.SetActive(false);
		m_CorrectText.gameObject.SetActive(false);
	}
	void AnswerCheck(){
		// The text must match the decimal form of the product exactly: "56" passes, but " 56" and
		// "056" do not.
		if(m_InputAnswer.GetText()==answer.ToString()){
			Success();
		}else{
			Failure();
		}
	}
	void Success(){
		m_HasSucceeded=true;
		// The next panel opens from the callback after this dialog has closed. DialogAddRuby is
		// activated in place, while the other listed names open through UIController. A name not
		// in the list opens nothing.
		UIController.CloseDialog(name,delegate(){
			if(m_NextPanel!=null){
				AddRubyDialog dialog;
				switch(m_NextPanel.name){
					case "DialogAddRuby":
						Native.TrackPageView("/InputParentalGateSccess/Ruby");
						dialog=UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
						if(dialog!=null){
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
				}
			}
			m_NextPanel=null;
		});
	}
	void Failure(){
		// Shows the incorrect notice in place of the question title and replaces the question, so
		// the same answer cannot simply be entered again.
		m_IncorrectText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(false);
		m_InputAnswer.Clear();
		CreateQuestion();
		QuestionTextSet();
		Native.TrackPageView("/InputParentalGateFailure");
	}
	public override bool IsMoneyEnable(){
		return false;
	}
}
