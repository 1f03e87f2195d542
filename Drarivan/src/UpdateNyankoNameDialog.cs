/*
 * Renames one cat. SetUp must run before the player uses the dialog: it stores the character and
 * the completion callback, starts the keyboard at the cat's current name and copies the cat's
 * accessories onto the preview. On OK a non-empty name is written to the character, a save is
 * scheduled, the dialog closes and the callback receives the name. FinishClose drops the character
 * and callback so they are not carried into the next use.
 */
using System;
using UnityEngine;

/// <summary>
/// ネコの名前を変える。入力した名前をネコに付けて保存し、呼び出し元へ返す。
/// </summary>
public class UpdateNyankoNameDialog : DialogBase
{
	[SerializeField]
	private Keyboard m_NameInput;
	//! 名前を付けるネコを見せるためのアクセサリーマネージャー.
	[SerializeField]
	private CharacterAccessoryManager m_UICharacterAccessory;

	private Character m_Character;
	private Action<string> m_OnComplete;

	public void SetUp(Character character, CharacterAccessoryManager accessory, Action<string> onComplete)
	{
		m_Character = character;
		m_OnComplete = onComplete;
		m_NameInput.Clear();
		// 今の名前から入力を始める
		m_NameInput.InputText = character.m_NName;
		// The shown text is set directly so the current name appears before the keyboard is
		// opened.
		TextMesh nameText = m_NameInput.GetComponentInChildren<TextMesh>();
		if (nameText != null)
		{
			nameText.text = character.m_NName;
		}
		if (m_UICharacterAccessory != null && accessory != null)
		{
			// Accessories from a cat shown earlier are removed before this cat's list is applied.
			m_UICharacterAccessory.UnSetAccessoryAll();
			m_UICharacterAccessory.SetAccessories(accessory.GetAccessoryList(), false);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(base.name);
				break;
			case "InputName":
				m_NameInput.Open((Keyboard.RESULT result, string text) => { });
				break;
			case "OKButton":
				Decide();
				break;
		}
	}

	void Decide()
	{
		string name = m_NameInput.GetText();
		// 空の名前は付けない
		if (string.IsNullOrEmpty(name) || m_Character == null)
		{
			return;
		}
		m_Character.m_NName = name;
		AutoSave.SaveWhenNextFrame();
		UIController.CloseDialog(base.name);
		if (m_OnComplete != null)
		{
			m_OnComplete(name);
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);
		m_Character = null;
		m_OnComplete = null;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
