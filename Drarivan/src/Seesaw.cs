using UnityEngine;

/// <summary>
/// シーソー: a pet on the middle of the board sets it rowing for a while; sometimes it turns to
/// jump mode, where the end going down throws its weight up in the air.
/// </summary>
public class Seesaw : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;	// 板に乗る位置
		public float boardRatio;		// 板の上の位置 (0..1)
		public int useFlag;
	}

	[SerializeField] private SeesawBoard m_Board;
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3 sitStartPoint;
	[SerializeField] private float m_MaxAngle = 15f;			// 板の最大角度
	[SerializeField] private float m_RowPeriod = 1.6f;			// 1往復の時間
	[SerializeField] private float m_MinRowTime = 8f;
	[SerializeField] private float m_MaxRowTime = 15f;
	[SerializeField] private int m_JumpParsent = 30;			// ジャンプモードになる確率
	[SerializeField] private float m_JumpHeight = 2f;
	[SerializeField] public float minSpeedByCenterChara = 0.3f;	// 真ん中のキャラの走る速さ
	[SerializeField] public float maxSpeedByCenterChara = 0.6f;
	[SerializeField] public int centerCharaAsyncParsent = 30;	// 端で止まる確率

	private int used;
	private float m_RowStart;
	private float m_RowEnd;
	private bool m_JumpMode;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }
	public override bool IsPlayingAnimation() { return IsRowed(); }

	public bool IsRowed()
	{
		return Time.time < m_RowEnd;
	}

	public bool IsJumpeMode()
	{
		return m_JumpMode && IsRowed();
	}

	/// <summary>
	/// 板が端まで傾いているか
	/// </summary>
	public bool IsEdgeAngular()
	{
		return Mathf.Abs(m_Board.Angle) >= m_MaxAngle * 0.95f;
	}

	protected override void Update()
	{
		base.Update();
		float angle = 0f;
		if (IsRowed())
		{
			angle = m_MaxAngle * Mathf.Sin((Time.time - m_RowStart) * 2f * Mathf.PI / m_RowPeriod);
		}
		m_Board.Angle = angle;
		m_Board.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	/// <summary>
	/// Map position of a rider at ratio t along the board.
	/// </summary>
	public Vector3 GetCenterCharaPosition(float t)
	{
		return TransformPoint(m_Board.GetCharaTransform(t).position);
	}

	public SeesawBoard.CharaTransform GetCatTransform(RoutineParam param)
	{
		SeesawBoard.CharaTransform ct = m_Board.GetCharaTransform(param.boardRatio);
		ct.position = TransformPoint(ct.position);
		return ct;
	}

	/// <summary>
	/// In jump mode, the weight thrown from the end that went down: its map position while in the
	/// air (the upper half of each swing), else null.
	/// </summary>
	public Vector3? GetJumpCharaPosition()
	{
		if (!IsJumpeMode())
		{
			return null;
		}
		float phase = Mathf.Repeat((Time.time - m_RowStart) / m_RowPeriod, 1f);
		if (phase > 0.5f)
		{
			return null;
		}
		float h = Mathf.Sin(phase * 2f * Mathf.PI) * m_JumpHeight;
		return GetCenterCharaPosition(0f) + Character.JumpVector * h;
	}

	public void Finish(RoutineParam param)
	{
		used &= ~param.useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if (used != 0)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			if ((RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used = 1 << i;
			m_RowStart = Time.time;
			m_RowEnd = Time.time + Random.Range(m_MinRowTime, m_MaxRowTime);
			m_JumpMode = Random.Range(0, 100) < m_JumpParsent;
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.sitStartPoint = TransformPoint(sitStartPoint);
			param.boardRatio = 0.5f;
			param.useFlag = used;
			return CreateParam(CharacterState.Decoparts_Seesaw2, param);
		}
		return null;
	}
}
