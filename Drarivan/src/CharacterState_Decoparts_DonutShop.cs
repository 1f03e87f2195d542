/*
 * Moves a character onto a donut shop seat and keeps it seated while the shop's facility is
 * cooking and has waiting items, then walks it back out. DecopartsRoutine stores the routine
 * parameters in a field. OnFinished calls Finish on the shop with their useMask only when both the
 * decoration and those parameters are set, so a state that ends before the routine starts skips
 * that call.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_DonutShop : CharacterState_DecopartsBase
{
    private DonutShop.RoutineParam routineParam;
    private DonutShop donutShop;

    public CharacterState_Decoparts_DonutShop(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_DonutShop)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((DonutShop) decoparts).Finish(routineParam.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (DonutShop.RoutineParam) param_;
        donutShop = (DonutShop) decoparts;

        var basePosition = decoparts.transform.localPosition;
        var fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.sitPoint;
        // The stand-up point lies on the segment from entry to seat: for example, entry (0,0,0),
        // seat (2,0,0) and sitStartTiming 0.25 give (0.5,0,0).
        var middlePosition = Vector3.Lerp(
            fromPosition,
            toPosition,
            routineParam.sitStartTiming
        );

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);

        yield return null;

        SetPosition(toPosition);
        SetLookDirection(decoparts.GetCenter());
        animeManager.PlayLoop(CharaAnime.Sit2);

        var maxTime = Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
        const float startTime = 0f;
        var nowTime = startTime;

        // Any one failing condition ends the wait: an abort request, a cooking start time of zero
        // or less, an empty wait list, or the random time being reached.
        while (!RequestingAbort()
               && routineParam.facility.m_CookingStartTime > 0
               && routineParam.facility.GetWaitItemList().Count > 0
               && maxTime > nowTime)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }

        SetLookDirection(fromPosition);
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);

        yield return null;

        SetPosition(middlePosition);

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
