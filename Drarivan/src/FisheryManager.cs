/*
 * Runs one fishing-boat trip and the boat's repair as a state machine on a single scene instance.
 * StartFishing records a start time, a duration, a rich level and the cats that ride along, and
 * Update then calls Fishing every frame until the elapsed time reaches the duration. At that point
 * the loot is drawn, FinishFishing sends the boat home, and a tap in FINISH grants the items and
 * opens the result dialog. Repairs follow the same clock pattern: StartRepairBoat checks cats and
 * materials, SetRepairParam stores the start and duration, and Update polls RepairingUsingBoat
 * until it restores the boat. Times are stored as ticks from GameController.GetNowTime, and
 * SkipTime finishes a wait by moving the start time back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FisheryManager : MonoBehaviour {
	//漁の状態
	public FisheryState m_FisheryState = FisheryState.NONE;

	//漁の獲得ファイリストアイテムリスト
	public Dictionary<ItemList, int> m_DeliverableItems;

	/// <summary>
	/// Holds the largest size drawn for each caught item. SelectDeliverableItems fills it alongside
	/// the counts, and GetDeliverables reads it for the fish records.
	/// </summary>
	public Dictionary<ItemList, float> m_DeliverableData = new Dictionary<ItemList, float>();

	//戦利品
	public exSprite[] m_Deliverables;

	//全獲得時間
	public float m_FisheryTime;

	//漁開始時刻
	public long m_StartFisheryTime;

	//経過時刻
	public float m_ElapsedTime;

	//漁終了時刻
	public long m_FinishFisheryTime;

	//漁フラグ
	private bool m_FisheryFlag = false;
	public bool FisheryFlag {
		get { return m_FisheryFlag; }
		set { m_FisheryFlag = value; }
	}

	// 漁をした船の進入座標
	public Vector2Int m_EntryCoord = new Vector2Int(0, 11);

	//大漁かどうか
	public int m_richLevel = 0;

	/// <summary>
	/// Start sets this to false, and StartFishing sets it to true once the boat's cats are
	/// assigned.
	/// </summary>
	private bool m_IsWorkingCat;//漁に出てるかどうかのフラグ

	//漁に出ているかどうかのフラグ
	public bool IsWorkingCat{
		get { return m_IsWorkingCat; }
		set { m_IsWorkingCat = value; }
	}

	//漁の経過時間
	private float m_DeltaTime = 0.0f;

	//ブイ
	public GameObject m_BuoyParent;

	//修理カバー
	public GameObject m_RepairCover;

	//ロープ付き係船柱
	public GameObject m_Bollard;
	//ロープ付き係船柱非アクティブ時
	public GameObject m_BollardNotRope;

	//修理中かどうか
	public bool m_IsReparBoat = false;

	//修理を開始した時間
	public long m_RepairStartTime = 0;

	//修理時間
	public float m_RepairTime = 0.0f;

	//経過時間
	public float m_ElapsedRepairTime = 0.0f;

	/// <summary>
	/// Caps the draws that may add a new item type. Draws beyond it only repeat types already
	/// caught, so a result has at most six distinct types.
	/// </summary>
	private const int MAX_RESULT_TYPE_COUNT = 6;

	//修理アニメーション用
	private float m_DeltaRepairTime = 0.0f;

	//漁水槽接続判定
	private bool m_registTraveler = false;
	public bool RegistTraveler
	{
		get { return m_registTraveler; }
		set { m_registTraveler = value; }
	}

	//修理エフェクト
	[SerializeField] private GameObject m_RepairBoatParticle = null;

	//修理時間を短縮
	private float m_repairTimeScale = 1.0f;
	public float RepairTimeScale{
		get { return m_repairTimeScale; }
		set { m_repairTimeScale = value; }
	}

	/// <summary>
	/// The path handed to every watcher cat in _SetWatcher. entryPoint, middlePoint and offset are
	/// shared by all jobs, while each cat's actionPoint comes from m_WatchPoint.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public Vector3				entryPoint;
		public List<Vector3>		middlePoint;
		public Vector3				lastPoint;
		public Vector3				offset;
	}

	[SerializeField] public RouteParam m_BoatRouteParam;

	//漁の状態
	public enum FisheryState
	{
		/// <summary>
		/// States set in this class: RIDING by StartFishing, OUTFISHING or FINISH on restore in
		/// Start, LANDING by FinishFishing, and RESULT by GetDeliverables. FINISH is also passed to
		/// the boat's MoveBoat coroutine when the boat is sent home.
		/// </summary>
		NONE = -1,
		RIDING = 0,
		FISHING = 1,
		OUTFISHING = 2,
		LANDING = 3,
		FINISH = 4,
		RESULT = 5,
		END = 6,
	}

	/// <summary>
	/// Shuffled in place each time watchers are placed, and its Count limits how many free cats are
	/// requested.
	/// </summary>
	[SerializeField] public List<Vector3>						m_WatchPoint;
	[SerializeField] public List<Vector3>						m_WaitPoint;

	[HideInInspector]public List<Character> m_Cats = new List<Character>();

	public List<string> fishDataDebug = new List<string>();

	//シングルトン
	private static FisheryManager	_sInstance  = null;
	public static FisheryManager	sInstance
	{
		// Lookup order: the cached instance, then FisheryController's reference (returned without
		// caching), then a search for an active object named "FisheryBoat" whose component is
		// cached. Returns null when all three fail.
		get
		{
			//インスタンスが既にあればそれを返す
			if (_sInstance != null) {
				return _sInstance;
			}

			//インスタンスがなければインスタンスを探す
			if (FisheryController.sInstance.m_FisheryManager != null) {
				return FisheryController.sInstance.m_FisheryManager;
			}

			//パフォーマンス面で問題があるが 外部から呼ばれた時のためのチェック
			var pGameObject = GameObject.Find( "FisheryBoat" );
			if( pGameObject == null ){	// インスタンスが見つからない時は，初期化されていない（だろう）
				return null;
			}

			_sInstance = pGameObject.GetComponent<FisheryManager>();
			return _sInstance;
		}
	}

	//GameControllerの初期化時に必ず行われる（Start関数はGameControllerが初期化されてないといけないため、Awakeで初期化）
	void Awake() {
		//インスタンスの初期化
		_sInstance = this;
	}

	//初期化メソッド
	void Start() {
		//捜索に出ているかのフラグ
		IsWorkingCat = false;

		//preload から復帰した時に，ミニゲームの状態を元に戻す
		if( m_StartFisheryTime != 0L ){
			// A nonzero start time means a trip was running before the reload. If the flag is
			// still set, the boat is put outside and Fishing resumes timing from the stored start.
			// Otherwise the state becomes FINISH so the catch can be collected. Nothing is
			// restored without a using boat.
			FisheryBoat boat = FisheryController.GetUsingBoatComponent();
			if( boat != null ){
				if (m_FisheryFlag) {//船がまだ出荷していたのであれば
					SetState( FisheryState.OUTFISHING );
					boat.SetPositionOutSide();
				} else {
					SetState( FisheryState.FINISH );
				}
			}
		}
	}

	//外部から参照するためのメソッド
	public bool IsDisplayTime() {
		// True from the moment a cat boards until the boat has landed, which covers the whole
		// timed part of a trip.
		return m_FisheryState == FisheryState.RIDING || m_FisheryState == FisheryState.FISHING || m_FisheryState == FisheryState.OUTFISHING || m_FisheryState == FisheryState.LANDING;
	}

	//外部から参照するためのメソッド
	public int GetSideDiamond() {
		return GameController.GetDiamondSide( FisheryController.sInstance.m_UsingBoat );
	}

	//毎フレーム呼ばれるメソッド
	void Update() {
		// 漁中なら待機(RIDING, OUTFISHINGも待つ)
		if(m_FisheryFlag){
			// Polled every frame, so progress is measured from the stored wall-clock start and not
			// from accumulated frame time. The trip therefore keeps advancing while the scene is
			// unloaded.
			Fishing();
		}

		//フィールドの描画範囲判定
		var boat = FisheryController.GetUsingBoatComponent();
		bool insideScreen = true;
		if (boat != null) {
			// The visibility result is also stored in insideScreen, which later gates the rope
			// update. With no boat, insideScreen stays true.
			insideScreen = !GameCamera.OutOfScreen (boat.transform.position, 7.5f );
			boat.visiable = insideScreen;
		}

		GameObject boatObj = FisheryController.GetUsingBoatObject();

		//漁船に出ている場合はブイ表示
		if (boatObj != null && ( m_FisheryState == FisheryState.FISHING || m_FisheryState == FisheryState.OUTFISHING)) {
			//ブイが表示中かどうか
			if (m_BuoyParent.activeSelf) {
				// The buoy appears only in FISHING or OUTFISHING. It is hidden once the boat is
				// within 10 units of it and shown again once the boat is 10 or more units away.
				if (Vector3.Distance (m_BuoyParent.transform.position, boatObj.transform.position) <= 10.0f) {
					SetActiveBuoy (false);
				}
			} else{
				if (Vector3.Distance (m_BuoyParent.transform.position, boatObj.transform.position) >= 10.0f) {
					SetActiveBuoy (true);
				}
			}
		} else {
			// Any other state, or no boat object, hides the buoy.
			SetActiveBuoy (false);
		}

		//何かが使用中で修理中であれば
		if (IsUsingBoatRepairing()) {
			//存在していれば消す
			SetActiveBuoy (false);
			//修理の判定をする
			RepairingUsingBoat();
		}

		//船が画面内にある場合のみ
		if (insideScreen) {
			//使用中のものが係留しているならロープがピンッと張ってある。
			SetActiveRope(boat, m_FisheryState == FisheryState.NONE || m_FisheryState == FisheryState.RIDING || m_FisheryState == FisheryState.FINISH || m_FisheryState == FisheryState.RESULT || m_FisheryState == FisheryState.END);
		}
	}

	//サンドバッグタップ時
	public void OnTap() {
		//漁を開始できる状態であれば
		if (m_FisheryState == FisheryState.FINISH) {
			//★TUTORIAL 漁チュートリアル時にスキップしたら
			if(	!TutorialController.IsTutorialEnd("LetsFishery")
			&&	Tutorial_LetsFishery.IsTapSandbag() ){
				// The tutorial's skip hook runs before the loot is granted. OnTapSandbag below
				// runs whenever the fishing tutorial is unfinished, whether or not a skip
				// happened.
				Tutorial_LetsFishery.OnTutorialSkip();
			}

			//漁を終了して獲得判定と演出処理
			StartCoroutine(GetDeliverables());

			//使用中の船を解除
			FisheryController.UseUsingBoat();

			//★TUTORIAL 漁チュートリアル時にサンドバッグをタップしたら
			if(	!TutorialController.IsTutorialEnd("LetsFishery") ){
				// StartCoroutine runs GetDeliverables synchronously up to its first yield, so by
				// now the items are granted, the dialog is open and the state is RESULT.
				Tutorial_LetsFishery.OnTapSandbag();
			}
		}
	}

	/// <summary>
	/// This is the only place state changes with the tutorial hook. Assigning m_FisheryState
	/// directly would skip the FINISH notification.
	/// </summary>
	public void SetState( FisheryState state ){
		m_FisheryState = state;

		//★TUTORIAL 漁チュートリアル時に
		if( state == FisheryState.FINISH
		&&	TutorialController.IsTutorialEnd("LetsFishery") == false
		){
			Tutorial_LetsFishery.OnFinishFishing();
		}
	}

	//外部から参照し制御するためのメソッド
	public void SkipTime() {
		//修理中でない場合
		if (!IsUsingBoatRepairing()) {
			//漁に出ていなければ何もしない
			if(!m_FisheryFlag) {
				// The fishing start is moved back by the full duration. For example, with
				// m_FisheryTime 300 it becomes now minus 300 × TicksPerSecond ticks, and the next
				// Fishing call finishes the trip. The duration is cut to whole seconds before
				// scaling, so any fractional remainder elapses normally.
				return;
			}

			//漁を開始した時刻から全獲得時間を引いた時刻に変えて、漁を終了できる状態にする
			m_StartFisheryTime = GameController.GetNowTime() - (long)m_FisheryTime * System.TimeSpan.TicksPerSecond;

		//修理中であれば
		} else {
			//修理中でなければ何もしない
			if (m_IsReparBoat == false) {
				// Same backdating for the repair clock, which lets the next RepairingUsingBoat
				// call complete the repair.
				return;
			}
			//修理を開始した時刻から修理時間を引いた時刻に変えて、修理を終了できる状態にする
			m_RepairStartTime = GameController.GetNowTime() - (long)m_RepairTime * System.TimeSpan.TicksPerSecond;
		}
	}

	/// <summary>
	/// Follows SkipTime's guards and sends one log entry, with count 1, for the using boat in
	/// whichever of the two modes is active.
	/// </summary>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType){
		if (!IsUsingBoatRepairing()) {
			//漁に出ていなければ何もしない
			if (!m_FisheryFlag) {
				return;
			}
			SendLog(FisheryController.sInstance.m_UsingBoat, useRuby, 1, useRubyType);

		} else {
			//修理中でなければ何もしない
			if (m_IsReparBoat == false) {
				return;
			}
			SendLog(FisheryController.sInstance.m_UsingBoat, useRuby, 1, useRubyType);
		}
	}

	/// <summary>
	/// For a real item, the log gets the enum name and this object's parent name. For NONE, it gets
	/// this GameObject's name and an empty parent name.
	/// </summary>
	private void SendLog(ItemList itemList, string useRuby, int count, UseRubyType useRubyType){
		var useType = useRubyType;
		string itemName = string.Empty;
		string parentName = string.Empty;
		if (itemList != ItemList.NONE) {
			itemName = itemList.ToString();
			parentName = transform.parent.name.ToString();

		} else {
			itemName = name;
		}
		WebRequest.sInstance.sendSkiptimeActionLog( useType.ToString(),
													itemName,
													parentName,
													count,
													useRuby);
	}

	/// <summary>
	/// Both the size map and the debug list are cleared up front, so they describe only this draw.
	/// With no boat parameters, the method returns null before drawing.
	/// </summary>
	public Dictionary<ItemList, int> SelectDeliverableItems() {
		fishDataDebug.Clear();
		m_DeliverableData.Clear();
		Dictionary<ItemList, int> DeliverableItems = new Dictionary<ItemList, int>();

		var param = FisheryController.sInstance.GetUsingBoatParamByName();
		if (param == null) {
			return null;
		}

		//☆リッチレベルによってアイテム数を決める☆

		//ランダムに戦利品選択
		int count = 0;
		// Level 0 draws a count between min and max inclusive, because the int form of
		// Random.Range excludes its upper bound. Levels 1 to 3 use fixed counts. Any other level
		// leaves count at 0, so nothing is drawn.
		switch(m_richLevel)
		{
			case 0:
				var max = param.MaxResultCount;
				var min = param.MinResultCount;
				count = Random.Range (min, max + 1);
				break;
			case 1:
				count = param.Rich1;
				break;
			case 2:
				count = param.Rich2;
				break;
			case 3:
				count = param.Rich3;
				break;
		}

		// Example: a count of 9 gives 6 open draws, and the remaining 3 go to the repeat-only pass
		// below.
		int max_compatible_slot = count > MAX_RESULT_TYPE_COUNT ? MAX_RESULT_TYPE_COUNT : count;

		//☆抽選テーブルを生成☆

		//船のresult全体の確率を取得
		float totalRate = 0.0f;
		//編集用
		var rates = new Dictionary<ItemList, float>();

		//戦利品の抽選用テーブルを取得
		Dictionary<ItemList, float> dic = FisheryController.sInstance.GetResultItemListByUsingRoute();
		// Builds cumulative upper bounds. With weights A 30, B 50 and C 20, the bounds are A 30, B
		// 80 and C 100.
		foreach (var item in dic) {
			totalRate += item.Value;
			//レンジを求める
			rates.Add (item.Key, totalRate);
		}

		//固定抽選回数だけ抽選
		for(int i = 0; i < max_compatible_slot; i++) {
			//ランダムに参照する確率を変える
			float rate = Random.Range (0, totalRate);
			//次が確保
			ItemList item = ItemList.NONE;
			// The first bound strictly above the draw wins: 45 picks B in the example above. A
			// draw equal to totalRate matches nothing, since the float Random.Range can return its
			// maximum, and that slot stays empty.
			foreach (var rate2 in rates) {
				if(rate2.Value > rate) {
					item = rate2.Key;
					break;
				}
			}
			//NONEの要素は持ってこない
			if (item == ItemList.NONE)
				continue;

			//獲得時のサイズ参照用
			FishListParam.InnerClass param0 = FishingController.GetFishParam(item);
			// The size is centred on the midpoint of the fish's size range, with half the range as
			// its spread. Min 20 and max 40 give def 30 and rnd 10. Items with no fish parameters
			// get size 0.
			float size_0 = param0 == null ? 0f : GetFishSize((param0.MaxSize + param0.MinSize) / 2f, (param0.MaxSize - param0.MinSize) / 2f);

			//すでに獲得済みならカウントをプラスで
			if (DeliverableItems.ContainsKey (item)) {
				// A repeat raises the count and keeps the larger of the stored and new sizes.
				DeliverableItems [item]++;

				if(m_DeliverableData[item] < size_0)m_DeliverableData[item] = size_0;

			//獲得できていないなら新しく獲得
			} else {
				DeliverableItems.Add (item, 1);

				m_DeliverableData.Add(item, size_0);
			}
		}

		//種類数の上限を超えるスロットがあれば
		if (count > max_compatible_slot) {
			//船のresult全体の確率を取得
			totalRate = 0.0f;
			//編集用
			rates = new Dictionary<ItemList, float>();

			//獲得済みのものだけを抽選対象にする
			foreach (var item in DeliverableItems) {
				// The repeat pass reuses each kept type's original weight. If only A and C were
				// caught, the bounds become A 30 and C 50, so B can no longer appear.
				totalRate += dic[item.Key];
				//レンジを求める
				rates.Add (item.Key, totalRate);
			}

			//上限を超えるスロットを埋める
			for(int i = max_compatible_slot; i < count; i++) {
				//ランダムに参照する確率を変える
				float rate = Random.Range (0, totalRate);
				//次が確保
				ItemList item = ItemList.NONE;
				foreach (var rate2 in rates) {
					if(rate2.Value > rate) {
						item = rate2.Key;
						break;
					}
				}
				//NONEの要素は持ってこない
				if (item == ItemList.NONE)
					continue;

				//獲得時のサイズ参照用
				FishListParam.InnerClass param1 = FishingController.GetFishParam(item);
				float size_1 = param1 == null ? 0f : GetFishSize((param1.MaxSize + param1.MinSize) / 2f, (param1.MaxSize - param1.MinSize) / 2f);

				//すでに獲得済みならカウントをプラスで
				if (DeliverableItems.ContainsKey (item)) {
					DeliverableItems [item]++;

					if(m_DeliverableData[item] < size_1)m_DeliverableData[item] = size_1;

				//獲得できていないなら新しく獲得
				} else {
					DeliverableItems.Add (item, 1);

					m_DeliverableData.Add(item, size_1);
				}
			}
		}

		return DeliverableItems;
	}

	//獲得した魚のサイズ計算
	public int GetFishSize(float def, float rnd){
		// Uses the Box–Muller transform to get a standard normal value from two uniform values.
		// Scaling by rnd/3 puts three standard deviations at ±rnd, and the result is then clamped
		// to [def−rnd, def+rnd].
		float x = Random.value;
		float y = Random.value;
		//正規乱数（ボックス＝ミュラー法）

		float rand = Mathf.Sqrt(-2.0f * Mathf.Log(x)) * Mathf.Sin(2.0f * Mathf.PI * y);

		// The cast truncates toward zero. With def 30 and rnd 10, a value of 1.5 gives 35, while 4
		// gives 43.33, then 43, which the clamp lowers to 40.
		int result = (int)(def + (rnd * rand / 3));

		if (result > def + rnd)
			return (int)(def + rnd);
		if (result < def - rnd)
			return (int)(def - rnd);

		return result;

	}

	//大漁かどうかを抽選するメソッド
	public int SelectRichLevel() {
		List<float> rateArray = new List<float> ();

		// Level 0 gets whatever share the three rich rates leave of MaxRate.
		float MaxRate 	= FisherySettings.FISHERY_RICH_RATE;
		float Rich1Rate = FisherySettings.FISHERY_RICH_RATE_1;
		float Rich2Rate = FisherySettings.FISHERY_RICH_RATE_2;
		float Rich3Rate = FisherySettings.FISHERY_RICH_RATE_3;

		//リッチ0の排出率はパーセントで指定したリッチの抽選確率を足して 確率全体が100% になるようにしている。
		rateArray.Add(MaxRate-(Rich1Rate+Rich2Rate+Rich3Rate));
		// Cumulative thresholds. For example, MaxRate 100 with rates 5, 3 and 2 gives 90, 95, 98
		// and 100.
		rateArray.Add(rateArray[0] + Rich1Rate);
		rateArray.Add(rateArray[1] + Rich2Rate);
		rateArray.Add(rateArray[2] + Rich3Rate);

		//抽選
		float rate =  Random.Range (0, MaxRate);
		int rich = 0;
		for(int i = 0; i < 4; i++) {
			// The comparison is inclusive, so a draw landing exactly on a threshold belongs to the
			// lower level: 95 gives level 1, and 96 gives level 2. A draw above every threshold
			// leaves level 0.
			if (rate <= rateArray [i]) {
				rich = i;
				break;
			}
		}
		return rich;
	}

	//外部から参照し漁を開始するメソッド
	public void StartFishing(ItemList route) {
		//サンドバッグの操作を制御するための状態
		if (m_FisheryState == FisheryState.NONE && !IsUsingBoatRepairing()) {
			//サンドバッグの上に乗っている状態
			SetState(FisheryState.RIDING);

			//全獲得時間の取得
			m_FisheryTime = FisheryController.sInstance.GetTimeByName(route);

			//スタートタイムの取得
			m_StartFisheryTime = GameController.GetNowTime();

			//リザルト用の終了タイムを初期化
			m_FinishFisheryTime = 0;

			//漁状態
			m_FisheryFlag = true;

			//大漁かどうか
			m_richLevel = SelectRichLevel ();

			//どこで漁をしたかを取得
			FisheryController.sInstance.m_UsingRoute = route;

			// Reached only from NONE with no repair running, so calling this again during a trip
			// changes nothing.
			var boatComponent = FisheryController.GetUsingBoatComponent();
			if (boatComponent == null) {
				return ;
			}
			// Clears the boat's previous riders and waiting count before assigning the number of
			// cats the route needs. FinishFishing clears the returned list.
			boatComponent.ResetRidingCat();
			boatComponent.ResetWaitCatCount();
			m_Cats = boatComponent.AddCatController(FisheryController.sInstance.GetRouteParamByRouteName(route).NeedPeople);

			IsWorkingCat = true;
			// Sends nearby free cats to watch points on the shore while the boat is out.
			StartWatchFishery ();
		}
	}

	//常に呼ばれる漁中（判定）に行われる処理
	public void Fishing() {
		// Setting the flag here means that calling Fishing from outside also starts the per-frame
		// polling in Update.
		if (!m_FisheryFlag) {
			m_FisheryFlag = true;
		}

		//経過時間を取得
		m_DeltaTime = GameController.GetDiffTime (m_StartFisheryTime);

		//経過時間を取得(ミニゲーム用)
		m_ElapsedTime = GameController.GetDiffTime (m_StartFisheryTime);

		//時間が巻き戻っていたらスタート時間を取り直して、待機だったら船は止まっているから進行度も0のまま。
		if (m_DeltaTime < 0.0f) {
			// If the clock has gone backwards, the start is reset to now, so the trip runs its
			// full duration again and does not finish at once.
			m_StartFisheryTime = GameController.GetNowTime ();
		}

		//獲得時間以上時間が経っていたら
		if (m_DeltaTime >= m_FisheryTime) {
			//チュートリアル中は大漁にする
			if(	TutorialController.IsTutorialEnd("LetsFishery") == false
			&&	Tutorial_LetsFishery.IsFinishFishing() == false
			){
				// During the unfinished fishing tutorial the draw is forced to rich level 3 before
				// the loot is selected.
				m_richLevel = 3;
			}

			//戦利品を抽選して獲得準備
			m_DeliverableItems = SelectDeliverableItems();

			//漁の準備ができたら
			FinishFishing();
		}
	}

	//戦利品獲得終了
	public void FinishFishing() {
		// SetDeliverables reads the loot that Fishing has just drawn, and clearing the flag stops
		// Update from calling Fishing again.
		SetDeliverables();
		m_FisheryFlag = false;
		SetState(FisheryState.LANDING);
		var boat = FisheryController.GetUsingBoatComponent();
		boat.StopAllCoroutines();
		// The return trip runs on this manager's coroutine, so the boat's StopAllCoroutines call
		// does not end it. Reaching the origin hands over the FINISH state.
		StartCoroutine(boat.MoveBoat(boat.m_OriginPosition, boat.m_MoveSpeed, FisheryState.FINISH, false));
		m_DeltaTime = 0.0f;
		m_FinishFisheryTime = GameController.GetNowTime();

		// Drops this trip's cat list. The finish time recorded just above is left for the result
		// display.
		m_Cats.Clear();
	}

	//獲得演出
	public IEnumerator GetDeliverables() {
		//スタート時間を初期化
		m_StartFisheryTime = 0;

		//経過時刻を初期化
		m_DeltaTime = 0.0f;

		//戦利品をプレイヤーに付与
		foreach (var getItem in m_DeliverableItems) {
			// The parameter table is indexed by the enum's integer value, so its order must match
			// ItemList.
			var itemParam = GameController.sInstance.m_ItemList.Param [(int)getItem.Key];
			// Decoration and seasonal items go to the box and fish go to the counts. Items of any
			// other shop type are not granted here.
			switch (itemParam.ShopType) {
			case ShopType.DECORATION:
			case ShopType.SEASON:
			case ShopType.NONSEASON:
				PlayerController.AddBoxItemList(getItem.Key, getItem.Value);
				break;
			case ShopType.FISH:
				// 獲得魚種の図鑑記録を更新
				FishListParam.InnerClass fishParam = FishingController.GetFishParam(getItem.Key);
				// fishParam.Name is used as the key into the size map, so the records receive the
				// largest size drawn for that fish.
				if(fishParam != null && m_DeliverableData.ContainsKey(fishParam.Name)){
					FishingController.sInstance.SetFisheryFishRecord(fishParam, m_DeliverableData[fishParam.Name]);
					EventFishDictionaryController.I.SetFisheryFishRecord(fishParam, m_DeliverableData[fishParam.Name]);
				}

				//獲得したら実績を加算
				if(PlayerController.AddItemCount(getItem.Key, getItem.Value)){
						// The achievement is counted, under this GameObject's name, only when
						// AddItemCount reports success.
						AchievementController.sInstance.CountUpFacility(gameObject.name, getItem.Value);
				}

				break;
			}
		}

		//ミッションのカウントを加算
		MissionController.I.AddCount(MissionType.BOAT, 1);

		//リザルトダイアログを開く
		UIController.FisheryResultDialogOpen();

		//Result準備完了待ち
		SetState(FisheryState.RESULT);

		//1frame待機
		yield return null;

		//1frame待機
		yield return null;

	}

	public void SetDeliverables(){
		//戦利品を初期化
		for( int i=0; i < m_Deliverables.Length; ++i ){
			// Hides every loot sprite, and none are re-shown in this method.
			m_Deliverables[i].gameObject.SetActive( false );
		}

		//獲得できたアイテムがなかった時
		if( GetDeverabelsCount() == 0 ){
			// With an empty catch the sandbag is hidden and the rich flag is set. A non-empty
			// catch shows the sandbag and clears the flag.
			var fishery = FisheryController.GetUsingBoatComponent();
			if (fishery == null) {
				return ;
			}
			fishery.SetActiveSandbag(false);
			fishery.SetRichFlag(true);

		//獲得できたアイテムがあった時
		}else{
			var fishery = FisheryController.GetUsingBoatComponent();
			if (fishery == null) {
				return ;
			}
			fishery.SetActiveSandbag(true);
			fishery.SetRichFlag(false);
		}
	}

	//獲得した戦利品の数を返すメソッド
	public int GetDeverabelsCount() {
		// Sums item counts, not types: {A:3, B:1} gives 4.
		int count = 0;
		foreach (var d in m_DeliverableItems) {
			count += d.Value;
		}
		return count;
	}

	//船選択ボタンタップしたら
	public void OnTapSelectBoatButton() {

		//使用中の船が壊れていたら
		if( IsBrokenUsingBoat() == true ){
			// A boat with no uses left cannot open the boat selection dialog.
			return;
		}

		FisheryBoatDialog.sInstance.SetDialog (true);
	}

	//外部から参照しブイを表示・非表示にするメソッド
	public void SetActiveBuoy(bool isActive) {
		if (m_BuoyParent != null) {
			if(isActive) {
				m_BuoyParent.GetComponent<Buoy>().Show();
			} else {
				m_BuoyParent.GetComponent<Buoy>().Hide();
			}
		}
	}

	//外部から参照し修理カバーを表示非表示にするメソッド
	public void SetActiveRepairCover(bool isActive) {
		if (m_RepairCover != null) {
			m_RepairCover.SetActive(isActive);
		}
	}

	//外部から参照し係留ロープを表示非表示にするメソッド
	public void SetActiveRope(FisheryBoat boat, bool isActive) {
		// Acts only when all three objects exist. The roped bollard and the boat's rope share the
		// flag, while the rope-less bollard gets the opposite.
		if (m_Bollard != null && m_BollardNotRope != null && boat != null ) {
			m_Bollard.SetActive (isActive);
			m_BollardNotRope.SetActive (!isActive);
			boat.m_Rope.SetActive (isActive);
		}
	}


	//船修理開始処理
	public static void StartRepairBoat(){
		//★TUTORIAL 船修理チュートリアルで修理ボタンをタップしたら
		if (TutorialController.IsTutorialEnd("RepairFishery") == false) {
			// The tutorial is told about the tap before any check, so attempts that fail later
			// still report it.
			Tutorial_RepairFishery.OnTapRepairButton ();
		}

		//猫空き容量チェック
		if(PlayerController.GetFreeCatCount() < 1)
		{
			//空きがない旨を通知し，処理を抜ける
			UIController.OpenCatEmptyDialog();

			// A repair needs at least one free cat.
			return;
		}

		//消費するアイテムリスト
		var needItemList = new Dictionary<ItemList, int>();

		//足りないアイテムリスト
		var noneNeedmentlyEatItemList = new Dictionary<ItemList, int>();

		var param = FisheryController.sInstance.GetUsingBoatParamByName();
		// Checks up to three material slots and skips NONE slots. The shortage is the amount
		// needed minus the amount held: need 5 and hold 2 gives 3.
		var item = GameController.GetItemParam( param.Name );// 船の名前からアイテムパラメータを取得

		//マテリアル1をもっているかどうか
		if(item.Material_0 != ItemList.NONE ){
			//必要アイテムリストに追加
			needItemList.Add(item.Material_0, item.MaterialCount_0);
			//所持数が足りないなら
			if(PlayerController.GetItemCount(item.Material_0) < item.MaterialCount_0) {
				//必要数 - 所持数
				var d = item.MaterialCount_0 - PlayerController.GetItemCount(item.Material_0);
				//不足リストに追加
				noneNeedmentlyEatItemList.Add(item.Material_0, d);
			}
		}

		//マテリアル2をもっているかどうか
		if(item.Material_1 != ItemList.NONE ){
			//必要アイテムリストに追加
			needItemList.Add(item.Material_1, item.MaterialCount_1);
			//所持数が足りないなら
			if(PlayerController.GetItemCount(item.Material_1) < item.MaterialCount_1){
				//必要数 - 所持数
				var d = item.MaterialCount_1 - PlayerController.GetItemCount(item.Material_1);
				//不足リストに追加
				noneNeedmentlyEatItemList.Add(item.Material_1, d);
			}
		}

		//マテリアル3をもっているかどうか
		if(item.Material_2 != ItemList.NONE ){
			//必要アイテムリストに追加
			needItemList.Add(item.Material_2, item.MaterialCount_2);
			//所持数が足りないなら
			if(PlayerController.GetItemCount(item.Material_2) < item.MaterialCount_2){
				//必要数 - 所持数
				var d = item.MaterialCount_2 - PlayerController.GetItemCount(item.Material_2);
				//不足リストに追加
				noneNeedmentlyEatItemList.Add(item.Material_2, d);
			}
		}

		//足りない要素があったら
		if (noneNeedmentlyEatItemList.Count > 0) {
			// Builds numbered pairs such as Item_0 and ShortageCountItem_0, with the item passed
			// as its enum value. Nothing is consumed when any material is short.
			var args = new Dictionary<string, int>();
			int i = 0;
			//ダイアログに纏めて修復出来ないとだけ通知
			foreach(var d in noneNeedmentlyEatItemList.Keys ){
				args.Add("Item_" + i.ToString(), (int)d);
				args.Add("ShortageCountItem_" + i.ToString(), noneNeedmentlyEatItemList[d]);
				i++;
			}
			//材料不足のためのダイアログを出す
			UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_BOAT_FACILITY_ITEM, args);
			return;
		}

		// 修理開始
		CatController.BoatRepair( sInstance );

		// The cat is assigned to the repair before the materials are removed. The speed-up scale
		// is then reset, so each repair starts at base speed.
		foreach(var k in needItemList.Keys ){
			PlayerController.AddItemCount(k, -needItemList[k]);
		}

		sInstance.m_repairTimeScale = 1.0f;
		SetRepairParam();
	}

	//外部から参照し，かける時間を制御するメソッド
	public void UpdateRepairTime(float _scale)
	{
		// The duration is the base repair time divided by the scale, so 600 s at scale 2 becomes
		// 300 s. The start time is kept, so progress already made still counts.
		m_repairTimeScale = _scale;
		sInstance.m_RepairTime = FisheryController.sInstance.GetUsingBoatParamByName().RepairTime * (1.0f/m_repairTimeScale);
	}

	//修理開始時刻と必要時刻を代入する処理
	public static void SetRepairParam(){
		// A nonzero start time also makes IsBoatRepairing true until RepairUsingBoat clears it.
		sInstance.m_RepairStartTime = GameController.GetNowTime();
		sInstance.m_RepairTime = FisheryController.sInstance.GetUsingBoatParamByName().RepairTime * (1.0f/sInstance.m_repairTimeScale);
		sInstance.m_IsReparBoat = true;
	}

	//使用中の船ごとに修理をする処理
	public static void RepairingUsingBoat()
	{
		// Update calls this only while a repair is running. The elapsed time is measured from the
		// stored start against m_RepairTime.
		if (IsUsingBoatRepairing()) {
			sInstance.m_IsReparBoat = true;
		}

		//経過時間を取得
		sInstance.m_DeltaRepairTime = GameController.GetDiffTime (sInstance.m_RepairStartTime);

		//経過時間を取得(ミニゲーム用)
		sInstance.m_ElapsedRepairTime = GameController.GetDiffTime (sInstance.m_RepairStartTime);

		//時間が巻き戻っていたらスタート時間を取り直して、待機だったら船は止まっているから進行度も0のまま。
		if (sInstance.m_DeltaRepairTime < 0.0f) {
			// If the clock has gone backwards, the repair restarts its full duration from now.
			sInstance.m_RepairStartTime = GameController.GetNowTime ();
		}

		//獲得時間以上時間が経っていたら
		if (sInstance.m_DeltaRepairTime >= sInstance.m_RepairTime) {
			//エフェクトを出す座標の定義
			Vector2Int[] offset_coord = new Vector2Int[]{new Vector2Int(0, 9), new Vector2Int(1, 9), new Vector2Int(2, 9),new Vector2Int(0, 10), new Vector2Int(1, 10), new Vector2Int(2, 10),};
			// Six particle effects spawn at fixed map coordinates with a shared offset. Their
			// lifetime is set through OneShot when that component is present.
			Vector3 offset = new Vector3(-16.5f, 12.0f, 6.0f);
			//表示するエフェクトの数の分だけ回す
			for(int i = 0 ; i < offset_coord.Length; ++i){
				//ワンショットエフェクトを生成
				var particle = UnityEngine.Object.Instantiate(sInstance.m_RepairBoatParticle);
				//発生座標を取得しエフェクトの発生座標に設定
				particle.transform.position = MapController.sInstance.GetPositionByCoord(offset_coord[i]) + offset;
				//パーティクルの寿命を制御するコンポーネント
				OneShot effect_sifter = particle.GetComponent<OneShot> ();
				if( effect_sifter != null ){
					effect_sifter.SetOneShot(1.8f);						// 見た目調整
				}
			}
			//使用中のアイテムを更新
			RepairUsingBoat();
		}
	}

	//修理が完了した漁船を使用中に変える処理
	public static void RepairUsingBoat() {
		//修理できたものを使用中にする
		FisheryController.GetUsingBoatObject().SetActive(true);

		//修理終了
		sInstance.m_IsReparBoat = false;

		//使用中の船の使用回数を回復
		FisheryController.sInstance.m_BoatList[FisheryController.sInstance.m_UsingBoat.ToString()].count = FisheryController.sInstance.GetUsingBoatParamByName().MaxUseCount;
		// Refills the boat's uses to the maximum, and the zeroed start time ends IsBoatRepairing.
		// Because m_IsReparBoat is also cleared, Update stops polling, so the particles fire only
		// once.
		sInstance.m_RepairStartTime = 0;

		// Closes the grow meter and the ruby payment dialog only when they are tied to the
		// fishery.
		var mystery = UIController.sInstance.m_GrowMeter;
		if (mystery != null && mystery.m_Fishery != null) {
			mystery.CountFlag = false;
			GrowMeter.sInstance.gameObject.SetActive(false);
		}
			
		//もしルビー支払い画面を開いていたら
		var ruby = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
		if(ruby != null && ruby.m_Fishery != null) {
			//閉じるアニメを再生
			ruby.PlayCloseAnimation("CloseDialog",null);
		}

		FisheryController.GetUsingBoatComponent().SetActiveBrokenTexture(false);
	}
	//使用中のアイテムが壊れているかどうか
	public static bool IsBrokenUsingBoat() {
		// Looks up the boat's remaining uses by its enum name; zero or fewer means broken.
		return FisheryController.sInstance.m_BoatList[FisheryController.sInstance.m_UsingBoat.ToString()].count <= 0;
	}

	//外部から参照し修理中かどうかを返すメソッド
	public static bool IsBoatRepairing(string boatName) {
		// True from SetRepairParam until RepairUsingBoat resets the start time to 0.
		return (sInstance.m_RepairStartTime > 0);
	}

	//外部から参照し、使用中のものが修理中かどうか
	public static bool IsUsingBoatRepairing() {
		// Reads the flag through FisheryController's manager reference, not through sInstance.
		return FisheryController.sInstance.m_FisheryManager.m_IsReparBoat;
	}

	//経験値加算演出を開始
	public void StartAddExpAnimation(int getCount, GameObject UIExpFishPrefab) {
		//魚一匹ごと取得
		StartCoroutine (_AddExpAnimation (getCount, UIExpFishPrefab));
	}
	//経験値加算を演出なしで開始
	public void StartAddExpNonAnimation(int getCount, GameObject UIExpFishPrefab) {
		StartCoroutine (_AddExpNonAnimation (getCount, UIExpFishPrefab));
	}

	//魚一匹ごとにUIを表示して取得する
	private IEnumerator _AddExpAnimation(int getCount, GameObject UIExpFishPrefab) {
		//船の位置座標をワールド上からスクリーン座標に変換して代入する
		var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(FisheryController.GetUsingBoatObject().transform.position);

		//個数分魚アイコンを生成する
		for (int i = 0; i < getCount; i++) {
			//UIを表示するプレハブを作る
			GameObject UIFish = Instantiate (UIExpFishPrefab);

			//スクリーン座標をUIカメラのワールド座標に変換し、奥行きを調整する
			UIFish.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			// After converting the boat's screen position into UI space, only the depth is
			// replaced.
			UIFish.transform.localPosition = new Vector3(UIFish.transform.localPosition.x, UIFish.transform.localPosition.y, -6);

			var parent = GameObject.Find ("UI").transform.FindChild ("UIFishingFight/FishingExp/FishIcon");
			UIFish.SetParent (parent);

			UIFish.GetComponent<UIExpFishingAnimation>().SetFish(null);

			UIFish.GetComponent<UIExpFishingAnimation> ().SetAddExp(0);

			// Icons are spawned 0.1 s apart.
			yield return new WaitForSeconds (0.1f);
		}
		FishingController.sInstance.UpdateFishingUI();
		yield return null;
		//ダイアログが表示されなくなったら
		while (Singleton<DialogManager>.I.ForefrontPanel != null) {
			yield return null;
		}

		//レベルが上がったら
		if (FishingController.GetLvUpFlag ()) {
			yield return StartCoroutine (_ShowLevelUpDialog ());
		}
	}

	//演出なしで経験値を反映する
	private IEnumerator _AddExpNonAnimation(int getCount, GameObject UIExpFishPrefab) {
		FishingController.sInstance.UpdateFishingUI ();

		yield return null;

		if (FishingController.GetLvUpFlag ()) {
			yield return StartCoroutine (_ShowLevelUpDialog ());
		}
	}

	//レベルアップのダイアログを表示
	private IEnumerator _ShowLevelUpDialog(){

		// Also waits for the result dialog to close, so the level-up dialog never overlaps it.
		while(Singleton<DialogManager>.I.ForefrontPanel != null || FisheryResultDialog.sInstance.gameObject.activeSelf){
			yield return null;
		}

		var isOpeningDialog = true;

		//レベルアップのジングル
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
		//レベルアップのダイアログを開く
		UIController.OpenFishingLevelUpDialog(()=>{
			// The dialog's close callback clears the flag that the loop below waits on.
			isOpeningDialog = false;
		});

		yield return null;

		while(isOpeningDialog){
			yield return null;
		}
		yield return null;
	}

	//★状態取得
	public ItemList GetUsingItem(){
		// Both branches return FisheryController's using boat.
		var boatName = ItemList.NONE;

		//修理中でない場合
		if( !IsUsingBoatRepairing() ){
			boatName = FisheryController.sInstance.m_UsingBoat;
		}
		//修理中であれば
		else{
			boatName = FisheryController.sInstance.m_UsingBoat;
		}

		return boatName;
	}

	//捜索を開始した時
	private void StartWatchFishery(){
		var jobCatCount = PlayerController.GetFreeCatCount();
		var watchPointLength = m_WatchPoint.Count;
		var watchCount = jobCatCount > watchPointLength ? watchPointLength : jobCatCount;

		_SetWatcher();
	}

	private HashSet<CharacterState_WatchFishing>	watchers = new HashSet<CharacterState_WatchFishing>();

	private void _SetWatcher(){
		// Free cats are searched near the parent's position, and at most one is requested per
		// watch point.
		var boatObjectTransform = transform.parent.position;
		var watchers = CatController.GetNearFreeCat (boatObjectTransform, m_WatchPoint.Count, null, false );

		// 配置ポイントをシャッフル
		ArrayUtility_.Shuffle<Vector3>(m_WatchPoint);

		// After the shuffle, cat i goes to watch point i, so the watchers stand in different
		// places on each trip.
		for( int i=0; i < watchers.Length; ++i ){
			var job = new CharacterState_WatchFishery.ai();

			job.offset = m_BoatRouteParam.offset;
			job.entryPoint = m_BoatRouteParam.entryPoint;
			job.middlePoint = m_BoatRouteParam.middlePoint;
			job.actionPoint = m_WatchPoint[i];
			job.catIndex = i;

			CatController.WatchFishery(watchers[i], job);}
	}
}
