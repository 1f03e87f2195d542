/*
 * Moves a character point by point along a tropical house's routes, climbing the forward routes
 * and resting on top. It then follows whichever follow-up the walk chose through shared flags.
 * _GoRoutes and _HouseRoutes time each step by its distance. They stop early by setting exit,
 * goReversePath, inHouse, outHouse or fromHouseToExit. DecopartsRoutine checks those flags in a
 * fixed order and clears each one as it starts the matching walk, so one walk can set a flag that
 * a later check in the same pass acts on. With exit unset, the character switches to the
 * GotoDecoparts state; otherwise it plays a random motion and jumps to the entry point.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// トロピカルハウス用キャラクターステート
/// </summary>
public class CharacterState_Decoparts_TropicalHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Assigned when the routine starts and null until then, so OnFinished calls Finish only after
    /// a routine has begun.
    /// </summary>
    private TropicalHouse.RoutineParam m_Param;
    private TropicalHouse m_Decoparts;
    /// <summary>
    /// Action type of the last point _GoRoutes passed without leaving early. As a field it carries
    /// over from one route walk to the next and sets the offset of the next jump.
    /// </summary>
    private TropicalHouse.ActionType beforeActionType;
    /// <summary>
    /// Set by _GoRoutes on an end point; the code shown here never sets it back to false.
    /// </summary>
    public bool exit;             // 脱出経路の指示
    public bool goReversePath;    // 行ったり来たりする経路の指示
    public bool inHouse;          // 屋内に進入してもいい指示(家から出たら、ここをfalseにする)
    public bool outHouse;         // 屋内から出ていいっぺよの指示(１週目もこっち)
    public bool fromHouseToExit;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_TropicalHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TropicalHouse)
    {
    }

    /// <summary>
    /// ステート終了時に呼ばれる処理
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        SetRotate(0);

        if (decoparts != null)
        {
            if (m_Param != null)
            {
                ((TropicalHouse)decoparts).Finish(m_Param.useFlag);
            }
        }
    }

    /// <summary>
    /// ハウスの構造物が移動するタイミングで呼ばれる処理
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // This method is not an iterator, so these two calls run as soon as it is called, before
        // the returned base enumerator is stepped.
        RestoreShadow();
        SetRotate(0);
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// 構造物ごとのルーチン
    /// </summary>
    /// <param name="param_">主に構造物から送られてくるパラメータ</param>
    /// <param name="resumed">ResumeからのDecopartsRoutine呼び出しフラグ</param>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = ((TropicalHouse)decoparts);
        m_Param = (TropicalHouse.RoutineParam)param_;

        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes, false));

        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
        yield return null;

        // The checks run in this order within one pass. A back-and-forth walk over the exit routes
        // can set inHouse. The inward house walk sets outHouse at its last point. The outward walk
        // sets fromHouseToExit at an end point, and the exit walk that follows can set exit.
        if (!RequestingAbort())
        {
            if (goReversePath)
            {
                goReversePath = false;
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, true));
                yield return null;
            }

            if (inHouse)
            {
                inHouse = false;
                RunAsyncAndBlockedResume(_HouseRoutes(m_Param.action, false));
                yield return null;
            }

            if (outHouse)
            {
                outHouse = false;
                RunAsyncAndBlockedResume(_HouseRoutes(m_Param.action, true));
                yield return null;
            }

            if (fromHouseToExit)
            {
                fromHouseToExit = false;
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, false));
                yield return null;
            }

            // Reached when no walk stopped on an end point, for example one that left at a reverse
            // point and found no door afterwards.
            if (!exit)
            {
                character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));
                yield return null;
                Exit();
                yield return null;
            }


            // 終了モーション
            switch (UnityEngine.Random.Range(0, 3))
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
                    PlayAnimeAsync(CharaAnime.Surprise);
                    yield return null;
                    break;
            }



            if (exit)
            {
                SetLookDirection(m_Param.entryPoint);
                PlayJumpMotionAsync(m_Param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
                yield return null;
            }
        }
    }

    /// <summary>
    /// お家経路のみ
    /// </summary>
    private IEnumerator _HouseRoutes(TropicalHouse.Route[] routes, bool reverse = false)
    {
        // Array.Reverse reorders the passed array itself, so m_Param.action stays in reversed
        // order after the outward walk.
        if (reverse)
        {
            Array.Reverse(routes);
        }

        int lastIndex = routes.Length - 1;
        for (var index = 0; index < routes.Length; ++index)
        {
            var route = routes[index];
            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.p + m_Decoparts.baseOffset;
            // The rotation is mirrored when the house is turned.
            float charaRotate = !decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;

            // Crawls facing front when the target is higher, level, or less than 0.3 below; when
            // it is more than 0.3 below, the character crawls backward.
            CharaAnime crawlAnime = (fromPosition.y < (toPosition.y + 0.3f)) ? CharaAnime.CrawlFront : CharaAnime.CrawlBack;

            character.Direction = _GetDirection(fromPosition, toPosition);

            var moveType = route.actionType;
            // On the way out, inside-door points are shifted by reverseBaseOffset as well.
            toPosition = (reverse && route.inSideDoorAction) ? toPosition + m_Decoparts.reverseBaseOffset : toPosition;

            // Types other than WALK and LOW_WALK keep the plain walk animation here.
            switch (moveType)
            {
                case TropicalHouse.ActionType.WALK:
                    animeType = (reverse && route.inSideDoorAction) ? crawlAnime : animeType;
                    break;

                case TropicalHouse.ActionType.LOW_WALK:
                    animeType = crawlAnime;
                    break;
            }

            // アニメーション指定と移動
            if (animeType == CharaAnime.CrawlBack || animeType == CharaAnime.CrawlFront)
            {
                // Duration is the x-y distance divided by walk speed, ignoring z: a 3-unit step at
                // speed 1.5 takes 2 s.
                PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
            }
            else
            {
                PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
            }
            yield return null;


            // Going in, the character opens the door at an inside-door point if it is shut and
            // closes it at a close-door point. Going out the roles swap: it closes the door at the
            // inside-door point and reopens it at the close-door point if shut. Each door action
            // has a 0.5 s pause on each side.
            if (!reverse)
            {
                // ドアの開閉
                if (route.inSideDoorAction && !m_Decoparts.isDoorOpend)
                {
                    animeManager.PlayLoop(CharaAnime.Wait);
                    yield return new WaitForSeconds(0.5f);
                    RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Wait);
                    yield return new WaitForSeconds(0.5f);
                }

                if (route.closeDoorAction)
                {
                    animeManager.PlayLoop(crawlAnime);
                    yield return new WaitForSeconds(0.5f);
                    RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());
                    yield return null;
                    animeManager.PlayLoop(crawlAnime);
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                // ドアの開閉
                if (route.inSideDoorAction)
                {
                    animeManager.PlayLoop(CharaAnime.Wait);
                    yield return new WaitForSeconds(0.5f);
                    RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Wait);
                    yield return new WaitForSeconds(0.5f);
                }

                if (route.closeDoorAction && !m_Decoparts.isDoorOpend)
                {
                    animeManager.PlayLoop(CharaAnime.CrawlFront);
                    yield return new WaitForSeconds(0.5f);
                    RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.CrawlFront);
                    yield return new WaitForSeconds(0.5f);
                }
            }


            // At the innermost point of the inward walk, one motion is picked once and repeated
            // for a random time between minPlayTime and maxPlayTime. action_time counts up to ten
            // times that motion's length and then resets to 0, which restarts the loop on the next
            // frame. For a 0.8 s motion that is a restart every 8 s.
            if (index == lastIndex && !reverse)
            {
                float n_time = 0f;
                float p_time = UnityEngine.Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime);
                float action_time = 0f;
                float limit_time = 0f;
                int type = UnityEngine.Random.Range(0, 3);

                while (n_time < p_time)
                {
                    if (action_time == 0)
                    {
                        switch (type)
                        {
                            case 0:
                                limit_time = animeManager.GetAnimeLength(CharaAnime.FastTurn) * 10f;
                                animeManager.PlayLoop(CharaAnime.FastTurn);
                                break;

                            case 1:
                                limit_time = animeManager.GetAnimeLength(CharaAnime.Dance) * 10f;
                                animeManager.PlayLoop(CharaAnime.Dance);
                                break;

                            case 2:
                                limit_time = animeManager.GetAnimeLength(CharaAnime.Sing) * 10f;
                                animeManager.PlayLoop(CharaAnime.Sing);
                                break;
                        }
                    }

                    n_time += Time.deltaTime;
                    action_time += Time.deltaTime;

                    if (limit_time < action_time)
                    {
                        action_time = 0;
                    }

                    yield return null;
                }

                // Makes DecopartsRoutine run the outward walk next.
                outHouse = true;
                yield break;
            }

            // 行ったり来たりの帰り
            if (reverse && route.end)
            {
                // An end point on the outward walk hands over to the exit routes.
                fromHouseToExit = true;
                yield break;
            }
        }
    }

    private IEnumerator _GoRoutes(TropicalHouse.Route[] routes, bool reverse = false)
    {
        for (var index = 0; index < routes.Length; ++index)
        {
            var route = routes[index];
            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.p + m_Decoparts.baseOffset;
            float charaRotate = !decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;
            bool jumped = false;

            character.Direction = _GetDirection(fromPosition, toPosition);

            var moveType = route.actionType;
            switch (moveType)
            {
                case TropicalHouse.ActionType.WALK:
                    break;

                case TropicalHouse.ActionType.LOW_WALK:
                    // Uses the same 0.3 rule as the house walk to choose between front and back
                    // crawling.
                    animeType = (fromPosition.y < (toPosition.y + 0.3f)) ? CharaAnime.CrawlFront : CharaAnime.CrawlBack;
                    break;

                case TropicalHouse.ActionType.RUN:
                    // route.runningSpeed scales the character's running speed: 1.5 with a running
                    // speed of 4 gives 6.
                    moveSpeed = character.RunningSpeed * route.runningSpeed;
                    animeType = CharaAnime.Run;
                    break;

                case TropicalHouse.ActionType.JUMP:
                    // After a WALK point the jump lands exactly on the target; after any other
                    // type it lands offset by jumpOffset, passed through RevisionTurn.
                    var jOffset = (beforeActionType == TropicalHouse.ActionType.WALK) ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset);
                    PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT);
                    yield return null;

                    jumped = true;
                    break;
            }

            if (!jumped)
            {
                // アニメーション指定と移動
                if (animeType == CharaAnime.Run || animeType == CharaAnime.CrawlBack || animeType == CharaAnime.CrawlFront)
                {
                    PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                }
                else
                {
                    PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                }

                // 移動終了を待つ
                yield return null;
            }

            // 屋内に進む指示
            var persent = UnityEngine.Random.Range(0, 100);
            // roomPersent and reverseParsent act as percentages: a roll of 0 to 99 below them
            // passes, so 30 means 30%. This roll is made at every point, including points without
            // a door.
            if (route.inSideDoorAction && persent < m_Decoparts.roomPersent)
            {
                inHouse = true;
                yield break;
            }

            // 行ったり来たり経路の指示
            if (route.reversePoint && UnityEngine.Random.Range(0, 100) < m_Decoparts.reverseParsent)
            {
                goReversePath = true;
                yield break;
            }

            // 脱出経路の指示
            if (route.end)
            {
                exit = true;
                // Like the early exits above, this skips the beforeActionType update for the
                // point.
                break;
            }

            // Reached only when the point did not end the walk.
            beforeActionType = moveType;
        }
    }

    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // Bit 0 is set when the target is to the right, and bit 1 when the target is no more than
        // 0.3 below. For example (0,0) to (1,-0.2) gives 1|2 = 3, and (0,0) to (-1,-1) gives 0.
        float y = (from.y < (to.y + 0.3f)) ? 1f : 0f;
        float x = from.x < to.x ? 1f : 0f;
        return (Character.DIRECTION)((int)x | ((int)y != 0 ? 2 : 0));
    }
}
