/*
 * Entry state for the rabbit ornament event. The constructor looks up EventBreedManager and
 * Moon16Rabbit on the GameObject passed as param. Routine then puts the character on the
 * ornament's entry point and switches to EventBreedMoon16Rabbit_Work with that same param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedMoon16Rabbit_Init : CharacterStateBase
{
	private Moon16Rabbit m_Decoparts;
	private EventBreedManager	m_EventBreed;

	public CharacterState_EventBreedMoon16Rabbit_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedMoon16Rabbit_Init, CharacterStateType.Work)
	{
		// The cast throws if param is not a GameObject, and a null param fails at GetComponent.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<Moon16Rabbit>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			
			// Hands the same GameObject on to Work.
			ChangeState(CharacterState.EventBreedMoon16Rabbit_Work, param);
			
			yield return null;
		}
	}
}
