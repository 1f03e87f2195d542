/*
 * Walks the character through toCheckPoints to its own work point, picked by extendCharacterId. It
 * then faces the configured direction and loops a work animation followed by FarmCare. Once it has
 * arrived and the extend building reports HasExtended, the interrupt plays a glad motion, walks
 * backCheckPoints and destroys the character. On resume the character is placed straight at the
 * work point and waits a random time under one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Cooknyan_Idle : CharacterStateBase
{
	public class Parameter
	{
		public ExtendBuildingObject extendBuildingObject;

		public int extendCharacterId;

		public Vector3[] toCheckPoints;

		public Vector3[] workPoints;

		public Vector3[] backCheckPoints;

		public Character.DIRECTION lookDirection;

		public CharaAnime charaAnime;

		public bool isNormalize = true;
	}

	private CharacterState_Cooknyan_Idle.Parameter m_Param;

	private bool m_HasReachedWorkPosition;

	public CharacterState_Cooknyan_Idle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Cooknyan_Idle, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = param_ as CharacterState_Cooknyan_Idle.Parameter;
		// When isNormalize is set, the start position and every path point pass through
		// NormalizePosition.
		SetPosition(m_Param.isNormalize ? NormalizePosition(GetPosition()) : GetPosition());
		List<Vector3> _tmp = new List<Vector3>();
		_tmp.AddRange(m_Param.toCheckPoints);
		_tmp.Add(m_Param.workPoints[m_Param.extendCharacterId]);
		Vector3[] path = _tmp.ToArray();
		for (int i = 0; i < path.Length; i++)
		{
			if (m_Param.isNormalize)
			{
				path[i] = NormalizePosition(path[i]);
			}
		}
		if (!resumed)
		{
			GotoRunningLiner(path);
			yield return null;
		}
		else
		{
			SetPosition(path[path.Length - 1]);
			WaitAsync(Random.value, true);
			yield return null;
		}
		// Only the four listed directions change facing; any other value keeps the current one.
		switch (m_Param.lookDirection)
		{
		case Character.DIRECTION.Left:
			character.SetFront();
			character.SetLeft();
			break;
		case Character.DIRECTION.Back:
			character.SetBack();
			character.SetLeft();
			break;
		case Character.DIRECTION.Right:
			character.SetFront();
			character.SetRight();
			break;
		case Character.DIRECTION.BackRight:
			character.SetBack();
			character.SetRight();
			break;
		}
		m_HasReachedWorkPosition = true;
		while (true)
		{
			// Random.Range(5, 15) with ints gives 5 to 14 repetitions.
			PlayAnimeAsync(m_Param.charaAnime, Random.Range(5, 15));
			yield return null;
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}

	private bool _IsQuit()
	{
		// Returns false until the work point is reached, so the walk in is never cut short.
		if (m_Param == null || m_Param.extendBuildingObject == null)
		{
			return false;
		}
		return m_HasReachedWorkPosition && m_Param.extendBuildingObject.HasExtended();
	}

	private IEnumerator _GoBack()
	{
		PlayAnimeAsync(CharaAnime.GladMute, 3);
		yield return null;
		Vector3[] path = m_Param.backCheckPoints;
		for (int i = 0; i < path.Length; i++)
		{
			if (m_Param.isNormalize)
			{
				// Normalizes the parameter's backCheckPoints array in place.
				path[i] = NormalizePosition(path[i]);
			}
		}
		GotoRunningLiner(path);
		yield return null;
		character.Destroy();
	}
}
