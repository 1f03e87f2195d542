/*
 * Runs a one-slot decoration that a character can claim, while it keeps rocking a set of balloon
 * animations back and forth. A coroutine is restarted from both Awake and OnEnable. Each frame it
 * calls OnSwing and then steps a small DEFAULT/ACTIVE/END state machine, whose ACTIVE branch
 * counts down m_activeTime seconds. IsUsable claims the single use bit in m_useBit when a
 * character is close enough. Finish clears that bit and, once no bit is left, resets the state and
 * the timer. StartDeco, ReleaseDeco and IsStateEnd let outside code drive the state and poll it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class BearBalloonStump : DecopartsManager {
	// @Override 
	protected override void Awake(){
		base.Awake();
		// Clearing the claim bits before InitState means the object starts with its slot free.
		this.m_useBit = 0;
		this.InitState();
	}

	void OnEnable()
	{
		// Deactivating the GameObject stops its coroutines, so the swing loop is restarted here
		// and the state goes back to DEFAULT.
		InitState();
	}

	void Start(){
		// Each balloon gets a random swing amplitude in degrees and a random starting direction.
		// Random.Range(0, 100) yields 0 to 99, so "> 50" is true for 49 of the 100 values.
		for( int i=0; i<this.m_SwingList.Length; ++i ){
			this.m_SwingList[i] = UnityEngine.Random.Range(this.m_MinSwing, this.m_MaxSwing);
			this.m_RFlag[i] = UnityEngine.Random.Range(0, 100) > 50;
		}
	}

	public override void TapAction(){
		for( int i=0; i<this.ObjectAnimations.Length; ++i ){
			this.ObjectAnimations[i].Play("BalloonWagonAnimationTap");
		}
	}

	void InitState(){
		this.ResetAll();
		// On first activation both Awake and OnEnable run InitState. Stopping first keeps only one
		// loop alive; two loops would swing every balloon at double speed.
		StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}

	// @Override 
	public override bool IsBusy(){
		return (!(0 == m_useBit));
	}
	// @Override 
	public override bool IsAllBusy(){
		// BIT_ALL equals 1, so the object is all busy as soon as its one slot is claimed.
		return ((m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL);
	}
	// @Override 
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		// An entry point index maps to bit 1 << index, so index 0 checks bit 1.
		int i = (1 << entryPointIndex);
		return ((m_useBit & i) == i);
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	public void StartDeco(){
		this.m_state = State.ACTIVE;
	}
	
	/// <summary>
	/// 解放処理
	/// </summary>
	public void ReleaseDeco(){
		this.m_state = State.DEFAULT;
	}
	
	/// <summary>
	/// 終了状態か
	/// </summary>
	public bool IsStateEnd(){
		return (this.m_state == State.END);
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	IEnumerator OnUpdate(){
		// The swing runs every frame in every state; only the timer logic depends on m_state.
		while(true){
			this.OnSwing();
			
			switch(this.m_state){
			case State.DEFAULT:		this.OnDefault();		break;
			case State.ACTIVE:		this.OnActive();		break;
			}
			
			yield return null;
		}
	}

	void OnSwing(){
		// Every balloon moves by deltaTime / m_SwingSpeed degrees per frame, and the same amount
		// is added to its travel sum. With m_SwingSpeed 1, a balloon turns one degree per second,
		// so an amplitude of 15 takes 15 seconds before it reverses.
		for( int i=0; i<this.m_DeltaTimeList.Length; ++i ){
			this.m_DeltaTimeList[i] = Time.deltaTime / this.m_SwingSpeed;

			this.m_SumDeltaTimeList[i] += Time.deltaTime / this.m_SwingSpeed;
		}

		for( int i=0; i<this.ObjectAnimations.Length; ++i ){
			float oldAngle = this.ObjectAnimations[i].transform.localEulerAngles.z;
			float delta = (this.m_RFlag[i]) ? this.m_DeltaTimeList[i] : -this.m_DeltaTimeList[i];
			// Only the z rotation is kept; x and y are forced to zero on each write.
			this.ObjectAnimations[i].transform.localEulerAngles = new Vector3( 0, 0, oldAngle + delta );


			// When the travel sum passes the amplitude, the direction flips. After two flips, one
			// swing out and one swing back, the balloon is near its starting angle, and only then
			// is a new amplitude drawn.
			if( this.m_SumDeltaTimeList[i] > this.m_SwingList[i] ){
				this.m_SumDeltaTimeList[i] = 0.0f;
				this.m_RFlag[i] = !this.m_RFlag[i];

				this.m_TurnCount[i] += 1;

				if(2 == this.m_TurnCount[i]){
					this.m_TurnCount[i] = 0;

					this.m_SwingList[i] = UnityEngine.Random.Range(this.m_MinSwing, this.m_MaxSwing);
				}
			}
		}
	}

	/// <summary>
	/// アイドル時の処理
	/// </summary>
	void OnDefault(){
	}
	
	/// <summary>
	/// 演出時の処理
	/// </summary>
	void OnActive(){	
		// タイマー減算
		m_timer -= Time.deltaTime;
		// END persists until ReleaseDeco or ResetAll. The timer is refilled only in ResetAll, so a
		// StartDeco after ReleaseDeco alone resumes from the leftover time.
		if( m_timer <= 0.0f ){
			// 終了
			this.m_state = State.END;
		}
	}

	void ResetAll(){
		this.m_state = State.DEFAULT;
		
		ResetTimer();
	}

	void ResetTimer(){
		this.m_timer = this.m_activeTime;
	}

	// @Override
	public override Vector3[] GetEntryPoints(){
		// The single entry point is wrapped in an array and turned to match the object's current
		// facing.
		return RevisionTurn( new Vector3[1]{m_EntryPoint} );
	}

	// @Over
	public override bool IsAnimationEnable() {
		return !IsAllBusy() ? true : false;
	}

	/// <summary>
	/// 使用終了
	/// </summary>
	public void Finish(ActionType _type){
		// Expects an action index such as CUSTOMER_00 (0), which clears bit 1. Passing a BIT_
		// value would shift by that value instead.
		this.m_useBit &= ~(1 << (int)_type);
		if(0 == this.m_useBit){
			this.ResetAll();
		}
	}

	// @Over
	protected override Param IsUsable(Character chara) {
		// The distance test is done in the parent's local space against the turned entry point.
		// The bit is set before the parameters are built, so a second caller in the same frame
		// sees the slot as busy.
		if (IsAllBusy()) return null;
		// 範囲チェック
		Vector3 tmp_chara_p = chara.transform.localPosition - transform.localPosition;
		Vector3 tmp_entor_p = RevisionTurn(m_EntryPoint);

		// 量
		Vector3 dist = tmp_entor_p - tmp_chara_p;
		// 範囲外
		if(ENTRY_DISTANCE_LIMIT_SQR < dist.sqrMagnitude) return null;


		// 使用可能なアクションを探す
		ActionType action = GetFreeAction();

		// 空きなし（基本的にあり得ない）
		if(action == ActionType.MAX) return null;

		// ビット立てる
		this.m_useBit |= 1 << (int)action;

		// パラメータ生成
		RoutineParam param = new RoutineParam();
		param.entryPoint = tmp_entor_p;
		param.sitPoint = RevisionTurn(m_SitPoint);
		param.standPoint = RevisionTurn(m_StandPoint);	
		param.type = action;

		return CreateParam(CharacterState.Decoparts_BearBalloonStump, param);
	}
	
	/// <summary>
	/// The dictionary maps a bit mask to its action index. Ordering the keys by fresh GUIDs
	/// shuffles them, but with a single entry the result is either CUSTOMER_00 or MAX.
	/// </summary>
	public ActionType GetFreeAction(){
		if ( !(IsFreeAction(ActionType.BIT_CUSTOMER_00)) ) return ActionType.MAX;
		
		// XOR乱数化用Dictionary
		var randomDict = new Dictionary<int, int>(){
			{ 1, (int)ActionType.CUSTOMER_00 },
		};
		var randomKeys = randomDict.Keys.OrderBy(key => Guid.NewGuid()).ToList();		// ※.NET3.5でのshuffle
		
		foreach (int key in randomKeys) {
			if ( IsFreeAction((ActionType)key) ) return (ActionType)(randomDict[key]);
		}
		return ActionType.MAX;
	}



	bool IsFreeAction(ActionType _typeBit){
		// A mask counts as taken only if every one of its bits is set in m_useBit.
		return !((this.m_useBit & ((int)_typeBit)) == ((int)_typeBit));
	}

	/// <summary>
	/// All points here are already turned. bearBalloon is not filled in by IsUsable.
	/// </summary>
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 standPoint;
		public Vector3 sitPoint;
		public ActionType type;
		public GameObject bearBalloon;
	}

	// 訪問アクション定義
	public enum ActionType{
		CUSTOMER_00,
		/// <summary>
		/// BIT_CUSTOMER_00 is 1 &lt;&lt; 0 = 1. MAX is the "no free action" result.
		/// </summary>
		BIT_CUSTOMER_00		= ( 1 << CUSTOMER_00 ),
		BIT_ALL				= BIT_CUSTOMER_00,
		MAX					= 2,
	}

	// 演出状態
	enum State{
		DEFAULT= 0,
		ACTIVE,
		END,
	}
	// ベンチの入口
	[SerializeField]
	Vector3 m_EntryPoint;
	// 猫が座るワールド座標
	[SerializeField]
	Vector3 m_SitPoint;	
	// 子供が座るワールド座標
	[SerializeField]
	Vector3 m_StandPoint;	
	// 状態
	State m_state;
	// 使用フラグ
	int m_useBit;
	// 持続時間
	float m_timer;
	[SerializeField]
	float m_activeTime = 18.0f;



	/// <summary>
	/// OnSwing indexes m_RFlag, m_SwingList, m_SumDeltaTimeList and m_TurnCount by animation index,
	/// so this array must not be longer than those arrays.
	/// </summary>
	public Animation[] ObjectAnimations = new Animation[7];


	[SerializeField]
	float m_MaxSwing = 20.0f;
	[SerializeField]
	float m_MinSwing = 10.0f;
	[SerializeField]
	float m_SwingSpeed = 1.0f;

	/// <summary>
	/// Per-balloon amplitude, redrawn after every second direction change.
	/// </summary>
	float[] m_SwingList = new float[7];

	float[] m_DeltaTimeList = new float[7];
	/// <summary>
	/// Degrees travelled since the last direction change, and the count of changes since the
	/// amplitude was drawn.
	/// </summary>
	float[] m_SumDeltaTimeList = new float[7];
	bool[] m_RFlag = new bool[7];
	int[] m_TurnCount = new int[7];


}
