/*
 * Walks the player through the traveler feature as a chain of speeches, camera moves and wait
 * steps. Update polls the current step every frame. It waits for the traveler function to unlock,
 * for a sign board tap or repair, and for the repair itself. It then waits for the player's own
 * traveler and another traveler to arrive. Static setters record these events, so they work
 * without an instance and are remembered until the matching step runs.
 */
using UnityEngine;
public class Tutorial_Traveler
    : TutorialBase2<Tutorial_Traveler>
{
    public enum StateList
    {
        WAIT_UNLOCK_FUNCTION,
        SPEECH85,
        MOVE_CAMERA,
        WAIT_TAP_SIGN_POINT,
        WAIT_REPAIR_POINT,
        SPEECH86,
        CAMERA_MOVE_TO_POINT,
        WAIT_TRAVELER_COME,
        SPEECH87,
        SPEECH94,
        SPEECH95,
        WAIT_OTHER_TRAVELER,
        SPEECH88,
        CAMERA_MOVE_TO_POINT2,
        SPEECH89,
        SPEECH90,
        SPEECH98,
        SPEECH99,
        SPEECH100,
    }

    /// <summary>
    /// s_isTappedSignBoard starts false, and the two wait flags below start true. Only the static
    /// setters change them, and nothing in this class resets them.
    /// </summary>
    private static bool s_isTappedSignBoard = false;
    static bool s_isWaitMyTraveler = true;
    static bool s_isWaitOtherTraveler = true;

    public void WAIT_UNLOCK_FUNCTION()
    {
        // 旅駅を開放するフラグが立つまで待つ
        SaveProgress();
    }

    public void SPEECH85()
    {
        Speech( SpeechCatType.CAT, 85 );
    }

    public void MOVE_CAMERA()
    {
        // 岬へ移動
        var travelerPointTrans = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().transform;
        GameCamera.MoveHighSpeed(travelerPointTrans.position);
        NextTutorial();
    }

    public void WAIT_TAP_SIGN_POINT()
    {
        // 看板タップを待つ
        SaveProgress();

        // 矢印を表示
        var localPos = new Vector3(2.44f, 2.89f, -1f);
        var parentTrans = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().transform;
        // The arrow stays up until Update leaves WAIT_TAP_SIGN_POINT and hides it.
        line.ActiveGameArrow(localPos, parentTrans);
    }

    public void WAIT_REPAIR_POINT()
    {
        // 傷の修復されるまで待つ
        SaveProgress();
    }

    public void SPEECH86()
    {
        Speech( SpeechCatType.CAT, 86 );
    }

    public void CAMERA_MOVE_TO_POINT()
    {
        // ここまで来たら、キャンプポイントまで移動
        var travelerPointTrans = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().transform;
        // The same target as MOVE_CAMERA; the camera returns to the base point after speech 86.
        GameCamera.MoveHighSpeed(travelerPointTrans.position);

        NextTutorial();               
    }

    public void WAIT_TRAVELER_COME()
    {
        // 自分の旅ねこが来るまで待つ
        SaveProgress();
    }

    public void SPEECH87()
    {  
        // This speech and the next two use the TRAVELER speaker type instead of CAT.
        Speech( SpeechCatType.TRAVELER, 87 );
    }

    public void SPEECH94()
    {  
        Speech( SpeechCatType.TRAVELER, 94 );
    }

    public void SPEECH95()
    {  
        Speech( SpeechCatType.TRAVELER, 95 );
    }

    public void WAIT_OTHER_TRAVELER()
    {
        // 他人の旅ねこが来るまで待つ
        SaveProgress();        
    }

    public void SPEECH88()
    {
        Speech( SpeechCatType.CAT, 88 );
    }

    public void CAMERA_MOVE_TO_POINT2()
    {
        // 二度目の移動
        var travelerPointTrans = EL_Singleton<TravelerController>.GetInstance().GetBasePoint().transform;
        GameCamera.MoveHighSpeed(travelerPointTrans.position);

        NextTutorial();               
    }

    public void SPEECH89()
    {
        Speech( SpeechCatType.CAT, 89 );
    }

    public void SPEECH90()
    {
        Speech( SpeechCatType.CAT, 90 );
    }

    public void SPEECH98()
    {  
        Speech( SpeechCatType.CAT, 98 );
    }

    public void SPEECH99()
    {  
        Speech( SpeechCatType.CAT, 99 );
    }

    public void SPEECH100()
    {  
        Speech( SpeechCatType.CAT, 100 );
    }

    protected override void Update()
    {
        base.Update();

        switch(Progress)
        {
        case (int)StateList.WAIT_UNLOCK_FUNCTION:
            if(FunctionController.I.IsFunctionUnlocked (FunctionType.TRAVELER) == true) {
                NextTutorial(0);
            }            
            break;
        case (int)StateList.WAIT_TAP_SIGN_POINT:
            // A point that is already repaired also passes this step, so WAIT_REPAIR_POINT then
            // passes on its next poll.
            if( s_isTappedSignBoard || EL_Singleton<TravelerController>.GetInstance().IsRepair()) 
            {
                line.DeactiveGameArrow();
                NextTutorial(0);
            }             
            break;
        case (int)StateList.WAIT_REPAIR_POINT:
            if(EL_Singleton<TravelerController>.GetInstance().IsRepair() == true){
                NextTutorial(0);
            }              
            break;
        case (int)StateList.WAIT_TRAVELER_COME:
            // s_isWaitMyTraveler starts true, and SetComeMyTraveler clears it.
            if(s_isWaitMyTraveler == false){
                NextTutorial(0);
            }
            break;
        case (int)StateList.WAIT_OTHER_TRAVELER:
            // s_isWaitOtherTraveler is cleared only by SetComeOtherTraveler.
            if( s_isWaitOtherTraveler == false ){
                NextTutorial(0);
            }
            break;
        }
    }

    /// <summary>
    /// Records a sign board tap; only the WAIT_TAP_SIGN_POINT step reads the flag.
    /// </summary>
    public static void SetTapSignBoard()
    {
        s_isTappedSignBoard = true;
    }

    public static void SetComeMyTraveler()
    {
        s_isWaitMyTraveler = false;
    }

    public static void SetComeOtherTraveler()
    {
        s_isWaitOtherTraveler = false;
    }
}
