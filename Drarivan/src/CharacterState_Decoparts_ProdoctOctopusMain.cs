/*
 * Drives a character through the octopus decoparts: it runs to the entry point, then chains the
 * CRIME, WAIT and SLIDE actions and ends at the exit point. DecopartsRoutine loops on an action
 * type. Each sub-routine reads its route from the decoparts through GetRouteParam and writes
 * nextType as its last step, which picks the next loop pass. WAIT sinks and tilts the character
 * onto the slide's first point. SLIDE then moves it point by point along the SLIDE route with
 * interpolated tilt. OnFinished hands the character back through Finish and clears any leftover
 * tilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ノベルティ章置物
/// </summary>
public class CharacterState_Decoparts_ProdoctOctopusMain : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----
    private ProdoctOctopusMain nyankoStatue;
    private ProdoctOctopusMain.RoutineParam routineParam;
    private ProdoctOctopusMain.RouteParam routeParam;
    /// <summary>
    /// Each sub-routine writes this as its last step, and the action loop reads it. NUM ends the
    /// loop. Because it starts at NUM, an action type that no case matches also ends the loop.
    /// </summary>
    private ProdoctOctopusMain.ActionType nextType = ProdoctOctopusMain.ActionType.NUM;

    /// <summary>
    /// WaitRoutine lowers the character by this much, to 0.2 units below the slide route's first
    /// point.
    /// </summary>
    private Vector3 offset = Vector3.up * 0.2f;
    /// <summary>
    /// Duration passed to each of the two stand-up MoveRotateLinearAsync calls after the slide.
    /// </summary>
    private float standUpTime = 3f;
    /// <summary>
    /// Scales route angles to SetRotate values, so a route angle of 30 becomes a rotation of 3.
    /// </summary>
    private float anglePer = 0.1f;

    //----- property -----

    //----- method -----
	public CharacterState_Decoparts_ProdoctOctopusMain(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProdoctOctopusMain)
	{
	}

	// 終了
	public override void OnFinished()
	{
        RestoreShadow();

        // routineParam is set only once DecopartsRoutine has run, so a state that finishes during
        // the approach skips Finish.
        if (decoparts != null && routineParam != null)
        {
            ((ProdoctOctopusMain)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        // Clears any tilt that WaitRoutine or SlideRoutine left when the state ended part-way
        // through.
        SetRotate(0f);
		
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
        // The cast throws if param_ is not this decoparts' RoutineParam.
        routineParam = (ProdoctOctopusMain.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<ProdoctOctopusMain>();

        routeParam = routineParam.routeParam;
        // entryPoint is used as given, while the route points below go through TransformPoint.
        GotoRunningLinerNoNormalize(routineParam.entryPoint);

        yield return null;

        ProdoctOctopusMain.ActionType type = routineParam.actionType;

        while (type != ProdoctOctopusMain.ActionType.NUM)
        {
            switch (type)
            {
                case ProdoctOctopusMain.ActionType.CRIME:
                    RunAsyncAndBlockedResume(CrimeRoutine(routineParam, resumed));
                    yield return null;
                    break;

                case ProdoctOctopusMain.ActionType.WAIT:
                    RunAsyncAndBlockedResume(WaitRoutine(routineParam, resumed));
                    yield return null;
                    break;

                case ProdoctOctopusMain.ActionType.SLIDE:
                    RunAsyncAndBlockedResume(SlideRoutine(routineParam, resumed));
                    yield return null;
                    break;
            }

            type = nextType;
        }
    }

    private IEnumerator CrimeRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
    {
        // クリームの元に移動
        routeParam = nyankoStatue.GetRouteParam(ProdoctOctopusMain.ActionType.CRIME);
        GotoRunningLinerNoNormalize(TransformPoint(routeParam.path), true);

        yield return null;

        nextType = ProdoctOctopusMain.ActionType.WAIT;
    }

    private IEnumerator WaitRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
    {
        // WAIT reads the SLIDE route so that the character settles on that route's first point,
        // where the first slide segment starts.
        routeParam = nyankoStatue.GetRouteParam(ProdoctOctopusMain.ActionType.SLIDE);

        // アニメ系
        float total = 0.5f;
        float totalTime = 0;
        Vector3 pos = TransformPoint(routeParam.path[0]);
        GotoRunningLinerNoNormalize(pos, true);
        yield return null;

        animeManager.SetActiveShadow(false);
        animeManager.Play(CharaAnime.Sitdown);
        // Over 0.5 seconds the character sinks by offset and tilts toward angle[0] times anglePer,
        // mirrored when the decoparts is turned. With angle[0] at 20 and 0.25 seconds gone, the
        // fraction is 0.5, tickAngle is 10 and SetRotate gets 1.
        while (total > totalTime)
        {
            totalTime += Time.deltaTime;
            // The clamp makes the last frame land exactly on the lowered position and the full
            // angle.
            if (totalTime >= total)
            {
                totalTime = total;
            }
            Vector3 tickPos = Vector3.Lerp(pos, pos - offset, totalTime / total);

            float tickAngle = 0f;
            if (!decoparts.IsTurned())
            {
                tickAngle = routeParam.angle[0] * (totalTime / total);
            }
            else
            {
                tickAngle = -routeParam.angle[0] * (totalTime / total);
            }

            SetPosition(tickPos);
            SetRotate(tickAngle * anglePer);

            yield return null;
        }

        PlayLoop(CharaAnime.Sit);

        nextType = ProdoctOctopusMain.ActionType.SLIDE;
    }

    private IEnumerator SlideRoutine(ProdoctOctopusMain.RoutineParam param, bool resumed)
    {
        routeParam = nyankoStatue.GetRouteParam(ProdoctOctopusMain.ActionType.SLIDE);

        // Each segment runs from path[index - 1] to path[index]. The loop ends with index equal to
        // path.Length, so path[index - 1] below is the last point.
        int index = 1;

        float total = 0.2f;
        float totalTime = 0;

        // カーブ移動
        while (routeParam.path.Length > index)
        {
            totalTime += Time.deltaTime;
            if (totalTime >= total)
            {
                totalTime = total;
            }

            // Interpolation happens in the route's local space and the result is converted at
            // SetPosition.
            Vector3 tickPos = Vector3.Lerp(routeParam.path[index - 1], routeParam.path[index], totalTime / total);

            float tickAngle = 0f;
            if (!decoparts.IsTurned())
            {
                // For example with angles 10 then 30 the segment runs from 10 to 30, since the
                // start term is angle[index - 1].
                tickAngle = (routeParam.angle[index] - routeParam.angle[index - 1]) * (totalTime / total) + routeParam.angle[index - 1];
            }
            else
            {
                tickAngle = (-routeParam.angle[index] - -routeParam.angle[index - 1]) * (totalTime / total) + -routeParam.angle[index - 1];
            }

            SetPosition(TransformPoint(tickPos));
            SetRotate(tickAngle * anglePer);
            yield return null;

            // Each finished segment starts the next one 0.01 seconds shorter, so the segments take
            // 0.2, 0.19, 0.18 seconds and so on.
            if (total <= totalTime)
            {
                total -= 0.01f;
                totalTime = 0;
                index++;
            }
        }

        PlayLoop(CharaAnime.Sit);
        // The character stays on the last point while rotating back to zero over standUpTime, once
        // in the Sit pose and once in Situp.
        MoveRotateLinearAsync(TransformPoint(routeParam.path[index - 1]), 0f, standUpTime);
        yield return null;

        PlayLoop(CharaAnime.Situp);
        MoveRotateLinearAsync(TransformPoint(routeParam.path[index - 1]), 0f, standUpTime);
        yield return null;

        SetRotate(0f);
        PlayAnimeAsync(CharaAnime.Glad, false);
        yield return null;

        GotoRunningLinerNoNormalize(param.exitPoint, true);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        yield return null;

        // Brings back the shadow hidden in WaitRoutine, and NUM stops the action loop.
        animeManager.SetActiveShadow(true);
        nextType = ProdoctOctopusMain.ActionType.NUM;
    }
}
