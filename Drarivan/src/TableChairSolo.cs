/*
 * Handles a single-seat chair with one busy flag: IsUsable hands out the seat whenever it is free,
 * whatever the character's position, and Finish frees it again. The point properties convert the
 * stored local points with the referenced m_Decoparts object's TransformPoint, not this object's.
 */
using UnityEngine;
using System;

public class TableChairSolo : DecopartsManager
{
	/// <summary>
	/// Supplies the TransformPoint used by the four point properties.
	/// </summary>
	[SerializeField] private DecopartsManager m_Decoparts;
	private bool m_IsBusy;

	public Vector3 m_EntryPoint = Vector3.zero;
	public Vector3 m_ExitPoint = Vector3.zero;
	public Vector3 m_RunPoint = Vector3.zero;
	public Vector3 m_SitPoint = Vector3.zero;

	public Vector3 EntryPoint
	{
		get
		{
			return m_Decoparts.TransformPoint(m_EntryPoint);
		}
	}

	public Vector3 ExitPoint
	{
		get
		{
			return m_Decoparts.TransformPoint(m_ExitPoint);
		}
	}

	public Vector3 RunPoint
	{
		get
		{
			return m_Decoparts.TransformPoint(m_RunPoint);
		}
	}

	public Vector3 SitPoint
	{
		get
		{
			return m_Decoparts.TransformPoint(m_SitPoint);
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		// Wraps the single entry point in an array so callers can treat it like tables with
		// several entry points.
		return RevisionTurn(new Vector3[]{m_EntryPoint});
	}

	public override bool IsBusy()
	{
		return m_IsBusy;
	}

	public override bool IsAllBusy()
	{
		return m_IsBusy;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return m_IsBusy;
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public void Finish(RoutineParam param)
	{
		// Frees the seat whatever param holds.
		m_IsBusy = false;
	}


	protected override Param IsUsable(Character chara)
	{
		// Unlike the multi-seat tables, the character's distance is not checked.
		if (m_IsBusy) {
			return null;
		}

		m_IsBusy = true;
		RoutineParam param = new RoutineParam();
		return CreateParam(CharacterState.Decoparts_TableChairSolo, param);
	}

	[Serializable]
	public class RoutineParam
	{
	};
}
