/*
 * Runs an ice pond where entry 0 is a sitting slide and every other entry is a skating run, with
 * bit i of m_Used marking entry i as taken. IsUsable gives the first free entry within reach to a
 * character, along with that mode's turn-adjusted points and its action-time range, and Finish
 * clears the bit it handed out. The busy queries read the same bitmask, and IsAnimating reports on
 * an attached Animation component.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// 氷の池 の内容。
/// </summary>
//======================================================================
public class IcePond : DecopartsManager
{

	//========================================
	// プライベートメンバ
	//========================================
	[SerializeField] private bool m_DebugShowSitMode = false;
	[SerializeField] private bool m_DebugShowSkate1Mode = false;
	[SerializeField] private bool m_DebugShowSkate2Mode = false;
	[SerializeField] private bool m_DebugShowSkate3Mode = false;
	[SerializeField] private bool m_DebugShowSlipModeOffset = false;

	[SerializeField] private Vector3[] m_EntryPoint;		// 登場場所
	[SerializeField] private Vector3[] m_ExitPoint;			// 移動場所

	[SerializeField] private Vector3	m_SitFromPoint;		// お尻の始点
	[SerializeField] private Vector3	m_SitToPoint;		// お尻の終点

	/// <summary>
	/// Indexed by entry number minus one, since entry 0 sits instead; these arrays need one element
	/// fewer than m_EntryPoint.
	/// </summary>
	[SerializeField] private Vector3[]	m_SkateFromPoints;	// スケート１，２，３の始点
	[SerializeField] private Vector3[]	m_SkateToPoints;	// スケート１，２，３の終点

	[SerializeField] private Vector3	m_TumbleModeOffset;	// 転倒モードのオフセット
	[SerializeField] private Vector3	m_SlipModeOffset;	// 滑りモードのオフセット

	/// <summary>
	/// Indexed by entry number, entry 0 included.
	/// </summary>
	[SerializeField] private float[]	m_MinActionTimes;	// スケート時間の最低限
	[SerializeField] private float[]	m_MaxActionTimes;	// スケート時間の最高限

	private int m_Used;		// 使用中フラグ

	/// <summary>
	/// 入口の位置リストを取得
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	/// <summary>
	/// 現在IcePondが埋まっているかどうかを返します
	/// </summary>
	public override bool IsBusy()
	{
		return (m_Used != 0);
	}

	/// <summary>
	/// すべての入口が埋まっているかどうか
	/// </summary>
	public override bool IsAllBusy()
	{
		// ALL - 1 has one bit per entry: with 3 entries ALL is 8, and the pond is full only when
		// m_Used is 7 (binary 111).
		int ALL = 1<<m_EntryPoint.Length;

		return (m_Used == ALL - 1 );
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		int target = (1 << entryPointIndex);
		return ((target & m_Used) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useFlag)
	{
		// useFlag is the bit that IsUsable stored in RoutineParam.useFlag.
		m_Used &= ~useFlag;
	}

	//========================================
	/// <summary>
	/// 起動 
	/// </summary>
	//========================================
	protected override void Awake()
	{
		base.Awake();
		// 一応使用中フラグクリア
		m_Used = 0;
		
	}

	//========================================
	/// <summary>
	/// アクションができるかのリクエスト 
	/// </summary>
	/// <param name="chara">Character.</param>
	//========================================
	protected override Param IsUsable( Character chara )
	{
		//======== すべて使用中なので使わない ========
		if(IsAllBusy())
		{
			return null;
		}

		Vector3 distDir = chara.transform.localPosition - this.transform.localPosition;

		//======== 入口点に動かす ========
		for( int i = 0; i < m_EntryPoint.Length; i++ )
		{
			int flag = 1 << i;

			// このエリアが使用中の場合
			if( ( flag & m_Used ) != 0 ) continue;

			// Builds a fresh turn-adjusted array on every pass through the loop and takes element
			// i.
			Vector3 entryPoint = GetEntryPoints()[i];

			// Compares the full 3D squared length, z included, with ENTRY_DISTANCE_LIMIT_SQR,
			// which is therefore a squared distance.
			if( ( entryPoint - distDir ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

			//======== このエリアを使用中にする ========
			m_Used |= flag;

			//======== 条件に合うエントリー番号を記憶する ========
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.useFlag = flag;

			param.entryPoint = entryPoint;
			param.exitPoint = RevisionTurn(m_ExitPoint[i]);
			
			// Entry 0 gets the sit path and leaves the skate fields at their defaults. Entries
			// from 1 on use skate path i - 1, so entry 2 reads m_SkateFromPoints[1].
			if(i == 0)
			{
				param.isSkateMode = false;
				param.sitFromPoint = RevisionTurn(m_SitFromPoint);
				param.sitToPoint = RevisionTurn(m_SitToPoint);
			}
			else
			{
				param.isSkateMode = true;
				param.skateFromPoint = RevisionTurn(m_SkateFromPoints[i - 1]);
				param.skateToPoint = RevisionTurn(m_SkateToPoints[i - 1]);
				param.tumbleModeOffset = RevisionTurn(m_TumbleModeOffset);
				param.slipModeOffset = RevisionTurn(m_SlipModeOffset);
			}

			param.minActionTime = m_MinActionTimes[i];
			param.maxActionTime = m_MaxActionTimes[i];

			return this.CreateParam( CharacterState.Decoparts_IcePond, param );
		}

		return null;
	}

	//========================================
	/// <summary>
	/// アニメ中かどうか 
	/// </summary>
	//========================================
	public bool IsAnimating()
	{
		// The cast to MonoBehaviour uses Unity's overloaded ==, which also treats a destroyed
		// component as null. A destroyed pond, or one with no Animation, counts as still
		// animating.
		if( ( MonoBehaviour )this == null ) return true;

		Animation anim = this.GetComponent<Animation>();

		if( anim == null ) return true;

		return anim.isPlaying;
	}

	// 渡すためのパラメータ
	public class RoutineParam 
	{
		public int index;
		public int useFlag;

		public bool isSkateMode;

		public Vector3 entryPoint;
		public Vector3 exitPoint;

		public Vector3	sitFromPoint;
		public Vector3	sitToPoint;
		
		public Vector3	skateFromPoint;
		public Vector3	skateToPoint;
		public Vector3	tumbleModeOffset; // 転倒モードのオフセット
		public Vector3	slipModeOffset;	// 滑りモードのオフセット

		public float	minActionTime;
		public float	maxActionTime;
	}

}
