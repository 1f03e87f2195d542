/*
 * Runs a sit-only visit at a four-seat table. The character walks to its seat start point, sits
 * facing lookPoint for a random time between the table's minimum and maximum, stands, and returns
 * to the entry point. Unlike the other table states, it never hides or restores the shadow. It
 * calls Finish on the table when the state ends or the table is moved, once the routine has stored
 * its fields.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TableFourNonAction : CharacterState_DecopartsBase
{
	private const int SEATCOUNT = 4;

	private TableFourNonAction m_Table;

	private TableFourNonAction.RoutineParam m_Param;

	public CharacterState_Decoparts_TableFourNonAction(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TableFourNonAction)
	{
	}

	public override void OnFinished()
	{
		if (m_Table != null && m_Param != null)
		{
			m_Table.Finish(m_Param);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Table != null && m_Param != null)
		{
			m_Table.Finish(m_Param);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (TableFourNonAction.RoutineParam)param_;
		m_Table = (TableFourNonAction)decoparts;
		KeepGotoNoNormalize(m_Param.sitStartPoint);
		yield return null;
		// Facing is set from the vector sitPoint to sitStartPoint, so the character backs into the
		// seat.
		character.Direction = character.GetDirectionByVector(m_Param.sitStartPoint - m_Param.sitPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_Param.sitPoint, m_Table.sittingTime);
		yield return null;
		SetLookDirection(m_Param.lookPoint);
		PlayLoop(CharaAnime.Sit2);
		float sitTime = Random.Range(m_Table.minSitTime, m_Table.maxSitTime);
		// The random sit time uses the float overload of Random.Range, so any value between the
		// minimum and maximum is possible.
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;
		SetLookDirection(m_Param.sitStartPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_Param.sitStartPoint, m_Table.sittingTime);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
		yield return null;
	}
}
