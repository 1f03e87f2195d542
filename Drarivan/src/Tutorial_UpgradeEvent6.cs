/*
 * Drives an upgrade-event tutorial across three item chains, E1 to E3. Each StateList value is a
 * Progress number with a public method of the same name. Every chain waits until the event is
 * running, shows speech, grants the chain's present item if none of the chain exists yet, then
 * points at the shop button, tab and item unless an upgraded stage is already owned. Update polls
 * Progress to leave the waiting states: the event-wait states need player level 10 and event id 6
 * running. The E2 and E3 evolution waits need the previous chain's final stage item. HasItemExists
 * searches the box, the current map and the other map's saved objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アップグレードイベント(6)チュートリアル
/// 
/// [チュートリアル内容]
///     イベント開催中にプレゼントを渡して、ショップへ誘導する
/// </summary>
public class Tutorial_UpgradeEvent6 : TutorialBase2<Tutorial_UpgradeEvent6>
{
    /// <summary>
    /// Compared in Update against the ids of the currently running upgrade events.
    /// </summary>
    private static int EVENT_ID = 6;

    //------------------------------------------------
    // 対象アイテム
    //------------------------------------------------
    private class TargetInfo
    {
        public ItemList present;
        public ItemList[] evolution;

        public TargetInfo(ItemList present, ItemList evolution0, ItemList evolution1, ItemList evolution2, ItemList evolution3)
        {
            this.present = present;
            evolution = new ItemList[4];
            evolution[0] = evolution0;
            evolution[1] = evolution1;
            evolution[2] = evolution2;
            evolution[3] = evolution3;
        }
    }

    /// <summary>
    /// Chains are used in order: states ending in _E1 use m_E1, _E2 use m_E2, and _E3 use m_E3.
    /// </summary>
    private static TargetInfo m_E1 = new TargetInfo(ItemList.UPGRADE_HW17PUMPKIN_1, ItemList.UPGRADE_HW17PUMPKIN_1, ItemList.UPGRADE_HW17PUMPKIN_2, ItemList.UPGRADE_HW17PUMPKIN_3, ItemList.UPGRADE_HW17PUMPKIN_4);
    private static TargetInfo m_E2 = new TargetInfo(ItemList.UPGRADE_HW17DEVIL_1, ItemList.UPGRADE_HW17DEVIL_1, ItemList.UPGRADE_HW17DEVIL_2, ItemList.UPGRADE_HW17DEVIL_3, ItemList.UPGRADE_HW17DEVIL_4);
    private static TargetInfo m_E3 = new TargetInfo(ItemList.UPGRADE_HW17DRACULA_1, ItemList.UPGRADE_HW17DRACULA_1, ItemList.UPGRADE_HW17DRACULA_2, ItemList.UPGRADE_HW17DRACULA_3, ItemList.UPGRADE_HW17DRACULA_4);

    //------------------------------------------------
    // ステート定義
    //------------------------------------------------
    public enum StateList
    {
        WAIT_ENABLE_EVENT_E1_1 = 0,
        SPEECH_E1_1 = 1,
        SPEECH_E1_2 = 2,
        WAIT_ENABLE_EVENT_E1_2 = 3,
        PRESENT_ITEM_E1 = 4,
        WAIT_ENABLE_EVENT_E1_3 = 5,
        SHOP0_E1 = 6,
        WAIT_ENABLE_EVENT_E1_4 = 7,
        SHOP1_E1 = 8,
        WAIT_ENABLE_EVENT_E1_5 = 9,
        SHOP2_E1 = 10,
        WAIT_ENABLE_EVENT_E2_1 = 11,
        WAIT_EVOLUTION_E2 = 12,
        SPEECH_E2 = 13,
        WAIT_ENABLE_EVENT_E2_2 = 14,
        PRESENT_ITEM_E2 = 15,
        WAIT_ENABLE_EVENT_E2_3 = 16,
        SHOP0_E2 = 17,
        WAIT_ENABLE_EVENT_E2_4 = 18,
        SHOP1_E2 = 19,
        WAIT_ENABLE_EVENT_E2_5 = 20,
        SHOP2_E2 = 21,
        WAIT_ENABLE_EVENT_E3_1 = 22,
        WAIT_EVOLUTION_E3 = 23,
        SPEECH_E3 = 24,
        WAIT_ENABLE_EVENT_E3_2 = 25,
        PRESENT_ITEM_E3 = 26,
        WAIT_ENABLE_EVENT_E3_3 = 27,
        SHOP0_E3 = 28,
        WAIT_ENABLE_EVENT_E3_4 = 29,
        SHOP1_E3 = 30,
        WAIT_ENABLE_EVENT_E3_5 = 31,
        SHOP2_E3 = 32,
    }

    //------------------------------------------------
    // コールバック (E1)
    //------------------------------------------------
    public void WAIT_ENABLE_EVENT_E1_1()
    {
        SaveProgress();
    }

    public void SPEECH_E1_1()
    {
        Speech(Tutorial.SpeechCatType.CAT, 123, 0f, true);
    }

    public void SPEECH_E1_2()
    {
        Speech(Tutorial.SpeechCatType.CAT, 124, 0f, true);
    }

    public void WAIT_ENABLE_EVENT_E1_2()
    {
        SaveProgress();
    }

    public void PRESENT_ITEM_E1()
    {
        // The present is granted only if no item of the chain exists in the box, on this map or on
        // the other map. In either case NextTutorial is called, so re-entering this state does not
        // grant a second copy. For example, an evolution[2] placed on the other map blocks the
        // grant.
        if (HasItemExists(m_E1.present) ||
            HasItemExists(m_E1.evolution[0]) ||
            HasItemExists(m_E1.evolution[1]) ||
            HasItemExists(m_E1.evolution[2]) ||
            HasItemExists(m_E1.evolution[3]))
        {
            //既にアイテムが存在している
        }
        else
        {
            // The present is added both to the item count and to the box list.
            PlayerController.AddItemCount(m_E1.present, 1);
            PlayerController.AddBoxItemList(m_E1.present, 1);
        }

        NextTutorial(0f);
    }

    public void WAIT_ENABLE_EVENT_E1_3()
    {
        SaveProgress();
    }

    public void SHOP0_E1()
    {
        // Guidance is skipped once any upgraded stage 1 to 3 exists anywhere; owning only the base
        // item still shows the arrows.
        if (HasItemExists(m_E1.evolution[1]) || HasItemExists(m_E1.evolution[2]) || HasItemExists(m_E1.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            // Points the arrow at the shop button for the DECORATION shop and waits there.
            SetArrowOnShopButtonAndWait(ShopType.DECORATION);
        }
    }

    public void WAIT_ENABLE_EVENT_E1_4()
    {
        SaveProgress();
    }

    public void SHOP1_E1()
    {
        if (HasItemExists(m_E1.evolution[1]) || HasItemExists(m_E1.evolution[2]) || HasItemExists(m_E1.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopTab();
        }
    }

    public void WAIT_ENABLE_EVENT_E1_5()
    {
        SaveProgress();
    }

    public void SHOP2_E1()
    {
        if (HasItemExists(m_E1.evolution[1]) || HasItemExists(m_E1.evolution[2]) || HasItemExists(m_E1.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            // Points at the present's entry in the shop, using its cached name string.
            SetArrowOnShopItemAndWait(ItemNameCache.ToStringCache(m_E1.present), true, false, false, true);
        }
    }

    //------------------------------------------------
    // コールバック (E2)
    //------------------------------------------------
    public void WAIT_ENABLE_EVENT_E2_1()
    {
        SaveProgress();
    }

    /// <summary>
    /// Does nothing by itself; Update calls NextTutorial once m_E1.evolution[3] exists anywhere.
    /// </summary>
    public void WAIT_EVOLUTION_E2()
    {
    }

    public void SPEECH_E2()
    {
        Speech(Tutorial.SpeechCatType.CAT, 125, 0f, true);
    }

    public void WAIT_ENABLE_EVENT_E2_2()
    {
        SaveProgress();
    }

    public void PRESENT_ITEM_E2()
    {
        // Follows the same grant-once rule as PRESENT_ITEM_E1, using the m_E2 chain.
        if (HasItemExists(m_E2.present) ||
            HasItemExists(m_E2.evolution[0]) ||
            HasItemExists(m_E2.evolution[1]) ||
            HasItemExists(m_E2.evolution[2]) ||
            HasItemExists(m_E2.evolution[3]))
        {
            //既にアイテムが存在している
        }
        else
        {
            PlayerController.AddItemCount(m_E2.present, 1);
            PlayerController.AddBoxItemList(m_E2.present, 1);
        }

        NextTutorial(0f);
    }

    public void WAIT_ENABLE_EVENT_E2_3()
    {
        SaveProgress();
    }

    public void SHOP0_E2()
    {
        // Follows the same skip rule as SHOP0_E1, using m_E2 stages 1 to 3.
        if (HasItemExists(m_E2.evolution[1]) || HasItemExists(m_E2.evolution[2]) || HasItemExists(m_E2.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopButtonAndWait(ShopType.DECORATION);
        }
    }

    public void WAIT_ENABLE_EVENT_E2_4()
    {
        SaveProgress();
    }

    public void SHOP1_E2()
    {
        if (HasItemExists(m_E2.evolution[1]) || HasItemExists(m_E2.evolution[2]) || HasItemExists(m_E2.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopTab();
        }
    }

    public void WAIT_ENABLE_EVENT_E2_5()
    {
        SaveProgress();
    }

    public void SHOP2_E2()
    {
        if (HasItemExists(m_E2.evolution[1]) || HasItemExists(m_E2.evolution[2]) || HasItemExists(m_E2.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopItemAndWait(ItemNameCache.ToStringCache(m_E2.present), true, false, false, true);
        }
    }

    //------------------------------------------------
    // コールバック (E3)
    //------------------------------------------------
    public void WAIT_ENABLE_EVENT_E3_1()
    {
        SaveProgress();
    }

    /// <summary>
    /// Does nothing by itself; Update watches for m_E2.evolution[3] instead.
    /// </summary>
    public void WAIT_EVOLUTION_E3()
    {
    }

    public void SPEECH_E3()
    {
        Speech(Tutorial.SpeechCatType.CAT, 126, 0f, true);
    }

    public void WAIT_ENABLE_EVENT_E3_2()
    {
        SaveProgress();
    }

    public void PRESENT_ITEM_E3()
    {
        // Follows the same grant-once rule as PRESENT_ITEM_E1, using the m_E3 chain.
        if (HasItemExists(m_E3.present) ||
            HasItemExists(m_E3.evolution[0]) ||
            HasItemExists(m_E3.evolution[1]) ||
            HasItemExists(m_E3.evolution[2]) ||
            HasItemExists(m_E3.evolution[3]))
        {
            //既にアイテムが存在している
        }
        else
        {
            PlayerController.AddItemCount(m_E3.present, 1);
            PlayerController.AddBoxItemList(m_E3.present, 1);
        }

        NextTutorial(0f);
    }

    public void WAIT_ENABLE_EVENT_E3_3()
    {
        SaveProgress();
    }

    public void SHOP0_E3()
    {
        // Follows the same skip rule as SHOP0_E1, using m_E3 stages 1 to 3.
        if (HasItemExists(m_E3.evolution[1]) || HasItemExists(m_E3.evolution[2]) || HasItemExists(m_E3.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopButtonAndWait(ShopType.DECORATION);
        }
    }

    public void WAIT_ENABLE_EVENT_E3_4()
    {
        SaveProgress();
    }

    public void SHOP1_E3()
    {
        if (HasItemExists(m_E3.evolution[1]) || HasItemExists(m_E3.evolution[2]) || HasItemExists(m_E3.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopTab();
        }
    }

    public void WAIT_ENABLE_EVENT_E3_5()
    {
        SaveProgress();
    }

    public void SHOP2_E3()
    {
        if (HasItemExists(m_E3.evolution[1]) || HasItemExists(m_E3.evolution[2]) || HasItemExists(m_E3.evolution[3]))
        {
            NextTutorial(0f);
        }
        else
        {
            SetArrowOnShopItemAndWait(ItemNameCache.ToStringCache(m_E3.present), true, false, false, true);
        }
    }

    protected override void Update()
    {
        // The base update runs first, and the Progress checks below then see whatever state it
        // left.
        base.Update();

        //イベント開催待ち
        if (Progress == (int)StateList.WAIT_ENABLE_EVENT_E1_1 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E1_2 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E1_3 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E1_4 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E1_5 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E2_1 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E2_2 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E2_3 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E2_4 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E2_5 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E3_1 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E3_2 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E3_3 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E3_4 ||
            Progress == (int)StateList.WAIT_ENABLE_EVENT_E3_5)
        {
            // The current events are fetched every frame while waiting, before the level check.
            IEnumerable<UpgradeEventModel> events = UpgradeEventModelExtentions.GetCurrentEvent(EventController.sInstance.upgradeEvent);
            if (10 <= PlayerController.sInstance.m_Level)
            {
                if (events.Any(m => m.eventData.id == EVENT_ID))
                {
                    NextTutorial(0f);
                }
            }
        }

        //進化待ち
        if (Progress == (int)StateList.WAIT_EVOLUTION_E2 && HasItemExists(m_E1.evolution[3]))
        {
            NextTutorial(0f);
        }
        if (Progress == (int)StateList.WAIT_EVOLUTION_E3 && HasItemExists(m_E2.evolution[3]))
        {
            NextTutorial(0f);
        }
    }

    private bool HasItemExists(ItemList item)
    {
        // The checks run from cheapest to costliest: box, the current map's placed objects, then
        // the other map's saved data.
        if (PlayerController.InBox(item))
        {
            return true;
        }
        if (MapController.sInstance.IsSetUp(item))
        {
            return true;
        }

        //もう一方のマップに配置されているか
        Dictionary<Vector2Int, int> objectList = null;
        if (PlayerController.sInstance.IsFirstMap())
        {
            objectList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
        }
        else if (PlayerController.sInstance.IsSecondMap())
        {
            objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
        }
        // ContainsValue scans every saved entry, so the cost grows with the number of objects on
        // the other map.
        if (objectList != null && objectList.ContainsValue((int)item))
        {
            return true;
        }

        return false;
    }
}
