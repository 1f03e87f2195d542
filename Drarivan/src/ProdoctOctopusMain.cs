/*
 * Assigns characters to octopus entry points, each linked to a route by its type. IsUsable claims
 * the first free nearby entry, records it in m_Used, and returns the entry, the shared exit point
 * and a route looked up by that entry's type. Finish frees the bit, and moves, turns or Awake
 * reset all slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProdoctOctopusMain : DecopartsManager
{
	// 行動の種類
	public enum ActionType {
		CRIME,
		WAIT,
		SLIDE,

		NUM,
	}

	[System.Serializable]
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public float[] angle;
	}

	public Vector3[] entryPoints;
	
	public RouteParam[] routeParam ;
	
	public Vector3		exitPoint;


	private int m_Used = 0 ;
	private int m_PrevUsed = 0 ;

	private float m_WaitTime = 0.0f ;
	private float m_WaitTimeMax = 0.0f ;

	private List<Character> m_CharaList = new List<Character>() ;

	private void Clear()
	{
		m_Used = 0 ;
		m_PrevUsed = 0 ;
		
		m_WaitTime = 0.0f ;
		m_WaitTimeMax = 0.0f ;
		m_CharaList.Clear() ;
	}

	public RouteParam GetRouteParam( ActionType type ) {
	
		// Returns the first route with the given type, or null when none matches.
		for(int i = 0;i < routeParam.Length;i++) {
			if(routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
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
			var work_Dist		= ( entryPoint - charaPos ) ;
			// The y difference is computed again from the same two points, so it equals
			// work_Dist.y.
			Vector2 wk_Dist		= new Vector2(work_Dist.x, (entryPoint - charaPos).y);
			var wk_WorkSqr		= wk_Dist.sqrMagnitude;
			// The squared limit of 3.3 accepts points up to about 1.82 units away in x and y.
			if( wk_WorkSqr > 3.3f ) {
				continue ;
			}

			// 使用中にする.
			m_Used |= useFlag ;

			// 情報を作る.
			var prm = new RoutineParam() ;

			prm.index		= i ;
			prm.useFlag		= useFlag ;
			prm.entryPoint	= TransformPoint( entryPoints[index] ) ;
			prm.actionType	= routeParam[i].type ;
			prm.exitPoint	= TransformPoint( exitPoint ) ;
			// The lookup goes by type, so when both entries have type WAIT, entry 1 receives
			// routeParam[0] rather than its own element.
			prm.routeParam  = GetRouteParam( routeParam[i].type );

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara ) ;
			}

			return CreateParam( CharacterState.Decoparts_ProdoctOctopusMain , prm );
		}

		return null ;
	}
	
	protected override void  Update()
	{
		base.Update() ;
	}

	//ルーチンに渡すパラメータ.
	public class RoutineParam {
		public ActionType actionType ;

		public Vector3 entryPoint ;
		public Vector3 exitPoint ;

		public int index ;
		public int useFlag ;

		public RouteParam routeParam ;
	}

}
