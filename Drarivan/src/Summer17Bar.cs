/*
 * Hands out bar seats to nearby characters. IsUsable visits the seats in a randomized order,
 * claims the first free seat whose entry point lies within 2 units, sets its bit in m_Used and
 * returns a RoutineParam with that seat's route for the Decoparts_Summer17Bar state. Finish hands
 * the bit back using the useFlag stored in that param. Moving or turning the piece, or any frame
 * in which objManager reports it is not fixed, drops every claim through Clear. CheckGuest reports
 * whether any guest seat is taken.
 */
using System.Collections.Generic;
using UnityEngine;
public class Summer17Bar : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		//開始位置
		public Vector3 actionPoint;		//経路の次の位置
		public ActionType actionType;	//状態
		public int index;				//target目
		/// <summary>
		/// Single bit for the claimed seat, 1 &lt;&lt; index; Finish clears exactly this bit.
		/// </summary>
		public int useFlag;				//ビットフラグ
		public RouteParam param;
	}

	// 経路データ
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;		// 状態
		public Vector3[] path;		// 経路
		public int index;
	}

	// 状態
	public enum ActionType
	{
		CLERK = 0,
		GUEST_LEFT,
		GUEST_RIGHT1,
		GUEST_RIGHT2,

		NUM,
	}

	public Vector3[] entryPoints;//開始位置
	/// <summary>
	/// Read by seat index in IsUsable, so it runs parallel to entryPoints.
	/// </summary>
	public RouteParam[] routeParam;

	//内部的に保持しているもの
	private int m_Used;//ビットフラグ
	private int m_PrevUsed;
	private float m_WaitTime;//待機時間
	private float m_WaitTimeMax;

	/// <summary>
	/// Characters that currently hold a seat, each listed at most once.
	/// </summary>
	private List<Character> m_CharaList = new List<Character> ();
	
	//============================================//
	//非公開関数群
	//============================================

	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear ();
	}
	
	public RouteParam GetRouteParam(ActionType type)
	{
		for( int i = 0 ; i < routeParam.Length ; ++i )
		{
			// The first entry of the requested type wins; the method returns null if none matches.
			if( routeParam[i].type == type )
				return routeParam[i];
		}
		
		return null;
	}

	public bool IsActive(int index)
	{
		if((m_Used & (1 << index)) != 0 )
			return true;
		
		return false;
	}
	
	// 入口位置の取得
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	//============================================//
	// 継承
	//============================================
	
	// 生成
	protected override void Awake()
	{
		base.Awake();
		
		Clear ();
	}
	
	// 位置の変更
	protected override void OnChangePosition()
	{
		Clear ();
	}
	
	// 向きの変更
	protected override void OnChangeTurn()
	{
		Clear();
	}

	// 途中終了
	public void Finish( int useFlag, Character chara, int index )
	{
		// 削除
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains (chara) == true)
			m_CharaList.Remove (chara);
	}

	//============================================//
	// 公開関数群
	//============================================

	// アイテム利用可能判定&ストーリーで使用する経路を見つける
	// 利用可能な場合はCharacterインスタンスを返す。利用不能な場合はnullを返す。
	protected override Param IsUsable( Character chara )
	{
		// ローテション回転順を保証する為、もう一度リストを作る
		int[] rotateList = new int[entryPoints.Length];
		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			//座席のリストを作る
			rotateList[i] = i;
		}

		//座席はFor文の頭からなので、リストをシャッフル
		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			// Writes i at a random position and puts the old value of position i back at i; with a
			// single entry point the list stays [0].
			int randIndex = UnityEngine.Random.Range (0, entryPoints.Length);
			int prmIndex = rotateList [i];
			rotateList [randIndex] = i;
			rotateList [i] = prmIndex;
		}

		// ネコからみたバーの相対座標
		Vector3 posDiff = chara.transform.localPosition - transform.localPosition;

		// An unused seat out of reach is skipped, so seats after it in rotateList are still tried
		// on this call.
		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			int index = rotateList [i];
			//index目のバーステートの入り口座標を格納 i & 3
			Vector3 vec = RevisionTurn( entryPoints[index] );
			
			// 該当の経路
			//出入口と接触判定
			int bit = 1 << index;

			//既に使われています
			if( (bit & m_Used) != 0 )
				continue;

			//castとしてネコに開始102.ステートを変更させる
			bool requestCatInState = false;
			Vector3 diff = vec - posDiff;
			// Only x and y count. A diff of (1.5, 1.2, 9) gives 2.25 + 1.44 = 3.69, which is
			// within the 4.0 limit, so a seat is in reach at up to 2 units.
			float rangeState = new Vector2(diff.x, diff.y).sqrMagnitude;

			//規定範囲以内だった場合、102に入る
			if (rangeState <= 4.0f)
				requestCatInState = true;

			if (requestCatInState == false) {
				continue;
			}

			// 使用中のフラグ変更
			m_Used |= bit;
			
			// 経路情報
			RoutineParam param = new RoutineParam();
			param.actionType    = routeParam[index].type;
			param.index         = index;//状態

			param.useFlag = bit;
			param.entryPoint = TransformPoint( entryPoints[index] );
			param.param = routeParam[index];

			//同じ子がいない場合にリストに加える

			if (m_CharaList.Contains (chara) == false) 
				m_CharaList.Add (chara);                    
 
			// Returns at the first claimable seat in list order, so one call claims at most one
			// seat.
			return CreateParam(CharacterState.Decoparts_Summer17Bar, param);
		}

		return null;
	}

	// なでた時の処理
	public override void TapAction()
	{
		base.TapAction();
	}
	
	// 毎フレーム処理
	protected override void Update()
	{
		base.Update();
		
		// 座標確定できないなら何もしない
		if(objManager.IsFixed() == false )
		{
			// While the piece is not fixed, every frame resets m_Used and the character list, so
			// any seat claimed in the meantime is dropped on the next frame.
			Clear();
			return;
		}
	}

	public bool CheckGuest()
	{
		// Tests bits 1, 2 and 3, reading each guest enum value directly as a seat index.
		if (IsActive ((int)ActionType.GUEST_LEFT) || IsActive ((int)ActionType.GUEST_RIGHT1) || IsActive ((int)ActionType.GUEST_RIGHT2)) {
			return true;
		} else {
			return false;
		}
	}
}
