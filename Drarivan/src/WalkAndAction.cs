/*
 * Lets characters walk from one of several inspector-configured entry points through pass points
 * and play timed actions. Each RoutineParam supplies one entry point, and IsUsable claims its bit
 * in m_Used and hands out that RoutineParam. Finish clears the bit. Moving or turning the part
 * resets all bits through Initialize, and so does every frame while its placement is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WalkAndAction : DecopartsManager
{
    
    //----------------------------------------
    // 設定項目
    //----------------------------------------
	[System.Serializable]
	public class RoutineActionParam {
		public List<Vector3> point; // 移動する座標.
    	public int					paramMin;												// 最小.
		public int 					paramMax;												// 最大.
		public bool                 isNextMoveWalk;                                         // エフェクト後待機から移動.
		public CharaAnime			anime					= CharaAnime.GladMute2;			// アニメーション.
		public Vector3				lookPoint				= Vector3.zero;					// 見る座標.
		public float				waitMin					= 1.0f;							// 待機時間（最小）.
		public float				waitMax					= 3.0f;							// 待機時間（最大）.
        
	}
	
	// 描画情報
	[System.Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;	// 移動開始地点.
		public List<Vector3> passPoint;	// 移動通過地点.
		public List<RoutineActionParam> action;	// 動作パラメータ.
		[HideInInspector]
		public int index;		// 行動開始位置. 
		[HideInInspector]
		public int useFlag;		// 使用中フラグ.
	};

	//----------------------------------------
	// 変数
	//----------------------------------------
	[SerializeField]
	List<RoutineParam>		m_RoutineParam;	// パラメーター情報.

	int m_Used;			// 使用中.


	//----------------------------------------
	// プロパティ.
	//----------------------------------------
	[SerializeField]
	private List<Vector3> entryPoints {
		// Rebuilt from m_RoutineParam on every access, so index i here always matches
		// m_RoutineParam[i].
		get {
			List<Vector3> ret = new List<Vector3>();
			foreach ( var data in this.m_RoutineParam ) {
				ret.Add ( data.entryPoint );
			}
			return ret;
		}
	}


	//----------------------------------------
	// ゲームループ.
	//----------------------------------------
	private void Initialize() {
		m_Used = 0;
	}

	//==================================================
	// public
	//==================================================
	/// <summary>
	/// その玄関が使用中か？
	/// </summary>
	/// <param name="index"></param>
	public bool IsActive( int index )
	{
		// Shift binds tighter than &, so this tests bit index of m_Used, the same check
		// IsBusyByEntryPoint makes.
		return ( ( m_Used & 1 << index ) != 0 );
	}
	/// <summary>
	/// 玄関位置
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( this.entryPoints.ToArray () );
	}
	/// <summary>
	/// 特定の玄関が使用中か?
	/// </summary>
	/// <param name="entryPointIndex"></param>
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		// 該当のフラグが立っていたら使用中.
		int flag = 1 << entryPointIndex;
		return ( ( m_Used & flag ) == flag );
	}

	protected override void Awake() {
		// 親クラスのAwake
		base.Awake ();
		// パラメータ初期化
		Initialize ();
	}
	/// <summary>
	/// 座標変更
	/// </summary>
	protected override void OnChangePosition() {
		Initialize();
	}
	/// <summary>
	/// 回転変更
	/// </summary>
	protected override void OnChangeTurn() {
		Initialize();
	}
	/// <summary>
	/// 終わったら呼ぶ
	/// </summary>
	/// <param name="useFlag"></param>
	public void Finish( int useFlag ) {
		// Takes the flag mask, not the index, so pass the useFlag from the handed-out
		// RoutineParam.
		m_Used &= ~useFlag;
	}
	/// <summary>
	/// 猫が近くに居るか？
	/// </summary>
	/// <param name="chara"></param>
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < entryPoints.Count; ++i ) {
			Vector3 entryPos = RevisionTurn( entryPoints[ i ] );
			// 距離比較
			if( ( entryPos - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			int flag = 1 << i;
			if( ( flag & m_Used ) != 0 ) {
				continue;
			}
			m_Used |= flag;
			// This is the serialized RoutineParam itself, not a copy, so index and useFlag are
			// written onto the shared inspector object each time it is handed out.
			RoutineParam param = m_RoutineParam [ i ];
			param.index = i;
			param.useFlag = flag;
			return CreateParam ( CharacterState.Decoparts_WalkAndAction, param );
		}
		return null;	// 使用できない
	}
	public override void TapAction() {
		base.TapAction ();
	}
	/// <summary>
	/// 配置が確定していなければ使用状態を初期化
	/// </summary>
	protected override void Update() {
		base.Update ();
		// Until placement is fixed, every frame clears all bits, so no entry point stays claimed
		// while the part is being placed.
		if ( !this.objManager.IsFixed () ) {
			Initialize();
			return;
		}
	}
}
