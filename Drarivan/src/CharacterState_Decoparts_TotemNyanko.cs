/*
 * Walks a character to a statue and keeps it there while the statue's totem sequence runs, until
 * the statue reports its END state. The character reacts with a short animation whenever the
 * statue signals a totem action. At the end it plays Angry on timeout and Glad otherwise.
 * OnFinished passes the parameter's useFlag and index back to the statue before the base cleanup.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TotemNyanko : CharacterState_DecopartsBase {

	TotemNyanko nyankoStatue;
	private TotemNyanko.RoutineParam routineParam;
	private TotemNyanko.RouteParam routeParam;

	TotemNyanko.ActionType actionType = TotemNyanko.ActionType.NUM;
	
	public CharacterState_Decoparts_TotemNyanko(Character chara, CharacterAnimeManager anime,object param, bool resume) : base(chara, anime, CharacterState.Decoparts_TotemNyanko)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish runs before base.OnFinished, and only once DecopartsRoutine has stored
		// routineParam.
		if(decoparts != null && routineParam != null)
		{
		    ((TotemNyanko)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (TotemNyanko.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<TotemNyanko>();

		TotemNyanko.ActionType techType = routineParam.actionType;
		// Only the IN action starts a routine; any other action type ends the coroutine at once.
		switch(techType)
		{
		case TotemNyanko.ActionType.IN:
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	IEnumerator InRoutine(TotemNyanko.RoutineParam param, bool resumed)
	{
		// The character moves to the statue's path, which is converted by TransformPoint.
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
		yield return null;
		if(nyankoStatue.IsTurned() == false)
		{
			character.Direction = Character.DIRECTION.BackRight;
		}else{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		nyankoStatue.StartTotem();
		// The statue's state is polled every frame; this loop is the character's only exit from
		// the totem sequence.
		while(!nyankoStatue.IsState(TotemNyanko.STATE.END))
		{
			if(nyankoStatue.IsTotemAction())
			{
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
		if(!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}else{
			character.Direction = Character.DIRECTION.Right;
		}
		// The statue's timeout flag picks the closing reaction, once the facing has been turned
		// toward the side.
		if(nyankoStatue.IsTimeOutFlag())
		{
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
		}else{
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
		}
	}
}
