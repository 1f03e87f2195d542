/*
 * Drives one character through a visit to a film theater decoration as a coroutine: it walks to an
 * assigned seat, waits, reacts in the seat while a film plays, gives a standing ovation and walks
 * back to the entry point. DecopartsRoutine is the state machine: it copies the entry, seat and
 * look points from the routine parameter, registers with the theater and advances m_NowState.
 * OnMovieStart and OnMovieFinish are the members here that move it into and out of MOVIE. During
 * the film it polls the theater's screen scene and, on each change, plays that scene's cached list
 * of seat actions. Those actions shake, bounce or roll the character together with its seat, or
 * spawn effects. OnFinished and OnDecopartsMoving unregister from the theater and finish it with
 * the parameter's mask.
 */
using UnityEngine;

public class CharacterState_Decoparts_FilmTheater : CharacterState_DecopartsBase
{
    /// <summary>
    /// Phases of a visit in the order DecopartsRoutine sets them; MOVIE and PRE_EXITFROMSEAT are
    /// entered through OnMovieStart and OnMovieFinish, and NONE is the field's value before the
    /// routine starts.
    /// </summary>
    public enum TheaterState
    {
        NONE = 0,
        GOTOSEAT = 1,
        WAITMOVIE = 2,
        MOVIE = 3,
        PRE_EXITFROMSEAT = 4,
        STANDINGOVATION = 5,
        EXITFROMSEAT = 6
    }

    /// <summary>
    /// Theater being visited, cast from the base class's decoparts at the start of
    /// DecopartsRoutine; null until then, which OnFinished and OnDecopartsMoving check before
    /// releasing it.
    /// </summary>
    private FilmTheater m_Decoparts;

    /// <summary>
    /// Parameter from the theater holding the seat index, the four points copied below and the mask
    /// passed back to Finish.
    /// </summary>
    private FilmTheater.RoutineParam m_Param;

    /// <summary>
    /// Seat chosen by the parameter's index; the shake and roll coroutines move its local transform
    /// in step with the character.
    /// </summary>
    private FilmTheaterSeat m_FilmTheaterSeat;

    /// <summary>
    /// Where the character walks back to when leaving, and the point it faces while doing so.
    /// </summary>
    private Vector3 m_EntryPoint;

    /// <summary>
    /// Spot in front of the seat, reached by walking before sitting and used again as the target
    /// when standing up.
    /// </summary>
    private Vector3 m_SeatFrontPoint;

    /// <summary>
    /// Local position while seated; shake targets are offsets from it and ResetSeatAction snaps the
    /// character back to it.
    /// </summary>
    private Vector3 m_SeatSitPoint;

    /// <summary>
    /// Point the character faces while sitting down, while seated and while standing up.
    /// </summary>
    private Vector3 m_SeatLookPoint;

    private bool m_WaitMovieFinish;

    /// <summary>
    /// Last screen scene the movie loop reacted to; because it starts at NONE, a movie that opens
    /// on NONE triggers no seat actions until the scene changes.
    /// </summary>
    private FilmTheater.ScreenScene m_NowScreenScene = FilmTheater.ScreenScene.NONE;

    /// <summary>
    /// Current phase; DecopartsRoutine polls it every frame to leave its WAITMOVIE and MOVIE loops.
    /// </summary>
    public TheaterState m_NowState;

    /// <summary>
    /// Number of equal time slices in each shake. The shake coroutines set targets only for slices
    /// 0 to 3, so another value changes the motion: slices past 3 all aim at rest, and fewer than 4
    /// drops the later targets.
    /// </summary>
    private int SHAKE_ACTION_TOTAL_COUNT = 4;

    /// <summary>
    /// Number of equal time slices in each roll; slices 0 and 2 tilt one way and then the other,
    /// and every other slice returns to no tilt.
    /// </summary>
    private int ROLL_ACTION_TOTAL_COUNT = 4;

    public CharacterState_Decoparts_FilmTheater(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_FilmTheater) { }

    /// <summary>
    /// Releases the theater only when DecopartsRoutine has set both fields, so ending the state
    /// before the routine ran skips the release.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.UnregisterCharacter(this);
            m_Decoparts.Finish(m_Param.useMask);
        }
    }
    
    /// <summary>
    /// Releases the theater the same way as OnFinished and restores the shadow, then returns the
    /// base routine's enumerator unchanged.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.UnregisterCharacter(this);
            m_Decoparts.Finish(m_Param.useMask);
        }
        RestoreShadow();
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Ends the WAITMOVIE wait in DecopartsRoutine and keeps its movie loop running for as long as
    /// the state stays MOVIE.
    /// </summary>
    public void OnMovieStart()
    {
        this.m_NowState = TheaterState.MOVIE;
    }

    /// <summary>
    /// Moves out of MOVIE so the movie loop ends and the ovation follows; if called while still in
    /// WAITMOVIE, the movie loop is skipped entirely.
    /// </summary>
    public void OnMovieFinish()
    {
        this.m_NowState = TheaterState.PRE_EXITFROMSEAT;
    }

    /// <summary>
    /// Runs the whole visit. Fields are filled and the character registered before the receivable
    /// check, so a refused character still has m_Decoparts and m_Param set for OnFinished to
    /// release.
    /// </summary>
    protected override System.Collections.IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Decoparts = (FilmTheater)decoparts;
        m_Param = (FilmTheater.RoutineParam)_param;
        m_EntryPoint = m_Param.entryPoint;
        m_SeatFrontPoint = m_Param.seatFrontPoint;
        m_SeatSitPoint = m_Param.seatSitPoint;
        m_SeatLookPoint = m_Param.seatLookPoint;
        m_Decoparts.RegisterCharacter(this);
        m_FilmTheaterSeat = m_Decoparts.GetMySeat(m_Param.index);
        // When the theater is not taking characters, the visit ends here with an angry animation
        // and no seat.
        if (!m_Decoparts.m_IsReceivableCharacter)
        {
            PlayAnimeAsync(CharaAnime.Angry, 2);
            yield break;
        }
        // Each phase's coroutine is handed to RunAsyncAndBlockedResume and followed by one yield
        // before the next phase is set; every motion step in this file uses the same pattern.
        m_NowState = TheaterState.GOTOSEAT;
        RunAsyncAndBlockedResume(_GotoSeat());
        yield return null;
        // WAITMOVIE is set only after the seat walk, then the routine idles one frame at a time
        // until OnMovieStart or OnMovieFinish changes the state.
        m_NowState = TheaterState.WAITMOVIE;
        while (m_NowState == TheaterState.WAITMOVIE)
            yield return null;
        // Polls the theater's screen scene every frame while the movie plays and reacts only when
        // it differs from the last scene seen.
        while (m_NowState == TheaterState.MOVIE)
        {
            if (m_NowScreenScene != m_Decoparts.GetScreenScene())
            {
                m_NowScreenScene = m_Decoparts.GetScreenScene();
                // Snaps the character back to the seat and clears effects before the new scene's
                // actions, so an offset or tilt left by the previous actions does not carry over.
                ResetSeatAction();
                // NONE only yields; every other scene starts the SeanAction cached on the theater
                // under that same scene.
                switch (m_Decoparts.GetScreenScene())
                {
                    case FilmTheater.ScreenScene.NONE:
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.SNOWWHITE:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.SNOWWHITE]));
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.CINDERELLA:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.CINDERELLA]));
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.TITANIC:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.TITANIC]));
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.HARRYPOTTER:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.HARRYPOTTER]));
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.MUMMY:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.MUMMY]));
                        yield return null;
                        break;
                    case FilmTheater.ScreenScene.ET:
                        RunAsyncAndBlockedResume(_SeanAction(m_Decoparts.m_CachedSeanAction[FilmTheater.ScreenScene.ET]));
                        yield return null;
                        break;
                }
            }
            yield return null;
        }
        // After the movie the seat pose is reset once more, then the ovation and the walk back to
        // the entry point follow in order, and the registration is removed last.
        ResetSeatAction();
        m_NowState = TheaterState.STANDINGOVATION;
        RunAsyncAndBlockedResume(_StandingOvation());
        yield return null;
        m_NowState = TheaterState.EXITFROMSEAT;
        RunAsyncAndBlockedResume(_ExitFromSeat());
        yield return null;
        m_Decoparts.UnregisterCharacter(this);
    }

    /// <summary>
    /// Walks straight to the seat front, turns to the look point, and sits while sliding to the sit
    /// point over the length of the Sitdown clip, then loops the seated clip and waits.
    /// </summary>
    private System.Collections.IEnumerator _GotoSeat()
    {
        SetLookDirection(m_SeatFrontPoint);
        GotoRunningLinerNoNormalize(m_SeatFrontPoint, false, 1f, false);
        yield return null;
        SetLookDirection(m_SeatLookPoint);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_SeatSitPoint, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        SetLookDirection(m_SeatLookPoint);
        animeManager.PlayLoop(CharaAnime.Sit2);
        // Random.Range with int arguments excludes its upper bound, so this wait is 1 or 2 whole
        // seconds.
        WaitForSecondWithRequestingAbort((float)UnityEngine.Random.Range(1, 3));
        yield return null;
    }

    /// <summary>
    /// Stands up and cheers within a budget of about five seconds. The budget counts the planned
    /// length of each step rather than measured time, except for the frames spent in the stagger
    /// loop and the one after standing.
    /// </summary>
    private System.Collections.IEnumerator _StandingOvation()
    {
        var maxTime = 5f;
        var nowTime = 0f;
        // Each pass has an even chance of waiting one more frame, giving no delay half the time
        // and one frame a quarter of the time, so seated characters do not all rise together.
        while (UnityEngine.Random.Range(0f, 1f) < 0.5f)
        { 
            yield return null;
            nowTime += Time.deltaTime;
        }
        SetLookDirection(m_SeatLookPoint);
        // Rises from the seat toward the seat front, timed by the Situp clip's length.
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_SeatFrontPoint, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
        nowTime +=  Time.deltaTime;
        // Each pass picks a cheer or an idle wait with equal odds. A cheer is charged twice the
        // GladMute2 length: with a 1.2 s clip, each cheer charges 2.4 s, so two cheers (4.8 s)
        // still leave room for another step and the total can pass five seconds.
        while (nowTime < maxTime)
        {
            var random = UnityEngine.Random.Range(0f, 1f);
            if (random < 0.5f)
            {
                this.CatVoice();
                nowTime += animeManager.GetAnimeLength(CharaAnime.GladMute2) * 2;
                PlayAnimeAsync(CharaAnime.GladMute2, 2);
                yield return null;
            }
            else
            {
                animeManager.PlayLoop(CharaAnime.Wait);
                // Float Random.Range includes both ends, so the idle lasts anywhere from 1 to 3
                // seconds.
                var length = UnityEngine.Random.Range(1f, 3f);
                nowTime += length;
                WaitForSecondWithRequestingAbort(length);
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Turns toward the entry point stored at the start of the visit and walks straight back to it.
    /// </summary>
    private System.Collections.IEnumerator _ExitFromSeat()
    {
        SetLookDirection(m_EntryPoint);
        GotoRunningLinerNoNormalize(m_EntryPoint, false, 1f, false);
        yield return null;
    }

    /// <summary>
    /// Puts the character on the sit point with no local rotation and clears effects on the theater
    /// and this seat; the seat's own transform stays where the last shake or roll left it.
    /// </summary>
    private void ResetSeatAction()
    {
        character.transform.localPosition = m_SeatSitPoint;
        character.transform.localRotation = Quaternion.Euler(Vector3.zero);
        m_Decoparts.ResetEffects();
        m_FilmTheaterSeat.ResetEffects();
    }

    /// <summary>
    /// Plays a scene's seat actions in list order, passing each action's time and power through.
    /// Motion actions run as their own coroutine with a yield after each. The ST_ actions only call
    /// a generator and do not yield, so a run of them fires in the same frame as the next motion
    /// starts.
    /// </summary>
    private System.Collections.IEnumerator _SeanAction(FilmTheater.SeanAction seanAction)
    {
        foreach (FilmTheater.SeatAction a in seanAction.seatActionList)
        {
            var action = a;
            switch (action.anime)
            {
                case FilmTheater.SeatActionType.WAIT:
                    RunAsyncAndBlockedResume(_Wait(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKE:
                    RunAsyncAndBlockedResume(_Shake(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKEWITHHAND:
                    RunAsyncAndBlockedResume(_ShakeWithHand(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKEBOUND:
                    RunAsyncAndBlockedResume(_ShakeBound(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKEFLUSH:
                    RunAsyncAndBlockedResume(_ShakeFlush(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKESTAR:
                    RunAsyncAndBlockedResume(_ShakeStar(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.SHAKEBOUNDSTAR:
                    RunAsyncAndBlockedResume(_ShakeBoundStar(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.ROLL:
                    RunAsyncAndBlockedResume(_Roll(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.ROLLHEART:
                    RunAsyncAndBlockedResume(_RollWithHeart(action.time, action.power));
                    yield return null;
                    break;
                case FilmTheater.SeatActionType.ST_WHITESMOKE:
                    m_Decoparts.GenerateWhiteSmoke();
                    break;
                case FilmTheater.SeatActionType.ST_PURPLESMOKE:
                    m_Decoparts.GeneratePurpleSmoke();
                    break;
                case FilmTheater.SeatActionType.ST_MANYFLUSH:
                    m_Decoparts.GenerateManyFlush();
                    break;
                case FilmTheater.SeatActionType.ST_FEWFLUSH:
                    m_Decoparts.GenerateFewFlush();
                    break;
                case FilmTheater.SeatActionType.ST_PINFLUSH:
                    m_Decoparts.GeneratePinFlush();
                    break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Moves the character and seat down by power, back to rest, up by power and back to rest, each
    /// over a quarter of time. For example, time 2 and power 0.1 give four 0.5 s slices with Y
    /// targets of -0.1, 0, +0.1 and 0.
    /// </summary>
    private System.Collections.IEnumerator _Shake(float time, float power)
    {
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toY = default(float);
            // Only slices 0 and 2 set a target; slices 1 and 3 keep the default of 0 and return to
            // rest.
            if (index == 0)
            {
                toY = -1f * power;
            }
            else if (index == 2)
            {
                toY = power;
            }
            // Each slice starts from wherever the previous one ended. The character's target is an
            // offset from m_SeatSitPoint, while the seat's target is an absolute local position
            // with X and Z at zero.
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, toY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, toY, 0f);
            // Vector3.Lerp clamps its fraction to 1, so the last frame, whose time may pass
            // endTime, lands exactly on the target. A time of zero skips every slice without
            // yielding a frame.
            while (nowTime < endTime)
            {
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Same motion as _Shake, with the seated shaking clip looped during it and the normal seated
    /// loop restored afterward.
    /// </summary>
    private System.Collections.IEnumerator _ShakeWithHand(float time, float power)
    {
        animeManager.PlayLoop(CharaAnime.SitShakeBack);
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toY = default(float);
            if (index == 0)
            {
                toY = -1f * power;
            }
            else if (index == 2)
            {
                toY = power;
            }
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, toY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, toY, 0f);
            while (nowTime < endTime)
            {
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
        animeManager.PlayLoop(CharaAnime.Sit2);
    }

    /// <summary>
    /// Bounces upward. The seat rises by power, returns, dips by power and returns, while the
    /// character rises higher and comes back down only in the last slice. One time in ten the
    /// character's height is multiplied by 4: with power 0.1 its targets are 0.1, 0.15, 0.15, 0
    /// normally and 0.4, 0.6, 0.6, 0 on a big bounce.
    /// </summary>
    private System.Collections.IEnumerator _ShakeBound(float time, float power)
    {
        var isBigBound = (UnityEngine.Random.Range(0f, 1f) < 0.1f);
        var randomValue = isBigBound ? 4f : 1f;
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            float cToY = 0f;
            float sToY = 0f;
            if (index == 0)
            {
                cToY = power * randomValue;
                sToY = power;
            }
            else if (index == 1)
            {
                // One and a half times the first rise; slice 2 holds this height while the seat
                // dips.
                cToY = power * randomValue + (power * randomValue) / 2f;
                sToY = 0f;
            }
            else if (index == 2)
            {
                cToY = power * randomValue + (power * randomValue) / 2f;
                sToY = -1f * power;
                // The voice plays at the start of slice 2, and only on a big bounce.
                if (isBigBound)
                {
                    CatVoice();
                }
            }
            else if (index == 3)
            {
                cToY = 0f;
                sToY = 0f;
            }
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, cToY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, sToY, 0f);
            while (nowTime < endTime)
            {
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Same bounce as _ShakeBound, with a star spawned from the seat on about 2 frames in 100 while
    /// moving.
    /// </summary>
    private System.Collections.IEnumerator _ShakeBoundStar(float time, float power)
    {
        var isBigBound = (UnityEngine.Random.Range(0f, 1f) < 0.1f);
        var randomValue = isBigBound ? 4f : 1f;
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            float cToY = 0f;
            float sToY = 0f;
            if (index == 0)
            {
                cToY = power * randomValue;
                sToY = power;
            }
            else if (index == 1)
            {
                cToY = power * randomValue + (power * randomValue) / 2f;
                sToY = 0f;
            }
            else if (index == 2)
            {
                cToY = power * randomValue + (power * randomValue) / 2f;
                sToY = -1f * power;
                if (isBigBound)
                {
                    CatVoice();
                }
            }
            else if (index == 3)
            {
                cToY = 0f;
                sToY = 0f;
            }
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, cToY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, sToY, 0f);
            while (nowTime < endTime)
            {
                // Int Random.Range(0, 100) yields 0 to 99, so only 0 and 1 pass: a 2 percent
                // chance on each frame.
                if (UnityEngine.Random.Range(0, 100) < 2)
                {
                    m_FilmTheaterSeat.GenerateStar();
                }
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Plain down-and-up shake that first clears the seat's existing flush, then spawns a new one
    /// on each frame with a 10 percent chance.
    /// </summary>
    private System.Collections.IEnumerator _ShakeFlush(float time, float power)
    {
        m_FilmTheaterSeat.DeleteFlush();
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toY = default(float);
            if (index == 0)
            {
                toY = -1f * power;
            }
            else if (index == 2)
            {
                toY = power;
            }
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, toY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, toY, 0f);
            while (nowTime < endTime)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.1f)
                {
                    m_FilmTheaterSeat.GenerateFlush();
                }
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Plain down-and-up shake with the same 2 percent per-frame star chance as _ShakeBoundStar.
    /// </summary>
    private System.Collections.IEnumerator _ShakeStar(float time, float power)
    {
        var index = 0;
        while (index < SHAKE_ACTION_TOTAL_COUNT)
        {
            var endTime = time / SHAKE_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toY = default(float);
            if (index == 0)
            {
                toY = -1f * power;
            }
            else if (index == 2)
            {
                toY = power;
            }
            var charaFromPosition = character.transform.localPosition;
            var charaToPosition = m_SeatSitPoint + new Vector3(0f, toY, 0f);
            var seatFromPosition = m_FilmTheaterSeat.transform.localPosition;
            var seatToPosition = new Vector3(0f, toY, 0f);
            while (nowTime < endTime)
            {
                if (UnityEngine.Random.Range(0, 100) < 2)
                {
                    m_FilmTheaterSeat.GenerateStar();
                }
                nowTime += UnityEngine.Time.deltaTime;
                character.transform.localPosition = Vector3.Lerp(charaFromPosition, charaToPosition, nowTime / endTime);
                m_FilmTheaterSeat.transform.localPosition = Vector3.Lerp(seatFromPosition, seatToPosition, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Tilts the character and seat together about Z to -power degrees, upright, +power degrees and
    /// upright, each over a quarter of time. Targets are absolute local rotations, so both end
    /// upright, and Quaternion.Lerp clamps its fraction like Vector3.Lerp.
    /// </summary>
    private System.Collections.IEnumerator _Roll(float time, float power)
    {
        var index = 0;

        while (index < ROLL_ACTION_TOTAL_COUNT)
        {
            var endTime = time / ROLL_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toZ = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            if (index == 0)
            {
                toZ = Quaternion.Euler(new Vector3(0f, 0f, -1f * power));
            }
            else if (index == 2)
            {
                toZ = Quaternion.Euler(new Vector3(0f, 0f, power));
            }
            var charaFromRotate = character.transform.localRotation;
            var charaToRotate = toZ;
            var seatFromRotate = m_FilmTheaterSeat.transform.localRotation;
            var seatToRotate = toZ;
            while (nowTime < endTime)
            {
                nowTime += Time.deltaTime;
                character.transform.localRotation = Quaternion.Lerp(charaFromRotate, charaToRotate, nowTime / endTime);
                m_FilmTheaterSeat.transform.localRotation = Quaternion.Lerp(seatFromRotate, seatToRotate, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Same roll as _Roll, with a heart spawned from the seat on about 2 frames in 100.
    /// </summary>
    private System.Collections.IEnumerator _RollWithHeart(float time, float power)
    {
        int index = 0;

        while (index < ROLL_ACTION_TOTAL_COUNT)
        {
            var endTime = time / ROLL_ACTION_TOTAL_COUNT;
            var nowTime = default(float);
            var toZ = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            if (index == 0)
            {
                toZ = Quaternion.Euler(new Vector3(0f, 0f, -1f * power));
            }
            else if (index == 2)
            {
                toZ = Quaternion.Euler(new Vector3(0f, 0f, power));
            }
            var charaFromRotate = character.transform.localRotation;
            var charaToRotate = toZ;
            var seatFromRotate = m_FilmTheaterSeat.transform.localRotation;
            var seatToRotate = toZ;
            while (nowTime < endTime)
            {
                if (UnityEngine.Random.Range(0, 100) < 2)
                {
                    m_FilmTheaterSeat.GenerateHeart();
                }
                nowTime += Time.deltaTime;
                character.transform.localRotation = Quaternion.Lerp(charaFromRotate, charaToRotate, nowTime / endTime);
                m_FilmTheaterSeat.transform.localRotation = Quaternion.Lerp(seatFromRotate, seatToRotate, nowTime / endTime);
                yield return null;
            }
            index++;
        }
    }

    /// <summary>
    /// Holds the current pose for time seconds by summing frame deltas; it yields at least one
    /// frame when time is positive and none when it is zero or less.
    /// </summary>
    private System.Collections.IEnumerator _Wait(float time, float power)
    {
        var endTime = time;
        var nowTime = default(float);
        while (nowTime < endTime)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Plays one of the first five SoundManager.SE values at random, since int Random.Range(0, 5)
    /// returns 0 to 4.
    /// </summary>
    private void CatVoice()
    {
        SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
        int se = UnityEngine.Random.Range(0, 5);
        instance.Play((SoundManager.SE)se, -1);
    }
}
