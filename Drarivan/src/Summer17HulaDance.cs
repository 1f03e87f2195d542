/*
 * Runs a group hula dance. While the show is in WAIT or READY, IsUsable lets a nearby character
 * claim one seat, chosen by GetLotteryIndex from the dancer and guest seat lists that Awake builds
 * from routeParam. Update then moves m_State from WAIT through READY, START, DANCE and END to NUM.
 * Most steps wait until AddWaitCount has been called at least as many times as m_WaitList holds
 * characters, and AddDancerCount decides whether the show may start. Characters read the phase
 * with CheckState and IsStateOver. Releasing the last seat in Finish, or moving, turning or
 * unfixing the piece, runs Clear, which resets to WAIT and stops the music.
 */
using System.Collections.Generic;
using UnityEngine;
public class Summer17HulaDance : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		//開始位置
		public Vector3 actionPoint;		//経路の次の位置
		public ActionType actionType;	//状態
		public int index;				//target目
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
		GUEST = 0,
		DANCER,
		DANCER_JUMP,
		NUM,
	}

	public enum STATE
	{
		WAIT = 0,
		READY,
		START,
		DANCE,
		END,
		FAILED,
		NUM,
	}

	public Vector3[] entryPoints;//開始位置
	public RouteParam[] routeParam;

	//内部的に保持しているもの
	private int m_Used;//ビットフラグ
	private int m_PrevUsed;
	private float m_WaitTime;//待機時間
	private float m_WaitTimeMax;

	/// <summary>
	/// Phase of the show. The enum order matters because IsUsable and IsStateOver compare phases
	/// with &gt;= and &gt;.
	/// </summary>
	private STATE m_State;

	private List<Character> m_CharaList = new List<Character> ();
	/// <summary>
	/// Seat indices whose route type is DANCER or DANCER_JUMP, in routeParam order; filled once in
	/// Awake.
	/// </summary>
	private List<int> m_DancerList = new List<int>();
	private List<int> m_GuestList = new List<int>();

	private int m_PrevCount;
	/// <summary>
	/// Counts AddWaitCount calls in the current phase; every phase change sets it back to zero.
	/// </summary>
	private int m_WaitCount;
	private int m_DancerCount;
	private int m_GuestCount;
	/// <summary>
	/// Characters registered with AddWaitChara, each once. Its size is the target for the READY
	/// check and for m_WaitCount.
	/// </summary>
	private List<Character> m_WaitList = new List<Character>();
	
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

		m_State = STATE.WAIT;

		m_PrevCount = 0;
		m_WaitCount = 0;
		m_DancerCount = 0;
		m_GuestCount = 0;
		m_WaitList.Clear ();

		// Any reset also stops the music, which ends the BGM started on entering START.
		StopBGM();
	}

	public void AddDancerCount()
	{
		m_DancerCount++;
	}

	public void AddGuestCount()
	{
		m_GuestCount++;
	}
	
	public RouteParam GetRouteParam(ActionType type)
	{
		for( int i = 0 ; i < routeParam.Length ; ++i )
		{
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

		for (int i = 0; i < routeParam.Length; ++i)
		{
			// The route index doubles as the seat index, so routeParam and entryPoints must be in
			// matching order.
			if( routeParam[i].type == ActionType.DANCER || routeParam[i].type == ActionType.DANCER_JUMP)
			{
				m_DancerList.Add (i);
			}

			if( routeParam[i].type == ActionType.GUEST)
			{
				m_GuestList.Add (i);
			}
		}
		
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

		// Also dropped from the wait list, so the count awaited in later phases shrinks with it.
		m_WaitList.Remove (chara);

		// Releasing the last seat resets the whole show, including its state, back to WAIT.
		if (m_Used == 0)
			Clear ();
	}

	//============================================//
	// 公開関数群
	//============================================

	// アイテム利用可能判定&ストーリーで使用する経路を見つける
	// 利用可能な場合はCharacterインスタンスを返す。利用不能な場合はnullを返す。
	protected override Param IsUsable( Character chara )
	{
		// まだ始まっていない時以外触れられなくする
		if (m_State >= STATE.START)
			return null;

		// ネコからみたバーの相対座標
		Vector3 posDiff = chara.transform.localPosition - transform.localPosition;

		// Unlike the bar and the pool, only this one seat is tried; if it is out of reach the call
		// returns null instead of trying another.
		int index = GetLotteryIndex ();

		if (index == -1)	// 余り無い
			return null;

		Vector3 vec = RevisionTurn( entryPoints[index] );

		// 該当の経路
		//出入口と接触判定
		int bit = 1 << index;

		//既に使われています
		if( (bit & m_Used) != 0 )
			return null;

		//castとしてネコに開始102.ステートを変更させる
		Vector3 diff = vec - posDiff;
		// Squared x/y distance, so a limit of 4.0 means within 2 units.
		float rangeState = new Vector2(diff.x, diff.y).sqrMagnitude;

		//規定範囲以内だった場合、102に入る
		if (rangeState > 4.0f) {
			return null;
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

		return CreateParam(CharacterState.Decoparts_Summer17HulaDance, param);
	}

	private int GetLotteryIndex()
	{
		int index = -1;

		// 確率で席を決める
		if (Random.Range (0, 100) < 50) {
			for (int i = 0; i < m_DancerList.Count; ++i) {
				if (IsActive (m_DancerList [i]))
					continue;

				index = m_DancerList [i];
				break;
			}

			if(index == -1)
			{
				for (int i = 0; i < m_GuestList.Count; ++i) {
					if (IsActive (m_GuestList [i]))
						continue;

					index = m_GuestList[i];
					break;
				}
			}
		} else {
			for (int i = 0; i < m_GuestList.Count; ++i) {
				if (IsActive (m_GuestList [i]))
					continue;

				index = m_GuestList[i];
				break;
			}

			if(index == -1)
			{
				for (int i = 0; i < m_DancerList.Count; ++i) {
					if (IsActive (m_DancerList [i]))
						continue;

					index = m_DancerList [i];
					break;
				}
			}
		}

		return index;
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
			Clear();
			return;
		}

		// FAILED and NUM have no case here, so the show stays in either one until Clear.
		switch (m_State) {
		case STATE.WAIT:
			ExecWait ();
			break;

		case STATE.READY:
			ExecReady ();
			break;

		case STATE.START:
			ExecStart ();
			break;

		case STATE.DANCE:
			ExecDance ();
			break;

		case STATE.END:
			ExecEnd ();
			break;
		}
	}

	public bool CheckState(STATE state)
	{
		if (m_State == state)
			return true;

		return false;
	}

	public bool IsStateOver(STATE state)
	{
		if (m_State > state)
			return true;

		return false;
	}

	private void ExecWait()
	{
		if (m_Used != 0) {
			m_PrevCount = m_CharaList.Count;
			m_State = STATE.READY;
		}
	}

	private void ExecReady()
	{
		m_WaitTime += Time.deltaTime;

		// Any join or leave restarts the 5-second wait: if a second character arrives at 3 s, the
		// earliest start moves to 8 s.
		if (m_PrevCount != m_CharaList.Count) {
			m_WaitTime = 0.0f;
			m_PrevCount = m_CharaList.Count;
		}

		// Every character in m_CharaList must also be in m_WaitList. With no dancer counted, the
		// show goes to FAILED instead of START.
		if (m_PrevCount == m_WaitList.Count && m_WaitTime >= 5.0f) {
			if (m_DancerCount > 0) {
				PlayBGM( true );
				m_PrevCount = 0;
				m_WaitTime = 0.0f;
				m_WaitCount = 0;
				m_State = STATE.START;
			} else {
				m_State = STATE.FAILED;
			}
		}
	}

	private void ExecStart()
	{
		// m_WaitCount was zeroed on entering START, so this waits for one AddWaitCount per waiting
		// character.
		if (m_WaitCount >= m_WaitList.Count) {
			m_WaitCount = 0;
			m_State = STATE.DANCE;
		}
	}

	private void ExecDance()
	{
		m_WaitTime += Time.deltaTime;

		// m_WaitTime was zeroed on entering START and only grows here, so this means 45 seconds of
		// DANCE plus a report from everyone.
		if (m_WaitTime >= 45.0f && m_WaitCount >= m_WaitList.Count) {
			StopBGM();
			m_WaitCount = 0;
			m_WaitTime = 0.0f;
			m_State = STATE.END;
		}
	}

	private void ExecEnd()
	{
		if (m_WaitCount >= m_WaitList.Count) {
			m_WaitCount = 0;
			// NUM blocks IsUsable and has no Update case, so the finished show stays idle until
			// Finish releases every seat and clears it.
			m_State = STATE.NUM;
		}
	}

	public void AddWaitChara(Character chara)
	{
		if (m_WaitList.Contains (chara) == false)
			m_WaitList.Add (chara);
	}

	public void AddWaitCount()
	{
		++m_WaitCount;
	}
}
