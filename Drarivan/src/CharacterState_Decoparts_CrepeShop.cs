/*
 * Seats a character at a crepe shop decoration and walks it back afterwards. It walks to a point
 * part-way toward the seat and plays a sit-down move onto the seat. It sits facing the shop's
 * center while the facility's cooking start time stays above zero and its wait list is not empty,
 * up to a random time. Then it stands back up to the middle point and walks to the entry. The
 * stored param lets OnFinished call Finish with useMask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// クレぽよのお店用
public class CharacterState_Decoparts_CrepeShop : CharacterState_DecopartsBase
{
    private CrepeShop.RoutineParam routineParam = null;
    private CrepeShop crepeShop = null;

    // コンストラクタ
    public CharacterState_Decoparts_CrepeShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_CrepeShop)
    { }

    public override void OnFinished()
    {
        base.OnFinished();

        // 装飾のFinish処理を念のためここで再度呼びだす
        if (decoparts != null && routineParam != null)
        {
            ((CrepeShop)decoparts).Finish(routineParam.useMask);
        }
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (CrepeShop.RoutineParam)param_;
        crepeShop = (CrepeShop)decoparts;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.sitPoint;

        // With sitStartTiming 0.8, entry (0,0,0) and seat (1,0,0) give (0.8,0,0), so the sit-down
        // move covers the last fifth of the way.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);       // 座る演出開始位置

        // 座るところに歩かせる
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        // 座る演出
        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
        yield return null;

        // 座る
        SetPosition(toPosition);
        SetLookDirection(decoparts.GetCenter());
        animeManager.PlayLoop(CharaAnime.Sit2, false);

        // The float Random.Range can return either bound.
        float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);                 // 座っている時間
        float time = 0.0f;

        // 座っている限り戻ってこない
        for (; !RequestingAbort()                                                                     // アボート(中断)要求あり
                && routineParam.facility.m_CookingStartTime > 0                                       // クッキング中
                && routineParam.facility.GetWaitItemList().Count > 0                                  // 次の注文あり
                && actionTime > time;                                                                 // 行動時間終了
        )
        {
            // Sitting ends as soon as any loop condition fails, e.g. when the wait list empties.
            // If one already fails on the first check, the character stands up at once.
            time += Time.deltaTime;

            yield return null;
        }

        // 立ち上がり演出
        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
        yield return null;

        // 戻ってくる
        SetPosition(middlePosition);

        // The stand-up move ends on the middle point, so this walk covers only the rest of the way
        // to the entry.
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
