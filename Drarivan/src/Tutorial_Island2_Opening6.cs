/*
 * Waits for a finished order that contains a donut, then plays one speech. The wait advances only
 * through OnCompleteOrder, which callers invoke with the items of a completed order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Island2_Opening6 : TutorialBase2<Tutorial_Island2_Opening6>
{
    public enum StateList
    {
        WAIT_CLEAR_ANY_DONUT_ORDER = 0, // WAIT order completion
        SPEECH67,                       // SPEECH red-eproncat : もし船の混雑情報が表示されない場合は、[船をオオキくする]か[動オリ船をふやす]を建てて下さい。
    }

    public static Tutorial_Island2_Opening6 sInstance;

    /// <summary>
    /// ドーナツを納品するまで待つ
    /// </summary>
    public void WAIT_CLEAR_ANY_DONUT_ORDER()
    {
        SaveProgress();
        // ドーナツを含むオーダーが完了したらOK
    }

    /// <summary>
    /// 島2 チュートリアル「もし船の混雑情報が表示されない場合は」
    /// </summary>
    public void SPEECH67()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.RED_EPRON_CAT, 67, 0.0f, true);
    }

    protected override void Update()
    {
        base.Update();

        // Update only claims sInstance; no state is polled here.
        if (sInstance == null)
        {
            sInstance = this;
        }
    }

    /// <summary>
    /// オーダー完了時、ドーナツが含まれていれば次へ
    /// </summary>
    public void OnCompleteOrder(List<ItemList> itemList)
    {
        StateList eState = (StateList)Progress;

        // Only the wait state reacts. A list holding DONUTCLULLER, for example, advances once, and
        // the break stops a second donut in the same list from advancing again. An empty list, or
        // one with none of the four donuts, changes nothing.
        if (eState == StateList.WAIT_CLEAR_ANY_DONUT_ORDER)
        {
            foreach (ItemList item in itemList)
            {
                if (item == ItemList.DONUTOLDFASHIONED
                    || item == ItemList.DONUTRICEFLOUR
                    || item == ItemList.DONUTCLULLER
                    || item == ItemList.DONUTFRANKPIE)
                {
                    NextTutorial(0f);
                    break;
                }
            }
        }
    }
}
