/*
 * Manages a decoration house that characters walk into through numbered entry points. IsUsable
 * claims a free point near a character, sets its bit in used and hands the turned waypoints and
 * timings to the character state named by changeState; Finish clears that bit later. With
 * simultaneousUse off, any set bit makes the house fully busy, so only one visitor is inside at a
 * time. Door and light effects follow occupancy: OpenDoor and CloseDoor keep a request count, and
 * ShowLight, HideRight and Finish start fade or flicker coroutines that read IsBusy. Every awake
 * house sits in a static list so GetRandomDecoHouse can pick a placed, non-full one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class ToyBlockHouse : DecopartsManager
{
	/// <summary>
	/// Action for each entry point, read from m_ActionType by the same index in IsUsable.
	/// </summary>
	public enum ActionType
	{
		SIT,
		SITHALF,
		SLEEP,
		CIRCUS_SIT_HALF,
		CRAWL,
	}

	/// <summary>
	/// Per-visit data built by IsUsable for one entry point; index and useFlag identify the claimed
	/// slot, and useFlag is the bit that goes back through Finish.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 middlePoint;

		public ActionType actionType;

		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;

		public int minStayCount;
		public int maxStayCount;
		public int index;
		public int useFlag;
	}

	/// <summary>
	/// Parallel per-entry-point arrays: IsUsable reads index i from m_EntryPoint, m_ThresholdPoint,
	/// m_MiddlePoint, m_StayPoint, m_ActionType and both reach-time arrays, so each must be at
	/// least as long as m_EntryPoint.
	/// </summary>
	[SerializeField]
	protected Vector3[] m_EntryPoint;

	[SerializeField]
	protected Vector3[] m_ThresholdPoint;

	[SerializeField]
	protected Vector3[] m_MiddlePoint;

	[SerializeField]
	protected Vector3[] m_StayPoint;

	[SerializeField]
	protected GameObject m_CloseDoorObject; //テントの玄関扉（閉じている）

	[SerializeField]
	protected GameObject[] m_OpenDoorObject; //テントの玄関扉(開けている)

	[SerializeField]
	protected ActionType[] m_ActionType;

	[SerializeField]
	public float reverseOffset;

	[SerializeField]
	public float[] m_ThresholdPointReachTime;
	[SerializeField]
	public float[] m_StayPointReachTime;

	[SerializeField]
	public float m_StayAnimTime = 0.8f;

	[SerializeField]
	public int m_MinStayCount = 3;

	[SerializeField]
	public int m_MaxStayCount = 5;

	//中にいる状態からの退場インターバル
	[SerializeField]
	public float m_ExitRoomInterval = 1.0f;

	[SerializeField]
	private bool simultaneousUse; //同時に複数出すか

	[SerializeField]
	public CharacterState changeState = CharacterState.Decoparts_ToyBlockHouse;

	/// <summary>
	/// Registry of every awake house, shared by all instances; Awake adds to it and OnDestroy
	/// removes from it.
	/// </summary>
	static System.Collections.Generic.List<ToyBlockHouse> decoHouses = new System.Collections.Generic.List<ToyBlockHouse>();

	/// <summary>
	/// Lock count from RequestLockAnimation; PlayTapAnimation and PlayAnimation play only while it
	/// is zero.
	/// </summary>
	private int m_LockRequestCount = 0;
	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; _ShowLight leaves the room lights
	/// alone while it is above zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;

	//退場ロック
	private float m_LastExitTime;

	/// <summary>
	/// Bit i is set while entry point i is taken; with points 0 and 2 taken, used is binary 101,
	/// which is 5.
	/// </summary>
	private int used; //使用中の入場口を表すフラグ群

	//購入して部屋の中に登場した時にライトアップする
	private bool illuminateLightFirst = false;

	//点灯までに必要な時間
	[SerializeField]
	private float illuminateFadeTime = 2.0f;

	//部屋から出ると光が弱くなる。
	[SerializeField]
	private GameObject m_LightList;

	//家から出たら光を引いていく
	[SerializeField]
	private exSprite[] m_IlluminateLightLists;

	//出てきました時に光を引いていく
	[SerializeField]
	private exSprite[] m_IlluminateDoorLists;

	//アニメーション
	[SerializeField]
	private Animation[] m_IlluminateAnimationLists;

	[SerializeField]
	private SoundManager.SE m_BellSE;

	[SerializeField]
	private bool m_IsRascal = false;
	public bool IsRascal { get { return this.m_IsRascal; } }

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoint );
	}

	//使用中かどうか
	public override bool IsBusy()
	{
		return used != 0;
	}

	//4つの内全てが埋まっているか
	public override bool IsAllBusy()
	{
		// With 4 entry points in simultaneous mode, full means used equals (1 << 4) - 1 = 15; in
		// single mode one visitor already fills the house.
		return (!simultaneousUse && used != 0)
			|| (simultaneousUse && used == ((1 << m_EntryPoint.Length) - 1));
	}

	//再生中かどうか
	public override bool IsPlayingAnimation()
	{
		// In single mode the house counts as playing while anyone is inside; in simultaneous mode
		// only once every point is taken.
		if (!simultaneousUse)
		{
			return IsBusy();
		}

		return IsAllBusy();
	}

	//そのポイントが使用済みかどうか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Only simultaneous mode tracks points separately; otherwise any occupant makes every
		// point busy.
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	public void Finish( int pIndex )
	{
		// pIndex is cleared as a bit mask, so callers pass the useFlag from RoutineParam rather
		// than the plain index.
		used &= ~pIndex;

		// Once the last visitor leaves, IsBusy() is false here, so these coroutines fade the
		// interior and door lights out, and illuminateLightFirst is reset so the next ShowLight
		// fades the interior in again.
		if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));

			if (illuminateLightFirst)
				illuminateLightFirst = false;
		}

		if (!IsBusy() && m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
		{
			StartCoroutine(_IlluminateDoorLightsUp(IsBusy(), illuminateFadeTime));
		}
	}

	protected override void Awake()
	{
		base.Awake();

		decoHouses.Add( this );

		used = 0;
	}

	void OnDestroy() {
		decoHouses.Remove( this );
	}

	public static ToyBlockHouse GetRandomDecoHouse()
	{
		if ( decoHouses.Count == 0 ) {
			return null;
		}
		// Candidates must still exist, have an objManager, be fixed in place and have a free slot;
		// null comes back when none qualify.
		var houses = decoHouses.Where( house => {
			if ( house == null || house.objManager == null ) {
				return false;
			}
			if ( !house.objManager.IsFixed() ) {
				return false;
			}
			return !house.IsAllBusy();
		}).ToArray();
		if ( houses.Length <= 0 ) {
			return null;
		}
		return houses[ Random.Range( 0, houses.Length ) ];
	}

	protected override Param IsUsable( Character chara )
	{
		if ( IsAllBusy() ) {
			return null;
		}

		// Character offset from the house in local space, compared with each turned entry point.
		Vector3 _p = chara.transform.localPosition - transform.localPosition;

		// The first free entry point within ENTRY_DISTANCE_LIMIT_SQR wins; a taken or distant
		// point is skipped and the loop tries the next.
		for ( int i = 0; i < m_EntryPoint.Length; ++i ) {

			Vector3 v = RevisionTurn( m_EntryPoint[i] );

			int flag = 1 << i;

			if ( ( flag & used ) != 0 ) {
				continue;
			}

			if ( ( v - _p ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			// The bit is claimed before the parameters are built, so the slot stays reserved until
			// Finish clears it.
			used |= flag;

			RoutineParam param = new RoutineParam();
			param.entryPoint = RevisionTurn( m_EntryPoint[i] );
			param.thresholdPoint = RevisionTurn( m_ThresholdPoint[i] );
			param.stayPoint = RevisionTurn( m_StayPoint[i] );
			param.middlePoint = RevisionTurn( m_MiddlePoint[i] );
			param.actionType = m_ActionType[i];

			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			param.index = i;
			param.useFlag = flag;
			param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
			param.stayPointReachTime = m_StayPointReachTime[i];

			return CreateParam(changeState, param);
		}

		return null;
	}

	public override void TapAction ()
	{
		base.TapAction();

		// Each animation not already playing is started, using the clip name plus "__turn" when
		// the house is turned, and the bell sound is restarted once for each animation started.
		if (m_IlluminateAnimationLists != null && m_IlluminateAnimationLists.Length > 0)
		{
			for (int i=0; i<m_IlluminateAnimationLists.Length; i++)
			{
				if (!m_IlluminateAnimationLists[i].isPlaying)
				{
					if (IsTurned())
					{
						string animationName = m_IlluminateAnimationLists[i].clip.name + "__turn";
						m_IlluminateAnimationLists[i].Play(animationName);
						_TapSeAction();
					}
					else
					{
						m_IlluminateAnimationLists[i].Play();
						_TapSeAction();
					}
				}
			}
		}
	}
	/// <summary>
	/// タップSEを出す
	/// </summary>
	private void _TapSeAction()
	{
		// 現在のSEをストップしてから再度流す
		if ( 0 != (int)(m_BellSE)
			&& (this.gameObject.name.ToString() == "XMAS2015CHURCH") )
		{
			// Reached only when m_BellSE is a non-zero enum value and the GameObject carries the
			// one name checked above.
			EL_Singleton<SoundManager>.GetInstance().StopSE( m_BellSE );
			EL_Singleton<SoundManager>.GetInstance().Play(m_BellSE,-1);
		}
	}

	//アニメーションロック
	public void RequestLockAnimation(bool isLock)
	{
		// Calls must be paired: each true adds one lock, each false removes one, and
		// IsLockingAnimation holds while the count is above zero.
		if( isLock )
		{
			++m_LockRequestCount;
		}
		else
		{
			--m_LockRequestCount;
		}
	}

	/**
	 * テント部屋の扉を開ける処理
	 **/
	public void OpenDoor()
	{
		// The count only rises when door objects are set, matching the guard in CloseDoor;
		// HideRight then turns the room lights off while the door stands open.
		if( m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
		{
			m_CloseDoorObject.SetActive(false);
			_TentDoorEvent(true);

			++m_OpenDoorRequestCount;
		}

		HideRight();
	}

	/**
	 * テント部屋から出る時に、扉を閉める。
	 **/
	public void CloseDoor()
	{
		// Example: two visitors open the door so the count is 2; the first CloseDoor leaves 1 and
		// the door stays open, the second reaches 0 and shows the closed door again.
		if( m_OpenDoorRequestCount > 0 ) --m_OpenDoorRequestCount;

		if( m_OpenDoorRequestCount == 0 && m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
		{
			m_CloseDoorObject.SetActive(true);
			_TentDoorEvent(false);
		}

		// ShowLight restarts the flicker and the door-light fade now that the door is shut.
		ShowLight();
	}

	/**
	 * テント部屋の扉と、部屋の中（趣味ショップ専用）のライトを消す
	 **/
	public void ResetDoor()
	{
		// Forces the door shut and drops every pending open request at once, unlike CloseDoor.
		if( m_CloseDoorObject != null && m_OpenDoorObject.Length > 0 )
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorRequestCount = 0;
			_TentDoorEvent(false);
		}

		//中のライトを消す
		if (m_LightList != null)
		{
			var routine = _ShowLight();
			StopCoroutine(routine);
			HideRight();
		}

		// Cleared so the next ShowLight while busy fades the interior lights in again.
		illuminateLightFirst = false;
		//中のライトを消す
		if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
		}

		//中のライトを消す
		if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
		{
			StartCoroutine(_IlluminateDoorLightsUp(false, illuminateFadeTime));
		}
	}

	/**
	 * 趣味ショップ専用
	 * 部屋の光を点灯する処理
	 **/
	public void ShowLight()
	{
		if (m_LightList != null)
		{
			StartCoroutine( _ShowLight() );
		}

		//家から出たら光を引いていく
		if (IsBusy() && !illuminateLightFirst)
		{
			illuminateLightFirst = true;
			if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
			{
				StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
			}
		}

		//出てきました時に光を引いていく
		if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
		{
			// Door lights fade in while someone is inside and are held off otherwise.
			StartCoroutine(_IlluminateDoorLightsUp(IsBusy(), illuminateFadeTime));
		}
	}

	/**
	 * 趣味ショップ専用
	 * 部屋の光を消す処理
	 **/
	public void HideRight()
	{
		if ( m_LightList != null )
		{
			for ( int i = 0; i < m_LightList.transform.childCount; ++i )
			{
				m_LightList.transform.GetChild(i).gameObject.SetActive( false );
			}
		}

		//家から出たら光を引いていく
		if (!IsBusy() && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
		{
			StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
		}

		//出てきました時に光を引いていく
		if (m_IlluminateDoorLists != null && m_IlluminateDoorLists.Length > 0)
		{
			StartCoroutine(_IlluminateDoorLightsUp(false, illuminateFadeTime));
		}
	}
	/**
	 * 室内の光をだんだんと点灯
	 */
	private IEnumerator _IlluminateLightsUp(bool lightUp, float time)
	{
		// With lightUp true, alpha rises from 0 toward 1 over time seconds; with time 2.0, alpha
		// is 0.5 at 1.0 second. With false, each sprite is held transparent and disabled every
		// frame for the same span.
		float t = time;
		float _t = 0;
		while (_t < t)
		{
			for (int i = 0; i < m_IlluminateLightLists.Length; i++)
			{
				if (lightUp)
				{
					m_IlluminateLightLists[i].color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, _t / t);
					m_IlluminateLightLists[i].enabled = lightUp;
				}
				else
				{
					m_IlluminateLightLists[i].color = new Color(1f, 1f, 1f, 0f);
					m_IlluminateLightLists[i].enabled = lightUp;
				}
			}
			yield return null;

			_t += Time.deltaTime;
		}

		yield return null;
	}

	/**
	 * ドア側前方光
	 */
	private IEnumerator _IlluminateDoorLightsUp(bool lightUp, float time)
	{
		// Same fade as _IlluminateLightsUp, applied to the door-side sprites.
		float t = time;
		float _t = 0;
		while (_t < t)
		{
			for (int i = 0; i < m_IlluminateDoorLists.Length; i++)
			{
				if (lightUp)
				{
					m_IlluminateDoorLists[i].color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, _t / t);
					m_IlluminateDoorLists[i].enabled = lightUp;
				}
				else
				{
					m_IlluminateDoorLists[i].color = new Color(1f, 1f, 1f, 0f);
					m_IlluminateDoorLists[i].enabled = lightUp;
				}
			}
			yield return null;

			_t += Time.deltaTime;
		}

		yield return null;
	}

	/**
	 * ランダム点灯
	 */
	private IEnumerator _ShowLight()
	{
		// One interval of 1 to 5 seconds is drawn per run and reused for every blink.
		float t = Random.Range(1.0f, 5.0f);
		while ( this.IsBusy() )
		{
			// Random.Range(0, 100) yields 0 to 99, and 0 to 50 means off, so each blink lights the
			// room for 49 of the 100 values.
			bool visible = IsBusy() && ((Random.Range(0, 100) <= 50) ? false : true );
			for ( int i = 0; i < m_LightList.transform.childCount; ++i )
			{
				if ( 0 == m_OpenDoorRequestCount ) // 扉を開けてる最中は点けない
				{
					m_LightList.transform.GetChild(i).gameObject.SetActive( visible );
				}
			}

			yield return new WaitForSeconds(t);
		}

		// After the house empties, the children are switched off one per frame.
		for ( int i = 0; i < m_LightList.transform.childCount; ++i )
		{
			m_LightList.transform.GetChild(i).gameObject.SetActive( false );
			yield return null;
		}

		yield return null;
	}

	/**
	 * テントの扉を開ける(BG連動）ための処理
	 **/
	private void _TentDoorEvent( bool visible )
	{
		for (int i = 0; i < m_OpenDoorObject.Length; i++)
		{
			m_OpenDoorObject[i].SetActive(visible);
		}
	}

	/**
	 * 中にいる状態からの、退場インターバル処理
	 **/
	public bool CanExitRoom()
	{
		// Rate limit shared by all callers of this house, with the time stored only on success;
		// with an interval of 1.0, calls at 10.0, 10.5 and 11.2 seconds return true, false and
		// true.
		if ( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	//趣味ショップ設置完了時に、演出用での旅館部屋設置で使用
	public void PlayTapAnimation()
	{
		// Does nothing while an animation runs or a lock is held.
		if (IsAnimating() == false
			&& IsLockingAnimation() == false) {
			// 演出専用　タップ
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			// 演出専用　タップ
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				// If both tap clips exist, this Play stops the first one, since Animation.Play by
				// default stops other clips on the same layer.
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	//派生クラス用
	public virtual void PlayAnimation()
	{
		if(IsAnimating() == false
			&& IsLockingAnimation() == false)
		{
			// Random.Range with int bounds excludes the maximum, so rnd runs from 0 to clip count
			// minus 2; with 4 clips, DecoHouse0 to DecoHouse2 can play.
			int rnd = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + rnd);
		}
	}

	/// <summary>
	/// Empty hook for derived classes.
	/// </summary>
	public virtual void ToggleLightUp()
	{
	}

	public bool IsAnimating()
	{
	 	// Returns true when the object is destroyed or has no Animation, so PlayTapAnimation and
	 	// PlayAnimation treat that as busy and play nothing.
	 	if(this == null)
		{
			return true;	
		}

		var anim = GetComponent<Animation>();
		if(anim == null)
		{
			return true;
		}
	 
		return anim.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
