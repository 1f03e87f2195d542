/*
 * Gets the player to collect a first egg. SKIP quits if an egg is already owned, jumps to
 * SHOW_ARROW if the coop already holds a finished item, and otherwise moves on to WAIT. OnGrowth
 * ends WAIT, and SHOW_ARROW saves progress and puts both the camera and an arrow three units above
 * the chicken coop.
 */
using UnityEngine;

public class Tutorial_EggComplete : TutorialBase2<Tutorial_EggComplete> {
    private enum StateList
    {
        SKIP,
        WAIT,
        SHOW_ARROW,
    }

    public void SKIP()
    {
        if (PlayerController.GetItemCount(ItemList.EGG) > 0)
        {
            QuitTutorial();
            return;
        }

        Transform chickenCoop = TutorialUtility.GetChickenCoop();
        DomesticAnimalManager animalManager = chickenCoop.GetComponent<DomesticAnimalManager>();
        // A coop that already holds a finished item skips the growth wait.
        if (animalManager.HasCompletionItem)
        {
            MoveTutorial((int)StateList.SHOW_ARROW);
        }
        else
        {
            NextTutorial(0);
        }
    }

    public void WAIT()
    {
    }

    public void SHOW_ARROW()
    {
        SaveProgress();

        Transform chickenCoop = TutorialUtility.GetChickenCoop();
        MoveCamera(chickenCoop.position + Vector3.up * 3, 6);
        ActiveGameArrow(chickenCoop.transform.position + Vector3.up * 3);
    }

    public override void OnGrowth(AnimalManager animal)
    {
        // Growth of any domestic animal ends the wait, not only chickens.
        // (m_AnimalType names the species that UseRubyDialog switches on, so the shed tells a domestic animal.)
        if (animal.GetComponentInParent<DomesticAnimalManager>() == null)
            return;

        if (Progress == (int)StateList.WAIT)
        {
            NextTutorial(0);
        }
    }

    public override bool IsAbort()
    {
        // Any egg in the inventory aborts the tutorial, whatever step it is in.
        return PlayerController.GetItemCount(ItemList.EGG) > 0;
    }
}
