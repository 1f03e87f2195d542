/*
 * Drives a character's visit to a farm squirrel decoration. Only the IN action type does anything;
 * the character walks to the spot at path[0], faces the decoration and idles there. OnFinished
 * returns the slot through Finish when a routine parameter was stored.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Farm2Squirrel : CharacterState_DecopartsBase
{
	private Farm2Squirrel nyankoStatue;

	private Farm2Squirrel.RoutineParam routineParam;

	private Farm2Squirrel.RouteParam routeParam;

	private Farm2Squirrel.ActionType actionType = Farm2Squirrel.ActionType.NUM;

	public CharacterState_Decoparts_Farm2Squirrel(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Farm2Squirrel)
	{
	}

	public override void OnFinished()
	{
		base.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			Farm2Squirrel farm2Squirrel = (Farm2Squirrel)this.decoparts;
			farm2Squirrel.Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		base.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Any action type other than IN ends the routine at once.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Farm2Squirrel.RoutineParam)param_;
		this.nyankoStatue = this.decoparts.GetComponent<Farm2Squirrel>();

		if (this.routineParam.actionType == Farm2Squirrel.ActionType.IN)
		{
			base.RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Idles for about 10 seconds. Each frame has a 1-in-100 chance, Random.Range(0, 100) returning
	/// 0, of playing GladMute2, which also takes 0.5 seconds off the timer. The Wait loop is
	/// re-applied every frame.
	/// </summary>
	private IEnumerator InRoutine(Farm2Squirrel.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLiner(base.TransformPoint(param.param.path[0]), true, true);
		yield return null;
		if (!this.nyankoStatue.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		base.PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = 10f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
			if (UnityEngine.Random.Range(0, 100) <= 0)
			{
				base.PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 0.5f;
			}
			base.PlayLoop(CharaAnime.Wait);
		}
		yield break;
	}
}
