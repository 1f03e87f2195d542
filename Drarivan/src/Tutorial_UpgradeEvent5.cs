/*
 * Runs a ten-step tutorial for the upgrade event with id EVENT_ID. Each StateList member has a
 * same-named public method for its step. Update advances past every WAIT_ENABLE step once the
 * player has level 10 or more and the event is current. PRESENT_ITEM grants one
 * UPGRADE_CONSTELLATIONDOME_1 only when no grade is in the box or on either map, and the SHOP
 * steps then point arrows at the decoration shop button, a tab and that item.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// アップグレードイベント５のチュートリアル
/// </summary>
public class Tutorial_UpgradeEvent5 : TutorialBase2<Tutorial_UpgradeEvent5>
{
    /// <summary>
    /// Update looks for a current upgrade event whose eventData.id equals this value.
    /// </summary>
    static int EVENT_ID = 5;
    /// <summary>
    /// The first value is both what gets given and what SHOP2 targets. All four grades are checked
    /// first.
    /// </summary>
    static ItemList PRESENT_ITEMLIST = ItemList.UPGRADE_CONSTELLATIONDOME_1;
    static ItemList SAME_SYSTEM_ITEMLIST_1 = ItemList.UPGRADE_CONSTELLATIONDOME_1;
    static ItemList SAME_SYSTEM_ITEMLIST_2 = ItemList.UPGRADE_CONSTELLATIONDOME_2;
    static ItemList SAME_SYSTEM_ITEMLIST_3 = ItemList.UPGRADE_CONSTELLATIONDOME_3;
    static ItemList SAME_SYSTEM_ITEMLIST_4 = ItemList.UPGRADE_CONSTELLATIONDOME_4;

    /// <summary>
    /// Members are compared with Progress as ints, so steps 0, 2, 4, 6 and 8 wait on the event
    /// while the rest do not.
    /// </summary>
    public enum StateList
    {
        WAIT_ENABLE_EVENT1,
        SPEECH1,
        WAIT_ENABLE_EVENT2,
        PRESENT_ITEM,
        WAIT_ENABLE_EVENT3,
        SHOP0,
        WAIT_ENABLE_EVENT4,
        SHOP1,
        WAIT_ENABLE_EVENT5,
        SHOP2,
    }

    public void WAIT_ENABLE_EVENT1()
    {
        SaveProgress();
    }

    public void SPEECH1()
    {
        Speech(Tutorial.SpeechCatType.CAT, 120, 0);
    }

    public void WAIT_ENABLE_EVENT2()
    {
        SaveProgress();
    }

    public void PRESENT_ITEM()
    {
        // For example, an UPGRADE_CONSTELLATIONDOME_2 already placed on the other map skips the
        // gift, and the tutorial still moves on.
        if (HasItemExists(PRESENT_ITEMLIST)
             || HasItemExists(SAME_SYSTEM_ITEMLIST_1)
             || HasItemExists(SAME_SYSTEM_ITEMLIST_2)
             || HasItemExists(SAME_SYSTEM_ITEMLIST_3)
             || HasItemExists(SAME_SYSTEM_ITEMLIST_4))
        {
            NextTutorial();
        }
        else
        {
            // With no grade found, one is added both to the item count and to the box list.
            PlayerController.AddItemCount(PRESENT_ITEMLIST, 1);
            PlayerController.AddBoxItemList(PRESENT_ITEMLIST, 1);
            NextTutorial();
        }
    }

    public void WAIT_ENABLE_EVENT3()
    {
        SaveProgress();
    }

    public void SHOP0()
    {
        SetArrowOnShopButtonAndWait(ShopType.DECORATION);
        SaveProgress();
    }

    public void WAIT_ENABLE_EVENT4()
    {
        SaveProgress();
    }

    public void SHOP1()
    {
        SetArrowOnShopTab();
    }

    public void WAIT_ENABLE_EVENT5()
    {
        SaveProgress();
    }

    public void SHOP2()
    {
        // The enum ToString yields the member name, which is passed as the item to point at.
        SetArrowOnShopItemAndWait(PRESENT_ITEMLIST.ToString());
    }

    protected override void Update()
    {
        base.Update();

        if (Progress == (int)StateList.WAIT_ENABLE_EVENT1
            || Progress == (int)StateList.WAIT_ENABLE_EVENT2
            || Progress == (int)StateList.WAIT_ENABLE_EVENT3
            || Progress == (int)StateList.WAIT_ENABLE_EVENT4
            || Progress == (int)StateList.WAIT_ENABLE_EVENT5)
        {
            var upgradeEvent = EventController.sInstance.upgradeEvent;
            var currntEvent = upgradeEvent.GetCurrentEvent();
            // Both conditions are rechecked every frame. A player at level 9 stays on the waiting
            // step even while event 5 is current.
            if (10 <= PlayerController.sInstance.m_Level
                && currntEvent.Any(m => m.eventData.id == EVENT_ID))
            {
                NextTutorial();
            }
        }
    }

    /// <summary>
    /// Returns true on the first match in the box, on the current map, or in the other map's saved
    /// object list.
    /// </summary>
    bool HasItemExists(ItemList item)
    {
        if (PlayerController.InBox(item))
        {
            return true;
        }

        if (MapController.sInstance.IsSetUp(item))
        {
            return true;
        }

        // Only the first and second maps have a counterpart. Elsewhere the list stays null, and a
        // grade placed on an unchecked map is not seen.
        Dictionary<Vector2Int, int> otherMapSetupItemList = null;
        if (PlayerController.sInstance.IsFirstMap())
        {
            otherMapSetupItemList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
        }
        else if (PlayerController.sInstance.IsSecondMap())
        {
            otherMapSetupItemList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
        }
        if (otherMapSetupItemList != null)
        {
            if (otherMapSetupItemList.ContainsValue((int)item))
            {
                return true;
            }
        }

        return false;
    }
}
