/*
 * A shop part whose entry slots each map, by index, to a worker or guest route, plus a waiting
 * line and food objects. IsUsable claims the first free slot within 2 units of the character,
 * takes its type and route from routeParam at the same index, and records the character; Finish
 * frees the slot again. Waiting characters enter the line at its first empty place through
 * AddWaitBlank and move forward one place at a time through UpdateWaitBlank toward index 0. Clear
 * resets slots, flags and food objects and allocates a fresh empty line; it runs on Awake, on a
 * move or turn, and every frame while the part is not fixed. A tap plays the shop's own clip only
 * while no slot is in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastFoodShop : DecopartsManager
{
	public Vector3[]			entryPoints;

	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]	path;
		public int			index;
	}

	public enum ActionType
	{
		WORKER = 0,
		GUEST,
		NUM,
	}

	public RouteParam[]		routeParam;
	public Vector3[]		foodPaths;
	public GameObject		foodOrderObject1;
	public GameObject		foodOrderObject2;
	public GameObject		foodPinkObject;
	public GameObject		foodGreenObject;
	public GameObject		foodPurpleObject;
	public Vector3[]		waitPaths;

	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public int			index;
		public int			useFlag;
		public RouteParam	param;
	};

	/// <summary>
	/// Bit mask of claimed entry slots: bit i set means entryPoints[i] is taken.
	/// </summary>
	private int	m_Used = 0;
	private int	m_PrevUsed = 0;
	private float	m_WaitTime = 0f;
	private float	m_WaitTimeMax = 0f;

	/// <summary>
	/// The waiting line, with index 0 at the front; each element holds the character standing at
	/// waitPaths of the same index, or null.
	/// </summary>
	private Character[]	m_WaitCharaArray;

	private bool		m_GuestFlag = false;

	private List<Character>	m_CharaList = new List<Character>();

	public bool GuestFlag { 
		get { return m_GuestFlag; }
		set { m_GuestFlag = value; }
	}

	/// <summary>
	/// クリア
	/// </summary>
	private void Clear()
	{
		m_Used = 0x00;
		m_PrevUsed = 0x00;

		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;

		m_CharaList.Clear();

		m_GuestFlag = false;

		if (foodOrderObject1 != null) {
			// foodPaths needs at least two points, because the order object is placed at the
			// second one.
			foodOrderObject1.transform.localPosition = foodPaths [1];
		}

		ActiveFoodPurple (false);
		ActiveFoodPink (false);
		ActiveFoodGreen (false);

		// A new array is allocated, so any characters still waiting are dropped from the line.
		m_WaitCharaArray = new Character[waitPaths.Length];
	}

	private void ActiveFoodPurple(bool act) {

		if (foodPurpleObject != null) {
			foodPurpleObject.SetActive (act);
		}
	}

	private void ActiveFoodPink(bool act) {

		if (foodPinkObject != null) {
			foodPinkObject.SetActive (act);
		}
	}

	private void ActiveFoodGreen(bool act) {

		if (foodGreenObject != null) {
			foodGreenObject.SetActive (act);
		}
	}

	/// <summary>
	/// 遷移情報の取得
	/// </summary>
	public RouteParam GetRouteParam( ActionType type ) {
		for( int i = 0; i < routeParam.Length; i++ ) {
			if( routeParam[i].type == type ) {
				return routeParam[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 指定利用場所が使用中か
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsActive(int index) {
		if (((m_Used >> index) & 0x01) != 0x00) {
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints(){
		return RevisionTurn (entryPoints);
	}

	protected override void Awake(){
		base.Awake ();

		//SE事前読み込み
		SoundDelayLoad( SoundManager.SE.Casher );

		// クリア
		Clear ();
	}

	/// <summary>
	/// 座標が変更されたら呼ばれる
	/// </summary>
	protected override void OnChangePosition ()
	{
		Clear ();
	}

	/// <summary>
	/// 回転が変更されたら呼ばれる
	/// </summary>
	protected override void OnChangeTurn ()
	{
		Clear ();
	}

	public void Finish(int useFlag, Character chara, int index){
		m_Used &= ~useFlag;

		if (m_CharaList.Contains (chara)) {
			m_CharaList.Remove (chara);
		}
	}
	protected override Param IsUsable(Character chara){
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++) {
			var idx = i;
			var p = RevisionTurn( entryPoints[ idx ] );
			var flag = 1 << idx;

			if ((flag & m_Used) != 0) {
				continue;
			}

			// The Vector2 cast drops z, so the check is planar; an offset of (2, 0.5) gives 4.25 >
			// 4 and is skipped.
			var length = ((Vector2)(p - pos)).sqrMagnitude;
			if (length > 2f * 2f) {
				continue;
			}

			m_Used |= flag;

			var param = new RoutineParam ();
			// Type and route come from routeParam at the slot index, so routeParam needs at least
			// as many entries as entryPoints.
			param.actionType = routeParam[ idx ].type;
			param.index = idx;
			param.useFlag = flag;
			param.entryPoint = TransformPoint(entryPoints [ idx ]);
			param.param = routeParam [idx];

			if (!m_CharaList.Contains (chara)) {
				m_CharaList.Add (chara);
			}

			return CreateParam( CharacterState.Decoparts_FastFoodShop, param );
		}

		return null;
	}

	protected override void Update ()
	{
		base.Update ();

		if (!objManager.IsFixed()) {
			Clear ();
			return;
		}
	}

	private int GetWaitBlank() {
		// Returns the first empty place from the front, or -1 when every place is filled.
		for (int i = 0; i < m_WaitCharaArray.Length; ++i) {
			if (m_WaitCharaArray[i] == null) {
				return i;
			}
		}
		return -1;
	}

	public int AddWaitBlank( Character chara, ref Vector3 pos ) {
		int index = GetWaitBlank();
		if (index == -1) {
			return -1;
		}
		// pos receives the raw waitPaths value with no turn or world transform applied.
		pos = waitPaths [index];
		m_WaitCharaArray [index] = chara;
		return index;
	}

	/// <summary>
	/// インデックスの取得
	/// </summary>
	/// <returns>The wait blank index.</returns>
	/// <param name="chara">Chara.</param>
	public int GetWaitBlankIndex( Character chara ) {
		for ( int i = 0; i < m_WaitCharaArray.Length; ++i ) {
			if ( m_WaitCharaArray[i] == chara ) {
				return i;
			}
		}
		// Returns 0 both for the front character and for one not in the line.
		return 0;
	}

	public bool UpdateWaitBlank( Character chara, ref Vector3 pos ) {
		int index = GetWaitBlankIndex (chara);
		// A character found at index 0, or not found, never moves.
		if (index != 0 && m_WaitCharaArray [index].Equals(chara)) {
			// For example, a character at place 2 moves to place 1 only if place 1 is empty; pos
			// becomes waitPaths[1] and the method returns true. Otherwise nothing changes and it
			// returns false.
			int newindex = index - 1;
			if (m_WaitCharaArray [newindex] == null) {
				m_WaitCharaArray [index] = null;
				m_WaitCharaArray [newindex] = chara;
				pos = waitPaths [newindex];
				return true;
			}
		}
		return false;
	}

	public override void TapAction(){
		base.TapAction ();
		//ハウスが動いていないかつ、利用者がいない場合は動かす
		if( m_Used == 0) {
			PlayHouseAnimation ();
		}
	}

	public override bool IsAnimationEnable(){
		return false;
	}

	public void PlayHouseAnimation(){
		Animation anim = GetComponent<Animation>();
		// Skips when there is no Animation or the clip is already running, so repeated taps do not
		// restart it.
		if( anim != null && !anim.isPlaying ) {
			anim.Play("DecopartsTap2");
		}
	}

	public bool ActiveWaitChara() {
		// True as soon as any place in the line is occupied.
		for ( int i = 0; i < m_WaitCharaArray.Length; ++i ) {
			if ( m_WaitCharaArray[i] != null ) {
				return true;
			}
		}
		return false;
	}
}
