/*
 * Gives characters entry slots into a tofu basket along preset routes. IsUsable claims the first
 * free nearby entry, sets its bit in m_Used and returns the route stored at the same index; Finish
 * frees that bit. Update clears every slot whenever objManager reports the part as not fixed, and
 * so do moves, turns and Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProdTofuBasket : DecopartsManager
{
	// 行動の種類
	public enum ActionType {
		IN,		// 入場.
		NUM,
	}

	[System.Serializable]
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public int index ;
	}

	public Vector3[] entryPoints;
	
	public RouteParam[] routeParam ;


	private int m_Used = 0 ;
	private int m_PrevUsed = 0 ;

	private float m_WaitTime = 0.0f ;
	private float m_WaitTimeMax = 0.0f ;

	private List<Character> m_CharaList = new List<Character>() ;

	public bool IsActive( int index ) {
		// Entry 2 is active when bit 4 of m_Used is set.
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
	public override Vector3[] GetEntryPoints() {
		//	回転用の補正.
		return RevisionTurn( entryPoints ) ;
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
		// The bit is cleared, but the character list and timers are not reset when the mask
		// becomes empty.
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
		for( int i = 0; i < entryPoints.Length; i++ ) {
			int index = i ;
			var entryPoint = RevisionTurn( entryPoints[index] ) ;
			int useFlag = 1<<index ;

			// 使用中.
			if( ( useFlag & m_Used ) != 0 ) {
				continue;
			}
			// 遠すぎる.
			var dist = ( entryPoint - charaPos ) ;
			Vector2 vec2Uesdist;
			float sqr;
			vec2Uesdist = new Vector2(dist.x, dist.y);
			sqr = vec2Uesdist.sqrMagnitude;
			// A free point that is too far is skipped. A squared limit of 4 is 2 units.
			if( sqr > 4f ) {
				continue ;
			}

			// 使用中にする.
			m_Used |= useFlag ;

			// 情報を作る.
			var prm = new RoutineParam() ;

			// The action type is always IN for this part.
			prm.actionType		= ActionType.IN;
			prm.index			= i ;
			prm.useFlag			= useFlag ;
			prm.entryPoint		= TransformPoint( entryPoints[index] ) ;
			// routeParam is read with the entry index, so it needs at least as many elements as
			// entryPoints.
			prm.param			= routeParam[prm.index];

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara ) ;
			}

			return CreateParam( CharacterState.Decoparts_ProdTofuBasket , prm );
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
	
		// Checked every frame after the base update, so no slot stays claimed while the part is
		// not fixed.
		if( !objManager.IsFixed() )
		{
			Clear() ;
			return ;
		}
	}

	//ルーチンに渡すパラメータ.
	public class RoutineParam {
		public ActionType actionType ;

		public Vector3 entryPoint ;
		public Vector3 actionPoint ;

		public int index ;
		public int useFlag ;

		public RouteParam param ;
	}

}
