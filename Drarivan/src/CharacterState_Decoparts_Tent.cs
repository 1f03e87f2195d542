/*
 * Walks a character into a tent decoration, seats it with the door closed and the shadow off,
 * crawls it back out and walks it to an exit point. Every point is an offset from
 * Tent.RoutineParam added to the tent's local position. The position before entering is stored in
 * a field so OnFinished can walk the character back there. OnDecopartsMoving finishes the tent,
 * turns the shadow back on and resets the door when the tent is moved mid-routine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Tent : CharacterState_DecopartsBase
{
    /// <summary>
    /// Recorded at the start of DecopartsRoutine; it stays zero if the state ends before that.
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_Tent(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Tent)
    {

    }

    public override void OnFinished()
    {
        GotoWalkLiner(defaultPosition);
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        playing = false;
        if (decoparts != null)
        {
            (decoparts as Tent).Finish();
        }
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
            (decoparts as Tent).ResetDoor();
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        var param = param_ as Tent.RoutineParam;
        var tent = decoparts as Tent;
        // テントに入室する前の位置を記録する
        defaultPosition = GetPosition();
        // Each point is a tent-relative offset; e.g. a tent at (2,0,0) and an entryPoint of
        // (-1,0,0) give (1,0,0).
        Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
        Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;
        Vector3 slidingEndPosition = decoparts.transform.localPosition + param.slidingEndPoint;
        Vector3 tentExitPosition = decoparts.transform.localPosition + param.tentExitPoint;
        Vector3 crouchPosition = decoparts.transform.localPosition + param.crouchPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + param.exitPoint;
        playing = true;

        // 室内用の奥行きを設定
        UpdateCharacterDivision(true);

        tent.OpenDoor();

        SetLookDirection(slidingEndPosition);
        animeManager.Play(CharaAnime.Run);

        // ドア付近まで移動
        float now = 0.0f;
        float limit = param.thresholdPointReachTime;
        // Runs from the entry to the threshold over thresholdPointReachTime; Lerp clamps the ratio
        // at 1 on the last frame.
        while (now < limit)
        {
            now += Time.deltaTime;
            var position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
            SetPosition(position);
            yield return null;
        }
        yield return null;

        GotoTumbleLiner(slidingEndPosition);
        yield return null;

        // 座る指定位置に到着したら
        tent.CloseDoor();
        // With the door closed the shadow is turned off and the character sits at the stay point;
        // depth and side then switch to the outside layout.
        animeManager.SetActiveShadow(false);
        animeManager.PlayLoop(CharaAnime.Sit);
        SetPosition(stayPosition);
        // 室外用の奥行きを設定
        UpdateCharacterDivision(false);

        SetLookDirection(exitPosition);

        // Waits out the first stay, then keeps waiting while the tent animates before crouching.
        RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime), null, null);
        yield return null;

        // 座っている時間を
        while (tent.IsAnimating())
        {
            yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Crouch);

        // 徐々に出口付近に移動する
        float now_a = 0.0f;
        float limit_a = param.crouchTime;
        // Crawls from the stay point to the tent exit over crouchTime, then the door opens and the
        // character jumps straight to the crouch point.
        while (now_a < limit_a)
        {
            now_a += Time.deltaTime;
            var position = Vector3.Lerp(stayPosition, tentExitPosition, now_a / limit_a);
            SetPosition(position);
            yield return null;
        }
        SetPosition(tentExitPosition);
        tent.OpenDoor();
        SetPosition(crouchPosition);

        float now_w = 0.0f;
        // Holds the crouch for crouchWaitTime; unlike the first stay, this loop does not check for
        // an abort.
        float limit_w = param.crouchWaitTime;
        while (now_w < limit_w)
        {
            now_w += Time.deltaTime;
            yield return null;
        }
        yield return null;
        playing = false;
        if (decoparts != null)
        {
            tent.Finish();
        }
        animeManager.SetActiveShadow(true);
        GotoWalkLinerNoNormalize(exitPosition, null);
        yield return null;
    }

    /// <summary>
    /// Same depth choice as the tea room's, but the sides are mirrored: entering while the manager
    /// has turned picks Right here.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            // キャラを室内用の奥行きに設定する
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }

    // 最初の一回は座る時間が異なるので
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        // Counts up to animTime or stops early once an abort is requested, then always waits one
        // more second; e.g. animTime 3 with an abort at 1 s ends after about 2 s.
        float now = 0.0f;
        float limit = animTime;
        while (now < limit && RequestingAbort() == false)
        {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1.0f);
    }
}
