/*
 * A dialog backdrop shown during tutorials. Opening blocks touch and hides the close button,
 * finishing the open animation notifies TutorialController, and finishing the close deactivates
 * the object. A CloseButton release is forwarded to the tutorial controller only while that button
 * is visible. It reports that money display is disabled.
 */
using UnityEngine;

public class TutorialBackGround : DialogBase
{
    public static TutorialBackGround sInstance = null;

    public Transform   m_TutorialHandParent;
    public GameObject  m_CloseButton;

    public TutorialController m_TutorialController = null;

    protected override void StartOpen() { OpenAnimetionStart(); }
    protected override void Open() {}

    protected override void FinishOpen() { OpenAnimetionFinish(); }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose() { }
    protected override void Close() { }
    protected override void FinishClose()
    {
        CloseAnimetionFinish();
        // The object is deactivated only after the close animation hook has run.
        gameObject.SetActive(false);
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                // While the close button is hidden, releases on it are ignored and never reach the
                // controller.
                if (m_CloseButton.gameObject.activeSelf)
                {
                    m_TutorialController.ButtonReleased(iButton);
                }
                break;
            default:
                break;
        }
        
    }
    
    public void OpenAnimetionStart()
    {
        //今のところ、フラグの管理がこれしか分からなかったので
        TouchController.m_TouchableFlag = false;

        m_CloseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// このアニメーションが終わった時だけ、m_SpeechFlagを true にしたい
    /// </summary>
    public void OpenAnimetionFinish()
    {
        TutorialController.OnFinishBGOpen();
    }

    public void CloseAnimetionStart()
    {
    }

    public void CloseAnimetionFinish()
    {
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
