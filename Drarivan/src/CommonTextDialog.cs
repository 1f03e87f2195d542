/*
 * Shows one text at a given character size and reports when it has closed. Initialize sets the
 * text, the size and the callback, CloseButton closes the dialog, and FinishClose hides the object
 * and then runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;
using Drarivan;
using Drarivan.Networking;

public class CommonTextDialog:DialogBase{
	[SerializeField] TextMeshHelper m_mainText;
	Action m_onComplete;
	public void Initialize(string _text,float size,Action _onComplete){
		m_mainText.SetText(_text);
		this.m_mainText.SetCharacterSize(size);
		m_onComplete=_onComplete;
	}
	public override void ButtonReleased(ButtonManager iButton){
		switch(iButton.name){
			case "CloseButton":
				UIController.CloseDialog(name,null);
				break;
		}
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
	/// <summary>
	/// The callback is kept after it runs, so a second close without a new Initialize calls it
	/// again.
	/// </summary>
	protected override void FinishClose(){
		gameObject.SetActive(false);
		if(m_onComplete!=null){
			m_onComplete();
		}
	}
	public override bool IsMoneyEnable(){
		return false;
	}
}
