/*
 * Runs a character onto the chilled tofu decoparts to either sleep or sit, depending on the
 * routine's action type. Both paths enter from entryPoint, run to route point path[0], and jump up
 * to path[1], with points converted by TransformPoint. The character sinks there and stays for a
 * random time, then rises and jumps back to path[0]. Facing is mirrored when the decoparts is
 * turned. OnFinished releases the spot through Finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 商品用冷奴本体
/// </summary>
public class CharacterState_Decoparts_ProductTofuMain : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----
    private ProductTofuMain nyankoStatue;
    private ProductTofuMain.RoutineParam routineParam;
    private ProductTofuMain.RouteParam routeParam;
    private ProductTofuMain.ActionType actionType = ProductTofuMain.ActionType.NUM;

	//----- property -----

	//----- method -----
	// ステートコンストラクタ
	public CharacterState_Decoparts_ProductTofuMain(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProductTofuMain)
	{
	}

	// 終了
	public override void OnFinished()
	{
        RestoreShadow();

        // This only runs after DecopartsRoutine has stored routineParam.
        if (decoparts != null && routineParam != null)
        {
            ((ProductTofuMain)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

		base.OnFinished();
	}

    // 近づいてくる時点でこの関数が呼ばれる
    protected override IEnumerator OnDecopartsMoving()
    {
        // 初期化
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        // 親クラスの動き
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    // デコパーツのルーチン
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (ProductTofuMain.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<ProductTofuMain>();

        // Action types other than SLEEP and SIT start no routine.
        switch (routineParam.actionType)
        {
            case ProductTofuMain.ActionType.SLEEP:
                RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
                yield return null;
                break;

            case ProductTofuMain.ActionType.SIT:
                RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
                yield return null;
                break;
        }
    }

    // 寝るルーチン
    private IEnumerator SleepRoutine(ProductTofuMain.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        // The jump lands on path[1], the top point that both the sleep and sit poses are placed
        // on.
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        // SleepBegin lowers the character 0.1 units in local space before Sleeping loops.
        PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, TransformPoint(param.param.path[1] - Vector3.up * 0.1f));
        yield return null;
        animeManager.PlayLoop(CharaAnime.Sleeping, false);
        yield return null;

        // Sleeps for 10 to 15 seconds of frame time.
        float time = UnityEngine.Random.Range(10f, 15f);
        while (time > 0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        // SleepEnd moves the character back up to path[1] before it turns and jumps down.
        PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, TransformPoint(param.param.path[1]));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;
    }

    // 座るルーチン
    private IEnumerator SitRoutine(ProductTofuMain.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;
        
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;

        HideShadow();
        // Sitting lowers the character 0.2 units in local space, deeper than the 0.1 used for
        // sleeping, with the shadow hidden.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[1] - Vector3.up * 0.2f));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        HideShadow();
        animeManager.PlayLoop(CharaAnime.Sit, false);
        yield return null;

        float time = UnityEngine.Random.Range(4f, 6f);
        while (time > 0f)
        {
            time -= Time.deltaTime;
            // The integer Range returns 0 to 99, so 11 of 100 values shake on a given frame, and
            // each shake takes an extra 0.5 seconds off the 4 to 6 second sit.
            if (UnityEngine.Random.Range(0, 100) <= 10)
            {
                time -= 0.5f;
                HideShadow();
                PlayAnimeAsync(CharaAnime.SitShake, 3, false);
                yield return null;
            }

            HideShadow();
            animeManager.PlayLoop(CharaAnime.Sit, false);
            yield return null;
        }

        // Rises back to path[1] before the shadow returns.
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]));
        yield return null;
        RestoreShadow();

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        // Jumps back down to path[0], where the approach ended.
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;
    }
}
