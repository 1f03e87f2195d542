/*
 * Claims one of several tower entry points for a character and returns the points for its route. A
 * free entry within reach sets its bit in m_Used, and Finish clears it again. Moving, turning or
 * waking the part resets every slot through Clear.
 */
using UnityEngine;

public class ProdCookieTower : DecopartsManager
{

	private int m_Used = 0 ;
	private int m_PrevUsed = 0 ;

	[SerializeField]
	private Vector3[] m_entryPoints	;

	[SerializeField]
	private Vector3[] m_movePoints	;

	[SerializeField]
	private Vector3[] m_jumpPoints	;

	[SerializeField]
	private Vector3[] m_runPoints	;

	private void Clear()
	{
		m_Used = 0 ;
		m_PrevUsed = 0 ;
	}
	
	//Ruleで使用する入り口を返す.
	public override Vector3[] GetEntryPoints() {
		//	回転用の補正.
		return RevisionTurn( m_entryPoints ) ;
	}

	protected override void Awake()
	{
		base.Awake();
		
		Clear() ;
	}

	protected override void OnChangePosition()
	{
		Clear() ;
	}

	protected override void OnChangeTurn()
	{
		Clear() ;
	}

	public void Finish( int index )
	{
		// Index 3 clears the value 8.
		m_Used &= ~( 1 << ( index & 31 ) ) ;
	}

	//指定したキャラがデコパーツを使用できるかどうかを返す.
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// キャラの相対座標.
		var charaPos = chara.transform.localPosition - transform.localPosition;

		// 判定する.
		for( int i = 0; i < m_entryPoints.Length; i++ ) {
			var entryPoint = RevisionTurn( m_entryPoints[i] ) ;
			int useFlag = 1 << i ;

			// 使用中.
			if( ( useFlag & m_Used ) != 0 ) {
				continue;
			}
			var diff    = ( entryPoint - charaPos ) ;

			float    sqrDis;

			// Only x and y count. The squared limit of 0.3 accepts points up to about 0.55 units
			// away.
			sqrDis = new Vector2( diff.x, diff.y ).sqrMagnitude;

			// 遠すぎる.
			if( sqrDis > 0.3f ) {
				continue ;
			}

			// 使用中にする.
			m_Used |= useFlag ;

			// 情報を作る.
			var prm = new RoutineParam() ;
			prm.index		= i ;
			prm.useFlag		= useFlag ;
			prm.entryPoint	= TransformPoint( m_entryPoints[i] ) ;
			prm.movePoint	= TransformPoint( m_movePoints[i] ) ;
			// Entries 0 and 1 get their own single jump point. Every later entry gets the whole
			// run path, passed through TransformPoint.
			if( i <= 1 ) {
				prm.subPoint = new Vector3[] {TransformPoint( m_jumpPoints[i] )};
			}else{
				prm.subPoint = TransformPoint( m_runPoints );
			}

			return CreateParam( CharacterState.Decoparts_ProdCookieTower , prm ) ;
		}

		
		return null ;
	}

	public class RoutineParam {
		public Vector3	entryPoint ;
		public Vector3	movePoint ;
		public Vector3[]	subPoint;

		public int index ;
		public int useFlag ;
	}

}
