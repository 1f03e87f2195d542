/*
 * Entry state for the nameko event object. The constructor looks up EventBreedManager and
 * NamekoEventReward on the GameObject passed as param. Routine then puts the character on the
 * object's entry point and switches to EventBreedNameko_Work with that same param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedNameko_Init : CharacterStateBase
{
	private NamekoEventReward m_Decoparts;
	private EventBreedManager	m_EventBreed;

	public CharacterState_EventBreedNameko_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedNameko_Init, CharacterStateType.Work)
	{
		// The cast throws if param is not a GameObject, and a null param fails at GetComponent.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<NamekoEventReward>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			
			// Hands the same GameObject on to Work.
			ChangeState(CharacterState.EventBreedNameko_Work, param);
			
			yield return null;
		}
	}
}
