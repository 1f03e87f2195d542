/*
 * Takes a character through one visit to a tree house. DecopartsRoutine waits for the house to
 * stop animating and opens the door. The character then climbs in by one of three randomly chosen
 * paths and sits for a random number of idle loops. It then climbs back out to the entry point and
 * may play a closing motion. The house's animation is locked before each door sequence and
 * unlocked after it. OnDecopartsMoving returns the character and house to a resting state when the
 * house moves, and OnFinished passes useFlag back to the house.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// ツリーハウス用キャラクターステート
/// </summary>
public class CharacterState_Decoparts_TreeHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Assigned when DecopartsRoutine starts and null until then, so OnFinished calls Finish only
    /// after a routine has begun.
    /// </summary>
    private TreeHouse.RoutineParam routineParam;
    /// <summary>
    /// The character's position when the routine starts; OnDecopartsMoving puts the character back
    /// here, or at Vector3.zero if no routine has run yet.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_TreeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TreeHouse)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            if (routineParam != null)
            {
                ((TreeHouse)decoparts).Finish(routineParam.useFlag);
            }
            animeManager.SetActiveShadow(true);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            ((TreeHouse)decoparts).ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        animeManager.SetActiveShadow(true);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (TreeHouse.RoutineParam)param_;
        TreeHouse decoHouse = (TreeHouse)decoparts;
        defaultPosition = GetPosition();

        // Entry and stay points are offsets from the house's local position, so they move with the
        // house wherever it is placed.
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

        UpdateCharacterDivision(true);
        animeManager.Play(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        // Locks the house's own animation and waits for any running one to end, so the door opens
        // from a still state.
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating())
        {
            yield return null;
        }

        decoHouse.OpenDoor();
        animeManager.SetActiveShadow(false);

        Vector3[] stairs = decoHouse.getStairsPos();
        // With more than one stair, half the time the character hops up each stair in turn.
        // Otherwise a second roll gives 80% of the rest (40% overall) a single jump to the top
        // stair. The last 10%, and any house with one stair or none, jumps to the landing and
        // stops at the middle point instead of the stay point.
        if (UnityEngine.Random.Range(0, 100) < 50 && stairs.Length > 1)
        {
            for (int i = 0; i < stairs.Length; i++)
            {
                PlayJumpMotionAsync(stairs[i], 14.4f, 0.3f, null);
                yield return null;
            }
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        }
        else if (UnityEngine.Random.Range(0, 100) < 80 && stairs.Length > 1)
        {
            PlayJumpMotionAsync(stairs[stairs.Length - 1], 10.8f, 0.4f, null);
            yield return null;
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        }
        else
        {
            PlayJumpMotionAsync(decoHouse.getLandingPosition(), 10.8f, 0.1f, null);
            yield return null;
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
        }
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Snaps to the stay point, which the landing path never reaches by walking.
        if (character.transform.localPosition != stayPosition)
        {
            SetPosition(stayPosition);
        }
        playing = true;
        animeManager.Play(CharaAnime.Sit);
        Vector3 sitDownPosition = character.transform.localPosition;
        // Pushed 0.1 forward while seated; the same amount is taken back before standing up.
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);

        UpdateCharacterDivision(false);
        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
        yield return null;

        // Range with ints excludes the maximum, so min 2 and max 5 give 2 to 4 loops after the
        // first one. The loop also ends early when an abort is requested.
        for (int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
        {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
            yield return null;
        }

        decoHouse.RequestLockAnimation(true);
        // Leaves only when the house is idle and reports that the room can be exited.
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
        {
            yield return null;
        }

        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        SetPosition(sitUpPosition);

        playing = false;
        decoHouse.OpenDoor();
        GotoWalkLinerNoNormalize(decoHouse.getMiddlePosition());
        yield return null;
        SetPosition(decoHouse.getMiddlePosition() + new Vector3(0, 0, NORMALIZE_POSITION_REVISION));
        SetLookDirection(entryPosition);
        animeManager.SetActiveShadow(false);
        PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.01f, null);
        yield return null;
        animeManager.SetActiveShadow(true);
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Range(0, 4) gives 0 to 3, and 3 has no case, so one exit in four plays no closing
        // motion.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                break;

            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;

            case 2:
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }
    }

    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        TreeHouse decoHouse = ((TreeHouse)decoparts);
        // Counts frame time up to animTime, then waits one more second.
        float now = 0, limit = animTime;
        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1f);
    }

    protected IEnumerator _StayAnimation(float animTime)
    {
        TreeHouse decoHouse = ((TreeHouse)decoparts);
        float now = 0, limit = animTime;
        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
        // Adds a random 0.1 to 0.5 s pause between idle loops.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
    }

    /// <summary>
    /// キャラクターの向きを入室時・入室後のものに変更
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // Entering turns the character's back and faces left or right depending on HasTurned;
        // leaving turns the front and uses the opposite side.
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
                character.SetLeft();
            else
                character.SetRight();
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
                character.SetRight();
            else
                character.SetLeft();
        }
    }
}
