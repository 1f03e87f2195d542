/*
 * Puts the character at the reward's entry point, then switches straight to the Ryugufish work
 * state, passing on the same param so that state can find its components again.
 */
using System.Collections;

public class CharacterState_EventBreedRyugufish_Init : CharacterStateBase
{
    RyugufishEventReward    m_Decoparts = null;
    EventBreedManager       m_EventBreed = null;

    public CharacterState_EventBreedRyugufish_Init( Character chara, CharacterAnimeManager anime, object param, bool resume )
    : base( chara, anime, CharacterState.EventBreedRyugufish_Init, CharacterStateType.Work )
	{
        // param must be a GameObject; if it has no EventBreedManager, m_Decoparts stays null.
        this.m_EventBreed = ((UnityEngine.GameObject)param).GetComponent<EventBreedManager>();
        if (this.m_EventBreed != null) {
            this.m_Decoparts = this.m_EventBreed.GetComponent<RyugufishEventReward>();
        }
	}

    public override IEnumerator Routine( object param, bool resumed )
    {
        while (true) {
            SetPosition(m_Decoparts.GetEntryPoint());

            ChangeState(CharacterState.EventBreedRyugufish_Work, param);
            yield return null;
        }
    }
}
