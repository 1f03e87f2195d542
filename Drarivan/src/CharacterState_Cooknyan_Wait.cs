/*
 * Sends the character through toCheckPoints to the work point indexed by extendCharacterId, turns
 * it to the configured direction and alternates a work animation with FarmCare indefinitely. After
 * arrival, once the extend building reports HasExtended, the interrupt plays a glad motion, runs
 * backCheckPoints and destroys the character. A resumed state skips the walk, places the character
 * at the work point and waits a random time under one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Cooknyan_Wait : CharacterStateBase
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

	private CharacterState_Cooknyan_Wait.Parameter m_Param;

	private bool m_HasReachedWorkPosition;

	public CharacterState_Cooknyan_Wait(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Cooknyan_Wait, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (param_ as CharacterState_Cooknyan_Wait.Parameter);
		// With isNormalize set, the starting position and each path point are passed through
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
		// Facing changes only for the four listed directions; other values leave it as is.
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
			// Random.Range(5, 15) with ints repeats the animation 5 to 14 times.
			PlayAnimeAsync(m_Param.charaAnime, Random.Range(5, 15));
			yield return null;
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}

	private bool _IsQuit()
	{
		// Stays false before the work point is reached, so leaving cannot interrupt the walk in.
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
				// Writes the normalized points back into the parameter's own backCheckPoints
				// array.
				path[i] = NormalizePosition(path[i]);
			}
		}
		GotoRunningLiner(path);
		yield return null;
		character.Destroy();
	}
}
