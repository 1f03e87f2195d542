/*
 * Yes/no confirmation dialog. Setup stores a callback, and the OK or Close button records the
 * choice and closes the dialog. FinishClose then deactivates the object and passes the choice to
 * the callback.
 */
using UnityEngine;

public class MapChangeDialog : DialogBase {

    [SerializeField] private TextMeshHelper m_titleText;

    /// <summary>
    /// Stays false unless ButtonOK was released, so any other close reports false.
    /// </summary>
    private bool m_isOK;
    private System.Action<bool> m_action;

    public void Setup(System.Action<bool> act) {
        SetAction(act);
    }

    private void SetMessage(string message) {
        m_titleText.text = message;
    }

    private void SetAction(System.Action<bool> act) {
        m_action = act;
    }

    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.name) {
            case "ButtonOK":
                m_isOK = true;
                UIController.CloseDialog(name, null);
                break;
            case "CloseButton":
                m_isOK = false;
                UIController.CloseDialog(name, null);
                break;
        }
    }

    protected override void Open() { }
    protected override void FinishOpen() { }
    protected override void Opened() { CheckTouch(); }
    protected override void StartClose() { }
    protected override void Close() { }
    /// <summary>
    /// The object is deactivated before the callback runs, so the callback sees the dialog already
    /// hidden.
    /// </summary>
    protected override void FinishClose() {
        gameObject.SetActive(false);
        if (m_action != null) {
            m_action(m_isOK);
        }
	}

    public override bool IsMoneyEnable() {
        return false;
    }
}
