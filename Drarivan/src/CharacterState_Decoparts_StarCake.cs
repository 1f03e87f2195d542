/*
 * Drives a character through a scripted act on a StarCake deco part, in one of two mirrored roles
 * picked by the routine parameter's action type. DecopartsRoutine stores the parameter, caches the
 * part's StarCake component and route, and runs the character to the entry point. It then hands
 * off to the role routine, which raises a role flag on the part before jumping up and clears it
 * after jumping back down. OnFinished passes the stored use flag and index back to the part, and
 * OnDecopartsMoving resets the part's scale and rotation.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_StarCake : CharacterState_DecopartsBase
{
    //----------------------------------------------
    // Member Variables
    //----------------------------------------------
    /// <summary>
    /// デコパーツ
    /// </summary>
    StarCake nyankoStatue;

    /// <summary>
    /// Set by DecopartsRoutine and read by OnFinished for its use flag and index; it is null until
    /// the routine has started, so OnFinished checks it before calling Finish.
    /// </summary>
    StarCake.RoutineParam routineParam;
    /// <summary>
    /// The route of the current run: path[0] is the spot the character starts from and returns to,
    /// and path[1] the spot it jumps up to, so it needs at least two entries.
    /// </summary>
    StarCake.RouteParam routeParam;

    //----------------------------------------------
    // Member Function
    //----------------------------------------------

    public CharacterState_Decoparts_StarCake(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarCake)
    {
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void OnFinished()
    {
        //影の設定リストア
        RestoreShadow();

        // Unlike the other deco states in these files, the part is released before base.OnFinished
        // runs rather than after it.
        if (decoparts != null && routineParam != null)
        {
            ((StarCake)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        //親の関数を呼び出す
        base.OnFinished();
    }

    /// <summary>
    /// 移動中
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            //ステートによってデコパーツが移動されないよう、移動してすぐステートを入れ替わるため
            //ここで移動、回転移動用の補正値を初期化しておく。
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    /// <summary>
    /// ルーチン
    /// </summary>
    /// <param name="param_"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (StarCake.RoutineParam)param_;
        // The component lookup here and the cast in OnFinished both read the same decoparts
        // object, so that object must be a StarCake.
        nyankoStatue = decoparts.GetComponent<StarCake>();
        routeParam = routineParam.routeParam;

        GotoRunningLinerNoNormalize(routineParam.entryPoint, false, 1.0f, false);

        yield return null;

        // Action types other than these two have no case, so for them the routine ends once the
        // character reaches the entry point.
        switch (routineParam.actionType)
        {
            case StarCake.ActionType.HIKOBOSHI:

                RunAsyncAndBlockedResume(HikoboshiRoutine(routineParam, resumed));

                yield return null;
                break;

            case StarCake.ActionType.ORIHIME:

                RunAsyncAndBlockedResume(OrihimeRoutine(routineParam, resumed));

                yield return null;
                break;
        }
    }

    /// <summary>
    /// 彦星ルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator HikoboshiRoutine(StarCake.RoutineParam param, bool resumed)
    {
        //初期の位置設定
        GotoRunningLiner(TransformPoint(routeParam.path[0]), false);

        yield return null;

        // とにかく、ユッタリ静かに佇む
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        yield return null;


        // The flag is raised before the jump up to path[1] and lowered only after the jump back to
        // path[0], so it stays set for the whole time on the part.
        nyankoStatue.SetHikoBoshiFlag(true);

        PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

        yield return null;


        // 会釈
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;


        //歌う
        int rnd = UnityEngine.Random.Range(0, 100);
        // Random.Range(0, 100) returns 0 to 99, so rnd <= 50 matches 51 of the 100 values: singing
        // is chosen 51% of the time and the hip dance 49%.
        if (rnd <= 50)
        {
            PlayAnimeAsync(CharaAnime.Sing, 3);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.HipDance);
            yield return null;
        }


        // 退場
        if (decoparts.IsTurned())
        {
            // The exit facing is the reverse of the greeting facing in both the turned and the
            // unturned case.
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;


        PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        nyankoStatue.SetHikoBoshiFlag(false);
    }

    /// <summary>
    /// 織姫ルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator OrihimeRoutine(StarCake.RoutineParam param, bool resumed)
    {
        //初期の位置設定
        GotoRunningLiner(TransformPoint(routeParam.path[0]), false);

        yield return null;

        // とにかく、ユッタリ静かに佇む
        if (decoparts.IsTurned())
        {
            // The facings mirror HikoboshiRoutine case by case: Back and BackRight swap here, and
            // so do Left and Right in the greeting and the exit.
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        yield return null;


        nyankoStatue.SetOrihimeFlag(true);

        PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

        yield return null;


        // 会釈
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;


        //歌う
        int rnd = UnityEngine.Random.Range(0, 100);
        if (rnd <= 50)
        {
            PlayAnimeAsync(CharaAnime.Sing, 3);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.HipDance);
            yield return null;
        }

        // 退場
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        yield return null;


        PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // Clearing the flag is the last step, so it happens only if the routine runs to this
        // point.
        nyankoStatue.SetOrihimeFlag(false);
    }
}
