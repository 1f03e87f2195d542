/*
 * Work state that moves the character to the HotSpring16MonkeyEvent entry point and immediately
 * switches to the EventBreedHotSpring16Monkey_Work state, passing the same param on. The
 * constructor reads the EventBreedManager and HotSpring16MonkeyEvent components from the param
 * GameObject.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHotSpring16Monkey_Init : CharacterStateBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager	m_EventBreed;

	public CharacterState_EventBreedHotSpring16Monkey_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Init, CharacterStateType.Work)
	{
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		if(m_EventBreed != null)
		{
			m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		}
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true)
		{
			SetPosition(m_Decoparts.GetEntryPoint());
			
			ChangeState(CharacterState.EventBreedHotSpring16Monkey_Work, param);
			
			yield return null;
		}
	}
}
