/*
 * Moves characters through entry points and two queues. IsUsable claims the first free point in
 * range, reads that point's action type from routeParam at the same index, and attaches the route
 * whose type and index both match. IN characters are also appended to the entry queue. SetLock
 * moves a character from the entry queue to the head of the exit queue, and SetLock2 drops it from
 * the exit queue. Finish releases the point, and the last release, a move, a turn, or the part
 * becoming unfixed resets everything through Clear.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ネコ
 */
public class StackNyanko2 : DecopartsManager {
	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public int			index;
		public int			useFlag;
		public RouteParam	param;
	}

	//! action.
	public enum ActionType
	{
		IN     = 0,
		GUEST = 1,
		NUM    = 2,
	}

	//! 状態
	public enum STATE{
		READY = 0,
		IN,
		OUT,
		NUM
	}

	//! 進入ポイント
	public	Vector3[ ]			entryPoints;
	//! 移動パス
	public RouteParam[]			routeParam;

	//! モフッコ
	public Animation			tailAnimation;
	public Vector3 jumpBasePosition;

	private STATE				m_State;
	/// <summary>
	/// Bit i marks entryPoints[i] as taken.
	/// </summary>
	private int					m_Used;					//!< 使用状態.
	private int					m_PrevUsed;					//!< 使用状態.

	//! 待ち時間
	private float				m_WaitTime;
	private float				m_WaitTimeMax;

	private bool 				m_LockFlag;
	private bool 				m_InputLockFlag;

	private List<Character> m_CharaList = new List<Character>();
	private List<Character> m_WaitList = new List<Character>();
	private List<Character> m_OutList = new List<Character>();


	[System.Serializable]
	public class RouteParam
	{
		public	ActionType		type;
		public Vector3[]		path;
		public int				index;
	}

	void Clear( )
	{
		m_State			= STATE.READY;
		m_Used			= 0;
		m_PrevUsed		= 0;
		m_WaitTime		= 0;
		m_WaitTimeMax	= 0;
		m_LockFlag = false;
		m_InputLockFlag = false;
		m_CharaList.Clear();
		m_WaitList.Clear();
		m_OutList.Clear();

		// The tail returns to its identity rotation, whatever frame the animation was stopped on.
		if(tailAnimation != null){
			tailAnimation.Stop();
			tailAnimation.transform.localRotation = Quaternion.identity;
		}
	}

	public void PlayTailAnimation()
	{
		if(tailAnimation != null)tailAnimation.Play();
	}

	public StackNyanko2.RouteParam GetRouteParam( ActionType type, int index )
	{
		for( int q=0; q<routeParam.Length; q++ ) {
			if( routeParam[ q ].type == type 
			    && routeParam[ q ].index == index
			    ) {
				return routeParam[ q ];
			}
		}
		return null;
	}

	public bool IsActive(int index){
		return ((m_Used & (1 << index)) != 0) ? true : false;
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

		if(m_CharaList.Contains(chara))m_CharaList.Remove(chara);
		// When the last point is released, everything resets, including both queues and the lock
		// flags.
		if(m_Used == 0)Clear();
	}

	protected override	DecopartsManager.Param   IsUsable( Character chara )
	{
		Vector3				world_chara_position					= chara.transform.localPosition - this.transform.localPosition;

		// While the input lock is set, no character is admitted at any entry point.
		if(m_InputLockFlag)return null;

		for( int i = 0; i < entryPoints.Length; i++ ) {
			int			index			= i;
			Vector3		world_entry_point				= RevisionTurn( entryPoints[ index ] );

			int			use_flag						= 1 << index;

			if( (use_flag & m_Used) != 0 ) {
				continue;
			}

			Vector3		diff							= world_entry_point - world_chara_position;
			if( new Vector2( diff.x, diff.y ).sqrMagnitude > 2.0f * 2.0f ) {
				// The first free point outside the 2-unit XY radius ends the search rather than
				// moving on to the next point.
				break;
			}

			m_WaitTime						= 10.0f;				//! 待ち時間を設定.
			m_Used							|= use_flag;

			RoutineParam		routine_param				= new RoutineParam( );
			// routeParam is indexed by entry point here, so it needs at least as many elements as
			// entryPoints.
			routine_param.actionType		= routeParam[index].type;
			routine_param.index				= index;
			routine_param.useFlag			= use_flag;

			routine_param.entryPoint		= TransformPoint( entryPoints[ index ] );

			routine_param.param				= GetRouteParam( routine_param.actionType, index );

			if(!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			// Only IN characters join the entry queue; GUEST characters are tracked only in
			// m_CharaList.
			if(routine_param.actionType == ActionType.IN) {
				if(!m_WaitList.Contains(chara)) {
					m_WaitList.Add(chara);
				}
			}

			return CreateParam( CharacterState.Decoparts_StackNyanko2, routine_param );
		}
		return null;
	}

	public override void TapAction() {
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();
		if( objManager.IsFixed() == false ) {
			Clear();
			return;
		}

		{
			m_WaitTime						-= Time.deltaTime;
			if( m_WaitTime <= 0.0f ) {
				m_WaitTime					= 0.0f;
			}
		}

	}

	//! 入場キューで先頭にいるか？
	public bool CheckFirstWait(Character chara)
	{
		// True only for the head of the entry queue, so waiting characters go in the order they
		// were admitted.
		if(m_WaitList.Contains(chara) && m_WaitList.Count > 0 && m_WaitList[0].Equals(chara))return true;
		return false;
	}

	//! 退場キューで先頭にいるか？
	public bool CheckFirstOut(Character chara)
	{
		if(m_OutList.Contains(chara) && m_OutList.Count > 0 && m_OutList[0].Equals(chara))return true;
		return false;
	}

	//! 無効化[各キャラクター単位で処理を開始する時の排他]
	public void SetInputLock(bool flag)
	{
		m_InputLockFlag = flag;
	}

	//! ロック[キャラクターサポートNPCの包括的排他]
	public bool CheckLock()
	{
		return m_LockFlag;
	}

	//! ロック[キャラクターサポートNPCの包括的排他]
	public void SetLock(bool flag, Character chara)
	{
		m_LockFlag	= flag;
		if(chara != null){
			if(m_WaitList.Contains(chara)) {
				m_WaitList.Remove(chara);
			}
			if(!m_OutList.Contains(chara)) {
				// Inserting at 0 puts the most recently locked character at the head of the exit
				// queue, so CheckFirstOut picks the newest one.
				m_OutList.Insert(0, chara);
			}
		}
	}

	//! ロック解除
	public void SetLock2(bool flag, Character chara)
	{
		// Sets the same flag as SetLock, but only removes the character from the exit queue and
		// never touches the entry queue.
		m_LockFlag	= flag;

		if(chara != null){
			if(m_OutList.Contains(chara) ) {
				m_OutList.Remove(chara);
			}
		}
	}

	//! 入場待ち人数取得
	public int GetWaitListCount()
	{
		return m_WaitList.Count;
	}
}
