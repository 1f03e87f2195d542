/*
 * One color swatch. It shows its color, toggles a lock marker, and on button release sends its
 * color to the dialog passed to Initialize.
 */
using UnityEngine;

public class TravelerColorIcon : MonoBehaviour {
	[SerializeField] exSprite m_chara;
	[SerializeField] GameObject m_lockObject;

	TravelerDialogCustomCol m_parent;
	Color m_color = Color.white;

	//---------------------------------------------------------------
	public void Initialize(TravelerDialogCustomCol _parent) {
		m_parent = _parent;
		SetColor(m_color);
		m_lockObject.SetActive(false);
	}

	public void SetLock(bool _isLocked) {
		m_lockObject.SetActive(_isLocked);
	}

	public void SetColor(Color _color) {
		m_color = _color;
		m_chara.color = m_color;
	}

	void OnButtonReleased(ButtonManager btn) {
		m_parent.SetColor(m_color);
	}
}
