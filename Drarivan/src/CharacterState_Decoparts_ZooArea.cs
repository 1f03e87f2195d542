/*
 * Runs a guest visit to the zoo area as a coroutine. The character runs to the entry point and
 * along the action route, faces the animals, sings or idles for a random time, cheers, and runs
 * back along the reversed route to the exit point. DecopartsRoutine sets the fields that
 * OnFinished uses to release the part.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Walks the param's route to a viewing spot of the zoo area, watches (or sings) there for a
/// while, then walks back out to the exit point.
/// </summary>
public class CharacterState_Decoparts_ZooArea : CharacterState_DecopartsBase
{
	private ZooArea m_Decoparts;
	private ZooArea.RoutineParam m_Param;

	public CharacterState_Decoparts_ZooArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooArea)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(this.m_Decoparts != null && this.m_Param != null)
		{
			// Finish is called only once the routine has set both fields.
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(this.m_Decoparts != null)
		{
			// The part's scale and rotation are reset before the base moving routine.
			this.m_Decoparts.gameObject.transform.localScale = Vector3.one;
			this.m_Decoparts.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (ZooArea)this.decoparts;
		this.m_Param = (ZooArea.RoutineParam)param_;
		ZooArea.ActionType type = this.m_Param.actionType;
		// For example, GUEST_SONG_LEFT_01 sets both song and left, and GUEST_RIGHT_01 sets
		// neither.
		bool song = type == ZooArea.ActionType.GUEST_SONG_LEFT_01 || type == ZooArea.ActionType.GUEST_SONG_RIGHT_01;
		bool left = type == ZooArea.ActionType.GUEST_LEFT_01 || type == ZooArea.ActionType.GUEST_SONG_LEFT_01;

		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		yield return null;
		this.GotoRunningLinerNoNormalize(this.m_Param.actionRoute, false, 1f, false);
		yield return null;

		// Left and right spots face opposite ways, mirrored when the area is turned.
		this.character.Direction = (left ^ this.m_Decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
		yield return null;

		this.playing = true;
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		if(song)
		{
			// 動物に向かって歌う
			this.animeManager.PlayLoop(CharaAnime.Sing);
			this.WaitForSecondWithRequestingAbort(time);
			yield return null;
		}
		else
		{
			while(time > 0.0f && !this.RequestingAbort())
			{
				// The idle time counts down one frame at a time, and an abort ends it early.
				time -= Time.deltaTime;
				// The integer overload yields 0 to 99, and 11 of those values pass, so each frame
				// has an 11% chance of a voice and a cheer.
				if(UnityEngine.Random.Range(0, 100) <= 10)
				{
					this.PlayRandomCatVoice();
					this.PlayAnimeAsync(CharaAnime.GladMute2);
				}
				else
				{
					this.PlayAnimeAsync(CharaAnime.Wait);
				}
				yield return null;
			}
		}
		this.playing = false;

		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		// The reversed copy leaves m_Param.actionRoute untouched, and the exit point is appended
		// as the final stop.
		List<Vector3> back = new List<Vector3>(this.m_Param.actionRoute);
		back.Reverse();
		back.Add(this.m_Param.exitPoint);
		this.GotoRunningLinerNoNormalize(back, false, 1f, false);
		yield return null;
		// Called once the walk back is done, after the whole route was walked without normalizing.
		this.SetNormalizePosition();
	}
}
