/*
 * Leads the player to buy an apiary from the animal shop and then a bee, skipping any part that is
 * already done. The SKIP steps query TutorialUtility and jump ahead: an existing apiary moves the
 * tutorial to SKIP2, and at least one bee moves it to SKIP4, which quits. Update also jumps to
 * SKIP2 if an apiary appears while the shop-button or shop-item arrow is up. Owning any honey
 * aborts the whole tutorial.
 */
using UnityEngine;
using System;

public class Tutorial_Beekeeping : TutorialBase2<Tutorial_Beekeeping>
{
    public enum StateList
    {
        SKIP0,
        MSG0,
        SKIP1,
        SHOP_A1,
        SHOP_A2,
        SHOP_A3,
        WAIT_SHOP_A3,
        SKIP2,
        MSG1,
        SKIP3,
        SHOP_B1,
        SHOP_B2,
        SKIP4,
    }

    private Transform apiary;
    private Transform[] bee;

    public void SKIP0()
    {
        apiary = TutorialUtility.GetApiary();
        if (apiary != null)
        {
            MoveTutorial((int)StateList.SKIP2);
            return;
        }

        NextTutorial(0);
    }

    public void MSG0()
    {
        Speech(Tutorial.SpeechCatType.AKINDO, 4, 0, true);
    }

    public void SKIP1()
    {
        apiary = TutorialUtility.GetApiary();
        if (apiary != null)
        {
            MoveTutorial((int)StateList.SKIP2);
            return;
        }

        NextTutorial(0);
    }

    public void SHOP_A1()
    {
        SetArrowOnShopButtonAndWait(ShopType.ANIMAL);
    }

    public void SHOP_A2()
    {
        SetArrowOnShopItemAndWait("APIARY", true, false, false, false);
    }

    public void SHOP_A3()
    {
        WaitPurchaseObjectIfEndForceDisposition("APIARY");
    }

    public void WAIT_SHOP_A3()
    {
        NextTutorial(3);
    }

    public void SKIP2()
    {
        apiary = TutorialUtility.GetApiary();
        // One or more bees ends the tutorial through SKIP4; with no bees, the tutorial moves on to
        // the bee purchase message.
        if (_GetBeeCount() >= 1)
        {
            MoveTutorial((int)StateList.SKIP4);
            return;
        }

        NextTutorial(0);
    }

    public void MSG1()
    {
        Speech(Tutorial.SpeechCatType.AKINDO, 5, 0, true);
    }

    public void SKIP3()
    {
        SKIP2();
    }

    public void SHOP_B1()
    {
        SetArrowOnShopButtonAndWait(ShopType.ANIMAL);
    }

    public void SHOP_B2()
    {
        SetArrowOnShopItemAndWait("BEE", true, false, false, false);
    }

    public void SKIP4()
    {
        QuitTutorial();
    }

    public void MSG2()
    {
        bee = TutorialUtility.GetBee();
        Speech(Tutorial.SpeechCatType.AKINDO, 6, 0, true);
    }

    public void SKIP5()
    {
        SKIP4();
    }

    public void SHOP_C1()
    {
        SetArrowOnShopButtonAndWait(ShopType.ANIMAL);
    }

    public void SHOP_C2()
    {
        SetArrowOnShopItemAndWait("BEE", true, false, false, false);
    }

    /// <summary>
    /// Returns 0 when GetBee gives null. Each call also replaces the cached bee array.
    /// </summary>
    private int _GetBeeCount()
    {
        if (apiary == null)
            apiary = TutorialUtility.GetApiary();

        bee = TutorialUtility.GetBee();
        return bee != null ? bee.Length : 0;
    }

    protected override void Update()
    {
        // Only SHOP_A1 and SHOP_A2 are checked; from SHOP_A3 on, the purchase wait handles the new
        // apiary.
        base.Update();

        // 3, 4 <- 7
        if (((int)StateList.SHOP_A1 <= Progress && Progress <= (int)StateList.SHOP_A2) &&
            TutorialUtility.GetApiary() != null)
        {
            MoveTutorial((int)StateList.SKIP2);
        }
    }

    public override bool IsAbort()
    {
        return PlayerController.GetItemCount(ItemList.HONEY) > 0;
    }
}
