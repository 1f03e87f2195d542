/*
 * Walks the character to the trampoline's action point, registers its route and waits for the
 * trampoline to report that it may start. It then jumps on, waits for the others to start jumping,
 * and bounces through its route points until the total time runs out or an abort is requested.
 * Finally it jumps off to the turn point and walks back to the entry. Progress is recorded in
 * cState, action and jumping on the param object handed to SetCurrentLastRoute.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 大きなおもちゃのトランポリン: 皆がそろうのを待って一緒に跳び始め、経路の地点を跳ね回ってから降りる
/// </summary>
public class CharacterState_Decoparts_ToyTrampolinBig : CharacterState_DecopartsBase
{
    private ToyTrampolinBig m_Trampolin;
    private ToyTrampolinBig.RoutineParam m_Param;

    public CharacterState_Decoparts_ToyTrampolinBig(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyTrampolinBig)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        animeManager.SetActiveShadow(true);
        if (m_Trampolin != null && m_Param != null)
        {
            // END is set before Finish, so the param shows this character as done even when the
            // routine was cut short.
            m_Param.cState = ToyTrampolinBig.ActionState.END;
            m_Trampolin.Finish(m_Param.index);
            m_Trampolin.ResetScale();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The shadow is hidden while the character is on the trampoline, so it is turned back on
        // before the base moving handling runs.
        animeManager.SetActiveShadow(true);
        if (m_Trampolin != null)
        {
            m_Trampolin.KillPlay();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (ToyTrampolinBig.RoutineParam)param_;
        m_Trampolin = (ToyTrampolinBig)decoparts;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + m_Param.entryPoint;
        Vector3 middlePosition = basePosition + m_Param.middlePoint;
        Vector3 actionPosition = basePosition + m_Param.actionPoint;
        Vector3 turnPosition = basePosition + m_Param.turnPoint;
        Vector3 jumpPosition = basePosition + m_Param.jumpPoint;

        // 乗り場で仲間を待つ
        KeepGotoNoNormalize(middlePosition);
        yield return null;
        KeepGotoNoNormalize(actionPosition);
        yield return null;
        m_Param.cState = ToyTrampolinBig.ActionState.READY;
        m_Param.action = true;
        m_Trampolin.SetCurrentLastRoute(m_Param, m_Param.index);
        SetLookDirection(jumpPosition);
        PlayLoop(CharaAnime.Wait);
        // Only an abort ends this wait early; unlike the jump-start wait below, it has no timeout.
        while (!m_Trampolin.GetStateCount() && !RequestingAbort())
        {
            yield return null;
        }
        m_Trampolin.Playing = true;

        // トランポリンに跳び乗り、全員が跳び乗るまで待つ
        animeManager.SetActiveShadow(false);
        PlayJumpMotionAsync(jumpPosition, m_Trampolin.JumpSpeed);
        yield return null;
        m_Param.cState = ToyTrampolinBig.ActionState.JUMPSTART;
        m_Param.jumping = true;
        // Example: totalWaitTime 3 at Time.time 10 waits for the others until 13 at most.
        float waitEnd = Time.time + m_Trampolin.totalWaitTime;
        while (!m_Trampolin.GetStateJumpStart() && !RequestingAbort() && Time.time < waitEnd)
        {
            yield return null;
        }

        playing = true;
        // endTime is checked only between passes over the route, so a pass in progress finishes
        // unless an abort or an end point stops it.
        float endTime = Time.time + m_Trampolin.GetTotalTime();
        while (Time.time < endTime && !RequestingAbort())
        {
            foreach (ToyTrampolinBig.ActionRoute route in m_Param.route)
            {
                if (RequestingAbort()) break;
                m_Trampolin.PlayActionSound();
                m_Trampolin.PlayTrampolinAnimation(m_Param.index);
                SetLookDirectionLR(route.point);
                PlayJumpMotionAsync(route.point + route.jumpOffset, m_Trampolin.JumpSpeed);
                yield return null;
                if (route.type != ToyTrampolinBig.ActionType.NONE)
                {
                    // GLAD plays GladMute, and every other non-NONE type plays Turn.
                    PlayAnimeAndWaitTime(route.type == ToyTrampolinBig.ActionType.GLAD ? CharaAnime.GladMute : CharaAnime.Turn, route.animeTime);
                    yield return null;
                }
                // end leaves only the current pass; if time remains, the outer loop starts again
                // from the first route point.
                if (route.end) break;
            }
        }
        playing = false;
        m_Param.jumping = false;
        m_Param.cState = ToyTrampolinBig.ActionState.JUMPSTOP;

        // 跳び降りて入口へ戻る
        SetLookDirection(turnPosition);
        PlayJumpMotionAsync(turnPosition, m_Trampolin.JumpSpeed);
        yield return null;
        animeManager.SetActiveShadow(true);
        m_Param.cState = ToyTrampolinBig.ActionState.END;
        GotoWalkLinerNoNormalize(entryPosition);
        yield return null;
    }
}
