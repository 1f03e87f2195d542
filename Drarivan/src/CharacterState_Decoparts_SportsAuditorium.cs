/*
 * Moves a character along one seat's route on the auditorium decoration, then has it wait, cheer
 * and leave. DecopartsRoutine walks the forward routes through _GoRoutes. A WAIT route makes the
 * character stand or sit until the decoration reports the last route's action, then cheer and set
 * actionSuccess; a route marked end sets exit instead. DecopartsRoutine then runs the reverse
 * routes once if actionSuccess is set. Without exit it changes state to GotoDecoparts; with exit
 * it plays a random reaction and walks back to the entry point. OnFinished calls Finish with the
 * stored m_Param's useFlag and index, so it depends on the main routine having stored m_Param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SportsAuditorium : CharacterState_DecopartsBase
{
    /// <summary>
    /// Assigned only in DecopartsRoutine, so it is still null if the state finishes before the
    /// routine starts.
    /// </summary>
    SportsAuditorium.RoutineParam m_Param;
    SportsAuditorium m_Decoparts;
    /// <summary>
    /// Set by _GoRoutes on reaching a route whose end flag is true. DecopartsRoutine uses it to
    /// choose between walking out to the entry point and changing state to GotoDecoparts.
    /// </summary>
    public bool exit;
    /// <summary>
    /// Set only after the cheering loop of a WAIT route completes, even when m_AnimationCount is
    /// zero.
    /// </summary>
    public bool actionSuccess;

    //----------------------------.
    //  コンストラクタ.
    //----------------------------.
    public CharacterState_Decoparts_SportsAuditorium(
        Character chara, CharacterAnimeManager anime, object param, bool resume)
       : base(chara, anime, CharacterState.Decoparts_SportsAuditorium) { }


    /// <summary>
    /// 終了時に呼ばれます.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        // Both checks are needed: decoparts may be gone, and m_Param is null when the main routine
        // never ran.
        if (decoparts != null && m_Param != null)
        {
            ((SportsAuditorium)decoparts).Finish(m_Param.useFlag, m_Param.index);
        }
    }

    /// <summary>
    /// 退去時処理.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine is handed over before play is stopped and the shadow is
        // restored.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;
        RestoreShadow();

        // Stops the decoration's own play so it does not keep running after the character leaves.
        if (decoparts != null)
        {
            ((SportsAuditorium)decoparts).KillPlay();
        }

        yield return null;
    }

    /// <summary>
    /// メインルーチン.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // These casts throw if the decoration or param is of another type. A null param passes the
        // cast but fails at m_Param.routes.
        m_Decoparts = (SportsAuditorium)decoparts;
        m_Param = (SportsAuditorium.RoutineParam)param_;

        playing = true;

        // Forward pass over the routes. It can set exit (end route) or actionSuccess (WAIT route).
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);

        // Idles on the Wait loop for m_WaitTimeOnTop seconds before deciding how to leave.
        yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
        yield return null;

        if (!RequestingAbort())
        {
            if (actionSuccess)
            {
                // Cleared before the reverse pass so a later check does not see the earlier
                // success.
                actionSuccess = false;

                RunAsyncAndBlockedResume(_GoRoutes(m_Param.reverse, true));
                yield return null;
            }

            // With no end route reached, the character is handed to the GotoDecoparts state with
            // objManager and a null second argument, then Exit is called.
            if (!exit)
            {
                // 突然出てくる忙しさを軽減する.
                character.ChangeState(CharacterState.GotoDecoparts
                , new CharacterState_GotoDecoparts.Param(objManager, null));
                yield return null;
                Exit();
                yield return null;
            }

            // The integer Random.Range excludes its maximum, so only 0 or 1 is drawn and both
            // reactions are equally likely.
            switch (Random.Range(0, 2))
            {
                case 0:
                    animeManager.Play(CharaAnime.Surprise);
                    yield return null;
                    break;

                case 1:
                    animeManager.Play(CharaAnime.FarmCare);
                    yield return null;
                    break;
            }

            if (exit)
            {
                SetLookDirection(m_Param.entryPoint);
                // The entry point is a route-space point, so the decoration's base offset is added
                // just as _GoRoutes adds it to each route point.
                GotoWalkLiner(m_Param.entryPoint + m_Decoparts.m_BaseOffset);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Walks the routes in array order. Each leg starts from wherever the character currently
    /// stands, so the legs chain one after another.
    /// </summary>
    IEnumerator _GoRoutes(SportsAuditorium.Route[] routes, bool reverse = false)
    {
        for (int i = 0; i < routes.Length; i++)
        {
            SportsAuditorium.Route route = routes[i];

            Vector3 fromPosition = GetPosition();
            // Route points are relative to the decoration, and m_BaseOffset turns them into
            // character positions.
            Vector3 toPosition = route.point + m_Decoparts.m_BaseOffset;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;

            character.Direction = _GetDirection(fromPosition, toPosition);

            SportsAuditorium.ActionType moveType = route.actionType;

            switch (moveType)
            {
                case SportsAuditorium.ActionType.RUN:
                    // 走り.
                    moveSpeed = character.RunningSpeed * route.runningSpeed;
                    animeType = CharaAnime.Run;
                    PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0.0f, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                    yield return null;
                    break;

                case SportsAuditorium.ActionType.JUMP:
                    // ジャンプ.
                    {
                        // The jump offset goes through RevisionTurn before being added to the
                        // target, so it follows the decoration's turned state.
                        Vector3 jOffset = m_Decoparts.RevisionTurn(m_Decoparts.m_JumpOffset);
                        PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.m_JumpSpeed, DEFAULT_JUMP_HEIGHT);
                        yield return null;
                    }
                    break;
                case SportsAuditorium.ActionType.WAIT:
                    {
                        // Faces the character by the decoration's IsTurned state, not by the
                        // direction of movement.
                        character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;

                        // When GetSitDownPercent is false the character stands in the Wait loop.
                        // When it is true it sits at sitPoint.
                        if (!m_Decoparts.GetSitDownPercent())
                        {
                            animeType = CharaAnime.Wait;
                            animeManager.PlayLoop(CharaAnime.Wait);
                        }
                        else
                        {
                            toPosition = m_Param.sitPoint;
                            animeManager.Play(CharaAnime.Sitdown);
                            {
                                // Each frame lerps from the current position toward the target by
                                // t/0.2. Vector3.Lerp clamps at 1, so the character lands on the
                                // target once 0.2 s have passed. At 60 fps the first step covers
                                // about 8% of the gap.
                                float t = 0f;
                                const float time = 0.2f;
                                while (t < time)
                                {
                                    t += Time.deltaTime;
                                    SetPosition(Vector3.Lerp(GetPosition(), toPosition, t / time));
                                    yield return null;
                                }
                            }
                            animeType = CharaAnime.Sit;
                        }

                        // Registers this route and the seat index as the decoration's current last
                        // route before marking the route's action.
                        m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
                        route.action = true;

                        // Holds the sit or wait pose, replaying its loop every frame, until the
                        // decoration reports the last route's action.
                        while (!m_Decoparts.GetLastRouteAction())
                        {
                            animeManager.PlayLoop(animeType);
                            yield return null;
                        }

                        toPosition = m_Param.sitPoint;
                        animeManager.PlayLoop(CharaAnime.Situp);
                        {
                            float t = 0f;
                            const float time = 0.2f;
                            while (t < time)
                            {
                                t += Time.deltaTime;
                                // Stands up toward sitPoint plus the turned sit offset, using the
                                // same 0.2 s clamped lerp as sitting down.
                                SetPosition(Vector3.Lerp(GetPosition(), toPosition + m_Decoparts.RevisionTurn(m_Decoparts.m_SitOffset), t / time));
                                yield return null;
                            }
                        }
                        animeManager.PlayLoop(CharaAnime.Wait);

                        // 指定時間立ちながらデコを覗く.
                        yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
                        // The decoration's Playing flag is set only after the look-over wait, and
                        // the cheer count is read from the decoration.
                        m_Decoparts.Playing = true;
                        int count = m_Decoparts.m_AnimationCount;
                        int aCount = 0;

                        yield return new WaitForSeconds(m_Param.interval);

                        while (count > aCount)
                        {
                            PlayAnimeAsync(CharaAnime.Glad, 2);
                            yield return new WaitForSeconds(animeManager.GetAnimeLength(CharaAnime.Glad));
                            animeManager.PlayLoop(CharaAnime.Wait);
                            // Each cheer cycle plays Glad once, then waits m_WaitTimeOnTop times 2
                            // plus a quarter of the interval. With a top wait of 1 and an interval
                            // of 2, that gap is 2.5 s.
                            yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop * 2f + m_Param.interval / 4f);
                            aCount++;
                        }

                        actionSuccess = true;
                        // Ends the whole route walk here, so routes after a WAIT route are not
                        // visited and its end flag is not checked.
                        yield break;
                    }
                default:
                    break;
            }

            // 退出フラグチェック.
            if (route.end)
            {
                exit = true;
                yield break;
            }

        }
        yield break;
    }

    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // The two direction flags are combined with a bitwise OR. Back is chosen even when the
        // target is up to 0.3 below. Example: from.y 1.0 and to.y 0.8 give 1.0 < 1.1, so Back.
        Character.DIRECTION direction =
                 ((from.x < to.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
                 ((from.y < (to.y) + 0.3f) ? Character.DIRECTION.Back : Character.DIRECTION.Front));

        return direction;
    }
}
