using UnityEngine;

/// <summary>
/// タイヤ: one character at a time crosses it from one end to the other, jumping over or running a
/// set path.
/// </summary>
public class Tire : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3[] runningPath;	// 走行ルート (無ければジャンプで越える)
		public Vector3 jumpPoint;
		public Vector3 endPoint;
	}

	[SerializeField]
	private Vector3[] m_EntryPoints = new Vector3[2];	// 両端
	[SerializeField]
	private Vector3 m_JumpPoint;						// タイヤの上
	[SerializeField]
	private Vector3[] m_RunningPath;					// 端0から端1への走行ルート

	private bool m_Used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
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
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			if ((RevisionTurn(m_EntryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			m_Used = true;
			RoutineParam param = new RoutineParam();
			param.jumpPoint = TransformPoint(m_JumpPoint);
			param.endPoint = TransformPoint(m_EntryPoints[(i + 1) % m_EntryPoints.Length]);
			if (m_RunningPath != null && m_RunningPath.Length > 0)
			{
				// The path is laid from end 0; starting at the other end runs it backwards.
				param.runningPath = TransformPoint(m_RunningPath);
				if (i != 0)
				{
					System.Array.Reverse(param.runningPath);
				}
			}
			return CreateParam(CharacterState.Decoparts_Tire, param);
		}
		return null;
	}
}
