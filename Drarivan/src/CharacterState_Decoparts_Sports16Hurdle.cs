using System.Collections;
using UnityEngine;

/// <summary>
/// Hurdle race: run the course from the start, leaping from point to point over the hurdles, and
/// finish at the end point.
/// </summary>
public class CharacterState_Decoparts_Sports16Hurdle : CharacterState_DecopartsBase
{
	private Sports16Hurdle m_Decoparts;

	public CharacterState_Decoparts_Sports16Hurdle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Sports16Hurdle)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Sports16Hurdle)decoparts;
		Sports16Hurdle.RoutineParam param = (Sports16Hurdle.RoutineParam)param_;
		// IsUsable hands no running path over, so the course comes from the hurdle's own points.
		Vector3[] path = param.runningPath ?? TransformPoint(m_Decoparts.runningPoint);

		GotoRunningLinerNoNormalize(param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(param.jumpPoint);
		yield return null;

		// スタートの構え
		SetLookDirectionLR(param.endPoint);
		PlayAnimeAsync(CharaAnime.Crouch);
		yield return null;

		playing = true;
		for (int i = 0; i < path.Length && !RequestingAbort(); i++)
		{
			SetLookDirectionLR(path[i]);
			PlayJumpMotionAsync(path[i], DEFAULT_JUMP_SPEED, 1f);
			yield return null;
		}
		GotoRunningLinerNoNormalize(param.endPoint);
		yield return null;
		playing = false;

		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		SetNormalizePosition();
	}
}
