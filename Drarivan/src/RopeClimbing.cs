/*
 * Runs a rope decoration with several entry points, each with its own route, action point and rope
 * direction. IsUsable claims the first free entry near the character as a bit in m_UseMask and
 * returns a RoutineParam whose points went through TransformPoint. Finish clears that bit when the
 * routine ends. With simultaneousUse off, any set bit blocks every entry; with it on, each entry
 * is blocked only by its own bit.
 */
using UnityEngine;

/// <summary>
/// ロープ昇り降りオブジェ. 30009108
/// </summary>
public class RopeClimbing : DecopartsManager 
{
	/// <summary>
	/// 内部データ
	/// </summary>
	[System.Serializable]
	public class ActionPointParam 
	{
		/// <summary>
		/// This point is kept unturned: GetEntryPoints passes it through RevisionTurn, while
		/// IsUsable passes it through TransformPoint for the routine.
		/// </summary>
		public Vector3 EntryPoint;
		[SerializeField] private Vector3[] m_toActionPoints;	// 入場ポイントから行動位置までの経路
		[SerializeField] private Vector3 m_actionPoint;		// 行動位置(要はEntryPointの反対側)
		[SerializeField] private CLIMBING_DIRECTION m_direction; // ロープの方向


		public Vector3[] ToActionPoints {
			get { return m_toActionPoints; }
		}
		public Vector3 ActionPoint {
			get { return m_actionPoint; }
		}
		public CLIMBING_DIRECTION Direction {
			get { return m_direction; }
		}
	}

	/// <summary>
	/// ルーチン用パラメータ.
	/// </summary>
	[System.Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// The single bit claimed for this entry; the routine passes it back to Finish.
		/// </summary>
		public int useFlag;
		public Vector3 entryPoint;
		public Vector3[] toActionPoints;	// 入場ポイントから行動位置までの経路
		public Vector3 actionPoint;		// 行動位置(要はEntryPointの反対側)
		public Vector3 startSlidePoint; // 滑り開始位置
		public Vector3 exitPoint;
		public CLIMBING_DIRECTION direction; // ロープの方向
	}

	/// <summary>
	/// ロープの方向
	/// </summary>
	public enum CLIMBING_DIRECTION : int
	{
		LEFT = 0,
		RIGHT = 1,
	}

	[SerializeField] private bool simultaneousUse;							// trueの場合、入場地点は同時に複数を使用可能
	[SerializeField] private ActionPointParam[] m_actionPointParam;
	[SerializeField] private Vector3 m_ExitPoint;
	/// <summary>
	/// A lazily built copy of each EntryPoint. It is filled once, so later edits to
	/// m_actionPointParam do not show up in it.
	/// </summary>
	private Vector3[] entryPointsArray;

	/// <summary>
	/// WarpAppealで使うキャラステート
	/// </summary>
	[SerializeField] private CharacterState nextCharacterState = CharacterState.Decoparts_RopeClimbing;
	/// <summary>
	/// キャラの行動アクションに合わせて再生するSE番号
	/// </summary>
	public SoundManager.SE m_actionSE;

	/// <summary>
	/// Bit i set means entry i is taken; for example, entries 0 and 2 in use give binary 101, which
	/// is 5.
	/// </summary>
	private int m_UseMask;	// 使用中

	/// <summary>
	/// ロープ入場ポイント
	/// </summary>
	public Vector3[] EntryPointsArray{
		get{ 
			if(entryPointsArray == null){
				int temp = m_actionPointParam.Length;
				entryPointsArray = new Vector3[temp];
				for(int i=0; i<temp; i++){
					entryPointsArray[i] = m_actionPointParam[i].EntryPoint;
				}
			}

			return entryPointsArray;
		}
	}

	/// <summary>
	/// 入場ポイントを取得する
	/// </summary>
	/// <returns>入場ポイント</returns>
	public override Vector3[] GetEntryPoints() 
	{
		return RevisionTurn(EntryPointsArray);
	}

	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy() {
		return m_UseMask != 0;
	}

	/// <summary>
	/// 準備中状態かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy() {
		// With three entries and simultaneousUse on, the part is all busy only when the mask
		// equals (1 << 3) - 1 = 7.
		return (!simultaneousUse && m_UseMask != 0) ||
			(simultaneousUse && m_UseMask == ((1 << m_actionPointParam.Length) - 1));
	}

	/// <summary>
	/// 演出中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation() { 
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}

	/// <summary>
	/// 入り口が使用中かどうか.
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & m_UseMask) != 0;
		} else {
			return m_UseMask != 0;
		}
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		return;
	}

	/// <summary>
	/// デコパーツが移動したときの反応.
	/// </summary>
	public void OnDecopartsMoving()
	{
		return;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Finish(int useFlag)
	{
		// Only the caller's bits are cleared and other entries stay taken, so useFlag must be the
		// value from that caller's RoutineParam.
		m_UseMask &= ~useFlag;
		return;
	}

	/// <summary>
	/// 利用可能か.
	/// </summary>
	/// <param name="par"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara) 
	{
		// In exclusive mode a single user blocks the part before any distance check is done.
		if(!simultaneousUse && m_UseMask != 0) {
			return null;
		}

		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;

		// 使用ポイントの先着検索
		for( int i=0; i<m_actionPointParam.Length;i++) {
			Vector3 pos = RevisionTurn(m_actionPointParam[i].EntryPoint);

			// Entry i is represented by bit i of the int mask.
			int entryMask = 1 << i;

			// 使用中ならここじゃない.
			if((entryMask & m_UseMask) != 0) {
				continue;
			}

			// 入場ポイントと離れすぎていたらここじゃない
			if((pos - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 使用中
			m_UseMask |= entryMask;

			// Distance is checked against the RevisionTurn point, but every point handed to the
			// routine goes through TransformPoint instead.
			RoutineParam param = new RoutineParam();

			param.useFlag = entryMask;
			// 入場位置
			param.entryPoint = TransformPoint(m_actionPointParam[i].EntryPoint);
			// 行動位置への経路
			param.toActionPoints = TransformPoint(m_actionPointParam[i].ToActionPoints);
			// 行動位置
			param.actionPoint = TransformPoint(m_actionPointParam[i].ActionPoint);
			// 退場位置
			param.exitPoint = TransformPoint(m_ExitPoint);
			// ロープの方向
			param.direction = m_actionPointParam [i].Direction;

			return CreateParam(nextCharacterState, param);
		}
		return null;
	}
}
