/*
 * Drives a character through a house decopart that has two doors. The character runs to an entry
 * point and waits for the house's door animation to settle. It walks in through one door and sits
 * while the house plays a tap animation and then a random number of stay animations. It leaves
 * through the opposite door, then may play a random reaction. All waypoints are offsets from the
 * house's local position, taken from the routine parameter, while leg durations and stay counts
 * come from the house itself. RequestLockAnimation(true) is set before each door opens and
 * released after that door closes, and moving the house puts the character back at its start
 * position and resets the doors.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Walks a character into the house through one door, sits for a random number of cycles, and
/// leaves by the other door.
/// </summary>
public class CharacterState_Decoparts_FruitsDecoHouse15 : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_FruitsDecoHouse15(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FruitsDecoHouse15)
    {}

    #region - User Data -

    /// <summary>
    /// Set when DecopartsRoutine starts, and stays null if the state finishes before then, which
    /// OnFinished checks.
    /// </summary>
    private FruitsDecoHouse15.RoutineParam routineParam;
    /// <summary>
    /// Character position captured at the start of DecopartsRoutine; OnDecopartsMoving puts the
    /// character back here.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    #endregion

    #region - Controll States -

    #region - Core Methods -

    /// <summary>
    /// 終了時。使用フラグを渡して家の処理を終える。
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        // Both must be present, since routineParam is only assigned once DecopartsRoutine has run.
        if (decoparts != null && routineParam != null)
        {
            var deco = (FruitsDecoHouse15)decoparts;
            deco.Finish(routineParam.useFlag);
        }
    }
    /// <summary>
    /// デコパーツが移動された時。
    /// 位置を初期化し、ドアを元に戻す。
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);

        if (decoparts != null)
        {
            // Scale and rotation are set back to identity along with the door reset, leaving the
            // house in its neutral pose.
            decoparts.transform.localScale    = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            var deco = (FruitsDecoHouse15)decoparts;
            deco.ResetDoor();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    #endregion - Core Methods -
    #region - Otherroutines -

    /// <summary>
    /// 家に入り、座って待機し、別の出入口から出ていく処理。
    /// </summary>
    /// <param name="param_"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //移動データの取得。
        routineParam = (FruitsDecoHouse15.RoutineParam)param_;
        // The cast throws if decoparts is not a FruitsDecoHouse15.
        FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;
        //初期化。
        defaultPosition = GetPosition();

        //この家の近辺データの取得。
        Vector3 entryPosition     = decoparts.transform.localPosition + routineParam.entryPoint;
        // Each waypoint is the house's local position plus an offset, computed once here; for
        // example a house at (2,0,0) with thresholdPoint (0.5,0,0) gives (2.5,0,0).
        Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
        Vector3 stayPosition      = decoparts.transform.localPosition + routineParam.stayPoint;
        Vector3 middleOne         = decoparts.transform.localPosition + routineParam.middlePointOne;
        Vector3 middleTwo         = decoparts.transform.localPosition + routineParam.middlePointTwo;
        Vector3 exitPoint         = decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 thresholdReversePosition = decoparts.transform.localPosition + routineParam.thresholdReversePoint;

        //移動開始位置へ。
        GotoRunningLiner(entryPosition);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        //視点をドア正面に変更。
        SetLookDirection(thresholdPosition);
        // The character faces the door for half a second before the house animation is locked.
        yield return new WaitForSeconds(0.5f);

        //開閉アニメーションを止める。
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating()) yield return null;
        // Looks at the door again after waiting, under the lock, for any running house animation
        // to end.
        SetLookDirection(thresholdPosition);
        // Index 1 enters through door 1; index 0 or above 1 uses door 0. The exit door below is
        // always the opposite one.
        int startIndex = routineParam.index == 0 || 1 < routineParam.index ? 0 : 1;
        //ドアを開ける処理。
        decoHouse.OpenDoor(startIndex);

        //入口までの移動。
        animeManager.Play(CharaAnime.Run, null, false);
        // Position is lerped by elapsed time, so the step may overshoot 1 on the last frame;
        // Vector3.Lerp clamps it to the end point.
        for (float now = 0, limit = decoHouse.m_ThresholdPointReachTime; now < limit; )
        {
            now += Time.deltaTime;
            Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
            SetPosition(position);
            yield return null;
        }
        yield return null;

        //待機ポイントまで移動する処理。
        animeManager.Play(CharaAnime.Run, null, false);
        // Second leg, from the threshold to the seat, timed by the house's m_StayPointReachTime.
        for (float now = 0, limit = decoHouse.m_StayPointReachTime; now < limit; )
        {
            now += Time.deltaTime;
            Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
            // Fixed z slightly in front of the house so the character draws inside it while
            // walking to the seat.
            position.z = decoparts.transform.localPosition.z + 0.09f;
            SetPosition(position);
            yield return null;
        }
        yield return null;

        //ドアを閉める処理。
        decoHouse.CloseDoor(startIndex);
        // The house animation lock is released only after the entry door has closed.
        decoHouse.RequestLockAnimation(false);

        // playing stays true from sitting down until the character stands for the exit.
        playing = true;
        animeManager.Play(CharaAnime.Sit, null, false);
        //座った位置の補正。
        Vector3 sitDownPosition = character.transform.localPosition; sitDownPosition += Vector3.forward * 0.1f;
        // Seated offset is 0.1 forward and 0.7 down from where the walk ended; standing later
        // moves back 0.1 in z only.
        sitDownPosition.y += -0.7f;
        SetPosition(sitDownPosition);

        // The first seated cycle plays the house's tap animation instead of the regular one.
        RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime));
        yield return null;

        // Random.Range with ints excludes the maximum, so the stay count runs from min to max
        // minus one; an abort stops further cycles.
        for (int stayCount = Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
        {
            // For example min 2 and max 5 gives 2, 3 or 4 cycles, each playing the house animation
            // and then a short random pause.
            RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime));
            yield return null;
        }

        //退出できるまで待つ。
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) yield return null;

        //立ち上がった位置の補正。
        Vector3 sitUpPosition = character.transform.localPosition; sitUpPosition += Vector3.back * 0.1f;
        // Reached only once the house is idle and CanExitRoom is true; standing moves 0.1 back,
        // undoing the forward part of the seat offset.
        SetPosition(sitUpPosition);

        playing = false;
        // The character then jumps to middleOne and middleTwo on consecutive frames, with no
        // interpolation between them.
        animeManager.PlayLoop(CharaAnime.Run, false);

        //中間ポイントを経由。
        SetPosition(middleOne);yield return null;
        SetPosition(middleTwo);yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        //出口側のドアを開ける。
        int index = (routineParam.index != 0 && routineParam.index <= 1) ? 0 : 1;
        decoHouse.OpenDoor(index);
        animeManager.PlayLoop(CharaAnime.Run, false);
        SetLookDirection(thresholdReversePosition);

        // The leg from middleTwo to the exit-side threshold reuses m_StayPointReachTime and the
        // same fixed inside depth as the walk to the seat.
        for (float now = 0, limit = decoHouse.m_StayPointReachTime; now < limit; )
        {
            now += Time.deltaTime;
            Vector3 position = Vector3.Lerp(middleTwo, thresholdReversePosition, now / limit);
            position.z = decoparts.transform.localPosition.z + 0.09f;
            SetPosition(position);
            yield return null;
        }
        yield return null;

        //正規化。
        SetNormalizePosition();

        animeManager.PlayLoop(CharaAnime.Run, false);
        //出口までの移動。
        SetLookDirection(exitPoint);
        // The final leg to the exit point reuses m_ThresholdPointReachTime, mirroring the entry
        // leg.
        for (float now = 0, limit = decoHouse.m_ThresholdPointReachTime; now < limit; )
        {
            now += Time.deltaTime;
            Vector3 position = Vector3.Lerp(thresholdReversePosition, exitPoint, now / limit);
            SetPosition(position);
            yield return null;
        }
        yield return null;

        decoHouse.CloseDoor(index);
        // The lock is released only after the exit door closes.
        decoHouse.RequestLockAnimation(false);

        // Integer Random.Range(0, 4) yields 0 to 3; 3 matches no case, so about one run in four
        // ends with no reaction.
        switch (Random.Range(0, 4))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad, false); yield return null; break;
            case 1: PlayAnimeAsync(CharaAnime.FarmCare, false); yield return null; break;
            case 2: PlayAnimeAsync(CharaAnime.Tumble, false); yield return null; PlayAnimeAsync(CharaAnime.Surprise, false); yield return null; break;
        }

        // Calls GotoRunningLiner at the exit point, as the routine did at the start with the entry
        // point.
        GotoRunningLiner(exitPoint);
        yield return null;
    }
    /// <summary>
    /// 座った直後の処理。
    /// </summary>
    /// <param name="animTime"></param>
    /// <returns></returns>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        // Plays the house's tap animation and waits animTime seconds by summing Time.deltaTime
        // each frame.
        FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;

        decoHouse.PlayTapAnimation();
        for (float now = 0, limit = animTime; now < limit; )
        {
            now += Time.deltaTime;
            yield return null;
        }

        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;
    }
    /// <summary>
    /// 座った状態での待機処理。
    /// </summary>
    /// <param name="animTime"></param>
    /// <returns></returns>
    protected IEnumerator _StayAnimation(float animTime)
    {
        FruitsDecoHouse15 decoHouse = (FruitsDecoHouse15)decoparts;

        // Starts the house's regular animation, then waits animTime seconds of frame time.
        decoHouse.PlayAnimation();
        for (float now = 0, limit = animTime; now < limit; )
        {
            now += Time.deltaTime;
            yield return null;
        }

        //間を置くための待機時間。
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
    }
    /// <summary>
    /// 入室時・退室時のキャラの向きを設定する。
    /// </summary>
    /// <param name="IsEnteringRoom"></param>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // Entering uses SetBack and leaving uses SetFront, and the side flips between them: with
        // objManager.HasTurned true, entry sets left and exit sets right; false reverses both.
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned) character.SetLeft();
            else                      character.SetRight();
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned) character.SetRight();
            else                      character.SetLeft();
        }
    }

    #endregion - Otherroutines -

    #endregion - Controll States -
}
