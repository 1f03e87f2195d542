/*
 * A windmill part that hands characters entry slots and also controls its door, window and tap
 * animation. Slot claiming works by bits in m_Used: IsUsable claims the first free slot within 2
 * units of the character, and Finish releases it. The door is reference-counted through SetDoor,
 * so it stays open until every open request has been matched by a close. The window shows one of
 * three sprites; UpdateWindow picks the lit closed sprite while the externally maintained
 * character list is non-empty, unless SetWindowLock holds the window as it is. The "DecopartsTap"
 * clip plays only when it is not already playing and no lock requests are outstanding.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 風車
/// </summary>
public class Farm2Windmill : DecopartsManager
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

	public Vector3		windowPosition;
	public exSprite		DoorOpen;
	public exSprite		DoorClose;
	public exSprite		WindowCloseOn;
	public exSprite		WindowCloseOff;
	public exSprite		WindowOpen;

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

	private bool	m_WindowLock = false;

	/// <summary>
	/// Count of outstanding open requests; the open door sprite shows while it is above zero.
	/// </summary>
	private int m_DoorRefCount	= 0;

	private List<Character>	m_CharaList = new List<Character>();

	private Animation m_DecoAnimation = null;

	/// <summary>
	/// PlayAnimation is suppressed while this is positive, so each RequestLockAnimation(true) needs
	/// a matching RequestLockAnimation(false).
	/// </summary>
	private int m_LockRequestCount = 0;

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

		// SetDoor(false) decrements the count, clamps it at 0 and shows the closed door sprite;
		// the count is then zeroed again below.
		SetDoor (false);
		// The window starts closed with the unlit sprite.
		SetWindow (false, false);
		m_WindowLock = false;

		m_DoorRefCount = 0;

		// The Animation reference is re-read on every Clear; IsAnimating and PlayAnimation depend
		// on it.
		m_DecoAnimation = GetComponent<Animation>();
		m_LockRequestCount = 0;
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
		// Unlike IsUsable's claim, this does not touch the character list; AddCharaList and
		// RemoveCharaList maintain it.
		m_Used &= ~useFlag;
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

			// The Vector2 cast ignores z, so only planar distance counts against the squared limit
			// of 4.
			var length = ((Vector2)(p - pos)).sqrMagnitude;
			// A free slot too far away is skipped.
			if (length > 2f * 2f) {
				continue;
			}

			// The slot is claimed before the state is created, so another character checked in the
			// same frame gets a different slot.
			m_Used |= flag;

			var param = new RoutineParam ();
			param.actionType = ActionType.IN;
			param.index = idx;
			param.useFlag = flag;
			param.entryPoint = TransformPoint(entryPoints [ idx ]);
			param.param = GetRouteParam( param.actionType );
			return CreateParam( CharacterState.Decoparts_Farm2Windmill, param );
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

	/// <summary>
	/// ウィンドウロックの設定
	/// </summary>
	/// <param name="flag"></param>
	public void SetWindowLock( bool flag ) {
		m_WindowLock = flag;
	}

	/// <summary>
	/// ウィンドウロックの有無
	/// </summary>
	public bool CheckWindowLock() {
		return m_WindowLock;
	}

	/// <summary>
	/// ドアの設定
	/// </summary>
	public void SetDoor( bool open ) {
		if (open) {
			m_DoorRefCount ++;
			// Sprites are swapped only on the 0-to-1 transition. For example, two opens give a
			// count of 2; the first close leaves 1 and the door stays open; the second close
			// reaches 0 and shows the closed sprite.
			if (m_DoorRefCount == 1) {
				if (DoorOpen != null) {
					DoorOpen.gameObject.SetActive (true);
				}
				if (DoorClose != null) {
					DoorClose.gameObject.SetActive (false);
				}
			}
		} else {
			m_DoorRefCount --;
			// An extra close below zero is clamped back to 0, so a later open again starts from 1.
			if (m_DoorRefCount <= 0) {
				m_DoorRefCount = 0;
				if (DoorOpen != null) {
					DoorOpen.gameObject.SetActive (false);
				}
				if (DoorClose != null) {
					DoorClose.gameObject.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// ウィンドウの設定
	/// </summary>
	public void SetWindow( bool open, bool isActive ) {

		if (open) {
			if (WindowCloseOn != null) {
				WindowCloseOn.gameObject.SetActive (false);
			}
			if (WindowCloseOff != null) {
				WindowCloseOff.gameObject.SetActive (false);
			}
			if (WindowOpen != null) {
				WindowOpen.gameObject.SetActive (true);
			}
		} else {
			// isActive selects the lit closed sprite over the unlit one; open ignores it.
			if (isActive) {
				if (WindowCloseOn != null) {
					WindowCloseOn.gameObject.SetActive (true);
				}
				if (WindowCloseOff != null) {
					WindowCloseOff.gameObject.SetActive (false);
				}
			} else {
				if (WindowCloseOn != null) {
					WindowCloseOn.gameObject.SetActive (false);
				}
				if (WindowCloseOff != null) {
					WindowCloseOff.gameObject.SetActive (true);
				}
			}
			if (WindowOpen != null) {
				WindowOpen.gameObject.SetActive (false);
			}
		}
	}

	public bool IsAnimating (){
		// Unity's overloaded equality makes a destroyed component compare equal to null; reporting
		// it as animating keeps PlayAnimation from calling Play.
		if(this == null){
			return true;
		}
		return m_DecoAnimation.isPlaying;
	}

	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}

	public void RequestLockAnimation(bool isLock) {
		if( isLock ) {
			++m_LockRequestCount;
		} else {
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// アニメーションを再生
	/// </summary>
	public virtual void PlayAnimation () {
		// Playing is skipped while the clip is already running, so repeated calls do not restart
		// it.
		if ( !IsAnimating() && !IsLockingAnimation() ) {
			m_DecoAnimation.Play ("DecopartsTap");
		}
	}

	public void AddCharaList( Character chara ) {
		if (!m_CharaList.Contains (chara)) {
			m_CharaList.Add (chara);
		}
	}

	public void RemoveCharaList( Character chara ) {
		if (m_CharaList.Contains (chara)) {
			m_CharaList.Remove (chara);
		}
	}

	public void UpdateWindow() {
		// While locked, the window keeps whatever sprite it already shows.
		if (!m_WindowLock) {
			// The lit closed sprite appears while at least one character is registered.
			if (m_CharaList.Count > 0) {
				SetWindow (false, true);
			} else {
				SetWindow (false, false);
			}
		}
	}
}
