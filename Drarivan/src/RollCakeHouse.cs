/*
 * Runs a house-shaped decoration that characters walk into, up to a capacity. IsUsable checks
 * capacity and the distance to the single entry point, counts the character in and hands back a
 * RoutineParam with turn-adjusted points and timings; Finish counts the character out. OpenDoor
 * and CloseDoor keep a request count, so the door only shows closed again once every open has been
 * matched, and each close also refreshes the window lights and restarts the random prop animation
 * coroutine. Heart effects from CreateHeartEffect are kept in a list: Update destroys each one
 * when its Animation stops, and all of them are cleared when the part moves or turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ロールケーキハウス.
/// </summary>
public class RollCakeHouse : DecopartsManager
{
	/// <summary>
	/// ルーチン用パラメータ.
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// IsUsable fills this with the entry, threshold and stay points already passed through
		/// RevisionTurn, so they match the part's current facing; the times and stay counts are
		/// copied from the serialized fields.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	/// <summary>
	/// These points are kept in unturned local space and are only turned by RevisionTurn when
	/// handed out.
	/// </summary>
	[SerializeField] protected Vector3 m_EntryPoint;
	[SerializeField] protected Vector3 m_ThresholdPoint;
	[SerializeField] protected Vector3 m_StayPoint;
	[SerializeField] protected float m_ThresholdPointReachTime = 0.8f;
	[SerializeField] protected float m_StayPointReachTime = 0.8f;
	[SerializeField] protected float m_StayAnimTime = 0.8f;
	/// <summary>
	/// Capacity: IsAllBusy compares m_EnteringCount against this, so a value of 0 or less makes
	/// IsUsable refuse every character.
	/// </summary>
	[SerializeField] protected int m_MaxEnteringCount = 2;
	[SerializeField] protected int m_MinStayCount = 3;
	[SerializeField] protected int m_MaxStayCount = 5;
	[SerializeField] protected GameObject m_CloseDoorObject;
	[SerializeField] protected GameObject m_OpenDoorObject;
	[SerializeField] protected GameObject m_LightUpWindow;
	[SerializeField] protected GameObject m_LightDownWindow;
	/// <summary>
	/// Minimum number of seconds between two true results of CanExitRoom.
	/// </summary>
	[SerializeField] protected float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// WarpAppealで使うキャラステート.
	/// </summary>
	[SerializeField] protected CharacterState changeState = CharacterState.Decoparts_RollCakeHouse;

	/// <summary>
	/// These props are played at random by RandomAnimationPlay and stopped together by StopAnimate.
	/// </summary>
	[SerializeField] protected Animation[] m_AnimationList;
	[SerializeField] private float m_AnimeMinTime = 4.0f;
	[SerializeField] private float m_AnimeMaxTime = 20.0f;

	[SerializeField] private Animation m_HeartAnimation;
	[SerializeField] private GameObject m_HeartEffectPrefab;

	/// <summary>
	/// Number of characters inside: IsUsable raises it and Finish lowers it, and IsBusy, IsAllBusy
	/// and the window lights read it.
	/// </summary>
	protected int m_EnteringCount;
	/// <summary>
	/// Raised by OpenDoor and lowered by CloseDoor; ResetDoor forces it back to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// Positive while some RequestLockAnimation(true) has no matching false call; PlayTapAnimation
	/// and PlayAnimation do nothing during that time.
	/// </summary>
	private int m_LockRequestCount;

	private List<GameObject> m_HeartEffectList = new List<GameObject>();

	/// <summary>
	/// Time.time of the last accepted exit. It starts at 0, so the first true result only comes
	/// after m_ExitRoomInterval seconds of game time.
	/// </summary>
	private float m_LastExitTime;
	private Coroutine m_RandomAnimRoutine;

	/// <summary>
	/// 入り口情報を得る.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints() 
	{
		return RevisionTurn(new Vector3[]{ m_EntryPoint });
	}

	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy() { return m_EnteringCount > 0; }

	/// <summary>
	/// 準備中状態かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy() 
	{ 
		// With the default capacity of 2, one character inside still leaves the house usable and a
		// second makes it all busy.
		return m_EnteringCount >= m_MaxEnteringCount; 
	}

	/// <summary>
	/// 入り口が使用中かどうか.
	/// </summary>
	/// <param name="i"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int i) { return IsAllBusy(); }

	/// <summary>
	/// 演出中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Finish()
	{
		// Each call must pair with an accepted IsUsable. The lights are refreshed after the count
		// drops, so the window goes dark when the last character leaves.
		m_EnteringCount--;
		ToggleLightUp ();
		return;
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		return;
	}

    /// <summary>
    /// The heart object is activated before it plays, so it can sit hidden until then; CloseDoor
    /// calls this when a character enters.
    /// </summary>
    public void PlayAnim(){
        if(m_HeartAnimation != null){
            m_HeartAnimation.gameObject.SetActive(true);
            m_HeartAnimation.Play ();
        }
    }

    private void OnDestroy()
    {
    }

	/// <summary>
	/// 利用可能か.
	/// </summary>
	/// <param name="par"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara) 
	{
		// 演出中ならここじゃない.
		if (IsAllBusy ()) 
		{
			return null;
		}

		// The offset is taken in local coordinates, the same space as the turned entry point it is
		// compared with.
		Vector3 localPos = chara.transform.localPosition - gameObject.transform.localPosition;

		Vector3 pos = RevisionTurn(m_EntryPoint);

		// 入場ポイントと離れすぎていたらここじゃない
		if((pos - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) 
		{
			return null;
		}

		if(0 < m_MaxEnteringCount)
		{
			++m_EnteringCount;

			RoutineParam param = new RoutineParam ();

			param.entryPoint = pos;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;

			return CreateParam(changeState, param);
		}
		return null;
	}

	/// <summary>
	/// 外の様子の検知中フラグをオンにする
	/// </summary>
	/// <param name="flag">フラグ</param>
	public void RequestLockAnimation(bool isLock)
	{
		// Calls must balance. The count is never clamped, so every true needs exactly one false.
		if (isLock) 
		{
			m_LockRequestCount++;
		} 
		else 
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// 開いたな👀
	/// </summary>
	public void OpenDoor() 
	{
		// Every call shows the open door, and nested opens are counted.
		m_CloseDoorObject.SetActive (false);
		m_OpenDoorObject.SetActive (true);
		m_OpenDoorRequestCount++;

		return;
	}

    public void CloseDoor(bool enter)
    {
        m_OpenDoorRequestCount--;

        // The closed door only shows again when the last open request is closed; for example, two
        // OpenDoor calls need two CloseDoor calls.
        if (m_OpenDoorRequestCount == 0) 
        {
            m_CloseDoorObject.SetActive (true);
            m_OpenDoorObject.SetActive (false);
        }

        if (enter) {
            PlayAnim ();
        }

        // Every close, whether or not a character entered, refreshes the lights and restarts the
        // prop routine with a new random duration, stopping any run already going.
        ToggleLightUp ();
        if (m_RandomAnimRoutine != null) {
            StopCoroutine (m_RandomAnimRoutine);
        }
        m_RandomAnimRoutine = StartCoroutine (RandomAnimationPlay ());
        return;
    }

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive (true);
		m_OpenDoorObject.SetActive (false);

		// The lights only change when both window objects are assigned; here they are set dark
		// whatever m_EnteringCount is.
		if ((m_LightDownWindow != null) && (m_LightUpWindow != null)) {
			m_LightUpWindow.SetActive (false);
			m_LightDownWindow.SetActive (true);
		}
		if (m_RandomAnimRoutine != null) {
			StopCoroutine (m_RandomAnimRoutine);
			m_RandomAnimRoutine = null;
		}
        StopAnimate();
    }

	public bool CanExitRoom()
	{
		// A true result also stamps the time, which turns this into a throttle. With the 1 second
		// default, calls at 5.0 s and 5.5 s give true then false, and a call at 6.1 s gives true
		// again.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) 
		{
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	public void PlayTapAnimation()
	{
		// The house's own Animation must be idle and no lock held; each tap clip is played only if
		// the component has a clip of that name.
		if (!IsAnimating () && !IsLockingAnimation())
		{
			if (GetComponent<Animation> ().GetClip ("DecopartsTap") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap");
			}

			if (GetComponent<Animation> ().GetClip ("DecopartsTap2") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation()
	{
		if (!IsAnimating () && !IsLockingAnimation())
		{
			int current = 0;
            // Integer Random.Range leaves out its upper bound, so with 4 clips the index is 0, 1
            // or 2, and the clip name is built by adding that index to "DecoHouse".
            current = Random.Range (0, GetComponent<Animation> ().GetClipCount () - 1);
			GetComponent<Animation> ().Play ("DecoHouse" + current);
		}
	}

	public virtual void ToggleLightUp()
	{
		if ((m_LightDownWindow != null) && (m_LightUpWindow != null)) 
		{
			// The lit window shows while anyone is inside and the dark window otherwise.
			m_LightUpWindow.SetActive (IsBusy());
			m_LightDownWindow.SetActive (!IsBusy());
		}
	}

    public virtual IEnumerator RandomAnimationPlay(){
        if(m_AnimationList.Length != 0)
        {
            // This local named Time hides UnityEngine.Time, which is why the loop writes that type
            // out in full.
            float Time = Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
            float t = 0f;

            // The loop lasts a random 4 to 20 seconds by default; the time spent waiting on a clip
            // adds to t too.
            while(t < Time){
                t += UnityEngine.Time.deltaTime;
                // A random prop is picked each step; if it is already playing, the routine waits
                // one frame and picks again.
                int count = Random.Range(0, m_AnimationList.Length);
                if (!m_AnimationList[count].isPlaying) {
                    m_AnimationList[count].Play();
                    yield return new WaitForSeconds(m_AnimationList[count].clip.length);
                    t += m_AnimationList[count].clip.length;
                } else {
                    yield return null;
                }
            }
        }
        yield return null;
    }

    private void StopAnimate(){
        if(m_AnimationList.Length != 0 && m_AnimationList != null){
            for(int i = 0; i < m_AnimationList.Length ; i ++){
                m_AnimationList[i].Stop();
            }
        }
    }

	/// <summary>
	/// 演出を再生中かどうか.
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		// Unity's overloaded equality makes this true for a destroyed component. A destroyed
		// house, or one without an Animation, reports itself as animating, which blocks tap and
		// house animations.
		if (this == null)
		{
			return true;
		}

        Animation anim = this.GetComponent<Animation>();

		if (anim == null)
		{
			return true;
		}

        return anim.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	public bool CreateHeartEffect(Vector3 pos)
	{
		if (m_HeartEffectPrefab == null) 
		{
			return false;
		}

		// The effect is parented to the house's parent rather than the house, so pos is read in
		// that parent's local space.
		GameObject heartEffect = Instantiate (m_HeartEffectPrefab);

		if (heartEffect == null) 
		{
			return false;
		}

		heartEffect.transform.parent = this.transform.parent;
		heartEffect.transform.localPosition = pos;

		// The effect is tracked so UpdateEffect can remove it when its animation ends and Clear
		// can remove it on a move or turn.
		m_HeartEffectList.Add (heartEffect);

		return true;
	}

	private void Clear()
	{
		for (int i = 0; i < m_HeartEffectList.Count; ++i) 
		{
			if (m_HeartEffectList [i] != null) 
			{
				Destroy (m_HeartEffectList [i]);
			}
		}

		m_HeartEffectList.Clear ();
	}

	protected override void OnChangePosition()
	{
		Clear ();
	}

	protected override void OnChangeTurn()
	{
		Clear ();
	}

	private void UpdateEffect()
	{
		// Null entries and effects without an Animation stay in the list until Clear. After
		// RemoveAt the index steps back, so the element that slid into slot i is still checked.
		for (int i = 0; i < m_HeartEffectList.Count; ++i) 
		{
			if (m_HeartEffectList [i] != null) {
				var animation = m_HeartEffectList [i].GetComponent<Animation> ();

				if (animation != null) 
				{
					if(animation.isPlaying == false)
					{
						Destroy (m_HeartEffectList [i]);
						m_HeartEffectList.RemoveAt (i);
						--i;
					}
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update ();
		UpdateEffect ();
	}
}
