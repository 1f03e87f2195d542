/*
 * Drives a character through the device switch course as a coroutine state: DecopartsRoutine reads
 * the RoutineParam and runs InRoutine for the IN action or GuestRoutine for the two guest actions.
 * InRoutine walks the path points in order and converts most of them from the device's local space
 * with TransformPoint. For the car, elevator, propeller and ending stages it hands control to the
 * device and polls the device's completion properties between steps. The device is the shared
 * state: InRoutine sets StartFlag and FinishFlag, and guests wait on StartFlag, then leave once
 * FinishFlag is set or ElevatorFailed is not -1. A failed car roll or elevator ends the run
 * through FailedRoutine, and OnFinished releases the device with Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デバイス スイッチで遊んでいるキャラクター
/// </summary>
public class CharacterState_Decoparts_DeviceSwitch : CharacterState_DecopartsBase
{
    public enum INDEX : int
    {
        STAIR_STAND = 0,
        STAIR_CENTER,
        STAIR_TOP,
        STAIR_YELLOW1,
        STAIR_YELLOW2,
        STAIR_YELLOW3,
        SLIDE_RED1,
        SLIDE_RED2,
        SLIDE_ORANGE0,
        SLIDE_ORANGE1,
        SLIDE_ORANGE2,
        SLIDE_ORANGE3,
        SLIDE_BLUE1,
        SLIDE_BLUE2,
        SLIDE_BLUE3,
        TRAMPOLiNE1,
        TRAMPOLiNE2,
        CAR,
        SLIDER_STAND,
        ELEVATOR1,
        ELEVATOR2,
        ELEVATOR3,
        SLIDE_PINK1,
        SLIDE_PINK2,
        GOAL,
        FLOOR,
        END,
        NUM
    };

    /// <summary>
    /// Device component fetched from decoparts at routine start. Its flags, completion properties
    /// and animation calls coordinate this character with the device and with the other characters
    /// using it.
    /// </summary>
    private DeviceSwitch nyankoStatue = null;
    /// <summary>
    /// Set by DecopartsRoutine and null until then, so OnFinished can tell whether a routine ever
    /// started before calling Finish.
    /// </summary>
    private DeviceSwitch.RoutineParam routineParam = null;
    private DeviceSwitch.RouteParam routeParam = null;

    private DeviceSwitch.ActionType actionType = DeviceSwitch.ActionType.NUM;

    public CharacterState_Decoparts_DeviceSwitch(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeviceSwitch)
    {
    }

    /// <summary>
    /// Restores the shadow that TrampolineRoutine hides. It then releases the device with the flag
    /// and index from the routine parameter, but only after DecopartsRoutine has stored one.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null && this.routineParam != null)
        {
            var device = decoparts as DeviceSwitch;
            device.Finish(routineParam.useFlag, this.character, this.routineParam.index);
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            // Resets the device's scale and rotation to identity before the base moving routine
            // runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The cast throws if param_ is not a DeviceSwitch.RoutineParam.
        this.routineParam = (DeviceSwitch.RoutineParam)param_;
        this.nyankoStatue = decoparts.GetComponent<DeviceSwitch>();

        // Action types other than IN, GUEST1 and GUEST2 end the routine at once without moving the
        // character.
        switch (this.routineParam.actionType)
        {
            case DeviceSwitch.ActionType.IN:
                RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed));
                yield return null;
                break;
            case DeviceSwitch.ActionType.GUEST1:
            case DeviceSwitch.ActionType.GUEST2:
                RunAsyncAndBlockedResume(this.GuestRoutine(this.routineParam, resumed));
                yield return null;
                break;
            default:
                break;
        }
        yield break;
    }

    /// <summary>
    /// Straight slide from the current position to end. now is the distance covered and grows by
    /// speed units per second, while speed itself rises by one per second up to a cap of three.
    /// Example with starting speed 1 and length 4: the covered distance is t + t²/2, which reaches
    /// 4 at about two seconds. A zero length skips the loop entirely, so there is no division by
    /// zero and the position is left unchanged.
    /// </summary>
    private IEnumerator SlideRoutine(CharaAnime anime, Vector3 end, float speed = 1.0f)
    {
        var pos = GetPosition();
        var now = 0.0f;
        var length = Vector3.Distance(pos, end);
        PlayLoop(anime);

        while (now < length)
        {
            now = Mathf.Min(now + Time.deltaTime * speed, length);
            speed = Mathf.Min(speed + Time.deltaTime, 3.0f);
            var p = Vector3.Lerp(pos, end, now / length);
            SetPosition(p);
            yield return null;
        }
    }

    /// <summary>
    /// Same timing as the straight slide, but it samples a curve through center. Progress is
    /// measured against the straight distance to end, not the curve's length, so a strongly bent
    /// curve is covered at a higher real speed.
    /// </summary>
    private IEnumerator SlideRoutine(CharaAnime anime, Vector3 center, Vector3 end, float speed = 1.0f)
    {
        var pos = GetPosition();
        var now = 0.0f;
        var length = Vector3.Distance(pos, end);
        var bezier = new Bezier2(pos, center, end);
        PlayLoop(anime);

        while (now < length)
        {
            now = Mathf.Min(now + Time.deltaTime * speed, length);
            speed = Mathf.Min(speed + Time.deltaTime, 3.0f);
            var p = bezier.GetPointAtTime(now / length);
            SetPosition(p);
            yield return null;
        }
    }

    /// <summary>
    /// Cubic variant with two control points. The optional speed sets the starting rate: a start of
    /// 0.5, as in InRoutine's third slide, reaches the cap of 3 after 2.5 seconds.
    /// </summary>
    private IEnumerator SlideRoutine(CharaAnime anime, Vector3 pos1, Vector3 pos2, Vector3 end, float speed = 1.0f)
    {
        var pos = GetPosition();
        var now = 0.0f;
        var length = Vector3.Distance(pos, end);
        var bezier = new Bezier3(pos, pos1, pos2, end);
        PlayLoop(anime);

        while (now < length)
        {
            now = Mathf.Min(now + Time.deltaTime * speed, length);
            speed = Mathf.Min(speed + Time.deltaTime, 3.0f);
            var p = bezier.GetPointAtTime(now / length);
            SetPosition(p);
            yield return null;
        }
    }

    /// <summary>
    /// Three one-second hops: from the current world position onto trampoline1, then to trampoline2
    /// over a raised arc, then to end. Time is eased with easeInOutSine before each curve is
    /// sampled. The three points arrive in the device's local space. The first hop converts
    /// trampoline1 with TransformPoint before building its curve, while the later hops build their
    /// curves in local space and convert each sampled point.
    /// </summary>
    private IEnumerator TrampolineRoutine(Vector3 trampoline1, Vector3 trampoline2, Vector3 end)
    {
        var jump_time = 1.0f;
        var height = 1f;
        var base_height = 0.0f;

        float now = 0.0f;
        float easedTime = 0.0f;
        float landing = 0.8f;
        Vector3 pos = Vector3.zero;
        bool firstBouncePlayed = false;
        bool secondBouncePlayed = false;

        PlayAnimeAsync(CharaAnime.Jump1, false);
        yield return null;
        // The shadow stays hidden for the whole flight and comes back only after the last landing.
        HideShadow();

        pos = GetPosition();

        now = 0.0f;
        animeManager.Play(CharaAnime.Jump2);
        var bezier = new Bezier2(pos, Vector3.Lerp(pos, TransformPoint(trampoline1), 0.5f), TransformPoint(trampoline1));
        while (now < jump_time)
        {
            now = Mathf.Min(now + Time.deltaTime, jump_time);
            easedTime = Tween.easeInOutSine(0.0f, jump_time, now / jump_time);
            pos = bezier.GetPointAtTime(easedTime / jump_time);
            SetPosition(pos);
            // The last 20% of each hop (now >= 0.8) counts as landing: the bounce sound plays once
            // per trampoline, guarded by firstBouncePlayed or secondBouncePlayed, while the device animation and Jump3 are
            // requested every frame of that span.
            if (now >= jump_time * landing)
            {
                if (!firstBouncePlayed)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
                }
                firstBouncePlayed = true;
                nyankoStatue.PlayTrampoline2Anim();
                animeManager.Play(CharaAnime.Jump3);
            }
            // The final frame of a hop does not yield, so the next hop starts in the same frame
            // without a pause at the landing point.
            if (now < jump_time)
            {
                yield return null;
            }
        }

        now = 0.0f;
        animeManager.Play(CharaAnime.Jump2);
        // The control point is the midpoint lifted by height (one unit), which makes the arc
        // between the two trampolines.
        bezier = new Bezier2(trampoline1, Vector3.Lerp(trampoline1, trampoline2, 0.5f) + Vector3.up * height, trampoline2);
        while (now < jump_time)
        {
            now = Mathf.Min(now + Time.deltaTime, jump_time);
            easedTime = Tween.easeInOutSine(0.0f, jump_time, now / jump_time);
            pos = bezier.GetPointAtTime(easedTime / jump_time);
            SetPosition(TransformPoint(pos));
            if (now >= jump_time * landing)
            {
                if (!secondBouncePlayed)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
                }
                secondBouncePlayed = true;
                nyankoStatue.PlayTrampoline1Anim();
                animeManager.Play(CharaAnime.Jump3);
            }
            if (now < jump_time)
            {
                yield return null;
            }
        }


        // Facing is chosen before the last hop. As with every facing in this class, IsTurned swaps
        // it for its mirrored counterpart.
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        now = 0.0f;
        animeManager.Play(CharaAnime.Jump2);
        // base_height is zero, so the control point lies on the line between trampoline2 and end
        // and this hop has no extra lift.
        bezier = new Bezier2(trampoline2, Vector3.Lerp(trampoline2, end, 0.5f) + Vector3.up * base_height, end);
        while (now < jump_time)
        {
            now = Mathf.Min(now + Time.deltaTime, jump_time);
            easedTime = Tween.easeInOutSine(0.0f, jump_time, now / jump_time);
            pos = bezier.GetPointAtTime(easedTime / jump_time);
            SetPosition(TransformPoint(pos));
            // The final landing plays only Jump3, with no bounce sound and no device animation.
            if (now >= jump_time * landing)
            {
                animeManager.Play(CharaAnime.Jump3);
            }
            if (now < jump_time)
            {
                yield return null;
            }
        }

        RestoreShadow();

        yield return null;

        PlayLoop(CharaAnime.Wait);

        yield return null;
    }

    /// <summary>
    /// Course for the IN action. path is read by index up to 26, so it must hold at least 27
    /// points. Most points pass through TransformPoint, but path[15] to path[17] go unconverted to
    /// TrampolineRoutine and StartCarCoroutine. Every facing below comes in a mirrored pair chosen
    /// by IsTurned, for example BackRight normally and Back when turned.
    /// </summary>
    private IEnumerator InRoutine(DeviceSwitch.RoutineParam param, bool resumed)
    {
        // First runs to the coordinate one step along x from objManager.m_Coord, then straight to
        // the entry point.
        GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), true, null);
        yield return null;
        GotoRunningLiner(param.entryPoint);
        yield return null;
        this.nyankoStatue.StopBGM1();
        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[1]), 5.0f);
        yield return null;
        // Setting StartFlag releases guests waiting in GuestRoutine, which then climb after the
        // player.
        nyankoStatue.StartFlag = true;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        this.nyankoStatue.PlayBGM1();
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        nyankoStatue.LockFlag = true;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;

        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideBack, TransformPoint(param.param.path[4]), TransformPoint(param.param.path[5]), TransformPoint(param.param.path[6])));
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideFront, TransformPoint(param.param.path[7]), TransformPoint(param.param.path[8])));
        yield return null;
        // Snaps to path[9] between the two slides instead of moving there.
        SetPosition(TransformPoint(param.param.path[9]));
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideBack, TransformPoint(param.param.path[10]), TransformPoint(param.param.path[11]), TransformPoint(param.param.path[12]), 0.5f));
        yield return null;
        SetPosition(TransformPoint(param.param.path[13]));
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideFront, TransformPoint(param.param.path[14])));
        yield return null;
        RunAsyncAndBlockedResume(TrampolineRoutine(param.param.path[15], param.param.path[16], param.param.path[17]));
        yield return null;

        // Random.Range with int arguments excludes 100, so values 0 to 99 give 81 chances in 100
        // of taking the car and 19 of failing.
        if (UnityEngine.Random.Range(0,100) <= 80)
        {
            nyankoStatue.StartCarCoroutine(character, param.param.path[17]);
            yield return null;
        }
        else
        {

            // Setting ElevatorFailed to 0 also signals failure to the guests, whose loop stops on
            // any value other than -1. This branch ends the routine after FailedRoutine, without
            // running the rest of the course.
            nyankoStatue.ElevatorFailed = 0;
            nyankoStatue.StartFailedCoroutine(0);
            RunAsyncAndBlockedResume(FailedRoutine(0));
            yield return null;
            yield break;
        }

        // The device runs the car stage; this state only polls CarComplete once per frame.
        while (!nyankoStatue.CarComplete)
        {
            yield return null;
        }

        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[18]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;

        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideBack, TransformPoint(param.param.path[19])));
        yield return null;
        SetPosition(TransformPoint(param.param.path[20]));
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;

        // Polls the elevator each frame. When the device reports a failure through ElevatorFailed,
        // the routine takes the index 1 failure path and ends.
        while (!nyankoStatue.ElevatorComplete)
        {
            if (nyankoStatue.ElevatorFailed != -1)
            {
                nyankoStatue.StartFailedCoroutine(1);
                RunAsyncAndBlockedResume(FailedRoutine(1));
                yield return null;
                yield break;
            }
            yield return null;
        }

        SetPosition(TransformPoint(param.param.path[22]));
        RunAsyncAndBlockedResume(SlideRoutine(CharaAnime.SlideFront, TransformPoint(param.param.path[23]), 2.0f));
        yield return null;
        // The device runs the propeller stage; its end is marked by PropellerChara going back to
        // null.
        this.nyankoStatue.StartPropellerCoroutine(this.character, Vector3.zero);

        while (this.nyankoStatue.PropellerChara != null)
        {
            yield return null;
        }

        PlayLoop(CharaAnime.Wait);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[24]), DEFAULT_JUMP_SPEED, 1.0f);
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        PlayLoop(CharaAnime.StarCake_Low_Back_02);
        nyankoStatue.PlayGoalAnim("DEVICESWITCH_Goal_Up");
        nyankoStatue.PlayRopeAnim("DEVICESWITCH_Rope_Up");
        yield return null;

        // Waits for the goal animation started just above to finish before the run is marked
        // finished.
        while (nyankoStatue.CheckGoalAnim("DEVICESWITCH_Goal_Up"))
        {
            yield return null;
        }

        // FinishFlag is what stops the guests' cheering loop and sends them away.
        nyankoStatue.FinishFlag = true;
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BoatResultRich, -1);
        PlayLoop(CharaAnime.Wait);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;
        PlayAnimeAsync(CharaAnime.Glad, 3, false);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;

        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[25]), DEFAULT_JUMP_SPEED, 1.0f);
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[26]), true, 1.0f, false);
        yield return null;
        // Once the last point is reached, the music stops and the device takes over the ending.
        this.nyankoStatue.StopBGM1();
        this.nyankoStatue.StartEndCoroutine();
    }

    /// <summary>
    /// Timed failure reaction: 5 seconds still, then the wrong-answer sound and Angry with the
    /// music stopped, 1 second, a looping Heartbroken, and 2 more seconds. That is about 8 seconds
    /// plus the Angry animation. Index 0, the car roll, jumps out to failedPositions[0]; index 1,
    /// the elevator, jumps to failedPositions[1] with height 1; any other index jumps nowhere. The
    /// device's end coroutine starts in every case.
    /// </summary>
    private IEnumerator FailedRoutine(int index)
    {
        float time = 5.0f;
        while (time > 0.0f)
        {
            time = Mathf.Max(time - Time.deltaTime, 0.0f);
            yield return null;
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.QuizUncorrect, -1);
        PlayAnimeAsync(CharaAnime.Angry, false);
        yield return null;
        nyankoStatue.StopBGM1();
        time = 1.0f;
        while (time > 0.0f)
        {
            time = Mathf.Max(time - Time.deltaTime, 0.0f);
            yield return null;
        }
        PlayLoop(CharaAnime.Heartbroken);
        yield return null;
        time = 2.0f;
        while (time > 0.0f)
        {
            time = Mathf.Max(time - Time.deltaTime, 0.0f);
            yield return null;
        }
        if (index == 0)
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;

            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.failedPositions[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        if(index == 1)
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            GotoJumpLinerNoNormalize(TransformPoint(nyankoStatue.failedPositions[1]), DEFAULT_JUMP_SPEED, 1.0f);
            yield return null;
        }
        nyankoStatue.StartEndCoroutine();
        yield return null;
    }

    /// <summary>
    /// Course for GUEST1 and GUEST2: walk in, face the device and wait until the player sets
    /// StartFlag, climb, jump to path[4], then cheer until the run ends. path needs at least five
    /// points. Leaving retraces path[3] and then path[1].
    /// </summary>
    private IEnumerator GuestRoutine(DeviceSwitch.RoutineParam param, bool resumed)
    {
        GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), true, null);
        yield return null;
        GotoRunningLiner(param.entryPoint);
        yield return null;
        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;
        PlayLoop(CharaAnime.Wait);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;

        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        while (!nyankoStatue.StartFlag)
        {
            yield return null;
        }

        this.GotoWalkLiner(TransformPoint(param.param.path[1]));
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[2]), 3.0f);
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;

        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[4]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayLoop(CharaAnime.Wait);

        // Cheers with Glad after a random wait of 1 to 2 seconds, drawing a new wait each time.
        var time = Random.Range(1.0f, 2.0f);
        while (true)
        {
            // The exit condition matches what InRoutine sets: ElevatorFailed other than -1 on
            // either failure branch, or FinishFlag at the goal.
            if (nyankoStatue.ElevatorFailed != -1 || nyankoStatue.FinishFlag)
            {
                break;
            }
            time = Mathf.Max(time - Time.deltaTime, 0.0f);
            if (time <= 0.0f)
            {
                time = Random.Range(1.0f, 2.0f);
                PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
                PlayLoop(CharaAnime.Wait);

            }
            yield return null;
        }

        // On failure, waits of 3 and 2 seconds surround a looping Heartbroken. A guest whose index
        // is 1 waits 2 seconds more before jumping back.
        if (nyankoStatue.ElevatorFailed != -1)
        {
            WaitForSecondWithRequestingAbort(3.0f);
            yield return null;
            PlayLoop(CharaAnime.Heartbroken);
            yield return null;
            WaitForSecondWithRequestingAbort(2.0f);
            yield return null;
            if (param.index == 1)
            {
                WaitForSecondWithRequestingAbort(2.0f);
                yield return null;
            }
        }

        // On success, plays Glad with argument 3. A guest with index 1 again takes an extra
        // two-second wait.
        if (nyankoStatue.FinishFlag)
        {
            PlayAnimeAsync(CharaAnime.Glad, 3, false);
            yield return null;

            if (param.index == 1)
            {
                WaitForSecondWithRequestingAbort(2.0f);
                yield return null;
            }
        }

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        GotoJumpLinerNoNormalize(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        yield break;
    }
}
