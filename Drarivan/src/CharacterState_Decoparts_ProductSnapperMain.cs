/*
 * Sends a character onto the snapper decoparts to wait there and dance at random. The character
 * runs to entryPoint and then to the route's first point, jumps up to the second point, and idles
 * for a random time from timeMin to timeMax. It then jumps back down to the first point. Facing
 * directions are mirrored when the decoparts is turned. OnFinished releases the spot through
 * Finish once the routine parameters are known.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 商品用スナッパー本体
/// </summary>
public class CharacterState_Decoparts_ProductSnapperMain : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----
    private ProductSnapperMain nyankoStatue;
    private ProductSnapperMain.RoutineParam routineParam;
    private ProductSnapperMain.RouteParam routeParam;
    private ProductSnapperMain.ActionType actionType = ProductSnapperMain.ActionType.NUM;

	//----- property -----

	//----- method -----
	// ステートコンストラクタ
	public CharacterState_Decoparts_ProductSnapperMain(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProductSnapperMain)
	{
	}

	// 終了
	public override void OnFinished()
	{
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((ProductSnapperMain)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (ProductSnapperMain.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<ProductSnapperMain>();

        // Only the IN action type starts a routine, and any other type does nothing.
        switch (routineParam.actionType)
        {
            case ProductSnapperMain.ActionType.IN:
                RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                yield return null;
                break;
        }
    }

    // IN演出
    private IEnumerator InRoutine(ProductSnapperMain.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint, true);
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;

        // Faces BackRight for the jump, or Back when turned, then faces sideways while waiting on
        // top.
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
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
        
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        // The waiting time is drawn from timeMin to timeMax and counts frame time only, including
        // frames spent on the extra animations.
        float time = UnityEngine.Random.Range(param.timeMin, param.timeMax);
        while (time > 0f)
        {
            time -= Time.deltaTime;

            // The integer Range returns 0 to 99. Values 0 to 1 play HipDance, 2 to 3 play Glad, 4
            // to 5 play FastDance, and the rest only keep the Wait loop, so each dance has 2
            // chances in 100 per frame.
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand <= 1)
            {
                PlayAnimeAsync(CharaAnime.HipDance, false);
                yield return null;
            }
            else if (rand <= 3)
            {
                PlayAnimeAsync(CharaAnime.Glad, 3, false);
                yield return null;
            }
            else if (rand <= 5)
            {
                PlayAnimeAsync(CharaAnime.FastDance, 3, false);
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Wait, false);
            yield return null;
        }

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        // Jumps from path[1] back down to path[0], facing the way opposite to the waiting
        // direction.
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;
    }
}
