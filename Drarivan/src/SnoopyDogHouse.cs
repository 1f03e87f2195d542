/*
 * Lets one character at a time lie on the roof. IsUsable claims the single m_Used flag when a
 * character stands near the entry point, and passes the entry, lay-start, lay and lay-end points,
 * put through TransformPoint, to the Decoparts_SnoopyDogHouse state. Finish clears the flag.
 */
using UnityEngine;

/// <summary>
/// 犬小屋: one pet at a time lies on the roof for a while.
/// </summary>
public class SnoopyDogHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 layStartPoint;	// 寝そべり開始位置
		public Vector3 layPoint;		// 寝そべる位置
		public Vector3 layEndPoint;		// 降りる位置
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_LayStartPoint;
	[SerializeField] private Vector3 m_LayPoint;
	[SerializeField] private Vector3 m_LayEndPoint;
	[SerializeField] public float sittingTime = 0.5f;	// 寝そべる/起き上がる時間
	[SerializeField] public float minLayTime = 10f;
	[SerializeField] public float maxLayTime = 20f;

	/// <summary>
	/// There is one flag for the whole house, and every busy check returns it whatever entry index
	/// is asked about.
	/// </summary>
	private bool m_Used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() { return m_Used; }
	public override bool IsAllBusy() { return m_Used; }
	public override bool IsBusyByEntryPoint(int i) { return m_Used; }

	public void Finish()
	{
		m_Used = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_Used)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		// The distance is tested against the RevisionTurn form of the entry point, while the param
		// carries TransformPoint forms.
		if ((RevisionTurn(m_EntryPoint) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		m_Used = true;
		RoutineParam param = new RoutineParam();
		param.entryPoint = TransformPoint(m_EntryPoint);
		param.layStartPoint = TransformPoint(m_LayStartPoint);
		param.layPoint = TransformPoint(m_LayPoint);
		param.layEndPoint = TransformPoint(m_LayEndPoint);
		return CreateParam(CharacterState.Decoparts_SnoopyDogHouse, param);
	}
}
