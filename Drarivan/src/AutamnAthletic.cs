/*
 * Lets characters start a routine on this prop when they stand near one of its entry points, and
 * records each taken entry point as a bit in used. IsUsable claims a bit and deep-copies the
 * matching RoutineParam. It converts the copy's points through RevisionTurn and TransformPoint,
 * stamps it with the bit and the sit time, and passes it to CreateParam. Finish clears that bit
 * again, the busy queries all read the same mask, and the swing object is placed through
 * SetSwingPosition.
 */
using UnityEngine;
using System;

public class AutamnAthletic : DecopartsManager
{
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;
		public Vector3[] movePath;
		public float speed = 1.0f;
		public ActionType type;
		public float jumpTurnRate = 0.5f;
		public bool turn;
		public bool front;
		public bool end;
		public bool waitPoint1;
		public bool waitPoint2;
		public object Clone () { return MemberwiseClone (); }
	}

	public enum ActionType
	{
		Walk,
		Run,
		Jump,
		Swing,
		SitUp,
	}

	[SerializeField]private bool simultaneousUse;
	public Vector3[] m_EntryPoints;
	public Vector3[] m_SitPoints;
	public Vector3[] m_ExitPoints;
	public RoutineParam[] m_Param;
	[SerializeField]private GameObject swing;
	[SerializeField]public Vector3 swingFromPoint;
	[SerializeField]public Vector3 swingToPoint;
	[SerializeField]public float swingSpeed;

	[SerializeField]public Vector3 charaOffset;
	[SerializeField]public float acceleration;
		
	[SerializeField]private CharacterState changeState = CharacterState.Decoparts_AutamnAthletic;

	public float m_SitTime = 0.2f;
	/// <summary>
	/// Bit i is set while entry point i is taken; without simultaneousUse, any set bit blocks every
	/// entry point.
	/// </summary>
	private int used;

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 entryPoint;
		public Vector3 exitPoint;
		public Route[] landingPoints;
		public Vector3 actionPoint;
		public int useFlag;
		public float sitTime;
		public bool reverse;
		public bool swing;

		static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = (Route)routes[i].Clone();
			}

			return ret;
		}

		/// <summary>
		/// MemberwiseClone alone would share landingPoints with the serialized template, so the
		/// in-place TransformPoint in IsUsable would rewrite m_Param itself. The array and each
		/// Route are copied instead, but each Route's movePath array is still shared.
		/// </summary>
		public object Clone()
		{
			RoutineParam clone = (RoutineParam)MemberwiseClone();
			clone.landingPoints = RoutesClone(landingPoints);
			return clone;
		}
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// With simultaneousUse, every bit must be set before the prop counts as full: for 3 entry
	/// points the mask must equal (1 &lt;&lt; 3) - 1 = 7.
	/// </summary>
	public override bool IsAllBusy() { return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return !simultaneousUse ? IsBusy() : IsAllBusy(); }
  public override bool IsBusyByEntryPoint(int entryPointIndex)
  {
    if (simultaneousUse)
    {
      return ((1 << entryPointIndex & used) != 0);
    }
    else
    {
      return used != 0;
    }
  }

	protected override  void Awake()
	{
		base.Awake();
		used = 0;

		Swing = false;
		WaitPoint1 = false;
		WaitPoint2 = false;
	}
		
	public bool Swing { get; set; }
	public bool WaitPoint1 { get; set; }
	public bool WaitPoint2 { get; set; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override  DecopartsManager.Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0) { return null; }

		// Entry points are compared in the prop's local frame, so the character's offset from the
		// prop is used rather than its raw position.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

			int flag = 1 << i;
			if ((flag & used) != 0) { continue; }
			// The squared distance is compared against ENTRY_DISTANCE_LIMIT_SQR, which avoids a
			// square root.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
			used |= flag;
					
			// m_Param is indexed by entry point, so it needs at least as many elements as
			// m_EntryPoints.
			RoutineParam newParam = (RoutineParam)m_Param[i].Clone();

			newParam.entryPoint = RevisionTurn(newParam.entryPoint);
			newParam.exitPoint = RevisionTurn(newParam.exitPoint);
			newParam.actionPoint = RevisionTurn(newParam.actionPoint);
			_NormalizeRoutes(newParam.landingPoints);
			newParam.useFlag = flag;
			newParam.sitTime = m_SitTime;

			return CreateParam(changeState, newParam);
		}

		return null;
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].p = TransformPoint(routes[i].p);
		}
	}
			
	public void SetSwingPosition(Vector3 pos)
	{
		swing.transform.localPosition = pos;
	}
				
	public void ResetSwingPosition()
	{
		SetSwingPosition (RevisionTurn (swingFromPoint));
	}
}
