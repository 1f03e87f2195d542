using UnityEngine;

/// <summary>
/// ターレット: a tap sets it going for a while and calls nearby walking pets to stand around it.
/// </summary>
public class Turret : DecopartsManager
{
	public class VisitorParam
	{
		public Turret turret;
		public Vector3 offset;		// 集まる位置 (部品からの相対位置)
	}

	[SerializeField] private Vector3[] m_VisitorPoints;	// 集まる位置
	[SerializeField] private float m_PlayTime = 15f;		// 動いている時間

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
		Character[] visitors = CatController.GetNearFreeCat(transform.localPosition, m_VisitorPoints.Length, null, false);
		for (int i = 0; i < visitors.Length; i++)
		{
			if (visitors[i].State != CharacterState.Walk)
			{
				continue;
			}
			VisitorParam param = new VisitorParam();
			param.turret = this;
			param.offset = RevisionTurn(m_VisitorPoints[i]);
			visitors[i].ChangeState(CharacterState.Decoparts_TurretVisitor, param, false);
		}
	}
}
