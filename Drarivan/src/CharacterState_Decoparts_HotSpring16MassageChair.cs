using UnityEngine;
using System.Collections;

/// <summary>
/// Massage chair: walk the route to the chair, sit down and shake along with the massage for a
/// while, then stand up and walk back.
/// </summary>
public class CharacterState_Decoparts_HotSpring16MassageChair : CharacterState_DecopartsBase
{
	HotSpring16MassageChair m_Decoparts;
	HotSpring16MassageChair.RoutineParam m_Param;

	public CharacterState_Decoparts_HotSpring16MassageChair(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HotSpring16MassageChair)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (HotSpring16MassageChair)decoparts;
		m_Param = (HotSpring16MassageChair.RoutineParam)param_;
		Vector3[] path = TransformPoint(m_Param.param.path);
		// The last route point is the seat; the character sits down onto it from the point before.
		Vector3 seat = path[path.Length - 1];

		GotoWalkLinerNoNormalize(m_Param.entryPoint);
		yield return null;
		for(int i = 0; i < path.Length - 1; i++)
		{
			GotoWalkLinerNoNormalize(path[i]);
			yield return null;
		}

		playing = true;
		character.SetFront();
		SetDirection();
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, seat, 0.6f);
		yield return null;

		// マッサージ中はときどき体が揺れる
		float time = Random.Range(10f, 20f);
		while(time > 0f && !RequestingAbort())
		{
			time -= Time.deltaTime;
			if(Random.Range(0, 100) < 2)
			{
				PlayAnimeAsync(CharaAnime.SitShake, Random.Range(2, 5));
				yield return null;
			}
			PlayLoop(CharaAnime.Sit2);
			yield return null;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Situp2, path.Length > 1 ? path[path.Length - 2] : m_Param.entryPoint, 0.6f);
		yield return null;
		playing = false;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;

		System.Array.Reverse(path);
		GotoRunningOrWalkNoNormalizeIfAbort(path);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
		yield return null;
		SetNormalizePosition();
	}
}
