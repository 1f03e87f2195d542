/*
 * Runs a character onto the rice cake decoparts to either sleep or sit, depending on the routine's
 * action type. Both paths enter from entryPoint and then follow local route points converted by
 * TransformPoint. Sleep moves the character to path[2] for 10 to 15 seconds and returns it to
 * path[0]. Sit runs the whole path, sits for 4 to 6 seconds with occasional shakes, and then runs
 * the path in reverse. Facing is mirrored when the decoparts is turned, and OnFinished releases
 * the spot through Finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 商品用餅本体
/// </summary>
public class CharacterState_Decoparts_ProductRiceCakeMain : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----
    private ProductRiceCakeMain nyankoStatue;
    private ProductRiceCakeMain.RoutineParam routineParam;
    private ProductRiceCakeMain.RouteParam routeParam;
    private ProductRiceCakeMain.ActionType actionType = ProductRiceCakeMain.ActionType.NUM;

	//----- property -----

	//----- method -----
	// ステートコンストラクタ
	public CharacterState_Decoparts_ProductRiceCakeMain(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProductRiceCakeMain)
	{
	}

	// 終了
	public override void OnFinished()
	{
        RestoreShadow();

        // This only runs after DecopartsRoutine has stored routineParam.
        if (decoparts != null && routineParam != null)
        {
            ((ProductRiceCakeMain)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (ProductRiceCakeMain.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<ProductRiceCakeMain>();
        
        // Action types other than SLEEP and SIT start no routine.
        switch (routineParam.actionType)
        {
            case ProductRiceCakeMain.ActionType.SLEEP:
                RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
                yield return null;
                break;

            case ProductRiceCakeMain.ActionType.SIT:
                RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
                yield return null;
                break;
        }
    }

    // 寝るルーチン
    private IEnumerator SleepRoutine(ProductRiceCakeMain.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // The sleep route uses path[0], path[1] and path[2], so it needs at least three points.
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // Moves to path[2] over 0.3 with the Sleeping animation and then loops that animation.
        PlayAnimeAndMoveAsync(CharaAnime.Sleeping, TransformPoint(param.param.path[2]), 0.3f);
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

        // Moves back to path[1] over 0.3, again with the Sleeping animation.
        PlayAnimeAndMoveAsync(CharaAnime.Sleeping, TransformPoint(param.param.path[1]), 0.3f);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;
    }

    // 座るルーチン
    private IEnumerator SitRoutine(ProductRiceCakeMain.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        // Runs along every route point in turn, ending on the last one.
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
        yield return null;

        HideShadow();
        // The 0.2 drop is subtracted before TransformPoint, so it is applied in the decoparts'
        // local space.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[2] - Vector3.up * 0.2f));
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

        // Sits for 4 to 6 seconds. The integer Range returns 0 to 99, so 11 of 100 values trigger
        // a shake on a given frame, and each shake takes an extra 0.5 seconds off.
        float time = UnityEngine.Random.Range(4f, 6f);
        while (time > 0f)
        {
            time -= Time.deltaTime;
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

        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[2]));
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

        // The path is reversed in a copy, so param.param.path keeps its order for later use, and
        // the character runs back to the first point.
        List<Vector3> reversedPath = new List<Vector3>(param.param.path);
        reversedPath.Reverse();

        GotoRunningLinerNoNormalize(TransformPoint(reversedPath.ToArray()), true);
        yield return null;
    }
}
