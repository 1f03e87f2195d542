/*
 * The int param picks the fruit. The routine rebuilds the list of that fruit's trees at Step2 or
 * Step3, goes to the nearest by squared distance, and waters it if it is still growing.
 * _IsCompleted treats a null growingTrees as not started, so the interrupt can fire only after
 * Routine has built the list and no matching tree remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waters every growing fruit tree of one kind, nearest first, until none of them is growing.
/// </summary>
public class CharacterState_TreeGrow : CharacterStateBase
{
    static readonly Vector2Int[] moveOffset = { new Vector2Int(0, 0), new Vector2Int(1, 1) };

    ItemList targetItem;
    List<TreeManager> growingTrees;

    public CharacterState_TreeGrow(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.TreeGrow, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    /// <summary>
    /// 指定した果物を育てている果樹
    /// </summary>
    List<TreeManager> _GetGrowingTrees()
    {
        var trees = new List<TreeManager>();
        foreach (Transform t in GameController.sInstance.m_ValuableTreeBox.transform)
        {
            var tree = t.GetComponent<TreeManager>();
            // Trees in any state other than Step2 or Step3 count as not growing and are left out.
            if (tree != null && (ItemList)tree.m_GrowItem == targetItem &&
                (tree.m_State == TreeManager.TreeState.Step2 || tree.m_State == TreeManager.TreeState.Step3))
            {
                trees.Add(tree);
            }
        }
        return trees;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        targetItem = (ItemList)(int)param;
        growingTrees = _GetGrowingTrees();

        // A resumed cat appears beside a random growing tree.
        if (resumed && growingTrees.Count > 0)
        {
            // Offset by (1, 0.5) from the chosen tree, then normalized.
            SetNormalizePosition(growingTrees[Random.Range(0, growingTrees.Count)].transform.localPosition + new Vector3(1f, 0.5f));
        }

        while (growingTrees.Count > 0)
        {
            TreeManager target = null;
            float nearDistance = float.MaxValue;
            // Strict less-than keeps the earlier tree on ties. The list is non-empty here, so
            // target is always set.
            foreach (var tree in growingTrees)
            {
                float distance = (tree.transform.localPosition - GetPosition()).sqrMagnitude;
                if (distance < nearDistance)
                {
                    nearDistance = distance;
                    target = tree;
                }
            }

            ObjectManager objManager = target.GetComponent<ObjectManager>();
            RegisterMoveTarget(objManager);
            // Squared distance over 100 (more than 10 units) makes the cat run.
            if (nearDistance > 100)
            {
                GotoRunning(objManager, moveOffset, false);
            }
            else
            {
                GotoWalk(objManager, moveOffset);
            }
            yield return null;

            // The state is checked again after the move, since the tree may have stopped growing
            // on the way; watering is then skipped.
            if (target.m_State == TreeManager.TreeState.Step2 || target.m_State == TreeManager.TreeState.Step3)
            {
                RunAsyncAndBlockedResume(Watering(target));
                yield return null;
            }
            UnregisterMoveTarget();

            // The nearest tree is the one just watered, so the others get their turn first.
            growingTrees = _GetGrowingTrees();
            // Removal happens only with two or more trees. For example, {A, B} after watering A
            // becomes {B}, while a lone A stays and is visited again.
            if (growingTrees.Count > 1)
            {
                growingTrees.Remove(target);
            }
        }
    }

    bool _IsCompleted()
    {
        // Rebuilds the list instead of trusting growingTrees, which is refreshed only between
        // trees.
        return growingTrees != null && _GetGrowingTrees().Count <= 0;
    }
}
