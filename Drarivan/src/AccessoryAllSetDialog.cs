/*
 * Confirmation dialog that asks whether to apply a change to every accessory. SetUp stores the
 * confirm and cancel callbacks and sets the title text. ButtonReleased runs the matching callback,
 * then closes the dialog. A callback that is null is skipped.
 */
using UnityEngine;

/// <summary>
/// 全アクセサリに装備するか　ダイアログ
/// </summary>
public class AccessoryAllSetDialog : DialogBase
{
    [SerializeField]
    TextMeshHelper m_titleText;

    System.Action m_onComplete;         //!< 全アクセサリにセットする
    System.Action m_onCancel;           //!< キャンセル

    public override void ButtonReleased(ButtonManager iButton)
    {
        // Buttons are matched by their GameObject name. A press on any other name does nothing and
        // leaves the dialog open.
        switch (iButton.name)
        {
            case "PurchaseButton":          // 全設定
                // The callback runs before CloseDialog, while the dialog is still open.
                if( m_onComplete != null ) m_onComplete();
                UIController.CloseDialog(this.name, null);
                break;
            case "CancelButton":            // キャンセル
                if (m_onCancel != null) m_onCancel();
                UIController.CloseDialog(this.name, null);
                break;
        }
    }


    protected override void Open() { }
    protected override void FinishOpen() { }
    protected override void Opened() { CheckTouch(); }
    protected override void StartClose() { }
    protected override void Close() { }

    protected override void FinishClose()
    {
        // When closing finishes, the object is only deactivated, so it can be reused and set up
        // again.
        this.gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable() { return true; }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void SetUp(System.Action _onComplete, System.Action _onCancel)
    {
        m_onComplete = _onComplete;
        m_onCancel = _onCancel;

        // 文章設定
        m_titleText.SetText(GameString.GetString("ACCESSORY_SHOP_ALL_CHANGE_TITLE", false, true));
    }
}
