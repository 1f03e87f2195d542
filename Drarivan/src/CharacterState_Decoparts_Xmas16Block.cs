/*
 * Handles a character's visit to an Xmas16Block decoration. Only the IN action type runs anything.
 * The character runs to the entry point and turns to a back-facing direction chosen by its index
 * and by whether the block is turned. It then idles in the Wait loop for a random time between
 * timeMin and timeMax. OnFinished restores the shadow and passes useFlag, the character and its
 * index to the block's Finish.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_Xmas16Block : CharacterState_DecopartsBase
{
	private Xmas16Block		nyankoStatue;
	private Xmas16Block.RoutineParam		routineParam;
	private Xmas16Block.RouteParam			routeParam;

	private Xmas16Block.ActionType actionType = Xmas16Block.ActionType.NUM;

	// -------------------------------------------------------
	public CharacterState_Decoparts_Xmas16Block( Character chara, CharacterAnimeManager anime, object param, bool resume ) 
		: base ( chara, anime, CharacterState.Decoparts_Xmas16Block ) {}
	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();

		// routineParam stays null if the state ends before DecopartsRoutine runs.
		if (decoparts != null && routineParam != null)
		{
			((Xmas16Block)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			// Resets the block's scale and rotation before the base moving logic runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Xmas16Block.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Xmas16Block>();

		Xmas16Block.ActionType type = routineParam.actionType;
		// Action types other than IN end the routine immediately.
		switch (type)
		{
		case Xmas16Block.ActionType.IN:
		{
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null);
				yield return null;
			}break;
		default: break;
		}
	}


	// -------------------------------------------------------
	private IEnumerator InRoutine( Xmas16Block.RoutineParam param, bool resumed )
	{
		GotoRunningLiner( param.entryPoint, true, true );


		yield return null;


		// Index 0 and every other index take opposite back-facing directions, and IsTurned swaps
		// them. A character at index 0 therefore always faces mirrored to the others.
		if( param.index == 0 )
		{
			if( !nyankoStatue.IsTurned() )
				character.Direction = Character.DIRECTION.BackRight;
			else
				character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			if( !nyankoStatue.IsTurned() )
				character.Direction = Character.DIRECTION.Back;
			else
				character.Direction = Character.DIRECTION.BackRight;
		}

		
		animeManager.PlayLoop( CharaAnime.Wait );

		yield return null;

		// The float Random.Range includes both ends. A zero or negative result skips the wait
		// loop.
		float time = Random.Range( param.timeMin, param.timeMax );
		while( time > 0f )
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}

}
