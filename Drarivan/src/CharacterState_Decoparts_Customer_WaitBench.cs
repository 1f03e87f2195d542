/*
 * A customer state for waiting on a bench. The customer runs to the map tile nearest the entry
 * point with tapping disabled, then faces the seat. Over actionTime seconds they slide from a
 * midway point onto the seat during the sit animation, then stay seated with no end of their own.
 * A tap opens the shop, and OnFinished frees the bench's seat flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 椅子待機
/// </summary>
public class CharacterState_Decoparts_Customer_WaitBench : CharacterState_DecopartsBase
{
    Bench.RoutineParam routineParam;

    public CharacterState_Decoparts_Customer_WaitBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Customer_WaitBench)
    {
    }

    protected override void TapReaction()
    {
        character.TapOpenShop();
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            var bench = decoparts as Bench;
            // Releases the seat flag so another customer can use it.
            bench.Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Bench.RoutineParam)param_;

        var basePosition = decoparts.transform.localPosition;
        var fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.actionPoint;
        // The slide starts partway toward the seat: with actionStartTiming 0.5 it begins halfway
        // between the entry point and the seat.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        // 店の側に移動.
        var pos = MapController.sInstance.GetNearCoord(fromPosition, 0.5f, 0.5f);
        GotoCustomerRunning(pos, Customer.TapDisableFlag);
        yield return null;

        // 顔の方向を調整する.
        var sitDirection = fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        // The character faces right when the seat lies to the right of the entry point.
        character.Direction = sitDirection;

        // 座る.
        animeManager.Play(CharaAnime.Sitdown, null);
        var time = 0.0f;
        var actionTime = routineParam.actionTime;
        // The sit moves from middlePosition to the seat over actionTime seconds; with actionTime 2
        // and one second elapsed it is halfway.
        while (time < actionTime)
        {
            time += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, time / actionTime));
            yield return null;
        }
        // On the final frame time/actionTime can pass 1; Vector3.Lerp clamps it, and the next
        // SetPosition snaps to the seat anyway.
        animeManager.PlayLoop(CharaAnime.Sit, false);

        // 座る姿勢の時に補正
        SetPosition(toPosition);

        // とりあえず座りっぱなし.
        while (true)
        {
            // The loop never exits by itself, so the state only ends when it is changed from
            // outside.
            yield return null;
        }
    }
}
