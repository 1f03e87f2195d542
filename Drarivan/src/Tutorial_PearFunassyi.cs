/*
 * Runs a long dialogue sequence for the pear event, driven by the running total of the
 * PEARFUNASSYITOTAL item. StateList sets the order, and each member has a public method of the
 * same name. Update compares the integer Progress with the even positions of that list, which are
 * exactly the WAIT_ENABLE_EVENT steps. Every wait needs the event enabled, and eight of them also
 * need the total to reach a threshold: above 0, then 100, 274, 500, 1000, 1500, 2000 and 2740. The
 * odd positions are cat or FUNASSYI speech steps, and they have no case in Update.
 */
using UnityEngine;
using System;

// パスチュートリアル
public class Tutorial_PearFunassyi : TutorialBase2<Tutorial_PearFunassyi>
{
	/// <summary>
	/// Position is the contract here, because Update uses raw integers. WAIT_ENABLE_EVENTn must
	/// stay at index 2(n-1), for example WAIT_ENABLE_EVENT4 at 6 and WAIT_ENABLE_EVENT29 at 56,
	/// with SPEECH53 last at 57. Adding or removing a member shifts every later index, and the case
	/// labels would then gate the wrong steps.
	/// </summary>
	public enum StateList
	{
		WAIT_ENABLE_EVENT1,
		SPEECH38,
		WAIT_ENABLE_EVENT2,
		FUNASSYISPEECH3,
		WAIT_ENABLE_EVENT3,
		SPEECH39,
		WAIT_ENABLE_EVENT4,
		FUNASSYISPEECH4,
		WAIT_ENABLE_EVENT5,
		SPEECH40,
		WAIT_ENABLE_EVENT6,
		FUNASSYISPEECH5,
		WAIT_ENABLE_EVENT7,
		SPEECH41,
		WAIT_ENABLE_EVENT8,
		FUNASSYISPEECH6,
		WAIT_ENABLE_EVENT9,
		SPEECH42,
		WAIT_ENABLE_EVENT10,
		FUNASSYISPEECH7,
		WAIT_ENABLE_EVENT11,
		SPEECH43,
		WAIT_ENABLE_EVENT12,
		SPEECH44,
		WAIT_ENABLE_EVENT13,
		FUNASSYISPEECH8,
		WAIT_ENABLE_EVENT14,
		SPEECH45,
		WAIT_ENABLE_EVENT15,
		SPEECH46,
		WAIT_ENABLE_EVENT16,
		FUNASSYISPEECH9,
		WAIT_ENABLE_EVENT17,
		SPEECH47,
		WAIT_ENABLE_EVENT18,
		SPEECH48,
		WAIT_ENABLE_EVENT19,
		FUNASSYISPEECH10,
		WAIT_ENABLE_EVENT20,
		SPEECH49,
		WAIT_ENABLE_EVENT21,
		FUNASSYISPEECH11,
		WAIT_ENABLE_EVENT22,
		FUNASSYISPEECH12,
		WAIT_ENABLE_EVENT23,
		SPEECH50,
		WAIT_ENABLE_EVENT24,
		FUNASSYISPEECH13,
		WAIT_ENABLE_EVENT25,
		SPEECH51,
		WAIT_ENABLE_EVENT26,
		FUNASSYISPEECH14,
		WAIT_ENABLE_EVENT27,
		SPEECH52,
		WAIT_ENABLE_EVENT28,
		FUNASSYISPEECH15,
		WAIT_ENABLE_EVENT29,
		SPEECH53,
	}

	// 梨イベントが有効になるまで待つ
	public void WAIT_ENABLE_EVENT1()
	{
		// Each wait step only saves progress; the advance comes from the matching case in Update,
		// here the first purchase check at progress 0. In this class only the wait steps call
		// SaveProgress, never the speech steps.
		SaveProgress();
	}
	
	public void SPEECH38()
	{
		Speech(Tutorial.SpeechCatType.CAT, 38, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT2()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH3()
	{
		// FUNASSYI speeches use their own numbering, 3 to 15, separate from the cat speeches 38 to
		// 53.
		Speech(Tutorial.SpeechCatType.FUNASSYI, 3, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT3()
	{
		SaveProgress();
	}

	public void SPEECH39()
	{
		Speech(Tutorial.SpeechCatType.CAT, 39, 0.0f, true);
	}

	/// <summary>
	/// Progress 6 is the first count gate after the opening, and it holds until the total reaches
	/// 100.
	/// </summary>
	public void WAIT_ENABLE_EVENT4()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH4()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 4, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT5()
	{
		SaveProgress();
	}
	
	
	public void SPEECH40()
	{
		Speech(Tutorial.SpeechCatType.CAT, 40, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT6()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH5()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 5, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT7()
	{
		SaveProgress();
	}
	
	public void SPEECH41()
	{
		Speech(Tutorial.SpeechCatType.CAT, 41, 0.0f, true);
	}
	
	/// <summary>
	/// Progress 14 holds until the total reaches 274.
	/// </summary>
	public void WAIT_ENABLE_EVENT8()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH6()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 6, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT9()
	{
		SaveProgress();
	}

	public void SPEECH42()
	{
		Speech(Tutorial.SpeechCatType.CAT, 42, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT10()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH7()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 7, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT11()
	{
		SaveProgress();
	}
	
	public void SPEECH43()
	{
		Speech(Tutorial.SpeechCatType.CAT, 43, 0.0f, true);
	}
	
	/// <summary>
	/// Progress 22 holds until the total reaches 500, so SPEECH43 and SPEECH44 are two cat lines
	/// split by this gate.
	/// </summary>
	public void WAIT_ENABLE_EVENT12()
	{
		SaveProgress();
	}
	
	public void SPEECH44()
	{
		Speech(Tutorial.SpeechCatType.CAT, 44, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT13()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH8()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 8, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT14()
	{
		SaveProgress();
	}
	
	public void SPEECH45()
	{
		Speech(Tutorial.SpeechCatType.CAT, 45, 0.0f, true);
	}
	
	/// <summary>
	/// Progress 28 is the 1000 gate between SPEECH45 and SPEECH46.
	/// </summary>
	public void WAIT_ENABLE_EVENT15()
	{
		SaveProgress();
	}

	public void SPEECH46()
	{
		Speech(Tutorial.SpeechCatType.CAT, 46, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT16()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH9()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 9, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT17()
	{
		SaveProgress();
	}
	
	public void SPEECH47()
	{
		Speech(Tutorial.SpeechCatType.CAT, 47, 0.0f, true);
	}
	
	/// <summary>
	/// Progress 34 is the 1500 gate between SPEECH47 and SPEECH48.
	/// </summary>
	public void WAIT_ENABLE_EVENT18()
	{
		SaveProgress();
	}
	
	public void SPEECH48()
	{
		Speech(Tutorial.SpeechCatType.CAT, 48, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT19()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH10()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 10, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT20()
	{
		SaveProgress();
	}

	public void SPEECH49()
	{
		Speech(Tutorial.SpeechCatType.CAT, 49, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT21()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH11()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 11, 0.0f, true);
	}
	
	/// <summary>
	/// Progress 42 is the 2000 gate between FUNASSYI speeches 11 and 12.
	/// </summary>
	public void WAIT_ENABLE_EVENT22()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH12()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 12, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT23()
	{
		SaveProgress();
	}
	
	public void SPEECH50()
	{
		Speech(Tutorial.SpeechCatType.CAT, 50, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT24()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH13()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 13, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT25()
	{
		SaveProgress();
	}

	public void SPEECH51()
	{
		Speech(Tutorial.SpeechCatType.CAT, 51, 0.0f, true);
	}

	/// <summary>
	/// Progress 50 is the 2740 gate, the last count threshold.
	/// </summary>
	public void WAIT_ENABLE_EVENT26()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH14()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 14, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT27()
	{
		SaveProgress();
	}
	
	public void SPEECH52()
	{
		Speech(Tutorial.SpeechCatType.CAT, 52, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT28()
	{
		SaveProgress();
	}
	
	public void FUNASSYISPEECH15()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI, 15, 0.0f, true);
	}
	
	public void WAIT_ENABLE_EVENT29()
	{
		SaveProgress();
	}
	
	/// <summary>
	/// This is the final step, at index 57. Update has no case at or past it, so nothing in this
	/// class moves beyond this speech.
	/// </summary>
	public void SPEECH53()
	{
		Speech(Tutorial.SpeechCatType.CAT, 53, 0.0f, true);
	}

	/// <summary>
	/// Calls the base update first, then tests only the gate of the current wait step. A failed
	/// test changes nothing and is repeated on the next call. Speech steps and values with no case
	/// fall through the switch.
	/// </summary>
	protected override void Update() {

		base.Update();

		switch (Progress) {

		case 0: // 梨イベントが有効になっていてパスニャ購入
			// The test is GetItemCount > 0, so a total of 0 keeps the tutorial here. Any single
			// unit, with the event enabled, starts the dialogue.
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) > 0) {

				NextTutorial();

			}
			break;

		case 2: // 梨イベントが有効
			
			// This gate checks only the event. While the event is disabled, the tutorial stalls at
			// this step even though the previous speech has been shown.
			if (EventController.IsFunassyiPearEventEnable()) {

				NextTutorial();
				
			}
			break;

		case 4:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		// 3回チュートリアル： 小
		
		case 6: // 購入した数が100個になる
			
			// 梨イベントが有効になっていて購入した数が100個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 100
				) {
				
				// At progress 6, a total of 99 stays and 100 advances. The test is >=, so a total
				// already beyond several thresholds opens each of those gates on its first check
				// instead of needing the exact number.
				NextTutorial();
				
			}
			break;

		case 8:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 10: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;

		case 12:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;

		// 3回チュートリアル： 中
		
		case 14: // 購入した数が274個になる
			
			// 梨イベントが有効になっていて購入した数が274個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 274
				) {
				
				// Progress 14 opens at 274. It compares the same running total, not an amount
				// added since the previous gate.
				NextTutorial();
				
			}
			break;

		case 16:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 18: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;

		case 20:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;

		// 3回チュートリアル： 大
		
		case 22: // 購入した数が500個になる
			
			// 梨イベントが有効になっていて購入した数が500個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 500
				) {
				
				// Progress 22 opens at 500 or more, and the next step is SPEECH44.
				NextTutorial();
				
			}
			break;
		
		case 24:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 26: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;
		
		// 3回チュートリアル： 特大
		
		case 28: // 購入した数が1000個になる
			
			// 梨イベントが有効になっていて購入した数が1000個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 1000
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 30:

			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 32: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;
		
		
		// 3回チュートリアル： 超
		
		case 34: // 購入した数が1500個になる
			
			// 梨イベントが有効になっていて購入した数が1500個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 1500
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 36:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 38: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;
		
		case 40:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		
		// 3回チュートリアル： 超+AMAZON800
		
		case 42: // 購入した数が2000個になる
			
			// 梨イベントが有効になっていて購入した数が2000個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 2000
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 44:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 46: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;
		
		case 48:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		
		// 3回チュートリアル： 超++64
		
		case 50: // 購入した数が2740個になる
			
			// 梨イベントが有効になっていて購入した数が2740個になる
			if (
				EventController.IsFunassyiPearEventEnable() &&
				PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 2740
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 52:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				NextTutorial();
				
			}
			break;
		
		case 54: // 梨イベントが有効
			
			if (EventController.IsFunassyiPearEventEnable()) {
				
				NextTutorial();
				
			}
			break;
		
		case 56:
			
			// 梨イベントが有効になっている
			if (
				EventController.IsFunassyiPearEventEnable()
				) {
				
				// Progress 56, WAIT_ENABLE_EVENT29, needs only the event and leads to SPEECH53,
				// the last entry.
				NextTutorial();
				
			}
			break;
		}
	}
}
