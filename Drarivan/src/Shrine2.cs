/*
 * Lets two pets share the shrine, one per entry point. IsUsable gives a free, nearby entry its bit
 * in m_UseBit and builds a RoutineParam of world points, mirroring the shared routes for side 1.
 * Assign and Release record which state holds each side so GetPartner can find the other one.
 * Finish frees both the bit and the slot, and a request count drives the music.
 */
using UnityEngine;

/// <summary>
/// 神社2: two pets come to pray side by side; the shrine's music plays while they crouch.
/// </summary>
public class Shrine2 : DecopartsManager
{
	public class RoutineParam
	{
		public int useMask;
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3[] toSitPoints;	// 座る位置までの経路
		public Vector3 sitPoint;
		public Vector3[] toExitPoints;	// 出口までの経路
		public Vector3 exitPoint;
		public float sitTimeSec;
		public float maxWaitTimeSec;
		public float waitActionInterval;
	}

	[SerializeField] public Vector3[] m_EntryPoints;
	[SerializeField] public Vector3[] m_SitPoints;
	[SerializeField] public Vector3[] m_ToSitPoints;	// 入口0から座る位置0までの経路 (入口1は左右反転)
	[SerializeField] public Vector3[] m_ToExitPoints;	// 座る位置0から出口0までの経路 (入口1は左右反転)
	[SerializeField] public Vector3[] m_ExitPoints;
	[SerializeField] public float m_SitTimeSec = 5f;
	[SerializeField] public float m_MaxWaitTimeSec = 10f;
	[SerializeField] public float m_WaitActionInterval = 2f;

	private int m_UseBit;
	private int m_AllUseBit;
	/// <summary>
	/// This is the count of outstanding BGM requests; the music plays while it is above zero.
	/// </summary>
	private int m_BGMRequest;
	private CharacterState_Decoparts_Shrine2[] m_AssignedCharacter;

	protected override void Awake()
	{
		base.Awake();
		m_AssignedCharacter = new CharacterState_Decoparts_Shrine2[m_EntryPoints.Length];
		// With two entry points this is 3. The arrays here are sized from m_EntryPoints, so
		// m_SitPoints and m_ExitPoints need as many entries.
		m_AllUseBit = (1 << m_EntryPoints.Length) - 1;
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return m_UseBit != 0; }
	public override bool IsAllBusy() { return m_UseBit == m_AllUseBit; }
	public override bool IsPlayingAnimation() { return m_UseBit == m_AllUseBit; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return ((1 << entryPointIndex) & m_UseBit) != 0; }

	public void Finish(int useMask, int characterIndex)
	{
		m_UseBit &= ~useMask;
		m_AssignedCharacter[characterIndex] = null;
	}

	public void Assign(CharacterState_Decoparts_Shrine2 chara, RoutineParam param)
	{
		m_AssignedCharacter[param.characterIndex] = chara;
	}

	public void Release(CharacterState_Decoparts_Shrine2 chara, RoutineParam param)
	{
		// Clears the slot only if this character still holds it, so a late Release cannot drop a
		// newer occupant.
		if (m_AssignedCharacter[param.characterIndex] == chara)
		{
			m_AssignedCharacter[param.characterIndex] = null;
		}
	}

	public CharacterState_Decoparts_Shrine2 GetPartner(RoutineParam param)
	{
		// 1 - index turns side 0 into 1 and side 1 into 0.
		return m_AssignedCharacter[1 - param.characterIndex];
	}

	/// <summary>
	/// Both pets ask for the music; it starts on the first request and stops after the last.
	/// </summary>
	public void RequestPlayBGM()
	{
		// The post-increment tests the old value. The first request (0 to 1) starts the music; a
		// second (1 to 2) does not.
		if (m_BGMRequest++ == 0)
		{
			PlayBGM(true);
		}
	}

	public void RequestStopBGM()
	{
		// The > 0 check keeps an extra stop from driving the count below zero. Only the step from
		// 1 to 0 stops the music.
		if (m_BGMRequest > 0 && --m_BGMRequest == 0)
		{
			StopBGM();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 distance = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int mask = 1 << i;
			if ((mask & m_UseBit) != 0 || (RevisionTurn(m_EntryPoints[i]) - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.useMask = mask;
			param.characterIndex = i;
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			param.toSitPoints = TransformPoint(_Side(m_ToSitPoints, i));
			param.sitPoint = TransformPoint(m_SitPoints[i]);
			param.toExitPoints = TransformPoint(_Side(m_ToExitPoints, i));
			param.exitPoint = TransformPoint(m_ExitPoints[i]);
			param.sitTimeSec = m_SitTimeSec;
			param.maxWaitTimeSec = m_MaxWaitTimeSec;
			param.waitActionInterval = m_WaitActionInterval;
			m_UseBit |= mask;
			return CreateParam(CharacterState.Decoparts_Shrine2, param);
		}
		return null;
	}

	static Vector3[] _Side(Vector3[] points, int index)
	{
		// Side 0 uses the set route as it is. Any other side gets a new array with each x negated,
		// so (2, 1, 0) becomes (-2, 1, 0).
		return index == 0 ? points : System.Array.ConvertAll(points, p => new Vector3(-p.x, p.y, p.z));
	}
}
