/*
 * Walks the player from a banana tree that has not been harvested yet to its first harvest.
 * Progress holds the index of a StateList entry, and each entry shares its name with a public step
 * method. START stores the most grown banana tree in bananaTree and jumps to MOVECAMERA_AND_WAIT
 * or WAIT_GROWTH depending on the tree's state. OnGrowth moves a waiting tutorial on once a tree
 * named BANANATREE grows, and Update watches for that tree reaching WAIT. The two alreadyMoved
 * flags make each of those transitions fire once.
 */
using UnityEngine;

public class Tutorial_BananaComplete : TutorialBase2<Tutorial_BananaComplete>
{
    private enum StateList
    {
        START,
        WAIT_GROWTH,
        MOVECAMERA_AND_WAIT,
        SHOW_ARROW,
        MSG0,
    }

    private TreeManager bananaTree;

    /// <summary>
    /// Quits when there is no banana tree or it has already been harvested. For example, a tree
    /// with m_HarvestCount 0 in state FINISH goes to MOVECAMERA_AND_WAIT, one in Step2 goes to
    /// WAIT_GROWTH, and any state not listed quits.
    /// </summary>
    public void START()
    {
        TreeManager tree = TutorialUtility.GetMostGrowthBananaTree();
        if (tree == null)
        {
            QuitTutorial();
            return;
        }

        if (tree.m_HarvestCount > 0)
        {
            QuitTutorial();
            return;
        }

        bananaTree = tree;
        if (tree.m_State == TreeManager.TreeState.FINISH)
        {
            MoveTutorial((int)StateList.MOVECAMERA_AND_WAIT, 0);
        }
        else if (tree.m_State == TreeManager.TreeState.NONE || tree.m_State == TreeManager.TreeState.Step2 || tree.m_State == TreeManager.TreeState.Step3)
        {
            MoveTutorial((int)StateList.WAIT_GROWTH, 0);
        }
        else
        {
            QuitTutorial();
        }
    }

    public void WAIT_GROWTH()
    {
    }

    /// <summary>
    /// These flags stop OnGrowth and Update from requesting the same MoveTutorial again when they
    /// run repeatedly in the same step.
    /// </summary>
    private bool alreadyMoved_ShowArrow = false;
    private bool alreadyMoved_MoveCamera = false;

    /// <summary>
    /// True only when the most grown banana tree has been harvested at least once and is in one of
    /// the listed states; MOVECAMERA_AND_WAIT then skips the field arrow.
    /// </summary>
    private bool _IsWatered()
    {
        TreeManager tree = TutorialUtility.GetMostGrowthBananaTree();
        if (tree == null)
            return false;

        return tree.m_HarvestCount > 0 && (tree.m_State == TreeManager.TreeState.NONE ||
                                      tree.m_State == TreeManager.TreeState.Step2 ||
                                      tree.m_State == TreeManager.TreeState.Step3 ||
                                      tree.m_State == TreeManager.TreeState.FINISH ||
                                      tree.m_State == TreeManager.TreeState.DIE);
    }

    public void MOVECAMERA_AND_WAIT()
    {
        // The camera target sits two units above the tree, the same offset the field arrow uses.
        MoveCamera(bananaTree.transform.position + Vector3.up * 2, -1);

        if (!_IsWatered())
        {
            ActiveArrowOnField(bananaTree.transform, Vector3.up * 2);
        }
        else
        {
            NextTutorial(0);
        }
    }

    public void SHOW_ARROW()
    {
        NextTutorial(0);
    }

    public void MSG0()
    {
        OpenDialog("WATERINGTUTORIALTITLE2",
                   "WATERINGTUTORIALCOMMENT2",
                   "TutorialAnime_Banana",
                   "Tutorial_Banana",
                   false);
    }

    protected override void Update()
    {
        base.Update();

        if (bananaTree == null)
            return;

        // Only during MOVECAMERA_AND_WAIT is the tree fetched again each frame, and losing it
        // quits the tutorial.
        if ((StateList)Progress == StateList.MOVECAMERA_AND_WAIT)
        {
            TreeManager tree = TutorialUtility.GetMostGrowthBananaTree();
            if (tree == null)
            {
                QuitTutorial();
                return;
            }

            if (tree.m_State == TreeManager.TreeState.WAIT && !alreadyMoved_ShowArrow)
            {
                alreadyMoved_ShowArrow = true;
                MoveTutorial((int)StateList.SHOW_ARROW, 1);
            }
        }
    }

    public override void OnGrowth(TreeManager tree)
    {
        // bananaTree is replaced with the tree that actually grew, so the camera and arrow steps
        // point at that tree.
        if ((StateList)Progress == StateList.WAIT_GROWTH && tree.name == "BANANATREE")
        {
            bananaTree = tree;
            if (!alreadyMoved_MoveCamera)
            {
                alreadyMoved_MoveCamera = true;
                MoveTutorial((int)StateList.MOVECAMERA_AND_WAIT, 0);
            }
        }
    }

    public override bool IsAbort()
    {
        TreeManager tree = TutorialUtility.GetMostGrowthBananaTree();

        // A missing tree never aborts; a tree harvested two or more times does.
        return tree != null && tree.m_HarvestCount > 1;
    }
}
