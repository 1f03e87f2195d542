/*
 * Sends a character linked to an extended building along the check points to its own work point.
 * It then turns the character to the requested direction and alternates the parameter animation
 * with head banging. The routine never ends by itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Funassyi : CharacterStateBase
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
	}

	private Param m_Param;

	public CharacterState_Funassyi(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Funassyi, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (Param)param_;
		SetPosition(NormalizePosition(GetPosition()));
		List<Vector3> _tmp = new List<Vector3>();
		_tmp.AddRange(m_Param.toCheckPoints);
		// workPoints is indexed by extendCharacterId, giving each character its own spot, so the
		// id must be within the array.
		_tmp.Add(m_Param.workPoints[m_Param.extendCharacterId]);
		Vector3[] path = _tmp.ToArray();
		for (int i = 0; i < path.Length; i++)
		{
			path[i] = NormalizePosition(path[i]);
		}
		// On resume the run is skipped and the character is placed directly at the work point. It
		// then waits a random 0 to 1 seconds, which staggers the start of the loop.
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
		// Directions not listed here leave the current facing unchanged.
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
		while (true)
		{
			// The integer range 5 to 15 yields a loop count from 5 to 14.
			PlayAnimeAsync(m_Param.charaAnime, Random.Range(5, 15));
			yield return null;
			PlayAnimeAsync(CharaAnime.FunassyiHeadBanging);
			yield return null;
		}
	}
}
