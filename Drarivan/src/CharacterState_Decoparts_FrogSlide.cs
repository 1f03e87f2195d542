/*
 * Moves a character along a frog-slide decoration's chains of route segments as a coroutine-driven
 * state. DecopartsRoutine reads the decoration and its RoutineParam and runs the starting route
 * list through _GoRoutes. It then loops: it waits for the decoration's semaphore, picks one of
 * three route lists by weighted lottery, and runs it. _GoRoutes plays one motion per segment,
 * using beforeMoveType to add transitions between sliding, tumbling and walking, and reports back
 * through the exit, goReversePath and reverseSuccess fields. OnFinished and OnDecopartsMoving
 * release the decoration's semaphore or index and restore rotation and shadow.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FrogSlide : CharacterState_DecopartsBase
{
    /// <summary>
    /// Assigned in DecopartsRoutine. Its index scales slide.baseOffset in every target position,
    /// and OnFinished uses it to release that index.
    /// </summary>
    FrogSlide.RoutineParam routineParam;
    FrogSlide slide;
    /// <summary>
    /// Move type of the last completed segment. As a field it carries over between _GoRoutes calls,
    /// so a new route list starts its transitions from the previous list's final move.
    /// </summary>
    FrogSlide.MoveType beforeMoveType;

    /// <summary>
    /// Set when a segment flagged end passes its endParsent roll. After the loop it decides between
    /// the GotoDecoparts hand-off and staying for the closing animation.
    /// </summary>
    public bool exit = false;
    /// <summary>
    /// Set when a reversePoint segment passes its reverseParsent roll. DecopartsRoutine clears it
    /// before running a reverse list.
    /// </summary>
    public bool goReversePath = false;
    /// <summary>
    /// Copied from each completed segment, so after a route list it holds the last finished
    /// segment's reverseSuccess flag.
    /// </summary>
    public bool reverseSuccess = false;

    /// <summary>
    /// The param and resume arguments are not used here; the routine parameter arrives later
    /// through DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_FrogSlide (
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume) :
        base (chara, anime, CharacterState.Decoparts_FrogSlide)
    {}

    public override void OnFinished ()
    {
        base.OnFinished();
        SetRotate(0);

        if (decoparts != null)
        {
            // routineParam stays null if the state ends before DecopartsRoutine ran; in that case
            // no index is released and only Finish is called.
            if (routineParam != null)
            {
                ((FrogSlide)decoparts).SetNotUsingIndex(routineParam.index);
            }
            ((FrogSlide)decoparts).Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // When the decoration starts moving, the semaphore and index bookkeeping are reset and the
        // character is set upright with its shadow shown before the base behaviour runs.
        if (decoparts != null)
        {
            ((FrogSlide)decoparts).TrySetSemaphore(false);
            ((FrogSlide)decoparts).SetResetIsUsingIndex();
        }
        RestoreShadow();
        SetRotate(0);
        animeManager.SetActiveShadow(true);
        return base.OnDecopartsMoving();
    }

    IEnumerator _GoRoutes(FrogSlide.Route[] routes, bool reverse = false)
    {
        FrogSlide.MoveType slideConvertTo = FrogSlide.MoveType.Slide;
        // The integer Random.Range excludes its upper bound and returns 0 to 5, so one roll per
        // call turns every Slide segment into Slide 3 times in 6, Tumble 2 in 6 and Running 1 in
        // 6.
        switch (Random.Range(0, 6))
        {
            case 0: case 1: case 2: slideConvertTo = FrogSlide.MoveType.Slide;  break;
            case 3: case 4:         slideConvertTo = FrogSlide.MoveType.Tumble; break;
            case 5:                 slideConvertTo = FrogSlide.MoveType.Running;   break;
        }

        int routeIndex = 0;
        while (routeIndex < routes.Length)
        {
            FrogSlide.Route route = routes[routeIndex];
            Vector3 fromPosition = GetPosition();
            // For example, with index 2 the target is the route point plus two baseOffsets plus
            // baseOffset2.
            Vector3 toPosition = route.p + slide.baseOffset * routineParam.index + slide.baseOffset2;
            // Mirrors the body rotation when the decoration is turned.
            float charaRotate = (!decoparts.IsTurned()) ? route.charaRotate : -route.charaRotate;

            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;

            Character.DIRECTION beforeDirection = character.Direction;
            // Faces left when the target lies to the left, and reverseLR inverts that: from x 5 to
            // x 3 gives true, and with reverseLR set it becomes false.
            character.SetLeftOrRight ((fromPosition.x > toPosition.x) ^ route.reverseLR);
            character.SetFrontOrBack(route.front);
            Character.DIRECTION currentDirection = character.Direction;

            FrogSlide.MoveType moveType = route.moveType;
            // The converted type is what gets stored in beforeMoveType, so later transitions
            // compare against the motion actually played.
            if (moveType == FrogSlide.MoveType.Slide) moveType = slideConvertTo;

            switch (moveType)
            {
                case FrogSlide.MoveType.Jump:
                    PlayJumpMotionAsync(toPosition, slide.jumpSpeed);
                    yield return null;
                    break;
                case FrogSlide.MoveType.LawJump:
                    PlayLawJumpMotionAsync(toPosition, 0, slide.jumpSpeed);
                    yield return null;
                    break;
                case FrogSlide.MoveType.Tumble:
                {
                    if (beforeMoveType != FrogSlide.MoveType.Tumble)
                    {
                        // Tumble1 plays only when entering a tumble from another move type.
                        // Reverse runs skip the turn-adjusted offset, and frame 2 is then held
                        // while the character rolls to the target.
                        Vector3 offset = (reverse)? Vector3.zero : slide.RevisionTurn(slide.tumbleOffset);
                        PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition+offset, charaRotate, slide.tumbleTime);
                        yield return null;
                        animeManager.SetFrame(CharaAnime.Tumble1, 2);
                    }
                    MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
                    yield return null;
                    break;
                }
                case FrogSlide.MoveType.Slide:
                {
                    if (beforeMoveType != FrogSlide.MoveType.Slide)
                    {
                        // The previous facing is restored while sitting down, so the sit-down
                        // plays toward where the character came from. The shadow stays hidden for
                        // the whole slide.
                        character.Direction = beforeDirection;
                        animeManager.SetActiveShadow(false);
                        PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition+slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
                        yield return null;
                        character.Direction = currentDirection;
                    }
                    // Duration is the x/y distance divided by slideSpeed, ignoring z; for example,
                    // a distance of 4 at speed 2 takes 2.
                    PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition+slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
                    yield return null;
                    break;
                }
                case FrogSlide.MoveType.WaitMove:
                {
                    // Leaving a slide shows the first Situp frame, and leaving a tumble plays
                    // Tumble2 in place; both turn the shadow back on.
                    if (beforeMoveType == FrogSlide.MoveType.Slide || beforeMoveType == FrogSlide.MoveType.Tumble)
                    {
                        character.Direction = beforeDirection;
                        switch (beforeMoveType)
                        {
                            case FrogSlide.MoveType.Slide:
                                animeManager.SetFrame(CharaAnime.Situp, 1);
                                yield return null;
                                break;
                            case FrogSlide.MoveType.Tumble:
                                PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1);
                                yield return null;
                                break;
                        }
                        character.Direction = currentDirection;
                        animeManager.SetActiveShadow(true);
                    }
                    // WaitMove glides in the Wait loop, timed by slideSpeed and offset by
                    // sitdownOffset like a slide.
                    PlayLoopAnimeAndMoveAsync(CharaAnime.Wait, toPosition+slide.RevisionTurn(slide.sitdownOffset), ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
                    yield return null;
                    break;
                }
                default:
                {
                    // Jump and LawJump are handled above, so this branch walks at WalkSpeed, or
                    // for Running moves at RunningSpeed scaled by the segment's runningSpeed.
                    if (moveType == FrogSlide.MoveType.Running)
                    {
                        moveSpeed = character.RunningSpeed * route.runningSpeed;
                        animeType = CharaAnime.Run;
                    }
                    if (beforeMoveType == FrogSlide.MoveType.Slide || beforeMoveType == FrogSlide.MoveType.Tumble)
                    {
                        character.Direction = beforeDirection;
                        switch (beforeMoveType)
                        {
                            case FrogSlide.MoveType.Slide:
                                animeManager.SetFrame(CharaAnime.Situp, 1);
                                yield return null;
                                break;
                            case FrogSlide.MoveType.Tumble:
                                PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate, -1);
                                yield return null;
                                break;
                        }
                        character.Direction = currentDirection;
                        animeManager.SetActiveShadow(true);
                    }
                    PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                    yield return null;
                    break;
                }
            }

            // The yield break skips the shadow restore at the end and leaves beforeMoveType and
            // reverseSuccess unchanged for this segment.
            if (route.reversePoint && Random.Range(0, 100) < slide.reverseParsent)
            {
                goReversePath = true;
                yield break;
            }
            // The break, unlike the reverse case, still reaches the shadow restore below.
            if (route.end && Random.Range(0, 100) < slide.endParsent)
            {
                exit = true;
                break;
            }

            beforeMoveType = moveType;
            reverseSuccess = route.reverseSuccess;

            ++routeIndex;
        };

        animeManager.SetActiveShadow(true);
    }

    protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
    {
        slide = (FrogSlide)decoparts;
        routineParam = (FrogSlide.RoutineParam)param_;
        // routineParam.routes runs once as the entry path before the repeating loop.
        RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes));
        yield return null;

        while (true)
        {
            animeManager.PlayLoop(CharaAnime.Wait, false);
            // Retries every frame, playing the Wait loop, until the semaphore is acquired.
            while (!slide.TrySetSemaphore(true))
                yield return null;

            // Weights such as 30, 20 and 50 give a total of 100, and a lotValue of 45 lands in
            // whichever list's range covers 45. Hashtable enumerates keys in no set order, but
            // each list's chance is still its weight over the total. If no range matches, the
            // slide list is used.
            Hashtable param = new Hashtable();
            param.Add(routineParam.jumpPath1, slide.jumpPath1Parsent);
            param.Add(routineParam.jumpPath2, slide.jumpPath2Parsent);
            param.Add(routineParam.slide,     slide.slideParsent);

            float allPercentage = 0.0f;
            foreach (float value in param.Values)
                allPercentage += value;

            float lotValue = Random.Range(0, allPercentage);
            float baseValue = 0.0f;
            FrogSlide.Route[] route = routineParam.slide;
            foreach(FrogSlide.Route[] key in param.Keys)
            {
                if (lotValue < baseValue+((float)param[key]))
                {
                    route = key;
                    break;
                }
                baseValue += (float)param[key];
            }

            RunAsyncAndBlockedResume(_GoRoutes(route));
            // The facing at the end of the route is restored later if a reverse run succeeds.
            Character.DIRECTION directionOnTop = character.Direction;
            yield return null;

            // On abort the semaphore is released so that another user can take the decoration.
            if (RequestingAbort())
            {
                slide.TrySetSemaphore(false);
                yield return null;
                yield break;
            }

            if (goReversePath)
            {
                goReversePath = false;
                FrogSlide.Route[][] reverseRoutes = new FrogSlide.Route[][]{ routineParam.reverse, routineParam.reverse2 };
                // Picks reverse or reverse2 with equal chance and runs it in reverse mode.
                RunAsyncAndBlockedResume(_GoRoutes(reverseRoutes[Random.Range(0, reverseRoutes.Length)], true));
                yield return null;

                // A successful reverse plays FarmCare, releases the semaphore and loops to another
                // lottery. Any other outcome leaves the loop.
                if (reverseSuccess)
                {
                    reverseSuccess = false;
                    character.Direction = directionOnTop;
                    PlayAnimeAsync(CharaAnime.FarmCare, false);
                    yield return null;
                    slide.TrySetSemaphore(false);
                    continue;
                }
            }
            break;
        }

        // Without a rolled end, the character hands off to the GotoDecoparts state.
        if (!exit)
        {
            character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
            yield return null;
            Exit();
            yield return null;
        }
        // Either Glad (with argument 3) or FarmCare, chosen 50/50, and then the semaphore is
        // released.
        switch (Random.Range(0, 2))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad, 3, false);      yield return null;break;
            case 1: PlayAnimeAsync(CharaAnime.FarmCare, false);     yield return null;break;
        }
    slide.TrySetSemaphore(false);
        yield return null;
    }


    void PlayLawJumpMotionAsync (
        Vector3 toPosition,
        float jumpHeight,
        float moveSpeed = 7.2f)
    {
        Vector3 fromPosition = GetPosition();

        // The control point is the midpoint raised to the higher end plus jumpHeight. _GoRoutes
        // passes 0, so from y 1 to y 3 it puts the control point at y 3.
        Vector3 middlePosition = (fromPosition+toPosition)*0.5f;
        middlePosition.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;

        RunAsyncAndBlockedResume( _PlayJumpMotion(fromPosition, middlePosition, toPosition, moveSpeed));
    }

    IEnumerator _PlayJumpMotion (
        Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
    {
        // Travels a quadratic Bezier at constant nominal speed: length 3.6 at speed 7.2 gives 0.5
        // seconds. The shadow follows a straight line along the ground.
        Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);

        PlayAnimeAsync(CharaAnime.Jump1, false);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Jump2, false);

        float time = path.GetLength() / moveSpeed;
        float invTime = 1.0f / time;
        float t = 0;
        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        bool shadowActived = shadowTransform.gameObject.activeSelf;
        var beginShadowActived = shadowActived;

        var beginShadow = character.transform.position+DEFAULT_SHADOW_LOCALPOSITION;
        var endShadow = beginShadow + (toPosition-fromPosition);
        float disShadowTime = 0.2f;
        while (t < time)
        {
            // Over the first 20% of the jump the shadow fades out, over the last 20% it fades back
            // in, and it is hidden in between; for example, progress 0.1 and 0.9 both give alpha
            // 0.5.
            float p01 = Mathf.Clamp01(t * invTime);
            bool active = false;
            if (p01 < disShadowTime)
            {
                active = true;
                sprite.color = new Color(1, 1, 1, 1.0f - p01/disShadowTime);
            }
            else if (p01 > 1 - disShadowTime)
            {
                active = true;
                sprite.color = new Color(1, 1, 1, (p01 - (1 - disShadowTime)) / disShadowTime);
            }
            else {
                active = false;
            }
            // The shadow is toggled only if it was active when the jump began, so a hidden shadow
            // stays hidden.
            if (beginShadowActived && shadowActived != active)
            {
                shadowActived = active;
                shadowTransform.gameObject.SetActive(active);
            }
            shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, p01);
            SetPosition( path.GetPointAtTime(p01) );
            var target = GetPosition();
            // Depth is pinned each frame to the target's z minus offsetZ rather than following the
            // curve.
            target.z = toPosition.z - routineParam.offsetZ;
            SetPosition(target);

            t += Time.deltaTime;
            yield return null;
        }
        // Restores full shadow alpha and the default shadow position, and snaps to the exact
        // target, since the last frame may stop short of progress 1.
        sprite.color = new Color(1, 1, 1, 1);
        shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
        SetPosition(toPosition);

        PlayAnimeAsync(CharaAnime.Jump3, false);
        yield return null;
    }
}
