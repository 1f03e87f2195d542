/*
 * Sends a customer to a bench decoration, seats it and keeps it sitting until the state is ended
 * from outside. Tapping it calls TapOpenShop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 客引き待ちベンチ用
public class CharacterState_Decoparts_Customer_WaitWhiteBench : CharacterState_DecopartsBase
{
    private WhiteBench.RoutineParam     routineParam = null;


    // コンストラクタ
    public CharacterState_Decoparts_Customer_WaitWhiteBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Customer_WaitWhiteBench)
    {}

    protected override void TapReaction()
    {
        character.TapOpenShop();
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 装飾のFinish処理を念のためここで再度呼びだす
        if(decoparts != null && routineParam != null)
        {
            ((WhiteBench)decoparts).Finish(routineParam.useMask);
        }
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (WhiteBench.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.sitPoint;

        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);       // 座る演出開始位置
        
        // GotoCustomerRunning takes a map coordinate, so the entry point is first turned into the
        // nearest one.
        Vector2Int pos = MapController.sInstance.GetNearCoord(fromPosition, 0.5f, 0.5f);
        GotoCustomerRunning(pos, Customer.TapDisableFlag);
        yield return null;

        // 座る演出
        SetDirection(false);
        animeManager.Play(CharaAnime.Sitdown, null);

        float time = 0.0f;
        while (time < routineParam.sitTime)
        {
            time += Time.deltaTime;
            // Slides from the middle point to the seat over sitTime. Lerp clamps the overshoot of
            // the last frame, and a sitTime of 0 or less skips the slide.
            SetPosition(Vector3.Lerp(middlePosition, toPosition, time / routineParam.sitTime));
            yield return null;
        }
        // 座る
        SetPosition(toPosition);
        animeManager.PlayLoop(CharaAnime.Sit, false);

        // Never exits, so the routine never finishes by itself; OnFinished later releases the
        // bench through Finish(useMask).
        while (true)
        {
            yield return null;
        }
    }
}
