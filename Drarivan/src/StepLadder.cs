/*
 * A step ladder used by one character at a time: a single flag answers every busy query, IsUsable
 * sets it when a character near an entry point is given a routine, and Finish clears it. The
 * routine carries turned local points for entry, step and sit positions plus the look-around,
 * sit-chance and sit-time settings.
 */
using UnityEngine;

public class StepLadder : DecopartsManager
{
	[SerializeField] private Vector3[] m_EntryPoints;		// 入場 / 退場
	[SerializeField] private Vector3[] m_StepPoints;		// 目移動座標
	[SerializeField] private Vector3[] m_SitPoints;			// 座る座標
	[SerializeField] private float m_MaxSitTime;			// 座る最大時間

	private bool m_IsUsing;			// 使用中

	// 見回しが入るタイミング(秒)
	[SerializeField] private float m_LookAroundMinTime = 1.5f;
	[SerializeField] private float m_LookAroundMaxTime = 5.0f;

	// 座る確立
	[SerializeField] private float m_SitParsent = 0.5f;
	// 最小の座る時間
	[SerializeField] private float m_MinSitTime = 5f;

	/// <summary>
	/// 入場 / 退場座標
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	/// <summary>
	/// 使用中かチェック
	/// </summary>
	public override bool IsBusy()
	{
		// A single flag, so the ladder is busy for all entry points at once.
		return m_IsUsing;
	}

	public override bool IsAllBusy() { return IsBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }

	/// <summary>
	/// アニメ再生チェック
	/// </summary>
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_IsUsing = false;
	}

	/// <summary>
	/// 停止演出完了後のコール
	/// </summary>
	public void Finish()
	{
		// The only place the flag is released; without this call the ladder stays busy.
		m_IsUsing = false;
	}

	/// <summary>
	/// 使用可能かチェック
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		// エントリポイントが複数あるなら回す
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			// 同時に使われても困るので
			// 横方向に先着順で、入場権利を与える
			
			// 使用中
			if (m_IsUsing)
			{
				// While in use every iteration skips, so the method returns null.
				continue;
			}

			// キャラクターがターゲットの入場位置から遠い？
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// Entry points are checked in array order, so the first one within the base limit
			// wins.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 使用できるようにルーチンを設定
			RoutineParam routine = new RoutineParam();
			routine.entryPoint		= entryPoint;
			// Only the first step and sit points are used, whichever entry was matched.
			routine.stepPoint		= RevisionTurn(m_StepPoints[0]);
			routine.sitPoint		= RevisionTurn(m_SitPoints[0]);
			routine.lookAroundMinTime = m_LookAroundMinTime;
			routine.lookAroundMaxTime = m_LookAroundMaxTime;
			routine.sitParsent = m_SitParsent;
			routine.minSitTime = m_MinSitTime;
			routine.maxSitTime = m_MaxSitTime;

			// Set before returning so a second character in the same frame is refused.
			m_IsUsing = true;

			return CreateParam(CharacterState.Decoparts_StepLadder, routine);
		}
		
		return null;
	}
	
	/// <summary>
	/// ルーチンパラメータ
	/// </summary>
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	stepPoint;
		public Vector3	sitPoint;
		public float	lookAroundMinTime;
		public float	lookAroundMaxTime;
		public float sitParsent;
		public float minSitTime;
		public float maxSitTime;
	}
}
