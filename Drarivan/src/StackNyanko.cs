/*
 * Stacks characters on top of one another. Each character that IsUsable accepts is appended to
 * m_CharaList, and GetStackPosition places the next one a nyankoHeight higher per character
 * already stacked. Admission stops while the stack lock is set, once CheckFinish reports the stack
 * done, or when every entry point is filled. Finish releases a character. The last release, a
 * move, a turn, or the part becoming unfixed calls Clear, which snaps every listed character back
 * to the part's coordinate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
*	ネコ.
*/
public class StackNyanko : DecopartsManager {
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
		NUM    = 1,
	}

	//! 進入ポイント
	public	Vector3[ ]			entryPoints;
	//! 移動パス
	public RouteParam[]			routeParam;
	public	Vector3				stackPosition;
	public	float				nyankoHeight;

	/// <summary>
	/// Bit i marks entryPoints[i] as in use; Finish clears these bits and IsActive reads them.
	/// </summary>
	private int					m_Used;						//!< 使用状態.
	private int					m_PrevUsed;					//!< 使用状態.

	//! 待ち時間
	private float				m_WaitTime;
	private float				m_WaitTimeMax;

	private bool				m_StackLock;
	private bool			m_Finish;
	private float				m_FinishTime;

	private Coroutine			m_PlayAnimeCoroutine;

	private List<Character> m_CharaList = new List<Character>();

	[System.Serializable]
	public class RouteParam
	{
		public	ActionType		type;
		public Vector3[]		path;
		public int				index;
	}

	void Clear( )
	{
		m_Used			= 0;
		m_PrevUsed		= 0;
		m_WaitTime		= 0;
		m_WaitTimeMax	= 0;
		m_StackLock		= false;
		m_Finish		= false;
		m_FinishTime	= 0;
		for(int i=0; i<m_CharaList.Count; i++)
		{
			// Each character still listed is put back at the part's coordinate before the list is
			// emptied.
			m_CharaList[i].SetPositionByCoord(objManager.m_Coord);
		}
		m_CharaList.Clear();

		// Stopping the stored coroutine keeps a pending delayed tap animation from playing after a
		// reset.
		if(m_PlayAnimeCoroutine != null)
		{
			StopCoroutine(m_PlayAnimeCoroutine);
			m_PlayAnimeCoroutine = null;
		}
	}

	public StackNyanko.RouteParam GetRouteParam( ActionType type )
	{
		for( int q=0; q<routeParam.Length; q++ ) {
			if( routeParam[ q ].type == type )
			{
				// The first route with a matching type wins; null if none has it.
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
		if(m_Used == 0)Clear();
	}

	protected override	DecopartsManager.Param   IsUsable( Character chara )
	{
		Vector3				world_chara_position					= chara.transform.localPosition - this.transform.localPosition;

		if(m_StackLock)return null;
		if(CheckFinish())return null;
		// At most one character per entry point; once the list reaches entryPoints.Length, no one
		// else is admitted.
		if(m_CharaList.Count >= entryPoints.Length)return null;

		for( int i = 0; i < entryPoints.Length; i++ ) {
			int			index			= i;
			Vector3		world_entry_point				= RevisionTurn( entryPoints[ index ] );

			int			use_flag						= 1 << index;

			if( (use_flag & m_Used) != 0 ) {
				continue;
			}

			Vector3		diff							= world_entry_point - world_chara_position;
			if( new Vector2( diff.x, diff.y ).sqrMagnitude > 2.0f * 2.0f ) {
				// The first free point outside the 2-unit XY radius ends the search, so later
				// points aren't tried for this character.
				break;
			}

			// Each admission restarts the 10 second window; CheckFinish ends the stack if the
			// window runs out while anyone is on it.
			m_WaitTime						= 10.0f;				//! 待ち時間を設定.
			m_Used							|= use_flag;

			RoutineParam		routine_param				= new RoutineParam( );
			routine_param.actionType		= ActionType.IN;
			routine_param.index				= index;
			routine_param.useFlag			= use_flag;

			routine_param.entryPoint		= TransformPoint( entryPoints[ index ] );

			routine_param.param				= GetRouteParam( routine_param.actionType );

			if(!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			// Until SetStackLock(false) is called, IsUsable returns null for every other
			// character.
			SetStackLock(true);
			return CreateParam( CharacterState.Decoparts_StackNyanko, routine_param );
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
			// While the part is not fixed in place, the stack is reset every frame.
			Clear();
			return;
		}

		{
			m_WaitTime								-= Time.deltaTime;
			if( m_WaitTime <= 0.0f ) {
				m_WaitTime							= 0.0f;
			}
		}

		if(m_Finish == false){
			if(m_CharaList.Count >= entryPoints.Length)
			{
				m_FinishTime	+= Time.deltaTime;

				// Time only accumulates while full: with three entry points, the stack is finished
				// five seconds after the third character arrives.
				if(m_FinishTime >= 5.0f)m_Finish = true;
			}
		}
	}

	//! スタック処理ロック
	public void SetStackLock(bool act)
	{
		m_StackLock	= act;
	}

	//! スタック位置取得
	public Vector3 GetStackPosition()
	{
		// Example: with nyankoHeight 0.5 and two characters stacked, the offset is 1.0 up and 0.1
		// toward negative Z.
		Vector3 pos = stackPosition + Vector3.up * nyankoHeight * (float)m_CharaList.Count;

		pos.z	+= -(m_CharaList.Count * 0.05f);
		
		return TransformPoint(pos);
	}

	//! スタックの所定の高さをこえたかどうか
	public bool CheckFinish()
	{
		if(m_WaitTime <= 0.0f && m_CharaList.Count > 0)return true;
		return m_Finish;
	}


	//! スタック人数取得
	public int GetCharaCount()
	{
		return m_CharaList.Count;
	}

	public void PlayAnime(float time)
	{
		m_PlayAnimeCoroutine = StartCoroutine(_PlayAnime(time));
	}

	private IEnumerator _PlayAnime(float time)
	{
		// Waits the given number of seconds, then plays the part's tap animation once.
		yield return new WaitForSeconds(time);
		PlayDecopartsTapAnime();
	}
}
