/*
 * Runs a circus stage where cats claim one of several performance routes, each tied to an entry
 * point, and where nearby free cats are gathered as an audience. IsUsable looks for an entry point
 * whose bit is clear in the `used` mask and which is near the cat. It clones that route's
 * RoutineParam, offsets and transforms its points, picks an action type, sets the bit and wraps
 * the copy through CreateParam. Finish clears the bit and Playing, while Assign, Release and
 * GetPartner share the `charas` array, indexed by route, so a cat can find the one on the paired
 * route. Curtain, box, light and particle methods swap prepared GameObjects on and off, and the
 * BGM and cheer methods act only while busy or playing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// サーカスステージのマネージャー
/// </summary>
public class CircusStage : DecopartsManager
{
	// 最大使用回数
	private const int MAX_USE_COUNT = 3;

	// アクションタイプ
	public enum ActionType
	{
		/// <summary>
		/// IsUsable assigns only INTO_BOX or EMIT_PARTICLE.
		/// </summary>
		INTO_BOX,
		EMIT_PARTICLE,
		MAGIC_DANCE
	}
	
	public float jumpSpeed = 7.2f;    //< 回転中のジャンプ速度

	public float slideSpeed = 4.2f;       //< 滑り台を滑る速度

	public enum MoveState {
		GO_LANDING_POINT,    //< 足場に向かう（幕上）
		WAIT_LANDING_POINT,   //< 足場で待機
		GO_TOP_POINT_3,  //< 最上部に向かう
		WAIT_TOP_POINT_3,   //< 最上部で待機
		GO_TOP_POINT_2,  //< 最上部に向かう
		WAIT_TOP_POINT_2,   //< 最上部で待機
		GO_TOP_POINT_1,  //< 最上部に向かう
		WAIT_TOP_POINT_1,   //< 最上部で待機
		SLIDING,    //< 滑り降りる
		FINISH,     //< 終了
		ABORT,
		WAIT_PARTNER,	//パートナーが来るまで待つ
		ACTION_1,
		ACTION_2,
		ACTION_3,
	}

	public float endParsent = 30f;  // 演技終了になる所要時間の割合
	public float waitTimeOnTop = 0.5f;  // 最上部で行う演技の待ち時間

	public float m_Speed = .12f;    // 登っていく速度
	public float reverseParsent = 100f; // <今後はこの速度を下回った場合、再び力をいれて跳躍する
	public float slideParsent = 85f; //< この速度を下回った場合、滑る

	public float jumpPath1Parsent = 2.5f; // 前から滑っていく
	public float jumpPath2Parsent = 2.5f; // 後ろから滑っていく

	public float tumbleRate = .5f;	//スロー係数

	/// <summary>
	/// Cleared by Finish; IsBusy reads the `used` mask rather than this flag.
	/// </summary>
	private bool m_IsBusy;          //< ビジー状態

	/// <summary>
	/// Number of routes currently claimed: IsUsable increments it after normalizing points and
	/// Finish decrements it. It scales baseOffset, so with baseOffset z 0.012 a claim made while
	/// one route is active (count 1) adds 0.012 to z before TransformPoint.
	/// </summary>
	private int m_UseCount;			//使用数

	/// <summary>
	/// Its count sizes `charas` in Awake and bounds the scan in IsUsable; index i here matches
	/// paramList[i] and m_ExitPoints[i].
	/// </summary>
	public List<Vector3> m_EntryPoints;	// 進入開始点
	public List<Vector3> m_ExitPoints;	// 退出地点

	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;

	private int index;
	/// <summary>
	/// Bitmask of claimed routes, where bit i set means route i is taken. IsUsable sets it, Finish
	/// clears it, and the busy queries read it; e.g. routes 0 and 2 claimed gives 0b101 = 5.
	/// </summary>
	private int used;
	
	/// <summary>
	/// SummonAudience reads the three audience lists at the same index for each gathered cat, so
	/// their lengths must cover the number of cats gathered.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_AudiencePoints;      //< 観客がステージを見る地点
	
	[SerializeField]
	private List<Vector3> m_AudienceStartPoints;      //< 観客の出現地点
	
	[SerializeField]
	private List<Vector3> m_AudienceExitPoints; //< 観客の退出地点

	/// <summary>
	/// Each entry is queued for loading in Awake; PlayStageBGM picks one by index.
	/// </summary>
	[SerializeField]
	private List<SoundManager.SE> bgmList;

	/// <summary>
	/// One slot per entry point, set by Assign and cleared by Release or Finish; GetPartner reads
	/// slot 1 - index, pairing routes 0 and 1.
	/// </summary>
	private CharacterState_Decoparts_CircusStage[] charas;   //< 進入した猫の情報	

	//猫が既に使用しているか
	private List<bool> isUsingIndex = new List<bool>();

	// ここから各猫が進入から演技、退出までに通る一連のコントロールポイント
	[SerializeField]
	public List<RoutineParam> paramList;

	// ステージのRenderer
	[SerializeField]
	public Renderer renderer;

	/// <summary>
	/// カーテンを閉めているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> closeCurtainObjects;

	/// <summary>
	/// カーテンをあけているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> openCurtainObjects;

	/// <summary>
	/// ライトをつけているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> lightOnObjects;

	/// <summary>
	/// ライトを消しているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> lightOffObjects;

	/// <summary>
	/// 紙吹雪パーティクル
	/// </summary>
	[SerializeField]
	public List<GameObject> confettiParticle;

	/// <summary>
	/// 紙吹雪パーティクルの位置
	/// </summary>
	[SerializeField]
	public List<Vector3> particlePosition;

	/// <summary>
	/// ふたを開けているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> openBoxObjects;

	/// <summary>
	/// ふたを閉めているオブジェクト
	/// </summary>
	[SerializeField]
	public List<GameObject> closeBoxObjects;

	/// <summary>
	/// ジャンプ中の軌道
	/// </summary>
	[SerializeField]
	public List<Vector3> jumpPath;

	/// <summary>
	/// 演技パス
	/// </summary>
	[Serializable()]
	public class Route : ICloneable {
		/// <summary>
		/// Rewritten in place by _NormalizeRoutes on the cloned Route, turning the stored point
		/// into the transformed one.
		/// </summary>
		public Vector3 p;			// 通る地点

		public bool isFront;        //< 正回転、逆回転のどちらか
		public bool isRight;        //< 左回転か右回転
		public bool end;            //< 登っていくcatを表示する
		public bool finish;        //< 登っていた猫を消して、登っていくcatを表示する
		public bool jump;           //< ジャンプするかどうか
		public bool reverseLR;          //< 左右回転を反対にする
		public float charaRotate;		//< キャラのy軸回転度

		public CharaAnime anime;        //< アニメーションId
		public float speed = 1f;      //< 回転速度
		public float tumbleRate = .5f;	//<スロー係数

		/// <summary>
		/// Member copy; p is a Vector3 struct, so changing the copy's p leaves the template's p
		/// unchanged.
		/// </summary>
		public object Clone(){
			return this.MemberwiseClone();
		}
	}

	[Serializable()]
	public class RoutineParam : ICloneable {
		public Vector3 entryPoint;        //< 入場地点

		public List<Vector3> goLandingPoints;    //< 足場に向かうための経由地点

		public Vector3 landingPoint;         //< 着陸点（足場）

		public List<Vector3> goTop3Points;    //< 最上部に向かうための経由地点

		public Vector3 top3Point;         //< 最上部
		
		public List<Vector3> goTop2Points;    //< 最上部に向かうための経由地点
		
		public Vector3 top2Point;         //< 最上部

		public List<Vector3> goTop1Points;    //< 最上部に向かうための経由地点
		 
		public Vector3 top1Point;         //< 最上部


		public List<Route> actionPoints1;
		public List<Route> actionPoints2;
		public List<Route> actionPoints3;

		public List<Vector3> jumpPath;		//挟まってるときのパス

		public Vector3 exitPoint;         //< 退場地点

		public ActionType type;	//アクションジャンプの種類
		public bool performer;

		/// <summary>
		/// Route index i assigned by IsUsable, used to address `charas` in Assign, Release and
		/// GetPartner.
		/// </summary>
		public int index; // 現在使用しているパスの番号
		/// <summary>
		/// Single bit 1 &lt;&lt; index; Finish removes it from `used`.
		/// </summary>
		public int useMask;	// 自身が使用しているフラグ（占有フラグ）

		/// <summary>
		/// Clones each Route so that _NormalizeRoutes rewrites p on the copies while paramList
		/// keeps its untransformed templates.
		/// </summary>
		private static Route[] RoutesClone(Route[] routes){
			Route[] retRoutes = new Route[routes.Length];
			for (int i = 0; i < retRoutes.Length; i++) {
				retRoutes [i] = (Route)routes [i].Clone ();
			}
			return retRoutes;
		}

		private static Vector3 PosClone(Vector3 pos){
			return new Vector3 (pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Starts from a member copy, then gives every list a fresh list so later in-place
		/// normalization doesn't reach the serialized paramList entry; Vector3 fields are structs
		/// and already copy by value. Each list must be non-null, since copying a null list throws.
		/// </summary>
		public object Clone(){
			RoutineParam param = (RoutineParam)MemberwiseClone ();
			param.entryPoint = entryPoint;
			param.goLandingPoints = new List<Vector3> (goLandingPoints);
			param.landingPoint = PosClone (landingPoint);
			param.goTop3Points = new List<Vector3> (goTop3Points);
			param.top3Point = PosClone (top3Point);
			param.goTop2Points = new List<Vector3> (goTop2Points);
			param.top2Point = PosClone (top2Point);
			param.goTop1Points = new List<Vector3> (goTop1Points);
			param.top1Point = PosClone (top1Point);
			param.actionPoints1 = new List<Route>(RoutesClone (actionPoints1.ToArray()));
			param.actionPoints2 = new List<Route>(RoutesClone (actionPoints2.ToArray()));
			param.actionPoints3 = new List<Route>(RoutesClone (actionPoints3.ToArray()));
			param.jumpPath = new List<Vector3> (jumpPath);
			return param;
		}

	};

	public class AudienceParam{
		public CircusStage m_Instance;
		public Vector3 m_Offset;        //< 観客が出現する座標
		public Vector3 m_ActionPoint;   //< 観客がステージを見る地点
		public Vector3 m_ExitPoint;     //< 観客の退出地点
	}

	/// <summary>
	/// 進入開始点を返す
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		// Entry points go through RevisionTurn, the same adjustment IsUsable applies before its
		// distance check.
		return RevisionTurn(m_EntryPoints.ToArray());
	}


	/// <summary>
	/// 目の前で観客を集める
	/// </summary>
	public void SummonAudience(Character player){
		Playing = true;

		// Requests up to m_AudienceStartPoints.Count free cats near the stage, excluding the
		// player.
		Character[] availableCats =
			CatController.GetNearFreeCat(transform.localPosition, m_AudienceStartPoints.Count,new Character[]{player},false);

		m_AudienceStartPoints.Shuffle();

		for (int i = 0; i < availableCats.Length; ++i){
			AudienceParam param = new AudienceParam();
			param.m_Instance = this;
			param.m_Offset = RevisionTurn(m_AudienceStartPoints[i]);
			param.m_ActionPoint = RevisionTurn(m_AudiencePoints[i]);
			param.m_ExitPoint = RevisionTurn(m_AudienceExitPoints[i]);
			// Cats already performing on the stage are not turned into audience, but they still
			// use up their index i.
			if (availableCats[i].State != CharacterState.Decoparts_CircusStage) {
				availableCats[i].ChangeState(CharacterState.Decoparts_CircusStageAudience, param, false);
			}
		}
	}

	/// <summary>
	/// 観客の退出を開始させる
	/// </summary>
	public void LeaveAudience(){
		Playing = false;
	}

	/// <summary>
	/// ステージBGMを鳴らす
	/// </summary>
	public void PlayStageBGM(int index) {
		// 演技中でない場合には何もしない
		if (!this.IsBusy()) {
			return;
		}
		// index must be within bgmList; the chosen entry goes into the inherited bgm field before
		// PlayBGM(true).
		this.bgm = this.bgmList[index];
		PlayBGM (true);
	}

	/// <summary>
	/// ステージBGMを止める
	/// </summary>
	public void StopStageBGM() {
		// 演技中でない場合には何もしない
		if (!this.IsBusy()) {
			return;
		}
		StopBGM ();
	}


	/// <summary>
	/// 観客の歓声を出す
	/// </summary>
	public void PlayCheerSE(){
		// 演技中でない場合には何もしない
		if (!this.objManager.IsFixed() || !Playing) {
			return;
		}

		SoundManager.SE[] catVoiceList = new SoundManager.SE[] {
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5
		};

		// Picks one of the five voices uniformly; integer Random.Range excludes the upper bound,
		// giving 0 to 4.
		SoundManager.SE seID = catVoiceList [UnityEngine.Random.Range (0, catVoiceList.Length)];

		SoundManager manager = SoundManager.GetInstance();
		// Skipped while that same voice is still playing, so repeated calls don't stack one clip.
		if (!manager.IsPlayingSE(seID)) {
			manager.Play(seID, -1);
		}
	}


	protected override void Awake() {
		base.Awake();

		// Sized by entry point count, so route indices passed to Assign and GetPartner must stay
		// below it.
		this.charas = new CharacterState_Decoparts_CircusStage[this.m_EntryPoints.Count];
		this.used = 0;
		for (int j = 0; j < bgmList.Count; j++) {
			// Each stage BGM is queued for delayed loading up front so PlayStageBGM can select it
			// later.
			SoundDelayLoad (bgmList[j]);
		}
	}

	/// <summary>
	/// 指定した条件で、実際に演技ルーチンができるのか、
	/// できるならその演技ルーチンを返す
	/// できなければ、nullを返す。
	/// </summary>
	/// <param name="chara">Chara.</param>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// The cat's offset from the stage in local space, compared against each turned entry
		// point.
		Vector3 toCat = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < this.m_EntryPoints.Count; ++i) {
			// Route i maps to bit i, e.g. i = 2 gives mask 4; claimed routes are skipped.
			int useMask = 0x01 << i;

			if ((used & useMask) != 0) {
				continue;
			}

			// Works on a clone so the per-claim offsets and transforms below don't build up in the
			// serialized template.
			RoutineParam param = (RoutineParam)this.paramList[i].Clone ();
			// 入口
			Vector3 entryPoint = RevisionTurn(param.entryPoint);
			// Squared distances avoid a square root; a cat beyond the limit from this entry point
			// tries the next route.
			if ((entryPoint - toCat).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}


			// 足場に向かうためウェイポイント
			param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);
			// 着陸点（足場）
			param.landingPoint = AdjustPos( param.landingPoint, i);
			// 最上位に向かうための中継
			param.goTop3Points = AdjustPosList(param.goTop3Points, i);

			// 演技１開始位置.
			param.top3Point = AdjustPos( param.top3Point, i);
			// AdjustPos adds offsetOfEachChara[i] to z, e.g. an entry of 0.05 for route 1 turns z
			// 0.2 into 0.25.
			param.top2Point = AdjustPos( param.top2Point, i);
			param.goTop1Points = AdjustPosList( param.goTop1Points, i);
			param.top1Point = AdjustPos( param.top1Point, i);
			param.jumpPath = AdjustPosList(param.jumpPath, i);


			// _NormalizePositions on a single Vector3 assigns only its own parameter copy, so
			// landingPoint and the top points are transformed and assigned directly here.
			_NormalizePositions (param.goLandingPoints);
			// Adds baseOffset times the current use count, then transforms; with count 2 and
			// baseOffset z 0.012, z gains 0.024 before TransformPoint.
			param.landingPoint = TransformPoint (param.landingPoint + baseOffset * m_UseCount);
			_NormalizePositions (param.goTop3Points);
			param.top3Point = TransformPoint (param.top3Point + baseOffset * m_UseCount);
			_NormalizePositions (param.goTop2Points);
			param.top2Point = TransformPoint (param.top2Point + baseOffset * m_UseCount);
			_NormalizePositions (param.goTop1Points);
			param.top1Point = TransformPoint (param.top1Point + baseOffset * m_UseCount);
			// ToArray copies the list but not the Route objects, so _NormalizeRoutes rewrites p on
			// the cloned Routes still held by the lists.
			_NormalizeRoutes (param.actionPoints1.ToArray());
			_NormalizeRoutes (param.actionPoints2.ToArray());
			_NormalizeRoutes (param.actionPoints3.ToArray());
			_NormalizePositions (param.jumpPath);

			// 退場地点
			param.exitPoint = TransformPoint(m_ExitPoints[i]);

			// use count.
			++m_UseCount;

			// 演技パターンを決める
			{
				// About 70% of claims get INTO_BOX (value above 0.3) and the rest get
				// EMIT_PARTICLE; the choice is also written to paramList[0], which GetActionType
				// reads.
				if (UnityEngine.Random.value > 0.3f) {
					param.type = ActionType.INTO_BOX;
					paramList[0].type = ActionType.INTO_BOX;
				}
				else {
					param.type = ActionType.EMIT_PARTICLE;
					paramList[0].type = ActionType.EMIT_PARTICLE;
				}
			}

			// 使用しているパスを記憶
			param.index = i;
			// The bit is set only after a route passed the distance check and its copy was built.
			param.useMask = useMask;
			this.used |= useMask;

			// CreateParam wraps the state to switch to together with the prepared route.
			return this.CreateParam(this.changeState, param);
		}

		// No route was both free and within range of the cat.
		return null;
	}

	/// <summary>
	/// 終了した演技ルーチンを破棄し、あたらしい演技を受けいれる状態にする
	/// </summary>
	/// <param name="param">終了した演技ルーチンのパラメータ</param>
	public void Finish(RoutineParam param) {
		// Clears only this route's bit, so another active route keeps its claim.
		this.used &= ~ param.useMask;
		this.charas [param.index] = null;

		// LeaveAudience clears Playing, which also stops PlayCheerSE from sounding.
		LeaveAudience ();

		// Undoes IsUsable's increment, so the baseOffset shift for the next claim shrinks back.
		--m_UseCount;

		m_IsBusy = false;
	}

	/// <summary>
	/// use to restore the all devices of this CircusStage to initial state
	/// </summary>
	public void ResetParams() {
		// Returns curtains, box and lights to their closed and unlit sets.
		CloseDoor();
		CloseBox();
		SetLight(false);
	}

	/// <summary>
	/// For each prefab, instantiates copies at the turned particlePosition entries 0..Count-1 under
	/// this stage, so particlePosition needs at least as many entries as confettiParticle; two
	/// prefabs make four objects.
	/// </summary>
	public void SetConfetti(bool isEnable){
		if (confettiParticle == null || confettiParticle.Count == 0) {
			return;
		}
		confettiParticle.ForEach ((GameObject confetti) => {
			for(int i = 0 ; i < confettiParticle.Count ; i++){
				GameObject go = Instantiate(confetti);
				go.SetParent(this.transform);
				go.transform.localPosition = RevisionTurn(particlePosition[i]);
				go.SetActive(true);
			}
		});
	}

	/// <summary>
	/// Shows the open-curtain set and hides the closed set; CloseDoor swaps them back.
	/// </summary>
	public void OpenDoor() {
		openCurtainObjects.ForEach ((GameObject o) => {
			o.SetActive(true);
		});
		closeCurtainObjects.ForEach ((GameObject o) => {
			o.SetActive(false);
		});
	}

	public void CloseDoor() {
		closeCurtainObjects.ForEach ((GameObject o) => {
			o.SetActive(true);
		});
		openCurtainObjects.ForEach ((GameObject o) => {
			o.SetActive(false);
		});
	}

	/// <summary>
	/// Shows the open-lid set and hides the closed-lid set; CloseBox swaps them back.
	/// </summary>
	public void OpenBox() {
		openBoxObjects.ForEach ((GameObject o) => {
			o.SetActive(true);
		});
		closeBoxObjects.ForEach ((GameObject o) => {
			o.SetActive(false);
		});
	}

	public void CloseBox() {
		closeBoxObjects.ForEach ((GameObject o) => {
			o.SetActive(true);
		});
		openBoxObjects.ForEach ((GameObject o) => {
			o.SetActive(false);
		});
	}

	/// <summary>
	/// true shows the light-on set and hides the light-off set; false swaps them.
	/// </summary>
	public void SetLight(bool isEnable) {
		if (isEnable) {
			lightOnObjects.ForEach ((GameObject o) => {
				o.SetActive(true);
			});
			lightOffObjects.ForEach ((GameObject o) => {
				o.SetActive(false);
			});
		} else {
			lightOnObjects.ForEach ((GameObject o) => {
				o.SetActive(false);
			});
			lightOffObjects.ForEach ((GameObject o) => {
				o.SetActive(true);
			});
		}
	}
	/// <summary>
	/// 引数で指定された演技を使用しているキャラを登録する
	/// </summary>
	public void Assign(CharacterState_Decoparts_CircusStage chara, RoutineParam param) {
		// Stores the cat in its route's slot, where the partner can reach it through GetPartner.
		this.charas [param.index] = chara;
	}

	/// <summary>
	/// 自身が使用しているルートの参照を切る
	/// </summary>
	public void Release(CharacterState_Decoparts_CircusStage chara, RoutineParam param) {
		int index = param.index;
		// Clears the slot only if this cat still holds it, so a late release doesn't remove a
		// newer occupant.
		if (charas[index] == chara) {
			charas [index] = null;
		}
	}
		
	public CharacterState_Decoparts_CircusStage GetPartner(RoutineParam param) {
		int index = param.index;
		// Index 0 reads slot 1 and index 1 reads slot 0; the result is null while the other route
		// has no cat assigned.
		return charas[1 - index];
	}

	/// <summary>
	/// 使用中かどうを返す
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy() {
		// True while any route bit is set in `used`.
		return this.used != 0;
	}

	/// <summary>
	/// 全パターンが使用中かを返す
	/// </summary>
	/// <returns><c>true</c>, if busy was ised, <c>false</c> otherwise.</returns>
	public override bool IsAllBusy() {
		// One bit per paramList entry; e.g. 3 routes gives (1<<3)-1 = 7, so the stage counts as
		// all busy only when bits 0 to 2 are all set.
		int allMask = (0x01 << this.paramList.Count) - 1;
		return (this.used & allMask) == allMask;
	}

	/// <returns><c>true</c>, if busy by entry point was ised, <c>false</c> otherwise.</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Tests just that entry point's bit; e.g. index 1 checks mask 2.
		int pathMask = (0x01 << entryPointIndex);
		return (this.used & pathMask) != 0;
	}

	public override bool IsPlayingAnimation() {
		// Animation state follows route claims and is not tracked separately.
		return this.IsBusy();
	}

	public ActionType GetActionType(){
		// Reads the type IsUsable last wrote to paramList[0], whichever route was claimed.
		return this.paramList [0].type;
	}


	/// <summary>
	/// Set by SummonAudience and cleared by LeaveAudience; PlayCheerSE requires it.
	/// </summary>
	public bool Playing { get; private set; }


	private void _NormalizeRoutes(Route[] routes) {
		for (int i = 0; i < routes.Length; i++) {
			// Writes into the Route object itself, so every list holding that Route sees the
			// change.
			routes [i].p = TransformPoint (routes [i].p + baseOffset * m_UseCount);
		}
	}

	private void _NormalizePositions(Vector3 pos){
		pos = TransformPoint (pos + baseOffset * m_UseCount);
	}

	private void _NormalizePositions(List<Vector3> poses){
		for (int i = 0; i < poses.Count; i++) {
			// Indexer assignment is needed because Vector3 is a struct; assigning a foreach
			// variable would leave the list unchanged.
			poses [i] = TransformPoint (poses [i] + baseOffset * m_UseCount);
		}
	}

	private Vector3 AdjustPos(Vector3 pos, int index) {
		float rate = 0;
		// A route index beyond the array leaves rate 0, so z is unchanged.
		if (index < offsetOfEachChara.Length) {
			rate = offsetOfEachChara.ElementAtOrDefault (index);
		}
		pos.z = pos.z + rate;
		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index) {
		// Builds a new list, leaving the input list untouched.
		List<Vector3> adjusted = new List<Vector3>();
		foreach (Vector3 pos in posList) {
			adjusted.Add(AdjustPos(pos, index));
		}
		return adjusted;
	}
		
	/// <summary>
	/// Multiplied by m_UseCount in the normalize steps to shift each further concurrent claim; the
	/// default moves z by 0.012 per claim.
	/// </summary>
	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);

	public float waitActionInterval = 0.5f;

	/// <summary>
	/// 限界待機時間		
	/// </summary>
	public float maxWaitTime = 10f;

	/// <summary>
	/// 等速回転するときのスピード
	/// </summary>
	public float speed = 4f;

	/// <summary>
	/// Per-route z offsets read by AdjustPos; indices beyond its length get 0.
	/// </summary>
	[SerializeField] private float[] offsetOfEachChara = new float[3];

	/// <summary>
	/// State that IsUsable passes to CreateParam for the claiming cat.
	/// </summary>
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_CircusStage;
	/// <summary>
	/// Returns the lowest free slot and marks it used, appending a slot when all are taken; e.g.
	/// [true,false] returns 1, while [true,true] grows to three slots and returns 2.
	/// </summary>
	public int getCatIndex() {
		int index = -1;
		for (int i = 0, count = isUsingIndex.Count; i < count; i++) {
			if (isUsingIndex[i] == false) {
				isUsingIndex[i] = true;
				index = i;
				break;
			}
		}
		if (index < 0) {
			isUsingIndex.Add (true);
			index = isUsingIndex.Count - 1;
		}
		return index;
	}

	public void SetResetIsUsingIndex() {
		// Drops all slots, so the next getCatIndex call starts again at 0.
		isUsingIndex.Clear ();
	}

	public void SetNotUsingIndex(int index) {
		// Indices beyond the list are ignored instead of throwing.
		if (index < isUsingIndex.Count) {
			isUsingIndex [index] = false;
		}
	}

	/// <summary>
	/// Same instantiation as SetConfetti: each prefab is copied once per particlePosition index up
	/// to the prefab count, parented to the stage at turned positions.
	/// </summary>
	public void CreateParticle(bool isEnable = true){
		if (confettiParticle == null || confettiParticle.Count == 0) {
			return;
		}
		confettiParticle.ForEach ((GameObject confetti) => {
			for(int i = 0 ; i < confettiParticle.Count ; i++){
				GameObject go = Instantiate(confetti);
				go.SetParent(this.transform);
				go.transform.localPosition = RevisionTurn(particlePosition[i]);
				go.SetActive(true);
			}
		});
	}
}
