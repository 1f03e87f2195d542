/*
 * Runs a character through one of three routes at a tower decopart, chosen by the action type
 * stored at the parameter's index. The routes are climbing to an observation floor, going up to
 * the tower top and leaving by a jump and a balloon flight, or simply walking from entry to exit.
 * DecopartsRoutine caches the SkyTree component and the routine parameter in fields. OnFinished
 * later uses them to hide the balloon, finish the decopart with the parameter's mask and place the
 * character on the exit point. Each route step is a movement, wait or animation call followed by a
 * yield, and climbs and flights move the character by per-frame position interpolation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タワー状態クラス
/// </summary>
public class CharacterState_Decoparts_SkyTree : CharacterState_DecopartsBase
{
    /// <summary>
    /// デコパーツ
    /// </summary>
    private SkyTree m_Decoparts;

    /// <summary>
    /// ルーチンパラメータ
    /// </summary>
    private SkyTree.RoutineParam m_Param = null;

    public CharacterState_Decoparts_SkyTree(Character chara,CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SkyTree)
    {
    }

    /// <summary>
    /// The shadow is restored before base cleanup because the tower route hides it before its jump,
    /// and an early end would otherwise leave it hidden.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();

        if (m_Decoparts != null && m_Param != null)
        {
            // A state that ends during the ON_TOWER flight would leave the balloon shown, so it is
            // hidden here.
            if (m_Decoparts.m_ActionParams[m_Param.index].m_ActionType == SkyTree.ActionType.ON_TOWER)
            {
                m_Decoparts.ShowBalloon(m_Param, false);
            }

            m_Decoparts.Finish(m_Param.useMask);

            // The character is placed on the exit point whatever stage the route had reached.
            SetPosition(m_Decoparts.ExitPointList[m_Param.index]);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (m_Decoparts != null)
        {
            // Resets the decopart's scale and rotation to identity before the base moving handling
            // runs.
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = decoparts.GetComponent<SkyTree>();
        m_Param = (SkyTree.RoutineParam)param_;

        // Action types other than these three start no route, and the routine ends after one
        // yield.
        switch (m_Decoparts.m_ActionParams[m_Param.index].m_ActionType)
        {
            case SkyTree.ActionType.CLIMB:
                RunAsyncAndBlockedResume(_ClimbAction());
                break;

            case SkyTree.ActionType.ON_TOWER:
                RunAsyncAndBlockedResume(_OnTowerAction());
                break;

            case SkyTree.ActionType.GALLERY:
                RunAsyncAndBlockedResume(_GalleryAction());
                break;
        }

        yield return null;
    }

    #region Private Method

    /// <summary>
    /// アクション：展望フロア
    /// </summary>
    private IEnumerator _ClimbAction()
    {
        // This route reads InRoutePointList up to index 3, ActionPointList index 0 and
        // OutRoutePointList up to index 2, so those lists must be at least that long.
        GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[0], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[1], false);
        yield return null;

        float nowSec = 0f;
        float maxSec = m_Decoparts.m_ClimbSettingParam.climbSec;
        Vector3 fromPos = m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[1];
        Vector3 toPos = m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[2];

        SetLookDirection((Random.value < 0.5f) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_DOWN);
        PlayLoop(CharaAnime.Wait);

        // Climbs from InRoutePointList 1 to 2 over climbSec. Vector3.Lerp clamps its factor, so
        // the last frame lands exactly on the end point. For example, a climbSec of 2 puts the
        // character halfway after 1 second. A climbSec of 0 skips the loop.
        while (nowSec < maxSec)
        {
            nowSec += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPos, toPos, nowSec / maxSec));

            yield return null;
        }

        // After the climb, the character is moved straight to InRoutePointList 3 without walking.
        SetPosition(m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[3]);
        WaitAsync(Random.Range(0.5f, 1f));

        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].ActionPointList[0], false);
        yield return null;

        WaitAsync(Random.Range(1f, 5f));

        yield return null;

        // Integer Random.Range excludes maxAction, and the bound is drawn again on every check, so
        // the number of actions varies from minAction up to maxAction minus 1.
        for (int lp = 0; lp < Random.Range(m_Decoparts.m_ClimbSettingParam.minAction, m_Decoparts.m_ClimbSettingParam.maxAction); ++lp)
        {
            SetLookDirection((Random.value < 0.5f) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_DOWN);

            // An integer from 0 to 99 is drawn. Values under 20 crouch (20%), values from 20 to 39
            // look around (20%), and the remaining 60% play Glad.
            float action = Random.Range(0, 100);
            
            if (action < 20f)
            {
                // しゃがむ
                PlayAnimeAsync(CharaAnime.FarmCare, Random.Range(2, 5));

                yield return null;
            }
            else if (action < 40f)
            {
                // きょろきょろ
                for (int noticeCount = 0; noticeCount < Random.Range(2, 5); ++noticeCount)
                {
                    WaitAsync(Random.Range(0.5f, 1f));
                    yield return null;

                    SetLookDirection((Random.value < 0.5f) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_DOWN);
                }
            }
            else
            {
                // 楽しい
                PlayAnimeAsync(CharaAnime.Glad, Random.Range(2, 5));

                yield return null;
            }
        }

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[0], false);
        yield return null;

        SetLookDirection((Random.value < 0.5f) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_DOWN);
        WaitAsync(Random.Range(0.5f, 1f));

        yield return null;

        // The descent mirrors the climb, going from OutRoutePointList 0 to 1 over the same
        // climbSec.
        nowSec = 0f;
        maxSec = m_Decoparts.m_ClimbSettingParam.climbSec;
        fromPos = m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[0];
        toPos = m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[1];

        PlayLoop(CharaAnime.Wait);

        while (nowSec < maxSec)
        {
            nowSec += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPos, toPos, nowSec / maxSec));

            yield return null;
        }

        // Then runs to OutRoutePointList 2 and on to the exit point.
        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[2], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
        yield return null;
    }

    /// <summary>
    /// アクション：展望塔
    /// </summary>
    private IEnumerator _OnTowerAction()
    {
        // Entry and climb repeat the first steps of the climb route, but with no snap to
        // InRoutePointList 3 afterwards.
        GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[0], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[1], false);
        yield return null;

        float nowSec = 0f;
        float maxSec = m_Decoparts.m_ClimbSettingParam.climbSec;
        Vector3 fromPos = m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[1];
        Vector3 toPos = m_Decoparts.m_ActionParams[m_Param.index].InRoutePointList[2];

        SetLookDirection((Random.value < 0.5f) ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_DOWN);
        PlayLoop(CharaAnime.Wait);

        while (nowSec < maxSec)
        {
            nowSec += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPos, toPos, nowSec / maxSec));

            yield return null;
        }

        WaitAsync(Random.Range(0.5f, 1f));

        yield return null;

        // Visits every action point in order, 1 to 4 times, with the bound redrawn on each check.
        for (int lp = 0; lp < Random.Range(1, 5); ++lp)
        {
            foreach (var p in m_Decoparts.m_ActionParams[m_Param.index].ActionPointList)
            {
                GotoRunningLinerNoNormalize(p, false);
                yield return null;
            }
        }

        // Walks every out-route point except the last, which is kept as the landing target for the
        // jump below.
        for (int lp = 0; lp < m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList.Count - 1; ++lp)
        {
            GotoRunningLinerNoNormalize(m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[lp], false);
            yield return null;
        }

        WaitAsync(Random.Range(2.5f, 5f));

        yield return null;

        // The balloon is reset and the shadow hidden before the leap. The shadow is brought back
        // after the flight or by OnFinished or OnDecopartsMoving.
        m_Decoparts.RestorerBalloon();

        HideShadow();

        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        animeManager.Play(CharaAnime.Jump2);        
        
        Vector3 _from = GetPosition();
        Vector3 _to = m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList[m_Decoparts.m_ActionParams[m_Param.index].OutRoutePointList.Count - 1];

        // A quadratic curve whose control point is the midpoint raised by twice
        // Character.JumpVector, giving an arc from the current position to the last out-route
        // point.
        Bezier2 bezier = new Bezier2(_from, (_from + _to) * 0.5f + Character.JumpVector * 2f, _to);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

        float t = 0f;

        HideShadow();

        // The position follows the curve over the Jump2 clip length while the clip plays. The
        // factor is clamped to 0 to 1, so a clip that runs longer holds the character on the
        // landing point.
        while (animeManager.IsPlaying())
        {
            float _t = Mathf.Clamp01(t / time);

            SetPosition(bezier.GetPointAtTime(_t));
            t += Time.deltaTime;

            yield return null;
        }

        float current = 0f;
        float flyTime = 6f;
        // The flight runs for 6 seconds from the landing point to the exit point, both lowered by
        // one unit, and the balloon is moved with the character each frame. The time counter grows
        // after the yield, so the first frame sits at the start.
        Vector3 bezierFromPos = GetPosition() + (Vector3.down * 1.0f);
        Vector3 bezierToPos = m_Decoparts.ExitPointList[m_Param.index] + (Vector3.down * 1.0f);

        m_Decoparts.ShowBalloon(m_Param, true);

        PlayLoop(CharaAnime.Balloon);

        while (current < flyTime)
        {
            SetPosition(Vector3.Lerp(bezierFromPos, bezierToPos, current / flyTime));
            m_Decoparts.SetBalloon(m_Param, GetPosition());

            yield return null;

            current += Time.deltaTime;
        }

        RestoreShadow();

        // Adding the one unit back cancels the lowering, so the character ends exactly on the exit
        // point.
        SetPosition(bezierToPos + (Vector3.up * 1.0f));

        m_Decoparts.ShowBalloon(m_Param, false);

        PlayAnimeAsync(CharaAnime.Glad, 4);

        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
        yield return null;
    }

    /// <summary>
    /// アクション：ギャラリースペース
    /// </summary>
    private IEnumerator _GalleryAction()
    {
        // The gallery route only runs from the entry point to the exit point.
        GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], false);
        yield return null;

        GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false);
        yield return null;
    }

    /// <summary>
    /// Writes a fixed marker line to the Unity console.
    /// </summary>
    private void __DebugBlock()
    {
        Debug.Log("@@@@@ Block");
    }

    #endregion
}
