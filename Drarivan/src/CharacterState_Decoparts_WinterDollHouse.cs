/*
 * Runs one character's visit to a WinterDollHouse. DecopartsRoutine stores the decoration, its
 * RoutineParam and random timing, turns the character away, then dispatches on actionType to one
 * of five action coroutines. Each action takes the house's animation lock, opens the door, walks
 * via actionRoute3[0] to thresholdPoint, closes the door and releases the lock, then walks
 * actionRoute1 inside. After its activity it waits for the house to allow exit and retraces the
 * same route back to the entry point. playing and the smog are on only while the character is
 * inside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_WinterDollHouse : CharacterState_DecopartsBase
{
    WinterDollHouse m_Decoparts = null;
    WinterDollHouse.RoutineParam m_Param = null;
    /// <summary>
    /// Length of the inside activity, drawn once per visit between minActionTime and maxActionTime;
    /// the float overload of Random.Range includes both ends.
    /// </summary>
    float m_ActionTime = 0f;
    /// <summary>
    /// Drawn as 0 or 1, since the int overload of Random.Range excludes the upper bound.
    /// </summary>
    int m_FoodId = 0;

    /// <summary>
    /// Copied from the param so the exit can walk back to, and snap onto, the point the visit
    /// started from.
    /// </summary>
    Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_WinterDollHouse(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WinterDollHouse) { }

    /// <summary>
    /// Finish is skipped when DecopartsRoutine never ran, since m_Decoparts and m_Param are only
    /// set there.
    /// </summary>
    public override void OnFinished() {
        base.OnFinished();
		RestoreShadow();
	    if (this.m_Decoparts != null && this.m_Param != null)
	    {
		    this.m_Decoparts.Finish(this.m_Param.useMask);
	    }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
		RestoreShadow();
		if (this.m_Decoparts != null)
	    {
		    this.m_Decoparts.transform.localScale = Vector3.one;
		    this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // Door, phenom object and window are returned to their reset state, since the
            // interrupted visit may have left them changed.
            this.m_Decoparts.ResetDoor();
            this.m_Decoparts.ResetPhenomObject();
            this.m_Decoparts.CloseWindow();
	    }
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}


    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
    {
        m_Decoparts = (WinterDollHouse)this.decoparts;
        m_Param = (WinterDollHouse.RoutineParam)param_;
        m_EntryPos = m_Param.entryPoint;
        m_ActionTime = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
        m_FoodId = UnityEngine.Random.Range(0, 2);

        // A turned house gets BackRight and an unturned one Back, followed by SetBack.
        if (m_Decoparts.IsTurned())
            character.Direction = Character.DIRECTION.BackRight;
        else
            character.Direction = Character.DIRECTION.Back;
        character.SetBack();
        yield return null;

        // Only the five listed action types start a coroutine; any other value ends the routine
        // after the facing step.
        switch (m_Param.actionType)
        {
            case WinterDollHouse.ActionType.KOTATSU:
                this.RunAsyncAndBlockedResume(_KotatsuAction(), null, null);
                break;
            case WinterDollHouse.ActionType.EAT:
                this.RunAsyncAndBlockedResume(_EatAction(), null, null);
                yield return null;
                break;
            case WinterDollHouse.ActionType.SLEEP:
                this.RunAsyncAndBlockedResume(_SleepAction(), null, null);
                yield return null;
                break;
            case WinterDollHouse.ActionType.FUN:
                this.RunAsyncAndBlockedResume(_FunAction(), null, null);
                yield return null;
                break;
            case WinterDollHouse.ActionType.ROOF:
                this.RunAsyncAndBlockedResume(_RoofAction(), null, null);
                yield return null;
                break;
        }
    }
    
    /// <summary>
    /// Climbs onto the roof: jumps to actionRoute2[0], cheers twice and triggers the snow slide,
    /// then jumps back and leaves.
    /// </summary>
    IEnumerator _RoofAction()
    {
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        animeManager.PlayLoop(CharaAnime.Wait);

        // Waits half a second, then takes the animation lock and waits until any running house
        // animation ends before the door opens.
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating())
            yield return null;

        // The door opens for the walk via actionRoute3[0] to thresholdPoint, and it closes and the
        // lock is released only after the character arrives there.
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        
        // playing and the smog stay on until the character is back at the start of actionRoute1 on
        // the way out.
        playing = true;
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        PlayJumpMotionAsync(m_Param.actionRoute2[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // Facing depends on the house's turn: Right when turned, Left otherwise; the way back uses
        // the opposite pair.
        if (m_Decoparts.IsTurned())
            character.Direction = Character.DIRECTION.Right;
        else
            character.Direction = Character.DIRECTION.Left;
        character.SetFront();
        yield return null;

        PlayAnimeAsync(CharaAnime.Glad, false);
        yield return null;

        PlayAnimeAsync(CharaAnime.Glad, false);
        yield return null;

        m_Decoparts.PlaySnowSlide();
        yield return null;

        // Idles for about 0.2 seconds of frame time after the slide before waiting to exit.
        float time = 0f;
        while (time < 0.2f)
        {
            PlayAnimeAsync(CharaAnime.Wait, false);
            yield return null;

            time += Time.deltaTime;
        }
        // The exit waits on the house: the lock is taken again, and the character stays until the
        // house stops animating and CanExitRoom reports true.
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        // Reverse reorders toActionPoints in place, so its first entry becomes the last point
        // walked on the way in. The jump lands there and the walk continues back along the route.
        toActionPoints.Reverse();
        if (m_Decoparts.IsTurned())
            character.Direction = Character.DIRECTION.Left;
        else
            character.Direction = Character.DIRECTION.Right;

        character.SetFront();
        yield return null;

        PlayJumpMotionAsync(toActionPoints[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;
        // The character is back at the start of actionRoute1 here, so playing and the smog switch
        // off before the door opens.
        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return null;
	    // SetPosition after the walk places the character exactly on m_EntryPos.
	    SetPosition(m_EntryPos);
        yield return null;
        // The door closes and the lock is released last, once the character is out.
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Sits at actionRoute2[0] with the F1_LEFT light on, alternates idle sitting and shaking for
    /// the action time, then stands. Entry and exit match _RoofAction.
    /// </summary>
    IEnumerator _EatAction()
    {
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating())
            yield return null;

        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        playing = true;
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        Vector3 fromPosition = GetPosition();
        Vector3 toPosition = m_Param.actionRoute2[0];
        // middlePosition is a quarter of the way from where the walk ended to the seat: from
        // (0,0,0) to (4,0,0) it is (1,0,0). The sit-down slides from here to the seat, and the
        // stand-up slides back.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 1 / 4f);
        Character.DIRECTION sitDirection = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        character.Direction = sitDirection;
        animeManager.Play(CharaAnime.Sitdown, null);

        float t = 0;
        float sitTime = 0.2f;
        // t / sitTime passes 1 on the last frame and Lerp clamps it there, and
        // SetPosition(toPosition) after the loop lands exactly on the seat. With 0.02 s frames, t
        // = 0.1 puts the character halfway.
        while (t < sitTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / sitTime));
    	    yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Sit);
        SetPosition(toPosition);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_LEFT);

        // Action
        t = 0f;
        var time = m_ActionTime;
        // The loop ends on the action time or as soon as RequestingAbort reports true. Each pass
        // adds only one frame's deltaTime to t, even when the pass also waits on an animation, so
        // m_ActionTime bounds the sum of those single-frame steps.
        while (t < time && !RequestingAbort())
        {
            // Values 0 to 2 out of 0..9, about 3 passes in 10, pick Sit2 with a two-second wait;
            // the other 7 play SitShake.
            switch (UnityEngine.Random.Range(0, 10))
            {
                case 0: case 1: case 2:
                    PlayLoop(CharaAnime.Sit2);
                    WaitForSecondWithRequestingAbort(2f);
                    yield return null;
                    break;
                default:
                    PlayAnimeAsync(CharaAnime.SitShake, 4);
                    yield return null;
                    break;
            }
            t += Time.deltaTime;
            yield return null;
        }


        // The phenom animation plays first, and CanExitRoom must report true before the character
        // stands.
        m_Decoparts.PlayPhenomAnimation();
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        // Faces back toward fromPosition, where the walk in ended, before sliding back to
        // middlePosition.
        SetLookDirectionLR(fromPosition);
        animeManager.Play(CharaAnime.Situp, null);

        t = 0f;
        sitTime = 0.25f;
        while (t < sitTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / sitTime));
            yield return null;
        }
        SetPosition(middlePosition);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_LEFT, false);

        // Walks actionRoute1 back from its end; the rest of the exit matches _RoofAction.
        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;



        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return null;
        SetPosition(m_EntryPos);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Sits at the kotatsu with the F2_LEFT light on. m_Param.index picks the pose: 1 uses Sitdown,
    /// Sit and Situp, and 0 uses Sitdown2 and Sit2 and switches KotatsuAct off while seated and on
    /// again afterward. Other index values set neither facing nor sit animation.
    /// </summary>
    IEnumerator _KotatsuAction()
    {
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating())
            yield return null;

        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        playing = true;
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;
        
        Vector3 fromPosition = GetPosition();
        Vector3 toPosition = m_Param.actionRoute2[0];
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 1 / 4f);

        // Index 1 faces sideways (Right when turned, Left when not) with SetFront; index 0 faces
        // Back when turned and BackRight when not, with SetBack.
        if (m_Decoparts.IsTurned())
        {
            if (m_Param.index == 1)
            {
                character.Direction = Character.DIRECTION.Right;
                character.SetFront();
            }

            if (m_Param.index == 0)
            {
                character.Direction = Character.DIRECTION.Back;
                character.SetBack();
            }
        }
        else
        {
            if (m_Param.index == 1)
            {
                character.Direction = Character.DIRECTION.Left;
                character.SetFront();
            }

            if (m_Param.index == 0)
            {
                character.Direction = Character.DIRECTION.BackRight;
                character.SetBack();
            }
        }

        yield return null;

        if (m_Param.index == 1)
        {
            animeManager.Play(CharaAnime.Sitdown, null);
        }

        if (m_Param.index == 0)
        {
            animeManager.Play(CharaAnime.Sitdown2, null);
        }

        float t = 0;
        float sitTime = 0.2f;
        while (t < sitTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, toPosition, t / sitTime));
            yield return null;
        }
        if (m_Param.index == 1)
            animeManager.PlayLoop(CharaAnime.Sit);
        if (m_Param.index == 0)
            animeManager.PlayLoop(CharaAnime.Sit2);
        SetPosition(toPosition);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_LEFT);
        if (m_Param.index == 0)
            m_Decoparts.KotatsuAct(false);

        // Action
        t = 0f;
        var time = m_ActionTime;
        // PlayLoop for the seat's pose is issued again each frame until the action time runs out
        // or an abort is requested.
        while (t < time && !RequestingAbort())
        {
            if (m_Param.index == 1)
                animeManager.PlayLoop(CharaAnime.Sit);
            if (m_Param.index == 0)
                animeManager.PlayLoop(CharaAnime.Sit2);
            t += Time.deltaTime;
            yield return null;
        }

        m_Decoparts.PlayPhenomAnimation();
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        SetLookDirectionLR(fromPosition);
        if (m_Param.index == 1)
            animeManager.Play(CharaAnime.Situp, null);
        // Seat 0 plays Sitdown2 again as its stand-up motion while sliding back.
        if (m_Param.index == 0)
            animeManager.Play(CharaAnime.Sitdown2, null);

        t = 0f;
        sitTime = 0.25f;
        while (t < sitTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, middlePosition, t / sitTime));
            yield return null;
        }
        SetPosition(middlePosition);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_LEFT, false);
        if (m_Param.index == 0)
            m_Decoparts.KotatsuAct(true);

        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;



        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return null;
        SetPosition(m_EntryPos);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Lies down at actionRoute2[0] with the F2_RIGHT light on and sleeps for m_ActionTime or until
    /// an abort is requested, then gets up at the point where the walk in ended.
    /// </summary>
    IEnumerator _SleepAction()
    {
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        animeManager.PlayLoop(CharaAnime.Wait);
        
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating())
            yield return null;

        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        playing = true;
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        Vector3 fromPosition = GetPosition();
        Vector3 toPosition = m_Param.actionRoute2[0];
        // FutonAct is false while SleepBegin plays and moves the character, and true once it is
        // lying down; the same pair wraps SleepEnd on the way out.
        m_Decoparts.FutonAct(false);
        PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, toPosition);

        yield return null;
        m_Decoparts.FutonAct(true);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_RIGHT);
        PlayLoop(CharaAnime.Sleeping);
        WaitForSecondWithRequestingAbort(m_ActionTime);
        yield return null;
        m_Decoparts.PlayPhenomAnimation();


        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        m_Decoparts.FutonAct(false);
        PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, fromPosition);
        yield return null;
        
        m_Decoparts.FutonAct(true);
        m_Decoparts.LightActive(WinterDollHouse.LIGHT.F2_RIGHT, false);

        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;


        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return null;
        SetPosition(m_EntryPos);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Plays at the end of actionRoute1 without moving to actionRoute2. For index 5, 6 or 7, it
    /// also lights the fire and F1_RIGHT for the stay and puts both out before leaving.
    /// </summary>
    IEnumerator _FunAction()
    {
        List<Vector3> toActionPoints = m_Param.actionRoute1;
        animeManager.PlayLoop(CharaAnime.Wait);
        
        yield return new WaitForSeconds(0.5f);
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating())
            yield return null;

        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_Param.thresholdPoint);
        yield return null;

        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        playing = true;
        m_Decoparts.SetSmog(true);
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        if(m_Param.index == 5 || m_Param.index == 6 || m_Param.index == 7)
        {
            m_Decoparts.FireAct(true);
            m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_RIGHT);
        }
        // Action
        float t = 0f;
        var time = m_ActionTime;
        while (t < time && !RequestingAbort())
        {
            // Of the values 0..9, four pick Sing, two Dance, two Turn, and 8 and 9 plain Wait. As
            // in _EatAction, t gains one frame's deltaTime per pass.
            switch (UnityEngine.Random.Range(0, 10))
            {
                case 0: case 3: case 4: case 5:
					PlayAnimeAsync(CharaAnime.Sing, 4);
                    break;
                case 1: case 6:
					PlayAnimeAsync(CharaAnime.Dance, 2);
                    break;
                case 2: case 7:
					PlayAnimeAsync(CharaAnime.Turn, 3);
                    break;
                default:
                    animeManager.Play(CharaAnime.Wait, null);
                    break;
            }
            t += Time.deltaTime;
            yield return null;
        }

        m_Decoparts.PlayPhenomAnimation();
        m_Decoparts.RequestLockAnimation();
        while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())
            yield return null;

        if (m_Param.index == 5 || m_Param.index == 6 || m_Param.index == 7)
        {
            m_Decoparts.FireAct(false);
            m_Decoparts.LightActive(WinterDollHouse.LIGHT.F1_RIGHT, false);
        }
        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;


        playing = false;
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        GotoRunningLinerNoNormalize(m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(m_EntryPos);
        yield return null;
        SetPosition(m_EntryPos);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

}
