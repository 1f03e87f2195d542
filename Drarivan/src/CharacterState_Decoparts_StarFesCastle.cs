/*
 * Runs a character through one of two acts on a StarFesCastle deco part, picked by the routine
 * parameter's type. DecopartsRoutine places the character at the entry point and pauses. For ENTER
 * it walks the character in through the door, runs the part's Lump display for the wait time and
 * walks it out again. For CLIMB it walks the character up and jumps it onto and back off the
 * castle. All points in the parameter are offsets from the part's local position, and the shadow,
 * hidden during jumps, is shown again after landing, while the part moves, and in OnFinished.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// デコパーツを使う用の ステートマスィーン
/// </summary>
public class CharacterState_Decoparts_StarFesCastle : CharacterState_DecopartsBase
{
    /// <summary>
    /// パラメータ
    /// </summary>
    StarFesCastle.RoutineParam param;


    /// <summary>
    /// 初回起動
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_StarFesCastle(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarFesCastle)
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
            ((StarFesCastle)decoparts).Finish(param.useMask);

            // 後始末
            animeManager.SetActiveShadow(true);
        }

        return;
    }



    /// <summary>
    /// 移動中
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        // デコパーツが移動している間は影を表示しておく
        animeManager.SetActiveShadow(true);

        yield return null;
    }



    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        //パラメータキャスト
        param = (StarFesCastle.RoutineParam)_param;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;



        character.SetFront();
        SetDirection();


        // The character is set straight onto the entry point rather than walking there, so both
        // acts start from the same spot.
        SetPosition(entryPoint);
        // The yield below waits for this pause before the action starts.
        WaitForSecondWithRequestingAbort(0.5f);
        yield return null;


        switch (param.type)
        {
            case StarFesCastle.ActionType.ENTER:

                RunAsyncAndBlockedResume(OnEnterCastle(param));

                yield return null;




                // Only ENTER walks back to the entry point; CLIMB ends where its last jump lands,
                // at outPoints[0].
                GotoWalkLinerNoNormalize(entryPoint);

                yield return null;
                break;

            case StarFesCastle.ActionType.CLIMB:

                RunAsyncAndBlockedResume(OnClimbCastle(param));

                yield return null;
                break;

            default:
                Debug.LogError("Unknown Action Type!! type = " + param.type);
                break;
        }
    }


    /// <summary>
    /// 入城
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private IEnumerator OnEnterCastle(StarFesCastle.RoutineParam param)
    {
        // Reads inPoints[0..3] and outPoints[0..3], so both arrays need at least four entries.
        Vector3 basePos = decoparts.transform.localPosition;
        StarFesCastle deco = decoparts as StarFesCastle;



        GotoWalkLinerNoNormalize(param.inPoints[0] + basePos);
        yield return null;


        SetDirection(true);
        // 0.4f + 0.4f gives a 0.8 second pause after turning, before the door opens.
        WaitForSecondWithRequestingAbort(0.4f + 0.4f);
        yield return null;


        deco.OpenDoor();
        WaitForSecondWithRequestingAbort(0.2f);
        yield return null;


        GotoWalkLinerNoNormalize(param.inPoints[1] + basePos, null, 1.5f);
        yield return null;


        GotoWalkLinerNoNormalize(param.inPoints[2] + basePos, null, 1.5f);
        yield return null;


        // The door closes and the character is set straight onto inPoints[3] without walking. The
        // lighting step runs for param.waitTime, and then the character is set onto outPoints[0].
        deco.CloseDoor();
        SetPosition(param.inPoints[3] + basePos);
        RunAsyncAndBlockedResume(OnLighting(param.waitTime));
        yield return null;


        SetPosition(param.outPoints[0] + basePos);
        yield return null;


        deco.OpenDoor();
        GotoWalkLinerNoNormalize(param.outPoints[1] + basePos);
        yield return null;


        // The walk to outPoints[1] is followed by a direct placement at outPoints[2] and a walk to
        // outPoints[3]; the door closes only after that walk.
        SetPosition(param.outPoints[2] + basePos);
        GotoWalkLinerNoNormalize(param.outPoints[3] + basePos);
        yield return null;


        deco.CloseDoor();
    }


    /// <summary>
    /// 登城
    /// </summary>
    /// <param name="param"></param>
    IEnumerator OnClimbCastle(StarFesCastle.RoutineParam param)
    {
        Vector3 basePos = decoparts.transform.localPosition;

        GotoWalkLinerNoNormalize(param.inPoints[0] + basePos, null);
        yield return null;


        // The jump loop keeps z unchanged, so this callback is what switches the character's depth
        // to the landing point's z once the vertical direction changes.
        RunAsyncAndBlockedResume(JumpToPoint(param.inPoints[1] + basePos, false,
            _onReverseY: () =>
            {
                Vector3 pos = GetPosition();
                SetPosition(new Vector3(pos.x, pos.y, param.inPoints[1].z + basePos.z));
            }));

        yield return null;


        SetPosition(param.inPoints[2] + basePos);
        character.SetFront();
        animeManager.PlayLoop(CharaAnime.Glad);
        WaitForSecondWithRequestingAbort(animeManager.GetAnimeLength(CharaAnime.Glad));
        yield return null;

        GotoWalkLinerNoNormalize(param.inPoints[3] + basePos, null);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        WaitForSecondWithRequestingAbort(2f);
        yield return null;


        animeManager.PlayLoop(CharaAnime.Sing);
        WaitForSecondWithRequestingAbort(param.waitTime);
        yield return null;


        RunAsyncAndBlockedResume(JumpToPoint(param.outPoints[0] + basePos, true,
            _onReverseY: () =>
            {
                Vector3 pos = GetPosition();
                SetPosition(new Vector3(pos.x, pos.y, param.outPoints[0].z + basePos.z));
            }));
        yield return null;
    }

    /// <summary>
    /// Waits startTime, then spends totalTime minus startTime and endTime running a per-frame state
    /// machine that fades the part's Lump alpha in and out, then waits endTime.
    /// </summary>
    private IEnumerator OnLighting(float totalTime, float startTime = 1f, float endTime = 0f)
    {
        StarFesCastle deco = decoparts as StarFesCastle;



        if (startTime > 0f)
        {
            WaitForSecondWithRequestingAbort(startTime);
            yield return null;
        }

        float time = totalTime - (startTime + endTime);
        float dt, alpha;

        dt = 0f;
        alpha = 0f;

        float st, et, wt;
        st = 0.5f;
        et = 0.5f;
        wt = 2f;

        // One cycle is a fade in (st), a hold (wt), a fade out (et) and a second hold (wt), 5
        // seconds in all, so cnt counts whole cycles. For example, totalTime 12 with the default
        // startTime 1 and endTime 0 leaves time 11 and cnt 2, and the loop idles through the last
        // second.
        int cnt = (int)(time / (st + et + wt * 2));

        int mode = 0;

        deco.SetLump(true);

        // 一定時間処理（時間指定にすると早起きしたりする）
        while (time > 0.0f)
        {
            // 残りの周回があれば
            if (cnt > 0)
            {
                switch (mode)
                {
                    case 0: // 出現
                        alpha = (1f / st) * dt;
                        if (dt >= st)
                        {
                            alpha = 1f;
                            mode = 1;
                            dt = 0f;
                        }
                        deco.SetLumpAlpha(alpha);
                        break;
                    case 1: // 停止
                        if (dt >= wt)
                        {
                            // After a fade in, alpha is 1, so the hold leads on to the fade out.
                            // After a fade out, alpha is 0, so the hold leads back to a fade in,
                            // which gives two holds per cycle.
                            mode = alpha > 0f ? 2 : 0;
                            dt = 0f;
                        }
                        break;
                    case 2: // 消失
                        alpha = 1f - (1f / et) * dt;
                        if (dt >= et)
                        {
                            alpha = 0f;
                            mode = 1;
                            dt = 0f;
                            cnt = cnt - 1;
                        }
                        deco.SetLumpAlpha(alpha);
                        break;
                    default:
                        break;
                }
            }

            yield return null;
            // time counts down the whole step while dt times the current mode; dt goes back to 0
            // on each mode change.
            time = time - Time.deltaTime;
            dt += Time.deltaTime;
        }

        deco.SetLump(false);

        if (endTime >= 0f)
        {
            WaitForSecondWithRequestingAbort(endTime);
            yield return null;
        }
    }

    /// <summary>
    /// Waits out Jump1, then moves along a Bezier2 curve from the current position to pos for as
    /// long as Jump2 plays, and finally waits out Jump3. The curve's middle control point is the
    /// midpoint plus twice Character.JumpVector. The optional callbacks run before the flight, when
    /// the vertical direction changes, and on landing.
    /// </summary>
    IEnumerator JumpToPoint(Vector3 pos, bool isFront = true, Action _onJump = null, Action _onReverseY = null, Action _onLand = null)
    {
        SetDirection(false);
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
        SetDirection(false);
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


        // 下降開始の検知処理用変数
        bool isFirst = true;
        Vector3 prevMove = Vector3.zero;
        Vector3 prevPos = GetPosition();

        while (animeManager.IsPlaying())
        {
            // t / time is clamped, so the character stays at the end point if Jump2 plays longer
            // than its reported length.
            Vector3 curPos = bezier.GetPointAtTime(Mathf.Clamp01(t / time));
            Vector3 curMove = curPos - prevPos;
            SetPosition(new Vector3(curPos.x, curPos.y, GetPosition().z));

            // 下降開始の検知処理
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                // The first frame has no earlier step to compare with, so it is skipped. After
                // that the callback fires on every frame where the sign of the vertical step
                // differs from the previous one, including changes to or from zero.
                if (GetSign(curMove.y) != GetSign(prevMove.y) && _onReverseY != null)
                    _onReverseY();
            }

            prevPos = curPos;
            prevMove = curMove;

            yield return null;
            t += Time.deltaTime;
        }

        // Snaps to the exact end point, because the last frame's t may stop short of 1.
        SetPosition(bezier.GetPointAtTime(1f));
        if (_onLand != null)
        {
            _onLand();
        }

        animeManager.SetActiveShadow(true);

        // 歓声
        SetDirection(false);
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

    private int GetSign(float val)
    {
        // Returns 1 for a positive value, -1 for a negative one and 0 for zero; for example, -0.3
        // gives 0 - 1 = -1.
        return Convert.ToInt32(val > 0) - Convert.ToInt32(val < 0);
    }
}
