/*
 * Drives one character through a pool-side activity at a Summer17Pool decoration: sitting on or
 * sleeping in a house chair, sitting on the pool edge, or swimming. DecopartsRoutine casts the
 * start parameter, caches the statue component and dispatches on action type. Each routine walks
 * in via the entry point and path[0], idles for a random 10–15 s or swims for a fixed time, and
 * then leaves. The swim routine coordinates with the statue through ripple effects and character
 * masks. The chair routines clear the house flag when done, and OnFinished returns the slot to the
 * decoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Summer17Pool : CharacterState_DecopartsBase
{
    /// <summary>
    /// Statue component cached at routine start, used for facing, ripples, masks and the house
    /// flag.
    /// </summary>
    private Summer17Pool nyankoStatue = null;
    /// <summary>
    /// Start parameter retained so OnFinished can pass its use flag and index back; it is null if
    /// no routine started.
    /// </summary>
    private Summer17Pool.RoutineParam routineParam = null;
    private Summer17Pool.RouteParam routeParam = null;
    private Summer17Pool.ActionType actionType = Summer17Pool.ActionType.NUM;

    public CharacterState_Decoparts_Summer17Pool(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Summer17Pool)
    {
    }
    public override void OnFinished()
    {
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            ((Summer17Pool)decoparts).Finish(routineParam.useFlag,character,routineParam.index);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Restores the shadow and resets the decoration's local scale and rotation before the base
    /// moving handler runs.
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

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Summer17Pool.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<Summer17Pool>();

        switch (routineParam.actionType)
        {
            case Summer17Pool.ActionType.HOUSE_CHAIR_SIT: RunAsyncAndBlockedResume(HouseChairSitRoutine(routineParam, resumed)); yield return null; break;
            case Summer17Pool.ActionType.HOUSE_SLEEP: RunAsyncAndBlockedResume(HouseChairSleepRoutine(routineParam, resumed)); yield return null; break;
            case Summer17Pool.ActionType.POOL_SIDE_SIT1: RunAsyncAndBlockedResume(PoolSideSit1Routine(routineParam, resumed)); yield return null; break;
            case Summer17Pool.ActionType.POOL_SIDE_SIT2: RunAsyncAndBlockedResume(PoolSideSit2Routine(routineParam, resumed)); yield return null; break;
            case Summer17Pool.ActionType.SWIM1: RunAsyncAndBlockedResume(Swim1Routine(routineParam, resumed)); yield return null; break;
            // SWIM2 has no behaviour of its own: the routine yields once and ends.
            case Summer17Pool.ActionType.SWIM2: yield return null; break;
        }
        
    }

    /// <summary>
    /// Swim route over four path points. It runs to path[0] at the pool edge and jumps into
    /// path[1]. It swims in a straight line to path[2] for 5 seconds, then jumps out to path[3].
    /// The shadow stays hidden while the character is in the water.
    /// </summary>
    private IEnumerator Swim1Routine(Summer17Pool.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        HideShadow();
        
        //get into
        float depth = NORMALIZE_POSITION_REVISION;
        Vector3 ripplePoint2 = new Vector3(0, 0, depth);
        // Schedules the entry ripple 1.8 s ahead at path[1], pushed in z by the same normalize
        // revision used for all ripples here. The first mask is forced on for the duration of the
        // jump.
        nyankoStatue.DelayRippleDece(1.8f, TransformPoint(param.param.path[1] + ripplePoint2));
        nyankoStatue.SetNyankoMaskForce1(true);
        PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, 1.0f);
        yield return null;
        nyankoStatue.SetNyankoMaskForce1(false);
        // After landing, the statue's mask is bound to this character for a 1 s wait, then
        // released once the character is lowered 0.3 below path[1] into the water.
        nyankoStatue.SetNyankoMaskChara(character);
        PlayLoop(CharaAnime.Wait);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        HideShadow();
        SetPosition(TransformPoint(param.param.path[1])-Vector3.up*0.3f);
        nyankoStatue.SetNyankoMaskChara(null);
        HideShadow();
        PlayLoop(CharaAnime.SwimLoop);

        //swimming
        float time = 0;
        // Ripple countdown; starting at 0.4 means the first ripple appears 0.4 s into the swim and
        // then every 0.4 s.
        float time2 = 0.4f;
        
        float length = 5.0f;

        Vector3 ripplePoint = new Vector3(-0.7f,0.7f, depth);
        while(time<length)
        {
            // Time is clamped to length so the final frame lands exactly on path[2]. The lerp runs
            // between the untransformed local points before TransformPoint. For example, at 2.5 of
            // 5 s the swimmer is halfway between path[1] and path[2], still 0.3 below.
            time = Mathf.Min(time+ Time.deltaTime,length);
            time2 = Mathf.Max(time2 - Time.deltaTime, 0);
            Vector3 swimPoint = Vector3.Lerp(param.param.path[1], param.param.path[2], time / length);
            SetPosition(TransformPoint(swimPoint)-Vector3.up*0.3f);
            Vector3 position = GetPosition();
            if (time2 <=0.0f)
            {
                time2 = 0.4f;
                nyankoStatue.CreateRippleDece(position + nyankoStatue.RevisionTurn(ripplePoint));
            }
            yield return null;
        }
        HideShadow();

        //get off 
        nyankoStatue.SetNyankoMaskChara(character);
        PlayLoop(CharaAnime.Wait);
        yield return null;
        nyankoStatue.SetNyankoMaskChara(null);

        nyankoStatue.CreateRippleDece(TransformPoint(param.param.path[2]));

        nyankoStatue.SetNyankoMaskForce2(true);
        nyankoStatue.DelaySetNyankoMaskForce2(0.5f);
        PlayJumpMotionAsync(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, 1.0f);
        yield return null;
        RestoreShadow();
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayAnimeAsync(CharaAnime.Glad, 2);
        yield return null;
    }

    /// <summary>
    /// Edge sitting at path[1]. The sit animation moves the character 0.1 below the point. After
    /// 10–15 s, Situp2 moves it back up to path[1]. It then cheers and walks to path[0].
    /// </summary>
    private IEnumerator PoolSideSit1Routine(Summer17Pool.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
        yield return null;

        if(!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        PlayLoop(CharaAnime.Sit2);
        PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(param.param.path[1]-Vector3.up*0.1f), -1.0f);

        yield return null;

        PlayLoop(CharaAnime.Sit2);
        float time = Random.Range(10.0f, 15.0f);

        while(time>0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, TransformPoint(param.param.path[1]), -1.0f);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayAnimeAsync(CharaAnime.Glad, 2);
        yield return null;

        GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
        yield return null;
    }

    /// <summary>
    /// Edge sitting with swinging legs at path[1]. It emits a ripple every 0.4 s at an x offset of
    /// 0.5, passed through RevisionTurn, for 10–15 s, then stands up and walks back to path[0].
    /// </summary>
    private IEnumerator PoolSideSit2Routine(Summer17Pool.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;

        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        PlayLoop(CharaAnime.LegSwing);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        float time = Random.Range(10.0f, 15.0f);
        float time2 = 0.4f;
        Vector3 ripplePos = new Vector3(0.5f, 0.0f, NORMALIZE_POSITION_REVISION);
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            time2 = Mathf.Max(time2 - Time.deltaTime, 0);
            if (time2 <=0.0f)
            {
                time2 = 0.4f;
                nyankoStatue.CreateRippleDece(GetPosition()+nyankoStatue.RevisionTurn(ripplePos));
            }
            yield return null;
        }
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        // Drops the character 0.5 below path[1] so the Situp move rises from there back to the
        // point.
        SetPosition(TransformPoint(param.param.path[1])-Vector3.up*0.5f);
        PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[1]), 0.2f);
        yield return null;
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayAnimeAsync(CharaAnime.Glad, 2);
        yield return null;
        GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
        yield return null;
    }

    /// <summary>
    /// Chair sitting. Points 1 to Length−2 lead to the chair, and the last point is the seat. With
    /// five points, for example, it walks 1, 2, 3, sits at 4, gets down at 3, and returns along 2,
    /// 1 and 0. Clearing the house flag at the end happens only if the routine runs to completion.
    /// </summary>
    private IEnumerator HouseChairSitRoutine(Summer17Pool.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;
        
        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;

        for (int i = 1; i < param.param.path.Length-1;i++ )
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        // The shadow stays hidden while seated and is restored only after getting down.
        HideShadow();

        PlayLoop(CharaAnime.Sit);
        PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[param.param.path.Length - 1]), -1.0f);

        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        yield return null;
        float time = Random.Range(10.0f, 15.0f);

        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        yield return null;
        // Gets down onto the second-to-last point, the same one used to approach the seat, before
        // retracing the path.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(param.param.path[param.param.path.Length - 2]), -1.0f);

        yield return null;

        RestoreShadow();

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        PlayAnimeAsync(CharaAnime.Glad, 2);
        yield return null;
        for (int i = param.param.path.Length - 3; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }

        nyankoStatue.SetHouseFlag(false);
    }

    /// <summary>
    /// Sleeping. It walks every point up to the last and sleeps there, raised 0.1, for 10–15 s. It
    /// then wakes at the spot it walked to and returns along Length−2 down to 0, for example 2, 1,
    /// 0 when the path has four points.
    /// </summary>
    private IEnumerator HouseChairSleepRoutine(Summer17Pool.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));
        yield return null;

        for (int i = 1; i < param.param.path.Length; i++)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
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

        PlayLoop(CharaAnime.Sleeping);
        Vector3 pos = GetPosition();
        PlayAnimeAndMoveAsync(CharaAnime.Sleeping, pos + Vector3.up*0.1f, -1.0f);

        yield return null;

        float time = Random.Range(10.0f, 15.0f);

        while (time > 0.0f)
        {
            // Random.Range with integers excludes 100, so this is true only when it returns 0, a
            // 1-in-100 chance each frame. A CatPlay break also takes an extra second off the
            // remaining sleep time.
            if(Random.Range(0,100)<=0)
            {
                PlayAnimeAsync(CharaAnime.CatPlay);
                time -= 1.0f;
                yield return null;
                PlayLoop(CharaAnime.Sleeping);
            }
            time -= Time.deltaTime;
            yield return null;
        }

        PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, pos, -1.0f);
        yield return null;

        for (int i = param.param.path.Length - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }
        // Clears the house flag only after the character has walked all the way back to path[0].
        nyankoStatue.SetHouseFlag(false);
    }
}
