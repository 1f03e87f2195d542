/*
 * Plays a character's bath visit. It hides its shadow and jumps from its current spot onto a point
 * 0.5 above the sit point, with a ripple callback passed to the jump, looks around, sits for 10 to
 * 20 seconds, stands back up, plays FarmCare and jumps to the exit point. DecopartsRoutine stores
 * the deco and param and runs _JumpRoutine; OnDecopartsMoving and OnFinished restore the shadow,
 * and OnFinished also calls Finish with the slot index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PastelBath : CharacterState_DecopartsBase
{
    PastelBath m_Decoparts;
    PastelBath.RoutineParam m_Param;

    Vector3 m_DefaultPosition = Vector3.zero;

    public CharacterState_Decoparts_PastelBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelBath)
    {
    }
    public override void OnFinished()
    {
        RestoreShadow();

        // m_Decoparts becomes non-null only in DecopartsRoutine, which sets m_Param on the next
        // line.
        if (m_Decoparts != null) {
            m_Decoparts.Finish(m_Param.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (PastelBath)decoparts;
        m_Param = (PastelBath.RoutineParam)param_;

        m_DefaultPosition = GetPosition();

        RunAsyncAndBlockedResume(_JumpRoutine());

        yield return null;
    }

    private IEnumerator _JumpRoutine()
    {
        Vector3 entryPosition = m_Param.entryPoint;
        // Landing lies 0.5 above the seat; sitting later moves down onto it. Example: sitPoint (2,
        // 1, 0) gives landing (2, 1.5, 0).
        Vector3 landingPosition = m_Param.sitPoint + new Vector3(0f, 0.5f, 0f);
        Vector3 sitPosition = m_Param.sitPoint;
        Vector3 exitPosition = m_Param.exitPoint;

        GameObject rippleEffect = m_Param.ripple;

        HideShadow();

        SetLookDirection(landingPosition);

        // Each call creates two ripples, at m_RipplePoint[0] and [1] converted by the deco's
        // TransformPoint and parented to the deco, then plays one ripple sound; at least two
        // ripple points are needed.
        System.Action spawnRipples = delegate() { for (var i = 0; i < 2; i++) { var ripple = GameObject.Instantiate(rippleEffect); ripple.SetParent(decoparts.transform); ripple.transform.position = m_Decoparts.TransformPoint(m_Decoparts.m_RipplePoint[i]); } EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1); };
        GotoJumpLinerNoNormalize(landingPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, spawnRipples);

        yield return null;

        WaitAsync( 0.5f );
        yield return null;

        SetLookDirection(m_Decoparts.LEFT_DOWN);

        WaitAsync( 0.5f );
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, 0.3f);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);
        // The sit lasts a random 10 to 20 seconds.
        WaitAsync( Random.Range(10f, 20f), false );
        yield return null;

        // Standing up returns to the raised landing point, so the exit jump starts from the height
        // of the entry landing.
        PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPosition, 0.3f);
        yield return null;

        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;

        GotoJumpLinerNoNormalize(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }
}
