/*
 * Runs a book-shaped decoration that characters use while it turns through cover, planning,
 * measurement, creation and completion pages and then closes. Characters claim entry slots through
 * IsUsable, which records them as bits in m_Used, and Finish releases them. Update drives a state
 * machine: READY, WAIT1, WAIT2 and WAIT3 open the book, then IN, OUT, CHANGE1 and CHANGE2 repeat
 * once per page, and END calls Clear once every slot is free. Each accepted character and each
 * character notified through ChangePrivateState adds one to m_LockRefCount, and the waiting states
 * advance only after DecLockRefCount calls bring it back to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApparelNyankoBook : DecopartsManager{
	// 進入位置
	public Vector3[]			entryPoints;

	// ルート
	public RouteParam[]			routeParam;

	// 表紙のオブジェクト[シーズン]
	public GameObject[]			seasonObjs;

	// 煙パーティクル
	public ParticleEmitter		smokeParticle;

	// 次ページボタンの演出
	public ParticleEmitter[]	buttonParticle;

	// シーズン毎のパーティクル
	private List<ParticleEmitter>[] 	m_SeasonParticleList = new List<ParticleEmitter>[(int)SEASON.NUM];
	
	// フェード系
	public float				seasonAlphaTime;

	// トルソー
	public ApparelTorso			torso;

	public exSpriteAnimation nyaskoArmAnim;

	// 箱の中身
	public Vector3[]			chestPoints;

	/// <summary>
	/// Actions sent to characters through ChangePrivateState; WAIT is also the route type looked up
	/// for a newly accepted character, and NUM is sent on a page change together with the new
	/// season.
	/// </summary>
	public enum ActionType{
		WAIT = 0,			// 全体的に待ち
		IN,

		OUT,				// 見開きから消えるとき

		COVER_WAIT_1,		// 表紙時		[0]
		COVER_WAIT_2,		// 表紙時		[1]
		COVER_WAIT_3,		// 表紙時		[2]
		COVER_WAIT_4,		// 表紙時		[3]

		PLANING,			// 企画書時

		MEASURE_CRAWL,		// 寸法書時[寝3]
		MEASURE_SIT,		// 寸法書時[座]
		MEASURE_FRONT,		// 寸法書時[正面]
		MEASURE_BACK,		// 寸法書時[後]

		CREATE_POOL,		// 制作時[インク]
		CREATE_SLEEP,		// 制作時[寝6]
		CREATE_CHEST,		// 制作時[中]
		CREATE_TORSO,		// 制作時[トルソー]
		
		COMPLETION_LEFT,	// 完成[左]
		COMPLETION_RIGHT,	// 完成[右]

		EXIT,				// 退出）
		END,

		NUM
	}

	/// <summary>
	/// Update runs one handler per value each frame, and Clear returns the machine to READY.
	/// </summary>
	public enum STATE{
		READY = 0,
		WAIT1,
		WAIT2,
		WAIT3,
		IN,
		OUT,
		CHANGE0,
		CHANGE1,
		CHANGE2,
		END,
		NUM
	}

	// シーズン情報
	public enum SEASON{
		/// <summary>
		/// Page order matters: ExecStateWait1 and ExecStateChange2 step to the next page with
		/// m_Season + 1, and these values index seasonObjs and m_SeasonSpriteList.
		/// </summary>
		COVER = 0,				//表紙
		PLANING,				//企画書
		MEASUREMENT,			//寸法書
		CREATE,					//制作
		COMPLETION,				//完成
		NUM
	}
	[System.Serializable]
	public class RouteParam{
		public ActionType		type;
		public Vector3[]		path;
		public int				index;
	}

	public class RoutineParam{
		public SEASON			season;
		public Vector3			entryPoint;
		public Vector3			actionPoint;
		public ActionType		actionType;
		public int				index;
		/// <summary>
		/// useFlag holds the single m_Used bit for the slot, 1 &lt;&lt; index, which Finish later
		/// clears.
		/// </summary>
		public int				useFlag;
		public RouteParam		param;
	}

	private STATE				m_State = STATE.READY;
	private SEASON				m_Season = SEASON.COVER;
	private SEASON				m_OldSeason = SEASON.NUM;
	/// <summary>
	/// Bitmask of occupied entry slots: bit i is set while entryPoints[i] is claimed. m_PrevUsed
	/// keeps the previous mask, so any join or leave restarts m_WaitTime.
	/// </summary>
	private int 				m_Used = 0;
	private int 				m_PrevUsed = 0;
	private float 				m_WaitTime = 0f;
	private float 				m_WaitTimeMax = 0f;
	private List<exSprite>[]	m_SeasonSpriteList = new List<exSprite>[(int)SEASON.NUM];
	private List<exSprite>		m_NowSeasonList = null;
	private List<exSprite>		m_OldSeasonList = null;
	private List<exSpriteAnimation>	m_SmokeList = new List<exSpriteAnimation>();
	private List<Character> 	m_CharaList = new List<Character>();
	/// <summary>
	/// Count of outstanding character locks; the waiting states advance only when it is zero or
	/// below.
	/// </summary>
	private int					m_LockRefCount = 0;
	private float				m_SmokeTime = 0f;
	/// <summary>
	/// Set when the closing smoke starts in ExecStateChange1, and cleared when a page other than
	/// the cover opens.
	/// </summary>
	private bool				m_EffectWaitFlag = false;
	private bool				m_SuccessFlag = false;
	// 箱のスプライト
	private GameObject[,]		m_ChestBox = new GameObject[4,4];

	/// <summary>
	/// Countdown to the next random arm animation while the planning page waits.
	/// </summary>
	private float m_NyaskoArmTime = 0.0f;

	/// <summary>
	/// Resets the machine to READY on the cover page. It wipes timers, bits, locks and the
	/// character list, switches every page, particle and the torso off, then turns only the cover
	/// back on. It reads m_SeasonSpriteList, so Awake must build those lists first.
	/// </summary>
	void Clear()
	{
		StopBGM();

		m_State = STATE.READY;
		m_Season = SEASON.COVER;
		m_OldSeason = SEASON.NUM;
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		m_NowSeasonList = null;
		m_OldSeasonList = null;
		m_LockRefCount = 0;
		m_EffectWaitFlag = false;
		m_SuccessFlag = false;
		m_NyaskoArmTime = 0.0f;
		m_SmokeList.Clear();
		m_CharaList.Clear();
		
		SetActiveChestBox(false);

		for(int i=0;i<(int)SEASON.NUM;i++){
			SetPageActive(false,(SEASON)i);
		}
		for( int i = 0 ; i < m_SeasonParticleList.Length ; i++ ){
			if( m_SeasonParticleList[i] != null ){
				foreach( ParticleEmitter emitter in m_SeasonParticleList[i] ){
					emitter.emit = false;
				}
			}
		}
		
		if(torso != null){
			torso.Clear();
		}
		
		SetPageActive(true,SEASON.COVER);
		m_NowSeasonList = m_SeasonSpriteList[(int)m_Season];
	}

	public void NyaskoArmAnim()
	{
		if( nyaskoArmAnim != null )
		{
			nyaskoArmAnim.Play("APPARELNYANKOBOOK_Nyasko_Arm");
		}
	}

	/// <summary>
	/// Sets the page active.
	/// </summary>
	/// <param name="act">jokenntaiou</param>
	/// <param name="season">Season.</param>
	public void SetPageActive(bool act,SEASON season)
	{
		// A season with no matching object is ignored, so a short seasonObjs array leaves those
		// pages untouched.
		if(seasonObjs.Length <= (int)season) return;

		// Activating a page resets the torso first and then shows what that page needs; reaching
		// COMPLETION rolls torso.Result and keeps the outcome for CheckSuccessFlag.
		if(act){
			torso.Clear();
			if(season == SEASON.MEASUREMENT){
				torso.Measure();
			}
			if(season == SEASON.CREATE){
				torso.HalfWay();
			}
			if(season == SEASON.COMPLETION){
				m_SuccessFlag = false;
				if(torso.Result()){
					m_SuccessFlag = true;
				}
			}
		}
		
		seasonObjs[(int)season].SetActive(act);
		SeasonParticleActive( season , act );
	}

	public bool IsEffectWaitFlag()
	{
		return m_EffectWaitFlag;
	}

	/// <summary>
	/// Does nothing for a season whose list is null. Otherwise it sets the sign of each animator's
	/// rotation axis z, random force x and force x from IsTurned, then starts or stops emission.
	/// For example, a force.x of 2 becomes -2 when not turned and 2 when turned.
	/// </summary>
	private void SeasonParticleActive( SEASON season , bool act )
	{
		if( m_SeasonParticleList[(int)season] != null ){
			foreach( ParticleEmitter emitter in m_SeasonParticleList[(int)season] ){
				ParticleAnimator particleAnimator = emitter.GetComponent<ParticleAnimator>();
				if( particleAnimator != null )
				{
					Vector3 wra = particleAnimator.worldRotationAxis;
					if( IsTurned() ){
						wra.z = -Mathf.Abs(wra.z);
					}
					else{
						wra.z = Mathf.Abs(wra.z);
					}
					particleAnimator.worldRotationAxis = wra;

					wra = particleAnimator.rndForce;
					if( IsTurned() ){
						wra.x = -Mathf.Abs(wra.x);
					}
					else{
						wra.x = Mathf.Abs(wra.x);
					}
					particleAnimator.rndForce = wra;

					wra = particleAnimator.force;
					if( IsTurned() ){
						wra.x = Mathf.Abs(wra.x);
					}
					else{
						wra.x = -Mathf.Abs(wra.x);
					}
					particleAnimator.force = wra;
				}
				emitter.emit = act;
			}
		}
	}

	/// <summary>
	/// Returns the first entry of the given type; an index other than -1 must also match. For
	/// example, WAIT with index 2 skips WAIT entries whose index is 0 or 1. Returns null when
	/// nothing matches.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type,int index = -1)
	{
		for(int i=0;i<routeParam.Length;i++){
			if(routeParam[i].type == type){
				if(routeParam[i].index == index && index != -1){
					return routeParam[i];
				}else{
					if(index == -1){
						return routeParam[i];
					}
				}
			}
		}
		return null;
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints); 
	}

	protected override void Awake()
	{
		base.Awake();

		// Fills the 4 by 4 drawer grid from the children Chest/1/Drawer1 through Chest/4/Drawer4
		// under Page3.
		for(int i = 0 ; i < 4 ; i++ ){
			for(int j = 0 ; j < 4 ; j++ ){
				m_ChestBox[i,j] = base.transform.FindChild( "SpriteRoot/Base/Page3/Chest/"+(i+1)+"/Drawer"+(j+1) ).gameObject;
			}
		}

		// スプライトのリストを作る
		for(int i=0;i<seasonObjs.Length;i++){
			m_SeasonSpriteList[i] = new List<exSprite>();

			List<exSprite> spriteList = new List<exSprite>();
			GetSprite(spriteList,seasonObjs[i].transform);
			if(spriteList != null){
				for(int j=0;j<spriteList.Count;j++){
					m_SeasonSpriteList[i].Add(spriteList[j]);
				}
			}

			if(i == 0){
				seasonObjs[i].SetActive(true);
			}else{
				seasonObjs[i].SetActive(false);
			}
		}
		
		Clear();	
	}

	/// <summary>
	/// Walks the descendants of trans depth-first, appending exSprite components to list; trans
	/// itself is not checked.
	/// </summary>
	private void GetSprite(List<exSprite> list,Transform trans)
	{
		Transform child = null;
		exSprite sprite = null;
		for(int i=0;i<trans.childCount;i++){
			child = trans.GetChild(i);
			if(child != null){
				sprite = child.GetComponent<exSprite>();
			}
			if(sprite != null){
				list.Add(sprite);
			}
			
			GetSprite(list,child);
		}
	}

	/// <summary>
	/// Clamps val into 0..1, so 1.3 becomes 1, and changes only the alpha of each sprite, keeping
	/// its colour.
	/// </summary>
	private void SetSeasonAlpha(List<exSprite> list,float val)
	{
		if(list == null) return;

		Color col = Color.white;

		if(val > 1f) val = 1f;
		if(val < 0f) val = 0f;

		for(int i=0;i<list.Count;i++){
			col = list[i].color;
			col.a = val;
			list[i].color = col;
		}
	}

	/// <summary>
	/// Changes the page.
	/// </summary>
	/// <param name="season">Season.</param>
	public void ChangePage(SEASON season)
	{
		// The page being left is restored to full opacity, then the new page is switched on at
		// alpha 0. m_Season changes last, so m_OldSeason and m_OldSeasonList still hold the
		// previous page, and callers set the final alphas themselves.
		SetSeasonAlpha(m_NowSeasonList,1f);
		
		m_OldSeason = m_Season;
		m_OldSeasonList = m_SeasonSpriteList[(int)m_Season];

		m_NowSeasonList = m_SeasonSpriteList[(int)season];
		
		SetPageActive(true,season);
		SetSeasonAlpha(m_NowSeasonList,0f);

		m_Season = season;
	}

	protected override void OnChangePosition(){
		Clear();
    }
	protected override void OnChangeTurn(){
		Clear();
    }

	/// <summary>
	/// Clears the caller's slot bits and drops the character; the lock count is left unchanged.
	/// </summary>
	public void Finish(int useFlag,Character chara,int index){
		m_Used &= ~useFlag;
		
		if(m_CharaList.Contains(chara)){
			m_CharaList.Remove(chara);
		}
	}

	public bool IsState(STATE check){
		if(m_State == check) return true;

		return false;
	}

	protected override Param IsUsable(Character chara){
		if(!IsState(STATE.WAIT1)) return null;

        // 顔からの距離
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
        // Returns at the first free slot within range, and only x and y count toward the distance.
        // For example, with m_Used 0b101 and slot 1 in range, flag is 2 and m_Used becomes 0b111.
        for (int i = 0; i < entryPoints.Length; ++i)
        {
			int target = i;

			Vector3 entPos = RevisionTurn(entryPoints[target]);
			int flag = 1 << target;
			if( (flag & m_Used) != 0 ) continue;

            Vector3 diff = entPos - charaPos;
			Vector2 toEntPos = new Vector2( diff.x , (entPos - charaPos).y );
			float pos_len = toEntPos.sqrMagnitude;

            // 2m以内で探索
            if (pos_len > 11.0f){
				// 11 is a squared distance, about 3.3 units. A free slot out of range is skipped.
				continue;
			}
			
			m_Used |= flag;
			
			RoutineParam rt = new RoutineParam();

			rt.season = SEASON.COVER;
			rt.index = target;
			rt.useFlag = flag;
			rt.entryPoint = TransformPoint(entryPoints[target]);
			rt.actionType = ActionType.WAIT;
			rt.param = GetRouteParam(rt.actionType,target);
			
			if(m_CharaList.Contains(chara) == false){
				m_CharaList.Add(chara);
			}
			
			// Each accepted character adds one lock, which must be released through
			// DecLockRefCount before WAIT1 can turn the page.
			AddLockRefCount();
			
			return CreateParam(CharacterState.Decoparts_ApparelNyankoBook, rt);
		}
        return null;
    }

	public void AddLockRefCount()
	{
		m_LockRefCount++;
	}
	public void DecLockRefCount()
	{
		if(m_LockRefCount > 0){
			m_LockRefCount--;
		}
	}

	public override void TapAction(){
		base.TapAction();
	}

	protected override void Update ()
	{
		base.Update ();

		// While objManager reports not fixed, the book is reset every frame and no state runs.
		if( objManager.IsFixed() == false ){
			Clear();
			return;
		}


		switch(m_State){
		case STATE.READY:
			ExecStateReady();
			break;
		case STATE.WAIT1:
			ExecStateWait1();
			break;
		case STATE.WAIT2:
			ExecStateWait2();
			break;

		case STATE.WAIT3:
			ExecStateWait3();
			break;

		case STATE.IN:
			ExecStateIn();
			break;
		case STATE.OUT:
			ExecStateOut();
			break;

		case STATE.CHANGE0:
			ExecStateChange0();
			break;
		case STATE.CHANGE1:
			ExecStateChange1();
			break;
		case STATE.CHANGE2:
			ExecStateChange2();
			break;
		case STATE.END:
			ExecStateEnd();
			break;
		}
	}

	private void ExecStateReady()
	{
		m_State = STATE.WAIT1;
	}

	private void ExecStateWait1()
	{
		if(m_Used != 0){
			if(m_PrevUsed != m_Used){
				m_WaitTime = 0f;
			}
			m_PrevUsed = m_Used;
			m_WaitTime += Time.deltaTime;

			int usedNum = 0;
			
			for(int i=0;i<entryPoints.Length;i++){
				// Builds the mask of all slots, so three entry points give 0b111; the & 0x1f keeps
				// the shift count under 32.
				usedNum |= (1 << (i & 0x1f));
			}

			// The cover turns to PLANING 4 seconds after the last join or leave, or at once when
			// every slot is taken, but only when no locks are outstanding.
			if(m_WaitTime >= 4f || m_Used == usedNum){
				// めくる
				if(m_LockRefCount <= 0){
					if(smokeParticle != null){
						smokeParticle.Emit();
					}
					SEASON nextSeason = m_Season + 1;
					ChangePage(nextSeason);

					SetSeasonAlpha(m_OldSeasonList,0f);
					SetSeasonAlpha(m_NowSeasonList,1f);

					PlayBGM(true);

					m_WaitTime = 0f;
					m_State = STATE.WAIT2;
				}
			}
		}else{
			// 誰もいないよ
		}
	}
	private void ExecStateWait2()
	{
		m_WaitTime += Time.deltaTime;
		// One second after the turn, the cover is hidden and characters are told to act for the
		// planning page.
		if(m_WaitTime >= 1f){
			// 見開きページにする
			SetPageActive(false,m_OldSeason);
			ChangePrivateState(ActionType.PLANING , m_Season );

			m_WaitTime = 0f;

			m_State = STATE.WAIT3;
		}
	}

	private void ExecStateWait3()
	{
		Debug.LogError( "m_Season " + m_Season );

		// On the planning page, the arm animation replays every 0.5 to 2 seconds until all locks
		// are released.
		if(m_Season == SEASON.PLANING)
		{
			m_NyaskoArmTime -= Time.deltaTime;
			if( m_NyaskoArmTime <= 0.0f )
			{
				m_NyaskoArmTime = Random.Range(0.5f,2.0f);
				NyaskoArmAnim();
			}
		}

		if(m_LockRefCount <= 0){
			m_NyaskoArmTime = 0.0f;
			m_State = STATE.IN;
		}

	}

	private void ExecStateIn()
	{
		if(m_Used != 0){
			if(m_PrevUsed != m_Used){
				m_WaitTime = 0f;
			}
			m_PrevUsed = m_Used;
			m_WaitTime += Time.deltaTime;


			// Once 4 seconds pass with no join or leave and no locks, the machine moves to OUT;
			// only the completion page sends characters EXIT first.
			if(m_WaitTime >= 4f && m_LockRefCount <= 0){
				if(m_Season != SEASON.COMPLETION){
					// 制作　
				}else{
					// 退出！
					ChangePrivateState(ActionType.EXIT,SEASON.NUM);
				}

				m_WaitTime = 0f;
				m_State = STATE.OUT;
			}
		}else{
			// 誰もいないよ
		}
	}

	private void ExecStateOut()
	{
		if(m_LockRefCount <= 0){
			m_State = STATE.CHANGE1;
		}
	}

	private void ExecStateChange0()
	{
		m_State = STATE.CHANGE1;
	}
	/// <summary>
	/// Starts the closing smoke and a 0.5 second delay that ExecStateChange2 counts down.
	/// </summary>
	private void ExecStateChange1()
	{
		if(smokeParticle != null){
			smokeParticle.Emit();
		}
		m_EffectWaitFlag = true;
		m_WaitTimeMax = 0.5f;	
		m_State = STATE.CHANGE2;
	}

	private void ExecStateChange2()
	{
		m_WaitTime += Time.deltaTime;
		if(m_WaitTime >= m_WaitTimeMax){
			m_WaitTime = m_WaitTimeMax;
		}
		if(m_WaitTime >= m_WaitTimeMax){
			m_WaitTime = 0f;

			bool addCharaAction = true;
			// Stepping past COMPLETION wraps to COVER: COMPLETION + 1 equals SEASON.NUM, so the
			// book returns to its cover, sends no page action and later sends characters END.
			SEASON nextSeason = m_Season + 1;
			if((int)nextSeason >= (int)SEASON.NUM){
				addCharaAction = false;
				nextSeason = SEASON.COVER;
			}

			// 表紙に戻すよ
			ChangePage(nextSeason);

			if(addCharaAction && (int)nextSeason != (int)SEASON.COVER){
				ChangePrivateState(ActionType.NUM, nextSeason);
			}
			
			SetSeasonAlpha(m_OldSeasonList,0f);
			SetSeasonAlpha(m_NowSeasonList,1f);
			SetPageActive(false,m_OldSeason);

			// A new inner page goes back to IN; the cover goes to END, which waits for all slots
			// to free.
			if((int)m_Season != (int)SEASON.COVER){
				m_EffectWaitFlag = false;
				m_State = STATE.IN;
			}else{
				ChangePrivateState(ActionType.END, SEASON.NUM);
				m_State = STATE.END;
			}
		}
	}
	private void ExecStateEnd()
	{
		if(m_Used == 0){
			Clear();
		}else{
			// いるよ
		}
	}

	/// <summary>
	/// Only characters currently in the book's character state are notified, and each one adds one
	/// lock.
	/// </summary>
	private void ChangePrivateState(ActionType type,SEASON season = SEASON.NUM)
	{
		CharacterState_Decoparts_ApparelNyankoBook chara = null;
		for(int i=0;i<m_CharaList.Count;i++){
			chara = m_CharaList[i].CurrentState as CharacterState_Decoparts_ApparelNyankoBook;
			if(chara != null){
				AddLockRefCount();
				chara.ChangePrivateState(type,season);
			}
		}
	}

	public bool CheckSuccessFlag()
	{
		return m_SuccessFlag;
	}

	public void EmitButtonParticle()
	{
		StartCoroutine( EmitButtonParticle( 0.5f ) );
	}

	private IEnumerator EmitButtonParticle( float time )
	{
		yield return new WaitForSeconds( time );

		for( int i = 0 ; i < buttonParticle.Length ; i++ )
		{
			if( buttonParticle[i] != null )
			{
				buttonParticle[i].Emit();
			}
		}

		yield return null;
	}

	public void SetActiveChestBox(bool act)
	{
		for(int i = 0 ; i < 4 ; i++ ){
			for(int j = 0 ; j < 4 ; j++ ){
				if( m_ChestBox[i,j] != null ){
					m_ChestBox[i,j].SetActive( act );
				}
			}
		}
	}
	/// <summary>
	/// x and y must be 0..3, the bounds of m_ChestBox.
	/// </summary>
	public void SetActiveChestBox(int x , int y , bool act)
	{
		if( m_ChestBox[x,y] != null ){
			m_ChestBox[x,y].SetActive( act );
		}
	}
}
