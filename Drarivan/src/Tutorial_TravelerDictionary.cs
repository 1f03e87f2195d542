/*
 * Introduces the traveler dictionary. After the traveler function unlocks, it waits for the
 * dictionary item and plays two cat speeches. The second speech also unlocks the dictionary. It
 * then moves the camera to the base point with an arrow and waits for a tap. OnGetDictionaryItem
 * and OnTapDictionary set static flags that Update reads in the matching wait steps.
 */
using UnityEngine;

/// <summary>
/// 解禁直後のチュートリアル
/// </summary>
public class Tutorial_TravelerDictionary
    : TutorialBase2<Tutorial_TravelerDictionary>
{
    public enum StateList
    {
        WAIT_UNLOCK_FUNCTION,
        WAIT_GET,
        SPEECH91,
        SPEECH101,
        CAMERA_MOVE_TO_DICTIONARY,
        WAIT_TAP_DICTIONARY,
    }

    private static bool s_isGetDictionaryItem = false;
    private static bool s_isTapDictionary = false;

    public void WAIT_UNLOCK_FUNCTION()
    {
        // 旅駅を開放するフラグが立つまで待つ
        SaveProgress();
    }

    /// <summary>
    /// Update advances from here once s_isGetDictionaryItem has been set.
    /// </summary>
    public void WAIT_GET()
    {
        // 日記を受け取るまで待つ
    }

    public void SPEECH91()
    {
        Speech( SpeechCatType.CAT, 91 );
    }

    public void SPEECH101()
    {
        Speech( SpeechCatType.CAT, 101 );
        // The dictionary unlocks in the same step as the speech, before the camera moves.
        EL_Singleton<TravelerController>.GetInstance().UnlockDictionary();
    }

    public void CAMERA_MOVE_TO_DICTIONARY()
    {
        // 岬へ移動
        SaveProgress();
        var travelerPointTrans = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().transform;
        GameCamera.MoveHighSpeed(travelerPointTrans.position);

        var localPos = new Vector3(0f, 3f, -1f);
        // The arrow sits 3 units above the base point, local to that point.
        line.ActiveGameArrow(localPos, travelerPointTrans);
        // Advances straight to WAIT_TAP_DICTIONARY, which waits for s_isTapDictionary.
        NextTutorial();
    }

    public void WAIT_TAP_DICTIONARY()
    {
        // 岬にタップするまで待つ
        SaveProgress();
    }

    protected override void Update()
    {
        base.Update();

        switch(Progress)
        {
        case (int)StateList.WAIT_UNLOCK_FUNCTION:            
            if(FunctionController.I.IsFunctionUnlocked (FunctionType.TRAVELER) == true){
                NextTutorial(0);
            }
            break;        
        case (int)StateList.WAIT_GET:
            if( s_isGetDictionaryItem ){
                NextTutorial(0);
            }
            break;
        case (int)StateList.WAIT_TAP_DICTIONARY:
            if( s_isTapDictionary )
            {
                NextTutorial(0);
            }
            break;
        }
    }

    public static void OnGetDictionaryItem()
    {
        s_isGetDictionaryItem = true;
    }

    public static void OnTapDictionary()
    {
        s_isTapDictionary = true;
    }
}
