/*
 * Runs a character through one of three fire-training drills (hose spraying, a rope-and-crawl
 * course, or a ladder) picked from the routine parameter's action type. DecopartsRoutine stores
 * the parameter and the FireTraining component, then runs the chosen routine and blocks until it
 * ends. Each routine moves through path points converted by TransformPoint and yields after every
 * move or animation call. The stored parameter and component are shared state: the routines read
 * the component to ask whether the statue is turned, and OnFinished uses the parameter to release
 * the decoration.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Same structure as the fire station: three routines chosen by action type, with turned statues
/// mirroring every left/right facing.
/// </summary>
public class CharacterState_Decoparts_FireTraining : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set from the decoration in DecopartsRoutine and read by every routine, so it is null until
	/// that routine has run.
	/// </summary>
	private FireTraining nyankoStatue;
	private FireTraining.RoutineParam routineParam;
	private FireTraining.RouteParam routeParam;
	private FireTraining.ActionType actionType = FireTraining.ActionType.NUM;
	public CharacterState_Decoparts_FireTraining(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FireTraining)
	{
	}
	
	/// <summary>
	/// The shadow is restored first because RopeRoutine hides it during the hang animation, and the
	/// state may end before that step restores it.
	/// </summary>
	public override void OnFinished()
	{
		this.RestoreShadow();
		// Finish is sent only once DecopartsRoutine has stored a parameter, so a state that ends
		// earlier releases nothing.
		if (this.decoparts != null && this.routineParam != null)
		{
			((FireTraining)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		
		base.OnFinished();
	}

	/// <summary>
	/// Brings the decoration back to identity scale and rotation and restores the shadow before the
	/// base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (FireTraining.RoutineParam)param_;
		this.nyankoStatue = this.decoparts.GetComponent<FireTraining>();
		// An action type other than WATER, ROPE or LADDER matches no case, and the routine ends at
		// once.
		switch (this.routineParam.actionType)
		{
			case FireTraining.ActionType.WATER:
				this.RunAsyncAndBlockedResume(this.WaterRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
			case FireTraining.ActionType.ROPE:
				this.RunAsyncAndBlockedResume(this.RopeRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
			case FireTraining.ActionType.LADDER:
				this.RunAsyncAndBlockedResume(this.LadderRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
		}
		yield break;
	}
	
	/// <summary>
	/// Needs at least two path points. The character walks in over points 0 and 1 and leaves over 1
	/// and 0, so it ends at point 0, not at the entry point.
	/// </summary>
	private IEnumerator WaterRoutine(FireTraining.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		
		for (int i = 0; i < 2; ++i)
		{
			this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		
		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// The hose is aimed for 1-2 seconds, sprays for 10-15, then winds down for 1-2 before
		// being switched off.
		this.nyankoStatue.WaterHose(false, true);
		this.PlayLoop(CharaAnime.PaintNonBlush);
		// Each phase counts a random duration down by frame time, so a phase lasts at least one
		// frame even when the roll is tiny.
		float time = Random.Range(1f, 2f);
		while (0f < time)
        {
			time -= Time.deltaTime;
			yield return null;
		}

		this.nyankoStatue.WaterHose(true, true);

		time = Random.Range(10f, 15f);
		while (0f < time)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		this.nyankoStatue.WaterHose(false, true);
		time = Random.Range(1f, 2f);
		while (0f < time)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		this.nyankoStatue.WaterHose(false, false);
		this.PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
		yield return null;

		// Counts down from 1 to 0, retracing the walk-in in reverse.
		for (int i = 1; i >= 0; --i)
		{
			this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Order of points: 0-1 run in, 2 climb, 3 hang, 4-5 walk, 6 jump down, 7-10 crawl, 11 walk, 12
	/// jump, 13 run out.
	/// </summary>
	private IEnumerator RopeRoutine(FireTraining.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		for (int i = 0; i < 2; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[2]), 3f);
		yield return null;

		// The hang animation is placed by teleport, not movement, and the shadow is hidden only
		// while it plays.
		this.SetPosition(TransformPoint(param.param.path[3]));
		this.HideShadow();
		this.PlayAnimeAsync(CharaAnime.RopeHangOnFront, false);
		yield return null;
		this.RestoreShadow();

		// The character is placed directly on point 4 and then walks to 5, so there is no movement
		// between the hang point 3 and point 4.
		this.SetPosition(TransformPoint(param.param.path[4]));
		this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[5]));
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// This jump uses a fixed height of 0.5 instead of DEFAULT_JUMP_HEIGHT, unlike the later
		// jump to point 12.
		this.PlayJumpMotionAsync(TransformPoint(param.param.path[6]), DEFAULT_JUMP_SPEED, 0.5f);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		// The crawl loop starts before the first move, so the crawl animation already shows as the
		// move toward point 7 begins.
		this.PlayLoop(CharaAnime.CrawlFront);
		// Path points 7-10 are crawled through; the path needs at least 14 points.
		for (int i = 7; i < 11; ++i)
		{
			this.PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(param.param.path[i]), -1f);
			yield return null;
		}
		this.PlayAnimeAsync(CharaAnime.Glad, 2, false);
		yield return null;

		// The bounds 11 and 12 let this loop run exactly once, visiting point 11 only.
		for (int i = 11; i < 12; ++i)
		{
			this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}

		this.PlayJumpMotionAsync(TransformPoint(param.param.path[12]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// The routine ends at point 13 and does not return to the entry point.
		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[13]), true, 1f, false);
		yield return null;
		yield break;
	}

	/// <summary>
	/// Path points are visited out of order (4, 5, 7, 8, 6, 5, 3), so their layout must match this
	/// sequence.
	/// </summary>
	private IEnumerator LadderRoutine(FireTraining.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		for (int i = 0; i < 4; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// The character moves to point 4 while the Wait animation plays, not a walk or run.
		this.PlayAnimeAndMoveAsync(CharaAnime.Wait, TransformPoint(param.param.path[4]), 4f);
		yield return null;

		this.PlayJumpMotionAsync(TransformPoint(param.param.path[5]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[7]), true, 1f, false);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		this.PlayAnimeAsync(CharaAnime.HipDance, 1, false);
		yield return null;

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[8]), true, 1f, false);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		this.PlayAnimeAsync(CharaAnime.FastTurn, 3, false);
		yield return null;

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[6]), true, 1f, false);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[5]), true, 1f, false);
		yield return null;

		// Jumps from point 5 back to point 3, the last approach point, where the routine ends.
		// Because index 8 is used, the path needs at least nine points.
		this.PlayJumpMotionAsync(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		yield break;
	}
}
