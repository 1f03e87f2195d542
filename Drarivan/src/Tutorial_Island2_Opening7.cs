/*
 * Plays two merchant-cat speeches, then points the player at the facility shelf button and at the
 * cruise-ship extension item. Nothing in this class calls NextTutorial, and the class has no
 * Update override.
 */
using UnityEngine;

/// <summary>
/// 島2 チュートリアル「動オリ船をふやそう！」
/// </summary>
public class Tutorial_Island2_Opening7 : TutorialBase2<Tutorial_Island2_Opening7>
{
    /// <summary>
    /// 島2 チュートリアル「動オリ船をふやそう！」
    /// </summary>
    public enum StateList
    {
        AKINDOSPEECH52 = 0,         // あきんどねこ「報酬が無くなったので+ボタンで行ける場所を増やして下さい！」
        AKINDOSPEECH53,             // あきんどねこ「運び屋、島の建設に関する施設をg[]で行けるようにして下さい！」
        WAIT_TAP_SHOP_BUTTON,       // 赤エプロン猫：施設の棚をタップしたら
        WAIT_TAP_SHOP_ITEM,         // 赤エプロン猫：動オリ船の施設をタップしたら
    }

    public static Tutorial_Island2_Opening7 sInstance;

    /// <summary>
    /// あきんどねこ「報酬が無くなったので+ボタンで行ける場所を増やして下さい！」
    /// </summary>
    public void AKINDOSPEECH52()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 52, 0f, true);
    }

    /// <summary>
    /// あきんどねこのセリフ 53
    /// </summary>
    public void AKINDOSPEECH53()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 53, 0f, true);
    }

    /// <summary>
    /// 施設の棚ボタンをタップするまで待機
    /// </summary>
    public void WAIT_TAP_SHOP_BUTTON()
    {
        SaveProgress();
        SetArrowOnShopButtonAndWait(ShopType.BUILDING);
    }

    /// <summary>
    /// 動オリ船の施設をタップするまで待機
    /// </summary>
    public void WAIT_TAP_SHOP_ITEM()
    {
        // Unlike the previous step, this one does not call SaveProgress before setting the arrow;
        // the shop item is keyed by CRUISESHIP_EXTEND's enum name.
        SetArrowOnShopItemAndWait(ItemList.CRUISESHIP_EXTEND.ToString(), false, true, true, false);
    }
}
