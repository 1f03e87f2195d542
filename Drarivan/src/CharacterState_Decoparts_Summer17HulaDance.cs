/*
 * Drives one character through a hula dance event around a Summer17HulaDance decoration, as a
 * guest who watches or as a dancer who walks in or jumps in. DecopartsRoutine casts the start
 * parameter, caches the statue component and picks one of three routines by action type. Each
 * routine follows the same steps. It walks to the statue, registers with AddWaitChara and a guest
 * or dancer count, then waits until the statue passes each of READY, START, DANCE and END in turn.
 * It finishes by leaving along its path. OnFinished hands the stored parameter back to the
 * decoration so it can release the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Summer17HulaDance : CharacterState_DecopartsBase
{
    /// <summary>
    /// Statue component found on the decoration when the routine starts; every routine polls it for
    /// state and facing.
    /// </summary>
    private Summer17HulaDance nyankoStatue = null;
    /// <summary>
    /// Start parameter kept for OnFinished; it stays null if DecopartsRoutine never ran, which
    /// suppresses the Finish call.
    /// </summary>
    private Summer17HulaDance.RoutineParam routineParam = null;
    private Summer17HulaDance.RouteParam routeParam = null;
    private Summer17HulaDance.ActionType actionType = Summer17HulaDance.ActionType.NUM;

    public CharacterState_Decoparts_Summer17HulaDance(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Summer17HulaDance)
    {
    }
    /// <summary>
    /// Restores the shadow and, only when a routine was started, returns the use flag and slot
    /// index to the decoration before the base teardown.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            ((Summer17HulaDance)decoparts).Finish(routineParam.useFlag,character,routineParam.index);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Restores the shadow and resets the decoration's local scale to one and rotation to zero
    /// before the base moving handler runs, so the decoration is not left scaled or rotated.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if(decoparts!=null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// The cast assumes param_ is a Summer17HulaDance.RoutineParam, and GetComponent assumes the
    /// decoration carries that component; an action type outside the three cases ends the routine
    /// at once.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Summer17HulaDance.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<Summer17HulaDance>();

        switch (routineParam.actionType)
        {
            case Summer17HulaDance.ActionType.GUEST: RunAsyncAndBlockedResume(GuestRoutine(routineParam, resumed)); yield return null; break;
            case Summer17HulaDance.ActionType.DANCER: RunAsyncAndBlockedResume(DancerRoutine(routineParam, resumed)); yield return null; break;
            case Summer17HulaDance.ActionType.DANCER_JUMP: RunAsyncAndBlockedResume(DancerJumpRoutine(routineParam, resumed)); yield return null; break;
        }

    }

    /// <summary>
    /// Guest path. It runs to the entry point, then path[0], then path[1], where it watches and
    /// waits for the statue's states. It then walks back to path[0], so path needs at least two
    /// points.
    /// </summary>
    private IEnumerator GuestRoutine(Summer17HulaDance.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
        yield return null;

        // Registers as a waiting character and a guest before the state waits, so the statue can
        // count this character.
        nyankoStatue.AddWaitChara(character);
        nyankoStatue.AddGuestCount();
        // Whenever IsTurned is true, each facing choice in this file swaps to its mirror
        // (BackRight becomes Back, Left becomes Right), so the character matches the statue's
        // orientation.
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        while(!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.READY))
        {
            yield return null;
        }
        // If the event failed after READY, the guest faces the statue side, plays Heartbroken for
        // 2 seconds and stops without adding any wait counts or walking back.
        if(nyankoStatue.CheckState(Summer17HulaDance.STATE.FAILED))
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayLoop(CharaAnime.Heartbroken);
            yield return null;
            WaitForSecondWithRequestingAbort(2.0f);
            yield return null;
            yield break;
        }
        // Unlike the dancers, the guest adds its first wait count only after READY has passed,
        // then one before each of DANCE and END.
        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.START))
        {
            yield return null;
        }

        nyankoStatue.AddWaitCount();
        // While the dance runs, a countdown of 1 to 5 seconds fires a GladMute2 reaction and
        // restarts. For example, with 3.0 s and 0.016 s frames, it fires after about 188 frames.
        float time = Random.Range(1.0f, 5.0f);
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.DANCE))
        {
            time -= Time.deltaTime;
            if(time<=0.0f)
            {
                time = Random.Range(1.0f, 5.0f);
                PlayAnimeAsync(CharaAnime.GladMute2);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            yield return null;
        }
        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.END))
        {
            yield return null;
        }
        GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
        yield return null;
    }

    /// <summary>
    /// Dancer path. The first three path points lead in to the dance spot, and any points after
    /// index 2 lead out, so path needs at least three points. It performs three rounds of the
    /// routine, then waits for the DANCE and END states.
    /// </summary>
    private IEnumerator DancerRoutine(Summer17HulaDance.RoutineParam param, bool resumed)
    {
        // Split point of the path: indices 0 to 2 lead in and the rest lead out.
        int length = 3;
        GotoRunningLiner(param.entryPoint);
        yield return null;

        for (int i = 0; i < length; i++)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }

        nyankoStatue.AddWaitChara(character);
        nyankoStatue.AddDancerCount();
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        // Dancers add a wait count before every state wait, four in all: READY, START, DANCE and
        // END.
        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.READY))
        {
            yield return null;
        }

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.START))
        {
            yield return null;
        }

        // Three rounds of the choreography, started only after the statue passes START.
        for (int i = 0; i < 3; i++)
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayLoop(CharaAnime.Wait);
            yield return null;

            // Each round has three beats. In each beat, the dancer plays Glad if param.index falls
            // in that beat's group (1–2, 3–5 or 6–7); otherwise it waits 0.5 s. For example, index
            // 4 waits 0.5 s, plays Glad, then waits 0.5 s, so dancers react one after another. An
            // index outside 1 to 7 only waits in all three beats.
            float waitTime = 0.5f;
            if (param.index == 1 || param.index == 2)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }
            if (param.index == 3 || param.index == 4 || param.index == 5)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }
            if (param.index == 6 || param.index == 7)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }
            PlayLoop(CharaAnime.Wait);
            yield return null;

            // The drum and dance moves alternate the facing between the pair of directions before
            // each animation, giving a side-to-side swing; the passed count is 4 for each of these
            // calls.
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.FastDance, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.FastDance, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.GachaMukHandclap);
            yield return null;

            PlayAnimeAsync(CharaAnime.HipDance);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.Mikoshi);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.Mikoshi);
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
        PlayLoop(CharaAnime.Wait);
        yield return null;

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.DANCE))
        {
            yield return null;
        }
        // After DANCE has passed, every dancer plays Glad with a count of 3 before waiting for
        // END.
        PlayAnimeAsync(CharaAnime.Glad,3);
        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.END))
        {
            yield return null;
        }

        // Staggered departure keyed on param.param.index, not param.index: index 2 waits 0.5 s, 4
        // waits 1.0 s, 3 waits 1.5 s and 5 waits 2.0 s. Any other index leaves without delay.
        if(param.param.index==2)
        {
            WaitForSecondWithRequestingAbort(0.5f);
        }
        if (param.param.index == 4)
        {
            WaitForSecondWithRequestingAbort(1.0f);
        }
        if (param.param.index == 3)
        {
            WaitForSecondWithRequestingAbort(1.5f);
        }
        if (param.param.index == 5)
        {
            WaitForSecondWithRequestingAbort(2.0f);
        }
        yield return null;
        // Follows the remaining path points from index 3 onward; if path has exactly three points,
        // the dancer stays at the dance spot.
        for (int i = length; i < param.param.path.Length; i++)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }
    }

    /// <summary>
    /// Jumping dancer. It runs to path[0] and path[1], is placed directly at path[2], and jumps to
    /// path[3] to dance, so path needs at least four points. At the end it jumps back to path[2].
    /// Apart from that, it follows the same state waits and choreography as DancerRoutine.
    /// </summary>
    private IEnumerator DancerJumpRoutine(Summer17HulaDance.RoutineParam param, bool resumed)
    {
        // Number of run-in points; path[lenght] is the take-off spot and path[lenght + 1] is the
        // landing spot.
        int lenght = 2;
        GotoRunningLiner(param.entryPoint);
        yield return null;
        for(int i=0;i< lenght; i++)
        {
            GotoRunningLiner(TransformPoint(param.param.path[i]));
            yield return null;
        }
        // Places the character on the take-off point without a walk animation, so the jump starts
        // exactly from path[2].
        SetPosition(TransformPoint(param.param.path[lenght]));
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        yield return null;

        PlayJumpMotionAsync(TransformPoint(param.param.path[lenght + 1]));
        yield return null;

        nyankoStatue.AddWaitChara(character);
        nyankoStatue.AddDancerCount();
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.READY))
        {
            yield return null;
        }

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.START))
        {
            yield return null;
        }

        for (int i = 0; i < 3; i++)
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayLoop(CharaAnime.Wait);
            yield return null;

            float waitTime = 0.5f;

            // Same beat scheme as DancerRoutine: Glad plays on the beat matching param.index's
            // group, and a 0.5 s wait is used otherwise.
            if (param.index == 1 || param.index == 2)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }

            if (param.index == 3 || param.index == 4 || param.index == 5)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }

            if (param.index == 6 || param.index == 7)
            {
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            else
            {
                WaitForSecondWithRequestingAbort(waitTime);
                yield return null;
            }
            PlayLoop(CharaAnime.Wait);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.FastDance, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.FastDance, 4);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.GachaMukHandclap);
            yield return null;

            PlayAnimeAsync(CharaAnime.HipDance);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
            PlayAnimeAsync(CharaAnime.Mikoshi);
            yield return null;

            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
            PlayAnimeAsync(CharaAnime.Mikoshi);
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

        PlayLoop(CharaAnime.Wait);
        yield return null;

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.DANCE))
        {
            yield return null;
        }
        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;

        nyankoStatue.AddWaitCount();
        while (!nyankoStatue.IsStateOver(Summer17HulaDance.STATE.END))
        {
            yield return null;
        }
        // Faces back toward the take-off point and jumps back to path[2]; this routine has no
        // staggered departure and no further walking.
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayJumpMotionAsync(TransformPoint(param.param.path[lenght]));
        yield return null;
    }
}
