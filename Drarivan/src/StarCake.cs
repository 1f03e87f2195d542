/*
 * Assigns characters to entry points on this part and fades two sprites. IsUsable tries the entry
 * points in shuffled order, claims the first free one within reach on the XY plane, and passes
 * that point's action type and matching route to CreateParam. Finish frees the point. Update moves
 * each sprite's alpha toward transparent while its flag is set and back toward opaque otherwise,
 * at one full unit per second.
 */
using UnityEngine;
using System.Collections.Generic;

/**
* 星ケーキ
*/
public class StarCake : DecopartsManager {
	public class RoutineParam
	{
		public	ActionType				actionType;
		public	Vector3					entryPoint;
		public	int						index;
		public	int						useFlag;
		public	RouteParam				routeParam;
	}

	//! action.
	public enum ActionType
	{
		HIKOBOSHI					= 0,
		ORIHIME						= 1,
		NUM							= 2,
	}

	//! 進入ポイント
	public	Vector3[ ]			entryPoints;
	//! 移動パス
	public RouteParam[]			routeParam;

	private int					m_Used;					//!< 使用状態.
	private int					m_PrevUsed;					//!< 使用状態.

	//! 待ち時間
	private float				m_WaitTime;
	private float				m_WaitTimeMax;

	public exSprite hikoboshiSprite;
	public exSprite orihimeSprite;

	private bool m_HikoBoshiFlag;
	private bool m_OrihimeFlag;

	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// Fade levels run from 0 (transparent) to 1 (opaque); they start, and reset in Clear, at 1.
	/// </summary>
	private float m_HikoBoshiTime = 1.0f;
	private float m_OrihimeTime = 1.0f;
	

	[System.Serializable]
	public class RouteParam
	{
		public	ActionType		type;
		public Vector3[]		path;
	}

	void Clear( )
	{
		m_CharaList.Clear();
		m_Used			= 0;
		m_PrevUsed		= 0;
		m_WaitTime		= 0;
		m_WaitTimeMax	= 0;
		m_HikoBoshiFlag = false;
		m_OrihimeFlag = false;
		m_HikoBoshiTime = 1.0f;
		m_OrihimeTime = 1.0f;
		if(hikoboshiSprite != null)hikoboshiSprite.color = Color.white;
		if(orihimeSprite != null)orihimeSprite.color = Color.white;
	}

	public StarCake.RouteParam GetRouteParam( ActionType type )
	{
		for( int q=0; q<routeParam.Length; q++ ) {
			// Returns the first route of that type, which need not be the routeParam entry at the
			// chosen index.
			if( routeParam[ q ].type == type ) {
				return routeParam[ q ];
			}
		}
		return null;
	}

	public void SetHikoBoshiFlag(bool flag)
	{
		m_HikoBoshiFlag = flag;
	}

	public void SetOrihimeFlag(bool flag)
	{
		m_OrihimeFlag = flag;
	}

	public override Vector3[ ] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish( int useFlag, Character chara, int index ) {
		m_Used	&= ~useFlag;
		// Releasing the last point does not reset the part; sprite flags and fade levels keep
		// their values.
		if(m_CharaList.Contains(chara))m_CharaList.Remove(chara);
	}

	protected override	DecopartsManager.Param   IsUsable( Character chara )
	{
		// Builds indices 0..n-1 and swaps each slot with a random one, so points are tried in a
		// fresh order on each call.
		int[] pointNo = new int[entryPoints.Length];
		for(int p = 0 ; p < pointNo.Length ; p++){
			pointNo[p] = p;
		}
		for(int p = 0 ; p < pointNo.Length ; p++){
			// The int overload of Random.Range excludes its upper bound, so t0 is always a valid
			// index.
			int t0 = UnityEngine.Random.Range(0, pointNo.Length);			
			int t1 = pointNo[p];
			
			pointNo[p] = pointNo[t0];
			pointNo[t0] = t1;
		}

		Vector3				world_chara_position					= chara.transform.localPosition - this.transform.localPosition;

		for( int n = 0; n < entryPoints.Length; n++ ) {	
			int i = pointNo[n];


			Vector3		world_entry_point				= RevisionTurn( entryPoints[ i ] );

			int			use_flag						= 1 << i;

			if( (use_flag & m_Used) != 0 ) {
				continue;
			}

			Vector3		diff							= world_entry_point - world_chara_position;
			// The squared XY limit of 3.3 means a point is in reach within about 1.82 units; a
			// point out of reach is skipped and the next one tried.
			if( new Vector2( diff.x, diff.y ).sqrMagnitude > 3.3f ) {
				continue;
			}

			m_Used							|= use_flag;

			RoutineParam		routine_param				= new RoutineParam( );
			routine_param.index				= i;
			routine_param.useFlag			= use_flag;
			routine_param.entryPoint		= TransformPoint( entryPoints[ i ] );
			// routeParam is read at the entry point index, so it needs at least as many elements
			// as entryPoints.
			routine_param.actionType		= routeParam[i].type;
			routine_param.routeParam		= GetRouteParam( routeParam[i].type );

			if(!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}
			return CreateParam( CharacterState.Decoparts_StarCake, routine_param );
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();

		//! ヒコボシ
		if(hikoboshiSprite != null) {
			if(m_HikoBoshiFlag){
				// Example: with the flag set from full opacity, after 0.25 seconds the level is
				// 0.75 and the sprite draws at 75% alpha; after 1 second it stays clamped at 0.
				m_HikoBoshiTime -= Time.deltaTime;
			} else {
				m_HikoBoshiTime += Time.deltaTime;
			}
			if(m_HikoBoshiTime <= 0.0f){
				m_HikoBoshiTime = 0.0f;
			}
			if(m_HikoBoshiTime >= 1.0f){
				m_HikoBoshiTime = 1.0f;
			}
			hikoboshiSprite.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, m_HikoBoshiTime);
		}

		//! オリヒメ
		if(orihimeSprite != null) {
			// Same fade as above, driven by m_OrihimeFlag and m_OrihimeTime.
			if(m_OrihimeFlag){
				m_OrihimeTime -= Time.deltaTime;
			} else {
				m_OrihimeTime += Time.deltaTime;
			}

			if(m_OrihimeTime <= 0.0f){
				m_OrihimeTime = 0.0f;
			}
			if(m_OrihimeTime >= 1.0f){
				m_OrihimeTime = 1.0f;
			}
			orihimeSprite.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, m_OrihimeTime);
		}
	}
}
