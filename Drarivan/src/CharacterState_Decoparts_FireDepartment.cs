/*
 * Drives a character through one of three fire station routines picked by the routine parameter's
 * action type: bell, pole or guest. DecopartsRoutine caches the FireDepartment component and hands
 * off to the matching routine. Each routine walks a fixed sequence of path points converted with
 * TransformPoint and yields after every movement or animation call. The bell and pole routines
 * coordinate through flags on the shared component. The bell routine sets the jingle flag that the
 * pole routine waits for, both take and release the pole-use flag around rope climbing, and both
 * call SetFinish and wait on CheckFinish before playing FishingSuccess.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FireDepartment : CharacterState_DecopartsBase
{
	/// <summary>
	/// Fetched at the start of DecopartsRoutine; every shared flag below is read and written
	/// through it.
	/// </summary>
	private FireDepartment nyankoStatue;
	/// <summary>
	/// Kept so OnFinished can pass the use flag and index to Finish even when the state ends
	/// mid-routine; while it is still null, the Finish call is skipped.
	/// </summary>
	private FireDepartment.RoutineParam routineParam;
	private FireDepartment.RouteParam routeParam;
	private FireDepartment.ActionType actionType = FireDepartment.ActionType.NUM;
	public CharacterState_Decoparts_FireDepartment(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FireDepartment)
	{
	}
	
	public override void OnFinished()
	{
		// BellRoutine hides the shadow around its last jump and only shows it again after a yield,
		// so ending during that yield would otherwise leave it hidden.
		this.RestoreShadow();
		if (this.decoparts != null && this.routineParam != null)
		{
			((FireDepartment)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}
		
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Restores the shadow and resets the decoration's scale and rotation to identity before
		// the base move handling runs.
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
		this.routineParam = (FireDepartment.RoutineParam)param_;
		this.nyankoStatue = this.decoparts.GetComponent<FireDepartment>();
		// An action type outside these three cases ends the routine without moving the character.
		switch (this.routineParam.actionType)
		{
			case FireDepartment.ActionType.BELL:
				this.RunAsyncAndBlockedResume(this.BellRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
			case FireDepartment.ActionType.POLE:
				this.RunAsyncAndBlockedResume(this.PoleRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
			case FireDepartment.ActionType.GUEST:
				this.RunAsyncAndBlockedResume(this.GuestRoutine(this.routineParam, resumed), null, null);
				yield return null;
				break;
		}
		yield break;
	}
	
	private IEnumerator BellRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		// Reach the entry point, then run through path points 0 to 3; this routine reads indexes
		// up to 18, so the path needs at least 19 entries.
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		for (int i = 0; i < 4; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		
		// Each facing choice below picks the left/right-swapped variant when IsTurned is true.
		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		
		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;

		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[4]), -1f);
		yield return null;
		
		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		
		this.PlayJumpMotionAsync(TransformPoint(param.param.path[6]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		for (int i = 7; i < 11; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		
		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// Clear the jingle flag before ringing, so a PoleRoutine waiting on CheckCatJingle holds
		// until the first strike.
		this.nyankoStatue.SetCatJingle(false);

		// Four strikes, each preceded by 0.48 s of idling, about 29 frames at 60 fps; the bell
		// animation is started only on the first strike, while the jingle flag is set after every
		// strike.
		int count = 4;
		float time = 0.2f;
		bool is_start = false;
		while (0 < count)
		{
			time = 0.48f;
			this.PlayLoop(CharaAnime.Wait);
			while (0f < time)
            {
				time -= Time.deltaTime;
				yield return null;
			}
			this.PlayAnimeAsync(CharaAnime.BellHammer, false);
			yield return null;

			if (!is_start)
            {
				this.nyankoStatue.BellAnim(true);
				is_start = true;
			}

			this.nyankoStatue.SetCatJingle(true);
			--count;
		}

		for (int i = 11; i < 13; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}

		// Jump back to path point 3 with a lower arc of 0.5; the shadow is hidden for the jump and
		// restored after it.
		this.PlayJumpMotionAsync(TransformPoint(param.param.path[3]), DEFAULT_JUMP_SPEED, 0.5f);
		this.HideShadow();
		yield return null;
		this.RestoreShadow();

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		// The pole-use flag acts as a lock: wait until no one holds it, take it, and release it
		// once the climb through point 16 is done.
		while (this.nyankoStatue.CheckPoolUse())
        {
			yield return null;
		}

		this.nyankoStatue.SetPoolUse(true);

		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;

		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[13]), -1f);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		for (int i = 14; i < 17; ++i)
		{
			this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[i]), -1f);
			yield return null;
		}

		this.nyankoStatue.SetPoolUse(false);

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[17]), true, 1f, false);
		yield return null;

		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		// Register this index as done, then wait until CheckFinish is true or 15 s pass, so
		// partners end together without stalling forever.
		this.nyankoStatue.SetFinish(param.index);

		time = 0f;
		while (!this.nyankoStatue.CheckFinish() && time < 15.0f)
		{
			time += Time.deltaTime;
			yield return null;
		}

		this.PlayAnimeAsync(CharaAnime.FishingSuccess, 3, false);
		yield return null;

		this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[18]));
		yield return null;
		yield break;
	}

	private IEnumerator PoleRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		// This path reads indexes 0 to 9, so it needs at least 10 entries.
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		for (int i = 0; i < 5; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		// Wait until the pole is free and the bell has set the jingle flag; after 15 s of waiting,
		// the loop breaks and the flag is taken regardless.
		float time = 0f;
		while (this.nyankoStatue.CheckPoolUse() || !this.nyankoStatue.CheckCatJingle())
		{
			time += Time.deltaTime;

			if (15.0f <= time)
            {
				break;
            }

			yield return null;
		}

		this.nyankoStatue.SetPoolUse(true);

		this.PlayLoop(CharaAnime.RopeClimbing);
		yield return null;

		this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[5]), -1f);
		yield return null;

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		for (int i = 6; i < 8; ++i)
		{
			this.PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, TransformPoint(param.param.path[i]), -1f);
			yield return null;
		}

		// Release the pole before walking to point 8 so another waiting climber can start.
		this.nyankoStatue.SetPoolUse(false);

		if (!this.nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[8]), true, 1f, false);
		yield return null;

		this.PlayLoop(CharaAnime.Wait);
		yield return null;

		this.nyankoStatue.SetFinish(param.index);

		time = 0f;
		while (!this.nyankoStatue.CheckFinish() && time < 15.0f)
		{
			time += Time.deltaTime;
			yield return null;
		}

		this.PlayAnimeAsync(CharaAnime.FishingSuccess, 3, false);
		yield return null;

		this.GotoWalkLinerNoNormalize(TransformPoint(param.param.path[9]));
		yield return null;
		yield break;
	}

	private IEnumerator GuestRoutine(FireDepartment.RoutineParam param, bool resumed)
	{
		this.GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		for (int i = 0; i < 2; ++i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}

		// The guest walks to points 0 and 1, idles for a random 1 to 2 seconds, plays GladMute2,
		// then retraces points 1 and 0; it touches no shared flags.
		float time = Random.Range(1f, 2f);
		this.PlayLoop(CharaAnime.Wait);
		while (0f < time)
        {
			time -= Time.deltaTime;
			yield return null;
		}

		this.PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
		yield return null;

		for (int i = 1; i >= 0; --i)
		{
			this.GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true, 1f, false);
			yield return null;
		}
		yield break;
	}
}
