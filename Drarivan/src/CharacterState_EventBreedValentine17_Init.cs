/*
 * Sets the character at the Valentine decoration's entry point facing LEFT_DOWN and hands it
 * straight to the Work state with the same GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_EventBreedValentine17_Init : CharacterStateBase
{
    Valentine17EventReward m_Decoparts;
    public CharacterState_EventBreedValentine17_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.EventBreedValentine17_Init, CharacterStateType.Work)
    {
        // param must be a GameObject carrying a Valentine17EventReward.
        m_Decoparts = ((GameObject)param).GetComponent<Valentine17EventReward>();
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        while (true)
        {
            SetPosition(m_Decoparts.GetEntryPoint());
            SetLookDirection(m_Decoparts.LEFT_DOWN);
            // The loop only repeats if ChangeState leaves this routine running.
            ChangeState(CharacterState.EventBreedValentine17_Work, param);
            yield return null;
        }
    }
}
