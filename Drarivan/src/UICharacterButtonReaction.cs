/*
 * Increments m_PushCount on every ButtonReleased call it receives.
 */
using UnityEngine;

public class UICharacterButtonReaction : MonoBehaviour
{
	public int m_PushCount;

	public void ButtonReleased(ButtonManager iButton)
	{
		m_PushCount++;
	}
}
