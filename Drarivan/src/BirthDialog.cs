/*
 * Asks for a birth year and month, checks them locally, and sends them with UpdateUserAge. Both
 * Keyboard fields are read only when OK is released. Bad input shows the failure text and clears
 * both fields; a successful reply closes the dialog and opens a confirmation.
 */
using UnityEngine;

public class BirthDialog : DialogBase
{
    public Keyboard m_BirthYear;

    public Keyboard m_BirthMonth;

    public TextMeshHelper m_OKText;

    public TextMeshHelper m_BirthTitle;

    public TextMeshHelper m_BirthSubTitle;

    public TextMeshHelper m_FailureText;

    public TextMeshHelper m_YearText;

    public TextMeshHelper m_MonthText;

    public GameObject m_YearObject;

    public GameObject m_MonthObject;

    /// <summary>
    /// Local positions per language, index 0 for JP and 1 for EN. In JP the year sits left of the
    /// month (x -140 and 100); in EN the month sits left of the year (x -180 and 100).
    /// </summary>
    private Vector3[] m_YearObjectPosition = new Vector3[]
    {
        new Vector3(-140f, -50f, -1f),
        new Vector3(100f, -50f, -1f)
    };

    private Vector3[] m_MonthObjectPosition = new Vector3[]
    {
        new Vector3(100f, -50f, -1f),
        new Vector3(-180f, -50f, -1f)
    };

    public override void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("RELEASED BUTTON : " + iButton.name);
        string name = iButton.name;
        switch (name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                break;

            case "InputYear":
                // The keyboard callbacks are empty; SetBirthday reads the typed text itself.
                this.m_BirthYear.Open(delegate(Keyboard.RESULT result, string text)
                {
                });
                break;

            case "InputMonth":
                this.m_BirthMonth.Open(delegate(Keyboard.RESULT result, string text)
                {
                });
                break;

            case "OKButton":
                this.SetBirthday();
                break;
        }
    }

    /// <summary>
    /// Bounds are inclusive: 1900 and 2030 pass, 1899 and 2031 fail.
    /// </summary>
    private bool isValidYear(int year)
    {
        return 1900 <= year && year <= 2030;
    }

    private bool isValidMonth(int month)
    {
        return 1 <= month && month <= 12;
    }

    /// <summary>
    /// Parse failures and range failures both go to InputFailure. For example, year "1985" with
    /// month "13" parses but fails isValidMonth, so nothing is sent.
    /// </summary>
    private void SetBirthday()
    {
        int num = 0;
        int num2 = 0;
        if (!int.TryParse(this.m_BirthYear.GetText(), out num) || !int.TryParse(this.m_BirthMonth.GetText(), out num2))
        {
            this.InputFailure();
            return;
        }
        if (!this.isValidYear(num) || !this.isValidMonth(num2))
        {
            this.InputFailure();
            return;
        }
        // On success, this dialog closes before the OK dialog opens, and a page view is recorded.
        // On failure, only the network error dialog appears, and the fields keep their text.
        WebRequest.sInstance.UpdateUserAge(num, num2, delegate(UserAgeUpdateBirthdayModel model)
        {
            UIController.CloseDialog(base.name, null);
            UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("PURCHASE_AGE_AUTH_OK_BODY", false, true), null, base.GetComponent<DialogBase>(), false, false);
            Native.TrackPageView("/InputBirthSccess");
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Clears both fields on every opening, then sets the texts and the layout.
    /// </summary>
    protected override void StartOpen()
    {
        this.m_BirthYear.Clear();
        this.m_BirthMonth.Clear();
        this.TextSet();
        this.StartUISet();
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
        base.gameObject.SetActive(false);
    }

    private void TextSet()
    {
        this.m_BirthTitle.SetTextByKeyString("PROTECTION_TITLE", true, string.Empty);
        this.m_BirthSubTitle.SetTextByKeyString("PURCHASE_AGE_AUTH_BODY", true, string.Empty);
        this.m_FailureText.SetTextByKeyString("TUTORIAL_AGE_ERROR", true, string.Empty);
        this.m_YearText.SetTextByKeyString("TUTORIAL_AGE_YEAR", true, string.Empty);
        this.m_MonthText.SetTextByKeyString("TUTORIAL_AGE_MONTH", true, string.Empty);
        this.m_OKText.SetTextByKeyString("OPTION_BTN_OK", true, string.Empty);
    }

    private void StartUISet()
    {
        this.m_FailureText.gameObject.SetActive(false);
        // Only JP and EN move the objects; any other language keeps their current positions.
        if (Property.LanguageIndex == Property.LANGUAGES.JP)
        {
            this.m_YearObject.transform.localPosition = this.m_YearObjectPosition[0];
            this.m_MonthObject.transform.localPosition = this.m_MonthObjectPosition[0];
        }
        else if (Property.LanguageIndex == Property.LANGUAGES.EN)
        {
            this.m_YearObject.transform.localPosition = this.m_YearObjectPosition[1];
            this.m_MonthObject.transform.localPosition = this.m_MonthObjectPosition[1];
        }
    }

    /// <summary>
    /// Shows the failure line, empties both keyboards and records a page view. The line stays
    /// visible until StartUISet hides it on the next opening.
    /// </summary>
    private void InputFailure()
    {
        this.m_FailureText.gameObject.SetActive(true);
        this.m_BirthYear.Clear();
        this.m_BirthMonth.Clear();
        Native.TrackPageView("/InputBirthFailure");
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
