using UnityEngine;
using System.Collections;

/// <summary>
/// Milk bath: walk the route of the chosen tub, jump in with a splash, soak, then climb out and
/// walk back.
/// </summary>
public class CharacterState_Decoparts_HotSpring16MilkBath : CharacterState_DecopartsBase
{
    HotSpring16MilkBath m_Decoparts;
    HotSpring16MilkBath.RoutineParam m_Param;

    public CharacterState_Decoparts_HotSpring16MilkBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16MilkBath)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (HotSpring16MilkBath)decoparts;
        m_Param = (HotSpring16MilkBath.RoutineParam)param_;
        Vector3[] path = TransformPoint(m_Param.param.path);
        // The last route point is the seat in the tub, the one before it the edge.
        Vector3 seat = path[path.Length - 1];
        Vector3 edge = path.Length > 1 ? path[path.Length - 2] : m_Param.entryPoint;

        GotoWalkLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        for (int i = 0; i < path.Length - 1; i++)
        {
            GotoWalkLinerNoNormalize(path[i]);
            yield return null;
        }

        // ミルク風呂に飛び込む
        playing = true;
        if (m_Param.actionType == HotSpring16MilkBath.ActionType.IN1) m_Decoparts.StartSplash1Particle();
        else m_Decoparts.StartSplash2Particle();
        SetLookDirectionLR(seat);
        PlayJumpMotionAsync(seat);
        yield return null;
        HideShadow();

        PlayAnimeAsync(CharaAnime.Sitdown);
        yield return null;
        character.SetFront();
        PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(Random.Range(10f, 20f));
        yield return null;
        PlaySitupAnimeAsync();
        yield return null;

        SetLookDirectionLR(edge);
        PlayJumpMotionAsync(edge);
        yield return null;
        RestoreShadow();
        playing = false;
        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;

        System.Array.Reverse(path);
        GotoRunningOrWalkNoNormalizeIfAbort(path);
        yield return null;
        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
        yield return null;
        SetNormalizePosition();
    }
}
