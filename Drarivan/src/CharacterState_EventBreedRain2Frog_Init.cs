/*
 * Puts the character at the frog object's entry point facing LEFT_DOWN, then hands over to the
 * Work state.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedRain2Frog_Init : CharacterStateBase
{
Rain2FrogEventReward	m_deco				= null;

/// <summary>
/// コンストラクタ.
/// </summary>
public CharacterState_EventBreedRain2Frog_Init(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
    : base(chara, anime, CharacterState.EventBreedRain2Frog_Init, CharacterStateType.Work)
{
	m_deco		= ((GameObject)param).GetComponent<Rain2FrogEventReward>();
}

	/// <summary>
	/// メインルーチン.
	/// </summary>
	public override IEnumerator Routine(object param, bool resumed)
	{
		while(true) {
			SetPosition( m_deco.GetEntryPoint() );
			SetLookDirection( m_deco.LEFT_DOWN );
			// The Work constructor casts this to a GameObject and reads its Rain2FrogEventReward,
			// so it must be the event object.
			ChangeState( CharacterState.EventBreedRain2Frog_Work, param );
			yield return null;
		}
	}
}
