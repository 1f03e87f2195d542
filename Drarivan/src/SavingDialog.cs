/*
 * A settings dialog with two on/off buttons whose states live in prefs. Every opening reloads both
 * buttons from the saved values. Each toggle records a page view, flips the button, then writes
 * the button's new m_IsOn back. The button's m_ButtonType picks which pref is read or written.
 */
using UnityEngine;

public class SavingDialog : DialogBase
{
	public OnOffButton m_SoundButton;
	public OnOffButton m_DecoPartsButton;

	protected override void StartOpen()
	{
		ResetUI();
	}
	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Presses do nothing; every action happens on release.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "BackButton":
			BackButtonLogic();
			break;
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		case "SoundButton":
			Native.TrackPageView("/Saving/Sound");
			// The toggle must come before SaveButtonState, because that method reads the already
			// flipped m_IsOn.
			m_SoundButton.toggle();
			SaveButtonState(m_SoundButton);
			break;
		case "DecoPartsButton":
			Native.TrackPageView("/Saving/DecoParts");
			m_DecoPartsButton.toggle();
			SaveButtonState(m_DecoPartsButton);
			break;
		}
	}

	/// <summary>
	/// 保存データに合わせて ON/OFF ボタンを配置し直す.
	/// </summary>
	private void ResetUI()
	{
		SetOnOffButtonBySaveData(m_SoundButton);
		SetOnOffButtonBySaveData(m_DecoPartsButton);
	}

	/// <summary>
	/// 保存データを読みこみ、それに合わせて ON/OFF ボタンを設定.
	/// </summary>
	/// <param name="button">Button.</param>
	private void SetOnOffButtonBySaveData(OnOffButton button)
	{
		// Starts as off, but only the two known button types ever reach SetOnOffButton.
		bool isOn = false;

		switch (button.m_ButtonType)
		{
		case OnOffButton.ButtonType.SAVING_SOUND:
			isOn = PrefsAccessor.GetSavingSound();
			break;
		case OnOffButton.ButtonType.SAVING_DECO:
			isOn = PrefsAccessor.GetSavingDeco();
			break;
		// Buttons of any other type are left untouched rather than forced off.
		default:
			return;
		}

		SetOnOffButton(button, isOn);
	}

	/// <summary>
	/// ON/OFF ボタンの状態を変更する.
	/// </summary>
	/// <param name="button">ON/OFF ボタン.</param>
	/// <param name="isOn">ON なら true.</param>
	private void SetOnOffButton(OnOffButton button, bool isOn)
	{
		if (isOn)
		{
			button.On();
		}
		else
		{
			button.Off();
		}
	}

	/// <summary>
	/// ボタンの選択状態を保存する.
	/// </summary>
	/// <param name="button">Button.</param>
	private void SaveButtonState(OnOffButton button)
	{
		// Buttons of any other type are not saved.
		switch (button.m_ButtonType)
		{
		case OnOffButton.ButtonType.SAVING_SOUND:
			PrefsAccessor.SetSavingSound(button.m_IsOn);
			break;
		case OnOffButton.ButtonType.SAVING_DECO:
			PrefsAccessor.SetSavingDeco(button.m_IsOn);
			break;
		}
	}

	/// <summary>
	/// ひとつ前のダイアログに戻る
	/// </summary>
	private void BackButtonLogic()
	{
		// Back behaves the same as close: it closes this dialog by name.
		UIController.CloseDialog(name);
	}
}
