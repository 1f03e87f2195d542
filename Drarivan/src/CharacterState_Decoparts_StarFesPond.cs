/*
 * Moves a character onto a StarFesPond deco part by a chain of jumps, either riding the part's
 * boat or hopping along its edge, as the parameter's action type selects. DecopartsRoutine turns
 * the parameter's jump point offsets into positions, walks the character to the first one, waits
 * its wait time and then runs the chosen act. JumpToPoint plays the three-part jump along a curve
 * and runs optional callbacks before the flight and after landing. The boat act uses these
 * callbacks for the boat's landing animation, its splash and the shadow. OnFinished returns the
 * stored use mask to the part after the base cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// デコパーツを使う用の ステートマスィーン
/// </summary>
public class CharacterState_Decoparts_StarFesPond : CharacterState_DecopartsBase
{
    /// <summary>
    /// 初回起動
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_StarFesPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarFesPond)
    {
        return;
    }


    /// <summary>
    /// 終了時に呼び出される
    /// </summary>
    public override void OnFinished()
    {

        base.OnFinished();

        if (decoparts != null && param != null)
        {
            ((StarFesPond)decoparts).Finish(param.useMask);
        }

        return;
    }


    StarFesPond.RoutineParam param;

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        //パラメータキャスト
        param = (StarFesPond.RoutineParam)_param;
        Vector3 basePosition = decoparts.transform.localPosition;

        // The offsets are added in place to the parameter's own list, so the caller's list changes
        // too and its entries become positions in the part's parent space.
        for (int i = 0; i < param.jumpPoints.Count; i++)
            param.jumpPoints[i] += basePosition;

        // At least two jump points and two wait times are needed; otherwise the routine logs an
        // error and ends before the character moves.
        if(param.jumpPoints.Count <= 1 || param.jumpWaitTimes.Length <= 1)
        {
            Debug.LogError("jumpPoints.Count <= 1");
            yield break;
        }

        character.SetFront();
        SetDirection();
        GotoWalkLinerNoNormalize(param.jumpPoints[0]);
        yield return null;


        if (param.jumpWaitTimes[0] > 0f)
        {
            // The yield below waits for this pause before the action starts.
            WaitForSecondWithRequestingAbort(param.jumpWaitTimes[0]);
            yield return null;
        }


        switch (param.actionType)
        {
            case StarFesPond.ActionType.BOAT:

                RunAsyncAndBlockedResume(OnActBoat(param));

                yield return null;
                break;

            case StarFesPond.ActionType.STEP_EDGE:

                RunAsyncAndBlockedResume(OnActEdge(param));

                yield return null;
                break;

            default:
                Debug.LogError("Unknown Action Type! type = " + param.actionType);
                break;
        }
    }


    /// <summary>
    /// 船での作業アクション
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private IEnumerator OnActBoat(StarFesPond.RoutineParam param)
    {
        float t = 0f;
        StarFesPond pond = decoparts as StarFesPond;



        // Jumps to jumpPoints[1] facing front with the facing reversed. On landing, the boat plays
        // LANDING and the splash, and the shadow is turned off again after JumpToPoint has turned
        // it back on.
        RunAsyncAndBlockedResume(JumpToPoint(
            param.jumpPoints.ElementAtOrDefault(1), true, true,
            null,
            () =>
            {
                pond.PlayBoatAnim(StarFesPond.BoatAnimType.LANDING);
                pond.PlaySplash();
                animeManager.SetActiveShadow(false);
            }));
        yield return null;



        SetDirection(false);
        animeManager.Play(CharaAnime.Sitdown);
        float sitTime = animeManager.GetAnimeLength(CharaAnime.Sitdown);
        Vector3 basePos = GetPosition();

        while (t < sitTime)
        {
            // Sinks the character 0.5 units in step with the Sitdown clip; for example, halfway
            // through the clip it sits 0.25 below where it landed.
            SetPosition(basePos - (Vector3.up * (t / sitTime) * 0.5f));
            yield return null;
            t += Time.deltaTime;
        }


        animeManager.Play(CharaAnime.Sit);
        SetPosition(basePos - (Vector3.up * 0.5f));
        yield return null;



        Vector3 boatBasePos = pond.GetBoatTrans().localPosition;
        Vector3 charaBasePos = GetPosition();

        pond.StopBoatAnim();
        pond.PlayBoatAnim(StarFesPond.BoatAnimType.STAY);
        // For jumpWaitTimes[1] seconds the character copies the boat's movement since the wait
        // began, keeping its offset from the boat while the STAY animation moves it.
        for (float waitTime = param.jumpWaitTimes.ElementAtOrDefault(1); waitTime > 0f; waitTime -= Time.deltaTime)
        {
            SetPosition(charaBasePos + (pond.GetBoatTrans().localPosition - boatBasePos));
            yield return null;
        }
        pond.StopBoatAnim();
        // Undoes the 0.5 unit sink before the jump off.
        SetPosition(GetPosition() + (Vector3.up * 0.5f));



        // ElementAtOrDefault gives Vector3.zero when there are only two points. Here the splash
        // runs as the jump-off callback, before the flight.
        RunAsyncAndBlockedResume(JumpToPoint(
            param.jumpPoints.ElementAtOrDefault(2), false, false,
            () =>
            {
                pond.PlayBoatAnim(StarFesPond.BoatAnimType.LANDING);
                pond.PlaySplash();
            }));
        yield return null;
    }


    /// <summary>
    /// 縁に乗ってのアクション
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private IEnumerator OnActEdge(StarFesPond.RoutineParam param)
    {
        // Hops to each point from index 1 on, pausing after each one for its matching wait time
        // when that time is positive; a missing wait time reads as 0 and gives no pause.
        for (int i = 1; i < param.jumpPoints.Count; i++)
        {
            Vector3 pos = param.jumpPoints.ElementAtOrDefault(i);
            RunAsyncAndBlockedResume(JumpToPoint(pos));
            yield return null;

            // 待ち時間をセット
            float waitTime = param.jumpWaitTimes.ElementAtOrDefault(i);
            if (waitTime > 0f)
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }
        }
    }


    /// <summary>
    /// Unlike the castle version, isReverse sets the facing and there is no vertical-direction
    /// callback. The shadow is turned back on before _onLand runs, so a callback can turn it off
    /// again.
    /// </summary>
    IEnumerator JumpToPoint(Vector3 pos, bool isFront = true, bool isReverse = false, Action _onJump = null, Action _onLand = null)
    {
        SetDirection(isReverse);
        if (isFront)
        {
            character.SetFront();
        }
        else
        {
            character.SetBack();
        }

        // ジャンプ開始アニメ
        animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }


        if (_onJump != null)
        {
            _onJump();
        }

        // ジャンプ開始前に、軌道を計算して影を消す
        Bezier2 bezier = new Bezier2(GetPosition(), ((GetPosition() + pos) * 0.5f) + (Character.JumpVector * 2f), pos);
        animeManager.SetActiveShadow(false);


        // ジャンプアニメ中
        SetDirection(isReverse);
        if (isFront)
        {
            character.SetFront();
        }
        else
        {
            character.SetBack();
        }
        animeManager.Play(CharaAnime.Jump2);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0f;

        while (animeManager.IsPlaying())
        {
            // Clamping t / time holds the character at pos if Jump2 runs longer than its reported
            // length.
            SetPosition(bezier.GetPointAtTime(Mathf.Clamp01(t / time)));
            yield return null;
            t += Time.deltaTime;
        }

        SetPosition(bezier.GetPointAtTime(1f));
        // ここで消したままにしておくと、歓声時に影がなくて目立つので、元に戻しておく
        animeManager.SetActiveShadow(true);


        // 着地関数を実行
        if (_onLand != null)
        {
            _onLand();
        }

        // 歓声
        SetDirection(isReverse);
        if (isFront)
        {
            character.SetFront();
        }
        else
        {
            character.SetBack();
        }
        animeManager.Play(CharaAnime.Jump3);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
    }

}
