/*
 * Drives a character through a windmill decoration's interior. The character walks in along
 * path[0] to path[3] and opens the door on the way. It starts the windmill animation, locks it
 * while inside, and registers itself with AddCharaList so UpdateWindow can refresh. Inside, it
 * either takes the single window spot, guarded by the window lock, or waits 10 to 20 seconds. It
 * then walks back out along the same points in reverse, deregisters itself and closes the door.
 * OnFinished passes useFlag and index back through Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Farm2Windmill : CharacterState_DecopartsBase
{
	private Farm2Windmill nyankoStatue;

	private Farm2Windmill.RoutineParam routineParam;

	private Farm2Windmill.RouteParam routeParam;

	private Farm2Windmill.ActionType actionType = Farm2Windmill.ActionType.NUM;

	public CharacterState_Decoparts_Farm2Windmill(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Farm2Windmill)
	{
	}

	public override void OnFinished()
	{
		base.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			Farm2Windmill farm2Windmill = (Farm2Windmill)this.decoparts;
			farm2Windmill.Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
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
	/// Only the IN action type starts a routine; other types end immediately.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Farm2Windmill.RoutineParam)param_;
		this.nyankoStatue = this.decoparts.GetComponent<Farm2Windmill>();
		if (this.routineParam.actionType == Farm2Windmill.ActionType.IN)
		{
			base.RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
			yield return null;
		}
		yield break;
	}

	private IEnumerator InRoutine(Farm2Windmill.RoutineParam param, bool resumed)
	{
		base.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		// The door is opened between path[0] and path[1] and closed again once path[3] is reached.
		// The animation lock is released at the same point.
		this.nyankoStatue.SetDoor(true);
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[1]), true, 1f, false);
		yield return null;
		this.nyankoStatue.PlayAnimation();
		this.nyankoStatue.RequestLockAnimation(true);
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[2]), true, 1f, false);
		yield return null;
		this.nyankoStatue.AddCharaList(this.character);
		this.nyankoStatue.UpdateWindow();
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[3]), true, 1f, false);
		yield return null;
		this.nyankoStatue.SetDoor(false);
		this.nyankoStatue.RequestLockAnimation(false);
		base.PlayLoop(CharaAnime.Wait);
		yield return null;
		bool usedWindow = false;
		float time = 2f;
		// The window is taken only when no other character holds the window lock and
		// Random.Range(0, 100) is at most 40, which is 41 of the 100 values. The lock is held from
		// here until it is released after the stay at the window.
		if (!this.nyankoStatue.CheckWindowLock())
		{
			if (UnityEngine.Random.Range(0, 100) <= 40)
			{
				this.nyankoStatue.SetWindowLock(true);
				usedWindow = true;
				time = 2f;
				while (time > 0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
				base.PlayLoop(CharaAnime.Wait);
				if (!this.nyankoStatue.IsTurned())
				{
					this.character.Direction = Character.DIRECTION.Right;
				}
				else
				{
					this.character.Direction = Character.DIRECTION.Left;
				}
				// Places the character directly at the window position rather than walking it
				// there, then shows it with SetWindow.
				this.SetPosition(base.TransformPoint(this.nyankoStatue.windowPosition));
				yield return null;
				this.nyankoStatue.SetWindow(true, false);
				time = 5f;
				while (time > 0f)
				{
					time -= Time.deltaTime;
					yield return null;
					// During the 5-second window stay, each frame has a 1-in-100 chance of a Glad
					// animation, which also takes 1 more second off the timer.
					if (UnityEngine.Random.Range(0, 100) <= 0)
					{
						base.PlayAnimeAsync(CharaAnime.Glad, 3, false);
						yield return null;
						base.PlayLoop(CharaAnime.Wait);
						yield return null;
						time -= 1f;
					}
				}
				time = 2f;
				while (time > 0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
				this.nyankoStatue.SetWindowLock(false);
				this.nyankoStatue.UpdateWindow();
				this.SetPosition(base.TransformPoint(param.param.path[3]));
				yield return null;
				time = 2f;
				while (time > 0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}
		}
		// Characters that did not use the window wait a random 10 to 20 seconds, so every visit
		// has an inside stay before the exit.
		if (!usedWindow)
		{
			time = UnityEngine.Random.Range(10f, 20f);
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
		}
		// The exit retraces path[2], path[1] and path[0] with the door open. The character is
		// removed from the list and the window refreshed before the door closes.
		this.nyankoStatue.SetDoor(true);
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[2]), true, 1f, false);
		yield return null;
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[1]), true, 1f, false);
		yield return null;
		base.GotoRunningLinerNoNormalize(base.TransformPoint(param.param.path[0]), true, 1f, false);
		yield return null;
		this.nyankoStatue.RemoveCharaList(this.character);
		this.nyankoStatue.UpdateWindow();
		this.nyankoStatue.SetDoor(false);
		yield break;
	}
}
