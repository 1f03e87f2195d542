/*
 * Pages through content with the left and right buttons and redraws a current-over-total page
 * label every frame from the base class's paging state. StartOpen passes the serialized slide
 * limit to the base class, and Opened runs the base's touch, reverb and over-limit checks.
 */
using UnityEngine;

public class FlickSampleDialog : DialogBase
{
    [SerializeField]
    TextMeshHelper m_PageIndexText = null;

    [SerializeField]
    float m_SlideLimit = -3000;

    protected override void Update()
    {
        base.Update();

        // The label is rebuilt every frame; for example, page 2 of 5 shows "2/5".
        m_PageIndexText.text = GetPageIndex().ToString() + "/" + m_Flick.m_MaxPageNum;
    }

    protected override void StartOpen()
    {
        SetLimit(m_SlideLimit);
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
        UpdateReverb();
        OverLimitCheck();
    }


    protected override void StartClose()
    {

    }


    protected override void Close()
    {

    }


    protected override void FinishClose()
    {

        this.gameObject.SetActive(false);
    }


    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(this.name, null);
                break;

            case "LeftButton":
                PrevPage();
                break;

            case "RightButton":
                NextPage();
                break;
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
