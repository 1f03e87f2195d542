/*
 * Walks the visitor in a straight line to the single point in the slope's RoutineParam and ends.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Slope : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Slope(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Slope)
	{
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Slope.RoutineParam param = (Slope.RoutineParam)param_;

		GotoWalkLiner(param.point);
		
		yield return null;
	}
}
