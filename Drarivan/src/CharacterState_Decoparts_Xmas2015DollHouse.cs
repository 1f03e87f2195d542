/*
 * Runs one visit to the Christmas doll house as a coroutine. The character requests the part's
 * animation lock, opens the door and runs in, does the action named by the parameter for a random
 * time, then waits for the house to allow leaving and retraces the inside route back out to the
 * entry point. DecopartsRoutine sets m_Decoparts and m_Param. OnFinished and OnDecopartsMoving
 * read those fields, so their part-side cleanup only happens once the routine has started. Each
 * movement or animation call is followed by a yield before the next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クリスマスのドールハウス: ドアから入り、ツリー・カレンダー・食事・昼寝・遊びのどれかをして、同じ道を戻って出る。
/// actionRoute3[0] is the door, actionRoute1 the way inside and actionRoute2[0] the action spot.
/// </summary>
public class CharacterState_Decoparts_Xmas2015DollHouse : CharacterState_DecopartsBase
{
    Xmas2015DollHouse m_Decoparts = null;
    Xmas2015DollHouse.RoutineParam m_Param = null;

    public CharacterState_Decoparts_Xmas2015DollHouse(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Xmas2015DollHouse) { }

    public override void OnFinished()
    {
        // The base cleanup runs first. Finish gets the part's mask only when the routine has set
        // both fields.
        base.OnFinished();
        RestoreShadow();
        if (this.m_Decoparts != null && this.m_Param != null)
        {
            this.m_Decoparts.Finish(this.m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        // The part is null until DecopartsRoutine runs. When it is set, the door, the phenom
        // object and the window are put back before the base moving routine.
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.ResetDoor();
            this.m_Decoparts.ResetPhenomObject();
            this.m_Decoparts.CloseWindow();
        }
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
    {
        m_Decoparts = (Xmas2015DollHouse)this.decoparts;
        m_Param = (Xmas2015DollHouse.RoutineParam)param_;
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        Vector3 actionPoint = m_Param.actionRoute2[0];

        // A turned house makes the character face BackRight instead of Back, so it still looks at
        // the door.
        character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
        animeManager.PlayLoop(CharaAnime.Wait);
        WaitForSecond(0.5f);
        yield return null;

        // ドアを開けて中へ
        m_Decoparts.RequestLockAnimation(true);
        // This polls each frame until the part reports no animation. The lock requested above
        // stays on until the door is closed again below.
        while (m_Decoparts.IsAnimating())
            yield return null;
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;
        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        // playing is true only while the character is inside, and it is cleared again on the way
        // out.
        playing = true;
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;
        GotoWalkLinerNoNormalize(actionPoint);
        yield return null;

        // The duration is drawn between minActionTime and maxActionTime. It drives both loops
        // below and the sleep.
        float actionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
        // The integer overload excludes the upper bound, so foodId is 0 or 1.
        int foodId = Random.Range(0, 2);
        SetLookDirectionLR(m_Decoparts.transform.localPosition);
        character.SetFront();
        switch (m_Param.actionType)
        {
            case Xmas2015DollHouse.ActionType.EAT:
                animeManager.PlayLoop(CharaAnime.Sit);
                m_Decoparts.PlayFoodAnimation(true, foodId);
                // t grows by 2 per cycle whatever the clips actually last. For example, actionTime
                // 5 gives cycles at t = 0, 2 and 4, so three bites. An abort ends the loop at the
                // next check.
                for (float t = 0f; t < actionTime && !RequestingAbort(); t += 2f)
                {
                    PlayAnimeAsync(CharaAnime.EatFood);
                    yield return null;
                    PlayLoop(CharaAnime.EatFoodWait);
                    WaitForSecondWithRequestingAbort(2f);
                    yield return null;
                }
                // The food is switched off after the loop, including when an abort cut it short.
                m_Decoparts.PlayFoodAnimation(false, foodId);
                break;
            case Xmas2015DollHouse.ActionType.SLEEP:
                PlayAnimeAsync(CharaAnime.SleepBegin);
                yield return null;
                PlaySleepingAnimeWithRequestingAbort(actionTime);
                yield return null;
                PlayAnimeAsync(CharaAnime.SleepEnd);
                yield return null;
                break;
            default:
                // TREE, CALENDAR and FUN: cheer at the tree, touch the calendar or play until the
                // time is up.
                CharaAnime anime = (m_Param.actionType == Xmas2015DollHouse.ActionType.TREE) ? CharaAnime.GladMute
                    : (m_Param.actionType == Xmas2015DollHouse.ActionType.CALENDAR) ? CharaAnime.Touch : CharaAnime.Dance;
                for (float t = 0f; t < actionTime && !RequestingAbort(); t += 2f)
                {
                    PlayAnimeAsync(anime);
                    yield return null;
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(2f);
                    yield return null;
                }
                break;
        }

        // 特異行動のアニメが終わってから出る
        m_Decoparts.PlayPhenomAnimation();
        m_Decoparts.RequestLockAnimation(true);
        // There is no timeout here. The character stays until the part stops animating and
        // CanExitRoom returns true.
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        // The route is copied before it is reversed, so m_Param.actionRoute1 keeps its order.
        List<Vector3> backPoints = new List<Vector3>(toActionPoints);
        backPoints.Reverse();
        GotoRunningLinerNoNormalize(backPoints.ToArray());
        yield return null;
        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;
        // The character leaves through the door point to entryPoint, and only then is the door
        // closed and the lock released.
        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
    }
}
