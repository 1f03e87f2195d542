/*
 * Plays a glad animation. If the character is not movable and stands off its nearest grid cell, it
 * walks back onto that cell. It then returns to default walking.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Glad : CharacterStateBase
{
	public CharacterState_Glad(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Glad, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// The integer range (2, 3) always gives 2 loops.
		PlayAnimeAsync(CharaAnime.Glad, Random.Range(2, 3));
		yield return null;
		if (IsNotMovable())
		{
			Vector3 currentPosition = GetPosition();
			Vector2Int currentCoord = MapController.sInstance.Position2NearCoord(currentPosition);
			Vector3 currentGridPosition = GetPositionByCoord(currentCoord);
			// A squared distance of 0.01 allows the character to be up to 0.1 units off the cell
			// before it walks back.
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(currentGridPosition);
				yield return null;
			}
		}
		character.DefaultWalk();
	}
}
