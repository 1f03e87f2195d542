/*
 * Manages a pool piece whose seats cover a beach house, swimming routes and the pool edge.
 * IsUsable visits the seats in a randomized order and claims the first free one within 2 units,
 * returning a RoutineParam for the Decoparts_Summer17Pool state. m_HouseUseFlag limits the two
 * house seats to one user at a time. Each LateUpdate places a mask sprite, either at a followed
 * character or at fixed points on the SWIM1 route, and coroutines spawn delayed ripple effects
 * with a sound. Clear runs on awake, on moving or turning the piece, and on unfixed frames; it
 * drops claims, stops both coroutines and hides the mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Summer17Pool : DecopartsManager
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
		HOUSE_CHAIR_SIT = 0,		// ハウス座って休む
		HOUSE_SLEEP,				// ハウス寝る
		SWIM1,						// スイム1
		SWIM2,						// スイム2
		POOL_SIDE_SIT1,				// プール際座る1
		POOL_SIDE_SIT2,				// プール際座る2

		NUM,						// 数
	}

	public Vector3[] entryPoints;//開始位置
	public RouteParam[] routeParam;
	/// <summary>
	/// CreateRippleDece spawns this at a world position, and does nothing if it is unset.
	/// </summary>
	public GameObject rippleDecePrefab;

	//内部的に保持しているもの
	private int m_Used;//ビットフラグ
	private int m_PrevUsed;
	private float m_WaitTime;//待機時間
	private float m_WaitTimeMax;
	private Coroutine m_RippleCoroutine;
	/// <summary>
	/// True while either house seat is claimed; IsUsable sets it, and it stays set until Clear or a
	/// SetHouseFlag(false) call.
	/// </summary>
	private bool m_HouseUseFlag;

	public exSprite nyankoMaskSprite;
	/// <summary>
	/// When set, the mask follows this character and takes its facing; this takes priority over
	/// both force flags.
	/// </summary>
	private Character m_NyankoMaskChara;
	private bool m_NyankoMaskForce1;
	private bool m_NyankoMaskForce2;
	/// <summary>
	/// Holds at most one pending DelaySetNyankoMaskForce2 wait; a new call cancels the old one.
	/// </summary>
	private Coroutine m_SetNyankoCoroutine;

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

		SetHouseFlag (false);

		if (m_RippleCoroutine != null) {
			StopCoroutine (m_RippleCoroutine);
			m_RippleCoroutine = null;
		}

		if (m_SetNyankoCoroutine != null) {
			StopCoroutine (m_SetNyankoCoroutine);
			m_SetNyankoCoroutine = null;
		}

		m_NyankoMaskChara = null;
		m_NyankoMaskForce1 = false;
		m_NyankoMaskForce2 = false;
		SetNyankoMaskActive (false, Vector3.zero);
	}

	private void SetNyankoMaskActive(bool act, Vector3 pos)
	{
		if (nyankoMaskSprite != null) {
			// Toggles only when the state differs, so calling this every LateUpdate does not
			// reactivate the object each frame.
			if (nyankoMaskSprite.gameObject.activeInHierarchy != act) {
				nyankoMaskSprite.gameObject.SetActive (act);
			}

			if (act) {
				if (m_NyankoMaskChara != null) {
					// ネコのマスクの向き
					Vector2 nyankoMaskScale = nyankoMaskSprite.scale;
					// Flips only the sign of the x scale to match the character's facing, keeping
					// its size.
					if (m_NyankoMaskChara.IsLeft()) {
						nyankoMaskScale.x = -Mathf.Abs(nyankoMaskScale.x);
					} else {
						nyankoMaskScale.x = Mathf.Abs(nyankoMaskScale.x);
					}
					nyankoMaskSprite.scale = nyankoMaskScale;
				}

				// pos is taken relative to the pool, and z is offset by -0.01.
				nyankoMaskSprite.transform.localPosition = pos + new Vector3 (0.0f, 0.0f, -0.01f);
			}
		}
	}

	public void DelayRippleDece(float time, Vector3 pos)
	{
		// Only one ripple can be pending: a second call before the delay ends cancels the first,
		// so only the later ripple appears.
		if (m_RippleCoroutine != null) {
			StopCoroutine (m_RippleCoroutine);
			m_RippleCoroutine = null;
		}

		m_RippleCoroutine = StartCoroutine (_rippleDece(time, pos));
	}

	IEnumerator _rippleDece(float time, Vector3 pos)
	{
		yield return new WaitForSeconds (time);

		CreateRippleDece (pos);
	}

	public void CreateRippleDece(Vector3 pos)
	{
		if (rippleDecePrefab == null)
			return;

		// Instantiated without a parent, so the position set below is in world space.
		GameObject ripple = Instantiate (rippleDecePrefab);
		if (ripple == null)
			return;

		ripple.transform.position = pos;

		// SE
		EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.Ripple);
	}

	public void SetNyankoMaskChara(Character chara)
	{
		m_NyankoMaskChara = chara;
	}

	public void SetHouseFlag(bool flag)
	{
		m_HouseUseFlag = flag;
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
		
		Clear ();

		// なでた時のエフェクト用
		SoundDelayLoad( SoundManager.SE.Ripple );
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

	//アイテム利用可能判定&ストーリーで使用する経路(マップ)を見つける
	//利用可能な場合はCharacterインスタンスを返す。利用不能な場合はnullを返す。
	protected override Param IsUsable( Character chara )
	{
		//ローテション回転順を保証する為、もう一度リストを作る
		int[] rotateList = new int[entryPoints.Length];
		for( int j = 0 ; j < entryPoints.Length ; j++ )
		{
			//座席のリストを作る
			rotateList[j] = j;
		}

		//座席はFor文の頭からなので、リストをシャッフル
		for( int j = 0 ; j < entryPoints.Length ; j++ )
		{
			// Same placement as at the bar: i is written at a random position and the old value of
			// position i is put back at i.
			int randJ = UnityEngine.Random.Range(0, entryPoints.Length);
			int prmJ = rotateList[j];
			rotateList[randJ]= j;
			rotateList[j] = prmJ;
		}
		
		// ネコからみたバーの相対座標
		Vector3 posDiff = chara.transform.localPosition - this.transform.localPosition;
		
		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			// As at the bar, an unused seat out of reach is skipped and the next seat is tried.
			int index = rotateList[i];
			//index目の座席状態の入り口座標を格納 i & 3
			Vector3 vec = RevisionTurn( entryPoints[index] );
			
			//castとして座席のビット取得(指定したection目のビットを取得)
			int bit = 1 << index;
			
			//使用中のビットフラグと同じなら回避
			if( (bit & m_Used) != 0 )
				continue;
			
			//castとしてネコに開始102.ステートを変更させる
			bool requestCatInState = false;
			Vector3 diff = vec - posDiff;
			// Squared x/y distance, so the reach is 2 units and z is ignored.
			float rangeState = new Vector2(diff.x, diff.y).sqrMagnitude;
			
			//規定範囲以内だった場合、102に入る
			if( rangeState <= 4.0f )
				requestCatInState = true;
			
			if( requestCatInState == false )
			{
				continue;
			}

			// ハウスを使用している場合は使用禁止
			if (routeParam[index].type == ActionType.HOUSE_CHAIR_SIT ||
				routeParam[index].type == ActionType.HOUSE_SLEEP) {
				// A second house seat is refused while one is held, even if its own bit is free;
				// the loop moves on to the next seat instead.
				if (m_HouseUseFlag == true)
					continue;

				// Set before the bit, so later callers are kept from both house seats.
				SetHouseFlag (true);
			}
			
			//使用中のフラグ変更
			m_Used |= bit;
			
			//経路情報
			RoutineParam param = new RoutineParam();
			param.actionType    = routeParam[index].type;
			param.index         = index;//状態
			param.useFlag = bit;
			param.entryPoint = TransformPoint( entryPoints[index] );
			param.param = routeParam[index];

			//同じ子がいない場合にリストに加える
			if (m_CharaList.Contains (chara) == false) 
				m_CharaList.Add (chara);                    

			return CreateParam(CharacterState.Decoparts_Summer17Pool, param);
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
			// Clear also hides the mask and stops both coroutines, so an unfixed frame cancels any
			// pending ripple or delayed mask change.
			Clear();
			return;
		}
	}

	/// <summary>
	/// Runs after all Update calls, so the mask is placed after characters have moved this frame.
	/// </summary>
	private void LateUpdate()
	{
		// マスク表示
		if (m_NyankoMaskChara != null) {
			// マスクはネコの位置
			SetNyankoMaskActive (true, m_NyankoMaskChara.transform.position - transform.position);
		} else if (m_NyankoMaskForce1 == true) {
			// 強制的に表示する場合
			RouteParam routeParam = GetRouteParam (ActionType.SWIM1);
			if (routeParam != null) {
				SetNyankoMaskActive (true, RevisionTurn (routeParam.path [1]));
			}
		} else if (m_NyankoMaskForce2 == true) {
			// 強制的に表示する場合
			RouteParam routeParam = GetRouteParam (ActionType.SWIM1);
			if (routeParam != null) {
				SetNyankoMaskActive (true, RevisionTurn (routeParam.path [2]));
			}
		} else {
			// それ以外は非表示
			SetNyankoMaskActive (false, Vector3.zero);
		}
	}

	public void SetNyankoMaskForce1(bool flag)
	{
		m_NyankoMaskForce1 = flag;
	}

	public void SetNyankoMaskForce2(bool flag)
	{
		m_NyankoMaskForce2 = flag;
	}

	/// <summary>
	/// Does not turn force 2 on; it schedules turning it off after time seconds, replacing any
	/// earlier schedule.
	/// </summary>
	public void DelaySetNyankoMaskForce2(float time)
	{
		if (m_SetNyankoCoroutine != null) {
			StopCoroutine (m_SetNyankoCoroutine);
			m_SetNyankoCoroutine = null;
		}
		
		m_SetNyankoCoroutine = StartCoroutine (_setNyankoMaskForce2(time));
	}

	IEnumerator _setNyankoMaskForce2(float time)
	{
		yield return new WaitForSeconds (time);
		
		SetNyankoMaskForce2 (false);
	}
}
