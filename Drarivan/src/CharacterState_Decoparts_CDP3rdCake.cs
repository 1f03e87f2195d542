/*
 * Has a character wait at a CDP3rdCake. For the IN action it runs to the entry point, turns to
 * Back or BackRight, waits a random time and ends with a GladMute2 play. OnFinished restores the
 * shadow and releases the cake by index with the routine's useFlag. OnDecopartsMoving resets the
 * decoration's scale and rotation before the base move handling.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CDP3rdCake : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_CDP3rdCake(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CDP3rdCake)
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			(this.decoparts as CDP3rdCake).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (param_ as CDP3rdCake.RoutineParam);
		this.nyankoStatue = this.decoparts.GetComponent<CDP3rdCake>();
		CDP3rdCake.ActionType actionType = this.routineParam.actionType;
		// Only IN has a routine, so other action types end the visit at once.
		if (actionType == CDP3rdCake.ActionType.IN)
		{
			base.RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
			yield return null;
		}
		yield break;
	}

	private IEnumerator InRoutine(CDP3rdCake.RoutineParam param, bool resumed)
	{
		base.GotoRunningLinerNoNormalize(param.entryPoint, true, 1f, false);
		yield return null;
		// The facing depends on two flags. Exactly one of reversFlag and IsTurned set gives Back,
		// and both or neither give BackRight.
		if (!this.nyankoStatue.reversFlag)
		{
			if (this.nyankoStatue.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else if (this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		this.animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;
		// The wait lasts a random time between timeMin and timeMax. GladMute2's second argument is
		// then drawn from gladMin to gladMax.
		float time = UnityEngine.Random.Range(param.timeMin, param.timeMax);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		base.PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(param.gladMin, param.gladMax), false);
		yield return null;
		yield break;
	}

	private CDP3rdCake nyankoStatue;

	private CDP3rdCake.RoutineParam routineParam;

	private CDP3rdCake.RouteParam routeParam;

	private CDP3rdCake.ActionType actionType = CDP3rdCake.ActionType.NUM;
}
