/*
 * Shows an obtained treasure with its icon, its name looked up from the item ID, a message, and
 * rarity stars taken from the traveler treasure parameters. Like the other item dialogs, it runs
 * the completion action once at the start of the close and deactivates the dialog when the close
 * finishes.
 */
using UnityEngine;


public class GetTreasureDialog : DialogBase
{
    [SerializeField]
    ItemIconSprite m_item = null;
    [SerializeField]
    TextMeshHelper m_itemText = null;
    [SerializeField]
    TextMeshHelper m_mainText = null;
    [SerializeField]
    exSpriteBorder m_itemBG = null;
    [SerializeField]
    exSprite[] m_rareStar = null;

    ItemList m_itemID;
    System.Action m_onComplete;

    public void Initialize(ItemList _itemID, string _body, System.Action _onComplete)
    {
        m_itemID = _itemID;
        m_onComplete = _onComplete;
        // The name is looked up through a cached string key for the item ID and then passed
        // through GameString.
        m_itemText.SetText(GameString.GetString(ItemNameCache.ToStringCache(_itemID)));
        m_mainText.SetText(_body);
        m_item.SetSprite(_itemID);
        TravelerTreasureParam.Param param = TravelerController.GetInstance().GetTreasureParam(_itemID);
        // With no treasure parameters, SetRare is not called, so the stars keep whatever state
        // they had from an earlier Initialize or from the prefab.
        if (param != null)
        {
            SetRare(param.rare);
        }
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

    /// <summary>
    /// レア度セット
    /// </summary>
    /// <param name="rare"></param>
    void SetRare(int rare)
    {
        // Stars whose index is below rare are shown, and every star, shown or hidden, gets the
        // same sprite tier; for example, rare 2 shows stars 0 and 1 with "rare_star_2" and hides
        // star 2.
        for (int i = 0; i < m_rareStar.Length; i++)
        {
            exSprite star = m_rareStar[i];
            // 星は3つしか用意されていない.
            m_rareStar[i].gameObject.SetActive(i < rare);
            // 星のレア度は3以上はないと想定する.
            if (rare <= 1)
            {
                // A rare of 1 or less, 0 and negative values included, uses the first sprite; with
                // 0 or less every star is hidden.
                star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_1"), false);
            }
            else if(rare <= 2)
            {
                star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_2"), false);
            }else
            {
                // Any rare of 3 or more uses the third sprite.
                star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_3"), false);
            }
        }

    }
}
