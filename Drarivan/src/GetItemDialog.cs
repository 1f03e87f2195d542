/*
 * Shows an obtained item's icon and a message, and runs a completion action once at the start of
 * the close. For a puzzle piece that the player already holds at least divCnt of, Initialize shows
 * the exchange-piece icon instead.
 */
using UnityEngine;

public class GetItemDialog : DialogBase
{
    public enum State
    {
        MENU,
        VIEW,
        MAX,
        INVALID
    }

    [SerializeField]
    private ItemIconSprite m_item= null;
    [SerializeField]
    private TextMeshHelper m_text = null;

    ItemList m_itemID;
    System.Action m_onComplete;

    static readonly float SCROLL_MAX_SPEED = 200.0f;
    static readonly float SCROLL_TIME = 1.0f;

    public void Initialize(ItemList _itemID, string _body, System.Action _onComplete)
    {
        m_itemID = _itemID;
        m_onComplete = _onComplete;
        m_text.SetText(_body);
        // Without item parameters, the puzzle check is skipped and the icon uses the given ID.
        ItemListParam.InnerClass param = GameController.GetItemParam(_itemID);
        if(param != null)
        {
            if(param.ShopType == ShopType.PUZZLE_PIECE)
            {
                PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
                // The loop stops at the first entry for this piece whose count is reached; for
                // example, with divCnt 4 and 4 pieces held, the icon becomes
                // PUZZLE_EXCHANGE_PIECE.
                foreach (PuzzleParam.Param pParam in puzzleParam.Params)
                {
                    if(pParam.pieceID == _itemID)
                    {
                        if (PlayerController.GetItemCount(_itemID) >= pParam.divCnt)
                        {
                            // Only the local parameter changes here; m_itemID keeps the original
                            // item ID.
                            _itemID = ItemList.PUZZLE_EXCHANGE_PIECE;
                            break;
                        }
                    }
                }
            }
        }
        m_item.SetSprite(_itemID);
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
        // The action is cleared after it runs, so a repeated StartClose does not call it twice.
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
