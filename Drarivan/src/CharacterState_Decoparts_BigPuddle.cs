/*
 * Drives a character through a big-puddle decoration: it hops from an entry point to a middle
 * point, starts the puddle's ripple animation, plays several rounds of a glad action, then stops
 * the ripple and jumps to an action point. The positions and the ripple prefab are stored in
 * fields by DecopartsRoutine, and the helper coroutines _JumpTo and _GladAction read them.
 * routineParam.index picks which pair of ripple points is used and which ripple animation the
 * puddle starts and stops. OnFinished and OnDecopartsMoving restore the shadow and call Finish
 * with useFlag.
 */
using System.Collections;

using UnityEngine;


/// <summary>
/// 大きい水たまりのデコパーツルーチン
/// </summary>
public class CharacterState_Decoparts_BigPuddle : CharacterState_DecopartsBase
{
    // - メンバ変数 - /////////////////////////////////
    private BigPuddle puddle;
    //! ルーチンパラメタ
    private BigPuddle.RoutineParam  routineParam;

    private Vector3 fromPosition;
    private Vector3 middlePosition;
    private Vector3 actionPosition;

    private GameObject rippleEffect;
    private Vector3 ripplePosition;
    private Vector3 ripplePosition1;
    // - メンバ関数 - /////////////////////////////////

    //! コンストラクタ
    public CharacterState_Decoparts_BigPuddle(
        Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_BigPuddle)
    {}

    //! 終了時
    public override void OnFinished()
    {
        // The shadow is restored whether or not the puddle was set, because it is hidden during
        // the jumps and glad action.
        base.OnFinished();
        if( null != animeManager)
        {
            animeManager.SetActiveShadow( true);
        }

        // 終了する
        if (null != puddle && null != routineParam)
        {
            puddle.Finish( routineParam.useFlag);
        }
    }
    
    //! デコパーツの移動
    protected override IEnumerator OnDecopartsMoving()
    {
        // Unlike the pond state, the puddle is finished before the base movement runs, and only if
        // the routine has already stored its parameters.
        if (null != puddle && null != routineParam)
        {
            if( null != animeManager)
            {
                animeManager.SetActiveShadow( true);
            }

            // 終了する
            puddle.Finish( routineParam.useFlag);
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving());

        yield return null;
    }

    /// <summary>
    /// The fields set here must all be filled before _JumpTo or _GladAction runs, because both read
    /// them rather than taking arguments.
    /// </summary>
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
    {
        puddle = (BigPuddle)decoparts;
        this.routineParam = (BigPuddle.RoutineParam)param_;

        // Entry, middle, action and ripple points are all offsets from the puddle's local
        // position.
        Vector3 basePosition = decoparts.transform.localPosition;

        fromPosition = basePosition + routineParam.entryPoint;
        middlePosition = basePosition + routineParam.middlePoint;
        actionPosition = basePosition + routineParam.actionPoint;

        // 波紋エフェクト
        rippleEffect = routineParam.ripple;

        // Index 0 uses ripplePoint and ripplePoint1, index 1 uses ripplePoint2 and 3, and index 2
        // uses ripplePoint4 and 5. Any other index leaves both ripple positions as they were,
        // which is Vector3.zero in a new state.
        switch( routineParam.index)
        {
            case 0:
            {
                ripplePosition = basePosition + routineParam.ripplePoint;
                ripplePosition1 = basePosition + routineParam.ripplePoint1;
            }
            break;
            case 1:
            {
                ripplePosition = basePosition + routineParam.ripplePoint2;
                ripplePosition1 = basePosition + routineParam.ripplePoint3;
            }
            break;
            case 2:
            {
                ripplePosition = basePosition + routineParam.ripplePoint4;
                ripplePosition1 = basePosition + routineParam.ripplePoint5;
            }
            break;
        }

        //! 池に入る→波紋アニメーション→飛び出すまで
        animeManager.SetActiveShadow( false);
        // The entry hop finishes with the character on middlePosition, and the glad action plays
        // there.
        RunAsyncAndBlockedResume(_JumpTo());
        yield return null;

        //! 喜びのアクション
        int animNum = UnityEngine.Random.Range( 0, 6);
        RunAsyncAndBlockedResume( _GladAction());
        yield return null;

        // 方向を向く
        SetLookDirection( actionPosition);

        animeManager.SetActiveShadow( false);
        // Stops the ripple animation that _JumpTo started with the same index.
        puddle.StopRippleAnimation( routineParam.index);

        //! 飛び出す
        PlayJumpMotionAsync( actionPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }

    //!  喜びのアクション
    private IEnumerator _GladAction()
    {
        // Random.Range on ints returns the minimum when both bounds are equal, so the outer loop
        // runs 3 rounds and the inner loop 3 clips each: 9 glad clips in all, unless
        // RequestingAbort ends a loop early.
        int term_count = 0;
        int term_playCount = Random.Range( 3, 3);

        while( ( term_count < term_playCount) &&
               !RequestingAbort())
        {
            int count = 0;
            int lastRippleCount = -1;
            int playCount = Random.Range( 3, 3);

            while( (count < playCount) &&
                   !RequestingAbort())
            {
                // Facing is set again for each clip and depends only on the entry and middle x
                // values. For example, entry x 1 and middle x 3 gives Left.
                character.Direction = ( fromPosition.x < middlePosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
                animeManager.Play( CharaAnime.GladMute);

                exSpriteAnimation anime = animeManager.exSpriteAnime;
                while( animeManager.IsPlaying())
                {
                    // A pair of ripples is spawned once per clip, when frame 6 is reached.
                    // lastRippleCount holds the clip number, so a frame 6 that lasts several game
                    // frames still spawns only one pair.
                    if( ( 6 == anime.GetCurFrameIndex()) &&
                        ( lastRippleCount != count))
                    {
                        // 波紋エフェクト再生
                        GameObject ripple = GameObject.Instantiate( rippleEffect);
                        GameObject ripple1 = GameObject.Instantiate( rippleEffect);

                        // 親を設定
                        ripple.SetParent( decoparts.transform);
                        ripple1.SetParent( decoparts.transform);

                        // ポジションを設定
                        ripple.transform.position = ripplePosition;
                        ripple1.transform.position = ripplePosition1;

                        // SE再生
                        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple);

                        lastRippleCount = count;
                    }
                    yield return null;
                }
                count++;
                yield return null;
            }
            // 待機
            animeManager.Play( CharaAnime.Wait);

            // 終了するまで待つ
            while( animeManager.IsPlaying())
            {
                yield return null;
            }
            term_count++;
            yield return null;
        }
        yield break;
    }

    //! 水面に飛び込んで波紋が出るまで//  ジャンプ
    private IEnumerator _JumpTo()
    {
        // The curve's control point is the midpoint of entry and middle, raised by twice
        // JumpVector. For example, entry (0,0,0) and middle (4,0,0) give the midpoint (2,0,0) plus
        // 2 × JumpVector.
        Bezier2 bezier = new Bezier2( fromPosition, ( fromPosition + middlePosition) * 0.5f + Character.JumpVector * 2, middlePosition);

        // 方向を向く
        SetLookDirection( middlePosition);

        // ジャンプ開始
        animeManager.Play( CharaAnime.Jump1);
        while( animeManager.IsPlaying())
        {
            yield return null;
        }

        // ジャンプ開始
        animeManager.Play( CharaAnime.Jump2);
        float time = animeManager.GetAnimeLength( CharaAnime.Jump2);
        float t = 0;
        // Jump2 moves the character along the curve at a rate of elapsed time over clip length,
        // clamped at 1.
        while( animeManager.IsPlaying())
        {
            float rate = Mathf.Clamp01( t / time);
            SetPosition( bezier.GetPointAtTime( rate));
            t += Time.deltaTime;
            yield return null;
        }

        // The ripple starts when the jump arc has ended, before the landing clip.
        puddle.PlayRippleAnimation( routineParam.index);

        // 波紋エフェクト再生
        {
            // Two ripple copies are spawned and parented to the puddle. Each one is set to one of
            // the pair of ripple points chosen by index.
            GameObject ripple = GameObject.Instantiate( rippleEffect);
            GameObject ripple1 = GameObject.Instantiate( rippleEffect);

            // 親を設定
            ripple.SetParent( decoparts.transform);
            ripple1.SetParent( decoparts.transform);

            // ポジションを設定
            ripple.transform.position = ripplePosition;
            ripple1.transform.position = ripplePosition1;

            // SE再生
            EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple);
        }


        character.Direction = ( fromPosition.x < middlePosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;

        // 移動終了位置にいることを確実にする
        SetPosition( middlePosition);

        // 着地
        animeManager.Play( CharaAnime.Jump3);
        while( animeManager.IsPlaying())
        {
            yield return null;
        }
    }
}
