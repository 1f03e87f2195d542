/*----------------------------------------------------------*/
/*! @file Summer17bbq.cs
 * @brief 2017夏Decoparts「バーベキューセット」の処理
 * @date 2017/06/21(水) 21:15:53
 */
/*----------------------------------------------------------*/
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/*----------------------------------------------------------*/
/*!
 * @brief 2017夏Decoparts「バーベキューセット」の処理
 */
/*----------------------------------------------------------*/
public class Summer17bbq
	: DecopartsManager
{
	//! 串を描画する際のデプス
	private const float			depth1	= -0.049f;
	private const float			depth2	= -0.0493f;

	//!< ルートパラメータ
	[System.Serializable]
	public class RouteParam
	{
		/// <summary>
		/// Matched by GetRouteParam; IsUsable instead takes routeParam[n] for entryPoints[n] by
		/// position.
		/// </summary>
		public Summer17bbq.ActionType	type;
		public Vector3[]				path;
		public int						index;
	}

	//!< アクションの種類
	public enum ActionType
	{
		CHAIR_FRONT,
		CHAIR_BACK,
		BBQ_FRONT,
		BBQ_BACK,

		NUM,	//!< 数
	}

	/*!
	 * @brief アクションパラメータ
	 */
	public class RoutineParam
	{
		public Vector3					entryPoint;
		public Vector3					actionPoint;
		public ActionType				actionType;
		public int						index;
		public int						useFlag;
		public RouteParam				param;
	}

	/*!
	 * @brief ランダムパラメータ
	 */
	[System.Serializable]
	public class RandomParam
	{
		public Animation					anim;

		public float						time;

		public void Clear()
		{
			// Picks a fresh wait between 1 and 2 seconds.
			time = UnityEngine.Random.Range(1f, 2f);
		}

		public void Update()
		{
			// Counts down and clamps at zero; on reaching zero it plays anim if assigned and
			// restarts the wait, e.g. time 0.01 with deltaTime 0.02 becomes 0, plays, then gets a
			// new 1 to 2 second wait.
			time = Mathf.Max( time - Time.deltaTime, 0f );
			if( time <= 0f )
			{
				if( anim != null )
				{
					anim.Play();
				}
				Clear();
			}
		}
	}

	// public変数
	public Vector3[]				entryPoints;
	public RouteParam[]				routeParam;

	public exSprite					spitFront;
	public exSprite					spitBack;

	/// <summary>
	/// Timers tick only in Update while some seat is reserved, so the animations play only while
	/// the set is in use.
	/// </summary>
	public RandomParam[]			randomParam;

	public GameObject				spitHand1;
	public GameObject				spitHand2;

	public GameObject				spitFrontObj;
	public GameObject				spitBackObj;

	// private変数
	private List<Character>			m_CharaList	= new List<Character>();
	/// <summary>
	/// Local position of spitHand1 recorded in Awake; Clear moves the hand spit back here, and it
	/// stays zero when spitHand1 is null.
	/// </summary>
	private Vector3					m_SpitHand1Pos = Vector3.zero;
	private Vector3					m_SpitHand2Pos = Vector3.zero;

	private int						m_Used;
	private int						m_PrevUsed;
	private float					m_WaitTime;
	private float					m_WaitTimeMax;
	/// <summary>
	/// Character whose current animation frame drives spitHand1 each frame through UpdateSpit1;
	/// while null, spitHand1 is not moved.
	/// </summary>
	private Character				m_CharaSpit1;
	private Character				m_CharaSpit2;
	/// <summary>
	/// Kept so a restart or Clear can stop a running fade before another one starts on the same
	/// object.
	/// </summary>
	private Coroutine				m_SpitFrontCoroutine;
	private Coroutine				m_SpitBackCoroutine;

	//! クリア
	private void Clear()
	{
		// Resets to the idle look: both grill spits visible and opaque at zero offset, both hand
		// spits hidden at their recorded positions, timers restarted and fades stopped.
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();

		if( spitHand1 != null )
		{
			spitHand1.transform.localPosition = m_SpitHand1Pos;
			spitHand1.transform.localRotation = Quaternion.identity;
		}
		if( spitHand2 != null )
		{
			spitHand2.transform.localPosition = m_SpitHand2Pos;
			spitHand2.transform.localRotation = Quaternion.identity;
		}

		m_CharaSpit1 = null;
		m_CharaSpit2 = null;

		SetActiveSpitFront( true, 1f );
		SetActiveSpitBack( true, 1f );

		SetSpitFrontPos( Vector3.zero );
		SetSpitBackPos( Vector3.zero );

		SetActiveSpit1( false );
		SetActiveSpit2( false );

		// randomParam must not be null, since Clear and Update index it directly.
		for( int i=0; i<randomParam.Length; ++i )
		{
			randomParam[ i ].Clear();
		}

		if( m_SpitFrontCoroutine != null )
		{
			StopCoroutine( m_SpitFrontCoroutine );
			m_SpitFrontCoroutine = null;
		}
		if( m_SpitBackCoroutine != null )
		{
			StopCoroutine( m_SpitBackCoroutine );
			m_SpitBackCoroutine = null;
		}
	}

	/*!
	 * @brief ルートパラメータを取得
	 * @return	ルートパラメータ
	 */
	public RouteParam GetRouteParam( ActionType type )
	{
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

		// 位置を記録
		if( spitHand1 != null )
		{
			// Recorded before Clear runs, so Clear returns the hands to their authored positions
			// instead of to zero.
			m_SpitHand1Pos = spitHand1.transform.localPosition;
		}
		if( spitHand2 != null )
		{
			m_SpitHand2Pos = spitHand2.transform.localPosition;
		}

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
		// Only the bits in useFlag are cleared; index is not read here.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}
	}

	// 使用可能かどうか調べる
	protected override Param IsUsable( Character chara )
	{
		// 席だけランダム
		int [] seat = new int[ entryPoints.Length ];

		// 入れ替え元
		for( int i=0; i<entryPoints.Length; ++i )
		{
			// seat starts as 0 to N-1 and is permuted below, so the search tries entry points in
			// random order.
			seat[ i ] = i;
		}
		// 入れ替え
		for( int i=0; i<entryPoints.Length; ++i )
		{
			// Each slot swaps with any slot, which is not a uniform shuffle, but every seat can
			// still come first.
			int r = UnityEngine.Random.Range( 0, entryPoints.Length );
			int backup = seat[ i ];
			seat[ i ] = seat[ r ];
			seat[ r ] = backup;
		}

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for( int i=0; i<entryPoints.Length; ++i )
		{
			// n is the permuted index, so the first free point in range in this random order is
			// taken.
			int n = seat[ i ];
			Vector3 entry = RevisionTurn( entryPoints[ n ] );

			int useFlag = 1 << n;

			// 予約済みは除外
			if( ( useFlag & m_Used ) != 0 )
			{
				continue;
			}

			// 距離が一定以上離れていたら使わない
			float dist = ( new Vector2( entry.x - charaPos.x, ( entry - charaPos ).y ) ).sqrMagnitude;
			// Squared x and y distance; e.g. an offset of (1.5, 1.5) gives 4.5 and the point is
			// skipped.
			if( dist > 4.0f )
			{
				continue;
			}

			// Reserved before returning so later requests skip this seat until Finish clears the
			// bit.
			m_Used |= useFlag;

			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = routeParam[ n ].type;
			routineParam.index = n;
			routineParam.useFlag = useFlag;
			routineParam.entryPoint = TransformPoint( entryPoints[ n ] );
			routineParam.param = routeParam[ n ];

			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_Summer17bbq, routineParam );
		}

		// Reached when every seat is reserved or out of range.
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

		// With no seat reserved the timers stay at the values Clear set.
		if( m_Used != 0 )
		{
			for( int i=0; i<randomParam.Length; ++i )
			{
				randomParam[ i ].Update();
			}
		}

		// Held spits are moved every fixed frame, after the timers.
		UpdateSpit();
	}

	public void SetSpitFrontPos( Vector3 pos )
	{
		if( spitFrontObj != null )
		{
			spitFrontObj.transform.localPosition = pos;
		}
	}

	public void SetSpitBackPos( Vector3 pos )
	{
		if( spitBackObj != null )
		{
			spitBackObj.transform.localPosition = pos;
		}
	}

	public void SetActiveSpitFront( bool act, float val = 1f )
	{
		if( spitFront != null )
		{
			// activeInHierarchy is also false when a parent is inactive, and in that case
			// SetActive is still called; the tint is always set to white with alpha val.
			if( spitFront.gameObject.activeInHierarchy != act )
			{
				spitFront.gameObject.SetActive( act );
			}
			spitFront.color = new Color( 1f, 1f, 1f, val );
		}
	}

	public void SetActiveSpitBack( bool act, float val = 1f )
	{
		if( spitBack != null )
		{
			if( spitBack.gameObject.activeInHierarchy != act )
			{
				spitBack.gameObject.SetActive( act );
			}
			spitBack.color = new Color( 1f, 1f, 1f, val );
		}
	}

	public void SetActiveSpit1( bool act )
	{
		if( spitHand1 != null )
		{
			spitHand1.SetActive( act );
		}
	}

	public void SetActiveSpit2( bool act )
	{
		if( spitHand2 != null )
		{
			spitHand2.SetActive( act );
		}
	}

	/*!
	 * 手に持った時の位置を指定する
	 */
	public void SetSpit1Position( Vector3 pos, Quaternion qua )
	{
		if( spitHand1 != null )
		{
			spitHand1.transform.localPosition = pos;
			spitHand1.transform.localRotation = qua;
		}
	}
	public void SetSpit2Position( Vector3 pos, Quaternion qua )
	{
		if( spitHand2 != null )
		{
			spitHand2.transform.localPosition = pos;
			spitHand2.transform.localRotation = qua;
		}
	}

	public void SetCharaSpit1( Character chara )
	{
		m_CharaSpit1 = chara;
	}

	public void SetCharaSpit2( Character chara )
	{
		m_CharaSpit2 = chara;
	}

	public void UpdateSpit()
	{
		// Each call does nothing while its character is null.
		UpdateSpit1( m_CharaSpit1 );
		UpdateSpit2( m_CharaSpit2 );
	}

	public void UpdateSpit1( Character chara )
	{
		if( chara != null && chara.animeManager != null && chara.animeManager.exSpriteAnime != null )
		{
			Vector3		localPos		= Vector3.zero;
			Quaternion	localRotation	= Quaternion.identity;

			// 位置調整
			if( chara.animeManager.CurrentAnime == CharaAnime.BBQGrill_NoSpitWait )
			{
				// 初期化
				// 手の上
				localPos = new Vector3( -0.28f, 0.61f, depth1 );
				localRotation = Quaternion.Euler( 0.0f, 0.0f, 126.0f );

				// Spit 1 mirrors x and negates the z angle, e.g. (-0.28, 0.61) at 126 degrees
				// becomes (0.28, 0.61) at -126 degrees; UpdateSpit2 uses the pose unmirrored.
				localPos = new Vector3( -localPos.x, localPos.y, localPos.z );
				Vector3 euler = localRotation.eulerAngles;
				// ばーじょん (y, z) -> (-z)
				localRotation = Quaternion.Euler( euler.x, localRotation.eulerAngles.y, -localRotation.eulerAngles.z );

				// The character's world-space offset from this object plus the turn-adjusted hand
				// offset becomes spitHand1's local position.
				Vector3 charaPos = chara.transform.position - transform.position;

				// 左右で回転が必要
				if( IsTurned() )
				{
					// eulerAngles reads -126 back as 234, so turning gives -234 degrees, the same
					// angle as 126.
					localRotation = Quaternion.Euler( 0.0f, 0.0f, -localRotation.eulerAngles.z );
				}

				SetSpit1Position( charaPos + RevisionTurn( localPos ), localRotation );
			}

			if( chara.animeManager.CurrentAnime == CharaAnime.BBQGrill_NoSpit )
			{
				// Frames 0 to 5 each pick a pose; any other frame leaves localPos at zero and no
				// rotation, placing the spit at the character's offset.
				int frame = chara.animeManager.exSpriteAnime.GetCurFrameIndex();
				if( frame == 0 )
				{
					localPos = new Vector3( -0.28f, 0.61f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 126.0f );
				}
				if( frame == 1 )
				{
					localPos = new Vector3( -0.28f, 0.67f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 103.0f );
				}
				if( frame == 2 )
				{
					localPos = new Vector3( -0.28f, 0.73f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 72.0f );
				}
				if( frame == 3 )
				{
					localPos = new Vector3( -0.28f, 0.79f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 50.0f );
				}
				if( frame == 4 )
				{
					localPos = new Vector3( -0.28f, 0.69f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 80.0f );
				}
				if( frame == 5 )
				{
					localPos = new Vector3( -0.28f, 0.65f, depth1 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 110.0f );
				}

				localPos = new Vector3( -localPos.x, localPos.y, localPos.z );
				Vector3 euler = localRotation.eulerAngles;
				// ばーじょん (y, z) -> (-z)
				localRotation = Quaternion.Euler( euler.x, localRotation.eulerAngles.y, -localRotation.eulerAngles.z );

				Vector3 charaPos = chara.transform.position - transform.position;

				// 左右で回転が必要
				if( IsTurned() )
				{
					localRotation = Quaternion.Euler( 0.0f, 0.0f, -localRotation.eulerAngles.z );
				}

				SetSpit1Position( charaPos + RevisionTurn( localPos ), localRotation );
			}
		}
	}

	public void UpdateSpit2( Character chara )
	{
		if( chara != null && chara.animeManager != null && chara.animeManager.exSpriteAnime != null )
		{
			Vector3		localPos		= Vector3.zero;
			Quaternion	localRotation	= Quaternion.identity;

			// 位置調整
			if( chara.animeManager.CurrentAnime == CharaAnime.BBQGrill_NoSpitWait )
			{
				// 初期化
				// 手の上
				localPos = new Vector3( -0.28f, 0.61f, depth2 );
				localRotation = Quaternion.Euler( 0.0f, 0.0f, 126.0f );

				// Unlike UpdateSpit1, the pose is not mirrored, so 126 degrees is used as written
				// at depth2.
				Vector3 charaPos = chara.transform.position - transform.position;

				// 左右で回転が必要
				if( IsTurned() )
				{
					localRotation = Quaternion.Euler( 0.0f, 0.0f, -localRotation.eulerAngles.z );
				}

				SetSpit2Position( charaPos + RevisionTurn( localPos ), localRotation );
			}

			if( chara.animeManager.CurrentAnime == CharaAnime.BBQGrill_NoSpit )
			{
				// Same per-frame pose table as UpdateSpit1, with depth2 as z and no mirroring.
				int frame = chara.animeManager.exSpriteAnime.GetCurFrameIndex();
				if( frame == 0 )
				{
					localPos = new Vector3( -0.28f, 0.61f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 126.0f );
				}
				if( frame == 1 )
				{
					localPos = new Vector3( -0.28f, 0.67f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 103.0f );
				}
				if( frame == 2 )
				{
					localPos = new Vector3( -0.28f, 0.73f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 72.0f );
				}
				if( frame == 3 )
				{
					localPos = new Vector3( -0.28f, 0.79f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 50.0f );
				}
				if( frame == 4 )
				{
					localPos = new Vector3( -0.28f, 0.69f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 80.0f );
				}
				if( frame == 5 )
				{
					localPos = new Vector3( -0.28f, 0.65f, depth2 );
					localRotation = Quaternion.Euler( 0.0f, 0.0f, 110.0f );
				}

				Vector3 charaPos = chara.transform.position - transform.position;

				// 左右で回転が必要
				if( IsTurned() )
				{
					localRotation = Quaternion.Euler( 0.0f, 0.0f, -localRotation.eulerAngles.z );
				}

				SetSpit2Position( charaPos + RevisionTurn( localPos ), localRotation );
			}
		}
	}

	public void SpitFrontRoutine()
	{
		// Stopping any running fade first means only one front fade drives spitFrontObj at a time.
		if( m_SpitFrontCoroutine != null )
		{
			StopCoroutine( m_SpitFrontCoroutine );
			m_SpitFrontCoroutine = null;
		}
		m_SpitFrontCoroutine = StartCoroutine( spitFrontRoutine() );
	}

	public void SpitBackRoutine()
	{
		if( m_SpitBackCoroutine != null )
		{
			StopCoroutine( m_SpitBackCoroutine );
			m_SpitBackCoroutine = null;
		}
		m_SpitBackCoroutine = StartCoroutine( spitBackRoutine() );
	}

	/**
	 * 串プレハブ制御: 手前
	 */
	private IEnumerator spitFrontRoutine()
	{
		// Over 0.5 seconds spitFrontObj slides from Vector3.up times ENTRY_DISTANCE_LIMIT_SQR to
		// zero while alpha rises from 0 to 1; at 0.25 seconds it is halfway with alpha 0.5.
		float max = 0.5f;
		float time = 0f;

		Vector3 pos = Vector3.up * ENTRY_DISTANCE_LIMIT_SQR;

		// The hand copy is hidden as soon as the grill copy starts to fade in.
		SetActiveSpit1( false );

		while( time < max )
		{
			// Clamping to max makes the last step land exactly at zero offset and alpha 1, which
			// also ends the loop.
			time = Mathf.Min( time + Time.deltaTime, max );

			SetSpitFrontPos( Vector3.Lerp( pos, Vector3.zero, time / max ) );
			SetActiveSpitFront( true, time / max );

			yield return null;
		}

		yield return null;
	}

	/**
	 * 串プレハブ制御: 奥
	 */
	private IEnumerator spitBackRoutine()
	{
		float max = 0.5f;
		float time = 0f;

		// Same fade as the front routine, applied to spitBackObj and spitBack, and it hides
		// spitHand2.
		Vector3 pos = Vector3.up * ENTRY_DISTANCE_LIMIT_SQR;

		SetActiveSpit2( false );

		while( time < max )
		{
			time = Mathf.Min( time + Time.deltaTime, max );

			SetSpitBackPos( Vector3.Lerp( pos, Vector3.zero, time / max ) );
			SetActiveSpitBack( true, time / max );

			yield return null;
		}

		yield return null;
	}
}
