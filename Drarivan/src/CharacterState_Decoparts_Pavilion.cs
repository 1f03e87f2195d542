/*
 * Takes a character through one pavilion visit chosen by the param's actionType, with points given
 * relative to the facility and placed on the island by P. DecopartsRoutine walks to the entry
 * point. It then runs _HouseIn for HOUSE_IN_SIT, HOUSE_IN_STAND and JUMP_PROOF_SLEEP, or
 * _WalkRoute for every other type, and normalizes the position only after that coroutine ends.
 * _HouseIn opens and closes the door around entering and leaving, and _WalkRoute records each
 * visited point so it can retrace them. OnFinished releases through useFlag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 东屋（Pavilion）を利用するステート
/// </summary>
public class CharacterState_Decoparts_Pavilion : CharacterState_DecopartsBase
{
    Pavilion m_Decoparts;
    Pavilion.RoutineParam m_Param;

    public CharacterState_Decoparts_Pavilion(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Pavilion)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();

        // useFlag is the bit claimed in IsUsable, so only that entry point is released.
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        // ドアと照明を初期状態に戻す
        if (m_Decoparts != null)
        {
            m_Decoparts.ResetDoor();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// 施設からの相対位置（回転反映済み）を島上の位置に変換する
    /// </summary>
    Vector3 P(Vector3 p)
    {
        // Adds only the facility's position, so p must already include the turn. Template-space
        // route points go through TransformPoint in _WalkRoute instead.
        return decoparts.transform.localPosition + p;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (Pavilion)decoparts;
        m_Param = (Pavilion.RoutineParam)param_;

        GotoWalkLinerNoNormalize(P(m_Param.entryPoint));
        yield return null;

        switch (m_Param.actionType)
        {
            case Pavilion.ActionType.HOUSE_IN_SIT:
            case Pavilion.ActionType.HOUSE_IN_STAND:
            case Pavilion.ActionType.JUMP_PROOF_SLEEP:
                RunAsyncAndBlockedResume(_HouseIn());
                break;
            default:
                RunAsyncAndBlockedResume(_WalkRoute());
                break;
        }
        yield return null;

        // Every move in this state uses a NoNormalize variant, and the position is normalized here
        // once, after the chosen action has run.
        SetNormalizePosition();
    }

    // 建物の中に入って座る・立つ・寝る
    IEnumerator _HouseIn()
    {
        Vector3 threshold = P(m_Param.thresholdPoint);
        Vector3 stay = P(m_Param.stayPoint);

        // ドアを開けて敷居まで
        m_Decoparts.OpenDoor();
        SetLookDirection(threshold);
        PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, threshold, m_Param.thresholdPointReachTime);
        yield return null;
        // The door stays closed while the character is inside and is opened again only for the way
        // out.
        m_Decoparts.CloseDoor();

        // playing covers the stay from the threshold inward until the character is back at the
        // threshold.
        playing = true;
        SetLookDirection(stay);
        // JUMP_PROOF_SLEEP jumps between threshold and stay point both ways. The other types walk,
        // timed by stayPointReachTime.
        if (m_Param.actionType == Pavilion.ActionType.JUMP_PROOF_SLEEP)
        {
            GotoJumpLinerNoNormalize(stay);
        }
        else
        {
            PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, stay, m_Param.stayPointReachTime);
        }
        yield return null;

        // OnStayCallback receives the whole param once the stay point is reached, and only when
        // stayCallback is set.
        if (m_Param.stayCallback)
        {
            m_Decoparts.OnStayCallback(m_Param);
        }

        switch (m_Param.actionType)
        {
            case Pavilion.ActionType.HOUSE_IN_SIT:
                PlayAnimeAndMoveAsync(CharaAnime.Sitdown, stay, m_Param.stayAnimTime);
                yield return null;
                PlayLoop(CharaAnime.Sit);
                WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
                yield return null;
                PlaySitupAnimeAsync();
                yield return null;
                break;
            case Pavilion.ActionType.HOUSE_IN_STAND:
                // 立ったまま花を見る
                character.SetBack();
                PlayLoop(CharaAnime.Wait);
                WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
                yield return null;
                break;
            default:
                PlayAnimeAsync(CharaAnime.SleepBegin);
                yield return null;
                PlaySleepingAnimeWithRequestingAbort(m_Decoparts.GetPlayTime());
                yield return null;
                PlayAnimeAsync(CharaAnime.SleepEnd);
                yield return null;
                break;
        }

        // 退場できるまで待つ
        while (!m_Decoparts.CanExitRoom() && !RequestingAbort())
        {
            yield return null;
        }

        // Reached once the facility allows leaving or an abort is requested.
        SetLookDirection(threshold);
        if (m_Param.actionType == Pavilion.ActionType.JUMP_PROOF_SLEEP)
        {
            GotoJumpLinerNoNormalize(threshold);
        }
        else
        {
            PlayLoopAnimeAndMoveAsync(CharaAnime.Walk, threshold, m_Param.stayPointReachTime);
        }
        yield return null;

        playing = false;
        m_Decoparts.OpenDoor();
        // The door opened just before this is closed only after the character reaches the entry
        // point.
        GotoRunningOrWalkNoNormalizeIfAbort(P(m_Param.entryPoint));
        yield return null;
        m_Decoparts.CloseDoor();
    }

    // 土台の外周や階段をルートに沿って歩く
    IEnumerator _WalkRoute()
    {
        Pavilion.ActionType type = m_Param.actionType;
        // WALK_AROUND_STAY_ACTION and WALK_AROUND_WATER_PLAY get their route in template space.
        bool convert = type == Pavilion.ActionType.WALK_AROUND_STAY_ACTION || type == Pavilion.ActionType.WALK_AROUND_WATER_PLAY;
        // WALK_UP_FLOOR and WALK_UP_THIRD_FLOOR_TO_ACTION climb to upperPoint and then
        // upperEndPoint after the route.
        bool upFloor = type == Pavilion.ActionType.WALK_UP_FLOOR || type == Pavilion.ActionType.WALK_UP_THIRD_FLOOR_TO_ACTION;
        // Holds the way home. Each visited point is inserted at the front, so the list ends up in
        // reverse visiting order.
        System.Collections.Generic.List<Vector3> back = new System.Collections.Generic.List<Vector3>();

        playing = true;
        foreach (Pavilion.Route r in m_Param.aroundRoute)
        {
            // 後着ポイントは一定の確率でしか向かわない
            if (r.LateAction && !m_Decoparts.CanLateAction()) continue;

            // A skipped late-action point never reaches back, so the return does not pass it
            // either.
            Vector3 p = convert ? TransformPoint(r.Point) : r.Point;
            back.Insert(0, p);
            // The sub door is open only for the move to this point and is closed right after it.
            if (r.openSubDoor) m_Decoparts.OpenSubDoor();

            // The first flag set decides the move, checked in this order: warp places the
            // character with no motion, then jump, crawl, walk, and running by default.
            if (r.warp) SetPosition(p);
            else if (r.routeJump) GotoJumpLinerNoNormalize(p);
            else if (r.setCrawlFront || r.setCrawlBack)
            {
                SetLookDirectionLR(p);
                PlayLoop(r.setCrawlFront ? CharaAnime.CrawlFront : CharaAnime.CrawlBack);
                MoveLinearAsync(p, 0.5f);
            }
            else if (r.SetWalk) GotoWalkLinerNoNormalize(p);
            else GotoRunningLinerNoNormalize(p);
            yield return null;

            if (r.openSubDoor) m_Decoparts.CloseSubDoor();

            if (r.SpriteAction)
            {
                // Shadow hides the shadow, Smoke plays the smoked animation, and any other sprite
                // action restores the shadow.
                if (r.type == Pavilion.Route.SpriteActionType.Shadow) HideShadow();
                else if (r.type == Pavilion.Route.SpriteActionType.Smoke) { PlayAnimeAsync(CharaAnime.Smoked); yield return null; }
                else RestoreShadow();
            }

            if (r.LongAction)
            {
                // Sleep runs the full sleep sequence and Rundom runs LookAround, both for the
                // facility's play time. Any other long action type does nothing.
                if (r.actionType == Pavilion.Route.LongActionType.Sleep)
                {
                    PlayAnimeAsync(CharaAnime.SleepBegin);
                    yield return null;
                    PlaySleepingAnimeWithRequestingAbort(m_Decoparts.GetPlayTime());
                    yield return null;
                    PlayAnimeAsync(CharaAnime.SleepEnd);
                    yield return null;
                }
                else if (r.actionType == Pavilion.Route.LongActionType.Rundom)
                {
                    LookAround(m_Decoparts.GetPlayTime());
                    yield return null;
                }
            }

            // End stops the route here, so later points are neither visited nor added to back.
            if (r.End) break;
        }

        if (upFloor)
        {
            GotoWalkLinerNoNormalize(P(m_Param.upperPoint));
            yield return null;
            GotoWalkLinerNoNormalize(P(m_Param.upperEndPoint));
            yield return null;
            // Inserted after the climb, so the way home first returns to upperPoint before
            // retracing the route.
            back.Insert(0, P(m_Param.upperPoint));
        }

        // 滞在アクション
        WaitAsync(m_Decoparts.WaitTimeOnTop);
        yield return null;
        switch (type)
        {
            case Pavilion.ActionType.HOUSE_BACKWARDS:
                character.SetBack();
                PlayLoop(CharaAnime.Wait);
                WaitForSecondWithRequestingAbort(m_Decoparts.GetPlayTime());
                break;
            case Pavilion.ActionType.WALK_UP_THIRD_FLOOR_TO_ACTION:
                character.SetFront();
                PlayAnimeAsync(CharaAnime.SigPose);
                break;
            case Pavilion.ActionType.WALK_AROUND_WATER_PLAY:
                PlayAnimeAsync(CharaAnime.Splash);
                break;
            case Pavilion.ActionType.WALK_AROUND_RIPPLE_PLAY:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                // Ripples are created at the character's current position after the FarmCare
                // animation, with the action type passed along.
                m_Decoparts.RippeCreate(GetPosition(), type);
                break;
            default:
                LookAround(m_Decoparts.GetPlayTime());
                break;
        }
        // Every case except the ripple one ends without its own yield, so this yield follows
        // whatever that case started.
        yield return null;

        // 来た道を戻る
        RestoreShadow();
        // Example: route points A, B, C with an upFloor type give back = [upperPoint, C, B, A],
        // and appending the entry point makes [upperPoint, C, B, A, entry].
        back.Add(P(m_Param.entryPoint));
        GotoRunningOrWalkNoNormalizeIfAbort(back.ToArray());
        yield return null;
        playing = false;
    }
}
