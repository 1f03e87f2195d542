/*
 * Places the character at the sea otter reward's entry point facing left-down, then switches to
 * the sea otter work state with the same param.
 */
using System.Collections;

public class CharacterState_EventBreedSeaOtter_Init : CharacterStateBase
{
    SeaOtterEventReward m_deco = null;

    public CharacterState_EventBreedSeaOtter_Init( Character chara, CharacterAnimeManager anime, object param, bool resume )
    : base( chara, anime, CharacterState.EventBreedSeaOtter_Init, CharacterStateType.Work )
	{
        // param must be a GameObject carrying SeaOtterEventReward.
        this.m_deco = ((UnityEngine.GameObject)param).GetComponent<SeaOtterEventReward>();
	}

    public override IEnumerator Routine( object param, bool resumed )
    {
        while (true) {
            SetPosition(m_deco.GetEntryPoint());
            SetLookDirection(m_deco.LEFT_DOWN);

            ChangeState(CharacterState.EventBreedSeaOtter_Work, param);
            yield return null;
        }
    }
}
