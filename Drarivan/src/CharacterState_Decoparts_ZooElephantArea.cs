/*
 * Runs a cat to the elephant enclosure, plays there for a random time, then walks it back out.
 * DecopartsRoutine first stores the enclosure and the RoutineParam in the two fields. It then
 * walks entryPoint and actionRoute, faces the enclosure and runs a per-frame loop of feeding,
 * cheering or idling. Finally it walks the route in reverse plus exitPoint. OnFinished hands the
 * param's useMask to the enclosure's Finish only once both fields are set. OnDecopartsMoving
 * restores the enclosure's scale and rotation before passing control to the base handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Walks the param's route to the elephant enclosure and feeds or watches the elephant chosen by
/// actionType, then walks back out to the exit point.
/// </summary>
public class CharacterState_Decoparts_ZooElephantArea : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only when DecopartsRoutine starts, so it stays null if the state finishes or is moved
	/// before then; OnFinished and OnDecopartsMoving check for that.
	/// </summary>
	private ZooElephantArea m_Decoparts;
	private ZooElephantArea.RoutineParam m_Param;

	/// <summary>
	/// param and resume are not used here; the route and timing reach the state through
	/// DecopartsRoutine's param_ instead.
	/// </summary>
	public CharacterState_Decoparts_ZooElephantArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooElephantArea)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(this.m_Decoparts != null)
		{
			// Puts the enclosure back to unit scale and zero rotation before the base moving
			// handler runs; skipped while m_Decoparts is still unset.
			this.m_Decoparts.gameObject.transform.localScale = Vector3.one;
			this.m_Decoparts.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (ZooElephantArea)this.decoparts;
		this.m_Param = (ZooElephantArea.RoutineParam)param_;
		ZooElephantArea.ActionType type = this.m_Param.actionType;
		bool elephant = type == ZooElephantArea.ActionType.ELEPHANT_LEFT || type == ZooElephantArea.ActionType.ELEPHANT_RIGHT;
		// Only ELEPHANT_LEFT and GUEST_LEFT_01 count as left; every other action type, including
		// any further guest type, is treated as a right-hand spot.
		bool left = type == ZooElephantArea.ActionType.ELEPHANT_LEFT || type == ZooElephantArea.ActionType.GUEST_LEFT_01;

		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		yield return null;
		this.GotoRunningLinerNoNormalize(this.m_Param.actionRoute, false, 1f, false);
		yield return null;

		// Left and right spots face opposite ways, mirrored when the enclosure is turned.
		this.character.Direction = (left ^ this.m_Decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
		yield return null;

		this.playing = true;
		if(elephant)
		{
			this.PlayAnimeAsync(CharaAnime.GiveBambooWait);
			yield return null;
		}

		// The loop subtracts Time.deltaTime each frame, so a draw of 4.0 at 60 fps lasts about 240
		// frames, unless an abort request ends it sooner.
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time > 0.0f && !this.RequestingAbort())
		{
			time -= Time.deltaTime;
			// A fresh roll is made every frame: Random.Range(0, 100) yields 0–99, so <= 50 hits 51
			// of 100 values for an elephant spot, and <= 10 below hits 11 of 100 for a guest spot.
			if(elephant && UnityEngine.Random.Range(0, 100) <= 50)
			{
				// 象にえさをあげる
				if(left) this.m_Decoparts.ElephantLeftPlay(); else this.m_Decoparts.ElephantRightPlay();
				this.PlayAnimeAsync(CharaAnime.GiveBamboo);
			}
			else if(!elephant && UnityEngine.Random.Range(0, 100) <= 10)
			{
				this.PlayRandomCatVoice();
				this.PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				this.PlayAnimeAsync(elephant ? CharaAnime.GiveBambooWait : CharaAnime.Wait);
			}
			yield return null;
		}
		this.playing = false;

		this.PlayRandomCatVoice();
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		// Copies the list so that reversing it leaves the param's actionRoute untouched; a route
		// [A, B, C] becomes [C, B, A, exitPoint].
		List<Vector3> back = new List<Vector3>(this.m_Param.actionRoute);
		back.Reverse();
		back.Add(this.m_Param.exitPoint);
		this.GotoRunningLinerNoNormalize(back, false, 1f, false);
		yield return null;
		// The walks above skip normalisation, so the final position is normalised here, once the
		// cat is at the exit.
		this.SetNormalizePosition();
	}
}
