/*
 * Hands out entry slots of a pot to characters. IsUsable claims the first free entry point near
 * the character by setting its bit in m_Used, and returns a PotJump state parameter. Finish later
 * releases that bit. When the last bit is released, or when the part moves, turns or wakes, Clear
 * resets the mask, the timers and the list of characters using the pot.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 鍋ジャンプの挙動.
/// </summary>
public class PotJump : DecopartsManager {

	public enum ActionType {
		NUM,
	}

	public Vector3[] entryPoints ;
	public Vector3 sitPoint ;

	/// <summary>
	/// Bit i is set while entry point i is taken, so entry 2 maps to the value 4.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;

	private float m_WaitTime = 1.0f ;
	private float m_WaitTimeMax = 1.0f ;

	private List<Character> m_CharaList = new List<Character>() ;
	
	private void Clear() {
		m_Used = 0 ;
		m_PrevUsed = 0 ;

		m_WaitTime    = 1.0f ;
		m_WaitTimeMax = 1.0f ;
		m_CharaList.Clear() ;
	}

	/// <summary>
	/// Gets the entry points.
	/// </summary>
	/// <returns>The entry points.</returns>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints ) ;
	}

	protected override void Awake() {
		base.Awake();
		Clear() ;
	}

	/// <summary>
	/// Raises the change position event.
	/// </summary>
	protected override void OnChangePosition() {
		Clear() ;
	}

	/// <summary>
	/// Raises the change turn event.
	/// </summary>
	protected override void OnChangeTurn() {
		Clear() ;
	}

	/// <summary>
	/// デコパーツの状態をクリア処理
	/// </summary>
	public void Finish( int useFlag, Character chara, int index )  {
		// The caller's flag is cleared on its own: a finish with useFlag 2 on a mask of 3 leaves
		// 1, so entry 0 stays taken.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )  {
			m_CharaList.Remove( chara ) ;
		}

		if( m_Used == 0 )  {
			Clear() ;
		}
	}

	// ============================================================
	/// <summary>
	/// 指定したキャラがデコパーツを使用できるかどうかを返す.
	/// </summary>
	/// <param name="chara">調べるキャラのインスタンス.</param>
	/// <returns>使用できる場合はパラメータを返す.</returns>	
	protected override DecopartsManager.Param IsUsable( Character chara ) {

		// キャラの相対座標.
		var charaPos = chara.transform.localPosition - transform.localPosition;

		// 判定する.
		for( int i = 0; i < entryPoints.Length; i++ ) {
			int index = i ;
			var entryPoint = RevisionTurn( entryPoints[index] ) ;
			int useFlag = 1<<index ;
			// 使用中.
			if( (useFlag & m_Used) != 0 )	continue ;

			var dist = ( entryPoint - charaPos ) ;
			// Only x and y count. With a squared limit of 1.3, the furthest accepted point lies
			// about 1.14 units away.
			var vec2Dist = new Vector2( dist.x, dist.y ) ;
			// 遠すぎる.
			if( vec2Dist.sqrMagnitude > 1.3f )	continue ;
		
			// 使用中にする.
			m_Used |= useFlag ;

			// 情報を作る.
			var prm = new RoutineParam() ;
			prm.index		= i ;
			prm.useFlag		= useFlag ;
			// The stored points go through TransformPoint from the configured values, not from the
			// turn-corrected point used in the distance test.
			prm.entryPoint	= TransformPoint( entryPoints[index] ) ;
			prm.sitPoint    = TransformPoint( sitPoint );

			if( !m_CharaList.Contains( chara ) )  {
				m_CharaList.Add(chara) ;
			}

			return CreateParam( CharacterState.Decoparts_PotJump , prm );
		}

		return null ;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update() {
		base.Update();
	}

	//ルーチンに渡すパラメータ.
	public class RoutineParam {
		public ActionType actionType ;

		public Vector3 entryPoint ;
		public Vector3 sitPoint ;

		public int index ;
		public int useFlag ;
	}

}
