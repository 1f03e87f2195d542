/*
 * Drives one character through a ride on the ferris wheel part as a sequence of coroutine steps.
 * DecopartsRoutine waits for a place in line (_Accept), idles in the queue (_Wait) until GetOn
 * hands over a gondola and a callback, then jumps on, spends the ride in _OnGondola, and finally
 * jumps off along the part's return path. The shared fields gondola, seat and getOnCallback tie
 * these steps together, and OnFinished and _CancelGetOn release them. While riding, position is
 * recomputed every frame from _GetGondolaPosition plus the seat offset, so the character follows
 * the moving gondola.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterState_Decoparts_DeptFerris : CharacterState_DecopartsBase
{
    DeptFerris deptFerris;
    DeptFerris.RoutineParam routineParam;
    Vector3[] returnPath;

    /// <summary>
    /// Set by GetOn and cleared by _NotifyGetOnFinished; a non-null value is what ends the queue
    /// loop in _Wait.
    /// </summary>
    System.Action getOnCallback;
    DeptFerrisGondola gondola;
    DeptFerrisGondola.Seat seat;

    /// <summary>
    /// Captured in GetOn from the part's local position and added to the gondola's local position
    /// in _GetGondolaPosition.
    /// </summary>
    Vector3 DeptFerrisPosition = Vector3.zero;
    Transform gondolaTransform;

    public CharacterState_Decoparts_DeptFerris(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeptFerris)
    { }

    /// <summary>
    /// Tear-down for any exit path: a still-pending get-on is released first, then the seat is
    /// handed back if a gondola was ever assigned.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        IsGlad = false;
        playing = false;
        _CancelGetOn();
        if(gondola != null)
        {
            gondola.GetOff(this, seat);
        }
        RestoreShadow();
    }

    /// <summary>
    /// When the part is moved, the character is reset to an upright, shadowed pose and dropped near
    /// the entry point before the base handling runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        animeManager.SetActiveShadow(true);

        RestoreShadow();

        SetRotate(0.0f);

        if (routineParam != null)
            SetPosition(routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle);
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Polls the part once per frame until it accepts this character and reports a wait position,
    /// then walks there.
    /// </summary>
    IEnumerator _Accept()
    {
        animeManager.PlayLoop(CharaAnime.Wait);
        Vector3 waitPosition;
        while (!deptFerris.Accept(this, out waitPosition))
            yield return null;

        GotoWalkLinerNoNormalize(waitPosition);
        yield return null;
    }

    /// <summary>
    /// True only while the Glad action on the gondola plays with the character facing front;
    /// cleared by the animation's completion callback.
    /// </summary>
    public bool IsGlad { private set; get; }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (DeptFerris.RoutineParam)param_;
        deptFerris = (DeptFerris)decoparts;
        playing = true;



        //所定の場所に立つ
        RunAsyncAndBlockedResume(_Accept());
        yield return null;

        //ゴンドラが空くのを待つ
        RunAsyncAndBlockedResume(_Wait());
        yield return null;
        
        //中断キャンセル
        if( RequestingAbort() )
        {
            // Releases the pending callback or the part's registration before walking away, so the
            // part does not keep this character in its queue.
            _CancelGetOn();
            RunAsyncAndBlockedResume(_GotoWorkFromBeforeGetOn());
            yield return null;
        }


        //席を確保
        seat = gondola.AcquireSeat();
        SetLookDirection(_GetGondolaPosition());

        //ゴンドラに乗車
        PlayJumpMotionToDynamicObjectAsync(_GetGondolaPosition, seat.offset, 5.1f, 0.1f);
        yield return null;

        //ゴンドラ内移動を開始
        RunAsyncAndBlockedResume(_OnGondola());
        yield return null;

        //帰り道を取得
        returnPath = deptFerris.GetReturnPath();
        character.SetFront();
        character.SetLeftOrRight(!decoparts.IsTurned());

        // The landing point is the first return-path point shifted by the seat offset; the rest of
        // the path is run after the celebration.
        PlayJumpMotionAsync(returnPath[0] + seat.offset);
        yield return null;

        // Random.Range with ints excludes the upper bound, so the glad animation repeats 3 or 4
        // times.
        PlayAnimeAsync(CharaAnime.GladMute, Random.Range(3, 5));
        yield return null;
        GotoRunningOrWalkNoNormalizeIfAbort(returnPath.Skip(1).ToArray());
        yield return null;
        yield return null;
    }

    /// <summary>
    /// Weighted pick over the part's action list: each entry wins with probability ratio / sum of
    /// ratios.
    /// </summary>
    DeptFerris.ActionType _GetRandomActionOnGondola()
    {
        var actions = deptFerris.actions;
        int ratioSum = 0;
        foreach (var a in actions)
            ratioSum += a.ratio;

        // Example: ratios 2, 3, 5 give a sum of 10; a roll of 4 passes the first entry (4 >= 2,
        // leaving 2) and stops at the second (2 < 3).
        int random = Random.Range(0, ratioSum);
        foreach (var a in actions)
        {
            int r = a.ratio;
            if (random >= r)
                random -= r;
            else
                return a.type;
        }
        // Reached when the list is empty or all ratios are zero (Random.Range(0, 0) returns 0,
        // which passes every zero ratio).
        return DeptFerris.ActionType.Glad;
    }

    /// <summary>
    /// Set once a stop request arrives while riding and not seated.
    /// </summary>
    public bool Abort { private set; get; }

    /// <summary>
    /// Ride loop, run each frame until the gondola allows getting off. Flags playAnime, moving and
    /// sit keep the actions exclusive; escape switches the loop into leaving early at the next
    /// available exit.
    /// </summary>
    IEnumerator _OnGondola()
    {
        // Boarding is confirmed to the gondola and the waiting callback is fired once, so the next
        // queued rider can be handled.
        gondola.GetOn(this);
        _NotifyGetOnFinished();


        // 20% of riders play an extra animation that tracks the gondola right after boarding.
        if (Random.Range(0, 100) < 20)
        {
            PlayAnimeAndMoveAsync(CharaAnime.FarmCare, _GetGondolaPosition, seat.offset);
            yield return null;
        }



        bool playAnime = false;
        bool moving = false;

        animeManager.PlayLoop(CharaAnime.Wait);
        Vector3 toMove = Vector3.zero;
        Vector3 fromMove = Vector3.zero;
        float moveTimeCount = 0.0f;
        float moveTime = 0.0f;
        bool escape = false;
        bool playEscapeAnime = false;

        bool sit = false;
        float sitTime = 0.0f;

        // The first action timer starts at a random point within one interval, so riders do not
        // act on the same frame.
        float actionTimer = Random.Range(0.0f, deptFerris.actionIntervalOnGondola);
        DeptFerris.ActionType beforeAction = DeptFerris.ActionType.Turn;
        // Each pass updates the action timer, possibly starts one action, then positions the
        // character from the gondola position for the current sit, idle or walking state.
        while (!gondola.EnabledGetOff())
        {
            float dt = Time.deltaTime;

            if (!playAnime)
                actionTimer += dt;

            if (!sit)
            {
                if(RequestingAbort())
                {
                    Abort = true;
                    //下船指示が来たら怒ったり泣いたりして帰る
                    if (!escape)
                    {

                        escape = true;
                        playEscapeAnime = true;
                        playAnime = true;
                        // 70% react angrily, otherwise heartbroken; either callback clears both
                        // flags so the exit branch below can run.
                        if(Random.Range(0, 100) < 70)
                        {
                            animeManager.Play(CharaAnime.Angry, () =>
                            {
                                if (playAnime)
                                {
                                    animeManager.PlayLoop(CharaAnime.Wait);
                                    playAnime = false;
                                    playEscapeAnime = false;
                                }
                            });
                        }
                        else
                        {
                            animeManager.Play(CharaAnime.Heartbroken, 5, () =>
                            {
                                if (playAnime)
                                {
                                    animeManager.PlayLoop(CharaAnime.Wait);
                                    playAnime = false;
                                    playEscapeAnime = false;
                                }
                            });
                        }
                    }
                }
            }
            if(escape)
            {
                if (playEscapeAnime)
                {
                    //待つ
                }
                else
                {
                    // The part may have no exit available for this gondola yet; a null result
                    // keeps the rider waiting in place until a later frame.
                    var info = deptFerris.GetExitPoints(gondola);
                    if(info != null)
                    {
                        gondola.GetOff(this, seat);
                        var exitPoints = info.exitPoints;
                        // A random exit point is taken from the part's local list and converted
                        // with the part's transform.
                        Vector3 landingPoint = deptFerris.TransformPoint(exitPoints[Random.Range(0, exitPoints.Length)]);

                        // The left/right choice from the exit info is mirrored when the part is
                        // turned.
                        character.SetLeftOrRight(deptFerris.IsTurned() ^ info.left);
                        character.SetFrontOrBack(info.front);
                        PlayJumpMotionAsync(landingPoint);
                        yield return null;

                        SetLookDirection(decoparts.GetCenter());

                        WaitAsync(0.8f, true);
                        yield return null;

                        if (Random.Range(0, 100) < 70)
                        {
                            PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                            yield return null;
                        }

                        QuitCurrentState();
                        yield return null;
                    }
                }
            }
            else if (!sit && !moving && !playAnime && actionTimer > deptFerris.actionIntervalOnGondola)
            {
                // Subtracting instead of resetting keeps the leftover time, so the average spacing
                // stays at one interval.
                actionTimer -= deptFerris.actionIntervalOnGondola;

                DeptFerris.ActionType actionType;
                // Rerolls so Sit never follows Sit; beforeAction starts as Turn, so the first
                // action may be Sit.
                do
                {
                    actionType = _GetRandomActionOnGondola();
                }
                while (actionType == DeptFerris.ActionType.Sit && beforeAction == DeptFerris.ActionType.Sit);

                beforeAction = actionType;

                switch (actionType)
                {
                    case DeptFerris.ActionType.Glad:
                        // Glad only counts as glad when the character faces front.
                        IsGlad = Character.IsFront(this.character.Direction);
                        playAnime = true;
                        animeManager.Play(CharaAnime.GladMute, 3, () =>
                        {
                            IsGlad = false;
                            // The escape check keeps a later escape animation from being replaced
                            // by the idle loop when this glad animation ends.
                            if (playAnime && !playEscapeAnime)
                            {
                                animeManager.PlayLoop(CharaAnime.Wait);
                                playAnime = false;
                            }
                        });
                        break;
                    case DeptFerris.ActionType.Move:
                        {
                            var nextSeat = gondola.AcquireSeat();
                            // When no other seat is free the rider stays put and this action does
                            // nothing.
                            if(nextSeat != null)
                            {
                                gondola.ReleaseSeat(seat);
                                fromMove = seat.offset;
                                seat = nextSeat;
                                toMove = seat.offset;
                                // Walk time is distance over walk speed; example: offsets 0.6
                                // apart at speed 2 give 0.3 seconds.
                                moveTime = (toMove - fromMove).magnitude / character.WalkSpeed;
                                moveTimeCount = 0.0f;
                                character.SetDirectionByVector(toMove - fromMove);
                                animeManager.PlayLoop(CharaAnime.Walk);
                                moving = true;
                            }
                        }
                        break;
                    case DeptFerris.ActionType.Turn:
                        // Only 75% of Turn actions change facing, each of front/back and
                        // left/right chosen at random.
                        if(Random.Range(0, 100) < 75) //25%で立ちっぱなし
                        {
                            character.SetFrontOrBack(Random.Range(0, 2) == 0);
                            character.SetLeftOrRight(Random.Range(0, 2) == 0);
                        }
                        break;
                    case DeptFerris.ActionType.Sit:
                        // Sitting uses the facing stored on the seat, then moves to the seat
                        // offset plus the part's sit-down offset.
                        character.SetLeftOrRight(seat.left);
                        character.SetFrontOrBack(seat.front);
                        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, _GetGondolaPosition, deptFerris.sitdownOffset + seat.offset);
                        yield return null;
                        // The sit duration is drawn once here and counted down in the sit branch
                        // below.
                        sitTime = Random.Range(deptFerris.minSitTime, deptFerris.maxSitTime);
                        sit = true;
                        break;
                    default:
                        break;
                }
            }


            if (sit)
            {
                sitTime -= dt;
                SetPosition(_GetGondolaPosition() + seat.offset + deptFerris.sitdownOffset);
                // A stop request also ends sitting early, so the rider stands up before the escape
                // handling can start.
                if(sitTime <= 0.0f || RequestingAbort())
                {
                    PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
                    yield return null;
                    sitTime = 0.0f;
                    sit = false;
                }
            }
            else if(!moving)
            {
                SetPosition(_GetGondolaPosition() + seat.offset);
            }
            else
            {
                moveTimeCount += dt;
                // Clamp01 holds the interpolation at the target once the walk time has passed; at
                // t = 1 the walk ends.
                float t = Mathf.Clamp01(moveTimeCount / moveTime);
                SetPosition(_GetGondolaPosition() + Vector3.Lerp(fromMove, toMove, t) );
                if(t >= 1.0f)
                {
                    animeManager.PlayLoop(CharaAnime.Wait);
                    moving = false;
                }
            }
            yield return null;
        }

        // After the ride ends, a seated rider stands up first, then the seat is returned to the
        // gondola.
        playAnime = false;
        if(sit)
        {
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
            yield return null;
            sit = false;
        }
        gondola.GetOff(this, seat);
    }

    /// <summary>
    /// Called with the assigned gondola and a callback; the gondola transform and the part's
    /// position are cached for _GetGondolaPosition.
    /// </summary>
    public void GetOn(DeptFerrisGondola gondola, System.Action callback)
    {
        getOnCallback = callback;
        this.gondola = gondola;
        DeptFerrisPosition = deptFerris.transform.localPosition;
        gondolaTransform = gondola.transform;


    }

    /// <summary>
    /// With a callback pending, firing it releases the waiting side; otherwise the part is asked to
    /// drop this character from its queue.
    /// </summary>
    void _CancelGetOn()
    {
        if (getOnCallback != null)
            _NotifyGetOnFinished();
        else if(deptFerris != null)
            deptFerris.CancelGetOn(this);
    }

    void _NotifyGetOnFinished()
    {
        // The field is cleared before invoking, so the callback runs at most once even if this is
        // reached again from inside it.
        var callback = getOnCallback;
        getOnCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Queue idle loop until GetOn supplies a callback or a stop is requested. Reactions are chosen
    /// per frame: sadness when the line shrinks, joy when the part reports a glad rider, and on
    /// each interval either facing another waiter or drumming.
    /// </summary>
    IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait);
        float actionTimer = 0.0f;
        float actionInterval = deptFerris.waitActionInterval;

        // Starts at 0, so the first frame never counts as the line getting shorter.
        int beforeOtherCharas = 0;
        bool playAnime = false;
        while (getOnCallback == null && !RequestingAbort())
        {
            var other = deptFerris.GetOtherWaitChara(this);

            //待機中のキャラが減ったら
            if(other.Length < beforeOtherCharas && !playAnime)
            {
                playAnime = true;
                animeManager.Play(CharaAnime.Heartbroken, 3, () =>
                {
                    if (playAnime)
                    {
                        animeManager.PlayLoop(CharaAnime.Wait);
                        playAnime = false;
                    }
                });
            }

            beforeOtherCharas = other.Length;

            // Faces back and away according to the part's turn state before the glad animation.
            if(!playAnime && deptFerris.ExistGladChara)
            {
                character.SetBack();
                character.SetLeftOrRight(decoparts.IsTurned());
                playAnime = true;
                animeManager.Play(CharaAnime.GladMute2, 3, () =>
                {
                    if (playAnime)
                    {
                        animeManager.PlayLoop(CharaAnime.Wait);
                        playAnime = false;
                    }
                });
            }

            if(actionTimer > actionInterval && !playAnime)
            {
                int random = Random.Range(0, 100);
                // 70% of interval actions turn toward a random other waiter, or face back when
                // nobody else waits.
                if(random < 70) //キャラと向き合う
                {
                    if (other.Length > 0)
                        SetLookDirection(other[Random.Range(0, other.Length)].GetPosition());
                    else
                    {
                        character.SetBack();
                        character.SetLeftOrRight(decoparts.IsTurned());
                    }
                }
                else //太鼓を叩く
                {
                    playAnime = true;
                    character.SetLeftOrRight(Random.Range(0, 2) == 0);
                    animeManager.Play(CharaAnime.DrumNoTool, 3, () =>
                    {
                        if (playAnime)
                        {
                            animeManager.PlayLoop(CharaAnime.Wait);
                            playAnime = false;
                        }
                    });
                }

                actionTimer -= actionInterval;
            }
            actionTimer += Time.deltaTime;
            yield return null;
        }
        playAnime = false;
    }

    /// <summary>
    /// Walks home after a cancelled get-on: 60% leave heartbroken point by point at walk speed, the
    /// rest may first show anger (80%) and then run the path, and both end the state.
    /// </summary>
    IEnumerator _GotoWorkFromBeforeGetOn()
    {
        var path = deptFerris.GetReturnPath();
        character.SetFront();
        if(Random.Range(0, 100) < 60)
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;

            animeManager.PlayLoop(CharaAnime.HeartbrokenWalk);
            foreach (var p in path)
            {
                SetLookDirection(p);
                MoveLinearAsync(p, character.WalkSpeed);
                yield return null;
            }
        }
        else
        {
            if(Random.Range(0, 100) < 80)
            {
                PlayAnimeAsync(CharaAnime.Angry);
                yield return null;
            }

            GotoRunningLinerNoNormalize(path, false);
            yield return null;
        }
        QuitCurrentState();
        yield return null;
    }

    /// <summary>
    /// Returns zero before GetOn has assigned a gondola; afterwards it is the cached part position
    /// plus the gondola's current local position.
    /// </summary>
    Vector3 _GetGondolaPosition()
    {
        if (gondola == null)
            return Vector3.zero;
        return DeptFerrisPosition + gondolaTransform.localPosition;
    }
}
