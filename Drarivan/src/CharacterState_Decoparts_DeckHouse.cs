/*
 * Runs a character through a house-with-deck decoration. DecopartsRoutine turns the param's
 * offsets into absolute positions, picks an action type from the decoration type and entry index,
 * then loops over the matching action coroutine. Each action sets actionType to END as its last
 * step, which lets the next pass leave the loop. The actions run along the action points, opening
 * and closing the house or deck door on the way, wait at the far end and run back to the exit.
 * OnFinished and OnDecopartsMoving release the decoration and restore the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CharacterState_Decoparts_DeckHouse : CharacterState_DecopartsBase
{
    private DeckHouse.RoutineParam  routineParam = null;
    /// <summary>
    /// Read by DecopartsRoutine's loop and set to END by each action coroutine when it is done.
    /// </summary>
    private DeckHouse.ActionType   actionType;

    /// <summary>
    /// Holds the character's position when DecopartsRoutine starts.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    // コンストラクタ
    public CharacterState_Decoparts_DeckHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeckHouse)
    { }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((DeckHouse)decoparts).Finish(routineParam.entryIndex);
        }

        // RestoreShadow runs after Finish(entryIndex) here.
        RestoreShadow();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null && routineParam != null)
        {
            // On interruption the character is put straight back on the entry point. The
            // decoration is then reset to unit scale and zero rotation, and its parameterless
            // Finish is called.
            SetPosition((decoparts.transform.localPosition) + routineParam.entryPoint);
        }

        if (decoparts != null)
        {
            //スケールを戻しとく
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ((DeckHouse)decoparts).Finish();
        }

        RestoreShadow();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (DeckHouse.RoutineParam)param_;
        DeckHouse sakuraPond = (DeckHouse)decoparts;

        defaultPosition = GetPosition();

        Vector3 entryPosition = (decoparts.transform.localPosition) + routineParam.entryPoint;
        List<Vector3> actionPosition = routineParam.actionPoint;
        int actionNum = actionPosition.Count;
        for (int i = 0; i < actionNum; i++)
        {
            // The param's own list is rewritten in place, so afterwards its entries hold absolute
            // positions, e.g. offset (1,0,0) with the decoration at (3,2,0) becomes (4,2,0).
            actionPosition[i] = (decoparts.transform.localPosition) + actionPosition[i];
        }
        Vector3 exitPosition = (decoparts.transform.localPosition) + routineParam.exitPoint;

        // For NORMAL_DECK: entry 0 is in-house, 1 is deck, 2 is in-house then deck. Any other entry
        // is END, which leaves the routine at once without moving.
        if (sakuraPond.currentDecoType == DeckHouse.DecoType.NORMAL_DECK)
        {
            switch (routineParam.entryIndex)
            {
                case 0:
                    actionType = DeckHouse.ActionType.IN_HOUSE;
                    break;
                case 2:
                    actionType = DeckHouse.ActionType.IN_HOUSE_TO_DECK;
                    break;
                case 1:
                    actionType = DeckHouse.ActionType.DECK;
                    break;
                default:
                    actionType = DeckHouse.ActionType.END;
                    break;
            }
        }
        else if(sakuraPond.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE)
        {
            // For FESLOGHOUSE even entries go in-house and odd ones to the deck, e.g. entry 3
            // gives 3 % 2 = 1 and DECK. For any other decoration type actionType is left
            // unchanged.
            if (routineParam.entryIndex == 0 || routineParam.entryIndex % 2 == 0)
            {
                actionType = DeckHouse.ActionType.IN_HOUSE;
            }
            else
            {
                actionType = DeckHouse.ActionType.DECK;
            }


        }

        // Each pass starts the action for the current actionType; because every action ends by
        // setting END, the following pass reaches the break.
        while(true)
        {
            if (actionType == DeckHouse.ActionType.IN_HOUSE)
            {
                RunAsyncAndBlockedResume(_ActionInHouse(entryPosition, actionPosition, exitPosition));
            }
            else if (actionType == DeckHouse.ActionType.IN_HOUSE_TO_DECK)
            {
                RunAsyncAndBlockedResume(_ActionInHouseToDeck(entryPosition, actionPosition, exitPosition));
            }
            else if (actionType == DeckHouse.ActionType.DECK)
            {
                RunAsyncAndBlockedResume( _ActionToDeck(entryPosition, actionPosition, exitPosition));
            }
            else if (actionType == DeckHouse.ActionType.END)
            {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Needs at least six action points (0 to 5). The character is placed on point 0 rather than
    /// the entry point and runs 0 to 1 to 2 to 3. It waits one second facing point 4, passes the
    /// door to 4 and on to 5, and sits there for 20 to 40 seconds. It then retraces 4, 3, 2, 1 and
    /// 0 before running to the exit.
    /// </summary>
    protected IEnumerator _ActionInHouse(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        SetPosition(actionPosition[0]);
        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[2]);
        GotoRunningLinerNoNormalize(actionPosition[2]);
        yield return null;

        SetLookDirection(actionPosition[3]);
        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        SetLookDirection(actionPosition[4]);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait, false);

        float t_wait = 0.0f;

        while(1.0f > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        DeckHouse deckHouse = ((DeckHouse)decoparts);

        // The door is open only while the character runs to point 4.
        deckHouse.OpenDoor();

        GotoRunningLinerNoNormalize(actionPosition[4]);
        yield return null;

        deckHouse.CloseDoor();

        GotoRunningLinerNoNormalize(actionPosition[5]);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit, false);

        SetLookDirection(actionPosition[4]);

        float time_wait = UnityEngine.Random.Range(20.0f, 40.0f);
        t_wait = 0;
        while(time_wait > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        SetLookDirection(actionPosition[4]);

        GotoRunningLinerNoNormalize(actionPosition[4]);
        yield return null;
        // On the way back the door opens once the character reaches point 4 and closes again after
        // it reaches point 3.
        deckHouse.OpenDoor();

        SetLookDirection(actionPosition[3]);
        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        deckHouse.CloseDoor();

        SetLookDirection(actionPosition[2]);
        GotoRunningLinerNoNormalize(actionPosition[2]);
        yield return null;

        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[0]);
        yield return null;

        deckHouse.CloseDoor();
        SetLookDirection(exitPosition);
        GotoRunningLinerNoNormalize(exitPosition);
        yield return null;

        actionType = DeckHouse.ActionType.END;
    }

    /// <summary>
    /// Needs six action points. From point 0 the character runs to 2, waits half a second, passes
    /// the house door to 3 and goes to 4. After 1.5 to 2 seconds it opens the deck door and stands
    /// at 5 in the Wait loop for 20 to 30 seconds. On the return it closes the deck door at 4,
    /// waits half a second at 3, passes the house door to 2, and runs via 1 and 0 to the exit.
    /// </summary>
    protected IEnumerator _ActionInHouseToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        SetPosition(actionPosition[0]);
        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[2]);
        GotoRunningLinerNoNormalize(actionPosition[2]);
        yield return null;
        animeManager.PlayLoop(CharaAnime.Wait, false);

        float t_wait = 0.0f;

        while (0.5f > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        DeckHouse deckHouse = ((DeckHouse)decoparts);

        deckHouse.OpenDoor();

        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        deckHouse.CloseDoor();

        SetLookDirection(actionPosition[4]);
        yield return null;

        GotoRunningLinerNoNormalize(actionPosition[4]);

        yield return null;

        SetLookDirection(actionPosition[5]);

        float time_wait = UnityEngine.Random.Range(1.5f, 2.0f);
        t_wait = 0;
        while (time_wait > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        // Of the three actions only this one uses the deck door. It opens right before the run to
        // point 5 and closes once the character is back on point 4.
        deckHouse.OpenDeckDoor();
        GotoRunningLinerNoNormalize(actionPosition[5]);
        yield return null;
        animeManager.PlayLoop(CharaAnime.Wait, false);
        time_wait = UnityEngine.Random.Range(20.0f, 30.0f);
        t_wait = 0;
        while (time_wait > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        SetLookDirection(actionPosition[4]);
        GotoRunningLinerNoNormalize(actionPosition[4]);
        yield return null;

        deckHouse.CloseDeckDoor();

        SetLookDirection(actionPosition[3]);
        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        SetLookDirection(actionPosition[2]);
        t_wait = 0.0f;

        while (0.5f > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        deckHouse.OpenDoor();

        SetLookDirection(actionPosition[2]);
        GotoRunningLinerNoNormalize(actionPosition[2]);
        yield return null;

        deckHouse.CloseDoor();

        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[0]);
        yield return null;

        deckHouse.CloseDoor();

        SetLookDirection(exitPosition);
        GotoRunningLinerNoNormalize(exitPosition);
        yield return null;

        actionType = DeckHouse.ActionType.END;
    }

    /// <summary>
    /// Needs five action points (0 to 4). Unlike the in-house actions, it first runs to the entry
    /// point instead of being placed on point 0. It then runs 0 to 4, waits 20 to 30 seconds and
    /// returns via 3, 2, 1 and 0 to the exit.
    /// </summary>
    protected IEnumerator _ActionToDeck(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
    {
        DeckHouse deckHouse = ((DeckHouse)decoparts);

        GotoRunningLinerNoNormalize(entryPosition);
        yield return null;
        
        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[0]);
        yield return null;

        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[2]);
        GotoRunningLinerNoNormalize(actionPosition[2]);
        yield return null;

        SetLookDirection(actionPosition[3]);
        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        if(deckHouse.currentDecoType != DeckHouse.DecoType.FESLOGHOUSE)
        {
            // Repeats the previous facing target, point 3; FESLOGHOUSE skips it and keeps the
            // facing left by the last run.
            SetLookDirection(actionPosition[3]);
        }
        
        GotoRunningLinerNoNormalize(actionPosition[4]);
        yield return null;

        float time_wait = UnityEngine.Random.Range(20.0f, 30.0f);

        // FESLOGHOUSE starts _WaitForOthers with the same duration as the timer below, so the
        // random turning and this wait cover the same time; other types just loop the Wait
        // animation.
        if (deckHouse.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE)
        {
            RunAsyncAndBlockedResume(_WaitForOthers(time_wait));
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.Wait, false);
        }
            

        float t_wait = 0;
        while (time_wait > t_wait)
        {
            t_wait += Time.deltaTime;
            yield return null;
        }

        SetLookDirection(actionPosition[3]);
        GotoRunningLinerNoNormalize(actionPosition[3]);
        yield return null;

        SetLookDirection(actionPosition[2]);
        // A FESLOGHOUSE character from entry 1 jumps to point 2; every other case runs there.
        if(deckHouse.currentDecoType == DeckHouse.DecoType.FESLOGHOUSE && routineParam.entryIndex == 1)
        {
            PlayJumpMotionAsync(actionPosition[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        }
        else
        {
            GotoRunningLinerNoNormalize(actionPosition[2]);
        }
        yield return null;

        SetLookDirection(actionPosition[1]);
        GotoRunningLinerNoNormalize(actionPosition[1]);
        yield return null;

        SetLookDirection(actionPosition[0]);
        GotoRunningLinerNoNormalize(actionPosition[0]);
        yield return null;
        
        SetLookDirection(exitPosition);
        GotoRunningLinerNoNormalize(exitPosition);
        yield return null;

        actionType = DeckHouse.ActionType.END;
    }

    /// <summary>
    /// Loops the Wait animation for about the given seconds and, every 1.5 seconds, turns the
    /// character to a random one of four directions. actionTimer starts at 0, so the first turn
    /// happens on the first frame. With time 20 that makes 14 turns, at about 0, 1.5 and so on up
    /// to 19.5 seconds.
    /// </summary>
    private IEnumerator _WaitForOthers(float time)
    {
        animeManager.PlayLoop(CharaAnime.Wait, false);

        float actionTimer = 0.0f;
        float limit = time;

        while (limit > 0.0f)
        {
            float dt = Time.deltaTime;
            limit -= dt;
            actionTimer -= dt;

            if (actionTimer < 0.0f)
            {
                Character.DIRECTION beforeDirection = character.Direction;
                // The int Random.Range(0, 2) excludes 2, so each axis is an even pick between 0
                // and 1.
                character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                actionTimer = 1.5f;

                // The image is refreshed only when the random pick actually changed the direction.
                if(character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }
            yield return null;
        }
    }
}
