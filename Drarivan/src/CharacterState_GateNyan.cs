/*
 * Walks a character through the check points to its own work point, turns it and alternates the
 * parameter animation with farm care. Normalizing positions can be switched off. An interrupt
 * registered in the constructor ends this: once the character has reached its spot and the
 * building reports that it has extended, _GoBack plays a glad animation, runs back along
 * backCheckPoints and destroys the character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_GateNyan : CharacterStateBase
{
	public class Param
	{
		public ExtendBuildingObject extendBuildingObject;

		public int extendCharacterId;

		public Vector3[] toCheckPoints;

		public Vector3[] workPoints;

		public Vector3[] backCheckPoints;

		public Character.DIRECTION lookDirection;

		public CharaAnime charaAnime;

		/// <summary>
		/// When false, the current position and the path points are used as given, without
		/// NormalizePosition.
		/// </summary>
		public bool isNormalize = true;
	}

	private bool m_HasReachedWorkPosition;

	private Param m_Param;

	public CharacterState_GateNyan(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.GateNyan, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (Param)param_;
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
		switch (m_Param.lookDirection)
		{
		case Character.DIRECTION.Back:
			character.SetBack();
			character.SetLeft();
			break;
		case Character.DIRECTION.BackRight:
			character.SetBack();
			character.SetRight();
			break;
		case Character.DIRECTION.Left:
			character.SetFront();
			character.SetLeft();
			break;
		case Character.DIRECTION.Right:
			character.SetFront();
			character.SetRight();
			break;
		}
		// Set only after arriving and turning, so the quit interrupt cannot fire while the
		// character is still on the way.
		m_HasReachedWorkPosition = true;
		while (true)
		{
			PlayAnimeAsync(m_Param.charaAnime, Random.Range(5, 15));
			yield return null;
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}

	private bool _IsQuit()
	{
		// Returns false before Routine has stored the param, or when there is no building to
		// watch.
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
		// path refers to the param's own array, so normalizing writes back into backCheckPoints.
		Vector3[] path = m_Param.backCheckPoints;
		for (int i = 0; i < path.Length; i++)
		{
			if (m_Param.isNormalize)
			{
				path[i] = NormalizePosition(path[i]);
			}
		}
		GotoRunningLiner(path);
		yield return null;
		character.Destroy();
	}
}
