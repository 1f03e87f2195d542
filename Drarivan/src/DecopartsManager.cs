/*
 * Base component for placed objects that characters walk to and use. While its ObjectManager
 * reports fixed, each instance registers its border grid cells into a static map keyed by grid
 * coordinate. Lookups either gather the instances near a character's position or scan the whole
 * map for a given item, then ask each through the virtual IsUsable or IsWaitLine hooks for a
 * Param. Awake builds the entry grids and their list nodes, which Update's register and unregister
 * steps then reuse. Update also fires turn-change notifications, runs the auto-attract timer and
 * counts down the tap cooldown. A static flag lets only one instance's BGM start until that
 * instance stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 配置物の基底クラス
/// </summary>
public class DecopartsManager : MonoBehaviour
{
	public const float ENTRY_DISTANCE_LIMIT_SQR = 0.2f; // 相手が自分に入ってきた時に寄っていける距離の制限値.
	public const float TAP_INTERVAL_TIME_SEC = 1.0f;	// タップした際にユーザーがリアクションをするまでにかかるステート指定時間.
	[SerializeField]
	public bool customerUseFlag = false; // お客さん専用の配置物ならtrue.
	[SerializeField]
	public int attracts = 1; // 召喚時の収集数
	[SerializeField]
	public int attractsWhenCall = 1; // 召喚ボタン押した時の収集数
	[SerializeField]
	public bool enableAutoAttact = false; // 自動で集まるならtrue
	[SerializeField]
	public float minAutoAttractInterval = 60; // 自動で集まる際の最短間隔
	[SerializeField]
	public float maxAutoAttractInterval = 120;// 自動で集まる際の最長間隔
	[SerializeField]
	public int minAutoAttracts = 1; // 自動で集まる猫の集合数最小値
	[SerializeField]
	public int maxAutoAttracts = 5; // 自動で集まる猫の集合数最大値
	[NonSerialized, HideInInspector]
	public bool Working = false;				// 猫がパーツの目的地に向かっているとき true
	[SerializeField]
	public int extraUseInterval;							// 「あれば使う」猫の利用間隔
	[HideInInspector]
	public float m_WaitTapTimeSec = 0.0f;       // 触ってから猫が反応するまでの間隔.
	[SerializeField]
	protected List<SoundManager.SE> m_tapSEList;
	protected ObjectManager objManager;
	/// <summary>
	/// Read from ObjectManager in Awake before SetEntryGrid, which needs it to lay out the border
	/// cells.
	/// </summary>
	protected int edgeLength; // "4" など、正方形の辺の長さ
	/// <summary>
	/// Seconds left until the next auto-attract. It stays -1 until Awake draws a value between
	/// minAutoAttractInterval and maxAutoAttractInterval.
	/// </summary>
	private float autoAttractInterval = -1.0f;

	[Serializable]
	public class EntryGrid {
		[NonSerialized]
		public LinkedListNode<EntryGrid> node;
		[NonSerialized]
		public DecopartsManager manager;
		[NonSerialized]
		public int index;
		public Vector2Int offset;
	}

	// 通常猫に表示するパラメータ
	public class Param {
		public readonly DecopartsManager manager;
		public readonly object param;
		public readonly CharacterState state;

		public Param(DecopartsManager manager_, object param_, CharacterState state_) {
			manager = manager_;
			param = param_;
			state = state_;
		}
	}

	/// <summary>
	/// Coordinate at the last registration; Update compares it with m_Coord to move the map entries
	/// when the part moves.
	/// </summary>
	private Vector2Int beforeCoord = Vector2Int.minValue;

	/// <summary>
	/// Reused buffer that GetAdjustCoord fills in GetUsableDecoparts, so no new list is allocated
	/// per call.
	/// </summary>
	static List<Vector2Int> s_Coords = new List<Vector2Int> ();
	/// <summary>
	/// Grid coordinate to entry grids of every registered part covering that cell; several parts
	/// can share one cell.
	/// </summary>
	static Dictionary<Vector2Int, LinkedList<EntryGrid>> decopartsMap = new Dictionary<Vector2Int, LinkedList<EntryGrid>> ();
	/// <summary>
	/// Set by whichever instance starts its BGM and cleared by that instance's StopBGM; while it is
	/// set, PlayBGM on any other instance does nothing.
	/// </summary>
	static bool isPlayingBGMGlobal = false;

	protected virtual void OnChangePosition() {
	}

	/// <summary>
	/// True while this part's entry grids are linked into decopartsMap.
	/// </summary>
	private bool register = false;
	/// <summary>
	/// Stays null until the first registered Update records HasTurned, so no OnChangeTurn fires on
	/// that first frame.
	/// </summary>
	private bool? beforeTurnFlag = null;

	protected virtual void OnChangeTurn() {
	}

	public virtual void OnFinish() {
	}

	/// <summary>
	/// 原点に置かれていると仮定したローカル座標を、回転と配置位置を反映した位置に変換する。
	/// </summary>
	/// <param name="p">P.</param>
	public UnityEngine.Vector3 TransformPoint(UnityEngine.Vector3 p) {
		// Mirrors X when turned, then offsets by localPosition. Example: p=(1,2,0), turned,
		// localPosition (5,0,0) gives (4,2,0).
		p = RevisionTurn(p);
		p += transform.localPosition;
		return p;
	}
	public UnityEngine.Vector3[] TransformPoint(System.Collections.Generic.List<UnityEngine.Vector3> p) {
		return TransformPoint(p.ToArray());
	}

	/// <summary>
	/// TransformPoint の結果を List で返す。
	/// </summary>
	/// <returns>The point list.</returns>
	/// <param name="p">P.</param>
	public System.Collections.Generic.List<UnityEngine.Vector3> TransformPointList(System.Collections.Generic.List<UnityEngine.Vector3> p) {
		return new System.Collections.Generic.List<UnityEngine.Vector3>(TransformPoint(p.ToArray()));
	}
	public UnityEngine.Vector3[] TransformPoint(UnityEngine.Vector3[] p) {
		return System.Array.ConvertAll(p, TransformPoint);
	}

	public UnityEngine.Vector3 InverseTransformPoint(UnityEngine.Vector3 p) {
		// Subtracts first and mirrors second, the reverse order of TransformPoint; mirroring X
		// undoes itself, so this returns the original local point.
		p -= transform.localPosition;
		p = RevisionTurn(p);
		return p;
	}

	/// <summary>
	/// その配置物の GetEntryPoints にセットした位置に、いま待機している
	/// 列状のキャラがいる場合は、その位置を返す
	/// </summary>
	protected virtual DecopartsManager.Param IsWaitLine(Character chara) {
		return null;
	}

	/// <summary>
	/// その配置物のGetEntryPointsで設定された位置に、
	/// {いまくる予定がある} or {もういる} キャラがいる場合は、その位置を返す
	/// </summary>
	protected virtual DecopartsManager.Param IsUsable(Character chara) {
		return null;
	}
	
	/// <summary>
	/// 配置物が回転しているか
	/// </summary>
	public virtual bool IsTurned() {
		// Reports not turned while objManager is null, which is the case before Awake.
		return objManager != null && objManager.HasTurned;
	}
	
	/// <summary>
	/// 状態が動作可能かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsReady () {
		// エディタで編集中のものを利用可能と判定するのは意図と異なるので……。
		if ( objManager != null && objManager.IsReady () ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 立ち入りキューシステムを利用するか
	/// </summary>
	/// <returns></returns>
	public virtual bool UsedQueueSystem() {
		return false;
	}


	/// <summary>
	/// ターンが反映されたポジションに変換する
	/// </summary>
	/// <param name="p">変換されるべきポジション</param>
	public Vector3 RevisionTurn(Vector3 p)
	{
		// Both sides of the || reduce to !IsTurned(), so customerUseFlag has no effect on the
		// result.
		if (!customerUseFlag && !IsTurned() || customerUseFlag && !IsTurned()) {
			return p; // 回転していない場合はそのまま
		}
		
		p.x = -p.x; // 回転している場合はX座標を反転させる。
		return p;
	}
	public Vector3[] RevisionTurn(Vector3[] p) {
		return Array.ConvertAll(p, (v) => { return RevisionTurn(v); });
	}
	public System.Collections.Generic.List<UnityEngine.Vector3> RevisionTurn(System.Collections.Generic.List<UnityEngine.Vector3> p) {
		System.Collections.Generic.List<UnityEngine.Vector3> _p = new System.Collections.Generic.List<UnityEngine.Vector3> ();
		foreach (var v in p) {
			_p.Add (RevisionTurn (v));
		}
		return _p;
	}
	
	public bool IsTapEnable()
	{
		return m_WaitTapTimeSec <= 0.0f;
	}

	public void ResetTapInterval()
	{
		m_WaitTapTimeSec = TAP_INTERVAL_TIME_SEC;
	}

	// 現在の配置物がアニメーション再生中かどうか
	public virtual bool IsPlayingAnimation()
	{
		return false;
	}

	// 現在の配置物がアニメーションを再生可能な状態かどうか
	public virtual bool IsAnimationEnable()
	{
		return true;
	}
	
	/// <summary>
	/// 猫が利用中か
	/// </summary>
	public virtual bool IsBusy()
	{
		return false;
	}
	
	/// <summary>
	/// 全部の場所に猫がいるとき true
	/// </summary>
	public virtual bool IsAllBusy()
	{
		return false;
	}
	
	/// <summary>
	/// 特定の入り口を猫が使用中か
	/// </summary>
	/// <param name="entryPointIndex">入り口のインデックス</param>
	public virtual bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	public bool IsWearingEnable() {
		// ブラックリストに登録されていれば装着不可能
		if (DecopartsBlackList.WearingBlackList.Contains (transform.name)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// 入り口を取得する
	/// </summary>
	public virtual UnityEngine.Vector3[] GetEntryPoints()
	{
		return null;
	}

	/// <summary>
	/// 配置物をタップしたときに呼ばれる
	/// </summary>
	public virtual void TapAction()
	{
		if(m_tapSEList != null && m_tapSEList.Count > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so the index always falls
			// inside the list.
			int tapSEIndex = UnityEngine.Random.Range(0, m_tapSEList.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(m_tapSEList[tapSEIndex], -1);
		}
	}

	public void PlayDecopartsTapAnime()
	{
		Animation anim = GetComponent<Animation>();
		if(anim == null || anim.isPlaying)
		{
			return;
		}
		string[] tapAnimeNames = new string[] { "DecopartsTap", "DecopartsTap2" };
		// Play is called for each clip that exists, so when both exist the second call is the last
		// one made.
		foreach(var animeName in tapAnimeNames)
		{
			AnimationClip clip = anim.GetClip(animeName);
			if(clip == null)
				continue;
			anim.Play(animeName);
		}
	}

	/// <summary>
	/// 猫が利用可能な配置物か
	/// </summary>
	public bool CanUsing() {
		// Returns false when any current upgrade event targets this item, when an upgrade or
		// facility event on this object is active, or when there are no entry points.
		var events = UpgradeEventModelExtentions.GetCurrentEvent(EventController.sInstance.upgradeEvent);
		foreach (var eve in events) {
			var item = (int) objManager.m_Item;
			// This check sits inside the loop, so with no current events a non-positive item id is
			// not rejected here.
			if (item <= 0) {
				return false;
			}
			if (eve.IsTarget(item)) {
				return false;
			}
		}

		UpgradeEventManager manager = GetComponent<UpgradeEventManager>();
		if (manager != null && manager.IsActiveEvent()) {
			return false;
		}

		EventFacilityManager eventFacilityManager = GetComponent<EventFacilityManager>();
		if ( eventFacilityManager != null && eventFacilityManager.IsActiveEvent() ) {
			return false;
		}

		var entries = GetEntryPoints();
		if (entries == null || entries.Length == 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// 猫が利用可能な配置物を探す
	/// </summary>
	/// <returns>見つかった配置物</returns>
	public static Param GetUsableDecoparts(Character chara) {
		var pos = chara.transform.localPosition;
		// pos 位置に該当する Grid を探す。
		var bIsWarp = false;
		// Fills s_Coords with the grid cells for the character's position; an empty result means
		// there is nothing to look up.
		MapController.sInstance.GetAdjustCoord(pos, s_Coords, out bIsWarp);
		if (s_Coords.Count == 0) {
			return null; // 見つからない
		}
		List<DecopartsManager> nearby = ListPool<DecopartsManager>.Get();
		for(int i = 0, max = s_Coords.Count; i < max; i++) {
			var p = s_Coords [i];
			LinkedList<EntryGrid> linked_list;
			if (!decopartsMap.TryGetValue(p, out linked_list)) {
				continue;
			}
			for (var node = linked_list.First; node != null; node = node.Next) {
				var grid = node.Value;
				// A part covering several of the searched cells would otherwise be added more than
				// once.
				if (nearby.IndexOf(grid.manager) == -1) {
					nearby.Add(grid.manager);
				}
			}
		}
		if (nearby.Count == 0) {
			ListPool<DecopartsManager>.Release(nearby);
			return null;
		}

		// Shuffled so that, among several usable parts, the same one is not always picked first.
		ArrayUtility_.Shuffle(nearby);
		for (int i = 0, max = nearby.Count; i < max; i ++) {
			var decoparts = nearby[i];
			var param = IsUsableDecoparts(chara, decoparts);
			if (param != null) {
				// Only a part that returned a Param is recorded. The pooled list goes back to
				// ListPool on every return path.
				chara.LastUseDecoparts = decoparts;
				ListPool<DecopartsManager>.Release (nearby);
				return param;
			}
		}
		ListPool<DecopartsManager>.Release (nearby);
		return null;
	}

	/// <summary>
	/// 入り口待機できる配置物を探す
	/// </summary>
	/// <returns>見つかった配置物</returns>
	public static DecopartsManager.Param GetWaitLineDecoparts(Character chara, ItemList item, bool isWearing) {
		// Scans every registered cell rather than the cells near the character. A part registered
		// in several cells can be checked more than once, and the first match in dictionary order
		// wins.
		foreach (var node_pair in decopartsMap) {
			foreach (var grid in node_pair.Value) {
				if (grid == null) {
					continue;
				}
				if (grid.manager == null) {
					continue;
				}

				if (grid.manager.objManager.m_Item == item) {
					// 猫が利用可能な配置物か
					var param = IsWaitLineDecoparts(chara, grid.manager, isWearing);
					if (param != null) {
						return param;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 待機状態が利用可能な配置物か判定する
	/// </summary>
	/// <returns>キャラが利用可能な入り口、またはnull</returns>
	public static Param IsWaitLineDecoparts(Character chara, DecopartsManager parts, bool isWearing = true) {
		if ((parts == null) || (chara == null)) {
			return null;
		}

		// Rejects when wearing is requested, the part's name is on the blacklist, and
		// chara.m_AccessoryManager.CanUnset() is true.
		if( isWearing && !parts.IsWearingEnable() && chara.m_AccessoryManager.CanUnset() ) {
			return null;
		}

		if (!parts.IsReady()) {
			return null;
		}
		
		// The base IsWaitLine returns null, so only subclasses that override it can offer a
		// waiting line.
		return parts.IsWaitLine(chara);
	}

	/// <summary>
	/// 猫が利用可能な配置物を探す
	/// </summary>
	/// <returns>見つかった配置物</returns>
	public static Param GetUsableDecoparts(Character chara, ItemList item, bool isWearing = true) {
		foreach (var node_pair in decopartsMap) {
			foreach (var grid in node_pair.Value) {
				if (grid == null) {
					continue;
				}
				if (grid.manager == null) {
					continue;
				}
				
				if (grid.manager.objManager.m_Item == item) {
					// 猫が利用可能な配置物か
					var param = IsUsableDecoparts(chara, grid.manager, isWearing);
					if (param != null) {
						return param;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	///猫が利用可能な配置物かどうかを判定する
	/// </summary>
	/// <returns>キャラが利用可能な入り口、またはnull</returns>
	public static Param IsUsableDecoparts(Character chara, DecopartsManager parts, bool isWearing = true) {
		if ((parts == null) || (chara == null)) {
			return null;
		}
		
		// Customer-only parts accept only characters that carry a Customer component.
		if (parts.customerUseFlag) {
			Customer customer = chara.GetComponent ( typeof ( Customer ) ) as Customer;
			if (customer == null) {
				return null; // お客さん以外がお客さん用配置物の利用を試みている
			}
		}

		if( isWearing && !parts.IsWearingEnable() && chara.m_AccessoryManager.CanUnset() ) {
			return null;
		}
		
		if (!parts.IsReady()) {
			return null;
		}
		
		// The base IsUsable returns null, so a plain DecopartsManager is never usable.
		return parts.IsUsable(chara);
	}

	protected DecopartsManager.Param CreateParam(CharacterState state, object param) {
		return new DecopartsManager.Param(this, param, state);
	}

	// 配置物に到着するまでの遠隔重複防止機能の登録
	private int gotoCount = 0;
	/// <summary>
	/// Counts characters heading to this part; each Acquire needs a matching Release for
	/// GetGotoDecopartsChara to stay accurate.
	/// </summary>
	public void AquireGotoDecoparts() {
		gotoCount++;
	}
	public void ReleaseGotoDecoparts() {
		gotoCount--;
	}
	public int GetGotoDecopartsChara() {
		return gotoCount;
	}

	protected virtual void SetEntryGrid() {
		if (entryGrids == null) {
			entryGrids = new System.Collections.Generic.List<DecopartsManager.EntryGrid> ();
		}

		// Walks an edgeLength by edgeLength square and keeps only its border cells. With
		// edgeLength 4, 12 of the 16 cells are kept; i=5 gives y=1, x=1, an interior cell, which
		// is skipped. edgeLength 1 yields the single offset (0,0).
		for (int i = 0; i < edgeLength * edgeLength; i ++) {
			var y = i % edgeLength;
			var x = i / edgeLength;
			if (y == 0 || y == edgeLength - 1 || x == 0 || x == edgeLength - 1) {
				var grid = new DecopartsManager.EntryGrid ();
				// The row index becomes a negative X offset and the column index a positive Y
				// offset.
				grid.offset = new Vector2Int (-y, x);
				entryGrids.Add (grid);
			}
		}
	}
	
	/// <summary>
	/// キューシステムであってもお客さんが利用できるか
	/// </summary>
	/// <returns></returns>
	public virtual bool AcceptableFromQueue() {
		// 通常は利用できない
		return false;
	}

	/// <summary>
	/// Needs an ObjectManager on the same GameObject. A subclass overriding SetEntryGrid must fill
	/// entryGrids, because every grid is given its manager, index and node below.
	/// </summary>
	protected virtual void Awake () {
		objManager = GetComponent<ObjectManager>();
		edgeLength = objManager.EdgeLength();
		SetEntryGrid();
		// 入り口の順番号を振る
		for (int i = 0; i < entryGrids.Count; i ++) {
			var grid = entryGrids [i];
			grid.manager = this;
			grid.index = i;
			grid.node = new System.Collections.Generic.LinkedListNode<DecopartsManager.EntryGrid>(grid);
		}

		// Delay before the first auto-attract.
		autoAttractInterval = UnityEngine.Random.Range(minAutoAttractInterval, maxAutoAttractInterval);

		// Queues the BGM clip for loading ahead of use when one is set.
		if (bgm != default(SoundManager.SE) && bgm != SoundManager.SE.None) {
			SoundDelayLoad(bgm);
		}
	}

	protected virtual void Update () {
		// While the part is not fixed it is pulled from the map and the rest of Update is skipped,
		// so the auto-attract and tap timers pause.
		if (!objManager.IsFixed()) {
			_UnregisterMap();
			return;
		}

		var pos = objManager.m_Coord;
		if (pos != beforeCoord || !register) {
			// Unregister comes first because _RegisterMap returns at once while register is true.
			_UnregisterMap();
			_RegisterMap();
			beforeCoord = pos;
		}

		if (register) {
			var turned = objManager.HasTurned;
			// Fires only when the turn state differs from the value recorded on an earlier
			// registered frame.
			if (beforeTurnFlag != null && (turned != beforeTurnFlag.GetValueOrDefault() || !beforeTurnFlag.HasValue)) {
				OnChangeTurn();
			}
			beforeTurnFlag = turned;
		}

		if(enableAutoAttact)
		{
			var delta = UnityEngine.Time.deltaTime;
			autoAttractInterval -= delta;
			if( autoAttractInterval < 0.0f )
			{
				// maxAutoAttracts + 1 makes the maximum reachable with the int overload. Example:
				// min 1 and max 5 give 1 to 5.
				var attracts = UnityEngine.Random.Range(minAutoAttracts, maxAutoAttracts + 1);
				CatController.GotoFreeCatToDecoparts(objManager, false, attracts);
				// A fresh interval is drawn; any overshoot below zero is not carried over.
				autoAttractInterval = UnityEngine.Random.Range(minAutoAttractInterval, maxAutoAttractInterval);
			}
		}

		if (m_WaitTapTimeSec >0.0f ) {
			var delta = UnityEngine.Time.deltaTime;
			m_WaitTapTimeSec -= delta;
		}
	}

	void _RegisterMap () {
		if (register) {
			return;
		}
		register = true;
		var pos = objManager.m_Coord;
		// Cells outside the map are skipped, so a part standing partly out of bounds registers
		// only its inside cells. OnChangePosition then fires after every registration, including
		// the first.
		foreach (var entry_grid in entryGrids) {
			var p = pos + entry_grid.offset;
			if (!MapController.sInstance.Inside(p)) {
				continue;
			}
			_AddLast(p, entry_grid);
		}
		OnChangePosition();
	}

	void _AddLast (Vector2Int p, EntryGrid grid) {
		LinkedList<EntryGrid> linked_list;
		if (!decopartsMap.TryGetValue(p, out linked_list)) {
			linked_list = new LinkedList<DecopartsManager.EntryGrid> ();
			decopartsMap[p] = linked_list;
		}
		// The grid's own preallocated node is linked in, which works only because _UnregisterMap
		// has detached it from any earlier list.
		linked_list.AddLast(grid.node);
	}

	public Vector3 GetCenter() {
		// The ObjectManager center, moved by -EdgeLength on Z.
		return objManager.GetCenter () + new Vector3 (0, 0, -objManager.EdgeLength ());
	}

	/// <summary>
	/// The corner points span a local box 4×EdgeLength wide and 2×EdgeLength high, mirrored when
	/// turned. Example: EdgeLength 2 gives LEFT_UP local (-4,4,0) before TransformPoint.
	/// </summary>
	public Vector3 LEFT_UP   { get { return TransformPoint(new Vector3(objManager.EdgeLength() * 2 * -1,                               objManager.EdgeLength() * 2, 0));        } }
	public Vector3 LEFT_DOWN { get { return TransformPoint(new Vector3(objManager.EdgeLength() * 2 * -1,                               0f, 0));        } }
	public Vector3 RIGHT_UP  { get { return TransformPoint(new Vector3(objManager.EdgeLength() * 2,                               objManager.EdgeLength() * 2, 0));        } }
	public Vector3 RIGHT_DOWN{ get { return TransformPoint(new Vector3(objManager.EdgeLength() * 2,                               0f, 0));        } }
	public Vector3 CENTER_UP { get { return TransformPoint(new Vector3(0,                               objManager.EdgeLength() * 2, 0));        } }
	void _UnregisterMap () {
		if (!register) {
			return;
		}
		register = false;
		foreach (var grid in entryGrids) {
			// node.List names the list the node is in, or null if it was never added, for example
			// for a cell outside the map. Lists left empty stay in the dictionary.
			LinkedList<EntryGrid> linked_list = grid.node.List;
			if (linked_list != null) {
				linked_list.Remove(grid.node);
			}
		}
	}

	public static void ResetStaticValues() {
		// Only the map is cleared; isPlayingBGMGlobal and each instance's register flag keep their
		// values.
		decopartsMap.Clear();
	}

	/// <summary>
	/// 座標を入力したときに、 EdgeLength に応じて z 軸を調整する
	/// </summary>
	public UnityEngine.Vector3 NormalizePositionOnMap(UnityEngine.Vector3 p) {
		// Example: y=3 and EdgeLength 2 give z = 3 - 2 - 0.01 = 0.99.
		p.z = p.y - GetComponent<ObjectManager> ().EdgeLength () + -0.01f;
		return p;
	}

	/// <summary>
	/// NormalizePositionOnMap の複数バージョン
	/// </summary>
	protected System.Collections.Generic.List<UnityEngine.Vector3> NormalizePositionOnMap(System.Collections.Generic.List<UnityEngine.Vector3> ps) {
		var normalized = new System.Collections.Generic.List<UnityEngine.Vector3> ();
		for (int i = 0, m = ps.Count; i < m; i++) {
			normalized.Add(NormalizePositionOnMap(ps [i]));
		}
		return normalized;
	}

	protected UnityEngine.Vector3[] NormalizePositionOnMap(UnityEngine.Vector3[] ps) {
		var normalized = new UnityEngine.Vector3[ps.Length];
		for (int i = 0, m = ps.Length; i < m; i++) {
			normalized [i] = NormalizePositionOnMap(ps [i]);
		}
		return normalized;
	}

	/// <summary>
	/// 配置物が回転イベントを受け付けたときに発行される。
	/// 自分から回転する必要がある場合はこのメソッドをオーバーライドして作る。
	/// </summary>
	public virtual void OnObjectTurn() {
	}

	/// <summary>
	/// fix メソッドが呼ばれたタイミングで発行。
	/// </summary>
	public virtual void OnFixed() {
	}

	/// <summary>
	/// Disabling the part stops its BGM, which also clears the global flag when this instance
	/// started it.
	/// </summary>
	void OnDisable() {
		StopBGM();
	}

	[SerializeField]
	protected SoundManager.SE bgm;
	[SerializeField]
	private bool bgmLoop = false;
	private bool playingBgm = false;
	protected void PlayBGM(bool _switchBGM = true)
	{
		SoundManager se = EL_Singleton<SoundManager>.GetInstance();
		// Starts only when this clip is not already playing, no other part's BGM is active, and
		// the player has BGM enabled in prefs.
		if (!se.IsPlayingSE(bgm) &&
			!isPlayingBGMGlobal &&
			PrefsAccessor.GetUseBGM())
		{
			if (bgmLoop)
			{
				se.PlayLoop(bgm, -1);
			}
			else
			{
				se.Play(bgm, -1);
			}
			playingBgm = true;
			isPlayingBGMGlobal = true;

			// With _switchBGM set, the current background track is faded out over 0.1 s, but only
			// when it is one of the two game tracks.
			if (_switchBGM) {
				var currentBgmObject = se.getCurrentBGM ();
				if (currentBgmObject != null && currentBgmObject.GetComponent<AudioSource> ().clip != null) {
					if (currentBgmObject.GetComponent<AudioSource> ().clip.name == BGMClips.BGM_Game.ToString ()
						|| currentBgmObject.GetComponent<AudioSource> ().clip.name == BGMClips.BGM_Game_Island2.ToString ()
					    ) {
						//この場合だけフェードアウト含め即切
						se.FadeoutBGM (0.1f);
					}
				}
			}
		}
	}

	protected void StopBGM()
	{
		// Only the instance that started BGM can stop it or reset the global flag.
		if (!playingBgm)
		{
			return;
		}
		playingBgm = false;
		isPlayingBGMGlobal = false;
		SoundManager se = EL_Singleton<SoundManager>.GetInstance();

		var currentBgmObject = se.getCurrentBGM ();
		if (currentBgmObject == null) {
			// When no background track is present, the main BGM fades back in over one second.
			se.FadeinBGM (1.0f, SoundManager.GetMainBGM ());
		}

		if (se.IsPlayingSE(bgm))
		{
			se.StopSE(bgm);
		}
	}

	/// <summary>
	/// 座布団配置時に動的当たり判定の座標を更新するか判定し、
	/// 必要な場合は判定を更新する
	/// </summary>
	public virtual void UpdateDynamicHit() {
	}

	public bool dynamicHit = false;

	protected List<EntryGrid> entryGrids;
	/// <summary>
	/// Queues a low-priority load; it is skipped when no SoundManager instance is returned.
	/// </summary>
	protected void SoundDelayLoad(SoundManager.SE clip)
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if(soundManager != null)
		{
			soundManager.AddLoadCommand( clip, DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		}
	}
}

public static class DecopartsBlackList {
	/// <summary>
	/// IsWearingEnable checks transform.name against these enum names, so only a GameObject named
	/// exactly after the enum value matches.
	/// </summary>
	public static HashSet<string> WearingBlackList = new HashSet<string>() {
		ItemList.SALARDEUYUNI.ToString (),
		ItemList.SNOOPYDOGHOUSE.ToString ()
	};
}
