/*
 * Moves a character through a window-equipped house decoration. DecopartsRoutine casts the
 * decoparts and the parameter, records the entry point and starts the window, entering or ride
 * coroutine by action type. The window and entering coroutines first run a path of door-approach
 * points, then lock the house and open the door. They run the threshold points to the stay point,
 * close the door, and later leave along the same thresholds and the reversed approach path. The
 * window coroutine chooses between a lie-prone window sequence and a standing look based on
 * isLieProne. OnDecopartsMoving and OnFinished act on the house only after DecopartsRoutine has
 * filled the fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//===========================================================
// <T>状態[窓つきの家と子犬]</T>
//===========================================================
public class CharacterState_Decoparts_HouseWithWindow2 : CharacterState_DecopartsBase
{
    /// <summary>
    /// Holds Vector3.zero until DecopartsRoutine copies the parameter's entryPoint;
    /// OnDecopartsMoving snaps the character here, so before the routine runs it goes to the
    /// origin.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;
    private HouseWithWindow2 m_Decoparts;
    private HouseWithWindow2.RoutineParam m_Param;

    //-------------------------------------------------------
    public CharacterState_Decoparts_HouseWithWindow2(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, global::CharacterState.Decoparts_HouseWithWindow2)
    {
    }

    //-------------------------------------------------------
    override public void OnFinished()
    {
        // Base cleanup runs first, then the shadow hidden by the ride mode is restored; the house
        // is finished with the mask flag only when both fields are set.
        base.OnFinished();

        RestoreShadow();

        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    //-------------------------------------------------------
    override protected IEnumerator OnDecopartsMoving()
    {
        // The character is reset to the entry point, and the house's scale, rotation, door and
        // window are reset, before the base moving routine starts.
        RestoreShadow();

        SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            m_Decoparts
                .transform
                .localScale = Vector3.one;

            m_Decoparts.
                transform.localRotation = Quaternion.Euler(Vector3.zero);

            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return 0;
    }

    //-------------------------------------------------------
    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // decoparts must be a HouseWithWindow2 and param_ a HouseWithWindow2.RoutineParam; a wrong
        // type throws InvalidCastException, and a null param_ throws at the entryPoint read.
        m_Decoparts = (HouseWithWindow2)decoparts;
        m_Param = (HouseWithWindow2.RoutineParam)param_;

        m_EntryPos = m_Param.entryPoint;

        // Any other action type starts no coroutine and the routine ends.
        switch (m_Param.actionType)
        {
            case HouseWithWindow2.ActionType.WINDOW:
                RunAsyncAndBlockedResume(_WindowMode());
                yield return 0;

                break;

            case HouseWithWindow2.ActionType.ENTERING:
                RunAsyncAndBlockedResume(_StayMode());
                yield return 0;

                break;

            case HouseWithWindow2.ActionType.RIDE:
                RunAsyncAndBlockedResume(_RideMode());
                yield return 0;

                break;
        }
    }

    //-------------------------------------------------------
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // True picks the back layer and faces left when objManager.HasTurned, right otherwise;
        // false picks the front layer with the sides swapped.
        if (IsEnteringRoom)
        {
            // 家の中のレイヤー設定
            character.SetBack();

            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            // 家の外のレイヤー設定
            character.SetFront();

            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

    //-------------------------------------------------------
    // 窓から顔出し
    private IEnumerator _WindowMode()
    {
        var param = m_Param.enteringAndWindowParams;
        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPosition = param.thresholdPoints;
        Vector3 stayPosition = param.stayPoint;

        // 戸の入り口まで走る
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
        yield return 0;

        // The layer switches to the inside setting only after the approach path has been run.
        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        // 待ち
        yield return new WaitForSeconds(0.5f);

        // 戸の入り口が見えたら走って近づいてくる
        m_Decoparts.RequestLockAnimation(true);

        while (m_Decoparts.IsAnimating()) yield return 0;

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // The threshold points are run in list order here, and in the same order again on the way
        // out.
        GotoRunningLinerNoNormalize(thresholdPosition.ToArray());
        yield return 0;

        // 家に到着
        GotoRunningLinerNoNormalize(stayPosition);
        yield return 0;

        // 戸を閉める
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation(false);

        // playing stays true until the exit starts, the same span in which light and smog are on.
        playing = true;

        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        // 座る
        animeManager.Play(CharaAnime.Sit);

        // Sitting nudges the character 0.1 along +z, e.g. a local position of (1, 0, 2) becomes
        // (1, 0, 2.1).
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);

        // レイヤー設定
        UpdateCharacterDivision(false);

        // isLieProne picks either a lie-prone slide through windowFromPoint, windowThresholdPoint
        // and windowToPoint, each move passing 0.2, or a standing look that jumps straight to
        // windowToPoint; both end at stayPoint after a 2-second wait.
        if (param.isLieProne)
        {
            PlayLoop(CharaAnime.LieProne);
            yield return 0;

            // つまらなそうにゆっくりプレイ
            yield return new WaitForSeconds(2.0f);

            // 窓の位置へ移動、顔出しへ
            SetPosition(param.windowFromPoint);
            yield return 0;

            // 窓を開ける
            m_Decoparts.OpenWindow();
            yield return 0;

            PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
            yield return 0;
            PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);
            yield return 0;

            // 本当に見たいものを見つけた
            PlayLoop(CharaAnime.Lay);
            yield return 0;

            // 見入る
            WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
            yield return 0;

            // また寝転がる
            PlayLoop(CharaAnime.LieProne);
            yield return 0;

            PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);
            yield return 0;
            PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);
            yield return 0;

            // 窓を閉める
            m_Decoparts.CloseWindow();
            yield return 0;

            // 彼の定位置に戻る
            SetPosition(param.stayPoint);
            yield return 0;

            // プレイ再開
            yield return new WaitForSeconds(2.0f);

            yield return 0;
        }
        else
        {
            // 見たいものを見つけた
            SetLookDirection(param.windowToPoint);
            PlayLoop(CharaAnime.Wait);
            yield return 0;

            // プレイ
            yield return new WaitForSeconds(2.0f);

            // 窓の位置へ移動
            SetPosition(param.windowToPoint);
            yield return 0;

            // 窓を開ける
            m_Decoparts.OpenWindow();
            yield return 0;

            // 見入る
            WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));
            yield return 0;

            // 窓を閉める
            m_Decoparts.CloseWindow();
            yield return 0;

            // 彼の定位置に戻る
            SetPosition(param.stayPoint);
            yield return 0;

            // プレイ再開
            yield return new WaitForSeconds(2.0f);

            yield return 0;
        }

        // もうプレイに飽きた
        m_Decoparts.RequestLockAnimation(true);

        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return 0;

        playing = false;

        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // 戸を開ける
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(thresholdPosition.ToArray());
        yield return 0;

        // 戸の入り口から外まで歩く
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
        yield return 0;

        // 先に進む
        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return 0;

        // Normalization is applied only after the final run to the entry point; every run in or
        // out of the house uses the NoNormalize variants.
        SetNormalizePosition();

        // 戸を閉める
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation(false);

        // Integer Random.Range(0, 4) yields 0 to 3; 0, 1 and 2 each play a closing animation,
        // while 3 matches no case and nothing plays.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad); yield return 0; break;
            case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return 0; break;
            // ダメージをくらって後ろにへし、ビビッて立ち上がる
            case 2:
            PlayAnimeAsync(CharaAnime.Tumble); yield return 0;
            PlayAnimeAsync(CharaAnime.Surprise); yield return 0;
            break;
        }
        yield return 0;
    }

    //-------------------------------------------------------
    // 滞在する
    private IEnumerator _StayMode()
    {
        // The approach, entry and exit match the window mode; the time inside is one random wait
        // between minStaySec and maxStaySec.
        var param = m_Param.enteringParams;
        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPositions = param.thresholdPoints;
        Vector3 stayPosition = param.stayPoint;

        // 戸の入り口まで走る
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
        yield return 0;

        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        // 待ち
        yield return new WaitForSeconds(0.5f);

        // 戸の入り口が見えたら走って近づいてくる
        m_Decoparts.RequestLockAnimation(true);

        while (m_Decoparts.IsAnimating()) yield return 0;

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // ドアの入り口
        GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
        yield return 0;

        // 部屋の中に入る
        GotoRunningLinerNoNormalize(stayPosition);
        yield return 0;

        // 戸を閉める
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation(false);

        playing = true;

        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        // 座る
        animeManager.Play(CharaAnime.Sit);

        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);

        // レイヤー設定
        UpdateCharacterDivision(false);

        // プレイ
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minStaySec, param.maxStaySec));
        yield return 0;

        // もう十分この部屋に滞在した. 次の部屋へ
        m_Decoparts.RequestLockAnimation(true);

        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return 0;

        playing = false;

        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // 戸を開ける
        m_Decoparts.OpenDoor();

        // ドアの入り口
        GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
        yield return 0;

        // 戸の入り口から外まで歩く
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
        yield return 0;

        // 先に進む
        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return 0;

        SetNormalizePosition();

        // 戸を閉める
        m_Decoparts.CloseDoor();

        m_Decoparts.RequestLockAnimation(false);

        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad); yield return 0; break;
            case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return 0; break;
            // ダメージをくらって後ろにへし、ビビッて立ち上がる
            case 2:
            PlayAnimeAsync(CharaAnime.Tumble); yield return 0;
            PlayAnimeAsync(CharaAnime.Surprise); yield return 0;
            break;
        }
    }

    //-------------------------------------------------------
    // 窓の上に乗っている 乗り換え経路と同じ
    private IEnumerator _RideMode()
    {
        var param = m_Param.ridingParams;
        Vector3 entryPosition = m_Param.entryPoint;
        // At least one landing point is required, because the return trip indexes
        // landingPositions.Length - 1, which throws on an empty array.
        Vector3[] landingPositions = param.landingPoints;
        Vector3 sleepPosition = param.sleepPoint;

        // 影を消す
        HideShadow();

        // 着地準備
        foreach (var landingPosition in landingPositions)
        {
            var basePosition = GetPosition();

            // Each hop runs from the current position to the next landing point, with the middle
            // control point at their midpoint offset by twice Character.JumpVector.
            var bezier = new Bezier2(
                basePosition,
                (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2.0f,
                landingPosition
                );

            // Right is set only when moving toward larger x and Back only toward larger y;
            // otherwise the bit is 0.
            character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : 0) | ((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : 0);

            PlayAnimeAsync(CharaAnime.Jump1);
            yield return 0;

            // 飛距離に合わせてアニメーション再生
            character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : 0) | ((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : 0);

            animeManager.Play(CharaAnime.Jump2);

            // The curve is sampled by elapsed time over the Jump2 length. For example, a 0.5 s
            // clip at 0.2 s frames samples 0, 0.4 and 0.8, so the end point is set explicitly
            // after the loop.
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;

            while (t < limit)
            {
                SetPosition(bezier.GetPointAtTime(t / limit));
                t += Time.deltaTime;

                yield return 0;
            }

            SetPosition(bezier.GetPointAtTime(1.0f));

            animeManager.PlayLoop(CharaAnime.HalfSitting);

            yield return 0;
            yield return new WaitForSeconds(0.2f);
        }

        SetLookDirection(sleepPosition);
        GotoWalkLinerNoNormalize(sleepPosition);
        yield return 0;

        animeManager.PlayLoop(CharaAnime.Crouch);

        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minSleepSec, param.maxSleepSec));

        yield return 0;

        // Walking back to the last landing point makes the return jump start from the end of the
        // hop chain.
        SetLookDirection(landingPositions[landingPositions.Length - 1]);
        GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);
        yield return 0;

        var lastLandingPosition = landingPositions[landingPositions.Length - 1];

        {
            // The return jump always sets one flag per axis: Left or Right by x, Front or Back by
            // y.
            var bezier = new Bezier2(
                lastLandingPosition,
                (lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f,
                entryPosition
                    );

            // 飛距離に合わせて適切なアニメーションを選択
            character.Direction = ((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);

            PlayAnimeAsync(CharaAnime.Jump1);
            yield return 0;
            character.Direction = ((entryPosition.x < lastLandingPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((entryPosition.y < lastLandingPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);

            animeManager.Play(CharaAnime.Jump2);
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;

            while (t < limit)
            {
                SetPosition(bezier.GetPointAtTime(t / limit));
                t += Time.deltaTime;

                yield return 0;
            }
        }

        // The loop stops before t / limit reaches 1, so the entry point is set directly before
        // Jump3 plays.
        SetPosition(entryPosition);

        PlayAnimeAsync(CharaAnime.Jump3);
        yield return 0;

        yield return 0;
    }
}
