/*
 * Drives a character through rod fishing: it walks to a fishing point, repeats a cycle of throw,
 * wait, cast, fight and win or lose animations, then walks back. Routine is a coroutine that polls
 * the private catState every frame, while the public methods, called from outside, set catState
 * and store callbacks. Most callbacks are copied to a local and cleared before they are invoked,
 * so each runs once. For a throw, the expected order is ThrowBait, StartFishing, then
 * CancelFishing or StartFight, and after a fight either StartCatch, WaitCatch, WaitUIClose and
 * GladForWin, or FightLose. The rod's mode is switched at each stage to a fixed bend, animation
 * sync or line-length sync.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Rod fishing work state. Outside callers drive catState through the public methods, and Routine
/// polls it each frame to choose the animations.
/// </summary>
public class CharacterState_Fishing2 : CharacterStateBase
{
    /// <summary>
    /// 獲得個体の状態遷移リスト
    /// </summary>
    private enum CatState
    {
        /// <summary>
        /// WaitingByThrowBait is the first member, so it is also catState's default value before
        /// any public method is called.
        /// </summary>
        WaitingByThrowBait,
        ThrowBait,
        Waiting,
        Fishing,
        Fighting,
        Cancel,
        FightWin_StartCatch,
        /// <summary>
        /// ちょっと焦らす
        /// </summary>
        FightWin_WaitCatch,
        /// <summary>
        /// 猫の時間でちょっと待ってから次に進む
        /// </summary>
        FightWin_WaitForCloseUI,
        /// <summary>
        /// 猫の喜ぶアニメーション 再生のタイミングは自由
        /// </summary>
        FightWin_Glad,
        FightLose,
        Finish,
    }

    /// <summary>魚を獲る際に使う釣竿オブジェクト</summary>
    public FishingRod Rod;

    /// <summary>
    /// World-space route points. They are reversed in place for the walk back.
    /// </summary>
    private Vector3[] paths;
    /// <summary>
    /// True from the start of a FishingCatch2 pull until its end callback has been handled;
    /// IsPulling reports it.
    /// </summary>
    private bool pulling;
    /// <summary>
    /// Pull request, set by PullFishingRod or by the once-a-second roll. It is only consumed inside
    /// the Fighting loop, so a request made earlier takes effect on the first fight frame.
    /// </summary>
    private bool startPull;
    private Action onFinishThrowBait;
    private Action onFinishCancel;
    private Action onFinishLoseAnimation;
    /// <summary>
    /// Set by StartFishing and invoked at most once by _ThrowFloat from the cast animation's frame
    /// callback.
    /// </summary>
    private Action throwFloat;
    private Action onFinishGlad;

    private CatState catState;
    /// <summary>
    /// Not reset after use, so it keeps its last GladForWin value for later wins.
    /// </summary>
    private bool superGlad;

    /// <summary>
    /// The constructor does no setup; all movement and animation happen in Routine.
    /// </summary>
    public CharacterState_Fishing2(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Fishing2, CharacterStateType.Work)
    {

    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // The cast requires param to be a FishingPoint; any other type throws
        // InvalidCastException.
        FishingPoint point = (FishingPoint)param;

        GotoRunningWithWarpOnInvisible(point.EntryCoord, false);
        yield return null;

        Vector3 basePoint = point.GetPosition();
        // ConvertAll builds a new array of offsets plus the base position, so the later
        // Array.Reverse leaves point.Routes untouched.
        paths = Array.ConvertAll(point.Routes, p => p + basePoint);
        GotoRunningLiner(paths, false, true);
        yield return null;

        point.NotifyArrival();
        // Each pass of this outer loop is one throw. A ThrowBait call made before the wait loop is
        // kept and not overwritten.
        while (true)
        {
            // Facing is reset for every throw because the win sequence may have turned the
            // character.
            character.SetFront();
            character.SetLeft();
            animeManager.PlayLoop(CharaAnime.FishingWait, false);
            if (catState != CatState.ThrowBait && catState != CatState.Finish)
            {
                catState = CatState.WaitingByThrowBait;
                while (catState == CatState.WaitingByThrowBait) { yield return null; }
            }
            if (catState == CatState.Finish) { break; }

            if (onFinishThrowBait != null)
            {
                // The callback field is cleared before it is invoked, so it runs only once even if
                // the callback sets a new handler.
                var handler = onFinishThrowBait;
                onFinishThrowBait = null;
                handler();
            }
            while (true)
            {
                // Waiting is assigned on every pass, so StartFishing only counts once Routine is
                // waiting here; if it is called earlier it is overwritten.
                catState = CatState.Waiting;
                Rod.Mode = FishingRod.MODE.Fixed;
                Rod.FixedBend = 0f;
                animeManager.PlayLoop(CharaAnime.FishWait, false);
                // Left when StartFishing, CancelFishing, EndFishing or another public method
                // changes the state.
                while (catState == CatState.Waiting) { yield return null; }
                // goto leaves both loops at once to reach the walk home.
                if (catState == CatState.Finish) { goto FinishProcess; }

                // The float is thrown on callback frame 5 of the cast animation, through
                // _ThrowFloat.
                var callback = new CharacterAnimeManager.CALLBACK_INFO(5, _ThrowFloat);
                Rod.Mode = FishingRod.MODE.SyncObjectAnimation;
                PlayAnimeAsync(CharaAnime.FishingStart, new CharacterAnimeManager.CALLBACK_INFO[] { callback }, false);
                yield return null;
                point.NotifyFinishStartAnimation();
                Rod.Mode = FishingRod.MODE.Fixed;
                Rod.FixedBend = 0f;
                animeManager.PlayLoop(CharaAnime.Fishing, false);
                // Ends on StartFight, CancelFishing, EndFishing or any other state change.
                while (catState == CatState.Fishing) { yield return null; }

                if (catState == CatState.Fighting)
                {
                    Rod.Mode = FishingRod.MODE.SyncLineLength;
                    animeManager.PlayLoop(CharaAnime.FishingCatching, false);
                    // Set by the Play end callback of FishingCatch2, and handled in the same loop
                    // on a later frame.
                    bool finishedPull = false;
                    pulling = false;

                    float pullTimer = 0;
                    while (catState == CatState.Fighting)
                    {
                        // The leftover time is carried over. For example, 63 frames of 0.016 s
                        // reach 1.008, and 0.008 carries into the next second.
                        pullTimer += Time.deltaTime;
                        if (pullTimer > 1f)
                        {
                            // Once per second there is a 50% chance to start a pull. A pull that
                            // is already playing is never interrupted.
                            startPull = UnityEngine.Random.Range(0, 100) < 50;
                            // 多少のズレは関係ないので0にしない
                            pullTimer -= 1f;
                        }

                        if (startPull)
                        {
                            startPull = false;
                            if (!pulling)
                            {
                                animeManager.Play(CharaAnime.FishingCatch2, () => finishedPull = true, false);
                                pulling = true;
                            }
                        }
                        if (finishedPull)
                        {
                            animeManager.PlayLoop(CharaAnime.FishingCatching, false);
                            finishedPull = false;
                            pulling = false;
                        }
                        yield return null;
                    }
                    // Only StartCatch or FightLose leads to an animation branch; any other state
                    // falls through to the break and returns to the throw wait.
                    if (catState == CatState.FightWin_StartCatch)
                    {
                        // 釣竿の値を固定しセットした処理は、次のアニメーションが読み込まれる時に
                        // 若干動く（つられて放物線も足も動く）ため、綺麗な止め方じゃないのですが
                        // 対処法を見つけられなかったので、このようにしています
                        Rod.Mode = FishingRod.MODE.SyncObjectAnimation;
                        animeManager.Play(CharaAnime.FishingCatch, null, false);
                        yield return null;
                        while (catState == CatState.FightWin_StartCatch) { yield return null; }

                        // 最終的に猫と魚が一緒にジャンプする
                        // ジャンプの期間に合わせて竿を戻すための処理
                        Rod.Mode = FishingRod.MODE.Fixed;
                        // The rod is frozen at its current bend, then eased to zero as the fish's
                        // jump progresses. For example, a bend of 0.8 at 50% progress gives 0.4.
                        float bend = Rod.GetBend();
                        Rod.FixedBend = bend;
                        float startBend = bend;

                        while (catState == CatState.FightWin_WaitCatch)
                        {
                            // Once bend has reached zero it is no longer recomputed, and a start
                            // bend of zero or less is never eased.
                            if (bend > 0.0f)
                            {
                                // Mathf.Lerp clamps its third argument to the range 0 to 1, so any
                                // progress beyond 1 still gives a bend of 0.
                                bend = Mathf.Lerp(startBend, 0, point.targetFish.GetJumpProgress());
                                Rod.FixedBend = bend;
                            }
                            yield return null;
                        }
                        // The rod is straightened at this point whatever bend the easing reached.
                        Rod.Mode = FishingRod.MODE.Fixed;
                        Rod.FixedBend = 0f;

                        PlayAnimeAsync(CharaAnime.FishingSuccess, false);
                        yield return null;
                        animeManager.PlayLoop(CharaAnime.FishingSuccessWait, false);
                        // Ends on any state change; GladForWin, which sets FightWin_Glad, is the
                        // expected one, and there is no separate wait on that state.
                        while (catState == CatState.FightWin_WaitForCloseUI) { yield return null; }

                        if (!superGlad)
                        {
                            PlayAnimeAsync(CharaAnime.Glad, 2, false);
                            yield return null;
                        }
                        else
                        {
                            // 魚の入手音がセットされる
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RareFishGet, -1);
                            // 向いている方向がランダムに決まる
                            bool turn = UnityEngine.Random.Range(0, 2) == 0;
                            // The second drum uses !turn, so the two drums always face opposite
                            // sides.
                            character.SetLeftOrRight(turn);
                            // ドラム
                            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1, false);
                            yield return null;

                            // ドラム
                            character.SetLeftOrRight(!turn);
                            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1, false);
                            yield return null;

                            // 振り向く
                            PlayAnimeAsync(CharaAnime.FastTurn, 3, false);
                            yield return null;

                            // ガッツポーズ（向きはターンに準拠する）
                            PlayAnimeAsync(CharaAnime.GladMute, false);
                            yield return null;
                        }

                        if (onFinishGlad != null)
                        {
                            // Copied and cleared before the call, so a handler that calls
                            // GladForWin again is not lost.
                            var gmp = onFinishGlad;
                            onFinishGlad = null;
                            gmp();
                        }
                    }
                    else if (catState == CatState.FightLose)
                    {
                        PlayAnimeAsync(CharaAnime.FishingFailed, false);
                        yield return null;
                        PlayAnimeAsync(CharaAnime.Angry, false);
                        yield return null;

                        if (onFinishLoseAnimation != null)
                        {
                            onFinishLoseAnimation();
                            yield return null;
                        }
                    }
                    // After a win or a loss the inner loop is left, so the outer loop waits for
                    // the next throw.
                    break;
                }
                else if (catState == CatState.Cancel)
                {
                    // A cancel returns to Waiting on the next pass of the inner loop.
                    RunAsyncAndBlockedResume(_CancelFishing());
                    yield return null;
                }
                else
                {
                    // Any other state after the fishing wait leaves the inner loop. For Finish,
                    // the outer loop then breaks to FinishProcess.
                    break;
                }
            }
        }
    FinishProcess:
        Array.Reverse(paths);
        GotoRunningLiner(paths, false, true);
        yield return null;

        // The final target is the entry coordinate's position moved 2 units along negative x, and
        // QuitFishingFromCat is called only after this walk.
        GotoRunningLiner(MapController.sInstance.GetPositionByCoord(point.EntryCoord) + new Vector3(-2.0f, 0.0f, 0.0f), false, true);
        yield return null;
        point.QuitFishingFromCat();
    }

    /// <summary>
    /// Run through RunAsyncAndBlockedResume: it straightens the rod, plays FishingCatch, and then
    /// runs and clears onFinishCancel if one was set.
    /// </summary>
    private IEnumerator _CancelFishing()
    {
        Rod.Mode = FishingRod.MODE.Fixed;
        Rod.FixedBend = 0f;
        PlayAnimeAsync(CharaAnime.FishingCatch, false);
        yield return null;

        var handler = onFinishCancel;
        onFinishCancel = null;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary> 釣り開始の合図を受けて開始 </summary>
    public void ThrowBait(Action action)
    {
        catState = CatState.ThrowBait;
        // The action is invoked once, after Routine leaves the throw wait and before the Waiting
        // stage begins.
        onFinishThrowBait = action;
    }

    public void PullFishingRod()
    {
        startPull = true;
    }

    public bool IsPulling()
    {
        // Callers can check this to tell whether a pull is playing, because a new pull request is
        // ignored while one is.
        return pulling;
    }

    public void CancelFishing(Action onFinish)
    {
        // Routine reacts to Cancel only at its Waiting and Fishing polls; the handler runs after
        // the cancel animation.
        catState = CatState.Cancel;
        onFinishCancel = onFinish;
    }

    /// <summary> ハンドラが予め用意した釣りの開始待ちループを解除し処理を再開させる </summary>
    public void StartFishing(Action throwFloat)
    {
        catState = CatState.Fishing;
        // Stored for _ThrowFloat, which fires on callback frame 5 of the FishingStart animation.
        this.throwFloat = throwFloat;
    }

    /// <summary> 魚が引っ掛かりファイトを開始させる </summary>
    public void StartFight()
    {
        catState = CatState.Fighting;
    }

    public void StartCatch()
    {
        // Ends the Fighting loop and chooses the win branch.
        catState = CatState.FightWin_StartCatch;
    }

    public void WaitCatch()
    {
        catState = CatState.FightWin_WaitCatch;
    }

    public void WaitUIClose()
    {
        catState = CatState.FightWin_WaitForCloseUI;
    }

    public void FightLose(Action onFinish)
    {
        // The callback is stored before the state changes, so Routine never sees FightLose without
        // it.
        onFinishLoseAnimation = onFinish;
        catState = CatState.FightLose;
    }

    /// <summary> 釣り上げた魚が落下する座標 </summary>
    public Vector3 GetCatchupPosition()
    {
        Vector3 offset;
        // The x offset is mirrored to match the way the character faces. For example, facing left
        // gives x -0.65.
        if (Character.IsLeft(character.Direction))
        {
            // 向きが左なら左に傾いてたとして調整
            offset = new Vector3(-0.65f, 1.3f, -1.0f);
        }
        else
        {
            offset = new Vector3(0.65f, 1.3f, -1.0f);
        }
        // The y and z offsets are the same for both facings; only x changes sign.
        return character.transform.position + offset;
    }

    private void _ThrowFloat()
    {
        var handler = throwFloat;
        if (handler != null)
        {
            // The field is cleared only when a handler exists, so each StartFishing gives at most
            // one call.
            throwFloat = null;
            handler();
        }
    }

    public void GladForWin(bool super, Action onFinishGlad)
    {
        superGlad = super;
        this.onFinishGlad = onFinishGlad;
        // Ends the FightWin_WaitForCloseUI wait and selects the plain or drum sequence from super.
        catState = CatState.FightWin_Glad;
    }
    public void EndFishing()
    {
        // Takes effect the next time Routine checks for Finish, which leads to the walk back and
        // QuitFishingFromCat.
        catState = CatState.Finish;
    }
}
