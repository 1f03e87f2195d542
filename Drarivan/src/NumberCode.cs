
/// <summary>
/// NumberCode
/// </summary>
public class NumberCode : DialogBase
{
    private const string DEFAULT_TEXT = "--------";

    /// <summary>
    /// Placeholder shown while no character has been typed; each '-' marks an empty slot, and typed
    /// characters overwrite slots from the left.
    /// </summary>
    public static NumberCode sdInstance;

    private readonly UnityEngine.Color DISABLED_COLOR = new UnityEngine.Color(0.9019608f, 0.9019608f, 0.9019608f, 1f);

    private readonly UnityEngine.Color ENABLED_COLOR = new UnityEngine.Color(0.2509804f, 0.8117647f, 0.050980393f, 1f);

    [UnityEngine.SerializeField]
    private int MAX_TEXT_LENGTH;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject AlphabetKey;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject NumberKey;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_OkButton;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_FriendNoticeText;

    [UnityEngine.SerializeField]
    private TextMeshHelper m_SwitchButtonText;

    private TextMeshHelper m_cachedTextMesh;

    /// <summary>
    /// Number of slots filled so far, kept between 0 and MAX_TEXT_LENGTH; the code is the first
    /// NumberLength characters of the displayed text.
    /// </summary>
    private int NumberLength;

    private string DefaultText;

    /// <summary>
    /// Lets initializeCodeView hide the notice text only once after each Clear.
    /// </summary>
    private bool m_AlreadyInactiveNoticeText;

    /// <summary>
    /// True while the number keys are up; each SwitchButton press flips it.
    /// </summary>
    private bool switchKeyboard = true;

    private UnityEngine.Camera m_UICamera
    {
        get
        {
            // Falls back to the title camera when UICamera.Get() returns null.
            return UICamera.Get() != null ? UICamera.Get() : TitleCamera.Get();
        }
    }

    public void Start()
    {
        initCode();
    }

    /// <summary>
    /// コードの初期化
    /// </summary>
    public void initCode()
    {
        // The text mesh must be cached before Clear runs, because Clear writes to it.
        this.m_cachedTextMesh = GetComponentInChildren<TextMeshHelper>();

        this.NumberLength = 0;
        this.m_OkButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
        this.m_OkButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
        this.Clear();

    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    /// <summary>
    /// ボタンが離された時
    /// </summary>
    /// <param name="iButton">ボタンの情報</param>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "ClearButton":
                this.Delete1char();
                break;
            case "PasteButton":
                string pasteCode_ = Native.PasteText();
                // Runs even when the pasted text is rejected, so the placeholder replaces an empty
                // view.
                this.initializeCodeView();
                // Pasted characters are appended after any already typed and stop once the code is
                // full; for example, with MAX_TEXT_LENGTH 8, three typed and eight pasted, only
                // the first five pasted characters are kept.
                if (0 < pasteCode_.Length && pasteCode_.Length <= this.MAX_TEXT_LENGTH)
                {
                    // Writing at index NumberLength relies on the displayed text being at least
                    // MAX_TEXT_LENGTH long, as the placeholder supplies.
                    char[] pasteCodeArray_ = m_cachedTextMesh.text.ToCharArray();
                    for (int i = 0; i < pasteCode_.Length; ++i)
                    {
                        if (this.MAX_TEXT_LENGTH <= this.NumberLength)
                        {
                            break;
                        }
                        pasteCodeArray_[this.NumberLength] = pasteCode_.ToCharArray()[i];
                        this.m_cachedTextMesh.SetText(new string(pasteCodeArray_));
                        ++this.NumberLength;
                    }
                    // The OK button becomes pressable only once every slot is filled.
                    if (this.NumberLength == this.MAX_TEXT_LENGTH)
                    {
                        this.m_OkButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
                        this.m_OkButton.GetComponent<exSpriteBorder>().renderCamera = this.m_UICamera;
                        this.m_OkButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
                    }
                }
                break;
            case "SwitchButton":
                if (switchKeyboard)
                {
                    this.AlphabetKey.SetActive(true);
                    this.NumberKey.SetActive(false);
                    // The label names the layout that the next press will switch to.
                    m_SwitchButtonText.SetText("123");
                    switchKeyboard = !switchKeyboard;
                }
                else
                {
                    this.AlphabetKey.SetActive(false);
                    this.NumberKey.SetActive(true);
                    m_SwitchButtonText.SetText("ABC");
                    switchKeyboard = !switchKeyboard;
                }
                break;
            case "InputButton":
                // Does nothing once a character has been entered, so an unfinished code is not
                // replaced by the placeholder.
                if (0 < this.NumberLength)
                {
                    break;
                }
                this.m_FriendNoticeText.SetActive(false);
                this.m_AlreadyInactiveNoticeText = true;
                this.m_cachedTextMesh.SetText(DEFAULT_TEXT);
                break;
            default:
                // Any other button types the first character of its GameObject name; with
                // "--------" showing, a button named "7" gives "7-------" and NumberLength 1.
                if (this.m_cachedTextMesh != null && this.NumberLength < this.MAX_TEXT_LENGTH)
                {
                    this.initializeCodeView();
                    char[] codeArray_ = m_cachedTextMesh.text.ToCharArray();
                    codeArray_[this.NumberLength] = iButton.name.ToCharArray()[0];
                    this.m_cachedTextMesh.SetText(new string(codeArray_));
                    ++this.NumberLength;
                }
                if (this.NumberLength == this.MAX_TEXT_LENGTH)
                {
                    this.m_OkButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
                    this.m_OkButton.GetComponent<exSpriteBorder>().renderCamera = this.m_UICamera;
                    this.m_OkButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
                }
                break;
        }
    }

    /// <summary>
    /// コードの取得
    /// </summary>
    /// <returns>string</returns>
    public string GetText()
    {
        if (this.NumberLength == 0)
        {
            return string.Empty;
        }
        // For example, "78------" with NumberLength 2 returns "78".
        return m_cachedTextMesh.text.Substring(0, this.NumberLength);
    }

    /// <summary>
    /// 1文字削除
    /// </summary>
    public void Delete1char()
    {
        // The OK button is disabled even when nothing is left to delete, since the code can no
        // longer be full.
        this.m_OkButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
        this.m_OkButton.GetComponent<exSpriteBorder>().renderCamera = this.m_UICamera;
        this.m_OkButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
        if (this.NumberLength < 1)
        {
            return;
        }
        char[] codeArray_ = m_cachedTextMesh.text.ToCharArray();
        --this.NumberLength;
        // Puts the placeholder dash back in the last filled slot, so "78------" becomes
        // "7-------".
        codeArray_[this.NumberLength] = '-';
        this.m_cachedTextMesh.SetText(new string(codeArray_));
    }
    private void initializeCodeView()
    {
        // Shows the placeholder only while the code is empty, so entered characters are never
        // wiped.
        if (this.NumberLength < 1)
        {
            this.m_cachedTextMesh.SetText(DEFAULT_TEXT);
        }
        if (!m_AlreadyInactiveNoticeText)
        {
            this.m_FriendNoticeText.SetActive(false);
            this.m_AlreadyInactiveNoticeText = true;
        }
        // Sets the font size on the first TextMesh found among the children.
        this.GetComponentInChildren<UnityEngine.TextMesh>().fontSize = 33;
    }

    /// <summary>
    /// コードのクリア
    /// </summary>
    public void Clear()
    {
        this.NumberLength = 0;
        // Leaves the text empty rather than the placeholder; initializeCodeView restores the
        // placeholder on the next key press.
        this.m_cachedTextMesh.SetText(string.Empty);
        this.m_FriendNoticeText.GetComponent<TextMeshHelper>().SetTextByKeyString("NEW_FRIEND_NUMBERINVITED_TEXT");
        this.m_FriendNoticeText.SetActive(true);
        // Resetting the flag lets the next input hide the notice again.
        this.m_AlreadyInactiveNoticeText = false;
    }
}
