/*
 * Runs a character's visit to a big mushroom part, choosing by the parameters' animation type
 * between sitting on it and jumping up to sleep on it; any other type ends at once without moving.
 * The child shadow sprite is made fully transparent for the visit and set back to opaque white
 * when the part moves or the state ends. The part, parameters and entry position go into fields at
 * routine start, so OnFinished can release the part with its mask and OnDecopartsMoving can put
 * the character back at the entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BigMushroom : CharacterState_DecopartsBase
{
	private BigMushroom					m_Decoparts;
	private BigMushroom.RoutineParam	m_Param;
	/// <summary>
	/// Looked up under the child named Shadow at routine start; null until then, so both restore
	/// paths check it.
	/// </summary>
	private exSprite					m_Shadow;
	private Vector3						m_DecoPos;
	/// <summary>
	/// Entry point in local coordinates; SitOn's exit walk and OnDecopartsMoving both use it.
	/// </summary>
	private Vector3						m_EntryPos;


	public CharacterState_Decoparts_BigMushroom(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BigMushroom)
	{
		
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}

		// 影を元に戻す
		if (m_Shadow != null)
		{
			// Opaque white with full alpha undoes the zero-alpha colour set when the visit began.
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を元に戻す
		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}

		// A non-null parameter means the routine has begun and m_EntryPos holds a real position,
		// so the character is moved off the part before the base moving routine runs.
		if (m_Param != null)
		{
			SetPosition(m_EntryPos);
		}
			
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Decoparts = (BigMushroom)decoparts;
		m_Param = (BigMushroom.RoutineParam)_param;

		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		m_DecoPos = decoparts.transform.localPosition;
		m_EntryPos = m_DecoPos + m_Param.entryPoint;

		// Stays true for the whole sit or sleep sub-routine and is cleared when it returns.
		playing = true;

		switch (m_Param.animeType)
		{
		case CharaAnime.Sit:
			// 影を消す
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(SitOn());
			yield return null;
			break;
		case CharaAnime.Sleeping:
			// 影を消す
			m_Shadow.color = new Color(1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(SleepOn());
			yield return null;
			break;
		}

		playing = false;
	}

	private IEnumerator SitOn()
	{
		// sitLandPosition is where the walk in ends and the sit-up returns to; sitPosition is the
		// seat itself.
		Vector3 sitPosition = m_DecoPos + m_Param.sitPoint;
		Vector3 sitLandPosition = m_DecoPos + m_Param.sitLandPoint;

		GotoWalkLinerNoNormalize(sitLandPosition);
		yield return null;

		// Faces Right when the seat lies left of the entry point, otherwise Left.
		character.Direction = 0x0 | ((sitPosition.x < m_EntryPos.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);

		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		WaitForSecond(0.2f);
		yield return null;

		// The Sitdown clip length is passed with the target, tying the slide onto the seat to the
		// animation's length.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit);

		WaitForSecondWithRequestingAbort(Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;


		WaitForSecond(0.1f);
		yield return null;

		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	// 寝る
	private IEnumerator SleepOn()
	{
		// Recomputes entry and sleep points from the part's current local position instead of
		// using the stored fields.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sleepPosition = basePosition + m_Param.sleepPoint;

		{
			// ジャンプして乗る
			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + sleepPosition) * 0.5f + Character.JumpVector * 2f, sleepPosition);

			character.Direction = Character.DIRECTION.Back | ((entryPosition.x < sleepPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = Character.DIRECTION.Back | ((entryPosition.x < sleepPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			animeManager.Play(CharaAnime.Jump2);

			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

				float t = 0f;
				// Position is sampled before t advances, so the first frame is the curve start and
				// the last sampled ratio stays below 1; with limit 0.5 and 0.2 s frames the ratios
				// are 0, 0.4 and 0.8, and the SetPosition after the loop lands on 1.
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}

			SetPosition(bezier.GetPointAtTime(1f));
		}
		
		//sit
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		yield return new WaitForSeconds(0.2f);

		// さらにまっすぐ
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		yield return new WaitForSeconds(0.2f);

		//sleep
		SetDirection();
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float t = 0f;
			// Float Random.Range includes both bounds, so the sleep lasts between minSleepTime and
			// maxSleepTime unless aborted.
			float limit = Random.Range(m_Param.minSleepTime, m_Param.maxSleepTime);

			while (t < limit)
			{
				// Checked every frame, so an abort request ends the sleep early instead of waiting
				// out the random time.
				if (RequestingAbort())
				{
					break;
				}
				t += Time.deltaTime;
				yield return null;
			}
		}

		//wakeup
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
	
		{
			// ジャンプして戻る
			Bezier2 bezier = new Bezier2(sleepPosition, (sleepPosition + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);

			SetDirection();

			character.SetFront();
			
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			SetDirection();
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);

				float t = 0f;
				// Same sampling as the jump up, but with no snap after the loop; the SetPosition
				// to entryPosition below sets the final point.
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
		}

		//walk
		SetPosition(entryPosition);
		// Plays the landing animation at the entry point, which ends the visit; DecopartsRoutine
		// then clears playing.
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

}
