/*
 * Moves a character across the SakuraAndPond decoration along one of two routes chosen by entry
 * index. DecopartsRoutine offsets the part-relative entry, action and exit points by the part's
 * local position. It maps entry indices 0 and 1 to walking the bridge and 2 to jumping the stones,
 * then loops, running the chosen action until that action sets actionType to END. Both actions
 * finish with a walk to the exit point. OnFinished and OnDecopartsMoving both pass entryIndex to
 * the part's Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サクラとため池のデコパーツ状態
/// </summary>
#region CharacterState_Decoparts_SakuraAndPond
public class CharacterState_Decoparts_SakuraAndPond : CharacterState_DecopartsBase
{
    #region DEFINITIONS


    #endregion // DEFINITIONS

    #region MEMBER_VARIABLES

    SakuraAndPond.RoutineParam routineParam = null;

    /// <summary>
    /// Shared by DecopartsRoutine and both action coroutines; each action sets it to END as its
    /// last step, and that ends the loop in DecopartsRoutine.
    /// </summary>
    SakuraAndPond.ActionType actionType = global::SakuraAndPond.ActionType.WALK_BRIDGE;

    Vector3 defaultPosition = Vector3.zero;

    #endregion // MEMBER_VARIABLES


    #region PROPERTIES


    #endregion // PROPERTIES


    #region FOR_STATE_USER

    public CharacterState_Decoparts_SakuraAndPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SakuraAndPond)
    {
    }
    public override void OnFinished()
    {
        base.OnFinished();
        
        if (decoparts != null)
        {
            if (routineParam != null)
            {
                (decoparts as SakuraAndPond).Finish(routineParam.entryIndex);
            }
        }
        RestoreShadow();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null)
        {
            if (routineParam != null)
            {
                // Before the part moves, the character is placed at the entry point offset by the
                // part's current local position, and Finish is reported here as well as in
                // OnFinished.
                SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
            }
        }
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            if (routineParam != null)
            {
                (decoparts as SakuraAndPond).Finish(routineParam.entryIndex);
            }
        }
        RestoreShadow();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }


    #endregion // FOR_STATE_USER
    #region FOR_STATE_INTERNAL

    /******** CharacterState_Decoparts_SakuraAndPond フェーズ *******/
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (SakuraAndPond.RoutineParam)param_;

        defaultPosition = GetPosition();

        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        List<Vector3> actionPosition = routineParam.actionPoint;
        // This rewrites routineParam.actionPoint in place, since actionPosition refers to the same
        // List; a part at (5,0,0) turns a point (1,0,2) into (6,0,2).
        for (int actionNum = actionPosition.Count, i = 0; i < actionNum; i++)
        {
            actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
        }
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        // Indices other than 0 to 2 leave actionType as it is, which on a fresh instance is its
        // initial WALK_BRIDGE.
        switch (routineParam.entryIndex)
        {
            // 入口A・B：橋を渡る
            case 0:
            case 1:
                actionType = SakuraAndPond.ActionType.WALK_BRIDGE;
                break;

            // 入口C：石をジャンプして渡る
            case 2:
                actionType = SakuraAndPond.ActionType.JUMP_STONE;
                break;
        }


        // Each pass starts the current action and then yields; the only exit is the break taken
        // once actionType is END.
        while (true)
        {
            // 橋を渡る
            if (actionType == SakuraAndPond.ActionType.WALK_BRIDGE)
            {
                RunAsyncAndBlockedResume(_ActionWalkBridge(entryPosition, actionPosition, exitPosition), null, null);
            }

            // 石からジャンプして渡る
            else if (actionType == SakuraAndPond.ActionType.JUMP_STONE)
            {
                RunAsyncAndBlockedResume(_ActionJumpStone(entryPosition, actionPosition, exitPosition), null, null);
            }

            // 終了
            else if (actionType == SakuraAndPond.ActionType.END)
            {
                break;

            }
            yield return null;
        }
    }

    // 橋を渡る動作
    protected IEnumerator _ActionWalkBridge(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // Walks to each action point in list order, turning to face it first, then on to the exit;
        // an empty list goes straight to the exit.
        foreach (Vector3 actionPoint in actionPosition)
        {
            SetLookDirection(actionPoint);
            GotoWalkLinerNoNormalize(actionPoint);
            yield return null;
        }
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;

        actionType = SakuraAndPond.ActionType.END;
    }

    // 石からジャンプで飛び移る動作
    protected IEnumerator _ActionJumpStone(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        // Needs at least one action point: the first stone is reached by running, not jumping.
        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[0], false);
        yield return null;

        SetDirection(true);
        character.SetFront();

        // Jumps from each stone to the next, so 4 action points give 3 jumps, ending on the last
        // point before the walk to the exit.
        for (int i = 0; i < actionPosition.Count - 1; i++)
        {
            Vector3 jumpStartPosition = actionPosition[i];
            Vector3 jumpEndPosition = actionPosition[i + 1];
            PlayJumpMotionAsync(jumpEndPosition);
            yield return null;
        }

        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;

        actionType = SakuraAndPond.ActionType.END;
    }

    #endregion // FOR_STATE_INTERNAL
}
#endregion // CharacterState_Decoparts_SakuraAndPond
