/*
 * Runs a stage decoration that gathers characters as performers and visitors, shows a performance
 * and then clears the stage, all driven by the endless coroutine that Start launches. Each cycle
 * picks a random Performance and waits until the stage is fixed and has visitors or performers. It
 * then calls in cats from CatController.GetNearFreeWalkCat until there are as many performers as
 * the performance's startPoint entries and all of them are in the Wait state, and then hands the
 * performance to every performer state. AssignPerformer and AssignVisitor add entries, and
 * ReleasePerformer and ReleaseVisitor remove them; the stored index picks each character's
 * waypoints from world-space copies that are rebuilt whenever position or turn changes. Fireworks,
 * cheering, doors and window lights are side effects that the cycle triggers before it waits for
 * every performer state to quit and for the visitor list to empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageSecondanniv : DecopartsManager
{
	/// <summary>
	/// ステージで流す花火の定義
	/// </summary>
	[System.Serializable]
	public class FireWorksDefine {
		public Fireworks Prefab;
		/// <summary>
		/// Percent chance, compared with an integer from 0 to 99, that one PlayFireworksRandome
		/// call spawns a rocket; 30 gives about 30 launches per 100 calls.
		/// </summary>
		public int RandomPercent;
		/// <summary>
		/// Local positions under the "Fireworks" child; GenerateFireworks picks one at random each
		/// time, so repeats are possible.
		/// </summary>
		public List<Vector3> PositionList;
	}
	/// <summary>
	/// ステージで流す花火の定義
	/// </summary>
	[System.Serializable]
	public class SplashFireWorksDefine {
		public ParticleSystem Prefab;
		/// <summary>
		/// PlaySplashFireworks creates one instance for each entry, in list order, after passing
		/// the position through RevisionTurn.
		/// </summary>
		public List<Vector3> PositionList;
	}
	/// <summary>
	/// 舞台上の定義
	/// </summary>
	[System.Serializable]
	public class PerfomerDefine 
	{
		/// <summary>
		/// 入場地点
		/// </summary>
		public List<Vector3> EntryPoint;
		/// <summary>
		/// 入場して立ち止まる地点
		/// </summary>
		public List<Vector3> ToWaitPoint;
		/// <summary>
		/// 演奏待機地点
		/// </summary>
		public List<Vector3> WaitingPoint;
		/// <summary>
		/// 入場ルート
		/// </summary>
		public List<Vector3> InRoute;
		/// <summary>
		/// 退場ルート
		/// </summary>
		public List<Vector3> OutRoute;
		/// <summary>
		/// 退場した残りに歩く地点
		/// </summary>
		public List<Vector3> ToOutPoint;
		/// <summary>
		/// 終了歩き地点
		/// </summary>
		public List<Vector3> LastPoint;
	}
	/// <summary>
	/// 観客場の定義
	/// </summary>
	[System.Serializable]
	public class VisitorDefine{
		/// <summary>
		/// 移動地点のセット
		/// </summary>
		public List<PositionSet> localPoints;
		/// <summary>
		/// 移動地点のセット
		/// </summary>
		[System.NonSerialized][HideInInspector]
		public List<PositionSet> globalPoints;
		/// <summary>
		/// 移動地点のセットを保持するクラス
		/// </summary>
		[System.Serializable]
		public class PositionSet{
			/// <summary>
			/// 開始点
			/// </summary>
			public Vector3 from;
			/// <summary>
			/// 待機点
			/// </summary>
			public Vector3 wait;
			/// <summary>
			/// 終了点
			/// </summary>
			public Vector3 to;

			/// <summary>
			/// Used by ResetGlobalPoints to hold the three points of one visitor slot after
			/// conversion to world space.
			/// </summary>
			public PositionSet(Vector3 from,Vector3 wait,Vector3 to){
				this.from = from;
				this.wait = wait;
				this.to = to;
			}
		}
	}
	/// <summary>
	/// 登場ルーチンで使用するデータの定義
	/// </summary>
	[System.Serializable]
	public class RoutineParam{
		/// <summary>
		/// 観客データ
		/// </summary>
		public Visitor visitor;
	}
	/// <summary>
	/// パフォーマンスの定義
	/// </summary>
	[System.Serializable]
	public class Performance
	{
		/// <summary>
		/// パフォーマンス名
		/// </summary>
		public string name;
		/// <summary>
		/// 左右反転しているかどうか
		/// </summary>
		public bool isMirror;
		/// <summary>
		/// 開始位置
		/// </summary>
		public Vector3[] startPoint;
		/// <summary>
		/// メインスクリーンジャンル
		/// </summary>
		public int mainScreenGenre;
		/// <summary>
		/// ループアクションのループ回数
		/// </summary>
		public int loopActionLoopCount;
		/// <summary>
		/// 最初のアクションリスト
		/// </summary>
		public List<PerformerAction> firstActions;
		/// <summary>
		/// ループアクションリスト
		/// </summary>
		public List<PerformerAction> loopActions;
		/// <summary>
		/// 最後のアクションリスト
		/// </summary>
		public List<PerformerAction> lastActions;
		/// <summary>
		/// 演奏者のみの最初のアクションリスト
		/// </summary>
		public List<PerformerAction> singerFirstActions;
		/// <summary>
		/// 演奏者のみのループアクションリスト
		/// </summary>
		public List<PerformerAction> singerLoopActions;
		/// <summary>
		/// 演奏者のみの最後のアクションリスト
		/// </summary>
		public List<PerformerAction> singerLastActions;
		/// <summary>
		/// パフォーマンス再生中のBGM
		/// </summary>
		public SoundManager.SE playBGM;
		/// <summary>
		/// 演奏者なのかの判定
		/// </summary>
		public bool[] singer;
	}
	/// <summary>
	/// 演奏者のアクションの定義
	/// </summary>
	[System.Serializable]
	public class PerformerAction : System.ICloneable{
		/// <summary>
		/// 演出で利用するアニメーション
		/// </summary>
		public CharaAnime anime;
		/// <summary>
		/// 振り向くのか
		/// </summary>
		public bool left;
		/// <summary>
		/// ループする回数
		/// </summary>
		public int loopCount = 1;
		/// <summary>
		/// クローンメソッド
		/// </summary>
		/// <returns></returns>
		public object Clone(){
			// MemberwiseClone makes a shallow copy, so any reference-typed field points to the
			// same object as in the source.
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// ステージ演奏ルーチンで利用する引数
	/// </summary>
	public class PerformerParam{
		/// <summary>
		/// 移動先座標
		/// </summary>
		public Vector3 point;
	}
	/// <summary>
	/// Passed by ActionVisitor to every visitor state; the main routine uses only Glad.
	/// </summary>
	public enum VisitorAction{
		None,
		Glad,
		AngryOrHeartBroken
	}
	/// <summary>
	/// 演奏者データ
	/// </summary>
	public class Performer{
		/// <summary>
		/// 演奏者ステータス
		/// </summary>
		public CharacterState_Decoparts_SecondannivStagePerfomer state;
		/// <summary>
		/// ネコデータ
		/// </summary>
		public Character chara;
		/// <summary>
		/// 演奏者番号
		/// </summary>
		public int index;
	}
	/// <summary>
	/// 観客データ
	/// </summary>
	public class Visitor{
		/// <summary>
		/// 観客の位置
		/// </summary>
		public int index;
		/// <summary>
		/// 所属しているネコ
		/// </summary>
		public Character chara;
		/// <summary>
		/// 自動追跡ステータス
		/// </summary>
		public CharacterState_Decoparts_SecondannivStageVisitor state;
	}
	/// <summary>
	/// 位置からでは観客データをソートする為の比較クラス
	/// </summary>
	private class VisitorCompare : Comparer<Visitor>{
		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override int Compare(Visitor x,Visitor y)
		{
			// Sorts ascending by index; subtraction cannot overflow because indexes stay small
			// list positions.
			return x.index - y.index;
		}
	}
  /// <summary>
  /// PlayCheerSE picks one of these at random.
  /// </summary>
  private SoundManager.SE[] m_CheerSEList = new SoundManager.SE[] { SoundManager.SE.CatVoice1, SoundManager.SE.CatVoice2, SoundManager.SE.CatVoice3, SoundManager.SE.CatVoice4, SoundManager.SE.CatVoice5 };

	private static int SUMMON_PERFORMER_COUNT = 3;                  // パフォーマー出現数
	private static float SUMMON_PERFORMANCE_INTERVAL = 1.0f;        // パフォーマンス再生までのインターバル
	/// <summary>
	/// Cap on m_VisitorList, checked by AssignVisitor, _SummonVisitor and _SummonPerformer; visitor
	/// indexes therefore fall in 0..9 and each needs a matching entry in
	/// m_VisitorDefines.localPoints.
	/// </summary>
	private static int MAX_VISITOR_COUNTS = 10;
  /// <summary>
  /// Number of GenerateFireworks calls per PlayFireworks burst.
  /// </summary>
  private static int FIREWORKS_COUNT = 10;

	/// <summary>
	/// ライトアップするオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_WindowObjectParent;

	/// <summary>
	/// Filled lazily on the first OnWindowLight or OffWindowLight call with the exSprite of each
	/// direct child of m_WindowObjectParent.
	/// </summary>
	private List<exSprite> m_CachedWindowSprite;

	/// <summary>
	/// 主のスクリーンオブジェクト
	/// </summary>
	[SerializeField]
  public List<ScreenChanger> m_MainScreen;
	/// <summary>
	/// 従のスクリーンオブジェクト
	/// </summary>
	[SerializeField]
  public List<ScreenChangerSmooth> m_SubScreen;

	/// <summary>
	/// 1Fのドアを開けるオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_OpenDoorFist;
	/// <summary>
	/// 1Fのドアを閉じるオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_CloseDoorFirst;

	/// <summary>
	/// 2Fのドアを開けるオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_OpenDoorSecond;
	/// <summary>
	/// 2Fのドアを閉じるオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject m_CloseDoorSecond;

	/// <summary>
	/// 花火の定義
	/// </summary>
	[SerializeField]
	private FireWorksDefine m_FireWorksDefine;

	/// <summary>
	/// 花火（水しぶき）の定義
	/// </summary>
	[SerializeField]
	private SplashFireWorksDefine m_SplashFireWorksDefine;

	/// <summary>
	/// 紙吹雪のパーティクル
	/// </summary>
	[SerializeField]
	private List<ParticleEmitter> m_ConfettiParticles;
	/// <summary>
	/// 紙吹雪の座標
	/// </summary>
	[SerializeField]
	private List<Vector3> m_ConfettiParticlePosition;

	/// <summary>
	/// 歩く先の定義
	/// </summary>
	[SerializeField]
	private Vector3 lookPoint;

	/// <summary>
	/// 観客の中心点
	/// </summary>
	[SerializeField]
	private Vector3 visitorsCenter;
	/// <summary>
	/// ステージに入る座標
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints;
  
  /// <summary>
  /// 観客の定義
  /// </summary>
  [SerializeField]
  public VisitorDefine m_VisitorDefines;

  /// <summary>
  /// パフォーマーの定義
  /// </summary>
  [SerializeField]
  public PerfomerDefine m_PerformerDefines;

  /// <summary>
  /// 歩く先のワールド座標格納用
  /// </summary>
  private Vector3 m_LookPointGlobalPoint;
  /// <summary>
  /// 観客の中心地点
  /// </summary>
  private Vector3 m_VisitorCenterGlobalPoint;

  /// <summary>
  /// ステージ演出のリスト
  /// </summary>
  [SerializeField] 
  public List<Performance> m_Performances;
  /// <summary>
  /// シャッフルしたステージリスト
  /// </summary>
  private List<Performance> m_ShufflePerfomances;

  /// <summary>
  /// 次のステージ演出
  /// </summary>
  [HideInInspector]
  public Performance m_NextPerformance;
  /// <summary>
  /// 今のステージ演出
  /// </summary>
  [HideInInspector]
  public Performance m_NowPerformance;

	/// <summary>
	/// Set to true by _StartPerformance once every current performer has been told to start.
	/// </summary>
	public bool IsPerformerEntering = false;

  /// <summary>
  /// List order defines each Performer.index, which selects its WaitingPoint and its singer flag;
  /// ReleasePerformer renumbers after each removal.
  /// </summary>
  private List< Performer> m_Performers = new List<Performer>();
  /// <summary>
  /// Each Visitor.index is the list count at the moment it was assigned, and that index selects its
  /// slot in m_VisitorDefines.globalPoints.
  /// </summary>
  private List< Visitor> m_VisitorList = new List<Visitor>();

	/// <summary>
	/// 座標初期化
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		// The configured entry points are returned through RevisionTurn, so they follow the
		// object's current turn.
		return RevisionTurn(entryPoints);
	}
	public override bool IsBusy()
	{
		// ステージに入るのに使わないのでここは常にfalse
		return false;
	}
	public override bool IsAllBusy()
	{
		// ステージに入るのに使わないのでここは常にfalse
		return false;
	}
	public override bool IsPlayingAnimation()
	{
		// 通常のアニメーションを使わないので常にfalse
		return false;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// ステージに入るのに使わないのでここは常にfalse
		return false;
	}
	/// <summary>
	/// オブジェクト自体のアニメーションが利用可能なのかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsAnimationEnable()
	{
		// ステージの演奏者がいない時だけアニメーションを表示
		return m_Performers.Count <= 0;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Awake()
	{
		// The base class initialises first, so TransformPoint can be used by ResetGlobalPoints.
		base.Awake();
		// グロ一バル座標初期化
		ResetGlobalPoints();

    // A separate copy for _GetRandomPerformance to shuffle; Shuffle is applied to this copy, never
    // to m_Performances.
    m_ShufflePerfomances = new List<Performance>(m_Performances);

    // Do not load SE's in PerformMusic asset for each BGM, load ALL BGM/SE's here
    for (int i = 0; i < m_Performances.Count; ++i)
    {
      // Every performance's BGM is queued for loading up front, so any randomly picked performance
      // can play at once.
      SoundDelayLoad(m_Performances[i].playBGM);
    }
	}
	/// <summary>
	/// 親の座標が変更になった時の処理
	/// </summary>
	protected override void OnChangePosition()
	{
		// グロ一バル座標初期化
		ResetGlobalPoints();
	}
	/// <summary>
	/// 親の回転方向が変更になった時の処理
	/// </summary>
	protected override void OnChangeTurn()
	{
		// グロ一バル座標初期化
		ResetGlobalPoints();
	}
	/// <summary>
	/// グロ一バル座標初期化
	/// </summary>
	private void ResetGlobalPoints()
	{
		// The list is rebuilt from scratch on every call, so after a move or turn no stale world
		// points remain.
		m_VisitorDefines.globalPoints = new List<VisitorDefine.PositionSet>();
		for(int i = 0;i < m_VisitorDefines.localPoints.Count;i ++)
		{
			Vector3 localFromPoint = m_VisitorDefines.localPoints[i].from;
			// Each point is shifted in z by 0.3 times its y before conversion; for example a local
			// from of (2, 10, 0) becomes (2, 10, 3) and is then passed to TransformPoint.
			localFromPoint.z += m_VisitorDefines.localPoints[i].from.y * 0.3f;
			Vector3 localWaitPoint = m_VisitorDefines.localPoints[i].wait;
			localWaitPoint.z += m_VisitorDefines.localPoints[i].wait.y * 0.3f;
			Vector3 localToPoint = m_VisitorDefines.localPoints[i].to;
			localToPoint.z += m_VisitorDefines.localPoints[i].to.y * 0.3f;
			m_VisitorDefines.globalPoints.Add(new VisitorDefine.PositionSet( TransformPoint(localFromPoint),TransformPoint(localWaitPoint),TransformPoint(localToPoint)));
		}
		// The look point and visitor centre are cached in world space too, so their getters return
		// stored values without converting again.
		m_LookPointGlobalPoint = TransformPoint(lookPoint);
		m_VisitorCenterGlobalPoint = TransformPoint(visitorsCenter);
	}
	/// <summary>
	/// 視線先を得る
	/// </summary>
	/// <returns></returns>
	public Vector3 GetLookPoint()
	{
		return m_LookPointGlobalPoint;
	}

	/// <summary>
	/// 現在の観客の数を得る
	/// </summary>
	/// <returns></returns>
	public int GetVisitorCount()
	{
		return m_VisitorList.Count;
	}
	/// <summary>
	/// 現在の演奏者を得る
	/// </summary>
	/// <returns></returns>
	public List<Performer> GetPerformers()
	{
		return m_Performers;
	}
	/// <summary>
	/// 観客エリア中心点
	/// </summary>
	public Vector3 GetVisitorCenter()
	{
		return m_VisitorCenterGlobalPoint;
	}
	/// <summary>
	/// タップイベント
	/// </summary>
	public override void TapAction()
	{
	}
	/// <summary>
	/// 花火を打ち上げる
	/// </summary>
	public void PlayFireworks()
	{
		// Positions are chosen independently for each rocket, so several may launch from the same
		// spot.
		for (int i = 0; i < FIREWORKS_COUNT; i++) {
			GenerateFireworks();
		}
	}
	/// <summary>
	/// 花火をランダムで打ち上げる
	/// </summary>
	public void PlayFireworksRandome()
	{
		// With int arguments Random.Range returns an integer from 0 to 99, which is stored as a
		// float before the percent comparison.
		float randam = UnityEngine.Random.Range (0, 100);
		if (randam < m_FireWorksDefine.RandomPercent) {
			GenerateFireworks ();
		}
	}
	/// <summary>
	/// 花火をインスタンスを生成
	/// </summary>
	private void GenerateFireworks(){

		// The int overload excludes the upper bound, so rand is a valid index from 0 to Count-1.
		int rand = UnityEngine.Random.Range(0, m_FireWorksDefine.PositionList.Count);

		Fireworks fireworksObj = Instantiate (m_FireWorksDefine.Prefab);
		// Parenting comes before the localPosition assignment, so the stored position is relative
		// to the "Fireworks" child rather than to this object.
		fireworksObj.transform.parent = transform.FindChild ("Fireworks");
		fireworksObj.transform.localPosition = m_FireWorksDefine.PositionList[rand];
		fireworksObj.gameObject.SetActive(true);

	}

	/// <summary>
	/// 花火（水しぶき）を打ち上げる
	/// </summary>
	public void PlaySplashFireworks()
	{
		for (int i = 0; i < m_SplashFireWorksDefine.PositionList.Count; i++) {
			GenerateSplashFireworks (i);
		}
	}
	/// <summary>
	/// 花火（水しぶき）をインスタンスを生成
	/// </summary>
	private void GenerateSplashFireworks(int index){

		ParticleSystem fireworksObj = Instantiate (m_SplashFireWorksDefine.Prefab);
		fireworksObj.transform.parent = transform.FindChild ("Fireworks");
		// Unlike GenerateFireworks, splash positions go through RevisionTurn, so they follow the
		// stage's turn.
		fireworksObj.transform.localPosition =  RevisionTurn(m_SplashFireWorksDefine.PositionList[index]);
		fireworksObj.gameObject.SetActive(true);

	}
	/// <summary>
	/// 紙テープを出す
	/// </summary>
	public void PlayParticles()
	{
	}

	/// <summary>
	/// 1Fのドアを開ける
	/// </summary>
	public void OpenFirstFloorDoor(){
		m_OpenDoorFist.SetActive(true);
		m_CloseDoorFirst.SetActive(false);
	}
	/// <summary>
	/// 1Fのドアを閉じる
	/// </summary>
	public void CloseFirstFloorDoor(){
		m_OpenDoorFist.SetActive(false);
		m_CloseDoorFirst.SetActive(true);
	}
	/// <summary>
	/// 2Fのドアを開ける
	/// </summary>
	public void OpenSecondFloorDoor(){
		m_OpenDoorSecond.SetActive(true);
		m_CloseDoorSecond.SetActive(false);
	}
	/// <summary>
	/// 2Fのドアを閉じる
	/// </summary>
	public void CloseSecondFloorDoor(){
		m_OpenDoorSecond.SetActive(false);
		m_CloseDoorSecond.SetActive(true);
	}
	/// <summary>
	/// メインスクリーンを流す
	/// </summary>
	public void OnMainScreen(int genre){
    foreach(ScreenChanger screenChanger in m_MainScreen){
      screenChanger.StopScreen();
    }
    // All screens are stopped first, so only the screen at index genre runs; genre must be a valid
    // index into m_MainScreen.
    m_MainScreen[genre].StartScreen();
	}
	/// <summary>
	/// メインスクリーンを停止する
	/// </summary>
	public void OffMainScreen(){
    foreach(ScreenChanger screenChanger in m_MainScreen){
      screenChanger.StopScreen();
    }
	}
	/// <summary>
	/// サブスクリーンを流す
	/// </summary>
	public void OnSubscreen(){
    foreach(ScreenChangerSmooth screenChanger in m_SubScreen){
      screenChanger.StartScreen();
    }
	}
	/// <summary>
	/// サブスクリーンを停止する
	/// </summary>
	public void OffSubscreen(){
		foreach(ScreenChangerSmooth screenChanger in m_SubScreen){
			screenChanger.StopScreen();
		}
	}

	/// <summary>
	/// ライトアップ（多分黄色くなる物）のアルファを上げる
	/// </summary>
	public void OnWindowLight(){

		if (m_CachedWindowSprite == null) {
			m_CachedWindowSprite = new List<exSprite>();
			foreach (Transform child in m_WindowObjectParent.transform) {
				m_CachedWindowSprite.Add(child.GetComponent<exSprite>());
			}
		}

		// The fade starts from the first sprite's current alpha, so a fade that is cut off part
		// way resumes from the visible level instead of jumping.
		StartCoroutine(_WindowLight(m_CachedWindowSprite[0].color.a, 1f));
	}
	/// <summary>
	/// ライトアップ（多分黄色くなる物）のアルファを下げる
	/// </summary>
	public void OffWindowLight(){

		if (m_CachedWindowSprite == null) {
			m_CachedWindowSprite = new List<exSprite>();
			foreach (Transform child in m_WindowObjectParent.transform) {
				m_CachedWindowSprite.Add(child.GetComponent<exSprite>());
			}
		}

		StartCoroutine(_WindowLight(m_CachedWindowSprite[0].color.a, 0f));
	}

	private IEnumerator _WindowLight(float from, float to)
	{
		var time = 0f;
		var end = 1f;

		while (time < end)
		{
			// Alpha is interpolated over one second with white RGB; for example, going from 0.4 to
			// 1 gives 0.7 at time 0.5.
			var color = new Color(1f, 1f, 1f, Mathf.Lerp(from, to, time / end));

			foreach (var sprite in m_CachedWindowSprite) {
				sprite.color = color;
			}

			time += Time.deltaTime;
			yield return null;
		}

		// The loop ends before time reaches exactly 1, so the target alpha is set explicitly to
		// finish the fade.
		var c = new Color (1f, 1f, 1f, to);

		foreach (var sprite in m_CachedWindowSprite) {
			sprite.color = c;
		}

		yield return null;
	}

	private void Start(){
    // Start runs after Awake, so the global points and the shuffle list already exist when the
    // routine begins.
    StartCoroutine(_Routine());
  }

  public void SetInactiveMicstand(GameObject micstand) {
    if (micstand == null) {
      return;
    }
    Animation animation = micstand.GetComponent<Animation>();
    bool isPlayMicstandShow = animation.IsPlaying("MicstandShow");
    // The stand counts as shown if it is visibly scaled or its show animation is still playing;
    // only then is the hide clip played, so a stand that is already hidden is not animated again.
    bool isGrowUp = micstand.transform.localScale.x > 0.01f || isPlayMicstandShow;
    if (isGrowUp) {
      animation.Play("MicstandHide");
    }
  }

  /// <summary>
  /// メインルーチン
  /// </summary>
  /// <returns></returns>
  private IEnumerator _Routine()
  {
    // One pass of this loop is one full performance cycle; m_NowPerformance is null between
    // cycles, which lets AssignPerformer accept new performers.
    while (true)
    {
      // ステージのパフォーマンスが設定されてない場合は待機
      m_NowPerformance = null;

      // 次のパフォーマンスをセット
      SetNextPerformance();

      // ステージが固定化される場合は待機
      while (objManager == null || !objManager.IsFixed())
      {
        yield return null;
      }

      // パフォーマーが中断中の場合は待機
      while (IsAnyPerformerAbort())
      {
        yield return null;
      }

      // 観客がいない場合は待機
      while (m_VisitorList.Count == 0 && m_Performers.Count == 0)
      {
        yield return null;
      }

      // 演奏者が足りない、または演奏者に実行できない演目状態がある場合は待機
      bool isCanceled = false;
      // The loop repeats until there are as many performers as the next performance has start
      // points and every one of them is in Wait; with no performers _IsAllPerfoermerWait is false,
      // so the loop keeps going.
      while (m_Performers.Count < m_NextPerformance.startPoint.Length || !_IsAllPerfoermerWait())
      {
        // If the stage empties completely, or any performer aborts while gathering, the cycle
        // restarts and a new performance is picked.
        if (m_VisitorList.Count == 0 && m_Performers.Count == 0)
        {
          isCanceled = true;
          break;
        }
        if (IsAnyPerformerAbort())
        {
          isCanceled = true;
          break;
        }

        // 演奏者召喚
        _SummonPerformer();

        // 観客召喚
        _SummonVisitor ();

        // After this pause a second performer call covers cats that are still short after the
        // first batch.
        yield return new WaitForSeconds (2.0f);

        // 追加で１回呼ぶ
        if (m_Performers.Count < m_NextPerformance.startPoint.Length)
        {
          _SummonPerformer();
        }

        // Waits at most 8 seconds for GetGotoDecopartsChara() to drop to zero before the gathering
        // conditions are checked again.
        float wait = 8.0f;
        while( (GetGotoDecopartsChara() > 0) && wait > 0.0f ) {
          wait -= Time.deltaTime;
          yield return null;
        }
      }
      if (isCanceled)
      {
        continue;
      }

      // 最後に演奏を開始する
      m_NowPerformance = m_NextPerformance;
      m_NextPerformance = null;
      _StartPerformance(m_NowPerformance);

      // Visitors are called again once the show starts, to fill up to the cap.
      _SummonVisitor();

      // 演奏者の演出が終わるまでは花火を打ち上げる。。。
      var performerStates = m_Performers.Select(performer => performer.state).ToList();
      // The states are snapshotted into a list first, so the later QuitState check still covers
      // performers that ReleasePerformer removes from m_Performers. Random fireworks then fire
      // every frame while every performer is in any state in this combined mask.
      var performanceState = CharacterState_Decoparts_SecondannivStagePerfomer.aq.Entry | CharacterState_Decoparts_SecondannivStagePerfomer.aq.ToWaitPoint | CharacterState_Decoparts_SecondannivStagePerfomer.aq.Wait | CharacterState_Decoparts_SecondannivStagePerfomer.aq.InRoute | CharacterState_Decoparts_SecondannivStagePerfomer.aq.Action;
      while (_IsAllPerformerSameState(performanceState))
      {
        PlayFireworksRandome();
        yield return null;
      }


      // パフォーマーが中断していない場合は花火を打ち上げる。。。
      if (!IsAnyPerformerAbort () && objManager.IsFixed()) {
        // The finale runs only when no performer aborted and the stage is still fixed; otherwise
        // the routine goes straight to sending visitors out.
        PlayFireworks ();
        PlaySplashFireworks ();
        PlayParticles ();

        float gladTime = UnityEngine.Random.Range (6.0f, 8.0f);
        // Lasts a random 6 to 8 seconds and stops early if the stage stops being fixed;
        // PlayCheerSE skips a voice that is already playing, so calling it every frame does not
        // stack sounds.
        for (float t = 0.0f; t < gladTime && objManager.IsFixed (); t += Time.deltaTime) {
          // オーディエンスの歓声
          PlayCheerSE ();
          // Every visitor state gets Glad each frame, using a fresh 0.5-second timing value.
          ActionVisitor (VisitorAction.Glad, 0.5f);
          yield return null;
        }
      }
      // 退場アニメーション
      _ExitVisitor ();

      // 演奏者の演出が終わるまでは主ルーチンを止める
      while (!performerStates.All(state => state.QuitState))
      {
        // Uses the snapshot from before the show, so performers that have already been released
        // still count until their state reports QuitState.
        yield return null;
      }

      // Closes both doors and fades the window light out once every performer has quit.
      ResetOptionObjects ();

			// The next cycle starts only after ReleaseVisitor has emptied m_VisitorList.
			while (m_VisitorList.Count != 0) {
        yield return null;
      }

      m_NowPerformance = null;
    }
  }

  // 後片付け
  public void ResetOptionObjects() 
  {
    // Both doors are set back to their closed objects and OffWindowLight fades the window sprites
    // to alpha 0.
    CloseSecondFloorDoor();
    CloseFirstFloorDoor();
    OffWindowLight();
  }

	/// <summary>
	/// 次のステージパフォーマンスを決める
	/// </summary>
	private void SetNextPerformance()
	{
		// Runs at the top of every cycle, so a cancelled gathering also gets a newly picked
		// performance.
		m_NextPerformance = _GetRandomPerformance();
	}

  public void PlayStageBGM() 
  {
    if (m_NowPerformance == null) {
      return;
    }
    // The bgm field is set before PlayBGM, which receives true; nothing plays when no performance
    // is current.
    bgm = m_NowPerformance.playBGM;
    PlayBGM (true);
  }

  public void StopStageBGM() 
  {
    if (m_NowPerformance == null) {
      return;
    }
    StopBGM ();
  }

  public void PlayCheerSE() 
  {
    // Stays silent when the stage is not fixed or has no audience.
    if (!objManager.IsFixed () || m_VisitorList.Count == 0)
    {
      return;
    }

    var se = m_CheerSEList [UnityEngine.Random.Range (0, m_CheerSEList.Length)];
    SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance ();
    if (!soundManager.IsPlayingSE (se)) {
      // A voice is started only if that exact voice is not already playing, and it is passed -1 as
      // the second argument.
      soundManager.Play (se, -1);
    }
  }

  /// <summary>
  /// ランダムでステージパフォーマンスを得る
  /// </summary>
  /// <returns></returns>
  private Performance _GetRandomPerformance()
  {
    // Returns whatever sits first in m_ShufflePerfomances after ArrayUtility_.Shuffle is called on
    // it; the list must not be empty.
    ArrayUtility_.Shuffle(m_ShufflePerfomances);
    return m_ShufflePerfomances[0];
  }

  /// <summary>
  /// 演奏者を割り当てる
  /// </summary>
  /// <param name="chara"></param>
  /// <returns></returns>
  public Performer AssignPerformer(Character chara,CharacterState_Decoparts_SecondannivStagePerfomer state)
  {

    // Returns null while a performance is current, so performers can join only between
    // performances.
    if (m_NowPerformance != null)
    {
      return null;
    }
    var performer = new Performer();
    performer.state = state;
    performer.chara = chara;
    // The new performer gets the next free position, so indexes run 0..Count-1 and map onto
    // WaitingPoint and singer.
    performer.index = m_Performers.Count;
    m_Performers.Add(performer);

    return performer;
  }

  /// <summary>
  /// 演奏者を解放する
  /// </summary>
  /// <param name="performer"></param>
  public void ReleasePerformer(Performer performer)
  {
    // Renumbering keeps indexes contiguous; removing index 1 of three performers turns the old
    // index 2 into 1, moving it to the second waiting point.
    m_Performers.Remove(performer);
    for (int i = 0; i < m_Performers.Count; i++)
    {
      m_Performers[i].index = i;
    }
  }

  /// <summary>
  /// 演奏者のステートに演奏開始を指示する
  /// </summary>
  /// <param name="performance"></param>
  private void _StartPerformance(Performance performance)
  {
    foreach (var performer in m_Performers)
    {
      performer.state.StartPerformance(performance);
    }
		// All performers are told to start in the same frame, in list order.
		IsPerformerEntering = true;
  }

  /// <summary>
  /// 中断を指示する
  /// </summary>
  public void _AbortPerformance()
  {
    foreach (var performer in m_Performers)
    {
      // Setting the flag on every performer makes IsAnyPerformerAbort true, which cancels
      // gathering or skips the finale in _Routine.
      performer.state.m_IsPerformanceAbort = true;
    }
  }

  /// <summary>
  /// パフォーマーが中断中かどうか
  /// </summary>
  /// <returns></returns>
  public bool IsAnyPerformerAbort()
  {
    return m_Performers.Any(perfoermer => perfoermer.state.m_IsPerformanceAbort);
  }

  /// <summary>
  /// パフォーマーが全員待機中かどうか
  /// </summary>
  /// <returns></returns>
  public bool IsAllStandby()
  {
    // Passes when every performer is in Exit or Wait; it is false when there are no performers.
    return _IsAllPerformerSameState(CharacterState_Decoparts_SecondannivStagePerfomer.aq.Exit | CharacterState_Decoparts_SecondannivStagePerfomer.aq.Wait);
  }

  /// <summary>
  /// パフォーマーが全員待機中かどうか
  /// </summary>
  /// <returns></returns>
  private bool _IsAllPerfoermerWait()
  {
    return _IsAllPerformerSameState(CharacterState_Decoparts_SecondannivStagePerfomer.aq.Wait);
  }

  /// <summary>
  /// パフォーマーのステートが少なくともひとつは state と同じなら true を返却
  /// </summary>
  /// <returns></returns>
  private bool _Any(CharacterState_Decoparts_SecondannivStagePerfomer.aq state)
  {
    if (m_Performers.Count == 0)
    {
      return false;
    }
    // Compares for exact equality, unlike _IsAllPerformerSameState, which tests mask bits.
    return m_Performers.Any(performer => {return performer.state.m_PerformerState == state;} );
  }

  /// <summary>
  /// パフォーマーのステートが全部state と同じなら true を返却
  /// </summary>
  /// <returns></returns>
  private bool _IsAllPerformerSameState(CharacterState_Decoparts_SecondannivStagePerfomer.aq state)
  {
    if (m_Performers.Count == 0)
    {
      return false;
    }
    // A performer matches if its state shares any bit with the mask; with the mask Exit|Wait, a
    // performer in Wait matches and one in Action does not, so the result is false.
    return m_Performers.All(performer => {return (performer.state.m_PerformerState & state) != 0;} );
  }

  public Vector3 GetPerformerWaitPoint(Performer performer) 
  {
    // Requires WaitingPoint to have an entry for every performer index; the point is converted
    // with TransformPoint on each call rather than cached.
    return TransformPoint (m_PerformerDefines.WaitingPoint [performer.index]);
  }

  public List<Vector3> GetPerformerToWaitPoint() 
  {
    return TransformPointList (m_PerformerDefines.ToWaitPoint);
  }

  /// <summary>
  /// 演奏丈満員かどうか
  /// </summary>
  /// <returns></returns>
  public bool IsPerformerFull()
  {
    // Reports full when no next performance is set, so IsUsable sends arrivals to the audience
    // instead of the stage.
    if (m_NextPerformance == null || m_NextPerformance.startPoint.Length <= m_Performers.Count)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// 演奏者かどうか判定
  /// </summary>
  /// <returns></returns>
  public bool IsSinger(Performer performer)
  {
    // Returns false when there is no current performance, no singer array, or the performer's
    // index is past the end of the array.
    if (m_NowPerformance == null || m_NowPerformance.singer == null || m_NowPerformance.singer.Length <= performer.index)
    {
      return false;
    }
    return m_NowPerformance.singer[performer.index];
  }

  /// <summary>
  /// 観客を動かす
  /// </summary>
  private void ActionVisitor(VisitorAction action, float period)
  {
    // One timing value from GameController.GetAfterTime is shared by every visitor in this call;
    // visitors whose state is null are skipped.
    var timeRoutine = GameController.GetAfterTime(period);
    foreach (var visitor in m_VisitorList)
    {
      if (visitor.state != null)
      {
        visitor.state.Action(action, timeRoutine);
      }
    }
  }

  /// <summary>
  /// 観客データを作成
  /// </summary>
  /// <param name="index"></param>
  /// <returns></returns>
  private Visitor _CreateVisitor(int index)
  {
    var visitor = new Visitor();
    visitor.index = index;
    return visitor;
  }

  /// <summary>
  /// 観客を作る
  /// </summary>
  /// <param name="chara"></param>
  public Visitor AssignVisitor(Character chara,CharacterState_Decoparts_SecondannivStageVisitor state)
  {
    // Returns null once the cap of 10 is reached, so the caller must handle a rejected character.
    if(MAX_VISITOR_COUNTS <= m_VisitorList.Count)
    {
      return null;
    }
    // The index comes from the current count, so after a release a newly assigned visitor can get
    // an index that a remaining visitor already has.
    var visitor = _CreateVisitor(m_VisitorList.Count);
    visitor.chara = chara;
    visitor.state = state;
    m_VisitorList.Add(visitor);
    return visitor;
  }

  /// <summary>
  /// 観客データを解放
  /// </summary>
  /// <param name="visitor"></param>
  public void ReleaseVisitor(Visitor visitor)
  {
    // A null visitor or one that is not in the list is ignored.
    if (visitor != null) {
      if (m_VisitorList.Contains (visitor)) {
        m_VisitorList.Remove (visitor);
      }
    }
  }

  /// <summary>
  /// 観客退場
  /// </summary>
  public void _ExitVisitor()
  {
    foreach(var visitor in m_VisitorList)
    {
      // Visitor states are told to quit; _Routine then waits for the list to empty before the next
      // cycle.
      visitor.state.Quit();
    }
  }

  /// <summary>
  /// 観客の開始点を得る
  /// </summary>
  public Vector3 GetVisitorFromPosition(Visitor visitor)
  {
    // The index must be within globalPoints, which has one entry per localPoints entry; the other
    // two getters follow the same rule.
    return m_VisitorDefines.globalPoints[visitor.index].from;
  }
  /// <summary>
  /// 観客の待機点を得る
  /// </summary>
  public Vector3 GetVisitorWaitPosition(Visitor visitor)
  {
    return m_VisitorDefines.globalPoints[visitor.index].wait;
  }
  /// <summary>
  /// 観客の終了点を得る
  /// </summary>
  public Vector3 GetVisitorToPosition(Visitor visitor)
  {
    return m_VisitorDefines.globalPoints[visitor.index].to;
  }

  /// <summary>
  /// 観客を召喚
  /// </summary>
  private void _SummonVisitor()
  {
    if(MAX_VISITOR_COUNTS <= m_VisitorList.Count )
    {
      return;
    }
		var localUsableCatsCenterPos = transform.localPosition; // 適当に場内
		// The search radius for visitors is fixed and wide compared with the 2 to 3 used for
		// performers.
		var baseDistance =64;

    // Characters that are already visitors or performers are excluded from the search.
    var matchCats = CatController.GetNearFreeWalkCat(localUsableCatsCenterPos, baseDistance, 
      m_VisitorList.Select(visitor => visitor.chara)
            .Union(m_Performers.Select(performer => performer.chara))
            .ToArray());
    foreach (var cat in matchCats)
    {
			// Each match is sent with a null point, unlike the performer call, which passes the
			// turned entry point.
			cat.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null));
    }
  }
  private void _SummonPerformer()
  {
    if (IsMaxPerformer())
    {
      return;
    }

		// Performers are not called while the stage is not fixed or has no object manager.
		if(objManager == null || !objManager.IsFixed()){
			return;
		}

		var localUsableCatsCenterPos = transform.localPosition; // 適当に場内
		// The int overload excludes the upper bound, so the radius is 2 or 3.
		var baseDistance = UnityEngine.Random.Range(2, 4);
    var matchCats = CatController.GetNearFreeWalkCat(localUsableCatsCenterPos, baseDistance,
      m_VisitorList.Select(visitor => visitor.chara)
            .Union(m_Performers.Select(performer => performer.chara))
            .ToArray());
    // If no free cat is near and performers are still short, current visitors become the
    // candidates and are sent to the stage instead.
    if (matchCats.Length <= 0) {
      // ネコが足りなかったのでパフォーマ数条件ちぇぇく
      if (m_Performers.Count >= m_NextPerformance.startPoint.Length)
      {
        return;
      }
      // 呼んだら舞台に移動する観客をCharacterStateで切り替える
      matchCats = m_VisitorList.Select(visitor => visitor.chara).ToArray();
      if (matchCats.Length <= 0)
        return;
    }

    // パフォーマー用に足りない数を呼んだネコの数から算出し足りない数分舞台へ送る
    int performerCount = m_Performers.Count;
    // Sends the shortfall, limited by how many cats were found; with 3 start points, 1 performer
    // and 5 cats found, addCount is 2.
    int addCount = Mathf.Max(0, Mathf.Min(matchCats.Length, m_NextPerformance.startPoint.Length - performerCount));
    for (int i = 0; i < addCount; i++)
    {
      // Every performer candidate goes to the first entry point, after it has been turned.
      Vector3 stageEntryPoint = RevisionTurn(entryPoints[0]);
      matchCats[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, stageEntryPoint));
    }

    // とりあえず10となるように足りない分の観客を再度呼ぶ
    if(m_VisitorList.Count < MAX_VISITOR_COUNTS)
    {
      // Cats beyond addCount are called as audience while the visitor cap is not yet reached.
      for (int i = addCount; i < matchCats.Length; i++)
      {
				matchCats[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null));
      }
    }
  }

  /// <summary>
  /// 演奏者が揃っているかどうか
  /// </summary>
  /// <returns></returns>
  private bool IsMaxPerformer()
  {
    // A missing next performance counts as full, so no performer is called.
    if (m_NextPerformance == null)
    {
      return true;
    }
    return m_Performers.Count >= m_NextPerformance.startPoint.Length;
  }

  /// <summary>
  /// ネコキャラが参加できるかどうか
  /// </summary>
  /// <param name="chara"></param>
  /// <returns></returns>
  protected override DecopartsManager.Param IsUsable(Character chara)
  {

	// Only characters with no state, or already in GotoDecoparts, can take part.
	if(chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts){
		return null;
	}

    // The character's offset from this object is turned into the stage's frame and then tested
    // against each entry point.
    Vector3 relay = RevisionTurn(chara.transform.localPosition - transform.localPosition);
    foreach (Vector3 enrty in entryPoints)
    {
      // An entry point is used only if the character is within ENTRY_DISTANCE_LIMIT_SQR, a squared
      // distance, of it.
      if ((enrty - relay).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
      {
        continue;
      }
      // With no next performance the loop breaks and the method returns null, so nobody joins.
      if (m_NextPerformance == null)
      {
        break;
      }
      var routineParam = new RoutineParam();

      // The first entry point in range decides the role: audience when performer slots are full,
      // performer otherwise.
      if (IsPerformerFull())
      {
        return CreateParam(CharacterState.Decoparts_SecondannivStageVisitor, routineParam);
			}

			// 演奏者で登場ルーチン
			return CreateParam(CharacterState.Decoparts_SecondannivStagePerfomer, routineParam);
    }
    return null;
  }
}
