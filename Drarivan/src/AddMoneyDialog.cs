/// <summary>
/// Shows six coin packs bought with rubies and opens the ruby-use dialog for the pack whose button
/// is released. m_CoinCount and m_RubyCount are parallel arrays: index i holds the coins and ruby
/// cost of pack i + 1, and both label arrays follow the same order. The labels are filled when
/// opening starts. Update tracks whether this dialog is the forefront panel, so that OnResume runs
/// once each time it returns to the front.
/// </summary>
public class AddMoneyDialog : DialogBase
{
    /// <summary>
    /// CountTextSet reads indices 0 to 5 of all four arrays, so each must hold at least this many
    /// entries.
    /// </summary>
    private const int m_MoneyButtonCount = 6;

    public TextMeshHelper m_TitleText;

    public TextMeshHelper[] m_CoinCountText = new TextMeshHelper[m_MoneyButtonCount];
    public TextMeshHelper[] m_RubyCountText = new TextMeshHelper[m_MoneyButtonCount];

    private int[] m_CoinCount = new int[]
    {
        10000, 51000, 105000, 220000, 580000, 1000000
    };

    private int[] m_RubyCount = new int[]
    {
        10, 50, 100, 200, 500, 800
    };

    bool m_IsFocusing;

    protected override void StartOpen()
    {
        CountTextSet();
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
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        //前面に来たらフォーカス中にする
        if (!m_IsFocusing && Singleton<DialogManager>.I.ForefrontPanel != null &&
            Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAddMoney")
        {
            // The flag is set before OnResume, so OnResume runs only on the frame the dialog
            // becomes forefront, not on every frame.
            m_IsFocusing = true;

            OnResume();
        }
        // Any other forefront panel, or none, clears the flag, so the next return to the front
        // triggers OnResume again.
        if (Singleton<DialogManager>.I.ForefrontPanel == null ||
            Singleton<DialogManager>.I.ForefrontPanel.name == null ||
            Singleton<DialogManager>.I.ForefrontPanel.name != "DialogAddMoney")
        {
            m_IsFocusing = false;
        }
    }

    void OnResume()
    {

    }

    public void CountTextSet()
    {
        for (int i = 0; i < m_MoneyButtonCount; i++)
        {
            m_CoinCountText[i].SetText(Util.Number2StringComma(m_CoinCount[i]));
            m_RubyCountText[i].SetText(Util.Number2StringComma(m_RubyCount[i]));
        }

        m_TitleText.SetTextByKeyString("COINSHOP");
    }

    public void ButtonPressed(ButtonManager iButton)
    {
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
                break;

            // Button_money0N uses index N - 1 after logging a page view. For example,
            // Button_money03 offers 105,000 coins for 100 rubies.
            case "Button_money01":
                Native.TrackPageView("/CoinShop/item01");

                UIController.OpenUseRubyDialog(m_RubyCount[0], null, CautionDetailType.BUY_COIN, m_CoinCount[0]);
                break;

            case "Button_money02":
                Native.TrackPageView("/CoinShop/item02");

                UIController.OpenUseRubyDialog(m_RubyCount[1], null, CautionDetailType.BUY_COIN, m_CoinCount[1]);
                break;

            case "Button_money03":
                Native.TrackPageView("/CoinShop/item03");

                UIController.OpenUseRubyDialog(m_RubyCount[2], null, CautionDetailType.BUY_COIN, m_CoinCount[2]);
                break;

            case "Button_money04":
                Native.TrackPageView("/CoinShop/item04");

                UIController.OpenUseRubyDialog(m_RubyCount[3], null, CautionDetailType.BUY_COIN, m_CoinCount[3]);
                break;

            case "Button_money05":
                Native.TrackPageView("/CoinShop/item05");

                UIController.OpenUseRubyDialog(m_RubyCount[4], null, CautionDetailType.BUY_COIN, m_CoinCount[4]);
                break;

            case "Button_money06":
                Native.TrackPageView("/CoinShop/item06");

                UIController.OpenUseRubyDialog(m_RubyCount[5], null, CautionDetailType.BUY_COIN, m_CoinCount[5]);
                break;
        }
    }

    /// <summary>
    /// インベントリにいても表示するかどうか
    /// </summary>
    /// <returns>表示するかどうか</returns>
    public override bool IsMoneyEnable()
    {
        return false;
    }
}
