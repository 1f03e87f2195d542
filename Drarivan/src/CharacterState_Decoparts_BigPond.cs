/*
 * Drives a character through a big-pond decoration: it runs to a start point, then either hops
 * into the pond, sits for a random time and hops back out, or crosses the water in four hops, and
 * finally walks to an exit point. Every target is an offset from the routine parameters added to
 * the decoration's local position, so the route follows the decoration. DecopartsRoutine stores
 * the parameters in a field, and OnFinished and OnDecopartsMoving read that field to call Finish
 * with useFlag on the pond. Each hop plays Jump1 in place, then Jump2 while moving along a raised
 * curve, then Jump3 on landing.
 */
using System.Collections;

using UnityEngine;


/// <summary>
/// 大きい池のデコパーツルーチン
/// </summary>
public class CharacterState_Decoparts_BigPond : CharacterState_DecopartsBase
{
    // - メンバ変数 - /////////////////////////////////

    //! ルーチンパラメタ
    private BigPond.RoutineParam  routineParam;

    //! 再生位置の初期値
    private Vector3 defaultPosition = Vector3.zero;

    // - メンバ関数 - /////////////////////////////////

    //! コンストラクタ
    public CharacterState_Decoparts_BigPond(
        Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_BigPond)
    {}

    //! 終了時
    public override void OnFinished()
    {
        // The base teardown runs first. Finish is then called only if DecopartsRoutine has already
        // stored routineParam, so a state that ends before the routine starts does not call Finish
        // on the pond.
        base.OnFinished();

        // 終了する
        if (null != decoparts && null != routineParam)
        {
            ((BigPond)decoparts).Finish( routineParam.useFlag);
        }
    }
    
    //! デコパーツの移動
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base movement routine is handed off first. After it, playing is cleared and the pond
        // is finished with the stored useFlag, the same end step that OnFinished performs.
        RunAsyncAndBlockedResume( base.OnDecopartsMoving());

        playing = false;

        // 終了する
        if (null != decoparts && null != routineParam)
        {
            ((BigPond)decoparts).Finish( routineParam.useFlag);
        }
        
        yield return null;
    }

    /// <summary>
    /// The whole route is one coroutine. Every wait is a yield inside an animation or timer loop,
    /// so a step runs only after the previous animation has stopped playing.
    /// </summary>
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
    {
        // Kept in a field so that OnFinished and OnDecopartsMoving can reach useFlag after this
        // coroutine has ended or been cut short.
        this.routineParam = (BigPond.RoutineParam)param_;
        BigPond bigpond = (BigPond)decoparts;

        // 初期位置を保存しておく
        defaultPosition = GetPosition();

        // パスを作成する
        Vector3 jumpStartPoint = decoparts.transform.localPosition + routineParam.jumpStartPoint;
        // jumpPoint must hold at least three entries, because indexes 0 to 2 are read. For
        // example, with the pond at local (2,0,0) and jumpPoint[0] = (-1,0.5,0), the first water
        // point is (1,0.5,0).
        Vector3[] jumpPoint = new Vector3[]
        {
            decoparts.transform.localPosition + routineParam.jumpPoint[0],
            decoparts.transform.localPosition + routineParam.jumpPoint[1],
            decoparts.transform.localPosition + routineParam.jumpPoint[2],
        };
        // The finish, exit, sit and landing points are offsets from the same base as the start
        // point, so moving the pond moves the whole route.
        Vector3 jumpFinishPoint = decoparts.transform.localPosition + routineParam.jumpFinishPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;
        Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;

        // 移動開始位置に飛ぶ
        playing = true;
        // The character first runs in a straight line to the start point. Every jump below begins
        // from this position.
        GotoRunningLinerNoNormalize( jumpStartPoint, false, 1.0f, false);
        yield return null;

        // 池に入るかどうか
        if( routineParam.isSit)
        {
            // 池の中央に到達する
            Bezier2 bezier = new Bezier2( jumpStartPoint, ( jumpStartPoint + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
            // 方向を向く
            SetDirection( false);
            // Direction and front are set again before each clip, so every phase starts with the
            // same facing.
            character.SetFront();
            
            // 定位置へのジャンプ
            animeManager.Play( CharaAnime.Jump1);
            // Jump1 is a wind-up in place. Position is not changed until the clip stops.
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.SetActiveShadow( false);
            animeManager.Play( CharaAnime.Jump2);
            // The clip length sets the time scale of the curve. The rate is elapsed time divided
            // by length, so with a 0.5 s clip at t = 0.25 the character is at the curve midpoint.
            float time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            float t = 0;
            while( animeManager.IsPlaying())
            {
                // The clamp holds the rate at 1 once t passes the clip length, so the point never
                // runs past the landing end of the curve.
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                // The rate is computed before t is advanced, so the first frame places the
                // character at the curve start.
                t += Time.deltaTime;
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 着地アニメーション
            bigpond.LandingAnimation();

            // 波紋発生
            bigpond.PlayRipple();

            // 方向を向く
            SetDirection( false);
            // The shadow stays hidden from the start of this jump until the jump out of the pond
            // has landed.
            character.SetFront();

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            //  座る
            animeManager.PlayLoop( CharaAnime.Sit, false);

            // 座り位置に移動
            SetPosition( sitPosition);

            // 座って待つ
            float time_sit = UnityEngine.Random.Range( routineParam.minSitTime, routineParam.maxSitTime);
            // Random.Range on floats picks a sit time between minSitTime and maxSitTime. If both
            // are 0, the loop body never runs.
            float t_sit = 0f;
            // Time.deltaTime is added once per frame, so the sit ends on the first frame after the
            // total reaches the chosen time.
            while( time_sit > t_sit)
            {
                t_sit += Time.deltaTime;
                yield return null;
            }

            // 立つ
            SetPosition( landingPosition);

            // 着地位置に到達する
            bezier = new Bezier2( landingPosition, ( landingPosition + jumpFinishPoint) * 0.5f + Character.JumpVector * 2, jumpFinishPoint);
            // 方向を向く
            SetDirection( false);
            // Before this step the character was placed back on landingPosition, so the hop out
            // starts from where the hop in ended, not from the sit spot.
            character.SetFront();

            // 着地位置へのジャンプ
            animeManager.Play( CharaAnime.Jump1);
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 着地アニメーション
            bigpond.LandingAnimation();


            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump2);
            // time and t are reused from the jump in and reset here, so the second curve starts at
            // rate 0.
            time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            t = 0;
            while( animeManager.IsPlaying())
            {
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                t += Time.deltaTime;
                // The animation can stop before t reaches the clip length. The line after the loop
                // snaps to the curve end for that reason.
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 方向を向く
            SetDirection( false);
            // The shadow hidden before the jump in is shown again only after the last curve move.
            character.SetFront();

            // 影を出す
            animeManager.SetActiveShadow( true);

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                // After this landing the character is at jumpFinishPoint, which is where the walk
                // to the exit starts.
                yield return null;
            }
        }
        else
        {
            // 水面点1番へ飛ぶ
            Bezier2 bezier = new Bezier2( jumpStartPoint, ( jumpStartPoint + jumpPoint[0]) * 0.5f + Character.JumpVector * 2, jumpPoint[0]);

            // 方向を向く
            SetDirection( false);
            // Surface route: each hop's curve starts at the end of the last one, going
            // jumpStartPoint to jumpPoint[0], [1], [2], then jumpFinishPoint.
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump1);

            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.SetActiveShadow( false);
            // The shadow is hidden for the whole crossing and restored only before the last
            // landing.
            animeManager.Play( CharaAnime.Jump2);
            float time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            float t = 0;
            while( animeManager.IsPlaying())
            {
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                // Time advances by frame delta, so on a slow frame the character jumps further
                // along the curve but still ends at the same point.
                t += Time.deltaTime;
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 方向を向く
            SetDirection( false);
            // After the snap to rate 1 the character rests exactly on jumpPoint[0] for the landing
            // clip.
            character.SetFront();

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 水面点2番へ飛ぶ
            bezier = new Bezier2( jumpPoint[0], ( jumpPoint[0] + jumpPoint[1]) * 0.5f + Character.JumpVector * 2, jumpPoint[1]);

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump1);

            // Each later hop repeats the same three-clip pattern. Only the curve changes.
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump2);
            // The clip length is read again for each hop, so a change to Jump2's length is picked
            // up on every hop.
            time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            t = 0;
            while( animeManager.IsPlaying())
            {
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                t += Time.deltaTime;
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 水面点3番へ飛ぶ
            bezier = new Bezier2( jumpPoint[1], ( jumpPoint[1] + jumpPoint[2]) * 0.5f + Character.JumpVector * 2, jumpPoint[2]);

            // 方向を向く
            SetDirection( false);
            // Third hop, from jumpPoint[1] to jumpPoint[2].
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump1);

            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump2);
            time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            t = 0;
            while( animeManager.IsPlaying())
            {
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                t += Time.deltaTime;
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 水面点4番へ飛ぶ
            bezier = new Bezier2( jumpPoint[2], ( jumpPoint[2] + jumpFinishPoint) * 0.5f + Character.JumpVector * 2, jumpFinishPoint);

            // 方向を向く
            SetDirection( false);
            // Last hop, from jumpPoint[2] to jumpFinishPoint, from where the walk to the exit
            // begins.
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump1);

            while( animeManager.IsPlaying())
            {
                yield return null;
            }

            // 方向を向く
            SetDirection( false);
            character.SetFront();

            // ジャンプ開始
            animeManager.Play( CharaAnime.Jump2);
            time = animeManager.GetAnimeLength( CharaAnime.Jump2);
            t = 0;
            while( animeManager.IsPlaying())
            {
                float rate = Mathf.Clamp01( t / time);
                SetPosition( bezier.GetPointAtTime( rate));
                t += Time.deltaTime;
                yield return null;
            }

            // 移動終了位置にいることを確実にする
            SetPosition( bezier.GetPointAtTime( 1.0f));

            // 方向を向く
            SetDirection( false);
            // The shadow comes back before the last landing, just as it does in the sit route.
            character.SetFront();

            // 影を出す
            animeManager.SetActiveShadow( true);

            // 着地
            animeManager.Play( CharaAnime.Jump3);
            while( animeManager.IsPlaying())
            {
                // Waits for Jump3 to end before the walk to exitPosition starts, so the walk never
                // cuts into the landing clip.
                yield return null;
            }
        }

        // 移動終了位置へ移動する
        GotoWalkLinerNoNormalize( exitPosition);
    }

}
