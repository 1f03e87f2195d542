/*
 * Seats characters on a cream parfait by entry slot. IsUsable claims the first free entry within
 * reach, marks it in m_Used, and returns its entry, move and sit points with the shared time
 * range. Finish frees the bit. Moves, turns and Awake clear all slots, and so does Update whenever
 * objManager reports the part as not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductCreamPafe : DecopartsManager
{

	private int m_Used = 0 ;
	private int m_PrevUsed = 0 ;

	private float m_WaitTime = 0.0f ;
	private float m_WaitTimeMax = 0.0f ;

	private List<Character> m_CharaList = new List<Character>() ;

	[SerializeField]
	private Vector3[] m_entryPoints	;

	[SerializeField]
	private Vector3[] m_movePoints	;

	[SerializeField]
	private Vector3[] m_sitPoints	;

	/// <summary>
	/// Copied into every parameter as timeMin; with the defaults the range is 1.5 to 2.0.
	/// </summary>
	[SerializeField]
	private float m_timeMin = 1.5f;

	[SerializeField]
	private float m_timeMax = 2.0f;

	public bool IsActive( int index ){
		// Entry 1 is active when bit 2 is set.
		if( ( m_Used & (1 << index) ) != 0 ) {
			return true ;
		}
		return false ;
	}

	private void Clear()
	{
		m_Used = 0 ;
		m_PrevUsed = 0 ;

		m_WaitTime = 0.0f ;
		m_WaitTimeMax = 0.0f ;

		m_CharaList.Clear() ;
	}

	//Ruleで使用する入り口を返す.
	public override Vector3[] GetEntryPoints()
	{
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

	public void Finish( int useFlag, Character chara, int index )
	{
		// A useFlag of 1 frees entry 0 and leaves the other entries taken.
		m_Used &= ~useFlag ;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara ) ;
		}
	}

	//指定したキャラがデコパーツを使用できるかどうかを返す.
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// キャラの相対座標.
		var charaPos = chara.transform.localPosition - transform.localPosition;

		// 判定する.
		for( int i = 0; i < m_entryPoints.Length; i++ ) {
			int index = i ;
			var entryPoint = RevisionTurn( m_entryPoints[index] ) ;
			int useFlag = 1<<index ;

			// 使用中.
			if( ( useFlag & m_Used ) != 0 ) {
				continue;
			}

			var dist = ( entryPoint - charaPos ) ;
			Vector2 vec2Uesdist;
			float sqr;
			vec2Uesdist = new Vector2(dist.x, dist.y);
			sqr = vec2Uesdist.sqrMagnitude;

			// 遠すぎる.
			if( sqr > 4f ) {
				// A free point that is too far is skipped. A squared limit of 4 is 2 units.
				continue;
			}

			// 使用中にする.
			m_Used |= useFlag ;

			// 情報を作る.
			var prm = new RoutineParam() ;

			prm.index		= i ;
			prm.useFlag		= useFlag ;
			prm.timeMin		= m_timeMin ;
			prm.timeMax		= m_timeMax ;
			prm.entryPoint	= TransformPoint( m_entryPoints[index] ) ;
			prm.movePoint	= TransformPoint( m_movePoints[index] ) ;
			// Each sit point is passed on as the parameter's actionPoint. m_movePoints and
			// m_sitPoints need as many items as m_entryPoints.
			prm.actionPoint	= TransformPoint( m_sitPoints[index] ) ;
			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara ) ;
			}

			return CreateParam( CharacterState.Decoparts_ProductCreamPafe , prm );
		}

		return null ;
	}

	//主にタップに応じてデコパーツが動く動作を書く.
	public override void TapAction()
	{
		base.TapAction() ;
	}

	protected override void  Update()
	{
		base.Update() ;

		// Runs after the base update each frame, so a part that is not fixed releases every slot.
		if( !objManager.IsFixed() )
		{
			Clear() ;
			return ;
		}
	}

	//ルーチンに渡すパラメータ.
	public class RoutineParam {
		public Vector3 entryPoint ;
		public Vector3 movePoint ;
		public Vector3 actionPoint ;
		public float timeMin ;
		public float timeMax ;


		public int index ;
		public int useFlag ;
	}

}
