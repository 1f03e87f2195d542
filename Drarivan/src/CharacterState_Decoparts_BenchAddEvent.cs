/*
 * Runs the same walk-in, sit or dive, wait, sit-up and walk-out sequence as the plain bench, and
 * at each stage plays a sound chosen from the parameters' event list. Stages fire in order: state
 * change on entry, sit start after reaching the start point, sit at the action point, and stand
 * before the sit-up. OnFinished releases the bench with the stored use flag.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CharacterState_Decoparts_BenchAddEvent : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned at routine start; ExecuteEvent reads it, so no event may fire before that
	/// assignment.
	/// </summary>
	private BenchAddEvent.RoutineParam m_param;

	public CharacterState_Decoparts_BenchAddEvent(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BenchAddEvent)
	{

	}

	public override void OnFinished()
	{
		base.OnFinished();
		
		if (decoparts != null && m_param != null)
		{
			((BenchAddEvent)decoparts).Finish(m_param.useFlag);
		}
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_param = (BenchAddEvent.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_param.entryPoint;
		Vector3 toPosition = basePosition + m_param.actionPoint;
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, m_param.actionStartTiming);
		BenchAddEvent bench = decoparts.GetComponent<BenchAddEvent>();

		ExecuteEvent(BenchAddEvent.ActionEvent.ON_STATE_CHANGE);

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		// Fires once the walk to the start point has returned, before either action branch.
		ExecuteEvent(BenchAddEvent.ActionEvent.ON_SIT_START);

		if (m_param.actionType == BenchAddEvent.ActionType.Sit)
		{
			Character.DIRECTION sitDirection = 0x0 | ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown);

			float t = 0f;
			float time = m_param.actionTime;

			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (m_param.actionType == BenchAddEvent.ActionType.Dive)
		{
			SetLookDirection(toPosition);

			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * m_param.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);

			float t = 0f;
			float time = m_param.actionTime;
			bool switchAnime = false;

			while (t < time)
			{
				t += Time.deltaTime;

				float ratio = Mathf.Clamp01(t / time);

				if (!switchAnime && ratio > m_param.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}

				SetPosition(bezier.GetPointAtTime(ratio));
				yield return null;
			}

			if (bench != null)
			{
				bench.EmmitDustParticle();
			}

			middlePosition = fromPosition + m_param.diveLandingOffset;
		}

		// Outside the branches, so it fires after a sit, after a dive, and for any other action
		// type.
		ExecuteEvent(BenchAddEvent.ActionEvent.ON_SIT);
	
		// Both branches end snapped to the action point here, followed by a random wait between
		// minSitTime and maxSitTime.
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(Random.Range(m_param.minSitTime, m_param.maxSitTime));
		yield return null;

		SetLookDirectionLR(fromPosition);
		ExecuteEvent(BenchAddEvent.ActionEvent.ON_STAND);

		animeManager.Play(CharaAnime.Situp);

		float situpTime = m_param.situpTime;

		{
			float t = 0f;

			while (t < situpTime)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / situpTime));
				yield return null;
			}
		}

		SetPosition(middlePosition);

		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}

	/// <summary>
	/// For each event entry whose trigger matches _type, plays one sound picked at random; entries
	/// with an empty list are skipped, and several matching entries each play one. With three
	/// sounds, r falls in 0..2 because the integer Random.Range excludes its upper bound.
	/// </summary>
	private void ExecuteEvent(BenchAddEvent.ActionEvent _type)
	{
		int r;
		
		foreach (var e in m_param.actionEventList.Where(d => d.onType == _type))
		{
			if (e.seList.Count > 0)
			{
				r = UnityEngine.Random.Range(0, e.seList.Count);
				SoundManager.GetInstance().Play(e.seList[r], -1);
			}
		}
	}
}
