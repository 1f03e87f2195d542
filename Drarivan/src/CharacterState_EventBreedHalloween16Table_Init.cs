/*
 * Work state that moves the character to the Halloween16Table entry point and immediately switches
 * to the EventBreedHalloween16Table_Work state, passing the same param on. The constructor
 * resolves the EventBreedManager and Halloween16Table components from the param GameObject.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHalloween16Table_Init : CharacterStateBase
{
	private Halloween16Table m_Decoparts;
	private EventBreedManager	m_EventBreed;

	public CharacterState_EventBreedHalloween16Table_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHalloween16Table_Init, CharacterStateType.Work)
	{
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<Halloween16Table>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			
			ChangeState(CharacterState.EventBreedHalloween16Table_Work, param);
			
			yield return null;
		}
	}
}
