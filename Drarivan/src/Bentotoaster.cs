/*
 * Drives a toaster gag. A character reaching a free entry point claims a sit slot, and outside
 * calls then walk the toaster through states that Update advances each frame. ReqVisibleBread
 * fades the bread sprite in. ReqInsert plays the toaster clip and the button press, then fades the
 * cat sprite in during BURN until WAIT_SHOT. ReqShot plays the cat clip with a sound and the
 * button release; after that clip ends and two more seconds pass, CAT fades the cat out and Clear
 * returns to READY. New claims are accepted only in READY, and moving or turning the decoration
 * also calls Clear.
 */
using UnityEngine;

/// @class Bentotoaster
/// 弁当パン演出
public class Bentotoaster : DecopartsManager
{	
    public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public float sitTime;
		public float actionMinTime;		///< 次の演出までの最小時間
		public float actionMaxTime;		///< 次の演出までの最大時間
		public float sleepingMinTime;	///< 次の演出までの最小時間
		public float sleepingMaxTime;	///< 次の演出までの最大時間
		public int useMask;
	}
	
	[SerializeField]
	Vector3[] m_EntryPoints;			///< ベンチの入口

	[SerializeField]
	Vector3[] m_SitPoints;				///< 猫が座るワールド座標

	// 演出に使用するアニメを設定
	public Animation Toaster1Anim;	// パン出現アニメ
	public Animation Toaster2Anim;	// 猫アニメ
	public Animation ToasterButtonAnim;	// ボタンアニメ

	[SerializeField]
	float m_ActionMinTime = 30.0f;		///< 次の演出までの最小時間
	[SerializeField]
	float m_ActionMaxTime = 60.0f;		///< 次の演出までの最大時間

	[SerializeField]
	float m_SitTime = 0.8f;				///< アニメーション繰り返し回数
	
	/// <summary>
	/// One bit per sit point; bit 1 &lt;&lt; i is set while point i is in use.
	/// </summary>
	private int			sits;
	
	// 状態一覧
	private enum STATE
	{
		READY = 0,
		VISIBLE_BREAD,		// パン出現開始
		INSERT,				// パン挿入	
		BURN,				// パン焼く
		WAIT_SHOT,			// パン出現
		SHOT,				// 放り投げ開始
		CAT,				// 猫出現
		NUM,
	}
	/// <summary>
	/// Only READY accepts new users, and WAIT_SHOT has no per-frame work, so it waits for ReqShot.
	/// </summary>
	private STATE state;

	
	private CharacterState changeState = CharacterState.Decoparts_Bentotoaster;// 状態が変わる正確なタイミングを知りたい場合
	
	private float		elapsedTime;	// 演出用タイマー
	/// <summary>
	/// Sets the length of both the BURN fade-in and the CAT fade-out. ReqInsert overwrites it, and
	/// Clear sets it to 2 once the cycle ends.
	/// </summary>
	private float		elapsedTimeMax = 1.0f;	// 演出用タイマー最大

	private bool elapsedFlag;
	
	
	// @Override
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn( this.m_EntryPoints );
	}
	
	// @Override
	public override bool IsBusy(){
		return (!(0 == this.sits));
	}
	
	// @Override
	public override bool IsAllBusy(){
		// With two sit points, the mask is 3, and any higher bits in sits are ignored.
		int tmp_bit = ((1 << m_SitPoints.Length) - 1);				// 座る場所の数分のビットを立てる
		return ((this.sits & tmp_bit) == tmp_bit);
	}
	
	// @Override
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		return ((this.sits & (1 << entryPointIndex)) != 0);
	}
	
	// @Override
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	
	/// <summary>
	/// 座る場所の使用終了
	/// </summary>
	/// <param name="useMask">設定した時の使用マスク</param>
	public void Finish(int useMask)
	{
		this.sits &= ~useMask;		// ビットを落とす（同じ使用マスク以外変わってないのでifつけない）
	}


	////////////////////////////////////////////////////////////
	//============== INSPECTOR コンポーネント初期化 ==============//
	////////////////////////////////////////////////////////////
	// @Override
	protected override void Awake(){
		base.Awake();
		
		this.sits = 0;	// ビット初期化
	}
	
    
	
	////////////////////////////////////////////////////////////
	//============== DecopartsManager オーバーライド関数 ==============//
	////////////////////////////////////////////////////////////
	// @Override
	protected override Param IsUsable (Character chara) {
		// 空いてない
		if(IsAllBusy()) return null;
		
		// ボタンを押していない
		if(state != STATE.READY) return null;

		
		// 範囲チェック
		Vector3 tmp_chara_p = chara.transform.localPosition - transform.localPosition;
		
		for(int i = 0; i < m_EntryPoints.Length; ++i){
			Vector3 tmp_entor_p = RevisionTurn( m_EntryPoints[i] );
			
			// 一つの項目（列単位）を使っているかチェック ※同じフラグを特異の利用先で使っていることもあるので、使用先ごとに判断する
			int tmp_useMask = (1 << i);
			// Points are tried in array order, and a claimed point is skipped.
			if(0 != (this.sits & tmp_useMask)) continue;
			
			
			// 量
			Vector3 tmp_dist = tmp_entor_p - tmp_chara_p;
			
			// 範囲チェック
			if(ENTRY_DISTANCE_LIMIT_SQR < tmp_dist.sqrMagnitude) continue;	// 範囲外
			
			// パラメータ生成
			RoutineParam tmp_param = new RoutineParam();
			tmp_param.entryPoint = tmp_entor_p;
			tmp_param.sitTime = this.m_SitTime;
			tmp_param.sitPoint = RevisionTurn( this.m_SitPoints[i] );
			tmp_param.useMask = tmp_useMask;
			tmp_param.actionMinTime = this.m_ActionMinTime;
			tmp_param.actionMaxTime = this.m_ActionMaxTime;
			
			// ビットを立てる
			this.sits |= tmp_param.useMask;
			
			return CreateParam(this.changeState, tmp_param);
		}
		
		return null;
	}
	
	// @Override
	protected override void OnChangePosition() {
		Clear();
	}
	
	// @Override
	protected override void OnChangeTurn() {
		Clear();
	}
	
	// アニメクリア
	private void Clear() {
		// parentAnimation になぜか CatAnimationがまとめられている
		// CatAnimation のTIME情報が最後の位置で終了している状態なので,強制的に初期化
		if (Toaster2Anim != null) {
			// Setting normalizedTime to 0 and speed to 0 and then calling Play freezes each clip
			// on its first frame while the sprites are hidden.
			SetAlpha(Toaster2Anim, 0.0f);
			Toaster2Anim["BentotoasterCat"].normalizedTime = 0f;
			Toaster2Anim["BentotoasterCat"].normalizedSpeed = 0f;
			Toaster2Anim["BentotoasterCat"].speed = 0f;
			Toaster2Anim.Play();
		}

		if (Toaster1Anim != null) {
			SetAlpha(Toaster1Anim, 0.0f);
			Toaster1Anim["Bentotoaster"].normalizedTime = 0f;
			Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
			Toaster1Anim["Bentotoaster"].speed = 0f;
			Toaster1Anim.Play();
		}

		if (ToasterButtonAnim != null) {
			ToasterButtonAnim["BentotoasterDown"].normalizedTime = 0f;
			ToasterButtonAnim["BentotoasterDown"].normalizedSpeed = 0f;
			ToasterButtonAnim["BentotoasterDown"].speed = 0f;
			ToasterButtonAnim.Play("BentotoasterDown");
		}

		// This is the end of every cycle, and it is also what repositioning or turning calls, so
		// those cut any running show short.
		elapsedTime = 0.0f;
		elapsedTimeMax = 2.0f;
		elapsedFlag = false;
		state = STATE.READY;
	}

	public void SetAlpha(Animation anim, float val) {
		if (anim != null) {
			// The alpha is written to an exSprite on the same GameObject as the Animation. Values
			// above 1 are clamped, but values below 0 are passed through.
			var sprite = anim.GetComponent<exSprite>();
			if (sprite != null) {
				if (val >= 1.0f) val = 1.0f;
				sprite.color = new Color(1.0f, 1.0f, 1.0f, val);
			}
		}
	}

	// ボタンアニメを切り替える
	private void PlayButton(string anim) {
		if (ToasterButtonAnim != null) {
			// The button clip is rewound and played at normal speed.
			ToasterButtonAnim[anim].normalizedTime = 0f;
			ToasterButtonAnim[anim].normalizedSpeed = 0f;
			ToasterButtonAnim[anim].speed = 1f;
			ToasterButtonAnim.Play(anim);
		}

	}

	/// <summary>
	/// パンが出現することをリクエスト
	/// </summary>
	public void ReqVisibleBread() {
		elapsedTime = 0.0f;
		state = STATE.VISIBLE_BREAD;
	}

	/// <summary>
	/// パンを挿入 ー＞ 焼き開始 ー＞ 食べるまでのアニメ開始
	/// </summary>
	public void ReqInsert(float time) {
		// time becomes the BURN fade-in length; for example, 3 makes the cat reach full alpha
		// after 3 seconds.
		elapsedTimeMax = time;
		PlayToasteAnim();
		PlayButton("BentotoasterDown");
		state = STATE.INSERT;
	}

	/// <summary>
	/// パンが出現
	/// </summary>
	private void ExecVisibleBread() {
		// The bread alpha ramps from 0 to 1 over ENTRY_DISTANCE_LIMIT_SQR seconds and then holds.
		// This state never leaves by itself; it waits for ReqInsert.
		elapsedTime += Time.deltaTime;
		if (elapsedTime > ENTRY_DISTANCE_LIMIT_SQR) elapsedTime = ENTRY_DISTANCE_LIMIT_SQR;
		
		SetAlpha(Toaster1Anim, elapsedTime / ENTRY_DISTANCE_LIMIT_SQR);
	}

	/// <summary>
	/// パンを挿入
	/// </summary>
	private void ExecInsert() {
		SetAlpha(Toaster1Anim, 1f);

		// Alpha is held at 1 every frame until the toaster clip has played to its end.
		if (Toaster1Anim["Bentotoaster"].normalizedTime >= 1f) {
			elapsedTime = 0.0f;
			state = STATE.BURN;
		}
	}

	/// <summary>
	/// パン焼き
	/// </summary>
	private void ExecBurn() {
		elapsedTime += Time.deltaTime;

		if (elapsedTime > elapsedTimeMax) elapsedTime = elapsedTimeMax;

		// With elapsedTimeMax 3, the cat alpha is 0.5 at 1.5 seconds. At 3 seconds the bread
		// sprite is hidden and the state stops advancing until ReqShot.
		SetAlpha(Toaster2Anim, elapsedTime / elapsedTimeMax);

		if (elapsedTime >= elapsedTimeMax) {
			
			SetAlpha(Toaster1Anim, 0f);
			state = STATE.WAIT_SHOT;
		}
	}

	/// <summary>
	/// 食べるまでのアニメ開始
	/// </summary>
	public void ReqShot() {
		elapsedTime = 0.0f;
		
		SoundManager.GetInstance().Play(SoundManager.SE.TOASTER, -1);
		
		PlayToasteCatAnim();
		PlayButton("BentotoasterUp");
		state = STATE.SHOT;
	}
	

	/// <summary>
	/// 食べるまでのアニメ
	/// </summary>
	private void ExecShot() {
		// Nothing happens until the cat clip finishes. Then two more seconds pass before the
		// toaster clip is frozen on its first frame.
		if (Toaster2Anim["BentotoasterCat"].normalizedTime >= 1f) {
			
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= 2.0f) {
				elapsedTime = 0f;

				if (Toaster1Anim != null) {
					Toaster1Anim["Bentotoaster"].normalizedTime = 0f;
					Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
					Toaster1Anim["Bentotoaster"].speed = 0f;
					Toaster1Anim.Play();
				}

				state = STATE.CAT;
			}
		}
	}
	
	/// <summary>
	/// パンが消え、猫がでるまで
	/// </summary>
	private void ExecCat() {
		elapsedTime += Time.deltaTime;
		if (elapsedTime > elapsedTimeMax) elapsedTime = elapsedTimeMax;
		
		// The fade-out reuses the ReqInsert duration. With 3, the cat alpha is 1/3 after 2
		// seconds, and Clear runs at 3 seconds.
		SetAlpha(Toaster2Anim, 1f - elapsedTime / elapsedTimeMax);
		SetAlpha(Toaster1Anim, 0f);
		
		if (elapsedTime >= elapsedTimeMax) {
			Clear();
		}
	}
	
	// @Override
	protected override void Update () {
		base.Update();

		// VISIBLE_BREAD and BURN only advance here, so their fades depend on this component's
		// Update running each frame.
		switch(state) {
		case STATE.READY:break;
		case STATE.VISIBLE_BREAD:	ExecVisibleBread();	break;
		case STATE.INSERT:			ExecInsert();		break;
		case STATE.BURN:			ExecBurn();			break;
		case STATE.SHOT:			ExecShot();			break;
		case STATE.CAT:				ExecCat();			break;
		}
	}

	public void PlayToasteAnim() {
		if (Toaster1Anim != null) {
			Toaster1Anim.Play();
			// Play is called before rewinding, and the speed is set to 1 so the clip actually
			// advances from its first frame.
			Toaster1Anim["Bentotoaster"].normalizedTime = 0f;
			Toaster1Anim["Bentotoaster"].normalizedSpeed = 0f;
			Toaster1Anim["Bentotoaster"].speed = 1f;
		}
	}

	public void PlayToasteCatAnim() {
		if (Toaster2Anim != null) {
			Toaster2Anim.Play();
			Toaster2Anim["BentotoasterCat"].normalizedTime = 0f;
			Toaster2Anim["BentotoasterCat"].normalizedSpeed = 0f;
			Toaster2Anim["BentotoasterCat"].speed = 1f;
		}
	}
}
