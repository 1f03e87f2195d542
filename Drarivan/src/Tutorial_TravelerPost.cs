/*
 * Once the traveler function unlocks, waits for OnOpenPost to set a static flag, then plays cat
 * speeches 92, 96 and 97. Update polls only the two wait steps.
 */
using System;
using UnityEngine;

public class Tutorial_TravelerPost
    : TutorialBase2<Tutorial_TravelerPost>
{
    public enum StateList
    {
        WAIT_UNLOCK_FUNCTION,
        WAIT_OPEN_POST,
        SPEECH92,
        SPEECH96,
        SPEECH97,
    }

    private static bool s_isOpenPost = false;

    public void WAIT_UNLOCK_FUNCTION()
    {
        // 旅駅を開放するフラグが立つまで待つ
        SaveProgress();
    }

    public void WAIT_OPEN_POST()
    {
        // 郵便を開くまで待つ
    }

    public void SPEECH92()
    {
        // Passes 0f and false as the extra speech arguments.
        Speech( SpeechCatType.CAT, 92, 0f, false );
    }

    public void SPEECH96()
    {
        Speech( SpeechCatType.CAT, 96, 0f, false );
    }

    public void SPEECH97()
    {
        Speech( SpeechCatType.CAT, 97, 0f, false );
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
        case (int)StateList.WAIT_OPEN_POST:
            if(s_isOpenPost ){
                // Uses NextTutorial's default argument here, while the unlock step passes 0.
                NextTutorial();
            }
            break;
        }
    }


    public  static void OnOpenPost()
    {
        s_isOpenPost = true;
    }

}
