/*
 * Enters the bird-area work: it reads the reward component through the EventBreedManager on the
 * GameObject passed as param, places the character at the entry point, and switches to
 * EventBreedBirdArea_Work with the same param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedBirdArea_Init : CharacterStateBase
{
	private BirdAreaEventReward m_Decoparts;
	private EventBreedManager m_EventBreed;

	public CharacterState_EventBreedBirdArea_Init( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, global::CharacterState.EventBreedBirdArea_Init, global::CharacterStateType.Work )
	{
		m_EventBreed = ( (GameObject)param ).GetComponent<EventBreedManager>();
		if ( m_EventBreed != null )
		{
			m_Decoparts = m_EventBreed.GetComponent<BirdAreaEventReward>();
		}
	}
	public override IEnumerator Routine( object param, bool resumed )
	{
		while ( true )
		{
			SetPosition( m_Decoparts.GetEntryPoint() );
			ChangeState( CharacterState.EventBreedBirdArea_Work, param );
			yield return null;
		}
	}
}
