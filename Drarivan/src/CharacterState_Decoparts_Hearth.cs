/*
 * A character uses a hearth decoration. It walks from its current spot to the middle point and
 * then to the action point. It sits facing that point for a random time, then walks back through
 * the middle to the entry point. The vertical relation of middle and action points picks both the
 * front/back facing and the sit animation. OnFinished calls Finish with the routine's useFlag, and
 * only after the routine has stored its param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Hearth : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Hearth(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Hearth)
	{
		
    }
	
	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts!=null)
			if(routineParam!=null)
				((Hearth)decoparts).Finish(routineParam.useFlag);
	}

	/// <summary>
	/// Null until DecopartsRoutine starts; OnFinished skips Finish while it is null.
	/// </summary>
	Hearth.RoutineParam routineParam = null;
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Hearth.RoutineParam)param_;
		
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		bool front = false;
		// For example, middle.y = 1 and action.y = 3 gives front = true, the Front facing and the
		// Sit2 loop.
		if(middlePosition.y < toPosition.y)
			front = true;
		
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		KeepGotoNoNormalize(toPosition);
		yield return null;
		
		Character.DIRECTION sitDirection = (0 | (middlePosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | (middlePosition.y < toPosition.y ? Character.DIRECTION.Front : Character.DIRECTION.Back));
		
		character.Direction = sitDirection;
		
		if(front)
		{
			animeManager.PlayLoop(CharaAnime.Sit2);
			
			SetPosition(toPosition);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			// Turn left or right toward the entry point before walking back out.
			SetLookDirectionLR(fromPosition);
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Sit);
			
			SetPosition(toPosition);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			SetLookDirectionLR(fromPosition);
		}
		
		GotoWalkLinerNoNormalize(middlePosition);
		yield return null;
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
