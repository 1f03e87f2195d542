// パーツ相手に動く系のステート
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves a character through a straight water slide decopart. It walks, runs, jumps and slides
/// along route arrays. If it reaches a slide point, it waits at the top for other characters before
/// going down the slide routes. Afterwards it either hands off to the GotoDecoparts state or jumps
/// back to the entry point.
/// </summary>
public class CharacterState_Decoparts_WaterSlideStraight : CharacterState_DecopartsBase
{
    // パーツクラス
    private WaterSlideStraight.RoutineParam m_Param = null;
    /// <summary>
    /// Set from decoparts in DecopartsRoutine, so it is null until that routine has started.
    /// </summary>
    private WaterSlideStraight m_Decoparts = null;
    /// <summary>
    /// Set by _GoRoutes when it reaches a route marked end. It decides whether the character leaves
    /// by jumping to the entry point or by switching to the GotoDecoparts state.
    /// </summary>
    public bool exit = false;
    /// <summary>
    /// Set by _GoRoutes when it reaches a slide-point route. DecopartsRoutine reads it and clears
    /// it to run the wait-and-slide phase.
    /// </summary>
    public bool slideTurn = false;
    public bool standBy = false;
    /// <summary>
    /// Starts as JUMP, so the first jump gets no jumpOffset and the first slide segment always
    /// plays the sit-down and sound.
    /// </summary>
    private WaterSlideStraight.ActionType beforeActionType = WaterSlideStraight.ActionType.JUMP;
    private WaterSlideStraight.ActionType convertType = WaterSlideStraight.ActionType.SLIDE;
    // コンストラクタ
    public CharacterState_Decoparts_WaterSlideStraight(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WaterSlideStraight)
    {
    }

    // 終了処理
    public override void OnFinished()
    {
        base.OnFinished();
        // 値を元に戻す
        SetRotate(0);
        if (decoparts != null && m_Param != null)
        {
            // Runs only once a routine parameter has been stored.
            m_Decoparts.Finish(m_Param.useFlag);
        }
        if (m_Param != null)
        {
            // Clears standBy on every slide entry so the slide is not left flagged as occupied
            // after this character finishes.
            for (int i = 0; i < m_Param.slide.Length; i++)
            {
                m_Param.slide[i].standBy = false;
            }
        }
    }

    // 移動メイン
    protected override IEnumerator OnDecopartsMoving()
    {
        // 影を戻して
        RestoreShadow();
        // Shadow and rotation are changed during slide segments, so they are reset before the base
        // movement takes over.
        SetRotate(0);
        animeManager.SetActiveShadow(true);
        // 親
        return base.OnDecopartsMoving();
    }

    // 経路に沿って移動するルーチン
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Both casts throw if the decopart or parameter is of another type.
        m_Decoparts = (WaterSlideStraight)decoparts;
        m_Param = (WaterSlideStraight.RoutineParam)param_;

        // Stops early at the first route marked slidePoint or end, setting slideTurn or exit to
        // tell the code below which phase comes next.
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));

        // 一個待つ
        yield return null;

        // 何もないなら本番
        if (!RequestingAbort())
        {
            if (slideTurn)
            {
                slideTurn = false;
                // 待っているキャラを動かす
                RunAsyncAndBlockedResume(_WaitRoutes(m_Param.routes));

                // 一個待つ
                yield return null;
                animeManager.PlayLoop(CharaAnime.Wait);
                yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);
                yield return null;
                // slideTurn is cleared before this call. If the slide routes contain a slide
                // point, slideTurn is set again but not acted on.
                RunAsyncAndBlockedResume(_GoRoutes(m_Param.slide));
                Character.DIRECTION directionOnTop = character.Direction;
                character.Direction = directionOnTop;
                // 一個待つ
                yield return null;
            }

            // Reached without an end route, so control passes to the GotoDecoparts state and this
            // state exits.
            if (!exit)
            {
                character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
                // 一個待つ
                yield return null;
                Exit();
                yield return null;
            }
            animeManager.SetActiveShadow(false);
            // アクション入れる
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    PlayAnimeAsync(CharaAnime.Glad, 2);
                    yield return null;
                    break;
                case 1:
                    PlayAnimeAsync(CharaAnime.FarmCare, 2);
                    yield return null;
                    break;
            }
            // Only after an end route: the shadow comes back on and the character jumps to the
            // entry point.
            if (exit)
            {
                animeManager.SetActiveShadow(true);
                SetLookDirection(m_Param.entryPoint);
                PlayJumpMotionAsync(m_Param.entryPoint);
                yield return null;
            }
        }
    }
    private IEnumerator _WaitRoutes(WaterSlideStraight.Route[] routes)
    {
        // タイマー
        float n_time = m_Param.timer;
        // 待ち時間
        float p_time = m_Decoparts.waitTime;
        float interval = m_Decoparts.GetStartTimer(routes);
        float actionTime = 0;
        // Gives 0, 1 or 2. Cases 0 and 1 share a branch, so facing left with Glad has a
        // two-in-three chance.
        int type = UnityEngine.Random.Range(0, 3);
        
        while (m_Decoparts.CharacterStandBy(routes) && n_time < p_time)
        {
            if (actionTime == 0)
            {
                switch (type)
                {
                    case 0:
                    case 1:
                        character.Direction = Character.DIRECTION.Left;
                        animeManager.PlayLoop(CharaAnime.Glad);
                        break;
                    case 2:
                        character.Direction = Character.DIRECTION.Right;
                        animeManager.PlayLoop(CharaAnime.FarmCare);
                        break;
                }
            }

            n_time += Time.deltaTime;
            actionTime += Time.deltaTime;

            // Resetting to 0 makes the next frame restart the looped pose. For example, with
            // interval 2, the animation is re-issued about every 2 seconds.
            if (interval < actionTime) actionTime = 0;
            yield return null;
        }
        yield return null;
    }

    private IEnumerator _GoRoutes(WaterSlideStraight.Route[] routes, bool reverse = false)
    {
        
        for (int i = 0; i < routes.Length; i++)
        {
            // 初期値格納
            WaterSlideStraight.Route route = routes[i];

            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = route.p + m_Decoparts.baseOffset;
            // A turned decopart mirrors the slide, so the character's tilt is negated.
            float charaRotate = !decoparts.IsTurned() ? route.charaRotate : -route.charaRotate;
            float moveSpeed = character.WalkSpeed;
            CharaAnime animeType = CharaAnime.Walk;
            // 移動モード調べて、速度設定する
            WaterSlideStraight.ActionType moveType = route.actionType;
            route.startTimer += Time.deltaTime;
            
            // Jumps use a different facing rule (see _GetJumpDirection).
            if(moveType != WaterSlideStraight.ActionType.JUMP)
            {
                // go向き
                character.Direction = _GetDirection(fromPosition, toPosition);
            }
            else
            {
                // jump向き
                character.Direction = _GetJumpDirection(fromPosition, toPosition);
            }
            
            switch (moveType)
            {
                case WaterSlideStraight.ActionType.WALK:
                    // 歩く。
                    break;
                case WaterSlideStraight.ActionType.RUN:
                    // 走る
                    moveSpeed = character.RunningSpeed * route.runningSpeed;
                    animeType = CharaAnime.Run;
                    break;
                case WaterSlideStraight.ActionType.JUMP:
                    // 前回ジャンプの場合は、offsetを取らない
                    
                    Vector3 jOffset = beforeActionType == WaterSlideStraight.ActionType.JUMP ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset);
                    // ジャンプする
                    PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed);
                    yield return null;
                    break;
                case WaterSlideStraight.ActionType.SLIDE:
                    // True only on the first slide segment of a run of slides, so the sound plays
                    // once per slide.
                    bool soundPlaying = beforeActionType != WaterSlideStraight.ActionType.SLIDE;
                    
                    if (beforeActionType != WaterSlideStraight.ActionType.SLIDE)
                    {
                        animeManager.SetActiveShadow(false);
                        // 滑り台に入る時にドバッってなるのは容認する
                        
                        PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate, m_Decoparts.sitdownTime);
                        yield return null;
                    }
                    // The duration is the 2D distance divided by slideSpeed. For example, a 3-unit
                    // segment at speed 6 takes 0.5 seconds.
                    PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
                    
                    _RippleAnimation(GetPosition(), route.ripple);
                    
                    if (soundPlaying)
                    {
                        soundPlaying = false;
                        m_Decoparts.PlaySE();
                    }

                    yield return null;
                    break;
            }
            // Only WALK and RUN reach this block. JUMP and SLIDE have already animated above.
            if (moveType != WaterSlideStraight.ActionType.JUMP && moveType != WaterSlideStraight.ActionType.SLIDE)
            {
                if (beforeActionType == WaterSlideStraight.ActionType.SLIDE)
                {
                    // Coming off a slide, the character first shows the sit-up frame and only then
                    // gets its shadow back.
                    animeManager.SetFrame(CharaAnime.Situp, 1);
                    yield return null;
                    animeManager.SetActiveShadow(true);
                }
                if (route.swimGrounded == true)
                {
                    _RippleAnimation(GetPosition(), route.ripple);
                }
                // 用件終わったらアニメーション実行
                if (animeType == CharaAnime.Run)
                {
                    // Running loops its animation for the whole segment. Walking plays a one-shot
                    // animation over the same distance-over-speed duration.
                    PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                }
                else
                {
                    PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
                }
                yield return null;
            }
            // 最初の判定
            if (route.slidePoint)
            {
                slideTurn = true;
                yield break;
            }
            // 終了判定
            if (route.end)
            {
                exit = true;
                yield break;
            }
            // 終了したら現状態保存
            beforeActionType = moveType;
        }
        // Reached only when no slide-point or end route stopped the loop early.
        animeManager.SetActiveShadow(true);
        
    }
    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {

        // Right is chosen when the target is further right. Back is chosen unless the target is at
        // least 0.3 lower. For example, from.y 1 and to.y 0.8 gives 1 < 1.1, so the result is
        // Back.
        return (from.x < to.x ? Character.DIRECTION.Right : 0) | (from.y < to.y+ 0.3f ? Character.DIRECTION.Back : 0);
    }
    private Character.DIRECTION _GetJumpDirection(Vector3 from, Vector3 to)
    {
        // The Back test is inverted: a jump faces Back only when the target is 0.3 or more lower.
        // For example, from.y 1 and to.y 0.5 gives 1 < 0.8, which is false, so the result is Back.
        return (from.x < to.x ? Character.DIRECTION.Right : 0) | (from.y < to.y + 0.3f ? 0 : Character.DIRECTION.Back);
    }

    // 波紋作る
    void _RippleAnimation(Vector3 point, GameObject go)
    {
        // A route with no ripple prefab spawns nothing.
        if (go != null)
        {
            // Each call makes a new copy of the prefab placed under the decopart's effect root,
            // with its rotation reset to identity.
            GameObject ripple = UnityEngine.Object.Instantiate(go);
            ripple.transform.position = point;
            ripple.transform.rotation = Quaternion.identity;
            ripple.SetParent(m_Decoparts.effectRoot);
            ripple.SetActive(true);
        }
    }
}
