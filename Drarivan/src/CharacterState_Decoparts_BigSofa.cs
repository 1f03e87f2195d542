/*
 * Moves a character onto a big sofa decoration along a route from routineParam.param.path,
 * transformed by TransformPoint, and then either has it sit for a while or lie down.
 * DecopartsRoutine picks the routine from actionType: SIT_FRONT and SIT_BACK both run SitRoutine
 * with a different flag, and LAG runs LagRoutine. Facing is chosen from that flag and from whether
 * the sofa reports IsTurned. OnFinished and OnDecopartsMoving restore the shadow, and OnFinished
 * also calls Finish on the sofa with useFlag, the character and index.
 */
using System.Collections;

using UnityEngine;


public class CharacterState_Decoparts_BigSofa : CharacterState_DecopartsBase
{
    // - メンバ変数 - /////////////////////////////////
    private BigSofa nyankoDeco = null;
    private BigSofa.ActionType actionType = BigSofa.ActionType.NUM;
    //! ルーチンパラメタ
    private BigSofa.RoutineParam routineParam;
    private BigSofa.RouteParam routeParam;

    // - メンバ関数 - /////////////////////////////////

    // コンストラクタ
    public CharacterState_Decoparts_BigSofa(
        Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_BigSofa)
    {
    }

    //! 終了時
    public override void OnFinished()
    {
        // The shadow is restored before Finish, and base teardown runs last, unlike the pond and
        // puddle states where the base runs first.
        RestoreShadow();

        // 終了する
        if (null != decoparts && null != routineParam)
        {
            ( (BigSofa)decoparts).Finish( routineParam.useFlag, character, routineParam.index);
        }

        // 基底
        base.OnFinished();
    }

    //! 移動アニメーション中
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if( null != decoparts)
        {
            // The sofa's scale and rotation are reset to identity before the base movement runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero);
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving());

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
    {
        routineParam = (BigSofa.RoutineParam)param_;
        nyankoDeco = decoparts.GetComponent<BigSofa>();

        // SIT_FRONT passes true as SitRoutine's resumed flag and SIT_BACK passes false, so in
        // SitRoutine that flag selects the front or back facing. Any other action type ends the
        // routine at once.
        switch (routineParam.actionType)
        {
            case BigSofa.ActionType.SIT_FRONT:
            {
                RunAsyncAndBlockedResume( SitRoutine( routineParam, true));
                yield return null;
            }
            break;
            case BigSofa.ActionType.SIT_BACK:
            {
                RunAsyncAndBlockedResume( SitRoutine( routineParam, false));
                yield return null;
            }
            break;
            case BigSofa.ActionType.LAG:
            {
                RunAsyncAndBlockedResume( LagRoutine( routineParam, resumed));
                yield return null;
            }
            break;
        }
        yield break;
    }

    //  座り
    private IEnumerator SitRoutine( BigSofa.RoutineParam param, bool resumed)
    {
        // ソファの横に移動
        GotoRunning( objManager.m_Coord + new Vector2Int(1,0));
        yield return null;

        GotoRunningLiner( TransformPoint( param.param.path[0]), true);
        yield return null;

        // 経路を走って移動
        for (int i = 1; i < param.param.path.Length - 1; ++i)
        {
            GotoRunningLinerNoNormalize( TransformPoint( param.param.path[i]));
            yield return null;
        }

        // Facing before the jump up: true and not turned gives BackRight, true and turned gives
        // Back, false and not turned gives Right, false and turned gives Left.
        if( resumed)
        {
            if (!nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            else
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }
        else
        {
            if (!nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
        }

        // ソファの上に移動
        PlayJumpMotionAsync( TransformPoint( param.param.path[param.param.path.Length - 1]),
                             DEFAULT_JUMP_SPEED,
                             DEFAULT_JUMP_HEIGHT);
        yield return null;

        //  ソファに座る
        PlayLoop( CharaAnime.Sit);

        // While seated, both flag values give the same facing: Left when not turned, Right when
        // turned.
        if( resumed)
        {
            if( ! nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        else
        {
            if( !nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }

        // 影をオフ
        HideShadow();

        yield return null;

        //  座る
        PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.param.path[param.param.path.Length - 1] - Vector3.up * 0.5f), 0.5f);
        yield return null;

        PlayLoop( CharaAnime.Sit);

        //  一定時間座り
        float time = UnityEngine.Random.Range( 5.0f, 10.0f);
        while( time > 0.0f)
        {
            time -= UnityEngine.Time.deltaTime;
            yield return null;
        }

        PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint( param.param.path[param.param.path.Length - 1]), 0.5f);
        yield return null;

        PlayLoop( CharaAnime.Wait);

        // 影をオン
        RestoreShadow();

        // Facing after standing: true and not turned gives Right, true and turned gives Left,
        // false and not turned gives Back, false and turned gives BackRight.
        if( resumed)
        {
            if( !nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
        }
        else
        {
            if( !nyankoDeco.IsTurned())
            {
                character.Direction = Character.DIRECTION.Back;
            }
            else
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
        }

        // ソファから降りる
        PlayJumpMotionAsync( TransformPoint( param.param.path[param.param.path.Length - 2]),
                             DEFAULT_JUMP_SPEED,
                             DEFAULT_JUMP_HEIGHT);
        yield return null;
    }

    //  寝そべり
    private IEnumerator LagRoutine( BigSofa.RoutineParam param, bool resumed)
    {
        // ソファの横に移動
        GotoRunning( objManager.m_Coord + new Vector2Int(1,0));
        yield return null;

        GotoRunningLiner( TransformPoint( param.param.path[0]), true);
        yield return null;

        // Unlike SitRoutine, every point is run to, including the last one, so there is no jump
        // onto the sofa.
        for (int i = 1; i < param.param.path.Length; ++i)
        {
            GotoRunningLinerNoNormalize( TransformPoint( param.param.path[i]));
            yield return null;
        }

        if( !nyankoDeco.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        // 座る
        PlayAnimeAndMoveAsync( CharaAnime.Sitdown, TransformPoint( param.param.path[param.param.path.Length - 1] - Vector3.up * 0.1f), -1.0f);
        yield return null;

        // loop
        PlayLoop( CharaAnime.Sleeping);

        //  一定時間寝そべる
        float time = UnityEngine.Random.Range( 2.5f, 5.0f);
        float timeWait = UnityEngine.Random.Range( 1.0f, 2.0f);
        while( time > 0.0f)
        {
            time -= UnityEngine.Time.deltaTime;
            yield return null;
        }

        // loop
        PlayLoop( CharaAnime.SleepingOpenEye);
        yield return null;

        time = 1.0f;
        while( time > 0.0f)
        {
            time -= UnityEngine.Time.deltaTime;
            yield return null;
        }

        // 立つ
        PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint( param.param.path[param.param.path.Length - 1]), -1.0f);
        yield return null;

        // Runs back through the path from Length - 2 down to 0. For example, with 3 points the
        // route back is 1 then 0.
        for (int i = param.param.path.Length - 2; i >= 0; --i)
        {
            GotoRunningLinerNoNormalize( TransformPoint( param.param.path[i]));
            yield return null;
        }
    }
}
