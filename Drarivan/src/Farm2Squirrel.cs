/*
 * A placeable part that hands characters entry slots and plays two idle sprite animations at
 * random intervals. IsUsable walks entryPoints in order and claims the first free slot within 2
 * units of the character by setting its bit in m_Used. It records the character and returns a
 * routine parameter built by CreateParam. Finish clears that bit and drops the character again.
 * Clear resets the slots, the character list and both animation timers; it runs on Awake, on a
 * position or turn change, and on every Update while objManager reports the part as not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Farm2Squirrel : DecopartsManager
{
	public Vector3[]	entryPoints;

	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]	path;
		public int			index;
	}
	public enum ActionType
	{
		IN = 0,
		NUM,
	}
	public RouteParam[]	routeParam;

	public exSpriteAnimation	frontAnim;
	public exSpriteAnimation	roofAnim;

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

	private float	m_FrontAnimTime = 0f;
	private float	m_RoofAnimTime = 0f;

	private List<Character>	m_CharaList = new List<Character>();

	/// <summary>
	/// クリア
	/// </summary>
	private void Clear()
	{
		m_Used = 0x00;
		m_PrevUsed = 0x00;

		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;

		// Each timer gets its own random delay of 2 to 10 seconds, so the front and roof
		// animations are timed independently.
		m_FrontAnimTime = UnityEngine.Random.Range (2f, 10f);
		m_RoofAnimTime	= UnityEngine.Random.Range (2f, 10f);

		m_CharaList.Clear();

		if (frontAnim != null) {
			frontAnim.Stop ();
		}
		if (roofAnim != null) {
			roofAnim.Stop ();
		}
	}

	/// <summary>
	/// 遷移情報の取得
	/// </summary>
	public RouteParam GetRouteParam( ActionType type ) {
		// Linear search that returns the first entry whose type matches, or null when none does.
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
		// Shifts the slot's bit down to bit 0; for example, m_Used = 0b101 with index 2 gives 1,
		// so slot 2 is in use.
		if (((m_Used >> index) & 0x01) != 0x00) {
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints(){
		// Points are returned after RevisionTurn, the same adjustment IsUsable applies before
		// measuring distance.
		return RevisionTurn (entryPoints);
	}

	protected override void Awake(){
		base.Awake ();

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
		// Clears only the bits set in useFlag, so other claimed slots stay taken; passing the
		// useFlag stored in the RoutineParam frees exactly that slot.
		m_Used &= ~useFlag;

		if (m_CharaList.Contains (chara)) {
			m_CharaList.Remove (chara);
		}
	}
	protected override Param IsUsable(Character chara){
		// Both positions are local, so the offset is measured relative to this part in the shared
		// parent space.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++) {
			var idx = i;
			var p = RevisionTurn( entryPoints[ idx ] );
			var flag = 1 << idx;

			if ((flag & m_Used) != 0) {
				continue;
			}

			// The Vector2 cast drops z, so only x and y count, and the squared distance is
			// compared with 2*2; for example, an offset of (1.5, 1.5) gives 4.5 > 4 and is
			// skipped.
			var length = ((Vector2)(p - pos)).sqrMagnitude;
			if (length > 2f * 2f) {
				// Skips a free slot that is too far, so later, nearer points are still tried.
				continue;
			}

			// The slot is claimed before the state is created, so a second character checked in
			// the same frame gets a different free slot.
			m_Used |= flag;

			var param = new RoutineParam ();
			param.actionType = ActionType.IN;
			param.index = idx;
			param.useFlag = flag;
			param.entryPoint = TransformPoint(entryPoints [ idx ]);
			param.param = GetRouteParam( param.actionType );

			if (!m_CharaList.Contains (chara)) {
				m_CharaList.Add (chara);
			}

			return CreateParam( CharacterState.Decoparts_Farm2Squirrel, param );
		}

		return null;
	}

	public override void TapAction(){
		base.TapAction ();
	}

	protected override void Update ()
	{
		base.Update ();

		// While not fixed, everything is reset every frame, so slots and timers start fresh once
		// the part is fixed again.
		if (!objManager.IsFixed()) {
			Clear ();
			return;
		}

		m_FrontAnimTime -= Time.deltaTime;
		m_RoofAnimTime -= Time.deltaTime;
		// The timer is re-rolled even when frontAnim is null, so the countdown keeps cycling.
		if (m_FrontAnimTime <= 0f) {
			m_FrontAnimTime = UnityEngine.Random.Range (2f, 10f);
			if (frontAnim != null) {
				frontAnim.Play ("FARM2SQUIRREL_SpriteAnimation_Front");
			}
		}

		if (m_RoofAnimTime <= 0f) {
			m_RoofAnimTime = UnityEngine.Random.Range (2f, 10f);
			if (roofAnim != null) {
				roofAnim.Play ("FARM2SQUIRREL_SpriteAnimation_Roof");
			}
		}
	}
}
