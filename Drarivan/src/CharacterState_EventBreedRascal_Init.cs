/*
 * Entry state for the rascal work event: each frame it runs, it requests a change to
 * EventBreedRascal_Work, passing its own param through unchanged.
 */
using System.Collections;

public class CharacterState_EventBreedRascal_Init : CharacterStateBase
{
	public CharacterState_EventBreedRascal_Init(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Init, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			ChangeState(CharacterState.EventBreedRascal_Work, param);
			yield return null;
		}
	}
}
