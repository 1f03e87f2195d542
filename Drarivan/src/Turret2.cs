using UnityEngine;

/// <summary>
/// ターレット2: a tap sets it going for a while; nearby walking pets jump onto it, play there and
/// jump off when it stops.
/// </summary>
public class Turret2 : DecopartsManager
{
	public class VisitorParam
	{
		public Turret2 turret2;
		public Vector3 offset;		// 集まる位置 (部品からの相対位置)
		public Vector3 actionPoint;	// 上で遊ぶ位置
		public Vector3 exitPoint;	// 降りる位置
	}

	[SerializeField] private Vector3[] m_VisitorStartPoints;
	[SerializeField] private Vector3[] m_VisitorPoints;		// m_VisitorStartPoints と同じ並び
	[SerializeField] private Vector3[] m_VisitorExitPoints;	// m_VisitorStartPoints と同じ並び
	[SerializeField] private float m_PlayTime = 15f;

	private float m_PlayEndTime;

	public bool Playing
	{
		get { return Time.time < m_PlayEndTime; }
	}

	public override bool IsPlayingAnimation()
	{
		return Playing;
	}

	public override void TapAction()
	{
		base.TapAction();
		if (Playing)
		{
			return;
		}
		m_PlayEndTime = Time.time + m_PlayTime;
		Character[] visitors = CatController.GetNearFreeCat(transform.localPosition, m_VisitorStartPoints.Length, null, false);
		for (int i = 0; i < visitors.Length; i++)
		{
			if (visitors[i].State != CharacterState.Walk)
			{
				continue;
			}
			VisitorParam param = new VisitorParam();
			param.turret2 = this;
			param.offset = RevisionTurn(m_VisitorStartPoints[i]);
			param.actionPoint = RevisionTurn(m_VisitorPoints[i]);
			param.exitPoint = RevisionTurn(m_VisitorExitPoints[i]);
			visitors[i].ChangeState(CharacterState.Decoparts_TurretVisitor2, param, false);
		}
	}
}
