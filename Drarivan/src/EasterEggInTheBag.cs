/*
 * Runs a bag decoration that takes one sleeping character at a time. IsUsable picks one of the
 * first two routes at random, checks the character is near its entry, then marks every entry busy
 * and returns the RevisionTurn-adjusted route with the sleep time range; either Finish overload
 * frees them all again. isEntry holds one flag per route and is filled in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class EasterEggInTheBag : DecopartsManager
{
	public enum ActionType
	{
		SLEEP,

		END
	}
	
	public class RoutineParam
	{
		public int entryIndex;						// エントリポイントのどうやって入るかのインデックス	0:端っこ,1:寝返りでうつる
		public Vector3 entryPoint;					// 入り口座標
		public List<Vector3> actionPoint;			// 歩く経路
		public Vector3 exitPoint;					// 出口座標
		public float sleepMaxTime;					// 寝ている時間の最大値
		public float sleepMinTime;					// 寝ている時間の最小値
	}
	
	[System.Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;					// 入り口座標
		public List<Vector3> actionPoint;			// 移動座標
		public Vector3 exitPoint;					// 出口座標
	}
	
	[SerializeField]
	private List<ActionRoute> actionRoute;

	private int enteringCount	= 0;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_EasterEggInTheBag;	
	
	private List<bool> isEntry = new List<bool>();
	public float m_SleepMinTime	= 10.0f;
	public float m_SleepMaxTime	= 20.0f;
	
	public override Vector3[] GetEntryPoints()
	{
		List<Vector3>	tmpList = new List<Vector3>();
		foreach( ActionRoute tmp in actionRoute )
		{
			tmpList.Add( tmp.entryPoint );
		}
		return RevisionTurn( tmpList.ToArray() );
	}
	
	public override bool IsBusy()
	{
		return enteringCount > 0;
	}
	
	public override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The index must be below the route count, since isEntry is sized to it in Awake.
		return isEntry[ entryPointIndex];
	}
	
	public void Finish()
	{
		enteringCount = 0;
		for( int i = 0; i < actionRoute.Count; i++ )
		{
			isEntry[i] = false;
		}
	}
	/// <summary>
	/// The index is ignored; this behaves exactly like Finish().
	/// </summary>
	public void Finish( int index )
	{
		enteringCount = 0;
		for( int i = 0; i < actionRoute.Count; i++ )
		{
			isEntry[i] = false;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		enteringCount = 0;
		
		for( int i = 0; i < actionRoute.Count; i++ )
		{
			isEntry.Add( false );
		}
	}
	
	// キャラクターがここを使用したとき true でエントリする
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( IsBusy() )
		{
			return null;
		}

		Vector3 charaPos	 = chara.transform.localPosition - this.transform.localPosition;
		
		// Range(0, 2) already yields only 0 or 1, so ent picks route 0 or 1 and at least two
		// routes must be set up.
		int ent	= UnityEngine.Random.Range( 0, 2 );
		if( 0 != ent )
		{
			ent	= 1;
		}
		
		Vector3 entryPoint	= GetEntryPoints()[ent];
		List<Vector3> actionPoint = actionRoute[ent].actionPoint;
		Vector3 exitPoint = actionRoute[ent].exitPoint;
		
		// A character too far from the chosen entry is refused outright; the other route is not
		// tried.
		if( (entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
		{
			return null;
		}
		
		// Setting the count to the route total makes IsBusy and IsAllBusy both true, so no second
		// character enters until Finish.
		enteringCount	= actionRoute.Count;
		for( int i = 0; i < actionRoute.Count; i++ )
		{
			isEntry[i] = true;
		}
		
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryIndex 		= ent;
		routineParam.entryPoint  	= entryPoint;
		
		List<Vector3>	tmpList = new List<Vector3>();
		for( int i = 0; i < actionPoint.Count; i++ )
		{
			
			tmpList.Add( RevisionTurn( actionPoint[i] ) );
		}
		routineParam.actionPoint  	= tmpList;
		routineParam.exitPoint  	= RevisionTurn( exitPoint );
		routineParam.sleepMaxTime  	= m_SleepMaxTime;
		routineParam.sleepMinTime  	= m_SleepMinTime;
		return CreateParam( changeState, routineParam );
	}

	public bool IsAnimating()
	{
		if( this == null )
		{
			return true;
		}
		Animation anim = this.GetComponent<Animation>();
		if( anim == null )
		{
			return true;
		}
		return anim.isPlaying;
	}

}
