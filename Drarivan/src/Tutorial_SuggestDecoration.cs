/*
 * Waits until OnTapFWIcon is called, then opens the fireworks dialog. The tap is kept in a static
 * flag, so a call made before this instance exists still counts when Update polls in WAIT_TAP_FW.
 */
using System;
using UnityEngine;
public class Tutorial_SuggestDecoration : TutorialBase2<Tutorial_SuggestDecoration>
{
    public enum StateList {
        WAIT_TAP_FW,
        SHOW_DIALOG,        
    };

    private static bool HasTappedFavorite = false;
    private static bool HasTappedFWIcon = false;

    public void WAIT_TAP_FW() {
        SaveProgress();
    }

    public void SHOW_DIALOG()
    {   
        // Passes false as the final argument, where Tutorial_TwiceCrop passes true.
        OpenDialog("FIREWORKSTUTORIALTITLE1", "FIREWORKSTUTORIALCOMMENT1", "Tutorial_Fireworks", string.Empty, false);
    }

    protected override void Update()
    {
        base.Update();

        if( Progress == (int)StateList.WAIT_TAP_FW )
        {
            if(  HasTappedFWIcon)
            {
                NextTutorial(0);
            }
        }
    }

    public static void OnTapFWIcon()
    {   
        HasTappedFWIcon = true;
    }
}
