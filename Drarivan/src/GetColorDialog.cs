/*
 * Shows a message next to a sprite tinted with a given colour. Initialize stores the colour and a
 * completion action; the action runs once when the close starts and is then cleared, so a second
 * close does not run it again.
 */
using UnityEngine;

using System;

public class GetColorDialog : DialogBase
{
    [SerializeField]
    private exSprite m_chara = null;
    [SerializeField]
    private TextMeshHelper m_text = null;

    Color m_color;
    Action m_onComplete;

    public void Initialize(Color _color ,string _body ,Action _onComplete )
    {
        m_color = _color;
        m_onComplete = _onComplete;
        m_text.SetText(_body);
        
        m_chara.color = m_color;
        m_chara.Commit();
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(this.name, null);
                break;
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
        this.CheckTouch();
    }

    protected override void StartClose()
    {
        // The action runs at the start of the close, before the close animation and deactivation
        // in FinishClose.
        if (m_onComplete != null)
        {
            m_onComplete();
            m_onComplete = null;
        }
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        base.gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
