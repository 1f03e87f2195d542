/*
 * Shows an arithmetic question of the form a x b + c x d ± e and checks the typed answer before
 * the caller is allowed to continue. StartOpen builds a fresh question and texts on each opening.
 * ButtonReleased routes the close, keyboard and OK buttons, and AnswerCheck passes the result to
 * Success or Failure. A correct answer sets a flag that FinishClose reads to run the registered
 * callback after the dialog has closed. SetCautionMessage and SetChargeLimit have to be called
 * before opening, because TextSet reads their values only in StartOpen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HardProtectionDialog : DialogBase
{
	public TextMeshHelper m_TitleText;

	public TextMeshHelper m_Title2Text;

	public TextMeshHelper m_CautionText;

	public TextMeshHelper m_CorrectText;

	public TextMeshHelper m_IncorrectText;

	public TextMeshHelper m_QuestionText;

	public Keyboard m_InputAnswer;

	private Keyboard m_CurrentKeyboard;

	private int q0;

	private int q1;

	private int q2;

	private int q3;

	private int q4;

	private bool isAdd;

	private int answer;

	private string cautionMessage;

	private int chargeLimit;

	public DialogBase m_NextPanel;

	private bool m_HasSucceeded;

	/// <summary>
	/// FinishClose clears this whether or not it ran, so a caller registers again for each opening.
	/// </summary>
	private Action m_OnSuccess;

	public void RegisterOnSuccess(Action callback)
	{
		m_OnSuccess = callback;
	}

	protected override void StartOpen()
	{
		m_InputAnswer.Clear();
		CreateQuestion();
		QuestionTextSet();
		TextSet();
		FirstTextActiveSet();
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
		if (m_HasSucceeded && m_OnSuccess != null)
		{
			m_OnSuccess();
		}
		m_OnSuccess = null;
		m_HasSucceeded = false;
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null)
		{
			// Maps button names to switch cases; any name not in the table is ignored.
			Dictionary<string, int> dictionary = new Dictionary<string, int>(3);
			dictionary.Add("CloseButton", 0);
			dictionary.Add("InputAnswer", 1);
			dictionary.Add("OKButton", 2);
			Dictionary<string, int> dictionary2 = dictionary;
			int value;
			if (dictionary2.TryGetValue(name, out value))
			{
				switch (value)
				{
				case 0:
					UIController.CloseDialog(base.name);
					break;
				case 1:
					m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
					m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
					{
						// Typed text is copied only on success; a cancelled keyboard leaves the
						// earlier input in place.
						if (result == Keyboard.RESULT.SUCCESS)
						{
							m_InputAnswer.SetText(text);
						}
						m_CurrentKeyboard = null;
					});
					break;
				case 2:
					AnswerCheck();
					break;
				}
			}
		}
	}

	private void CreateQuestion()
	{
		m_HasSucceeded = false;
		q0 = 0;
		q1 = 0;
		q2 = 0;
		q3 = 0;
		q4 = 0;
		answer = 0;
		// This value is drawn once, outside the retry loop, so the sign stays the same across
		// retries. Integer Random.Range excludes 10, so each operand is 1 to 9. Only subtraction
		// can go negative, e.g. 1 x 1 + 1 x 1 - 9 = -7, which forces a new draw, so the answer
		// lies between 0 and 171.
		float value = UnityEngine.Random.value;
		do
		{
			q0 = UnityEngine.Random.Range(1, 10);
			q1 = UnityEngine.Random.Range(1, 10);
			q2 = UnityEngine.Random.Range(1, 10);
			q3 = UnityEngine.Random.Range(1, 10);
			q4 = UnityEngine.Random.Range(1, 10);
			isAdd = value < 0.5f;
			if (isAdd)
			{
				answer = q0 * q1 + q2 * q3 + q4;
			}
			else
			{
				answer = q0 * q1 + q2 * q3 - q4;
			}
		}
		while (answer < 0);
	}

	public void SetCautionMessage(string message)
	{
		cautionMessage = message;
	}

	public void SetChargeLimit(int limit)
	{
		chargeLimit = limit;
	}

	public void QuestionTextSet()
	{
		string text = q0.ToString();
		string text2 = q1.ToString();
		string text3 = q2.ToString();
		string text4 = q3.ToString();
		string text5 = q4.ToString();
		string text6 = text + " x " + text2 + " + " + text3 + " x " + text4;
		if (isAdd)
		{
			text6 = text6 + " + " + text5;
		}
		else
		{
			text6 = text6 + " - " + text5;
		}
		m_QuestionText.SetText(text6 + " =");
	}

	private void TextSet()
	{
		m_TitleText.SetTextByKeyString("PROTECTION_TITLE");
		string text = string.Format(GameString.GetString("HARD_PROTECTION_QUESTION"), chargeLimit.ToString());
		m_Title2Text.SetText(text);
		m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT");
		// An empty message leaves whatever caution text was set before.
		if (!string.IsNullOrEmpty(cautionMessage))
		{
			m_CautionText.SetText(cautionMessage);
		}
	}

	private void FirstTextActiveSet()
	{
		m_TitleText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(true);
		m_QuestionText.gameObject.SetActive(true);
		m_IncorrectText.gameObject.SetActive(false);
		m_CorrectText.gameObject.SetActive(false);
		m_CautionText.gameObject.SetActive(true);
	}

	private void AnswerCheck()
	{
		// This is a string comparison, so the input must match the plain decimal form exactly;
		// leading zeros or spaces count as wrong.
		if (m_InputAnswer.GetText() == answer.ToString())
		{
			Success();
		}
		else
		{
			Failure();
		}
	}

	private void Success()
	{
		m_HasSucceeded = true;
		if (!(m_NextPanel != null))
		{
			return;
		}
		string name = m_NextPanel.name;
		if (name != null)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>(1);
			dictionary.Add("DialogAddRuby", 0);
			Dictionary<string, int> dictionary2 = dictionary;
			int value;
			// For DialogAddRuby the purchase limit is unlocked on the server first, and the dialog
			// closes only when that request succeeds; on error it stays open with the success flag
			// already set.
			if (dictionary2.TryGetValue(name, out value) && value == 0)
			{
				WebRequest.sInstance.UnlockPurchaseLimit(delegate
				{
					UIController.CloseDialog(base.name, delegate
					{
						m_NextPanel = null;
					});
				}, delegate
				{
				});
				return;
			}
		}
		UIController.CloseDialog(base.name);
		m_NextPanel = null;
	}

	private void Failure()
	{
		m_IncorrectText.gameObject.SetActive(true);
		m_Title2Text.gameObject.SetActive(false);
		m_InputAnswer.Clear();
		CreateQuestion();
		QuestionTextSet();
		Native.TrackPageView("/InputParentalGateFailure");
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
