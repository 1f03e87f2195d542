/*
 * Drives a character through one of three scripted visits to a balloon house decoration, chosen by
 * the routine parameter's action type. DecopartsRoutine stores the house, the parameter and its
 * entry point in fields, then hands control to _WindowMode, _StayMode or _RideMode. The window and
 * stay visits share one script: run to the door, wait while the house's own animation is locked
 * and finishing, hop over the threshold points, sit inside with light and smoke on, then retrace
 * the route in reverse and play a random reaction. The ride visit instead hops between landing
 * points on Bezier arcs, sleeps, and jumps back to the entry point. OnFinished and
 * OnDecopartsMoving use the stored fields to reset shadow, door, window and house state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ToyBalloonHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set by DecopartsRoutine and null until it runs; OnFinished and OnDecopartsMoving both check
    /// for null before touching the house.
    /// </summary>
    private ToyBalloonHouse m_Decoparts;
    private ToyBalloonHouse.RoutineParam m_Param;
    /// <summary>
    /// Where the character started the visit. Each route ends by running back here, and
    /// OnDecopartsMoving snaps the character to it; it stays at zero if the routine never ran.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

        /// <summary>
        /// The param and resume arguments are not kept; the routine parameter arrives later through
        /// DecopartsRoutine.
        /// </summary>
        public CharacterState_Decoparts_ToyBalloonHouse(Character chara, CharacterAnimeManager anime, object param,bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyBalloonHouse)
    {
    }

    /// 行動終了時処理のオーバーライド実装
    public override void OnFinished()
    {
        // Base handling runs first, then the shadow hidden by the ride visit is restored and the
        // house finishes with the parameter's useMask; Finish is skipped when no house or
        // parameter has been stored.
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Before the base moving routine runs, the shadow is restored, the character is put back
        // at the entry point, and the house's scale, rotation, door and window are reset.
        RestoreShadow();
        this.SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// ルーチン実装入り口
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Both casts throw InvalidCastException if the decoration or the parameter is of another
        // type; a null parameter instead fails on the next line when entryPoint is read.
        m_Decoparts = (ToyBalloonHouse)decoparts;
        m_Param = (ToyBalloonHouse.RoutineParam)param_;
        m_EntryPos = m_Param.entryPoint;

        // Any action type other than these three ends the routine at once with no movement.
        switch (m_Param.actionType)
        {
            case ToyBalloonHouse.ActionType.WINDOW: { RunAsyncAndBlockedResume(_WindowMode()); } yield return null; break; 
            case ToyBalloonHouse.ActionType.ENTERING: { RunAsyncAndBlockedResume(_StayMode()); } yield return null; break;
            case ToyBalloonHouse.ActionType.RIDE:   { RunAsyncAndBlockedResume(_RideMode()); } yield return null; break;
            default: break;
        }
    }

    /// 出入りの時とそれ以外に分ける
    /// true = 入る
    /// false = 出る
    private void UpdateCharacterDivision(bool IsEnteringRoom = false)
    {
        // Entering shows the character's back and turns it left when objManager reports HasTurned,
        // right otherwise; leaving flips both, front and the opposite side.
        if (IsEnteringRoom)
        {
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

    private IEnumerator _WindowMode()
    {
        // The route lists come straight from the parameter, so the Reverse calls near the end
        // reorder those same lists.
        ToyBalloonHouse.EnteringAndWindow param             = m_Param.enteringAndWindowParams;
        // デコオブジェのルート
        List<Vector3>                      TO_DOOR_POSITIONS      = param.toDoorPoints;
        List<Vector3>                      THRESHOLD_POSITIONS    = param.thresholdPoints;
        Vector3                            STAY_POSITION          = param.stayPoint;

        GotoRunningLinerNoNormalize(TO_DOOR_POSITIONS.ToArray(), false);
        yield return null;
        // キャラの向き指定
        UpdateCharacterDivision(true);

        // ドアを突いている
        animeManager.Play(CharaAnime.Wait);
        // After a half-second wait the house animation is locked, and the loop polls IsAnimating
        // each frame, so the door opens only once no house animation is running.
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating()) yield return null;

        // ドアが少し開く
        m_Decoparts.OpenDoor();

        // 玄関の段差を乗り越える
        foreach (Vector3 pos in THRESHOLD_POSITIONS.ToArray())
        {
            // One jump per threshold point in list order; an empty list skips the hops entirely.
            PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }

        yield return null;
        
        GotoRunningLinerNoNormalize(STAY_POSITION, false);
        yield return null;
        m_Decoparts.CloseDoor();
        // Unlocking here lets the house animate again while the character is inside; it is locked
        // again before leaving.
        m_Decoparts.RequestLockAnimation(false);

        // 窓を覗いている
        playing = true;
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);
        // キャラの向き指定
        animeManager.Play(CharaAnime.Sit);

        // The seated pose is shifted 0.1 forward along z from wherever the run to the stay point
        // ended.
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);

        UpdateCharacterDivision(false);

        var nowTime = 0.0f;
        // Both bounds are floats, so the view time can be any value between minViewSec and
        // maxViewSec; each pass restarts the glad loop and one house animation.
        while (nowTime < Random.Range(param.minViewSec, param.maxViewSec))
        {
            animeManager.PlayLoop(CharaAnime.GladMute2);

            m_Decoparts.PlayDecoAnimation();
            while (m_Decoparts.IsAnimating()) { nowTime += Time.deltaTime; yield return null; }

            // Every frame of each pass is counted, including time spent waiting for the deco
            // animation.
            nowTime += Time.deltaTime;

            yield return null;
        }

        // アニメーションが終わり次第後片付け
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return null;
        // 窓を覗いて居る終了
        playing = false;
        // Light and smoke go off only after the house has stopped animating and reports
        // CanExitRoom; the wait above has no timeout.
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // ドアが少し開く
        m_Decoparts.OpenDoor();

        // 玄関の段差を乗り越える
        THRESHOLD_POSITIONS.Reverse();
        foreach (Vector3 pos in THRESHOLD_POSITIONS.ToArray())
        {
            PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }

        // Reversing the door route walks it from its last point back to its first, and the extra
        // run to m_EntryPos ends the visit where it began.
        TO_DOOR_POSITIONS.Reverse();
        GotoRunningLinerNoNormalize(TO_DOOR_POSITIONS.ToArray(), false); yield return null;
        GotoRunningLinerNoNormalize(m_EntryPos, false);                  yield return null;

        SetNormalizePosition();

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        // ランダムリアクション追加
        switch (Random.Range(0, 4))
        {
            // Integer Random.Range(0, 4) returns 0 to 3, so each of the three reactions has a
            // one-in-four chance and a roll of 3 falls to default with no reaction.
            case 0: PlayAnimeAsync(CharaAnime.Glad);      yield return null; break; // 喜ぶ
            case 1: PlayAnimeAsync(CharaAnime.FarmCare);  yield return null; break; // 面倒くさい
            // The surprise case plays two animations in a row: a tumble, then the surprise.
            case 2: { PlayAnimeAsync(CharaAnime.Tumble); yield return null;
                      PlayAnimeAsync(CharaAnime.Surprise); yield return null; break; } // ビックリ
            default:break;
        }
        yield return null;
    }

    private IEnumerator _StayMode()
    {
        // Follows the window script, but waits with WaitForSecondWithRequestingAbort instead of
        // cycling house animations, and calls UpdateCharacterDivision with no argument, so the
        // seated character uses the leaving orientation.
        ToyBalloonHouse.Entering param = m_Param.enteringParams;
        List<Vector3> TO_DOOR_POSITIONS   = param.toDoorPoints;
        List<Vector3> THRESHOLD_POSITIONS = param.thresholdPoints;
        Vector3       STAY_POSITION       = param.stayPoint;

        GotoRunningLinerNoNormalize(TO_DOOR_POSITIONS.ToArray(), false);
        yield return null;
        UpdateCharacterDivision(true);

        // ドアを突いている
        animeManager.Play(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating()) yield return null;

        // ドアが少し開く
        m_Decoparts.OpenDoor();

        // 玄関の段差を乗り越える
        foreach (Vector3 pos in THRESHOLD_POSITIONS.ToArray())
        {
            PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }
        GotoRunningLinerNoNormalize(STAY_POSITION, false);                     yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        // 中で待機している
        playing = true;
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);
        // キャラの向き指定
        animeManager.Play(CharaAnime.Sit);

        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        this.SetPosition(sitDownPosition);

        UpdateCharacterDivision();
        // 一定時間待機
        this.WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec)); yield return null;
        // アニメーションが終わり次第後片付け
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom()) yield return null;
        playing = false;
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // ドアが少し開く
        m_Decoparts.OpenDoor();

        // 玄関の段差を乗り越える
        THRESHOLD_POSITIONS.Reverse();
        foreach (Vector3 pos in THRESHOLD_POSITIONS.ToArray())
        {
            PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED, 1f);
            yield return null;
        }

        TO_DOOR_POSITIONS.Reverse();
        GotoRunningLinerNoNormalize(TO_DOOR_POSITIONS.ToArray(), false); yield return null;
        GotoRunningLinerNoNormalize(m_EntryPos, false);                  yield return null;

        SetNormalizePosition();

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        // ランダムリアクション追加
        switch (Random.Range(0, 4))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad); yield return null;     break; // 喜ぶ
            case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break; // 面倒くさい
            case 2: { PlayAnimeAsync(CharaAnime.Tumble); yield return null;
                      PlayAnimeAsync(CharaAnime.Surprise); yield return null;
                      break; } // ビックリ
            default: break;
        }
    }

    private IEnumerator _RideMode()
    {
        // The entry point is read from m_Param directly; it holds the same value DecopartsRoutine
        // copied into m_EntryPos.
        ToyBalloonHouse.Riding param = m_Param.ridingParams;

        Vector3        ENTRY_POSITION   = m_Param.entryPoint;
        Vector3[]      LANDING_POSITIONS= param.landingPoints;
        Vector3        SLEEP_POSITION   = param.sleepPoint;

        // The shadow stays hidden for the whole ride; OnFinished and OnDecopartsMoving restore it.
        HideShadow();
        for (int i = 0; i < LANDING_POSITIONS.Length; i++)
        {
            Vector3 landingPosition = LANDING_POSITIONS[i];

            Vector3  basePosition  = GetPosition();
            // Each hop is a quadratic Bezier from the current position to the landing point, with
            // its control point at the midpoint raised by twice Character.JumpVector: from (0,0,0)
            // to (2,0,0) the control point is (1,0,0) plus 2 × JumpVector.
            Bezier2  bezier        = new Bezier2(basePosition, ((basePosition + landingPosition) * 0.5f) + (Character.JumpVector * 2), landingPosition);
            // Direction combines a horizontal and a depth flag: moving from (0,0) to (1,2) gives
            // Right | Back, and equal coordinates fall to Left and Front. The same value is
            // assigned again after the Jump1 call.
            character.Direction = (basePosition.x < landingPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
                | (basePosition.y < landingPosition.y ? Character.DIRECTION.Back : Character.DIRECTION.Front)
                ;
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;

            character.Direction = (basePosition.x < landingPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
                | (basePosition.y < landingPosition.y ? Character.DIRECTION.Back : Character.DIRECTION.Front)
                ;
            animeManager.Play(CharaAnime.Jump2);
            
            // The arc lasts as long as the Jump2 clip, with t/limit running from 0 toward 1: a 0.5
            // s clip at 0.1 s frames places the character at roughly the 0, 0.2, 0.4, 0.6 and 0.8
            // points of the curve.
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            for (float t = 0; t < limit; t += Time.deltaTime)
            {
                Vector3 point = bezier.GetPointAtTime(t / limit);
                SetPosition(point);
                yield return null;
            }
            // アンカーの座標に置く
            SetPosition(bezier.GetPointAtTime(1.0f));

            animeManager.PlayLoop(CharaAnime.HalfSitting);
            yield return null;

            yield return new WaitForSeconds(0.2f);
        }

        // 寝るために移動している
        SetLookDirection(SLEEP_POSITION);
        GotoWalkLinerNoNormalize(SLEEP_POSITION);
        yield return null;
        // 居眠りしている
        animeManager.PlayLoop(CharaAnime.Sleeping);
        this.WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec)); yield return null;

        // おきて画面下に移動する。足を止め置くのことと、移動後にシンクロしないように移動処理
        SetLookDirection(LANDING_POSITIONS[LANDING_POSITIONS.Length - 1]);
        // Indexing Length − 1 needs at least one landing point; an empty array throws
        // IndexOutOfRangeException here, after the sleep.
        GotoWalkLinerNoNormalize(LANDING_POSITIONS[LANDING_POSITIONS.Length - 1]);
        yield return null;

        // 離脱ルートに向かう前にいた着地点に戻し、ジャンプを開始させる
        Vector3 basePos = LANDING_POSITIONS[LANDING_POSITIONS.Length - 1];
        {
            Bezier2 bezier = new Bezier2(basePos, ((basePos + ENTRY_POSITION) * 0.5f) + (Character.JumpVector * 2), ENTRY_POSITION);
            // Written from the entry point's side, the comparisons keep the hop mapping: heading
            // toward smaller x is Left and toward smaller y is Front.
            character.Direction = (ENTRY_POSITION.x < basePos.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
                | (ENTRY_POSITION.y < basePos.y ? Character.DIRECTION.Front : Character.DIRECTION.Back)
                ;
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            character.Direction = (ENTRY_POSITION.x < basePos.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
                | (ENTRY_POSITION.y < basePos.y ? Character.DIRECTION.Front : Character.DIRECTION.Back)
                ;

            animeManager.Play(CharaAnime.Jump2);
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            for (float t = 0; t < limit; t += Time.deltaTime)
            {
                Vector3 point = bezier.GetPointAtTime(t / limit);
                SetPosition(point);
                yield return null;
            }
        }

        // The exit loop stops short of t = 1, so the character is placed on the entry point
        // explicitly before Jump3.
        SetPosition(ENTRY_POSITION);
        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;
        yield return null;
    }
}
