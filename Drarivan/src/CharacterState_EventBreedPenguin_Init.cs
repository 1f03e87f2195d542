/*
 * Puts the cat at the penguin reward's entry point and hands the same param on to the Work state.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedPenguin_Init : CharacterStateBase
{
	private PenguinEventReward m_Decoparts;
	private EventBreedManager	m_EventBreed;

	public CharacterState_EventBreedPenguin_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedPenguin_Init, CharacterStateType.Work)
	{
		// param must be a GameObject carrying an EventBreedManager, because Routine uses
		// m_Decoparts unchecked.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<PenguinEventReward>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			
			// Hands the same GameObject on to Work.
			ChangeState(CharacterState.EventBreedPenguin_Work, param);
			
			yield return null;
		}
	}
}
