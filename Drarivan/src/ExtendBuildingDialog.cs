/*
 * Confirmation dialog for paying to extend a building. SetObject must be called before the consume
 * button is used: it stores the target object and an optional callback, and fills in the
 * description and the comma-formatted price. On consume, if the player's money is below the price,
 * a shortage caution reports the missing amount. Otherwise StartExtend runs, and on success the
 * dialog closes, drops its reference and fires the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtendBuildingDialog : DialogBase
{
    //選択中の拡張施設オブジェクトを格納
    private ExtendBuildingObject m_ExtendBuildingObject = null;

    //価格表示
    public TextMeshHelper m_PriceFont = null;

    //タイトル表示
    public TextMeshHelper m_TitleFont = null;

    //説明文表示
    public TextMeshHelper m_DescriptionFont = null;

    //OKボタン文言
    public TextMeshHelper m_OKButtonFont = null;

    //NGボタン文言
    public TextMeshHelper m_NGButtonFont = null;

    //拡張を実行した時のコールバック
    private Action m_onExtend = null;

    protected override void StartOpen()
    {
        // The title and both button labels are set from text keys each time the dialog opens.
        m_TitleFont.SetTextByKeyString("EXTENDTITLE", true, string.Empty);
        m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING_YES", true, string.Empty);
        m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO", true, string.Empty);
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

    /// <summary>
    /// ボタン押下時
    /// </summary>
    /// <param name="iButton">押下されたボタンの情報</param>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            //閉じるボタン
            case "CloseButton":
                UIController.CloseDialog(name, (Action)null);
                // Dropping the reference means a later consume needs a fresh SetObject.
                m_ExtendBuildingObject = null;
                break;

            //拡張を実行
            case "ConsumeButton":
                if (PlayerController.GetMoney() < m_ExtendBuildingObject.Price)
                {
                    // LostMoney is the shortfall, with money truncated to int. For example, a
                    // price of 5000 with 3200 money gives 1800.
                    var param = new Dictionary<string, int>{
                    {
                        "LostMoney", m_ExtendBuildingObject.Price - (int)PlayerController.GetMoney()
                    }
                };
                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param, null, null);
                }
                else if (m_ExtendBuildingObject != null && m_ExtendBuildingObject.StartExtend())
                {
                    // The dialog closes, forgets the object and calls the callback only when
                    // StartExtend returns true.
                    UIController.CloseDialog(name, (Action)null);
                    m_ExtendBuildingObject = null;
                    if(m_onExtend != null)
                    {
                        m_onExtend();
                    }
                }
                break;
        }
    }

    public void SetObject(string description, ExtendBuildingObject obj, Action _onExtend = null)
    {
        m_ExtendBuildingObject = obj;
        m_DescriptionFont.text = description;
        // The price is shown with comma separators from Util.Number2StringComma.
        m_PriceFont.SetText(Util.Number2StringComma(m_ExtendBuildingObject.Price));
        m_onExtend = _onExtend;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
