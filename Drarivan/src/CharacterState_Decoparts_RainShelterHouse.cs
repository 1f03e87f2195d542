/*
 * Runs a visit to a rain shelter house. It starts the rain and teru animations, then branches on
 * actionType: ENTERING goes inside, and SIT sits under the eaves, watches the rain and peeks
 * through the window. Any other type goes straight back to the entry point. The position at
 * routine start is saved so OnDecopartsMoving can put the character back there. The house's
 * animation lock is held while the door is used.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 雨宿りの小屋: 入口 0 の子は中に入って雨宿りし、入口 1 の子は軒下に座って雨を眺め、窓をのぞいてから帰る
/// </summary>
public class CharacterState_Decoparts_RainShelterHouse : CharacterState_DecopartsBase
{
    private RainShelterHouse m_House;
    private RainShelterHouse.RoutineParam m_Param;
    /// <summary>
    /// Set from GetPosition at the start of DecopartsRoutine; until then OnDecopartsMoving passes
    /// Vector3.zero to SetPosition.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_RainShelterHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_RainShelterHouse)
    {
    }

    /// <summary>
    /// Restores the shadow because _Entering hides it while seated, then returns the use mask to
    /// the house.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_House != null && m_Param != null)
        {
            m_House.Finish(m_Param.useMask);
        }
    }

    /// <summary>
    /// Puts the character back at its starting position and resets the door and window, so a move
    /// during the visit leaves neither open.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);
        RestoreShadow();
        if (m_House != null)
        {
            m_House.ResetDoor();
            m_House.CloseWindow();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (RainShelterHouse.RoutineParam)param_;
        m_House = (RainShelterHouse)decoparts;
        defaultPosition = GetPosition();

        // 雨が降り出す
        m_House.PlayRainDropAnimation();
        m_House.PlayTeruAnimation();
        // Covers the whole chosen action and is cleared before the walk back to the entry point.
        playing = true;
        if (m_Param.actionType == RainShelterHouse.ActionType.ENTERING)
        {
            // Each branch is followed by a yield, so the walk back starts only after that step.
            RunAsyncAndBlockedResume(_Entering(m_Param.enteringParams));
        }
        else if (m_Param.actionType == RainShelterHouse.ActionType.SIT)
        {
            RunAsyncAndBlockedResume(_Sitting(m_Param.sittingParams));
        }
        yield return null;
        playing = false;

        GotoWalkLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }

    private IEnumerator _Entering(RainShelterHouse.Entering p)
    {
        // Asks for the lock, then waits until the house stops animating before opening the door.
        // The lock is released after the door closes behind the character.
        m_House.RequestLockAnimation(true);
        while (m_House.IsAnimating())
        {
            yield return null;
        }
        m_House.OpenDoor();
        character.SetBack();
        GotoRunningLinerNoNormalize(p.thresholdPoint);
        yield return null;
        GotoRunningLinerNoNormalize(p.stayPoint);
        yield return null;
        m_House.CloseDoor();
        m_House.RequestLockAnimation(false);
        // The light and smoke are switched on as the character settles inside.
        m_House.SetLight(true);
        m_House.SetSmog(true);

        HideShadow();
        // Both Sitdown here and Situp later take sitTime to move between the stay point and the
        // sit point.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, p.sitPoint, p.sitTime);
        yield return null;
        PlayLoop(CharaAnime.Sit);
        // Each stay second the house may play one of its own animations.
        for (int sec = Random.Range(p.minStaySec, p.maxStaySec + 1); sec > 0 && !RequestingAbort(); --sec)
        {
            // sec comes from the int overload of Random.Range, whose upper bound is exclusive, so
            // the +1 makes maxStaySec reachable. Example: 3 and 5 give 3, 4 or 5 seconds, with one
            // PlayAnimation call per second.
            m_House.PlayAnimation();
            WaitForSecondWithRequestingAbort(1f);
            yield return null;
        }

        // Locks again and waits until the house has stopped animating and also reports CanExitRoom
        // before the character stands up.
        m_House.RequestLockAnimation(true);
        while (m_House.IsAnimating() || !m_House.CanExitRoom())
        {
            yield return null;
        }
        PlayAnimeAndMoveAsync(CharaAnime.Situp, p.stayPoint, p.sitTime);
        yield return null;
        RestoreShadow();

        // The door is reopened for the exit and the character turns to the front to walk out.
        m_House.OpenDoor();
        character.SetFront();
        GotoRunningLinerNoNormalize(p.thresholdPoint);
        yield return null;
        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        // The door closes and the lock is released only after the character reaches the entry
        // point.
        m_House.CloseDoor();
        m_House.RequestLockAnimation(false);
    }

    private IEnumerator _Sitting(RainShelterHouse.Sitting p)
    {
        // The character walks to the threshold, faces the seat horizontally, then slides onto it
        // with Sitdown.
        GotoWalkLinerNoNormalize(p.thresholdPoint);
        yield return null;
        SetLookDirectionLR(p.sitPoint);
        character.SetFront();
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, p.sitPoint);
        yield return null;

        // 軒下で雨を眺める; the rain drips at random intervals while the character watches.
        PlayLoop(CharaAnime.Sit);
        for (float t = Random.Range(p.minViewSec, p.maxViewSec + 1); t > 0f && !RequestingAbort(); )
        {
            // Same timing as the bus stop: each drip takes away a whole interval, so the view can
            // run over by up to one interval.
            float interval = Random.Range(m_Param.minRainDropInterval, m_Param.maxRainDropInterval);
            WaitForSecondWithRequestingAbort(interval);
            yield return null;
            m_House.PlayRainDropAnimation();
            t -= interval;
        }
        PlayAnimeAndMoveAsync(CharaAnime.Situp, p.thresholdPoint);
        yield return null;

        // 窓から中をのぞく (the window points are stored in the house's local space)
        if (!RequestingAbort())
        {
            // Window points are converted with TransformPoint; the threshold and sit points are
            // used as given.
            GotoWalkLinerNoNormalize(TransformPoint(new Vector3[] { p.windowFromPoint, p.windowThresholdPoint, p.windowToPoint }));
            yield return null;
            character.SetBack();
            m_House.OpenWindow();
            PlayAnimeAsync(CharaAnime.GladMute, 2);
            yield return null;
            m_House.CloseWindow();
            GotoWalkLinerNoNormalize(TransformPoint(new Vector3[] { p.windowThresholdPoint, p.windowFromPoint }));
            yield return null;
        }
    }
}
