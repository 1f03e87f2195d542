/*
 * Places the cat at the reward decoration's entry point facing LEFT_DOWN, then hands it over to
 * the EventBreedAlpaca17_Work state.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedAlpaca17_Init : CharacterStateBase
{
	// フィールド

	Alpaca17EventReward		m_Decoparts	= null;

	// コンストラクタ

	public CharacterState_EventBreedAlpaca17_Init( Character chara, CharacterAnimeManager anime, object param, bool resume)
	:base(chara, anime, CharacterState.EventBreedAlpaca17_Init, CharacterStateType.Work)
	{
		// param must be the decoration GameObject that carries the Alpaca17EventReward component.
		m_Decoparts	= ((GameObject)param).GetComponent<Alpaca17EventReward>();
	}

	public override IEnumerator Routine( object param, bool resumed )
	{
		while(true)
		{
			SetPosition( m_Decoparts.GetEntryPoint() );
			SetLookDirection(m_Decoparts.LEFT_DOWN);

			ChangeState( CharacterState.EventBreedAlpaca17_Work, param );

			yield return null;
		}
	}


}
