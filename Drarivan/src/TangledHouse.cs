/*
 * Hands out one routine per entry point of a house decoration, each with its own authored rope,
 * door, look-on, roof, sleep and exit points. IsUsable takes the first free entry point near the
 * character, copies that point's entry from m_Params, converts every point through TransformPoint
 * and marks the slot in a bit mask. Finish clears the bit again. The tap animation plays only
 * while no slot is taken.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TangledHouse : DecopartsManager
{

	public enum ActionType
	{
		TO_ROPE,
		RIDE,
		TO_IN,
		WAIT,
		LOOKON,
		TO_ROOF,
		SLEEP,
		TO_TOP,
		TO_EXIT_POINT,
		TO_EXIT,
		END,
	}
	
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public int characterIndex = new int();
		public int useMask = new int();
		public Vector3 entryPoint = new Vector3();

		//移動始点
		public Vector3 ropeStartPoint = new Vector3();
		//移動終点
		public Vector3 ropeEndPoint = new Vector3();

		public Vector3 doorStartPoint = new Vector3();
		public Vector3 doorThreshouldPoint = new Vector3();
		public Vector3 doorEndPoint = new Vector3();
		public Vector3 lookOnStartPoint = new Vector3();
		public Vector3 lookOnThreshouldPoint = new Vector3();
		public Vector3 lookOnEndPoint = new Vector3();
		public Vector3 toRoofStartPoint = new Vector3();
		public Vector3 toRoofThreshouldPoint = new Vector3();
		public Vector3 toRoofEndPoint = new Vector3();

		public List<Vector3> sleepThrethouldPoints;

		//寝る位置
		public Vector3 sleepPoint = new Vector3();


		public Vector3 exitStartPoint = new Vector3();
		public float flipStartTime = new float();
		public Vector3 exitThrethouldPoint = new Vector3();
		public Vector3 exitEndPoint = new Vector3();

		/// <summary>
		/// Returns a new RoutineParam that carries over only flipStartTime. IsUsable fills in every
		/// point and the sleep list afterwards, so the authored entry in m_Params is left
		/// unchanged.
		/// </summary>
		public object Clone()
		{
			//MemberwiseClone:自身のシャローコピーを作成します。
			RoutineParam memberData = (RoutineParam)MemberwiseClone();

			RoutineParam coloneData = new RoutineParam();
			coloneData.flipStartTime = memberData.flipStartTime;

			return coloneData;
		}
	}

	[SerializeField]
	List<GameObject> m_CloseDoorObjects;
	[SerializeField]
	List<GameObject> m_OpenDoorObjects;
	[SerializeField]
	List<Vector3> m_EntryPoints;

	public float m_WaitTimeBeforeRope = 0.5f;
	public float m_WaitTimeBeforeDoor = 0.5f;
	public float m_WaitTimeLookOn = 2f;
	public float m_WaitTimeAfterLookOn = 2f;
	public float m_ActionTimeToRoofThrethould = 1f;
	public float m_ActionTimeSleep = 1f;
	public float m_ToDoorJumpVector = 1.7f;
	public float m_ToExitJumpVector = 3f;

	public float m_MinSleepTime = 1f;
	public float m_MaxSleepTime = 1f;

	//起き上がる時、起き上がっている最中にジャンプする動き
	public float m_ToExitJumpTimeOffset = new float();

	/// <summary>
	/// Bit i is set while entry point i is in use.
	/// </summary>
	int m_UseMask;

	[SerializeField]
	List<RoutineParam> m_Params = new List<RoutineParam>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// For example, three entry points give mask 7, so all three bits must be set for the house
		// to count as all busy.
		int mask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
	}

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 relative = chara.transform.localPosition - transform.localPosition;

		// m_Params needs an entry, with a non-null sleep threshold list, for every entry point
		// tried here.
		for (int i = 0; i < m_EntryPoints.Count; i++)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

			if ((entryPoint - relative).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = (RoutineParam)m_Params[i].Clone();

			// Records which entry point, and so which authored routine, this character took.
			param.characterIndex = i;
			param.useMask = 1 << i;
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			param.ropeStartPoint = TransformPoint(m_Params[i].ropeStartPoint);
			param.ropeEndPoint = TransformPoint(m_Params[i].ropeEndPoint);

			param.doorStartPoint = TransformPoint(m_Params[i].doorStartPoint);
			param.doorThreshouldPoint = TransformPoint(m_Params[i].doorThreshouldPoint);
			param.doorEndPoint = TransformPoint(m_Params[i].doorEndPoint);

			param.lookOnStartPoint = TransformPoint(m_Params[i].lookOnStartPoint);
			param.lookOnThreshouldPoint = TransformPoint(m_Params[i].lookOnThreshouldPoint);
			param.lookOnEndPoint = TransformPoint(m_Params[i].lookOnEndPoint);

			param.toRoofStartPoint = TransformPoint(m_Params[i].toRoofStartPoint);
			param.toRoofThreshouldPoint = TransformPoint(m_Params[i].toRoofThreshouldPoint);
			param.toRoofEndPoint = TransformPoint(m_Params[i].toRoofEndPoint);

			// The list is converted as an array and then rebuilt, so the character gets a list of
			// its own.
			param.sleepThrethouldPoints = TransformPoint(m_Params[i].sleepThrethouldPoints.ToArray()).ToList();

			param.sleepPoint = TransformPoint(m_Params[i].sleepPoint);

			param.exitStartPoint = TransformPoint(m_Params[i].exitStartPoint);
			param.flipStartTime = m_Params[i].flipStartTime;
			param.exitThrethouldPoint = TransformPoint(m_Params[i].exitThrethouldPoint);
			param.exitEndPoint = TransformPoint(m_Params[i].exitEndPoint);

			// The slot stays taken until Finish is called with this useMask.
			m_UseMask |= param.useMask;
			return CreateParam(CharacterState.Decoparts_TangledHouse, param);
		}
		return null;

	}

	public void PlayTapAnimation()
	{
		// Skips the tap while any character is using the house.
		if (IsBusy())
		{
			return;
		}

		if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}
}
