/*
 * Teaches harvesting the initial fields. After a dialog and a camera move to the first field,
 * FIELD points at a field in state FINISH. Each harvest of an INIT_FIELD_ID field passes through
 * GOTO_FIELD back to FIELD. This repeats until no field is FINISH, and then the tutorial jumps to
 * WAIT_AND_QUIT. fields is filled on start and on resume, before any step reads it.
 */
using System;

public class Tutorial_Cut : TutorialBase2<Tutorial_Cut>
{
    private enum StateList
    {
        MSG0,
        MOVE,
        FIELD,
        GOTO_FIELD,
        WAIT_AND_QUIT,
    }

    private FieldManager[] fields;

    public void MSG0()
    {
        OpenDialog("CUTTUTORIALTITLE1",
                   "CUTTUTORIALCOMMENT1",
                   "TutorialAnime_Cut",
                   "Tutorial_Cut", 
                   true);
    }

    public void MOVE()
    {
        MoveCamera(fields[0].transform.position, -1);
        NextTutorial(0);
    }

    public void FIELD()
    {
        _ShowArrowOnField();
    }

    public void GOTO_FIELD()
    {
        MoveTutorial((int)StateList.FIELD);
    }

    public void WAIT_AND_QUIT()
    {
        SaveProgress();
        NextTutorial(2);
    }

    private void _ShowArrowOnField()
    {
        // The arrow goes to the first field in state FINISH, while the ghost hand always plays
        // over fields[0].
        for (int i = 0; i < fields.Length; ++i)
        {
            FieldManager field = fields[i];
            if (field.m_State != FieldManager.FieldState.FINISH)
                continue;

            ActiveArrowOnField(field.transform);

            ActiveGhostHand(fields[0].transform.position, "GhostHandCut");

            return;
        }

        // Once no field is left in state FINISH, the ghost hand is removed and the tutorial
        // finishes through WAIT_AND_QUIT.
        DeactiveGhostHand();
        MoveTutorial((int)StateList.WAIT_AND_QUIT);
    }

    public override void OnHarvest(FieldManager field)
    {
        int fieldId = field.m_FieldId;
        // Harvests of fields outside INIT_FIELD_ID are ignored.
        if (Array.IndexOf(INIT_FIELD_ID, fieldId) == -1)
            return;

        if (Progress == (int)StateList.FIELD)
        {
            NextTutorial(0);
        }
    }

    public static void DebugSkip()
    {
        PlayerController.AddItemCount(ItemList.WHEAT, 8);
    }

    public override bool IsAbort()
    {
        // The abort check counts eggs, not the wheat this tutorial harvests: three or more eggs
        // abort.
        return PlayerController.GetItemCount(ItemList.EGG) >= 3;
    }

    public override void OnTutorialStart()
    {
        _Initialize();
    }

    public override void OnTutorialResume(int progress)
    {
        _Initialize();
    }

    private void _Initialize()
    {
        fields = TutorialUtility.GetFieldsByID(INIT_FIELD_ID);
    }
}
