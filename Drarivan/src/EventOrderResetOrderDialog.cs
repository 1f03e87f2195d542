/*
 * Remembers which button closed the dialog and passes that result to the Setup callback once the
 * close has finished.
 */
using UnityEngine;

/// <summary>
/// 伝票リセットの確認。閉じ終わったら OK で閉じたかどうかを返す。
/// </summary>
public class EventOrderResetOrderDialog : DialogBase
{
    private bool m_isOK;
    private System.Action<bool> m_onComplete;

    public void Setup(System.Action<bool> _onComplete)
    {
        // Setup clears the flag, so an OK from an earlier use does not carry over.
        m_isOK = false;
        m_onComplete = _onComplete;
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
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

    protected override void Opened()
    {
        this.CheckTouch();
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
        // The callback is cleared before it runs, so each Setup reports at most once even if the
        // dialog is closed again.
        var onComplete = m_onComplete;
        m_onComplete = null;
        if (onComplete != null)
        {
            onComplete(m_isOK);
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
