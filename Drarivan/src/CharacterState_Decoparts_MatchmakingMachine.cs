/*
 * Seats a character at a matchmaking machine, keeps it reacting to the machine's state, then walks
 * it back out. DecopartsRoutine resolves every position as an offset from the machine's local
 * position. It runs the character to a grid coordinate near the machine, then walks in straight
 * lines to its seat and registers the seat under the parameter's useMask. From then on it polls
 * the machine's state once per frame: idling in NONE, random poses in APPEAL, a win or lose
 * reaction in RESULT, and leaving on FINISH. OnFinished releases the same useMask through Finish,
 * however the routine ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ハートの成功率機械
public class CharacterState_Decoparts_MatchmakingMachine : CharacterState_DecopartsBase
{
    /// <summary>
    /// Filled from the routine parameter at the start of DecopartsRoutine; OnFinished relies on it
    /// staying null until then.
    /// </summary>
    private MatchmakingMachine.RoutineParam m_Param;
    private MatchmakingMachine m_Decoparts;

    /// <summary>
    /// Base is the machine's local position; the other three add an offset from m_Param to it and
    /// are filled in when the routine starts.
    /// </summary>
    private Vector3 m_BasePosition  = Vector3.zero;
    private Vector3 m_EntryPosition = Vector3.zero;
    private Vector3 m_SitPosition   = Vector3.zero;
    private Vector3 m_SitStartPosition = Vector3.zero;

    //---------------------------------.

    public
    CharacterState_Decoparts_MatchmakingMachine(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
        )
        :
        base(
            chara,
            anime,
            CharacterState.Decoparts_MatchmakingMachine
            )
    { }

    //--------------------------------------.

    public override void
    OnFinished()
    {
        base.OnFinished();

        // m_Param stays null until the routine has run, so the seat is released only after it was
        // taken.
        if (decoparts != null && m_Param != null)
        {
            (decoparts as MatchmakingMachine).Finish(m_Param.useMask);
        }
    }

    //--------------------------------------.

    protected override IEnumerator
    DecopartsRoutine(
        object _param,
        bool resumed)
    {
        // This is a direct cast, so a parameter of another type throws here rather than leaving
        // m_Param null.
        m_Param = (MatchmakingMachine.RoutineParam)_param;

        m_BasePosition = decoparts.transform.localPosition;
        m_EntryPosition = m_BasePosition + m_Param.entryPoint;
        m_SitStartPosition = m_BasePosition + m_Param.sitStartPoint;
        m_SitPosition = m_BasePosition + m_Param.sitPoint;
        m_Decoparts = decoparts as MatchmakingMachine;

        //表示できるところに移動させる
        Vector2Int coord = MapController.sInstance.GetNearCoord(m_BasePosition, 0.5f, 0.5f);
        // A grid move to a coordinate near the machine; the straight-line walks below all start
        // from this point.
        GotoRunning(coord);
        yield return null;


        //平均の決めポーズに行くときに邪魔にならない位置まで移動する
        if (m_Param.index == 3 || m_Param.index == 4 || m_Param.index == 5)
        {
            // The fixed offset passes through the machine's RevisionTurn before it is added to the
            // base position, giving seats 3 to 5 an extra stop before the sit start point.
            Vector3 pos = m_BasePosition + m_Decoparts.RevisionTurn(new Vector3(-3.73f, 1.91f, 0));
            GotoRunningLinerNoNormalize(pos, false);
            yield return null;
        }

        // Sit start comes before the seat, and every exit path returns to this same point.
        GotoRunningLinerNoNormalize(m_SitStartPosition, false);
        yield return null;

        GotoRunningLinerNoNormalize(m_SitPosition, false);
        yield return null;

        SetDirection(false);

        //体の向きを設定する
        if (m_Decoparts.IsTurned())
        {
            // Seats 3 to 5 face sideways; the others face back toward the machine. The turned
            // machine mirrors this.
            if (m_Param.index == 3 || m_Param.index == 4 || m_Param.index == 5)
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }
        else
        {
            if (m_Param.index == 3 || m_Param.index == 4 || m_Param.index == 5)
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;

        //キャラを座らせる
        m_Decoparts.SetSitDown(m_Param.useMask, true);
        // Registers this character's seat under useMask; the timeout path clears it with false,
        // and OnFinished calls Finish with the same mask.
        yield return null;

        // Counts only frames in the NONE state and is never reset, so the 10 seconds add up across
        // every NONE stretch rather than needing one unbroken stretch.
        float waitTime = 0;

        while (true)
        {
            //10秒経っても席に空きがなかったら退去決定
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.NONE)
            {
                waitTime += Time.deltaTime;
                // At 60 frames per second this takes about 600 frames in NONE.
                if (10 <= waitTime)
                {
                    m_Decoparts.SetSitDown(m_Param.useMask, false);
                    GotoRunningLinerNoNormalize(m_SitStartPosition, false);
                    yield return null;
                    // Ends the routine early, skipping the final walk at the end, because the
                    // character has just been sent to the sit start.
                    yield break;
                }
            }

            //予想時間を待つ
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.APPEAL)
            {
                // 0 to 99, split about 21, 20, 20, 20 and 19 percent, because each test includes
                // its bound.
                int rnd = UnityEngine.Random.Range(0, 100);
                // For example, rnd 20 turns left, 21 turns right, 55 sings, 61 dances and 81 to 99
                // face front.
                if (rnd <= 20)
                {
                    character.SetLeft();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
                else if (rnd <= 40)
                {
                    character.SetRight();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
                else if (rnd <= 60)
                {
                    character.SetFront();
                    animeManager.PlayLoop(CharaAnime.Sing, false);
                    // Sings for up to five seconds unless an abort is requested, then returns to
                    // the wait loop before the next state check.
                    WaitForSecondWithRequestingAbort(5);
                    yield return null;
                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                }
                else if (rnd <= 80)
                {
                    character.SetFront();
                    animeManager.PlayLoop(CharaAnime.Dance, false);
                    WaitForSecondWithRequestingAbort(5);
                    yield return null;
                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                }
                else
                {
                    character.SetFront();
                    PlayLoop(CharaAnime.Wait);
                    WaitForSecondWithRequestingAbort(0.5f);
                    yield return null;
                }
            }

            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.RESULT)
            {
                // Sets the same facing as at seating, because the APPEAL branch may have turned
                // the character left, right or front.
                if (m_Decoparts.IsTurned())
                {
                    if (m_Param.index == 3 || m_Param.index == 4 || m_Param.index == 5)
                    {
                        character.Direction = Character.DIRECTION.Left;
                    }
                    else
                    {
                        character.Direction = Character.DIRECTION.BackRight;
                    }
                }
                else
                {
                    if (m_Param.index == 3 || m_Param.index == 4 || m_Param.index == 5)
                    {
                        character.Direction = Character.DIRECTION.Right;
                    }
                    else
                    {
                        character.Direction = Character.DIRECTION.Back;
                    }
                }

                PlayLoop(CharaAnime.Wait);
                yield return null;

                //結果演出
                if (!m_Decoparts.GetSitDown(m_Param.useMask))
                {
                    // Only when GetSitDown reports false for this mask does CheckTrueLove for the
                    // seat index choose the glad reaction; every other case falls to the even
                    // Heartbroken or Angry pick.
                    if (m_Decoparts.CheckTrueLove(m_Param.index))
                    {
                        //ハートエフェクトを作る
                        m_Decoparts.CreateHeartEffect(m_SitPosition + new Vector3(0, 2, -1));

                        //喜ぶアニメを5回繰り返す
                        PlayAnimeAsync(CharaAnime.Glad, false);
                        // Five Glad plays in a row, each started with a yield after it.
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                    }
                    else
                    {
                        // Even chance of Heartbroken or Angry.
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            PlayAnimeAsync(CharaAnime.Heartbroken, false);
                        }
                        else
                        {
                            PlayAnimeAsync(CharaAnime.Angry, false);
                        }
                        yield return null;
                    }
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        PlayAnimeAsync(CharaAnime.Heartbroken, false);
                    }
                    else
                    {
                        PlayAnimeAsync(CharaAnime.Angry, false);
                    }
                    yield return null;
                }
            }

            // FINISH is the only normal way out of the loop; RESULT is checked every frame until
            // then.
            if (m_Decoparts.GetState() == MatchmakingMachine.STATE.FINISH)
            {
                break;
            }
            // Yields once per pass, so the machine's state is read again on every frame.
            yield return null;
        }

        // Reached only after FINISH; the walk ends at the sit start, and OnFinished then releases
        // the seat through Finish.
        GotoRunningLinerNoNormalize(m_SitStartPosition, false);
        yield return null;
    }
}
