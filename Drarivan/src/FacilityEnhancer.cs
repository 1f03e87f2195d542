/*
 * Stores two sets of positions for a facility, a normal set and one used when its ObjectManager
 * has turned, plus minimum and maximum time pairs for waiting, hammering and sitting. Each
 * position property returns the turned value while m_ObjectManager.HasTurned is true and the
 * normal value otherwise. Callers therefore read one property and get the position that matches
 * the current facing.
 */
using UnityEngine;

public class FacilityEnhancer : MonoBehaviour
{
	public ObjectManager m_ObjectManager;

	public Vector3 m_HammerPosition;

	public Vector3 m_HammerPositionTurn;

	public Vector3 m_TurnPosition;

	public Vector3 m_TurnPositionTurn;

	public Vector3 m_FarmCarePosition;

	public Vector3 m_FarmCarePositionTurn;

	public Vector3 m_BeforeSitChairPosition;

	public Vector3 m_BeforeSitChairPositionTurn;

	public Vector3 m_SitChairPosition;

	public Vector3 m_SitChairPositionTurn;

	public Vector3 m_Left;

	public Vector3 m_LeftTurn;

	public Vector3 m_Right;

	public Vector3 m_RightTurn;

	/// <summary>
	/// Each min/max time pair defaults to 1 and 2.
	/// </summary>
	public float m_NextActionWaitMinTime = 1f;

	public float m_NextActionWaitMaxTime = 2f;

	public float m_HammerMinTime = 1f;

	public float m_HammerMaxTime = 2f;

	public float m_SitMinTime = 1f;

	public float m_SitMaxTime = 2f;

	/// <summary>
	/// Reads HasTurned on every access, so m_ObjectManager must be assigned before any position
	/// property is used.
	/// </summary>
	public Vector3 HammerPosition
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_HammerPosition : this.m_HammerPositionTurn;
		}
	}

	public Vector3 TurnPosition
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_TurnPosition : this.m_TurnPositionTurn;
		}
	}

	public Vector3 FarmCarePosition
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_FarmCarePosition : this.m_FarmCarePositionTurn;
		}
	}

	public Vector3 BeforeSitChairPosition
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_BeforeSitChairPosition : this.m_BeforeSitChairPositionTurn;
		}
	}

	public Vector3 SitChairPosition
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_SitChairPosition : this.m_SitChairPositionTurn;
		}
	}

	public Vector3 Left
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_Left : this.m_LeftTurn;
		}
	}

	public Vector3 Right
	{
		get
		{
			return (!this.m_ObjectManager.HasTurned) ? this.m_Right : this.m_RightTurn;
		}
	}
}
