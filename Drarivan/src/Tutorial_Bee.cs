/*
 * Guides the player through feeding every bee, then shows follow-up dialogs and a speech about
 * bees. _Initialize runs on both start and resume and caches the bee AnimalManagers and the
 * apiary; the step methods read those caches. The feeding loop runs BEE0 (arrow at the apiary
 * until the animal popup opens), BEE1 (arrow on the popup's Dialog item), BEE2 (arrow over the
 * first unfed bee) and BEE3, which moves forward once every bee is fed and back otherwise. OnFeed
 * and OnPopUpOpen move the loop on from BEE2.
 */
using UnityEngine;
using System;

public class Tutorial_Bee : TutorialBase2<Tutorial_Bee>
{
    public enum StateList
    {
        SKIP0,
        MSG0,
        BEE0,
        BEE1,
        BEE2,
        BEE3,
        WAIT0,
        MSG1,
        WAIT1,
        MSG2,
    }

    private Transform apiary;
    private AnimalManager[] bees;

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
        Transform[] beeTrans = TutorialUtility.GetBee();
        // Maps each bee Transform to its AnimalManager and keeps the array order, so the indexes
        // match the order GetBee returns.
        bees = Array.ConvertAll<Transform, AnimalManager>(beeTrans, trans => trans.GetComponent<AnimalManager>());
        apiary = TutorialUtility.GetApiary();
    }

    public void SKIP0()
    {
        // Quits when there are no bees or every bee is already fed.
        if (bees.Length == 0)
        {
            QuitTutorial();
            return;
        }

        if (_GetFeedCount() == bees.Length)
        {
            QuitTutorial();
            return;
        }

        NextTutorial(2);
    }

    public void MSG0()
    {
        OpenDialog("BEEFEEDTUTORIALTITLE1",
                   "BEEFEEDTUTORIALCOMMENT1",
                   "TutorialAnime_Beekeeping",
                   "Tutorial_Beekeeping",
                   true);
    }

    public void BEE0()
    {
        SaveProgress();

        if (_GetFeedCount() == bees.Length)
        {
            QuitTutorial();
            return;
        }

        MoveCamera(apiary.position + Vector3.up * 3, 6);
        ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.ANIMAL, apiary.transform, Vector3.up * 3, null);
    }

    public void BEE1()
    {
        if (_GetFeedCount() == bees.Length)
        {
            QuitTutorial();
            return;
        }

        ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.ANIMAL, "Dialog");
    }

    public void BEE2()
    {
        // Points only at the first bee still in state NONE; if every bee has left NONE, no arrow
        // is shown.
        for (int i = 0; i < bees.Length; ++i)
        {
            if (bees[i].m_State != AnimalManager.AnimalState.NONE)
                continue;

            ActiveGameArrow(bees[i].transform.position + Vector3.up * 3);
            break;
        }
    }

    public void BEE3()
    {
        // With three bees of which two are fed, the count is 2, not 3, so PrevTutorial is called
        // instead of NextTutorial.
        if (_GetFeedCount() == bees.Length)
        {
            NextTutorial(0);
        }
        else
        {
            PrevTutorial(0);
        }
    }

    public void WAIT0()
    {
        NextTutorial(3);
        SaveProgress();
    }

    public void MSG1()
    {
        OpenDialog("BEETUTORIALTITLE1",
                   "BEETUTORIALCOMMENT1",
                   "Tutorial_Bee2",
                   string.Empty,
                   true);
    }

    public void WAIT1()
    {
        NextTutorial(3);
        SaveProgress();
    }

    public void MSG2()
    {
        SaveProgress();
        Speech(Tutorial.SpeechCatType.AKINDO, 7, 0, true);
    }

    public override void OnFeed(AnimalManager animal)
    {
        base.OnFeed(animal);

        // bees stays null until _Initialize has run, so feeds that arrive before then are ignored.
        if (bees == null)
            return;

        if (Progress == (int)StateList.BEE2)
        {
            NextTutorial(0);
        }
    }

    public override void OnPopUpOpen(Tutorial.PopupType type, string name)
    {
        base.OnPopUpOpen(type, name);

        if (type == Tutorial.PopupType.ANIMAL)
        {
            // Opening the bee or apiary popup while at BEE2 sends the tutorial back to BEE1 so the
            // popup item is pointed at again.
            if (name == "BEE" || name == "APIARY")
            {
                if (Progress == (int)StateList.BEE2)
                {
                    MoveTutorial((int)StateList.BEE1, 0);
                }
            }
        }
    }

    public override bool IsAbort()
    {
        return PlayerController.GetItemCount(ItemList.HONEY) > 0;
    }

    /// <summary>
    /// Counts the bees whose state has left NONE and treats them as fed; an empty array gives 0.
    /// </summary>
    private int _GetFeedCount()
    {
        int count = 0;

        foreach (AnimalManager bee in bees)
        {
            if (bee.m_State != AnimalManager.AnimalState.NONE)
                ++count;
        }

        return count;
    }
}
