/*----------------------------------------------------------*/
/*! @file Summer17WoodHouse.cs
 * @brief 2017夏Decoparts「丸太小屋」の処理
 * @date 2017/06/17(土) 13:06:32
 */
/*----------------------------------------------------------*/
using UnityEngine;
using System;
using System.Collections.Generic;

/*----------------------------------------------------------*/
/*!
 * @brief 2017夏Decoparts「丸太小屋」の処理
 */
/*----------------------------------------------------------*/
public class Summer17WoodHouse
	: DecopartsManager
{
	//!< ルートパラメータ
	[System.Serializable]
	public class RouteParam
	{
		/// <summary>
		/// GetRouteParam matches on this field, while IsUsable ignores it for lookup and pairs
		/// routeParam[n] with entryPoints[n] by position, so routeParam needs at least as many
		/// elements as entryPoints.
		/// </summary>
		public Summer17WoodHouse.ActionType	type;
		public Vector3[]					path;
		public int							index;
	}

	//!< アクションの種類
	public enum ActionType
	{
		IN,

		NUM,	//!< 数
	}

	//!< アクションパラメータ
	public class RoutineParam
	{
		public Vector3					entryPoint;
		public Vector3					actionPoint;
		public ActionType				actionType;
		public int						index;
		public int						useFlag;
		public RouteParam				param;
	}


	// public変数
	public Vector3[]				entryPoints;
	public RouteParam[]				routeParam;
	public GameObject				openDoor;
	public GameObject				closeDoor;
	public Vector3[]				stairPosition;
	public Vector3[]				stair2Position;
	// private変数
	private List<Character>			m_CharaList = new List<Character>();
	/// <summary>
	/// Indices kept in order of first addition with no duplicates; GetStackIndex reports a position
	/// in this order, and removing one entry moves every later entry down by one.
	/// </summary>
	private List<int>				m_StackList = new List<int>();
	/// <summary>
	/// One bit per entry point, bit n set while entryPoints[n] is reserved; the shift is on a
	/// 32-bit int, so only indices 0 to 31 get distinct bits.
	/// </summary>
	private int						m_Used;
	private int						m_PrevUsed;
	private float					m_WaitTime;
	private float					m_WaitTimeMax;
	/// <summary>
	/// Counts OpenDoor(true) calls not yet matched by OpenDoor(false); it is clamped so it never
	/// goes below zero.
	/// </summary>
	private int						m_DoorRefCount;
	private bool[]					m_StairLock;
	private bool[]					m_Stair2Lock;


	//! クリア
	private void Clear()
	{
		// Runs from Awake, after a position or turn change, and on every frame the object is not
		// fixed; it drops all reservations without Finish, closes the door and clears every stair
		// lock and stack entry.
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
		m_DoorRefCount = 0;
		if( openDoor != null )
		{
			openDoor.SetActive( false );
		}
		if( closeDoor != null )
		{
			closeDoor.SetActive( true );
		}

		// A freshly allocated array, so every first-stair index starts unlocked.
		m_StairLock = new bool[ stairPosition.Length ];
		// Sized from stair2Position, so SetStair2Lock and CheckStair2Lock cover every second-stair
		// index.
		m_Stair2Lock = new bool[ stair2Position.Length ];
		m_StackList.Clear();
	}

	/*!
	 * @brief ルートパラメータを取得
	 * @return	ルートパラメータ
	 */
	public RouteParam GetRouteParam( ActionType type )
	{
		// Linear scan that returns the first element with a matching type, or null when none
		// matches, so callers must check for null.
		for( int i=0; i<routeParam.Length; ++i )
		{
			if( routeParam[ i ].type == type )
			{
				return routeParam[ i ];
			}
		}

		return null;
	}

	//! 使用中かどうか調べる
	public bool IsActive( int index )
	{
		// Example: with m_Used = 5 (binary 101), IsActive(0) and IsActive(2) are true and
		// IsActive(1) is false.
		if( ( m_Used & ( 1 << index ) ) != 0 )
		{
			return true;
		}

		return false;
	}


	// 開始位置を取得
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}


	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();

		Clear();
	}

	// 位置が変更された
	protected override void OnChangePosition()
	{
		Clear();
	}

	// 向きが変更された
	protected override void OnChangeTurn()
	{
		Clear();
	}

	//! 使用を終了する
	public void Finish( int useFlag, Character chara, int index )
	{
		// Only the bits in useFlag are cleared, so passing the flag from a RoutineParam frees just
		// that point; index is not read here.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}
	}

	// 使用可能かどうか調べる
	protected override Param IsUsable( Character chara )
	{
		// Character offset from this object in local space; only its x and y take part in the
		// distance test below.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for( int i=0; i<entryPoints.Length; ++i )
		{
			int n = i;
			Vector3 entry = RevisionTurn( entryPoints[ n ] );

			int useFlag = 1 << n;

			// 予約済みは除外
			if( ( useFlag & m_Used ) != 0 )
			{
				continue;
			}

			// 距離が一定以上離れていたら使わない
			float dist = ( new Vector2( entry.x - charaPos.x, ( entry - charaPos ).y ) ).sqrMagnitude;
			// Squared distance over x and y only, so 4.0 means a radius of 2 units. Points are
			// tried in array order and one out of range is skipped.
			if( dist > 4.0f )
			{
				continue;
			}

			// The bit is set before returning, so another character asking later gets the next
			// point until Finish clears this one.
			m_Used |= useFlag;

			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = routeParam[ n ].type;
			routineParam.index = n;
			routineParam.useFlag = useFlag;
			// The stored entry point goes through TransformPoint, while the distance test above
			// used the RevisionTurn form relative to local positions.
			routineParam.entryPoint = TransformPoint( entryPoints[ n ] );
			routineParam.param = routeParam[ n ];

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_Summer17WoodHouse, routineParam );
		}

		// Reached when every point is reserved or out of range.
		return null;
	}

	// タップ時の処理
	public override void TapAction()
	{
		base.TapAction();
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();

		// 配置中以外はリセット
		if( !objManager.IsFixed() )
		{
			Clear();
			return;
		}
	}


	public Vector3[] GetStairPath( int index )
	{
		Vector3[] pos = TransformPoint( stairPosition );
		for( int i = 0; i < pos.Length; ++i )
		{
			// Each caller index pushes the path back in z; e.g. index 2 subtracts 0.1 from every
			// point, so paths for different indices sit at different depths.
			pos[ i ].z -= index * 0.05f;
		}
		return pos;
	}

	public Vector3[] GetStair2Path( int index )
	{
		Vector3[] pos = TransformPoint( stair2Position );
		for( int i = 0; i < pos.Length; ++i )
		{
			pos[ i ].z -= index * 0.05f;
		}
		return pos;
	}

	public void OpenDoor( bool open )
	{
		if( open )
		{
			m_DoorRefCount ++;
		}
		else
		{
			// A close without a matching open leaves the count at zero rather than negative.
			m_DoorRefCount --;
			if( m_DoorRefCount <= 0 )
			{
				m_DoorRefCount = 0;
			}
		}

		if( open )
		{
			if( openDoor != null )
			{
				openDoor.SetActive( true );
			}
			if( closeDoor != null )
			{
				closeDoor.SetActive( false );
			}
		}
		else if( m_DoorRefCount <= 0 )
		{
			if( openDoor != null )
			{
				openDoor.SetActive( false );
			}
			if( closeDoor != null )
			{
				closeDoor.SetActive( true );
			}
		}
	}

	public bool CheckStairLock( int index )
	{
		// index must lie within stairPosition.Length, because the array is sized from it in Clear.
		return m_StairLock[ index ];
	}

	public void SetStairLock( int index, bool val )
	{
		m_StairLock[ index ] = val;
	}

	public bool CheckStair2Lock( int index )
	{
		return m_Stair2Lock[ index ];
	}

	public void SetStair2Lock( int index, bool val )
	{
		m_Stair2Lock[ index ] = val;
	}

	public void AddStackList( int index )
	{
		// A repeated index is ignored, keeping its original position.
		if( !m_StackList.Contains( index ) )
		{
			m_StackList.Add( index );
		}
	}

	public int GetStackIndex( int index )
	{
		// Returns the zero-based position in order of addition, or -1 when the index was never
		// added or was removed.
		return m_StackList.IndexOf( index );
	}

	public void RemoveStackList( int index )
	{
		if( m_StackList.Contains( index ) )
		{
			m_StackList.Remove( index );
		}
	}
}
