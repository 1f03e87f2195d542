/*
 * Runs a group performance on a tiered stage. The first arrival rolls a Type that sets how many
 * seats must be reserved (SLEEP 1, SIT 10, FULL 18), and IsUsable hands out entry slots in used
 * until that count is reached or lockFlag closes entry. Update drives READY, SITWAIT, BGMSTART,
 * BGMPLAYING and FINISH in turn, reading sitChair, which characters set through SetSitDown. Once
 * all slots are returned with Finish, Clear resets state, sound, floor colours and hidden cats.
 * UpdateCat fades seat sprites in or out each frame from hideCat.
 */
using UnityEngine;

public class Hinadan2 : DecopartsManager {

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Hinadan2;
	[SerializeField] public Vector3[ ] entryPoints = null;
	[SerializeField] public Vector3[ ] actionPoints = null;
	[SerializeField] public Vector3[ ] sleepPoints1 = null;
	[SerializeField] public Vector3[ ] sleepPoints2 = null;
	/// <summary>
	/// Indexed by entry slot; gives each seat's action when the type is FULL.
	/// </summary>
	[SerializeField] private ActionType[ ] ActionTypes = null;
	
	[SerializeField] private ParticleEmitter sakuraParticle = null;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3[ ] sleepPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
	}
	public enum ActionType {
		SITAROUND,
		GUEST,
		SONG,
		MAINDANCE,
		BACKDANCE,
		SLEEP,
		NUM,
	}
	
	public enum State {
		READY,
		SITWAIT,
		BGMSTART,
		BGMPLAYING,
		FINISH,
		NUM,
	}
	private State state;

	public enum Type {
		NONE,
		SIT,
		SLEEP,
		FULL,
		NUM
	};
	/// <summary>
	/// Rolled by the first claim in IsUsable and kept until Clear.
	/// </summary>
	private Type type;

	// ステージの床
	private exSprite[] floor2Array;
	private exSprite[] floor3Array;
	private exSprite[] floor4Array;

	/// <summary>
	/// Set when the group starts waiting to perform; while true, IsUsable refuses everyone.
	/// </summary>
	private bool lockFlag = false;
	/// <summary>
	/// One bit per reserved entry slot, set in IsUsable and cleared by Finish.
	/// </summary>
	private int used = 0;
	private float waitTime = 0f;
	
	/// <summary>
	/// Highest seated count seen in READY; any rise restarts the five-second wait.
	/// </summary>
	private int catCount = 0;						// 座った猫の数
	/// <summary>
	/// One bit per seat whose character has sat down, set through SetSitDown; SITWAIT compares it
	/// with used.
	/// </summary>
	private int sitChair = 0;						// 座っている猫焦点
	private bool[] hideCat;

	private void Clear() {
		state			= State.READY;
		type			= Type.NONE;
		lockFlag		= false;
		used			= 0;
		waitTime		= 0f;
		catCount		= 0;
		sitChair		= 0;
		
		// Stops both performance sounds and, if no BGM is current, fades the main BGM back in.
		if ( EL_Singleton<SoundManager>.GetInstance() != null ) {
			EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.HINADAN21 );
			EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.HINADAN22 );
			if ( EL_Singleton<SoundManager>.GetInstance().getCurrentBGM() == null ) {
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM( 1f, SoundManager.GetMainBGM(), null );
			}
		}
		
		// ステージの床
		if ( floor2Array != null ) {
			// Floor sprites named with a leading "Cat" are reset to white, which also restores the
			// full alpha after UpdateCat fading.
			for ( int i = 0 ; i < floor2Array.Length ; i++ ) {
				if ( floor2Array[ i ].name.StartsWith( "Cat" ) ) {
					floor2Array[ i ].color = Color.white;
				}
			}
		}
		if ( floor3Array != null ) {
			for ( int i = 0 ; i < floor3Array.Length ; i++ ) {
				if ( floor3Array[ i ].name.StartsWith( "Cat" ) ) {
					floor3Array[ i ].color = Color.white;
				}
			}
		}
		if ( floor4Array != null ) {
			for ( int i = 0 ; i < floor4Array.Length ; i++ ) {
				if ( floor4Array[ i ].name.StartsWith( "Cat" ) ) {
					floor4Array[ i ].color = Color.white;
				}
			}
		}
		
		// 非表示
		if ( hideCat != null ) {
			for ( var i = 0 ; i < hideCat.Length ; i++ ) {
				hideCat[ i ] = false;
			}
		}
		
		if ( sakuraParticle != null ) {
			sakuraParticle.emit = false;
		}
	}

	// 二次元的な入り口座標を得る
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}

	// 初期化
	protected override void Awake() {
		base.Awake();
		
		// hideCat gets one flag per entry point; with no entry points it stays null.
		if ( entryPoints != null && entryPoints.Length >= 1 ) {
			hideCat = new bool[ entryPoints.Length ];
		}
		
		Transform transformFloor2 = transform.FindChild( "Floor2" );
		if ( transformFloor2 != null ) {
			floor2Array = transformFloor2.GetComponentsInChildren< exSprite >( );
			if ( floor2Array != null ) {
				for ( int i = 0 ; i < floor2Array.Length ; i++ ) {
					// Children are stacked along z by their order: with five sprites, child 0 gets
					// -0.05 and child 4 gets -0.01.
					floor2Array[ i ].transform.localPosition = new Vector3( 0f, 0f, -0.01f * ( floor2Array.Length - i ) );
				}
			}
		}
		Transform transformFloor3 = transform.FindChild( "Floor3" );
		if ( transformFloor3 != null ) {
			floor3Array = transformFloor3.GetComponentsInChildren< exSprite >( );
			if ( floor3Array != null ) {
				for ( int i = 0 ; i < floor3Array.Length ; i++ ) {
					floor3Array[ i ].transform.localPosition = new Vector3( 0f, 0f, -0.01f * ( floor3Array.Length - i ) );
				}
			}
		}
		Transform transformFloor4 = transform.FindChild( "Floor4" );
		if ( transformFloor4 != null ) {
			floor4Array = transformFloor4.GetComponentsInChildren< exSprite >( );
			if ( floor4Array != null ) {
				for ( int i = 0 ; i < floor4Array.Length ; i++ ) {
					floor4Array[ i ].transform.localPosition = new Vector3( 0f, 0f, -0.01f * ( floor4Array.Length - i ) );
				}
			}
		}
		
		// ZSettings reads the floor arrays, so it must follow their lookup, and Clear then resets
		// those sprites.
		ZSettings();
		Clear();
		
		SoundDelayLoad( SoundManager.SE.HINADAN21 );
		SoundDelayLoad( SoundManager.SE.HINADAN22 );
	}
	
	/// <summary>
	/// Fixed map from seat index 0 to 9 to one sprite on Floor4, Floor3 or Floor2, and any other
	/// index gives null. It expects at least four sprites on Floor4 and five each on Floor3 and
	/// Floor2.
	/// </summary>
	private exSprite GetCatObj( int index ) {
		if ( index == 0 ) {
			return floor4Array[ 1 ];
		}
		if ( index == 1 ) {
			return floor4Array[ 3 ];
		}
		if ( index == 2 ) {
			return floor3Array[ 2 ];
		}
		if ( index == 3 ) {
			return floor3Array[ 0 ];
		}
		if ( index == 4 ) {
			return floor3Array[ 4 ];
		}
		if ( index == 5 ) {
			return floor2Array[ 2 ];
		}
		if ( index == 6 ) {
			return floor2Array[ 1 ];
		}
		if ( index == 7 ) {
			return floor2Array[ 3 ];
		}
		if ( index == 8 ) {
			return floor2Array[ 0 ];
		}
		if ( index == 9 ) {
			return floor2Array[ 4 ];
		}
		return null;
	}
	
	private void ZSettings() {
		for ( int i = 0 ; i < actionPoints.Length ; i++ ) {
			exSprite catObj = GetCatObj( i );
			if ( catObj != null ) {
				// The seat's z becomes the sprite's z plus its floor's z, so a sprite at -0.03 on
				// a floor at -0.2 gives -0.23, matching the sprite's depth.
				actionPoints[ i ].z = catObj.transform.localPosition.z;
				if ( catObj.transform.parent != null ) {
					actionPoints[ i ].z = actionPoints[ i ].z + catObj.transform.parent.localPosition.z;
				}
			}
		}
	}
	
	private void UpdateCat() {
		exSprite catObj = null;
		Color color = Color.white;
		// Only indices covered by both hideCat and actionPoints are faded.
		for ( int i = 0 ; i < hideCat.Length && i < actionPoints.Length ; i++ ) {
			catObj = GetCatObj( i );
			if ( catObj == null ) {
				continue;
			}
			color = catObj.color;
			if ( hideCat[ i ] ) {
				// Alpha changes by 10 per second and is clamped to 0 to 1, so a full fade takes
				// about 0.1 s.
				color.a = color.a - Time.deltaTime * 10f;
				if ( color.a <= 0f ) {
					color.a = 0f;
				}
			}else {
				color.a = color.a + Time.deltaTime * 10f;
				if ( color.a >= 1f ) {
					color.a = 1f;
				}
			}
			catObj.color = color;
		}
	}
	
	public void SetHideCat( int index, bool flag ) {
		hideCat[ index ] = flag;
	}

	// 位置更新コールバック
	protected override void OnChangePosition() {
		// Moving or turning the stage drops any performance in progress and resets everything.
		Clear();
	}
	// 方向更新
	protected override void OnChangeTurn() {
		Clear();
	}
	// 返却
	public void Finish( int useFlag ) {
		used &= ~(useFlag);
	}
	
	// 使用数の取得
	private int GetUseTotal() {
		int cnt = 0;
		for ( int i = 0 ; i < 31 ; i++ ) {
			int bit = 1 << i;
			if ( ( bit & used ) != 0 ) {
				cnt++;
			}
		}
		return cnt;
	}
	// 座った数取得
	private int GetSitTotal() {
		int cnt = 0;
		for ( int i = 0 ; i < 31 ; i++ ) {
			int bit = 1 << i;
			if ( ( bit & sitChair ) != 0 ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	// 座るフラグ
	public void SetSitDown( int useBit, bool flag ) {
		if ( flag ) {
			// The argument is used as a bit position, masked to 0 to 31.
			sitChair |= 1 << ( useBit & 31 );
		}else {
			sitChair &= ~( 1 << ( useBit & 31 ) );
		}
	}
	
	public bool IsState( State check ) {
		if ( state == check       ) { return true;  }
		return false;
	}

	// 使えるかどうかを調査(ひな段2パターン)
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		if ( lockFlag ) {
			return null;
		}
		int cnt = 0;

		Vector3 chrPos = chara.transform.localPosition - transform.localPosition;

		for ( int i = 0 ; i < entryPoints.Length ; i++ ) {
			Vector3 entryPoint = RevisionTurn( entryPoints[ i ] );
			int bit = 1 << i;
			if ( ( bit & used ) != 0 ) {
				continue;
			}
			float distance;
			
			distance = new Vector2( ( entryPoint - chrPos ).x, ( entryPoint - chrPos ).y ).sqrMagnitude;
			// Only x and y count: a squared distance over 0.5, about 0.71 units, rejects the
			// entry.
			if ( distance > 0.500f ) {
				continue;
			}
			
			// The first claim rolls the type. An integer Random.Range excludes 100, so rnd 0 to 10
			// gives SLEEP, 11 to 50 gives SIT and 51 to 99 gives FULL.
			if ( used == 0 ) {
				int rnd = Random.Range( 0, 100 );
				if ( rnd <= 10 ) {			// 10%の確率
					type = Type.SLEEP;
				}else if ( rnd <= 50 ) {	// 40%の確率
					type = Type.SIT;
				}else {						// 50%の確率
					type = Type.FULL;
				}
			}else {
				// Later claims stop once the type's count is reserved; e.g. SIT with ten bits
				// already set in used returns null.
				cnt = GetUseTotal();
				if ( type == Type.SLEEP && cnt >= 1 ) {
					return null;
				}
				if ( type == Type.SIT && cnt >= 10 ) {
					return null;
				}
				if ( type == Type.FULL && cnt >= 18 ) {
					return null;
				}
			}
			// The slot is reserved now; the character frees it by passing param.useFlag to Finish.
			used |= bit;

			RoutineParam param = new RoutineParam();
			param.index = i;
			param.useFlag = bit;
			
			if ( type == Type.FULL ) {
				param.entryPoint = TransformPoint( entryPoints[ i ] );
				param.actionPoint = TransformPoint( actionPoints[ i ] );
				param.actionType = ActionTypes[ i ];
			}else if ( type == Type.SIT ) {
				param.entryPoint = TransformPoint( entryPoints[ i ] );
				param.actionPoint = TransformPoint( actionPoints[ i ] );
				param.actionType = ActionType.SITAROUND;
			}else if ( type == Type.SLEEP ) {
				// SLEEP always targets entry and action point 8 with two sleep points, though the
				// reserved bit is still entry i's.
				param.entryPoint = TransformPoint( entryPoints[ 8 ] );
				param.actionPoint = TransformPoint( actionPoints[ 8 ] );
				param.actionType = ActionType.SLEEP;
				param.sleepPoint = new Vector3[ 2 ];
				param.sleepPoint[ 0 ] = TransformPoint( sleepPoints1[ 0 ] );
				param.sleepPoint[ 1 ] = TransformPoint( sleepPoints1[ 1 ] );
			}
			return CreateParam( changeState, param );
		}
		return null;
	}
	
	protected override void Update() {
		base.Update();
		
		switch ( state ) {
			case State.READY:
				ExecStateReady();
				break;
			case State.SITWAIT:
				ExecStateSitWait();
				break;
			case State.BGMSTART:
				ExecStateBGMStart();
				break;
			case State.BGMPLAYING:
				ExecStateBGMPlaying();
				break;
			case State.FINISH:
				ExecStateFinish();
				break;
		}
		UpdateCat();
	}
	
	private bool GetReady() {
		if ( type == Type.SLEEP ) {
			if ( GetSitTotal() >= 1 ) {
				return true;
			}
		}else if ( type == Type.SIT ) {
			if ( GetSitTotal() >= 10 ) {
				return true;
			}
		}else {
			if ( GetSitTotal() >= 18 ) {
				return true;
			}
		}
		return false;
	}
	
	private void ExecStateReady() {
		// Moves on at once when the full count is seated. Otherwise, with at least one seated, it
		// waits five seconds after the latest new sitter, then locks entry and proceeds with
		// whoever is there.
		if ( GetReady() ) {
			waitTime = 0f;
			lockFlag = true;
			state = State.SITWAIT;
		}else if ( GetSitTotal() >= 1 ) {
			if ( catCount < GetSitTotal() ) {
				catCount = GetSitTotal();
				waitTime = 0f;
			}
			waitTime += Time.deltaTime;
			if ( waitTime >= 5f ) {
				waitTime = 0f;
				lockFlag = true;
				state = State.SITWAIT;
			}
		}else {
			waitTime = 0f;
		}
	}
	
	private void ExecStateSitWait() {
		// Waits until every reserved slot has reported sitting down; sakura particles play only
		// for SIT.
		if ( sitChair == used ) {
			EL_Singleton<SoundManager>.GetInstance().StopBGM();
			if ( type == Type.SIT && sakuraParticle != null ) {
				sakuraParticle.emit = true;
			}
			waitTime = 0f;
			state = State.BGMSTART;
		}
	}
	
	private void ExecStateBGMStart() {
		if ( type == Type.FULL ) {
			// FULL plays HINADAN21 and the other types play HINADAN22, after the main BGM was
			// stopped in SITWAIT.
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.HINADAN21, -1 );
		}else {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.HINADAN22, -1 );
		}
		waitTime = 0f;
		state = State.BGMPLAYING;
	}
	
	private void ExecStateBGMPlaying() {
		waitTime += Time.deltaTime;
		
		if ( type == Type.FULL ) {
			// Holds the performance for a fixed time per type, then enters FINISH.
			if ( waitTime < 42.631f ) {
				return;
			}
		}else {
			if ( waitTime < 20.845f ) {
				return;
			}
		}
		waitTime = 0f;
		state = State.FINISH;
	}
	
	private void ExecStateFinish() {
		// Waits for every slot to be returned through Finish, then three more seconds before Clear
		// goes back to READY.
		if ( used == 0 ) {
			if ( sakuraParticle != null ) {
				sakuraParticle.emit = false;
			}
			waitTime += Time.deltaTime;
			if ( waitTime >= 3f ) {
				Clear();
			}
		}
	}
}
