/*
 * Shows the result of a fishing achievement claim in one of three looks. SetUp stores an
 * after-close action, sets the message by text key, activates only the child object that matches
 * the AcceptType, and plays a sound only for Accept. The close button closes the dialog through
 * UIController; when the close finishes, FinishClose runs the stored action and then deactivates
 * the dialog.
 */
using UnityEngine;

public class FishingAchieveAcceptDialog : DialogBase
{
    /// <summary>受け取りタイプ</summary>
    public enum AcceptType
    {
        /// <summary>一位を聞かれてない</summary>
        Accept,
        /// <summary>既に一位を聞いている</summary>
        Exist,
        /// <summary>エラー発生</summary>
        NetworkError,
    }

    private TextMeshHelper m_Text;
    private GameObject m_AcceptObject;
    private GameObject m_ExistObject;
    private GameObject m_NetworkErrorObject;
    private System.Action m_AfterFunction;

    protected override void StartOpen()
    {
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
        // The action is not cleared after it runs, so a later close without a new SetUp call runs
        // the same action again.
        if (m_AfterFunction != null)
        {
            m_AfterFunction();
        }

        base.gameObject.SetActive(false);
    }

    /// <summary>ボタンが押されたときの処理</summary>
    /// <param name="iButton">押されたボタン</param>
	public override void ButtonReleased(ButtonManager iButton)
    {
        // The switch matches the button's GameObject name, and any name other than "CloseButton"
        // is ignored.
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                break;
        }
    }

    /// <summary>状態をセットアップ</summary>
    /// <param name="type">受取タイプ</param>
    /// <param name="afterAct">終了後実行関数</param>
	public void SetUp(AcceptType type, System.Action afterAct)
    {
        // A null action is allowed, because FinishClose checks for null before calling it.
        m_AfterFunction = afterAct;

        // The child lookups here and below are cached in fields on the first SetUp call, and later
        // calls reuse them.
        if (m_Text == null)
        {
            m_Text = transform.FindChild("MessageText").GetComponent<TextMeshHelper>();
        }

        string str;

        // Any type other than Accept or Exist, NetworkError included, falls through to the error
        // key.
        if (type == AcceptType.Accept)
        {
            str = "FISHING_ACHIEVE_CLEAR";
        }
        else if (type == AcceptType.Exist)
        {
            str = "FISHING_ACHIEVE_EXIST";
        }
        else
        {
            str = "FISHING_ACHIEVE_ERROR";
        }

        m_Text.SetTextByKeyString(str);

        if (m_AcceptObject == null)
        {
            m_AcceptObject = transform.FindChild("AchieveAccept").gameObject;
        }
        if (m_ExistObject == null)
        {
            m_ExistObject = transform.FindChild("AchieveExist").gameObject;
        }
        if (m_NetworkErrorObject == null)
        {
            m_NetworkErrorObject = transform.FindChild("AchieveNetworkError").gameObject;
        }

        // Each line compares against a different enum value, so for a defined type exactly one of
        // the three objects ends up active.
        m_AcceptObject.SetActive(type == AcceptType.Accept);
        m_ExistObject.SetActive(type == AcceptType.Exist);
        m_NetworkErrorObject.SetActive(type == AcceptType.NetworkError);

        //SE再生
        if(type == AcceptType.Accept)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.RodGet,-1);
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
