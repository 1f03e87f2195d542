/*
 * Runs a step-by-step tutorial for score event 3. It waits for the event, shows one cat speech and
 * hands out the reward item once, then puts arrows on the shop button, a shop tab and the reward
 * item. Progress holds the current step as the int value of a StateList member, and each public
 * method shares its name with one member. Update moves past a WAIT_ENABLE_EVENT step only while
 * the event is enabled and the player's level is 10 or more, so a level 9 player stays waiting.
 */
using UnityEngine;

public class Tutorial_EventBreedBirdArea : TutorialBase2<Tutorial_EventBreedBirdArea>
{
    /// <summary>
    /// The reward item read by PRESENT_ITEM and SHOP2; only this initializer assigns it.
    /// </summary>
    private ItemList m_PresentItem = ItemList.BIRDAREAEVENTREWARD;
    /// <summary>
    /// Member order fixes the numbers Progress is compared with: WAIT_ENABLE_EVENT1 is 0,
    /// PRESENT_ITEM is 3 and SHOP2 is 9. Inserting or moving a member changes which step a given
    /// Progress value selects.
    /// </summary>
    public enum StateList
    {
        WAIT_ENABLE_EVENT1,     //enableになるまで待つ
        SPEECH1,

        WAIT_ENABLE_EVENT2,     //enableになるまで待つ
        PRESENT_ITEM,         //イベント報酬を一度だけ配る

        WAIT_ENABLE_EVENT3,     //enableになるまで待つ
        SHOP0,         //ショップの出品ボタンを光らせる→光らせつつ終了

        WAIT_ENABLE_EVENT4,     //enableになるまで待つ
        SHOP1,         //ショップの装飾品タブを光らせる

        WAIT_ENABLE_EVENT5,     //enableになるまで待つ
        SHOP2,         //イベント報酬アイテムを購入させるために矢印を付ける
    }

    public void WAIT_ENABLE_EVENT1() { SaveProgress(); }
    public void SPEECH1() { Speech(SpeechCatType.CAT, 76, 0f, true); }
    public void WAIT_ENABLE_EVENT2() { SaveProgress(); }
    public void PRESENT_ITEM() {
        if (PlayerController.InBox(m_PresentItem)) //箱に要素がすでに入っていたら(何らかの都合で箱にプレゼント要素が入っていたらガード)
        {
            NextTutorial();
            return;
        }

        if (MapController.sInstance.IsSetUp(m_PresentItem)) //マップに配置中だったら
        {
            NextTutorial();
            return;
        }

        // Reads the saved objects of the map the player is not on. On neither map the result is
        // null, and the next check is skipped.
        var other = PlayerController.sInstance.IsFirstMap()
            ? SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP)
            : PlayerController.sInstance.IsSecondMap()
            ? SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP)
            : null;

        if (other != null && other.ContainsValue((int)m_PresentItem)) //反対のマップに配置中だったら
        {
            NextTutorial();
            return;
        }

        //プレゼント要素を箱に転送
        PlayerController.AddItemCount(m_PresentItem, 1);
        PlayerController.AddBoxItemList(m_PresentItem, 1);

        NextTutorial();
    }
    public void WAIT_ENABLE_EVENT3() { SaveProgress(); }
    public void SHOP0() { SetArrowOnShopButtonAndWait(ShopType.CROP); SaveProgress(); }
    public void WAIT_ENABLE_EVENT4() { SaveProgress(); }
    public void SHOP1() { SetArrowOnShopTab(); }
    public void WAIT_ENABLE_EVENT5() { SaveProgress(); }
    public void SHOP2() {
        SetArrowOnShopItemAndWait(m_PresentItem.ToString()
            , show_shop_item_: true, enabled_shop_item_: false, enabled_button_: false
            , event_report_: true
            );
    }

    protected override void Update()
    {
        base.Update();
        
        if (Progress == (int)StateList.WAIT_ENABLE_EVENT1
            || Progress == (int)StateList.WAIT_ENABLE_EVENT2
            || Progress == (int)StateList.WAIT_ENABLE_EVENT3
            || Progress == (int)StateList.WAIT_ENABLE_EVENT4
            || Progress == (int)StateList.WAIT_ENABLE_EVENT5
        ) {
            if (ScoreEventUtil.IsScoreEventEnable(3) //イベントが開催中
                && 10 <= PlayerController.sInstance.m_Level //エボリューション解放されていたら
            ) 
                NextTutorial();
        }
    }   //Update
}
