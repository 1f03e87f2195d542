/*
 * Waits for the Bee tutorial to end, then for a bee to grow, then points at the apiary until honey
 * is collected. Update polls TutorialController only during WAIT_START, and OnGrowth and
 * OnCompletionItem advance the later waits. The apiary is looked up on start, on resume and again
 * in START, so END has it to aim at.
 */
using UnityEngine;

public class Tutorial_BeeComplete2 : TutorialBase2<Tutorial_BeeComplete2>
{
    private enum StateList
    {
        WAIT_START,
        START,
        WAIT_GROW,
        END,
        WAIT_AND_QUIT,
    }

    private Transform apiary;

    public override void OnTutorialStart()
    {
        _SetApiary();
    }

    public override void OnTutorialResume(int progress)
    {
        _SetApiary();
    }

    private void _SetApiary()
    {
        apiary = TutorialUtility.GetApiary();
    }

    public void WAIT_START()
    {
    }

    /// <summary>
    /// This override does not call base.Update, and it returns at once in every step after
    /// WAIT_START.
    /// </summary>
    protected override void Update()
    {
        if (Progress != (int)StateList.WAIT_START)
            return;

        if (TutorialController.IsTutorialEnd("Bee"))
        {
            MoveTutorial((int)StateList.START);
        }
    }

    public void START()
    {
        // A player who already owns honey skips the tutorial.
        if (PlayerController.GetItemCount(ItemList.HONEY) > 0)
        {
            QuitTutorial();
            return;
        }

        _SetApiary();

        NextTutorial(0);
    }

    public void WAIT_GROW()
    {
    }

    public void END()
    {
        SaveProgress();
        MoveCamera(apiary.position + Vector3.up * 3, 6);
        ActiveGameArrow(apiary.transform.position + Vector3.up * 3);
    }

    public void WAIT_AND_QUIT()
    {
        SaveProgress();
        NextTutorial(3);
    }

    public override void OnGrowth(AnimalManager animal)
    {
        if (animal.name != "BEE")
            return;

        // Only a growth event for an animal named BEE during WAIT_GROW advances the tutorial.
        if (Progress == (int)StateList.WAIT_GROW)
        {
            NextTutorial(0);
        }
    }

    public override void OnCompletionItem(ItemList item)
    {
        if (item != ItemList.HONEY)
            return;

        if (Progress == (int)StateList.END)
        {
            NextTutorial(0);
        }
    }

    /// <summary>
    /// Never aborts during WAIT_AND_QUIT, so the honey collected in END does not cut off the final
    /// step; in every other step, owning one honey aborts.
    /// </summary>
    public override bool IsAbort()
    {
        if (Progress == (int)StateList.WAIT_AND_QUIT)
            return false;

        return PlayerController.GetItemCount(ItemList.HONEY) >= 1;
    }

    public static void DebugSkip()
    {
        PlayerController.AddItemCount(ItemList.HONEY, 2);
    }
}
