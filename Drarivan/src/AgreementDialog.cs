/*
 * Runs the terms-agreement screen. The agree button stays grey and untouchable until the check box
 * is ticked, and agreeing starts user creation through WebRequest. The advanced-account button
 * appears only when the status reply allows it.
 */
using UnityEngine;

public class AgreementDialog : MonoBehaviour
{
    public TextMeshHelper m_TitleText;

    public TextMeshHelper m_AgreementText;

    public TextMeshHelper m_AgreeText;

    public TextMeshHelper m_CheckText;

    public TextMeshHelper m_AdvancedText;

    public GameObject CheckIcon;

    public exSpriteBorder AgreeButton;

    public BoxCollider AgreeButtonBoxCollider;

    public GameObject m_AdvancedButton;

    private bool m_CheckFlag;

    /// <summary>
    /// Sets the check state, button look and texts before sending the status request, so the screen
    /// is consistent before any reply arrives.
    /// </summary>
    private void Start()
    {
        this.m_CheckFlag = false;
        this.CheckIcon.SetActive(false);
        this.AgreeButtonSet();
        this.TextSet();
        WebRequest.sInstance.GetAdvancedStatus(delegate(AdvancedModel advancedModel)
        {
            this.AdvancedButtonCheck(advancedModel);
        }, false);
    }

    /// <summary>
    /// Forwards to BootController's CheckTouch on every frame while this screen is active.
    /// </summary>
    private void Update()
    {
        BootController.sInstance.CheckTouch();
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        string name = iButton.name;
        switch (name)
        {
            case "AgreementTextButton":
                UIController.OpenWebView("/help/terms");
                break;

            case "AgreeButton":
                WebRequest.sInstance.CreateUserData();
                break;

            case "CheckBox":
                // Flips the flag, mirrors it in the check icon, and refreshes the agree button's
                // look and collider.
                this.m_CheckFlag = !this.m_CheckFlag;
                this.CheckIcon.SetActive(this.m_CheckFlag);
                this.AgreeButtonSet();
                break;

            case "AdvancedButton":
                UIController.OpenDialog("DialogModelChange", null);
                break;
        }
    }

    private void TextSet()
    {
        this.m_TitleText.SetTextByKeyString("PROTECTION_TITLE", true, string.Empty);
        this.m_AgreementText.SetTextByKeyString("TERMS_CONSENT", true, string.Empty);
        this.m_AgreeText.SetTextByKeyString("TERMS_AGREE", true, string.Empty);
        this.m_CheckText.SetTextByKeyString("TERMS_MESSAGE", true, string.Empty);
    }

    /// <summary>
    /// Ticked gives a green tint and an enabled collider. Unticked gives grey and a disabled
    /// collider, so the button cannot be released and the AgreeButton case cannot run.
    /// </summary>
    public void AgreeButtonSet()
    {
        if (this.m_CheckFlag)
        {
            this.AgreeButton.color = new Color(0.25f, 0.8f, 0.05f, 1f);
            this.AgreeButtonBoxCollider.enabled = true;
        }
        else
        {
            this.AgreeButton.color = Color.gray;
            this.AgreeButtonBoxCollider.enabled = false;
        }
    }

    public void OpenAnimation()
    {
        base.GetComponent<Animation>().Play("OpenDialog");
    }

    public void CloseAnimation()
    {
        base.GetComponent<Animation>().Play("CloseDialog");
    }

    /// <summary>
    /// Shows the advanced button only when isNotOpen is false; nothing in this class hides it
    /// again.
    /// </summary>
    public void AdvancedButtonCheck(AdvancedModel advancedModel)
    {
        if (!advancedModel.isNotOpen)
        {
            this.AdvancedButtonOn();
        }
    }

    public void AdvancedButtonOn()
    {
        this.m_AdvancedButton.SetActive(true);
    }
}
