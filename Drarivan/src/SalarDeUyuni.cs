/*
 * Fountain decoration. Each entry index is one bit of used. IsUsable scans entries in index order
 * and takes the first free one within ENTRY_DISTANCE_LIMIT_SQR, building the turned points and
 * that slot's timings. Finish clears the bit, and the busy queries only read the mask.
 */
using UnityEngine;


/// <summary>
///
///     噴水に関するロジック
///     モあつまれ　にとてもよくにた挙動
/// 
/// </summary>
public class SalarDeUyuni : DecopartsManager
{
	public class RoutineParam
	{
		public int index;				// 噴水の上のどこに出現するか
		public int useFlag;				// 使用中サインに使われるフラグ
		
		public Vector3 entryPoint;		// 入る場所
		public Vector3 middlePoint;		// 着水してない状態
		public Vector3 actionPoint;		// 着水場所
		public float minActionTime;		// 入水してからの最低時間
		public float maxActionTime;		// 入水してからの最長時間
		public float colorAlphaSpeed;	// 色が解けて行くスピード
	}
	
	// 入口
	[SerializeField] private Vector3[] 			m_EntryPoint;
	// 着水まで
	[SerializeField] private Vector3[] 			m_MiddlePoint;
	// 着水場所
	[SerializeField] private Vector3[] 			m_ActionPoint;
	// 入水してからの最低時間
	[SerializeField] private float[]			m_MinActionTime;
	// 入水してからの最長時間
	[SerializeField] private float[]			m_MaxActionTime;
	// 色が解けて行くスピード
	[SerializeField] private float				m_ColorAlphaSpeed = 0.5f;
	// 噴水の上の泡を操作します(作成者の独自語源) 
	[SerializeField] private GameObject			m_Mask;
	
	
	/// <summary>
	/// Bit n is set while entry n is in use.
	/// </summary>
	int used;
	
	
	// 位置取得
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}
	
	// 入水中のチェック
	public override bool IsBusy()
	{
		return used != 0;
	}

	// 全入水中のチェック
	public override bool IsAllBusy()
	{
		// Full when every entry bit is set; with 3 entries that is 7 (binary 111).
		return used == ( 1 << m_EntryPoint.Length ) - 1;
	}

	// 入水中のチェック
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Shift binds tighter than &, so this tests the bit for the given entry.
		return ( 1 << entryPointIndex & used ) != 0;
	}

	// 動作中に入口への余計な来場を拒否するかどうか。
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// 終了時処理
	public void Finish( int useFlag )
	{
		used &= ~useFlag;
	}
		
	// 初期化
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}
	
	// 利用に関する処理
	protected override Param IsUsable( Character chara )
	{
		// Returns early when no slot is free, before any distance work.
		if( IsAllBusy() ) return null;
		
		Vector3 PrePosition;
		float sqrDis;
		RoutineParam routineParam;
		
		// 親からのオフセットを考慮する
		PrePosition = chara.transform.localPosition - this.transform.localPosition;
		
		for( int idx = 0; idx < m_EntryPoint.Length; ++idx )
		{
			int flag = 1 << idx;
			if( ( flag & used ) != 0 ) continue;
			
			Vector3 entryPoint = GetEntryPoints()[idx];
			// Uses the full 3D distance, z included.
			sqrDis = ( entryPoint - PrePosition ).sqrMagnitude;
			if( sqrDis > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			// 使用中に変更
			used |= flag;
			
			// パラメータ撃ち出し
			routineParam = new RoutineParam();
			routineParam.index = idx;
			routineParam.useFlag = flag;
			routineParam.entryPoint = entryPoint;
			routineParam.middlePoint = RevisionTurn( m_MiddlePoint[idx] );
			routineParam.actionPoint = RevisionTurn( m_ActionPoint[idx] );
			// The timing and point arrays are read by the same index, so each needs at least as
			// many elements as m_EntryPoint.
			routineParam.minActionTime = m_MinActionTime[idx];
			routineParam.maxActionTime = m_MaxActionTime[idx];
			routineParam.colorAlphaSpeed = m_ColorAlphaSpeed;
			
			return CreateParam( CharacterState.Decoparts_SalarDeUyuni, routineParam );
		}
		
		return null;
	}
	
    public bool IsAnimating()
    {
		// Also true when the object is destroyed or has no Animation, so callers waiting for it to
		// finish would keep waiting.
		if( this == null )
		{
			return true;
		}
		var animation = GetComponent<Animation>();
		if( animation == null )
		{
			return true;
		}
		return animation.isPlaying;
    }
	
	public void SetActiveMask( bool enabled )
	{
		this.m_Mask.SetActive( enabled );
	}
}
