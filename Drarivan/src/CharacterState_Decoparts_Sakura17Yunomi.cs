/*
 * Scripts a character's visit to the Sakura17Yunomi decoration: jump in, sit for a random time,
 * stand up and jump back out. DecopartsRoutine reads RoutineParam, and only the IN action starts
 * InRoutine; any other action type ends the routine with no movement. InRoutine uses path[0] of
 * param.param as the jump and ripple point and the last path point as the standing spot,
 * converting each through TransformPoint. OnFinished hands useFlag and index back to the part when
 * routineParam was stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// こちら表示領域No.17【さくら】のデコパーツ状態
/// </summary>
#region CharacterState_Decoparts_Sakura17Yunomi
public class CharacterState_Decoparts_Sakura17Yunomi : CharacterState_DecopartsBase
{
    #region MEMBER_VARIABLES

    Sakura17Yunomi nyankoStatue = null;

    Sakura17Yunomi.RoutineParam routineParam = null;

    Sakura17Yunomi.RouteParam routeParam = null;

    // アクション処理フラグ
    Sakura17Yunomi.ActionType actionType = Sakura17Yunomi.ActionType.NUM;

    #endregion // MEMBER_VARIABLES

    #region FOR_STATE_USER

    public CharacterState_Decoparts_Sakura17Yunomi(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Sakura17Yunomi)
    {
    }
    public override void OnFinished()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            if (routineParam != null)
            {
                (decoparts as Sakura17Yunomi).Finish(routineParam.useFlag, character,routineParam.index);
            }
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    #endregion // FOR_STATE_USER
    #region FOR_STATE_INTERNAL

    /******** STATE_DECOPART_SAKURA17YUNOMI フェーズ *******/
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //ここに各デコパーツについてのキャラの動きを記述する。

        routineParam = (Sakura17Yunomi.RoutineParam)param_;

        // InRoutine calls IsTurned, InstantiateRipple and SetLeafFlag on this component, so it
        // must be fetched before that coroutine starts.
        nyankoStatue = decoparts.GetComponent<Sakura17Yunomi>();

        // アクション設定
        Sakura17Yunomi.ActionType action = routineParam.actionType;
        switch (action)
        {
            // アクション：ジャンプして入る
            case Sakura17Yunomi.ActionType.IN:
                // 入る処理開始
                RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null, null);
                yield return null;
                break;

            default:
                break;
        }
    }
    private IEnumerator InRoutine(Sakura17Yunomi.RoutineParam param, bool resumed)
    {
        // 移動の設定
        GotoRunningLinerNoNormalize(param.entryPoint, true);
        yield return null;

        //向き設定（表示オブジェクトが反転しているかで向きを決める）
        if (!nyankoStatue.IsTurned())
        {
            // Facing follows the turned state: not turned faces Back, turned faces BackRight;
            // after the jump it switches the same way to Left or Right.
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        // 波紋の生成
        nyankoStatue.InstantiateRipple(TransformPoint(param.param.path[0]), 2.0f);
        nyankoStatue.SetLeafFlag(true);

        // キャラクターを移動させながらジャンプ
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]));
        yield return null;

        // 向き再設定
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // 影を隠す
        HideShadow();

        // キャラクター座る移動のモーションに入る
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[param.param.path.Length - 1] - (Vector3.up * 0.4f)));
        yield return null;


        // 座りループ
        PlayLoop(CharaAnime.Sit);
        yield return null;

        // 座っている時間の設定
        float time = Random.Range(param.timeMin, param.timeMax);

        // 座っている時間が過ぎるまで待つ
        while (time > 0.0f)
        {
            // Counts down the sit time by frame time; the float Random.Range includes both bounds,
            // so timeMin 3 and timeMax 5 give a 3 to 5 second sit, and a value of zero or less
            // never enters this loop.
            time -= Time.deltaTime;
            yield return null;
        }

        // 立ち上がるモーションで立ち位置へ戻す
        Vector3 stand = TransformPoint(param.param.path[param.param.path.Length - 1]);
        // Both the Sitdown target and this snap point sit 0.4 units below the last path point, so
        // with that point at y = 1.0 the character sits at y = 0.6 and the Situp move climbs back
        // to y = 1.0.
        SetPosition(stand - (Vector3.up * 0.4f));
        HideShadow();
        PlayAnimeAndMoveAsync(CharaAnime.Situp, stand);
        yield return null;

        // ジャンプエントリーポイントに戻る処理
        RestoreShadow();
        // The return ripple passes 0.2 where the entry ripple passed 2.0, and the leaf flag set on
        // entry is cleared here.
        nyankoStatue.InstantiateRipple(TransformPoint(param.param.path[0]), 0.2f);
        nyankoStatue.SetLeafFlag(false);
        // The jump back targets entryPoint as given, without TransformPoint, matching how the run
        // at the start of InRoutine used it.
        PlayJumpMotionAsync(param.entryPoint);

        yield return null;
    }

    #endregion  // FOR_STATE_INTERNAL
}
#endregion // CharacterState_Decoparts_Sakura17Yunomi
