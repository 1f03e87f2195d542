/*
 * Lets one character per side use the cushion, with m_Used holding a bit per entry point. IsUsable
 * picks the first free entry the character stands near and claims its bit. It then fills a param
 * for the Decoparts_SnoopyCushion state with that entry's landing point, the run, jump and dive
 * timings, the dive height and the sit-time range. Finish clears the bits it is given, and
 * EmmitDustParticle plays the dust effect.
 */
using UnityEngine;

/// <summary>
/// クッション: pets dive onto it from its sides, raising dust, sit a while and jump back off.
/// </summary>
public class SnoopyCushion : DecopartsManager
{
	public class RoutineParam
	{
		public int useFlag;
		public Vector3 entryPoint;			// 部品からの相対位置
		public Vector3 actionPoint;
		public float actionStartTiming;		// 助走から跳ぶ位置の割合
		public float action2StartTiming;	// ダイブに切り替わる割合
		public float actionTime;
		public float diveJumpHeight;
		public float minSitTime;
		public float maxSitTime;
	}

	[SerializeField] private Vector3[] m_EntryPoints;
	/// <summary>
	/// Read at the same index as m_EntryPoints, so it needs at least as many items.
	/// </summary>
	[SerializeField] private Vector3[] m_ActionPoints;	// 入口ごとの着地点
	[SerializeField] private float m_ActionStartTiming = 0.5f;
	[SerializeField] private float m_Action2StartTiming = 0.6f;
	[SerializeField] private float m_ActionTime = 0.6f;
	[SerializeField] private float m_DiveJumpHeight = 0.5f;
	[SerializeField] private float m_MinSitTime = 5f;
	[SerializeField] private float m_MaxSitTime = 10f;
	[SerializeField] private ParticleSystem m_DustParticle;

	/// <summary>
	/// Bit i is set while entry i is taken.
	/// </summary>
	private int m_Used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy() { return m_Used != 0; }
	/// <summary>
	/// This is true only when every entry bit is set; two entries, for example, need m_Used == 3.
	/// </summary>
	public override bool IsAllBusy() { return m_Used == (1 << m_EntryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int i) { return (m_Used & (1 << i)) != 0; }

	public void Finish(int useFlag)
	{
		m_Used &= ~useFlag;
	}

	public void EmmitDustParticle()
	{
		m_DustParticle.Play();
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int flag = 1 << i;
			if ((m_Used & flag) != 0 || (RevisionTurn(m_EntryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is claimed before returning, so the same side cannot be handed out twice
			// until Finish clears it.
			m_Used |= flag;
			RoutineParam param = new RoutineParam();
			// Handed back to Finish so that only this side is freed.
			param.useFlag = flag;
			param.entryPoint = RevisionTurn(m_EntryPoints[i]);
			param.actionPoint = RevisionTurn(m_ActionPoints[i]);
			param.actionStartTiming = m_ActionStartTiming;
			param.action2StartTiming = m_Action2StartTiming;
			param.actionTime = m_ActionTime;
			param.diveJumpHeight = m_DiveJumpHeight;
			param.minSitTime = m_MinSitTime;
			param.maxSitTime = m_MaxSitTime;
			return CreateParam(CharacterState.Decoparts_SnoopyCushion, param);
		}
		return null;
	}
}
