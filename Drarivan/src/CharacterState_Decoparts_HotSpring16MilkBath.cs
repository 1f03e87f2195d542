using UnityEngine;
using System.Collections;

/// <summary>
/// Milk bath: used like the wooden tub (walk the route of the chosen tub, jump in, soak, then
/// climb out and walk back), with a splash when jumping in.
/// </summary>
public class CharacterState_Decoparts_HotSpring16MilkBath : CharacterState_Decoparts_HotSpring16WoodTub
{
    HotSpring16MilkBath m_Decoparts;
    HotSpring16MilkBath.RoutineParam m_Param;

    public CharacterState_Decoparts_HotSpring16MilkBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16MilkBath)
    {
    }

    protected override void FinishTub()
    {
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
        }
    }

    protected override Vector3[] BindTub(object param_, out Vector3 entryPoint)
    {
        m_Decoparts = (HotSpring16MilkBath)decoparts;
        m_Param = (HotSpring16MilkBath.RoutineParam)param_;
        entryPoint = m_Param.entryPoint;
        return m_Param.param.path;
    }

    // ミルク風呂に飛び込む
    protected override void OnJumpIn()
    {
        if (m_Param.actionType == HotSpring16MilkBath.ActionType.IN1) m_Decoparts.StartSplash1Particle();
        else m_Decoparts.StartSplash2Particle();
    }
}
