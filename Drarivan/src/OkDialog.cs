/*
 * Shows a message with one close button and runs an optional callback after closing. SetMessage
 * can wrap the text, and SetAction stores the callback together with a blocking flag. FinishClose
 * hides the object and then invokes the callback.
 */
using System;
using UnityEngine;

public class OkDialog : DialogBase
{
	public TextMeshHelper Text;

	private Action action;

	/// <summary>
	/// When this is true, ButtonReleased never closes the dialog.
	/// </summary>
	private bool blocking;

	public void SetMessage(string message, bool autoLineFeed)
	{
		Text.text = ((!autoLineFeed) ? message : AutoLineFeed(message));
	}

	public void SetAction(Action act, bool blocking = false)
	{
		action = act;
		this.blocking = blocking;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string buttonName = iButton.name;
		if (buttonName != null && buttonName == "CloseButton" && !blocking)
		{
			UIController.CloseDialog(base.name, null);
		}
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
		// The object is deactivated before the callback runs.
		base.gameObject.SetActive(false);
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Inserts "\n" after every 12 characters for JP and every 24 otherwise. insertAt counts the
	/// newlines already added. For example, 30 JP characters get breaks at 12 and 25, giving lines
	/// of 12, 12 and 6. Because the test is &gt;=, a text exactly one line long gets a trailing
	/// newline.
	/// </summary>
	private string AutoLineFeed(string text)
	{
		int lineLength = 12;
		int lineCount = 1;
		string lineFeed = "\n";
		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			lineLength *= 2;
		}
		while (true)
		{
			int insertAt = lineLength * lineCount + (lineCount - 1) * lineFeed.Length;
			if (text.Length >= insertAt)
			{
				text = text.Insert(insertAt, lineFeed);
				lineCount++;
				continue;
			}
			break;
		}
		return text;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
