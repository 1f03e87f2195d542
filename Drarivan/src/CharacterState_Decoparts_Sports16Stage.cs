/*
 * Moves one character through a sports stage: it walks its route, marks its slot ready and waits
 * until every slot is ready or the decoration times out. The FIRE character then lights the fire
 * in two steps, sets the light to ROLL and starts the music, while the others wait for that light.
 * Each character then plays its role for 15 to 20 seconds and walks the route back in reverse.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Sports stage: each character takes its place along its route; once everyone is ready (or the
/// wait times out) the torch bearer lights the fire and the others sing, dance or cheer.
/// </summary>
public class CharacterState_Decoparts_Sports16Stage : CharacterState_DecopartsBase
{
	private Sports16Stage m_Decoparts;
	private Sports16Stage.RoutineParam m_Param;

	public CharacterState_Decoparts_Sports16Stage(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Sports16Stage)
	{
	}

	/// <summary>
	/// Runs after the base cleanup and restores the shadow. Finish gets the character and slot only
	/// after DecopartsRoutine has set both fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Sports16Stage)decoparts;
		m_Param = (Sports16Stage.RoutineParam)param_;
		Sports16Stage.ActionType type = m_Param.actionType;
		Vector3[] path = TransformPoint(m_Param.routeParam.path);

		GotoRunningLinerNoNormalize(m_Param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(path);
		yield return null;

		character.SetFront();
		SetDirection();
		PlayLoop(type == Sports16Stage.ActionType.FIRE ? CharaAnime.Torch : CharaAnime.Wait);
		m_Decoparts.SetReady(true, m_Param.index);

		// 全員がそろうか、時間切れまで待つ
		while (!RequestingAbort() && !m_Decoparts.IsAllReady() && !m_Decoparts.IsTimeOut())
		{
			yield return null;
		}

		playing = true;
		if (type == Sports16Stage.ActionType.FIRE)
		{
			// 聖火をともす
			m_Decoparts.ReqFireState(Sports16Stage.FIRE_STATE.SMALL_START);
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
			m_Decoparts.ReqFireState(Sports16Stage.FIRE_STATE.BIG_START);
			m_Decoparts.ReqLight(Sports16Stage.LIGHT_STATE.ROLL);
			m_Decoparts.aPlayBGM();
		}
		else
		{
			// Without a torch bearer there is no one to light the fire, so nobody waits for it.
			while (!RequestingAbort() && m_Decoparts.IsReady(0) && !m_Decoparts.IsLightState(Sports16Stage.LIGHT_STATE.ROLL))
			{
				yield return null;
			}
		}

		CharaAnime anime = CharaAnime.GladMute2;
		// FIRE is tested first, so the ordered comparisons below sort only the other types. Types
		// up to STAIRS_3 take the stairs animation, types up to STAGE_4 dance, and the rest keep
		// GladMute2.
		if (type == Sports16Stage.ActionType.FIRE) anime = CharaAnime.Torch;
		else if (type <= Sports16Stage.ActionType.STAIRS_3) anime = m_Decoparts.GetStairsAnime();
		else if (type <= Sports16Stage.ActionType.STAGE_4) anime = CharaAnime.Dance;

		float time = Random.Range(15f, 20f);
		while (time > 0f && !RequestingAbort())
		{
			time -= Time.deltaTime;
			// Range(0, 100) gives 0 to 99, so the cheer starts on about 11 frames in 100. On the
			// other frames Wait loops.
			if (anime != CharaAnime.GladMute2) PlayLoop(anime);
			else if (Random.Range(0, 100) <= 10) PlayAnimeAsync(CharaAnime.GladMute2);
			else PlayLoop(CharaAnime.Wait);
			yield return null;
		}

		if (type == Sports16Stage.ActionType.FIRE)
		{
			// Only the bearer switches the light from ROLL to ALL, once its own time runs out.
			m_Decoparts.ReqLight(Sports16Stage.LIGHT_STATE.ALL);
		}
		playing = false;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;

		// Reverses the route array in place, so the walk back retraces the route from its far end.
		System.Array.Reverse(path);
		GotoRunningOrWalkNoNormalizeIfAbort(path);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
		yield return null;
		SetNormalizePosition();
	}
}
