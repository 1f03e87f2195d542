using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アコースティックギターデコレーション.
/// </summary>
public class DecoMusicAcousticGuitar : DecopartsManager
{
	#region メンバ変数
	/// <summary> ギター置物GameObject </summary>
	[SerializeField]
	private GameObject m_standGuitar;
	/// <summary> ギター演奏GameObject </summary>
	[SerializeField]
	private Transform m_playGuitar;
	/// <summary> 使用中フラグ </summary>
	private int m_useBit;
	/// <summary> エントリーポイント </summary>
	[SerializeField]
	public Vector3[] m_entryPoints;
	/// <summary> 演奏座標 </summary>
	[SerializeField]
	private Vector3[] m_movePoints;
	[SerializeField]
	private Vector3	m_sitPoint;
	/// <summary> アニメーションタイミング </summary>
	[SerializeField]
	private float m_time;
	/// <summary>
	/// 実行ユーザータイプ.
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// PLAYER is a bit position, not a mask. IsUsable sets 1 &lt;&lt; PLAYER (value 1) and
		/// Finish clears the same bit.
		/// </summary>
		PLAYER = 0,
		/// <summary>
		/// NONE has the same value 1 as BIT_PLAYER, so IsFreeAction(NONE) tests the bit a player
		/// sets, and comparing a type with NONE is also true for BIT_PLAYER.
		/// </summary>
		NONE = 1,
		BIT_PLAYER = 1,

		BIT_ALL = BIT_PLAYER,
	}

	/// <summary>
	/// 利用情報.
	/// </summary>
	public class RoutineParam
	{
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3 sitPoint;
		public float time;
	}
	#endregion

	#region 公開関数
	/// <summary>
	/// 演奏開始.
	/// </summary>
	public void PlaySound()
	{
		PlayBGM(true);
	}

	/// <summary>
	/// 演奏停止.
	/// </summary>
	public void StopSound()
	{
		StopBGM();
	}

	/// <summary>
	/// ギター演奏状態に変更.
	/// </summary>
	public void RegistGuitar()
	{
		// 置物スタンドギターオブジェクトを非表示
		m_standGuitar.SetActive(false);
		// 演奏ギター有効可
		m_playGuitar.gameObject.SetActive(true);
	}

	/// <summary>
	/// 演奏ギターオブジェクトを非表示にする.
	/// </summary>
	public void UnregistGuitar()
	{
		// 置物スタンドギターオブジェクトを表示
		m_standGuitar.SetActive(true);
		// 演奏ギター無効化
		m_playGuitar.gameObject.SetActive(false);
	}
	#endregion

	#region Override関数
	/// <summary>
	/// Awake処理.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Starts with nobody using the guitar. The bit is set in IsUsable and cleared in Finish.
		m_useBit = 0;
		InitState();
	}

	/// <summary>
	/// OnEnable処理.
	/// </summary>
	private void OnEnable()
	{
		InitState();
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	private void InitState()
	{
		// OnUpdate開始処理(再開処理)
		StopCoroutine("OnUpdate");
		// Stopping first keeps only one OnUpdate running, because Awake and OnEnable both call
		// InitState on first activation. The string must match the name used in StartCoroutine.
		StartCoroutine("OnUpdate");
	}

	/// <summary>
	/// 使用中判定.
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return m_useBit != 0; ;
	}

	/// <summary>
	/// 全使用中判定.
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		// BIT_PLAYER - 1 gives shift 0, so the mask is 1, the PLAYER bit. With one slot, the
		// guitar is fully busy as soon as anyone plays.
		return ((m_useBit & (1 << ((int)(ActionType.BIT_PLAYER) - 1))) == (1 << ((int)(ActionType.BIT_PLAYER) - 1)));
	}

	/// <summary>
	/// 定位置使用中判定.
	/// </summary>
	/// <param name="entryPointIndex">エントリーポイント番号.</param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry index 0 shares bit 0 with PLAYER. C# uses only the low 5 bits of the shift count,
		// so index 32 tests bit 0 again.
		int entryBit = (1 << entryPointIndex);
		return ((m_useBit & entryBit) == entryBit);
	}

	/// <summary>
	/// エントリーポイント取得.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	public override void OnFinish()
	{
		// Always releases PLAYER. With only that bit in use, this empties m_useBit and runs
		// ResetAll.
		Finish(ActionType.PLAYER);
	}

	/// <summary>
	/// 利用終了処理.
	/// </summary>
	/// <param name="_type">指定終了ユーザー.</param>
	public void Finish(ActionType _type)
	{
		// 該当フラグ解除(Not演算を用いて指定ユーザーフラグを解除)
		m_useBit &= ~(1 << (int)_type);

		// フラグ残無くなった場合
		if (m_useBit == 0) {
			// リセット処理
			ResetAll();
		}
	}

	/// <summary>
	/// 終了イベント.
	/// </summary>
	private void ResetAll()
	{
		// 演奏停止
		StopSound();

		// 置物ギター表示
		UnregistGuitar();
	}

	/// <summary>
	/// 使用可能判定.
	/// </summary>
	/// <param name="chara">キャラクター.</param>
	protected override Param IsUsable(Character chara)
	{
		// キャラクター座標(ローカル座標)
		Vector3 charaTrans = (chara.transform.localPosition - this.transform.localPosition);

		// 全使用中だったら
		if (IsAllBusy() == true) {
			return null;
		}

		// エントリーポーイント繰り返し処理
		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			// エントリーポイント(2D)とキャラクター座標(2D)の距離算出
			Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);
			// Only x and y are compared, so a difference in z never blocks entry.
			Vector2 tmpDistance = new Vector2(entryPoint.x, entryPoint.y) - new Vector2(charaTrans.x, charaTrans.y);

			// 距離が限界値より大きい場合、判定処理へ処理を飛ばす
			if (tmpDistance.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				// The first entry point within range wins, and later points are not tried once one
				// is in range.
				continue;
			}

			// 空いている行動を取得
			ActionType type = GetFreeAction();

			// 取得行動 = 行動遷移無の場合
			if (type == ActionType.NONE) {
				// break, not continue, because the free action does not depend on which entry
				// point matched.
				break;
			}

			// 行動座標取得
			Vector3[] route = GetRoutePoints(type);

			// 行動座標無の場合
			if (route == null) {
				break;
			}

			// 行動スイッチON
			m_useBit |= (1 << (int)type);

			// 利用情報生成
			RoutineParam routineParam = new RoutineParam();
			// The use bit was set just above. OnFinish must run to clear it, or IsAllBusy stays
			// true.
			routineParam.type			= type;
			routineParam.entryPoint		= entryPoint;
			routineParam.movePoints		= RevisionTurn(route);
			// The sit point goes through RevisionTurn like the route and entry point, so all three
			// follow the same turn.
			routineParam.sitPoint		= RevisionTurn(m_sitPoint);
			routineParam.time			= m_time;

			// 利用情報生成
			return CreateParam(CharacterState.Decoparts_MusicSitGuitar, routineParam);
		}

		return null;
	}

	/// <summary>
	/// 行動経路を取得.
	/// </summary>
	/// <param name="_type">行動内容.</param>
	/// <returns>エントリーポイント->デコパーツ経路</returns>
	private Vector3[] GetRoutePoints(ActionType _type)
	{
		// 演奏
		return m_movePoints;
	}

	/// <summary>
	/// 行動中のユーザを判別.
	/// </summary>
	/// <returns>行動中ユーザID.</returns>
	public ActionType GetFreeAction()
	{
		// ユーザー(作業中)
		if (IsFreeAction(ActionType.NONE) == false) {
			// NONE here means the PLAYER bit is already set.
			return ActionType.NONE;
		}
		// ユーザー(演奏)
		return ActionType.PLAYER;
	}

	/// <summary>
	/// 特定ユーザーが行動中かどうかを判別.
	/// </summary>
	/// <param name="_typeBit">特定ユーザーID.</param>
	/// <returns></returns>
	private bool IsFreeAction(ActionType _typeBit)
	{
		// Free while bit 0 is clear: m_useBit 0 is free, 1 is taken.
		return ((m_useBit & (int)_typeBit) != (int)_typeBit);
	}
	#endregion

	#region コルーチン
	/// <summary>
	/// 更新.
	/// </summary>
	private IEnumerator OnUpdate()
	{
		// Only yields once per frame.
		for (;;) {
			yield return null;
		}
	}
	#endregion
}
