/*
 * Runs a dialog with six panels that either registers an email/password account with a secret
 * question or lets a registered user change the password. On opening it hides every panel. It then
 * shows the encourage panel when the static flag is set; otherwise it requests the account status
 * and picks a panel from the reply in ScondStart and SetAdvansdState. Each *UISet method writes
 * all six panel flags, so exactly one panel is active after any switch. Typed text is not captured
 * in the keyboard callbacks: AdvancedCheck and CheckChangePassWord read it with GetText on submit,
 * validate it in a fixed order, and only then call the network layer.
 */
using UnityEngine;

public class AdvancedDialog : DialogBase
{
    /// <summary>
    /// Holds the keyboard that is currently open for input. It is set when an input button is
    /// released and reset to null by that keyboard's close callback.
    /// </summary>
    private Keyboard m_CurrentKeyboard;

    public Keyboard m_MailInputButton;

    public Keyboard m_PassWordInputButton;

    public Keyboard m_RePassWordInputButton;

    public Keyboard m_QuestionAnswerInputButton;

    public GameObject m_First;

    public GameObject m_Encourage;

    public GameObject m_NyankoEntry;

    public GameObject m_GoogleEntry;

    public GameObject m_NyankoRegistered;

    public GameObject m_ChangePassword;

    /// <summary>
    /// Filled from the entry keyboards by AdvancedCheck, or from the server reply by
    /// SetAdvansdState. m_Email is also shown as the title of the registered panel.
    /// </summary>
    public string m_Email;

    public string m_Password;

    public string m_ConfirmPassword;

    public string m_SecretQuestionType;

    public string m_SecretQuestionAnswer;

    public string m_UserType;

    /// <summary>
    /// Static, so it outlives a single dialog instance. When true, StartOpen shows the encourage
    /// panel without any status request. EncourageUISet sets it back to false, so it affects one
    /// opening only.
    /// </summary>
    public static bool m_EncourageFlag;

    public TextMeshHelper m_QuestionText;

    public GameObject m_Questions;

    public exSpriteBorder m_QuestionButton;

    /// <summary>
    /// Holds the chosen secret question: 0 to 3 for Question1 to Question4, or -1 for none.
    /// NyankoEntryUISet resets it to -1, and AdvancedCheck sends it as a string.
    /// </summary>
    private int m_QuestionsNum;

    public Keyboard m_NewPassWordInputButton;

    public Keyboard m_OldPassWordInputButton;

    public Keyboard m_ChangePasswordRePassWordInputButton;

    public TextMeshHelper m_RegisteredMailAddressTitleTextText;

    /// <summary>
    /// Heights for m_QuestionButton: index 0 (250) while the question pulldown is open, index 1
    /// (35) after it closes.
    /// </summary>
    private float[] m_BorderVal = new float[] { 250f, 35f };

    /// <summary>
    /// Dispatches on the released button's GameObject name, so renaming a button in the scene
    /// disconnects its case without any error.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        string name = iButton.name;
        switch (name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                break;

            case "NyankoEntryButton":
                this.NyankoEntryUISet();
                break;

            case "GoogleEntryButton":
                this.GoogleEntryUISet();
                break;

            case "MailInputButton":
                // Each input case opens the matching Keyboard and only tracks it in
                // m_CurrentKeyboard. The result and text passed to the callback are ignored,
                // because the submit methods read the text later through GetText.
                this.m_CurrentKeyboard = this.m_MailInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "PassWordInputButton":
                this.m_CurrentKeyboard = this.m_PassWordInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "RePassWordInputButton":
                this.m_CurrentKeyboard = this.m_RePassWordInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "QuestionButton":
                this.PulldownOn();
                break;

            case "QuestionAnswerInputButton":
                this.m_CurrentKeyboard = this.m_QuestionAnswerInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            // Choosing a question stores its index, shows its localized text and collapses the
            // pulldown. For example, Question3 stores 2 and shows the ADVANCED_SECRET_Q3 text.
            case "Question1":
                this.m_QuestionsNum = 0;
                this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q1", true, string.Empty);
                this.PulldownOff();
                break;

            case "Question2":
                this.m_QuestionsNum = 1;
                this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q2", true, string.Empty);
                this.PulldownOff();
                break;

            case "Question3":
                this.m_QuestionsNum = 2;
                this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q3", true, string.Empty);
                this.PulldownOff();
                break;

            case "Question4":
                this.m_QuestionsNum = 3;
                this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q4", true, string.Empty);
                this.PulldownOff();
                break;

            case "EntryButton":
                this.AdvancedCheck();
                break;

            case "ChangePasswordButton":
                this.ChangePassWordUISet();
                break;

            case "ChangeSecretQuestionButton":
                this.ChangeSecretQuestionUISet();
                break;

            case "OldPassWordInputButton":
                this.m_CurrentKeyboard = this.m_OldPassWordInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "NewPassWordInputButton":
                this.m_CurrentKeyboard = this.m_NewPassWordInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "ChangePasswordRePassWordInputButton":
                this.m_CurrentKeyboard = this.m_ChangePasswordRePassWordInputButton.GetComponent<Keyboard>();
                this.m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)
                {
                    this.m_CurrentKeyboard = null;
                });
                break;

            case "RegistrerPassWordButton":
                this.CheckChangePassWord();
                break;

            case "EncourageEntryButton":
                this.FirstUISet();
                break;
        }
    }

    /// <summary>
    /// Hides all six panels first, so no panel from a previous opening stays visible while the
    /// status request is pending.
    /// </summary>
    protected override void StartOpen()
    {
        this.TextSet();
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(false);
        if (AdvancedDialog.m_EncourageFlag)
        {
            this.EncourageUISet();
        }
        else
        {
            // The panel is chosen only when the reply arrives, in ScondStart. Until then the
            // dialog shows no panel.
            WebRequest.sInstance.GetAdvancedStatus(delegate(AdvancedModel advancedModel)
            {
                this.ScondStart(advancedModel);
            }, true);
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
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        // Deactivates the dialog object when closing finishes, so it can be activated again for
        // the next opening.
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// With a non-null guestUser, the account data is copied in by SetAdvansdState and the advanced
    /// flag is saved through PrefsAccessor. With a null guestUser, the first panel is shown.
    /// </summary>
    public void ScondStart(AdvancedModel result)
    {
        if (result.guestUser != null)
        {
            this.SetAdvansdState(result);
            PrefsAccessor.SetAdvanced(true);
        }
        else
        {
            this.FirstUISet();
        }
    }

    public void FirstUISet()
    {
        this.m_First.SetActive(true);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(false);
    }

    public void EncourageUISet()
    {
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(true);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(false);
        AdvancedDialog.m_EncourageFlag = false;
    }

    /// <summary>
    /// Besides showing the entry panel, this empties every entry field and resets the question
    /// choice to -1. AdvancedCheck then rejects the form until a question is picked again.
    /// </summary>
    public void NyankoEntryUISet()
    {
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(true);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(false);
        this.m_MailInputButton.Clear();
        this.m_PassWordInputButton.Clear();
        this.m_RePassWordInputButton.Clear();
        this.m_QuestionText.SetText(string.Empty);
        this.m_QuestionAnswerInputButton.Clear();
        this.m_QuestionsNum = -1;
    }

    /// <summary>
    /// Writes m_Email into the title before showing the panel, so m_Email must already be filled,
    /// as SetAdvansdState does.
    /// </summary>
    public void NyankoRegisteredUISet()
    {
        this.m_RegisteredMailAddressTitleTextText.SetText(this.m_Email);
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(true);
        this.m_ChangePassword.SetActive(false);
    }

    /// <summary>
    /// Clears the three password keyboards every time, so a half-typed change is dropped when the
    /// panel is shown again.
    /// </summary>
    public void ChangePassWordUISet()
    {
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(true);
        this.m_NewPassWordInputButton.Clear();
        this.m_OldPassWordInputButton.Clear();
        this.m_ChangePasswordRePassWordInputButton.Clear();
    }

    /// <summary>
    /// Shows the same m_ChangePassword panel as ChangePassWordUISet, but leaves its three keyboards
    /// uncleared.
    /// </summary>
    public void ChangeSecretQuestionUISet()
    {
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(false);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(true);
    }

    public void GoogleEntryUISet()
    {
        this.m_First.SetActive(false);
        this.m_Encourage.SetActive(false);
        this.m_NyankoEntry.SetActive(false);
        this.m_GoogleEntry.SetActive(true);
        this.m_NyankoRegistered.SetActive(false);
        this.m_ChangePassword.SetActive(false);
    }

    public void TextSet()
    {
    }

    /// <summary>
    /// Opens the question list and replaces the question text with the title key. The previous
    /// choice disappears from view, but m_QuestionsNum keeps its value until another question is
    /// picked.
    /// </summary>
    public void PulldownOn()
    {
        Debug.Log("pulldown");
        this.m_Questions.SetActive(true);
        this.m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_TITLE_2", true, string.Empty);
        Camera renderCamera = null;
        // The button needs the camera that renders it: the UI camera in the game scene, otherwise
        // the object named TitleCamera. That object must exist, or Find returns null and the
        // GetComponent call throws.
        if (GameController.IsInGameScene())
        {
            renderCamera = UIController.sInstance.m_UICamera;
        }
        else
        {
            renderCamera = GameObject.Find("TitleCamera").GetComponent<Camera>();
        }
        this.m_QuestionButton.renderCamera = renderCamera;
        // Sets the button border to the expanded height of 250. PulldownOff sets it back to 35.
        this.m_QuestionButton.height = this.m_BorderVal[0];
    }

    public void PulldownOff()
    {
        this.m_Questions.SetActive(false);
        this.m_QuestionButton.height = this.m_BorderVal[1];
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, which shows one OK dialog with a
    /// localized message. The account is created only when every check passes.
    /// </summary>
    public void AdvancedCheck()
    {
        this.m_Email = this.m_MailInputButton.GetText();
        this.m_Password = this.m_PassWordInputButton.GetText();
        this.m_ConfirmPassword = this.m_RePassWordInputButton.GetText();
        this.m_SecretQuestionType = this.m_QuestionsNum.ToString();
        this.m_SecretQuestionAnswer = this.m_QuestionAnswerInputButton.GetText();
        Debug.Log("email:" + this.m_Email);
        Debug.Log("secretQuestionType:" + this.m_SecretQuestionType);
        // An empty address and one that fails GameController.isAtMarkCheck both show the same
        // ADVANCED_ERROR_MAIL message.
        if (string.IsNullOrEmpty(this.m_Email))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_MAIL", false, true), null, null, false, false));
        }
        else if (!GameController.isAtMarkCheck(this.m_Email))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_MAIL", false, true), null, null, false, false));
        }
        else if (string.IsNullOrEmpty(this.m_Password))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false, false));
        }
        else if (this.m_Password.Length < 6)
        {
            // Only non-empty passwords shorter than 6 characters reach here. For example, "abc12"
            // (5 characters) stops here, while "abc123" moves on to the confirmation check.
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false, false));
        }
        else if (this.m_Password != this.m_ConfirmPassword)
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE", false, true), null, null, false, false));
        }
        else if (this.m_SecretQuestionType == "-1")
        {
            // "-1" is the string form of the no-question value that NyankoEntryUISet sets.
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_SECRET_Q", false, true), null, null, false, false));
        }
        else if (string.IsNullOrEmpty(this.m_SecretQuestionAnswer))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_SECRET_A", false, true), null, null, false, false));
        }
        else
        {
            // Both password fields are sent. SuccessdAction runs only from this callback, and no
            // failure callback is passed.
            GameController.CreateAdvancedAccount(this.m_Email, this.m_Password, this.m_ConfirmPassword, this.m_SecretQuestionType, this.m_SecretQuestionAnswer, delegate()
            {
                this.SuccessdAction();
            });
        }
    }

    /// <summary>
    /// Saves the advanced flag and confirms with an OK dialog; the current panel is left as it is.
    /// </summary>
    public void SuccessdAction()
    {
        PrefsAccessor.SetAdvanced(true);
        base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_OK", false, true), null, null, false, false));
    }

    /// <summary>
    /// Copies the email, password, question type and answer from result.account, and the user type
    /// from result.guestUser, all stored as strings.
    /// </summary>
    public void SetAdvansdState(AdvancedModel result)
    {
        this.m_Email = result.account.email;
        this.m_Password = result.account.password;
        this.m_SecretQuestionType = result.account.secretQuestionType.ToString();
        this.m_SecretQuestionAnswer = result.account.secretQuestionAnswer;
        this.m_UserType = result.guestUser.userType.ToString();
        Debug.Log("setstate");
        Debug.Log("email:" + this.m_Email);
        Debug.Log("secretQuestionType:" + this.m_SecretQuestionType);
        Debug.Log("userType:" + this.m_UserType);
        // The user type is compared as the string "3". A match shows the registered panel with the
        // stored email; any other value shows the first panel.
        if (this.m_UserType == "3")
        {
            this.NyankoRegisteredUISet();
        }
        else
        {
            this.FirstUISet();
        }
    }

    /// <summary>
    /// Applies the same empty and 6-character checks to the old and the new password, then requires
    /// the new one to match its confirmation. The old password is only checked for form here and is
    /// not compared with anything.
    /// </summary>
    public void CheckChangePassWord()
    {
        string oldPassword = this.m_OldPassWordInputButton.GetText();
        string newPassword = this.m_NewPassWordInputButton.GetText();
        string confirmPassword = this.m_ChangePasswordRePassWordInputButton.GetText();
        if (string.IsNullOrEmpty(oldPassword))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false, false));
        }
        else if (oldPassword.Length < 6)
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false, false));
        }
        else if (string.IsNullOrEmpty(newPassword))
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false, false));
        }
        else if (newPassword.Length < 6)
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false, false));
        }
        else if (newPassword != confirmPassword)
        {
            base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE", false, true), null, null, false, false));
        }
        else
        {
            // No callback is given, so this dialog neither reports a result nor changes panel
            // after sending.
            WebRequest.sInstance.ChangeAdvancedPassWord(oldPassword, newPassword, confirmPassword);
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
