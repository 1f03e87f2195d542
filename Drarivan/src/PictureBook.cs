/*
 * Runs a shared picture-book show for the characters gathered at its entry points. IsUsable claims
 * a free entry as one bit in m_Used, records the character and takes a lock. Update then drives a
 * state machine: WAIT and IN each wait for four seconds of unchanged users before signalling the
 * characters, OUT waits for the locks to drain, and CHANGE1 and CHANGE2 turn to the next season
 * page with a crossfade. When the pages wrap back to the cover the show ends, and once every user
 * has called Finish, Clear resets everything to READY.
 */
using System.Collections.Generic;
using UnityEngine;

public class PictureBook : DecopartsManager
{
	//アクションタイプ
    public enum ActionType
	{
		WAIT = 0,					//対象者停泊

		IN,							//絵本登場
		OUT,						//絵本退場

		COVER_TREE_SPRING,			//ぐるぐる：表紙
		COVER_TREE_SUMMER,
		COVER_TREE_WINTER,

		COVER_GROUND_1,				//てくてく：表紙
		COVER_GROUND_2,				
		COVER_GROUND_3,				
		COVER_GROUND_4,				
		COVER_GROUND_5,				

		SPRING_TREE_1,				//てくてく：春
		SPRING_TREE_2,
		SPRING_TREE_3,

		SPRING_BENCH,				//ころころ：春
		SPRING_SHEET_1,
		SPRING_SHEET_2,

		SPRING_1,					//あくしょん：春
		SPRING_2,

		SUMMER_TREE_1,				//てくてく：夏
		SUMMER_TREE_2,
		SUMMER_TREE_3,

		SUMMER_BENCH,				//ころころ：夏

		SUMMER_POOL_1,				//くるくる：夏
		SUMMER_POOL_2,

		SUMMER_1,					//あくしょん：夏
		SUMMER_2,

		AUTUMN_TREE_1,				//てくてく：秋
		AUTUMN_TREE_2,
		AUTUMN_TREE_3,

		AUTUMN_BENCH,				//ころころ：秋

		AUTUMN_POOL_1,				//くるくる：秋
		AUTUMN_POOL_2,

		AUTUMN_1,					//あくしょん：秋
		AUTUMN_2,

		WINTER_TREE_1,				//てくてく：冬
		WINTER_TREE_2,
		WINTER_TREE_3,

		WINTER_BENCH,				//ころころ：冬

		WINTER_IGLOO_1,				//くるくる：冬
		WINTER_IGLOO_2,

		WINTER_1,					//あくしょん：冬
		WINTER_2,

		END,						//おわる


		NUM,
	}

	//状態
	public enum STATE
	{
		READY = 0,
		WAIT,
		IN,
		OUT,
		CHANGE1,
		CHANGE2,
		END,

		NUM
	}

	//季節レベル
	public enum SEASON
	{
		COVER = 0,
		SPRING,
		SUMMER,
		AUTUMN,
		WINTER,
		NUM
	}

	//アクション定義
	public class RoutineParam
	{
		public	SEASON		season;			//アクションの対象になる季節レベル
		public	Vector3		entryPoint;		//入口座標
		public	Vector3		actionPoint;	//行動する座標
		public	ActionType	actionType;		//アクションタイプ
		public	int			index;			//対象有効無効設定のインデックス
		public	int			useFlag;		//使用フラグ
	}

	//移動経路
	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;			//経路タイプ
		public Vector3[]	path;			//座標配列
	}

	//移動経路定義
	public RouteParam[] routeParam;

	//入口座標
	public Vector3[]	entryPoints;
	//行動座標
	public Vector3[]	actionPoints;

	public GameObject[] seasonObjs;				//季節の親オブジェクト
	public GameObject[] seasonParticleObjs;		//季節の親オブジェクト(パーティクル用)
	public exSpriteAnimation pageAnimation;		//ページめくり用アニメーション
	public GameObject smokeObj;					//煙表示オブジェクト親
	public ParticleEmitter smokeParticle;		//煙表示用パーティクルエミッター
	public GameObject	rippleEffect;

	public ParticleEmitter	leafParticleLeft;	//笹の葉用パーティクルエミッター
	public ParticleEmitter	leafParticleRight;	//笹の葉用パーティクルエミッター

	private STATE m_State;
	private SEASON m_Season;					//現在の季節
	private SEASON m_OldSeason;					//以前の季節
	/// <summary>
	/// Sprites under each seasonObjs entry, indexed by SEASON; they are filled in Awake and used
	/// for the page alpha fades.
	/// </summary>
	private List<exSprite>[] m_SeasonSpriteList	= new List<exSprite>[(int)SEASON.NUM];
	private List<exSpriteAnimation> m_SmokeList	= new List<exSpriteAnimation>();

	/// <summary>
	/// Bit mask of claimed entry points, with bit n for entry n; m_PrevUsed keeps last frame's mask
	/// so that a change can restart the wait timer.
	/// </summary>
	private int		m_Used;
	private int		m_PrevUsed;
	private float	m_WaitTime;
	private float	m_WaitTimeMax;

	private List<exSprite> m_NowSeasonList;
	private List<exSprite> m_OldSeasonList;

	//表情タイプ変更等で排他をかける際に使用
	private int		m_LockRefCount;
	
	//対象者リスト
	private List<Character> m_CharaList		= new List<Character>();

	//季節パーティクルリスト
	private List<ParticleEmitter>[]	m_SeasonParticleList	= new List<ParticleEmitter>[(int)SEASON.NUM];

	/// <summary>
	/// Returns the book to its starting state: cover page, no users and no lock. It runs from
	/// Awake, after position and turn changes, and from END once everyone has left. It needs the
	/// sprite and particle lists that Awake builds.
	/// </summary>
	private void Clear()
	{ 
		m_State			= STATE.READY;
		m_Season		= SEASON.COVER;
		m_OldSeason		= SEASON.NUM;
		
		m_Used			= 0;
		m_PrevUsed		= 0;
		m_WaitTime		= 0;
		m_WaitTimeMax	= 0;
	
		m_NowSeasonList	= null;
		m_OldSeasonList	= null;

		m_LockRefCount	= 0;
		
		m_SmokeList.Clear();
		m_CharaList.Clear();

		if( smokeParticle != null )
		{
			smokeParticle.ClearParticles();
		}

		if( pageAnimation != null )
		{
			pageAnimation.Stop();
			pageAnimation.gameObject.SetActive( false );
		}

		// Every page is switched off first, so only the cover is on afterwards; switching the
		// cover back on also re-applies the current turn to its particles.
		for( int i = 0; i < (int)SEASON.NUM; i++ )
		{
			SetPageActive( false, (SEASON)i );
		}

		if( leafParticleLeft != null )
		{
			leafParticleLeft.emit	= false;
		}

		if( leafParticleRight != null )
		{
			leafParticleRight.emit	= false;
		}

		for( int i = 0; i < m_SeasonParticleList.Length; i++ )
		{
			if( m_SeasonParticleList[i] == null )		continue;

			foreach( ParticleEmitter particle in m_SeasonParticleList[i] )
			{
				particle.emit	= false;
			}
		}
		
		//初回Readyの前に、季節毎にパーティクルエミット（のオンオフ）させるためにここで表紙だけをアクティブにしてパーティクルセットアップ
		SetPageActive( true, SEASON.COVER );

		//とりあえず表紙を出しておいて
		m_NowSeasonList	= m_SeasonSpriteList[(int)m_Season];
	}

	/// <summary>
	/// Sets each emitter of the season on or off after mirroring its animator by the current turn.
	/// Turned gives a negative rotation z, a negative random-force x and a positive force x;
	/// unturned gives the reverse. Abs fixes only the sign, so repeated calls keep the magnitudes.
	/// </summary>
	private void SeasonParticleActive( SEASON season, bool act )
	{
		if( m_SeasonParticleList[(int)season] == null )		return;

		foreach( ParticleEmitter particle in m_SeasonParticleList[(int)season] )
		{
			//方向設定
			ParticleAnimator par	= particle.GetComponent<ParticleAnimator>();
			if( par != null )
			{
				Vector3 work	= par.worldRotationAxis;
				if( IsTurned() )
				{
					work.z	= -Mathf.Abs( work.z );
				}
				else
				{
					work.z	=  Mathf.Abs( work.z );
				}

				par.worldRotationAxis = work;


				work	= par.rndForce;
				if( IsTurned() )
				{
					work.x	= -Mathf.Abs( work.x );
				}
				else
				{
					work.x	=  Mathf.Abs( work.x );
				}
				
				par.rndForce	= work;
				

				work	= par.force;
				if( IsTurned() )
				{
					work.x	=  Mathf.Abs( work.x );
				}
				else
				{
					work.x	= -Mathf.Abs( work.x );
				}
				
				par.force	= work;
			}

			particle.emit	= act;
		}
	}

	//ルートパラメータ取得
	public RouteParam GetRouteParam( ActionType type )
	{
		// Returns the first route whose type matches, or null when none does.
		for( int i = 0; i < routeParam.Length; i++ )
		{
			if( routeParam[i].type == type )
			{
				return	routeParam[i];
			}
		}

		return null;
	}

	//入口座標取得
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	protected override void Awake()
	{
		base.Awake();
		
		//季節毎にリストに入れておく 
		for( int i = 0; i < (int)SEASON.NUM; i++ )
		{
			m_SeasonSpriteList[i]	= new List<exSprite>();


			// Both seasonObjs and seasonParticleObjs need one entry per season, since each is
			// indexed up to SEASON.NUM; only the cover page starts active. A null particle parent
			// leaves that season with an empty list.
			exSprite[] list			= seasonObjs[i].GetComponentsInChildren<exSprite>();
			if(		list	!= null )
			{
				for( int j = 0; j < list.Length; j++ )
				{
					m_SeasonSpriteList[i].Add( list[j] );
				}
			}

			if( i == 0 )
			{
				seasonObjs[i].SetActive( true );
			}
			else
			{
				seasonObjs[i].SetActive( false );
			}
		}
		
		//季節別パーティクルリストの生成
		for( int i = 0; i < (int)SEASON.NUM; i++ )
		{
			m_SeasonParticleList[i]	= new List<ParticleEmitter>();
			
			if( seasonParticleObjs[i] == null )		continue;
			

			ParticleEmitter[] parList	= seasonParticleObjs[i].GetComponentsInChildren<ParticleEmitter>();
			if(		parList	!= null )
			{
				for( int j = 0; j < parList.Length; j++ )
				{
					m_SeasonParticleList[i].Add( parList[j] );
				}
			}
		}

		//全体レベルクリア
		Clear();
	}

	//ページ状態切替
	public void SetPageActive( bool act, SEASON season )
	{
		//季節別ページの表示
		seasonObjs[(int)season].SetActive( act );
		SeasonParticleActive( season, act );
	}

	//指定季節のスプライトを透過状態にする
	private void SetSeasonAlpha( List<exSprite> sprites, float alpha )
	{
		// Changes only the alpha of each sprite's colour and keeps its tint.
		if( sprites == null )				return;

		Color col	= Color.white;
		for( int i = 0; i < sprites.Count; i++ )
		{
			col			= sprites[i].color;
			col.a		= alpha;
			sprites[i].color	= col;
		}
	}

	//アニメーション付きでページを変更する
	public void ChangePage( SEASON season )
	{
		//ページ変更処理開始
		//前の季節は透過度いじる
		SetSeasonAlpha( m_NowSeasonList, 1.0f );

		// The current page is first made fully opaque again and then becomes the old page. The new
		// page is shown at alpha 0 so that CHANGE2 can fade the two across. m_Season is updated
		// last.
		m_OldSeason			= m_Season;
		m_OldSeasonList		= m_SeasonSpriteList[(int)m_Season];
		m_NowSeasonList		= m_SeasonSpriteList[(int)season];

		//次のページ表示
		SetPageActive( true, season );
		//新しい季節は透過度いじる
		SetSeasonAlpha( m_NowSeasonList, 0.0f );

		//大本の煙のパーティクル利用
		if( smokeParticle	!= null )
		{
			smokeParticle.Emit();
		}

		//ページ変更完了
		m_Season		= season;
	}

	//位置補正された場合
	protected override void OnChangePosition()
	{
		//自身の状態を初期化
		Clear();
	}

	//ターンが変わった場合
	protected override void OnChangeTurn()
	{
		//自身の状態を初期化
		Clear();
	}


	//終了通知
	public void Finish( int useFlag, Character chara, int index )
	{
		//使用フラグをオフ
		m_Used	&= ~useFlag;

		//排他終わり
		if( m_CharaList.Contains( chara ) )
		{
			// The bit of the finishing entry is cleared from m_Used (useFlag 4 for entry 2) and
			// the character is dropped. After that, ChangePrivateState no longer reaches it, and
			// END can reset once the mask is empty.
			m_CharaList.Remove( chara );
		}
	}

	//指定状態かどうか
	public bool IsState( STATE check )
	{
		if( m_State == check )		return	true;

		return	false;
	}

	//使用可能かどうか
	protected override Param IsUsable( Character chara )
	{
		//既に絵本が始まっている
		if( !IsState( STATE.WAIT ) )
		{
			// Characters can join only while the book is waiting; once it has appeared, new
			// arrivals are refused.
			return	null;
		}

		//リストを作って総当たりチェック
		int[] check = new int[entryPoints.Length];

		//用意
		for( int i = 0; i < check.Length; i++ )
		{
			check[i] = i;
		}

		//シャッフル
		for( int i = 0; i < check.Length; i++ )
		{
			// Each slot is swapped with a random one, so when a character is near several free
			// entries, which one it takes varies.
			int swapIndex	= Random.Range( 0, check.Length );
			int swapped	= check[i];

			check[i]	= check[swapIndex];
			check[swapIndex]	= swapped;
		}


		//d:自キャラとの距離
		Vector3 d	= chara.transform.localPosition - this.transform.localPosition;

		//座標総当たりチェック
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int entryNo		= check[i];
			Vector3 point	= RevisionTurn( entryPoints[entryNo] );

			// Each entry owns one bit, so entry 3 gives 8. The distance test below ignores z and
			// uses its own squared limit of 2.3 instead of the shared one.
			int useFlag		= 1 << entryNo;

			//既に対象者が利用中
			if( ( m_Used & useFlag ) != 0 )		continue;

			//入場できる座標じゃない場合
			if( new Vector2( point.x - d.x, point.y - d.y ).sqrMagnitude > 2.3f )		continue;

			//使用中
			m_Used	|= useFlag;

			//アクションパラメータの生成
			RoutineParam param	= new RoutineParam()
				{
					season			= SEASON.COVER,
					index			= entryNo,
					useFlag			= useFlag,
					entryPoint		= TransformPoint( entryPoints[entryNo] ),
					actionType		= ActionType.WAIT
				};
			
			//対象者リストに追加
			if( !m_CharaList.Contains( chara ) )
			{
				// A character is listed only once, even if it claims more than one entry.
				m_CharaList.Add( chara );
			}

			//排他開始
			AddLockRefCount();

			//パラメータをセットして処理開始を通知
			return CreateParam( CharacterState.Decoparts_PictureBook, param );
		}

		//誰もいなかった場合処理終わり
		return null;
	}

	//表情排他取得
	public void AddLockRefCount()
	{
		// A lock is taken for each admission in IsUsable and for each character signalled in
		// ChangePrivateState. WAIT, IN and OUT advance only once DecLockRefCount has brought the
		// count back to zero.
		m_LockRefCount++;
	}

	//表情排他解除
	public void DecLockRefCount()
	{
		// The count never drops below zero, so extra releases leave it at zero.
		if( 0 < m_LockRefCount )
		{
			m_LockRefCount--;
		}
	}

	//タップアクション
	public override void TapAction()
	{
		//とりあえずデフォルト挙動
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		// One handler runs per state each frame; READY lasts a single frame before moving to WAIT.
		switch( m_State )
		{
		case STATE.READY:		ExecStateReady();		break;

		case STATE.WAIT:		ExecStateWait();		break;
		case STATE.IN:			ExecStateIn();			break;
		case STATE.OUT:			ExecStateOut();			break;
		case STATE.CHANGE1:		ExecStateChange1();		break;
		case STATE.CHANGE2:		ExecStateChange2();		break;
		case STATE.END:			ExecStateEnd();			break;
		}
	}

	//レディ状態の処理
	private void ExecStateReady()
	{
		m_State	= STATE.WAIT;
	}

	//待機状態の処理
	private void ExecStateWait()
	{
		//絵本登場条件
		if( m_Used != 0 )
		{
			// Any change in who is using the book restarts the four-second count, so the show
			// starts only after the group has stayed the same for that long.
			if( m_PrevUsed != m_Used )
			{
				m_WaitTime	= 0;
			}

			//前フレームの使用フラグ保存
			m_PrevUsed = m_Used;

			//経過時間カウント開始
			m_WaitTime	+= Time.deltaTime;
			// The show needs both the elapsed time and a zero lock count before it moves on.
			if( m_WaitTime >= 4.0f && 0 >= m_LockRefCount )
			{
				//表情設定
				ChangePrivateState( ActionType.NUM, SEASON.COVER );

				//時間クリア
				m_WaitTime	= 0;
				
				//登場状態へ
				m_State		= STATE.IN;
			}
		}
	}
	
	//登場状態の処理
	private void ExecStateIn()
	{
		//絵本退場条件
		if( m_Used != 0 )
		{
			if( m_PrevUsed != m_Used )
			{
				m_WaitTime	= 0;
			}

			m_PrevUsed = m_Used;
			m_WaitTime	+= Time.deltaTime;
			// The same stable-group rule as WAIT applies here; the characters are sent OUT, and
			// the book moves on when the locks are released.
			if( m_WaitTime >= 4.0f && 0 >= m_LockRefCount )
			{
				//表情設定
				ChangePrivateState( ActionType.OUT, SEASON.NUM );

				//時間クリア
				m_WaitTime	= 0;
				
				//退場状態に遷移
				m_State		= STATE.OUT;
			}
		}
	}

	//退場状態の処理
	private void ExecStateOut()
	{
		if( 0 >= m_LockRefCount  )
		{
			m_WaitTime	= 0;
		
			m_State		= STATE.CHANGE1;
		}
	}
		
	//ページ切替1の状態の処理
	private void ExecStateChange1()
	{
		m_WaitTime	+= Time.deltaTime;
		// After one second the next season is chosen in cycle: COVER, SPRING, SUMMER, AUTUMN,
		// WINTER, then back to COVER, which ends the show.
		if( m_WaitTime >= 1.0f )
		{
			//季節の切替タイミング
			SEASON nextSeason	= (SEASON)((int)m_Season + 1);
			//季節が終了したら次の季節の設定へ
			if( (int)nextSeason >= (int)SEASON.NUM )
			{
				nextSeason	= SEASON.COVER;
			}

			//ページ変更
			ChangePage( nextSeason );

			m_WaitTime		= 0;
			m_WaitTimeMax	= 0.5f;

			m_State			= STATE.CHANGE2;
		}
	}
		
	//ページ切替2の状態の処理
	private void ExecStateChange2()
	{
		//時間経過
		m_WaitTime	+= Time.deltaTime;

		if( m_WaitTime >= m_WaitTimeMax )
		{
			// Clamping keeps the fade ratio at 1 or below. At 0.25 s out of 0.5 s, both the old
			// page and the new one are at alpha 0.5.
			m_WaitTime = m_WaitTimeMax;
		}

		//前の季節の透過方向
		SetSeasonAlpha( m_OldSeasonList, 1.0f - ( m_WaitTime / m_WaitTimeMax ) ); 
		//現在の季節の透過方向
		SetSeasonAlpha( m_NowSeasonList,	   m_WaitTime / m_WaitTimeMax );

		// Once the fade is complete the old page is hidden. A season page sends the characters
		// back to IN with that season, while reaching the cover again sends END.
		if( m_WaitTime >= m_WaitTimeMax )
		{
			//移動前のページは非表示
			SetPageActive( false, m_OldSeason );
			
			//現在の季節が表紙でない場合
			if( m_Season != SEASON.COVER )
			{
				//次の行動開始へ
				ChangePrivateState( ActionType.NUM, m_Season );

				//登場状態に
				m_State		= STATE.IN;

				m_WaitTime	= 0.0f;
			}
			else
			{
				//アニメーション終了へ
				ChangePrivateState( ActionType.END );
				
				//終了状態に遷移
				m_State		= STATE.END;
			}
		}
	}

	//終了状態の処理
	private void ExecStateEnd()
	{
		//使用フラグが変わった
		if( m_Used == 0 )
		{
			// The book stays in END, with the cover shown, until every user has finished and
			// cleared its bit.
			Clear();
		}
	}
	
	//Private状態を変える
	private void ChangePrivateState( ActionType type, SEASON season = SEASON.NUM )
	{
		CharacterState_Decoparts_PictureBook chara= null;
		
		for( int i = 0; i < m_CharaList.Count; i++ )
		{
			// Only listed characters whose current state is the picture-book state are signalled,
			// and each one signalled takes a lock.
			chara	= m_CharaList[i].CurrentState as CharacterState_Decoparts_PictureBook;

			if(chara == null)	continue;

			//排他
			AddLockRefCount();

			chara.ChangePrivateState( type, season );
		}
	}
}
