/*
 * Switches a tree-house decoration between a play room and a bath room, and hands out entry points
 * to characters. A tap in READY starts a state machine that Update advances one stage per frame.
 * Stage 1 shows the closed-roof sprite at zero alpha. Stage 2 fades that roof in, swaps the room
 * objects while they are covered, and clears fadeOutFlag. Stage 3 waits until no reference lock
 * and no reservation for the other room remain, then fades the roof out and returns to READY.
 * IsUsable reserves entries as bits in used, records the character, and Finish releases the bit,
 * the lists and the readyFlag slot. Clear resets this state on Awake, position change and turn.
 */
using System.Collections.Generic;
using UnityEngine;

// 桜の樹(遊び場・風呂場モード)
public class SakuraTreeHouse : DecopartsManager
{
	// routine用行先各定義
	public class RoutineParam
	{
		/// <summary>
		/// IsUsable always sets this to NONE.
		/// </summary>
		public Kind kind;							// 種類

		public Vector3 entryPoint;					// 取っ掛かり位置
		public Vector3 actionPoint;					// アクション位置
		/// <summary>
		/// IsUsable fills this from the whole shared inPoints array, so it is the same for every
		/// entry index.
		/// </summary>
		public Vector3[] inPoints;					// 取っ掛かり位置から動作したい位置への途中位置
		public Vector3[] outPoints;					// 動作したい位置から離す位置への途中位置

		public ActionType actionType;				// アクション設定(移動のみ)
		public int index;							// 場所を識別するインデックス
		/// <summary>
		/// A single bit, 1 &lt;&lt; index, that Finish clears from used.
		/// </summary>
		public int useFlag;							// 使用中フラグ
	}

	// 種類
	public enum Kind
	{
		NONE = 0,

		ROOF,			// 屋根

		PLAYROOM,		// 遊び部屋
		BATHROOM,		// お風呂部屋

		NUM,
	}

	// ルートの種類
	public enum ActionType
	{
		IN = 0,					// イン位置移動
		OUT,					// アウト位置移動

		ROOF1,					// 屋根1
		ROOF2,					// 屋根2

		TERRACE_LEFT1,			// 左テラス1
		TERRACE_LEFT2,			// 左テラス2
		TERRACE_RIGHT1,			// 右テラス1
		TERRACE_RIGHT2,			// 右テラス2

		PLAYROOM_SHEET,			// 遊び部屋・シート
		PLAYROOM_POOL,			// 遊び部屋・プール
		PLAYROOM_RED,			// 遊び部屋・赤ブーメランバー
		PLAYROOM_GREEN,			// 遊び部屋・緑ブーメランバー

		BATHROOM_WASH1,			// 風呂部屋・洗う時1
		BATHROOM_WASH2,			// 風呂部屋・洗う時2
		BATHROOM_BATH1,			// 風呂部屋・湯船1
		BATHROOM_BATH2,			// 風呂部屋・湯船2
		BATHROOM_BATH3,			// 風呂部屋・湯船3

		CHANGE,					// 部屋切り替え移動

		NUM,
	}

	/// <summary>
	/// Serialized so routes can be set in the inspector. GetRouteParam picks one by its type, or by
	/// a fixed array slot.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public Kind						kind;		// 場所
		public ActionType				type;		// 行動パターン
		public Vector3[]				path;		// 通過位置一式
		public Vector3					point;		// 使用位置(複数時は途中から分岐)
	}

	[SerializeField] public Vector3[]	entryPoints;
	[SerializeField] public Vector3[]	inPoints;
	[SerializeField] public Vector3[]	outPoints;
	[SerializeField] public Vector3[]	actionPoints;
	/// <summary>
	/// GetRouteParam reads slots 8 to 11 directly, so this array needs at least 12 elements
	/// whenever entries 4 to 7 are asked for.
	/// </summary>
	[SerializeField] public RouteParam[] routeParam;
	[SerializeField] public Vector3		redBarPosition;		// 赤バーの位置
	[SerializeField] public Vector3		greenBarPosition;	// 緑バーの位置

	/// <summary>
	/// IsUsable adds to it, Finish removes from it, and Clear empties it.
	/// </summary>
	private List<Character>				charaList = new List<Character>();		// 利用中のキャラクター
	private List<Character>				charaWaitList = new List<Character>();	// 使用位置に着いて待機中のキャラクター

	[SerializeField]
	private GameObject                  RippleEffectPrefab;

	[SerializeField]
	private GameObject					PlayRoomFront = null;
	[SerializeField]
	private GameObject					PlayRoomBack = null;

	[SerializeField]
	private GameObject					BathRoomFront = null;
	[SerializeField]
	private GameObject					BathRoomBack = null;

	[SerializeField]
	private exSprite					RoofOpen = null;
	[SerializeField]
	private exSprite					RoofClose = null;
	[SerializeField]
	private ParticleEmitter				LeafParticleEmitter = null;

	// 背景タップ時パーティクル
	[SerializeField]
	private ParticleEmitter[]			TapLeafParticleEmitter = null;

	// システムの状態
	public enum State
	{
		READY = 0,

		CHANGE_PLAYROOM1,	// お風呂部屋から遊び部屋部屋(変化する前)
		CHANGE_PLAYROOM2,	// お風呂部屋から遊び部屋部屋(変化中)
		CHANGE_PLAYROOM3,	//お風呂部屋から遊び部屋部屋(変化終了)

		CHANGE_BATHROOM1,	// 遊び部屋からお風呂部屋(変化する前)
		CHANGE_BATHROOM2,	// 遊び部屋からお風呂部屋(変化中)
		CHANGE_BATHROOM3,	// 遊び部屋からお風呂部屋(変化終了)

		NUM,
	}

	// 状態取得
	public bool IsState( State check )
	{
		if( Astate == check ) return true;
		return false;
	}

	private State		Astate;
	/// <summary>
	/// Bitmask of taken entry indices; bit n stands for entryPoints[n].
	/// </summary>
	private int			used;
	private float		waitTime;
	private	bool		playRoomFlag;
	/// <summary>
	/// Nonzero delays the fade-in of stage 3; DecRefLock keeps it from going below zero.
	/// </summary>
	private int			refLockCount;
	/// <summary>
	/// Nonzero stops TapAction from starting a room change; the leaf effect still plays.
	/// </summary>
	private int			touchLockCount;
	/// <summary>
	/// One slot per entry index, holding the room a character has reserved there, or NONE.
	/// </summary>
	private Kind[]		readyFlag;
	/// <summary>
	/// Set by TapAction and cleared once the roof is fully closed and the rooms are swapped.
	/// </summary>
	private bool		fadeOutFlag;
	/// <summary>
	/// Marks that stage 3 has passed its wait check, so later frames keep fading without checking
	/// again.
	/// </summary>
	private bool		fadeInFlag;

	// クリア処理
	private void Clear()
	{
		Astate = State.READY;
		used = 0;
		waitTime = 0.0f;
		refLockCount = 0;
		touchLockCount = 0;
		// Reallocated at the size of entryPoints, so every slot starts as NONE.
		readyFlag = new Kind[entryPoints.Length];
		fadeOutFlag = false;
		fadeInFlag = false;

		charaList.Clear();
		charaWaitList.Clear();

		SetEmitLeafParticle( false );

		// Reapplies the current room rather than choosing one. On the first Awake playRoomFlag is
		// false, so the bath room shows.
		ChangeRoom( playRoomFlag );

		if( RoofClose != null )
		{
			// Hides the closed roof, which drops any change that was in progress along with the
			// state reset above.
			RoofClose.gameObject.SetActive( false );
		}
	}

	// フェードアウトチェック
	public bool CheckFadeOutFlag()
	{
		return fadeOutFlag;
	}

	// 予約登録
	public void SetReadyFlag( int index, Kind flag )
	{
		// Has no bounds check; an index outside entryPoints throws.
		readyFlag[index] = flag;
	}

	// 予約チェック
	// index		入口のindex
	public Kind IsReadyFlag( int index )
	{
		return readyFlag[index];
	}

	// 遊び部屋かチェック
	public bool GetPlayRoomFlag()
	{
		return playRoomFlag;
	}

	// 葉っぱパーティクル
	public void SetEmitLeafParticle( bool emit )
	{
		if( LeafParticleEmitter != null )
		{
			LeafParticleEmitter.emit = emit;
		}
	}

	// ルートのパラメータ(右端の取っ掛りindexで判断)	
	public RouteParam GetRouteParam( int index )
	{
		// Entries 0 to 3 map to a route type that depends on the room. For example, with the play
		// room showing, index 2 returns the first element whose type is PLAYROOM_GREEN. Indices 4
		// to 7 return on the first pass of the loop, whatever element i is. Any other index, or no
		// matching type, gives null, and an empty routeParam gives null for every index.
		for( int i = 0; i < routeParam.Length; i++ )
		{
			if( playRoomFlag )
			{
				if( index == 0 && routeParam[i].type == ActionType.PLAYROOM_SHEET ) return routeParam[i];
				if( index == 1 && routeParam[i].type == ActionType.PLAYROOM_POOL  ) return routeParam[i];
				if( index == 2 && routeParam[i].type == ActionType.PLAYROOM_GREEN ) return routeParam[i];
				if( index == 3 && routeParam[i].type == ActionType.PLAYROOM_RED   ) return routeParam[i];
			}
			else
			{
				if( index == 0 && routeParam[i].type == ActionType.BATHROOM_WASH1 ) return routeParam[i];
				if( index == 1 && routeParam[i].type == ActionType.BATHROOM_BATH1 ) return routeParam[i];
				if( index == 2 && routeParam[i].type == ActionType.BATHROOM_WASH2 ) return routeParam[i];
				if( index == 3 && routeParam[i].type == ActionType.BATHROOM_BATH2 ) return routeParam[i];
			}

			// ↓共通

			if( index == 4 ) return routeParam[8];	// routeParam配列の添え字(8-11)は
			if( index == 5 ) return routeParam[9];	// 使用位置増減で変動しないので必ず固定値にする。
			if( index == 6 ) return routeParam[10];
			if( index == 7 ) return routeParam[11];
		}

		return null;
	}

	// イン位置
	public override Vector3[] GetEntryPoints()
	{
		// Passes through RevisionTurn, as IsUsable does for its distance test.
		return RevisionTurn( entryPoints );
	}

	// 初期化
	protected override void Awake()
	{
		base.Awake();

		// Runs after base.Awake, because Clear sizes readyFlag from the serialized entryPoints.
		Clear();
	}

	// キャラク一時待機リスト追加
	public void AddCharacterWait( Character chara )
	{
		// Ignores duplicates, so one Remove call is enough to take a character out.
		if( charaWaitList.Contains(chara) == false )
		{
			charaWaitList.Add( chara );
		}
	}

	// キャラクター一時待機リスト削除
	public void RemoveCharacterWait( Character chara )
	{
		if( charaWaitList.Contains(chara) )
		{
			charaWaitList.Remove( chara );
		}
	}

	// キャラクター一時待機リストチェック
	public bool CheckCharacterWait( Character chara )
	{
		return charaWaitList.Contains(chara);
	}

	// 別の設備使用中のチェック
	public bool CheckAnotherRoom()
	{
		// True when any entry is reserved for the room that is not showing. Stage 3 waits on this
		// before it fades the roof out.
		if( playRoomFlag )
		{
			for( int i = 0; i < readyFlag.Length; i++ )
			{
				if( readyFlag[i] == Kind.BATHROOM )
				{
					return true;
				}
			}
		}
		else
		{
			for( int i = 0; i < readyFlag.Length; i++ )
			{
				if( readyFlag[i] == Kind.PLAYROOM )
				{
					return true;
				}
			}
		}

		return false;
	}

	// 参照使用中のチェック
	public bool CheckRecLock()
	{
		if( refLockCount == 0 ) return false;
		return true;
	}

	// 参照使用中増
	public void IncRefLock()
	{
		refLockCount++;
	}

	// 参照使用中減
	public void DecRefLock()
	{
		refLockCount--;
		// The clamp keeps extra Dec calls from leaving a negative count, which would never return
		// to zero.
		if( refLockCount < 0 ) refLockCount = 0;
	}

	// 参照使用中増
	public void IncRefTouchLock()
	{
		touchLockCount++;
	}

	// 参照使用中減
	public void DecRefTouchLock()
	{
		touchLockCount--;
		if( touchLockCount < 0 ) touchLockCount = 0;
	}

	// ON/OFFによって部屋を変更する
	public void ChangeRoom( bool playRoom )
	{
		if( playRoom )
		{
			if( PlayRoomFront != null ) PlayRoomFront.SetActive( true );
			if( PlayRoomBack != null ) PlayRoomBack.SetActive( true );

			if( BathRoomFront != null ) BathRoomFront.SetActive( false );
			if( BathRoomBack != null ) BathRoomBack.SetActive( false );

		}
		else
		{
			if( PlayRoomFront != null ) PlayRoomFront.SetActive( false );
			if( PlayRoomBack != null ) PlayRoomBack.SetActive( false );

			if( BathRoomFront != null ) BathRoomFront.SetActive( true );
			if( BathRoomBack != null ) BathRoomBack.SetActive( true );
		}

		// Set after the objects are toggled. The null checks above let any room object be left
		// unassigned.
		playRoomFlag = playRoom;
	}

	// 位置変更
	protected override void OnChangePosition()
	{
		// A move drops every reservation and any room change in progress.
		Clear();
	}

	// 方向転換
	protected override void OnChangeTurn()
	{
		Clear();
	}

	// 終了時処理
	public void Finish( int useFlag, Character chara, int index )
	{
		// Clears only the given bit, so other characters' reservations stay.
		used &= ~useFlag;

		if( charaList.Contains( chara ) )
		{
			charaList.Remove( chara );
		}

		if( charaWaitList.Contains(chara) )
		{
			charaWaitList.Remove( chara );
		}

		// Also frees the readyFlag slot for the index, so CheckAnotherRoom stops counting it.
		SetReadyFlag( index, Kind.NONE );
	}

	// タッチ処理
	public override void TapAction()
	{
		base.TapAction();

		// Plays on every tap, even while a change is running or taps are locked.
		TapLeafEffect();

		if( Astate == State.READY && touchLockCount == 0 )
		{
			fadeOutFlag = true;

			// 遊び場・お風呂チェンジ
			if( !playRoomFlag )
			{
				Astate = State.CHANGE_PLAYROOM1;
			}
			else
			{
				Astate = State.CHANGE_BATHROOM1;
			}
		}
	}

	// 背景タップ時の葉っぱ出現処理
	private void TapLeafEffect()
	{
		if( TapLeafParticleEmitter != null )
		{
			// Random.Range with ints excludes the upper bound, so idx is a valid element index.
			int idx = Random.Range( 0, TapLeafParticleEmitter.Length );
			TapLeafParticleEmitter[idx].Emit();
		}
	}

	// 利用に関する処理
	protected override Param IsUsable( Character chara )
	{
		// 予め空いているものを詰める
		int[] factors = new int[entryPoints.Length];

		int i;
		// Fills factors with 0, 1, 2 and so on, then swaps each position with a random one.
		// Entries are therefore tried in random order instead of lowest index first.
		for( i = 0; i < factors.Length; i++ )
		{
			factors[i] = i;
		}

		// ランダムで入れ替える
		for( i = 0; i < factors.Length; i++ )
		{
			int rand = Random.Range( 0, factors.Length );
			int t = factors[i];
			factors[i] = factors[rand];
			factors[rand] = t;
		}

        // 親からのオフセットを考慮する
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for( int i2 = 0; i2 < entryPoints.Length; i2++ )
		{
			int idx = factors[i2];
			Vector3 entryPoint = RevisionTurn( entryPoints[idx] );

			int flag = 1 << idx;
			if( (flag & used) != 0 ) continue;

			float sqrDis;
			// Only x and y count. For example, an offset of (1, 0.5) gives 1.25 and passes, while
			// (1.2, 0.3) gives 1.53 and is skipped.
			sqrDis = ( new Vector2( entryPoint.x - charaPos.x, (entryPoint - charaPos).y ) ).sqrMagnitude;
			if( sqrDis > 1.5f ) continue;

			// 使用中に変更
			used |= flag;

			// パラメータ撃ち出し
			RoutineParam routineParam = new RoutineParam();
			routineParam.kind = Kind.NONE;
			routineParam.index = idx;
			routineParam.useFlag = flag;
			// Stored through TransformPoint, unlike the RevisionTurn value used for the distance
			// test above.
			routineParam.entryPoint = TransformPoint( entryPoints[idx] );
			routineParam.actionType = ActionType.IN;
			routineParam.inPoints = TransformPoint( inPoints );
			routineParam.outPoints = TransformPoint( outPoints );

			if( charaList.Contains(chara) == false )
			{
				charaList.Add( chara );
			}

			return CreateParam( CharacterState.Decoparts_SakuraTreeHouse, routineParam );
		}

		// Reached when every free entry is out of range, or when none is free.
		return null;
	}

	// 状態遷移
	protected override void Update()
	{
		base.Update();

		// READY does nothing. A change moves through stages 1 to 3 and returns to READY.
		switch( Astate )
		{
			case State.READY:
				ExecStateReady();
				break;
			case State.CHANGE_PLAYROOM1:
				ExecStateChangePlayRoom1();
				break;
			case State.CHANGE_PLAYROOM2:
				ExecStateChangePlayRoom2();
				break;
			case State.CHANGE_PLAYROOM3:
				ExecStateChangePlayRoom3();
				break;
			case State.CHANGE_BATHROOM1:
				ExecStateChangeBathRoom1();
				break;
			case State.CHANGE_BATHROOM2:
				ExecStateChangeBathRoom2();
				break;
			case State.CHANGE_BATHROOM3:
				ExecStateChangeBathRoom3();
				break;
		}
	}

	// 状態処理(READY)
	private void ExecStateReady()
	{
	}

	// 状態処理(CHANGE_PLAYROOM1)
	private void ExecStateChangePlayRoom1()
	{
		// 屋根の画像切り替え
		ChangeRoom( false );

		// Reasserts the room that is showing, then readies the closed roof at zero alpha so it can
		// fade in over it.
		if( RoofOpen != null )
		{
			RoofOpen.gameObject.SetActive( true );
		}

		if( RoofClose != null )
		{
			Color updColor = RoofClose.color;
			updColor.a = 0.0f;
			RoofClose.color = updColor;
			RoofClose.gameObject.SetActive( true );
		}

		Astate = State.CHANGE_PLAYROOM2;
	}

	// 状態処理(CHANGE_PLAYROOM2)
	private void ExecStateChangePlayRoom2()
	{
		// At speed 1.5 the roof takes about two thirds of a second to reach full alpha. The room
		// is swapped only after that, while it is covered.
		if( UpdateRoof( false, 1.5f ) )
		{
			fadeOutFlag = false;
			ChangeRoom( true );
			Astate = State.CHANGE_PLAYROOM3;
		}
	}

	// 状態処理(CHANGE_PLAYROOM3)
	private void ExecStateChangePlayRoom3()
	{
		// 一回目のフェードインの時は呼び出し待機中のキャラを考慮する
		if( !fadeInFlag )
		{
			// 使用中のキャラクターがなくなるから一回待つ
			// 別の部屋にいるキャラクターいる場合も終了まで待つ
			if( CheckRecLock() || CheckAnotherRoom() ) return;
		}

		fadeInFlag = true;

		if( UpdateRoof( true, 1.5f ) )
		{
			fadeInFlag = false;
			Astate = State.READY;
		}
	}

	// 状態処理(CHANGE_BATHROOM1)
	private void ExecStateChangeBathRoom1()
	{
		// Mirror of stage 1 for the change to the bath room.
		ChangeRoom( true );

		if( RoofOpen != null )
		{
			RoofOpen.gameObject.SetActive( true );
		}

		if( RoofClose != null )
		{
			Color updColor = RoofClose.color;
			updColor.a = 0.0f;
			RoofClose.color = updColor;
			RoofClose.gameObject.SetActive( true );
		}

		Astate = State.CHANGE_BATHROOM2;
	}

	// 状態処理(CHANGE_BATHROOM2)
	private void ExecStateChangeBathRoom2()
	{
		// Same fade as stage 2, but switches to the bath room.
		if( UpdateRoof( false, 1.5f ) )
		{
			fadeOutFlag = false;
			ChangeRoom( false );
			Astate = State.CHANGE_BATHROOM3;
		}
	}

	// 状態処理(CHANGE_BATHROOM3)
	private void ExecStateChangeBathRoom3()
	{
		// 一回目のフェードインの時は呼び出し待機中のキャラを考慮する
		if( !fadeInFlag )
		{
			// 使用中のキャラクターがなくなるから一回待つ
			// 別の部屋にいるキャラクターいる場合も終了まで待つ
			if( CheckRecLock() || CheckAnotherRoom() ) return;
		}

		fadeInFlag = true;

		if( UpdateRoof( true, 1.5f ) )
		{
			fadeInFlag = false;
			Astate = State.READY;
		}
	}

	// 屋根の切り替え処理
	private bool UpdateRoof( bool open, float speed = 1.5f )
	{
		// Alpha changes by deltaTime times speed each frame. For example, at 0.02 s and 1.5 that
		// is 0.03 per frame, about 34 frames from 0 to 1. With no RoofClose, fin stays false and
		// this returns false on every call.
		bool fin = false;
		if( RoofClose != null )
		{
			// 屋根閉じるアルファ
			Color updColor = RoofClose.color;

			if( !open )
			{
				updColor.a += Time.deltaTime * speed;
				if( updColor.a >= 1.0f ) fin = true;
			}
			else
			{
				updColor.a -= Time.deltaTime * speed;
				if( updColor.a <= 0.0f ) fin = true;
			}

			RoofClose.color = updColor;
		}

		if( fin )
		{
			if( !open )
			{
				// On completion the closed roof stays shown after closing and is hidden after
				// opening.
				if( RoofClose != null ) RoofClose.gameObject.SetActive( true );
			}
			else
			{
				if( RoofClose != null ) RoofClose.gameObject.SetActive( false );
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false when no prefab is set or instantiation yields null. Otherwise it puts the copy
	/// under this transform at the world position pos, plays the ripple sound and returns true.
	/// </summary>
	public bool PlayRippleEffect(Vector3 pos)
	{

        if (RippleEffectPrefab == null)
        {
            return false;
        }

        GameObject newObject = GameObject.Instantiate(RippleEffectPrefab);
        if (newObject == null)
        {
            return false;
        }
        newObject.SetParent(transform);
        newObject.transform.position = pos;

		SoundManager.GetInstance().Play(SoundManager.SE.Ripple);

		return true;
	}



};
