/*
 * Drives one accessory attached to a character. It collects the exSprite components under its
 * transform and loads their dynamic textures through a per-frame state machine in Update. The
 * sprites are shown only when ReqVisible is called after loading and blitting finish. Separately,
 * drawObjectTable holds alternative sprite sets: Awake records each set's default positions,
 * scales and offsets and hides them all. SetFrame looks up a FrameInfo in the AccessoryTransform
 * named by m_BaseTransformName, then moves, rotates and scales this transform and activates one
 * draw object, mirroring it when the requested facing differs from the facing the frame was
 * authored for.
 */
using System.Collections.Generic;
using UnityEngine;
using DynamicAtlas;

/// <summary>
/// アクセサリ本体
/// </summary>
public class Accessory : MonoBehaviour
{
	public AccessoryPart part = AccessoryPart.NONE;
	public string m_BaseTransformName;
	/// <summary>
	/// Resolved anew on each access by looking up m_BaseTransformName in the AccessoryManager
	/// singleton's table, so nothing here caches the resolved transform.
	/// </summary>
	public AccessoryTransform baseTransform
	{
		get
		{
			return EL_Singleton<AccessoryManager>.GetInstance().m_AccessoryTransform[m_BaseTransformName];
		}
	}
	public WearAccessoryInfo wearAccessoryInfo;

	//--------------------------------
	//	エディタ設定用
	//--------------------------------
	public GameObject[]	drawObjectTable;		// 本体のオブジェクト
	public bool			asymmetry		= false;	// 左右非対象か
	public bool			animation		= false;	// アニメがあるか
	public enum SpecificPartType
	{
		None,
		LeftHand,
		RightHand
	}
	public SpecificPartType specificPartType = SpecificPartType.None;

	// 表示のための掛け時間
	public enum STATE
	{
		WAIT,		// 待機中
		LOAD,		// ロードリクエスト
		LOADING,	// ロード中
		BITLIT,		// 転送中
		READY,		// ロード完了
		VISIBLE,	// 表示終了
		FAILED,		// ロード失敗
		NUM
	}


	//--------------------------------

	// 表情の差分で使われるフレーム情報
	Transform selfTransfom;
	/// <summary>
	/// Last FrameInfo and facing applied by SetFrame; the second skip check compares against these
	/// after the lookup.
	/// </summary>
	AccessoryTransform.FrameInfo beforeFrameInfo = null;
	bool beforeTurn = false;

	/// <summary>
	/// Starts at WAIT. Start moves it to LOAD, Update advances LOAD to LOADING to BITLIT to READY
	/// (or FAILED), ReqVisible takes READY to VISIBLE, and Reset returns it to WAIT.
	/// </summary>
	STATE state = STATE.WAIT;

	/// <summary>
	/// Every exSprite found under this transform, rebuilt by GetSpriteArray; null rather than empty
	/// when there are none, which the loops below check for.
	/// </summary>
	exSprite[] spriteLoading;		// 自分下のスプライトをリストで保持

	bool disableSaveFlag = false;	// アクセサリをセーブするか.フラグがtrueならセーブしない

	// アクセサリの変更用スプライトテーブル. 同じオブジェクトの配列を保持
	exSprite[][] spriteTable;
	/// <summary>
	/// Indexed [draw object][sprite], parallel to spriteTable; captured in Awake so mirroring in
	/// _SetSprite always starts from the unflipped values and repeated turns do not accumulate.
	/// </summary>
	Vector3[][] defaultLocalPosition;
	Vector2[][] defaultScale;
	Vector2[][] defaultOffset;


	/// <summary>
	/// Raw key fields from the last SetFrame call, used for the cheap early-out before any frame
	/// lookup.
	/// </summary>
	exAtlas		m_BeforeAtlas   = null;
	string		m_BeforeSpriteName = null;
	bool		m_BeforeTurn    = false;

	// 立ち絵目線切り替え
	int forceEyeIndex = 0;

	// 目線の種類 (forceEyeIndex に入るスプライト番号、NORMAL は切り替えなし)
	public enum EYE_MODE_TYPE { NORMAL = 0, HARTSMARK }

	/// <summary>
	/// 起動時
	/// </summary>
	private void Awake()
	{
		// Transform
		selfTransfom = transform;
		beforeFrameInfo = null;

		// Must run in Awake, before Start's GetSpriteArray and any SetFrame, so the defaults come
		// from the prefab's untouched sprites and every draw object starts hidden.
		_CreateSpriteInfoTable();
	}

	// 子以下のスプライトをリストで保持する
	private void Start()
	{
		// Renderers start disabled so nothing shows mid-load; the load requests go out on the next
		// Update because the state becomes LOAD.
		GetSpriteArray();
		SetVisible( false );

		// ロード開始に変更
		state = STATE.LOAD;
	}


	/// <summary>
	/// ロードのセットアップ
	/// </summary>
	public void Reset()
	{
		// Only a started accessory needs unwinding: pending sprite loads are cancelled and
		// renderers hidden before returning to WAIT, the only state StartLoad accepts.
		if( state != STATE.WAIT )
		{
			CancelLoad();

			SetVisible( false );

			// WAITに設定しておく
			state = STATE.WAIT;
		}
	}

	public void StartLoad()
	{
		// Ignored unless Reset has returned the accessory to WAIT, so a load already in progress
		// is not restarted.
		if( state == STATE.WAIT )
		{
			GetSpriteArray();

			// リクエスト
			ReqLoad();
		}
	}

	/// <summary>
	/// ロードの完了チェック
	/// ロード完了している場合はtrueを返す
	/// </summary>
	public bool IsLoadComplete(out bool failed)
	{
		// failed is set only in FAILED; LOAD, LOADING and BITLIT return false with failed still
		// false, meaning keep polling.
		failed = false;
		if( state == STATE.READY || state == STATE.VISIBLE )
		{
			return true;
		}
		else if( state == STATE.FAILED )
		{
			failed = true;
		}
		return false;
	}

	public void SetPriority( ResourceLoader.PRIORITY priority )
	{
		// Does nothing until GetSpriteArray has found at least one sprite.
		if( spriteLoading != null )
		{
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				// プライオリティを設定
				spriteLoading[i].SetDynamicSpritePriority( priority );
			}
		}
	}

	public void CancelLoad()
	{
		if( spriteLoading != null )
		{
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				// とりやめ予約する
				spriteLoading[i].CancelLoad();
			}
		}
	}

	// 取得済みのスプライト配列を作成
	void GetTransForm( Transform trans, List<exSprite> list )
	{
		// Depth-first walk adding each descendant's exSprite before searching that descendant's
		// children, excluding the root itself; GetChild also returns inactive children, so sprites
		// in hidden draw objects are collected too.
		for( int i = 0; i < trans.childCount; i++ )
		{
			Transform childTransForm = trans.GetChild( i );
			if( childTransForm == null )
			{
				continue;
			}

			exSprite sprite = childTransForm.GetComponent<exSprite>();
			if( sprite != null )
			{
				list.Add( sprite );
			}

			// 下を探す
			GetTransForm( childTransForm, list );
		}
	}
	public void GetSpriteArray()
	{
		List<exSprite> spriteList = new List<exSprite>();

		// 子供以下のスプライトを取得する
		GetTransForm( transform, spriteList );

		// 要素数にして
		int spriteNum = spriteList.Count;
		// With no sprites the array is null, and the copy loop below runs zero times.
		if( spriteNum > 0 )
		{
			// 配列確保
			spriteLoading = new exSprite[spriteNum];
		}
		else
		{
			spriteLoading = null;
		}

		// 配列にコピー
		for( int i = 0; i < spriteList.Count; i++ )
		{
			spriteLoading[i] = spriteList[i];
		}
	}

	/// <summary>
	/// Rescans the hierarchy, hides it and cancels pending sprite loads before setting LOAD, so the
	/// next Update issues fresh requests; the result is always false.
	/// </summary>
	public bool ReqLoad()
	{
		// 子、孫の情報を取る
		GetSpriteArray();

		// 表示状態にしない
		SetVisible( false );

		// テクスチャがロードされているかチェック
		if( spriteLoading != null )
		{
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				// とりやめ予約する
				spriteLoading[i].CancelLoad();
			}
		}

		// LOADに変更
		state = STATE.LOAD;
		return false;
	}
	/// <summary>
	/// Succeeds only from READY, enabling renderers and moving to VISIBLE; in any other state,
	/// including VISIBLE itself, it returns false and changes nothing.
	/// </summary>
	public bool ReqVisible()
	{
		bool failed = false;
		if( state == STATE.READY )
		{
			// ロードが完了しているかチェック
			if( IsLoadComplete(out failed) )
			{
				// 画像を表示する
				SetVisible(true);

				// 完了
				state = STATE.VISIBLE;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// One step per frame, and each handler moves on only when its condition holds, so a full
		// load takes at least three Update calls.
		switch( state )
		{
		// ロード開始
		case STATE.LOAD:	StateLoad();	break;

		// ロード中
		case STATE.LOADING:	StateLoading();	break;

		// テクスチャ転送中
		case STATE.BITLIT:	StateBitlit();	break;

		// ロードが完了して描画待ち状態
		case STATE.READY:	StateReady();	break;

		// ロードが完了して描画もしている
		case STATE.VISIBLE:	break;	// 何もしない

		// ロードに失敗した
		case STATE.FAILED:	break;	// 何もしない

		}
	}

	/// <summary>
	/// ロード開始
	/// </summary>
	private void StateLoad()
	{
		// ロードリクエストは全部発行してしまう

		// テクスチャがロードされていないかチェック
		if( spriteLoading != null )
		{
            // All requests go out in one frame at MIDDLE priority; SetPriority can change them
            // afterwards.
            for(int i = 0; i < spriteLoading.Length; i++ )
			{
				// ロード開始
				spriteLoading[i].LoadDynamicSprite( ResourceLoader.PRIORITY.MIDDLE );
            }
		}

		// "ロード中"に切り替える
		state = STATE.LOADING;
	}

	/// <summary>
	/// ロード中
	/// </summary>
	private void StateLoading()
	{
		bool failed = false;

		// 全部ロード完了しているか？
		if( spriteLoading != null )
		{
			// Stops at the first incomplete sprite. If that sprite reported failure, the whole
			// accessory becomes FAILED, which Update then ignores until Reset.
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				// 一つがロード中しても抜ける
				if( ! spriteLoading[i].IsLoadComplete(ref failed) )
				{
					// 失敗した時は抜け
					if( failed )
					{
						state = STATE.FAILED;
					}

					// 次のフレームまでまつ
					return;
				}
			}
		}

		// 全部ロードできたのでテクスチャのパック開始

		// "テクスチャ転送中"に切り替える
		state = STATE.BITLIT;
	}

	/// <summary>
	/// テクスチャ転送中
	/// </summary>
	private void StateBitlit()
	{
		// 全部転送完了待ち
		if( spriteLoading != null )
		{
			// Restarts from the first sprite every frame until the dynamic sprite manager confirms
			// each sprite's blit.
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				// まだ転送が終わっていない
				if( ! DynamicSpriteManager.NotifyBlitComplete(spriteLoading[i]) )
				{
					return;
				}
			}
		}

		// "ロード完了"に切り替える
		state = STATE.READY;
	}

	/// <summary>
	/// ロードが完了して描画待ち状態
	/// </summary>
	private void StateReady()
	{
		// Visibleフラグが設定される待機
	}

	/// <summary>
	/// 表示のオン、オフ
	/// </summary>
	private void SetVisible(bool visible)
	{
		// 小以下のスプライトを表示、非表示設定
		if( spriteLoading != null )
		{
			// Toggles only Renderer.enabled and leaves GameObject activity, which _SetSprite
			// controls, untouched.
			for( int i = 0; i < spriteLoading.Length; i++ )
			{
				Renderer renderer = spriteLoading[i].GetComponent<Renderer>();
				if( renderer != null )
				{
					renderer.enabled = visible;
				}
			}
		}
	}



	/// <summary>
	/// テーブルを設定．
	/// 呼び出す場合はstartではなく，Awakeで実装してください．
	/// </summary>
	private void _CreateSpriteInfoTable()
	{
		// Assumes drawObjectTable is assigned; a null entry leaves null rows in all four tables,
		// and _SetSprite returns early for that index.
		spriteTable           = new exSprite[drawObjectTable.Length][];
		defaultLocalPosition  = new Vector3[drawObjectTable.Length][];
		defaultScale          = new Vector2[drawObjectTable.Length][];
		defaultOffset         = new Vector2[drawObjectTable.Length][];
		for( int i = 0; i < drawObjectTable.Length; i++ )
		{
			GameObject drawObject = drawObjectTable[i];
			if( drawObject == null )
			{
				continue;
			}

			// スプライトを取得して現在の情報を格納
			exSprite[] sprites = drawObject.GetComponentsInChildren<exSprite>();
			spriteTable[i] = sprites;
			defaultLocalPosition[i] = new Vector3 [sprites.Length];
			defaultScale[i]         = new Vector2 [sprites.Length];
			defaultOffset[i]        = new Vector2 [sprites.Length];
			for( int j = 0; j < sprites.Length; j++ )
			{
				defaultLocalPosition[i][j]  = sprites[j].transform.localPosition;
				defaultScale[i][j] 			= sprites [j].scale;
				defaultOffset[i][j] 		= sprites [j].offset;
			}

			// 最初は表示しない
			drawObject.SetActive( false );
		}
	}

	/// <summary>
	/// Hides every draw object without resetting drawObjectIndex or SetFrame's caches, so an
	/// unchanged frame is shown again only through SetFrame with force true.
	/// </summary>
	public void InitSprite()
	{
		// テーブルが無い場合ははじく
		if( spriteTable == null || spriteTable.Length <= 0 )
		{
			return;
		}

		// 全て非表示にする
		if( drawObjectTable != null )
		{
			for( int i = 0; i < drawObjectTable.Length; i++ )
			{
				GameObject drawObject = drawObjectTable[i];
				if( drawObject != null )
				{
					drawObject.SetActive( false );
				}
			}
		}
	}

	/// <summary>
	/// Index of the currently active draw object, or -1 when none is selected.
	/// </summary>
	int drawObjectIndex = -1;	// テーブルのインデックス
	/// <summary>
	/// 引数にあるインデックスの表情の描画を有効にする．
	/// </summary>
	/// <param name="index">表情のインデックス．</param>
	private void _SetSprite(int index, int zIndex, Vector2 shear, bool turn)
	{
		// テーブルが無い場合ははじく
		if( spriteTable == null || spriteTable.Length <= 0 )
		{
			return;
		}

		// An out-of-range index, including the -1 SetFrame passes when there is no frame data,
		// hides the current draw object and clears the selection.
		if( index < 0 || spriteTable.GetLength(0) <= index )
		{
			// 現在有効なインデックスが存在かつ有効であれば無効に
			if( drawObjectIndex != -1 && drawObjectTable[drawObjectIndex].activeInHierarchy )
			{
				drawObjectTable[drawObjectIndex].SetActive( false );
			}

			// 指定無しに変更
			drawObjectIndex = -1;
			return;
		}

		// Z位置は制御
		Vector3 pos        = transform.localPosition;
		// SetFrame passes the frame's zValueIndex here, so this z matches the one it has just set
		// on the same transform.
		pos.z = CharacterLayer.TryGetAccessoryZValue(zIndex);
		transform.localPosition = pos;

		GameObject drawObject = drawObjectTable[index];
		if( drawObject == null )
		{
			return;
		}

		// 現在有効なインデックスが存在かつ有効であれば無効に
		if( drawObjectIndex != -1 && drawObjectTable[drawObjectIndex].activeInHierarchy )
		{
			drawObjectTable[drawObjectIndex].SetActive( false );
		}

		drawObjectIndex = index;

		if( ! drawObjectTable[drawObjectIndex].activeInHierarchy )
		{
			drawObject.SetActive( true );
		}

		exSprite[] sprites    = spriteTable[drawObjectIndex];
		Vector2[]      defOffsets = defaultOffset[drawObjectIndex];
		Vector2[]      defScales  = defaultScale[drawObjectIndex];
		Vector3[]      defLocals  = defaultLocalPosition[drawObjectIndex];
		for( int i = 0; i < sprites.Length; i++ )
		{
			exSprite sprite   = sprites[i];
			Vector2 scale     = defScales[i];
			Vector2 offset    = defOffsets[i];
			Vector3 pos_local = defLocals[i];

			// Mirroring starts from the Awake defaults: scale (1.2, 1), offset (3, 0) and local
			// position (5, 2, 0) become (-1.2, 1), (-3, 0) and (-5, 2, 0), and turning back
			// restores them exactly.
			if(turn)
			{
				Vector2 flipZ = new Vector2(-1, 1);
				scale      = Vector2.Scale(flipZ, scale); // 交換左右でX方向スケーリング正負逆
				offset     = Vector2.Scale(flipZ, offset); // 同上でオフセットも正負逆
				pos_local  = Vector3.Scale(pos_local, new Vector3(-1, 1, 1)); // 交換左右で原点からのオフセットが正負逆
			}

			// 位置を格納
			sprite.transform.localPosition = pos_local;

			// オフセットを時前で格納する
			sprite.offset = offset;

			// スケールを格納する
			sprite.scale = scale;

			// 傾き
			sprite.shear = shear;
		}
	}

	/// <summary>
	/// Uses the facing-blind lookup, which ignores key.turn; an unknown key resolves to the first
	/// sorted frame.
	/// </summary>
	AccessoryTransform.FrameInfo _GetFrameInfo(AccessoryTransform.FrameKey key)
	{
		return baseTransform.TryGetFrameInfo( key );
	}
	/// <summary>
	/// 指定したフレームを設定する.forceがtrueならば必ず設定する
	/// </summary>
	public void SetFrame( AccessoryTransform.FrameKey key, bool force=false )
	{
		if( baseTransform == null )
		{
			_SetSprite( -1, 0, Vector2.zero, false );
			return;
		}

		// 毎フレーム同じフレームが設定されてきた場合は無視.forceFlagがtrueならば必ず設定
		if( (! force) && key.atlas == m_BeforeAtlas && key.spriteName == m_BeforeSpriteName && (key.turn == m_BeforeTurn) )
		{
			return;
		}
		m_BeforeAtlas      = key.atlas;
		m_BeforeSpriteName = key.spriteName;
		m_BeforeTurn       = key.turn;

		AccessoryTransform.FrameInfo frameInfo = _GetFrameInfo(key);
		// Clearing beforeFrameInfo makes the next valid frame apply in full. The m_Before fields
		// are already updated, so repeating this same missing key returns at the first check
		// without logging again.
		if( frameInfo == null )
		{
			_SetSprite( -1, 0, Vector2.zero, false);
			beforeFrameInfo = null;
			beforeTurn = false;

			// データ自体が無い
			Debug.LogError( "frameInfo baseTransform = " + baseTransform.name + " key.atlas = " + key.atlas + " key.spriteName = " + key.spriteName + " key.turn " + key.turn );

			return;
		}

		bool equal_turn = key.turn;

		// Second skip check catches different keys that resolve to the same FrameInfo with the
		// same turn.
		if( (!force) && beforeFrameInfo == frameInfo && beforeTurn==equal_turn )
		{
			// 前回と同じフレームだったら無視
			return;
		}

		// 移動量は変化させない
		Vector3 offset         = frameInfo.offset;
		Vector2	shear          = frameInfo.shear;
		float   rotate         = frameInfo.rotate;

		// 左右反転させる場合の移動量は，左右対象の場合に逆方向になるように設定
		// モデル側(アクセサリの親)の移動量と逆になるように設定することで
		// アクセサリの移動量を左右で設定できる
		bool flip = equal_turn ^ frameInfo.targetTurned;
		// flip is true when requested and authored facing differ: key.turn true, targetTurned
		// false, offset (2, 1, 0), rotate 10 and shear (0.1, 0) give offset (-2, 1, z), rotate -10
		// and shear (-0.1, 0).
		if (flip) {
			shear  = -shear;
			offset = Vector3.Scale( new Vector3(-1,1,1), frameInfo.offset );
			rotate = - rotate;
		}
	
		// XYZ制御
		offset.z = CharacterLayer.TryGetAccessoryZValue(frameInfo.zValueIndex);
		selfTransfom.localPosition = offset;
	
		// Z回転のみ反映
		selfTransfom.localRotation = Quaternion.Euler( 0, 0, rotate );
	
		// スケールを設定
		selfTransfom.localScale = frameInfo.scale;


		// スプライトを変更
		int index = frameInfo.spriteIndex;

		// リップシンクで発行しているeyeモードを優先
		if (forceEyeIndex != 0) {
			// A nonzero forceEyeIndex from SetEyeMode replaces the frame's sprite index; 0 means
			// no override.
			index = forceEyeIndex;
		}

		// 切り替え不要な場合は無視
		if( force || beforeFrameInfo == null || beforeFrameInfo.spriteIndex != index || beforeTurn != equal_turn )
		{
			// Passes flip rather than key.turn, so sprites mirror relative to the frame's authored
			// facing; skipped when neither the sprite index nor the turn changed.
			_SetSprite( index, frameInfo.zValueIndex, shear, flip);
		}

		// 制御用情報の保存
		beforeFrameInfo = frameInfo; // 制御用情報の保存
		beforeTurn = equal_turn;
	}

	// 色
	public void SetColor(Color color)
	{
		// Colors only an exSprite on each draw object's own GameObject, not sprites in its
		// children, including inactive draw objects.
		if (drawObjectTable == null) { return; }
		foreach (GameObject drawObject in drawObjectTable) {
			exSprite sprite = null;
			if (drawObject != null)
			{
				sprite = drawObject.GetComponent<exSprite>();
			}
			if (sprite != null)
			{
				sprite.color = color;
			}
		}
	}


	/// <summary>
	/// 表情をリップシンクから強制切り替えする
	/// </summary>
	public void SetEyeMode(int index)
	{
		// Applies at the next SetFrame that gets past both skip checks, so an unchanged key needs
		// force true.
		forceEyeIndex = index;
	}

	/// <summary>
	/// アクセサリをセーブしないようにフラグを立てる
	/// </summary>
	public void SetDisableSave(bool flag)
	{
		disableSaveFlag = flag;
	}

	/// <summary>
	/// アクセサリをセーブしないようにするかチェックする.サーバーにわたすときにまず呼び出す
	/// </summary>
	public bool CheckDisableSave()
	{
		return disableSaveFlag;
	}
}
