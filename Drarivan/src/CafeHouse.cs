/*
 * Runs a cafe decoration whose visitors follow scripted command lists. IsUsable admits a character
 * at the single entry point while m_EnteringCount is below m_MaxEnteringCount, claims a free
 * action slot in m_asignBit and returns a CharaScript wired to callbacks on this object. Through
 * those callbacks the character opens and closes the door, switches to another action, resets the
 * door while moving and releases its slot through Finish. The door is driven by a request counter,
 * lights and particles follow IsBusy, and closing the door restarts two coroutines that play
 * random decoration animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CafeHouse : DecopartsManager {

  [SerializeField]
  protected float m_ThresholdPointReachTime = 0.8f;

  [SerializeField]
  protected float m_StayPointReachTime = 0.8f;

  [SerializeField]
  protected float m_StayAnimTime = 0.8f;

  [SerializeField]
  protected int m_MaxEnteringCount = 2;

  [SerializeField]
  protected int m_MinStayCount = 3;

  [SerializeField]
  protected int m_MaxStayCount = 5;

  [SerializeField]
  protected float m_ExitRoomInterval = 1;

  [SerializeField]
  Vector3 m_entryPoint;

  [SerializeField]
  List<Vector3> m_posList;

  [SerializeField]
  bool m_isAutoDirection;

  /// <summary>
  /// Action slots: each value below MAX is a bit number in m_asignBit. ALL_FLAG (0x1F) covers bits
  /// 0 to 4, the five non-wait actions.
  /// </summary>
  private enum ActionNo {
    TERRACE_RIGHT,
    TERRACE_LEFT,
    ROOM_RIGHT,
    ROOM_LEFT,
    ROOF,
    WAIT_0,
    WAIT_1,
    MAX,
    ALL_FLAG = 0x1F,
  };

  /// <summary>
  /// Carried in CharaScript.userData so the callbacks know which slot the character holds.
  /// </summary>
  private class UserData {
    public int asignNo = 0;
  };
  
  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(new Vector3[] { m_entryPoint });
  }
  
  /// <summary>
  /// m_EnteringCount counts characters admitted by IsUsable that have not yet reached Finish.
  /// </summary>
  public override bool IsBusy() {
    return (m_EnteringCount > 0);
  }

  public override bool IsAllBusy()
  {
    return (m_EnteringCount >= m_MaxEnteringCount);
  }
  
  /// <summary>
  /// There is a single shared entry point, so every index gives the same answer.
  /// </summary>
  public override bool IsBusyByEntryPoint(int i) {
    return IsAllBusy();
  }

  public override bool IsPlayingAnimation ()
  {
    return IsAllBusy ();
  }

  // セッティングされていた作業をキャンセルする
  public void Finish(int _asignNo) {
    // The count drops before ToggleLightUp and the IsBusy check run, so the last character to
    // leave turns the lights and particles off.
    m_EnteringCount--;
    ToggleLightUp();
	m_asignBit &= ~(1 << _asignNo);
    if(!IsBusy())
    {
      // カフェ奥にいるやつが一人もいなければエフェクト停止
      foreach (var particle in m_particles)
      {
        particle.SetActive(false);
      }
    }
  }

  protected override void Awake() {
    base.Awake();

    m_EnteringCount = 0;
    m_asignBit = 0;
  }




  // 休憩所が利用できて指定キャラが接客できるならパラメータ返す
  protected override Param IsUsable(Character chara) {

    if (IsAllBusy())
    {
      return null;
    }

    Vector3 v = chara.transform.localPosition - transform.localPosition;
    Vector3 p = RevisionTurn(m_entryPoint);
    if (0 < m_MaxEnteringCount) {
      Vector3 t = p - v;
      float dist = t.sqrMagnitude;
      // The distance check runs before any state changes, so a rejected character leaves the slots
      // and the count untouched.
      if (dist > ENTRY_DISTANCE_LIMIT_SQR) {
        return null;
      }
      // This is checked before m_EnteringCount++ below, so particles switch on only for the first
      // character in.
      if (IsBusy() == false) {
        // エフェクトON
        foreach (var particle in m_particles)
        {
          particle.SetActive(true);
        }
      }

      // アサインビットの探索
      var index = ActionNo.TERRACE_RIGHT;
      // Takes the first free slot in enum order. If all seven slots are taken, index stays
      // TERRACE_RIGHT and no bit is set.
      for (int i = 0; i < (int)ActionNo.MAX; ++i) {
        if ((m_asignBit & (1 << i)) == 0) {
          index = (ActionNo)i;
          m_asignBit |= (1 << i);
          break;
        }
      }

      var param = GetCharaParam(index);
      // パラメータを設定する

      param.onMoving = (_data) => ResetDoor(); // キャラの処理

      // The lambda reads the slot from userData when it runs, so a slot that GetAdditionalCommand
      // changed is the one freed.
      param.onFinish = (_data) => {
        var userData = (UserData)_data;
        Finish(userData.asignNo);  // デコパーツの処理
      };
      param.recvEvent = OnCharacterEvent;
      param.getCommand = GetAdditionalCommand;

      m_EnteringCount++;

      return CreateParam(changeState, param);
    }
    return null;
  }
  CharacterState changeState = CharacterState.Decoparts_Script; 



  /// <summary>
  /// Builds a fresh script for action no from the turned entry point and position list, that
  /// action's serialized command list and a new UserData holding its slot number. A value outside
  /// the seven cases leaves cmdList and userData unset.
  /// </summary>
  CharaScript GetCharaParam(ActionNo no) {
    var param = new CharaScript();

    param.entryPoint = RevisionTurn(m_entryPoint);
    param.posList = RevisionTurn(m_posList);
    {
      switch (no)
      {
        case ActionNo.TERRACE_LEFT:
          {
            param.cmdList = GetDataTerraceLeft();
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.TERRACE_LEFT;
            param.userData = userData;
            break;
          }
        case ActionNo.TERRACE_RIGHT:
          {
            param.cmdList = GetDataTerraceRight();
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.TERRACE_RIGHT;
            param.userData = userData;
            break;
          }
        case ActionNo.ROOM_LEFT:
          {
            param.cmdList = GetDataRoomLeft();
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.ROOM_LEFT;
            param.userData = userData;
            break;
          }
        case ActionNo.ROOM_RIGHT:
          {
            param.cmdList = GetDataRoomRight();
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.ROOM_RIGHT;
            param.userData = userData;
            break;
          }
        case ActionNo.ROOF:
          {
            param.cmdList = GetDataRoof();
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.ROOF;
            param.userData = userData;
            break;
          }
        case ActionNo.WAIT_0:
          {
            param.cmdList = m_wait0Param;
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.WAIT_0;
            param.userData = userData;
            break;
          }
        case ActionNo.WAIT_1:
          {
            param.cmdList = m_wait1Param;
            var userData = new UserData();
            userData.asignNo = (int)ActionNo.WAIT_1;
            param.userData = userData;
            break;
          }

      }
    }
      
    return param;
  }

  /// <summary>
  /// Event 0 opens the door and event 1 closes it. Event 2 answers false only when all five
  /// non-wait slots are taken, for example m_asignBit 0b0011111. Every other case returns true.
  /// </summary>
  bool OnCharacterEvent(int eventNo) {
    switch (eventNo) {
    case 0:
      OpenDoor();
      break;
    case 1:
      CloseDoor();
      break;
    case 2:
      if ((m_asignBit & (int)ActionNo.ALL_FLAG) == (int)ActionNo.ALL_FLAG) {
        return false;
      }
      break;
    }
    return true;
  }

  CharaScriptData GetAdditionalCommand(int next, object _userData) {
    var no = ActionNo.TERRACE_RIGHT;
    // Next of -1 picks a free action; otherwise the caller's action is used and its bit is
    // marked below.
    if(next ==  - 1) {
      for (int i = 0; i < (int)ActionNo.MAX; ++i) {
        if ((m_asignBit & (1 << i)) == 0) {
          no = (ActionNo)i;
          m_asignBit |= (1 << i);
          break;
        }
      }
    }
    else {
      no = (ActionNo)next;
    }
    var param = GetCharaParam(no);

    // セットされてた作業をやめる
    m_asignBit &= ~(1 << ((UserData)_userData).asignNo);
    m_asignBit |= (1 << (int)no);
    // 次やる作業をセットする
    ((UserData)_userData).asignNo = (int)no;

    return param.cmdList;
  }
  
  [SerializeField]
  CharaScriptData m_terraceLeftParam;
  
  [SerializeField]
  CharaScriptData m_terraceRightParam;
  
  [SerializeField]
  CharaScriptData m_roomLeftParam;
  
  [SerializeField]
  CharaScriptData m_roomRightParam;
  
  [SerializeField]
  CharaScriptData m_roofParam;

  [SerializeField]
  CharaScriptData m_wait0Param;
  
  [SerializeField]
  CharaScriptData m_wait1Param;

  CharaScriptData GetDataTerraceLeft() {
    return m_terraceLeftParam;
  }

  CharaScriptData GetDataTerraceRight() {
    return m_terraceRightParam;
  }

  CharaScriptData GetDataRoomRight() {
    return m_roomRightParam;
  }

  CharaScriptData GetDataRoomLeft() {
    return m_roomLeftParam;
  }

  CharaScriptData GetDataRoof() {
    return m_roofParam;
  }
  
  // カフェ是性物
  [SerializeField]
  protected GameObject m_CloseDoorObject;
  
  [SerializeField]
  protected GameObject m_OpenDoorObject;
  
  [SerializeField]
  protected GameObject m_LightUpWindow;
  
  [SerializeField]
  protected GameObject m_LightDownWindow;
  
  [SerializeField]
  private List<GameObject> m_lightObjects = new List<GameObject>();
  
  [SerializeField]
  private List<GameObject> m_particles = new List<GameObject>();

	[SerializeField]
  protected Animation[] m_AnimationList;

  /// <summary>
  /// One bit per ActionNo slot currently held by a character.
  /// </summary>
  private int m_asignBit;
  protected int m_EnteringCount;
  /// <summary>
  /// Open requests not yet matched by CloseDoor.
  /// </summary>
  private int m_OpenDoorRequestCount;
  private int m_LockRequestCount;
  private float m_LastExitTime;
  private Coroutine m_RandomAnimRoutine;
  private Coroutine m_RandomSubRoutine;

	/// <summary>
	/// Calls should come in pairs. While the count is above 0, PlayTapAnimation does nothing.
	/// </summary>
	public void RequestLockAnimation( bool isLock )
	{
    if( isLock )
    {
      ++m_LockRequestCount;
    }else{
      --m_LockRequestCount;
    }
	}
  
  public void OpenDoor() {
    m_CloseDoorObject.SetActive(false);
    m_OpenDoorObject.SetActive(true);
    // Each open adds one request, so two opens need two closes before the door shuts.
    m_OpenDoorRequestCount++;

    foreach (var obj in m_lightObjects)
    {
      obj.SetActive(true);
    }
  }
  
	// カフェドアを閉じるときに発生
  public void CloseDoor() {
    m_OpenDoorRequestCount--;
    if(m_OpenDoorRequestCount <= 0) {
      m_CloseDoorObject.SetActive(true);
      m_OpenDoorObject.SetActive(false);
      // Clamped to zero so extra closes don't leave a debt that later opens would have to repay
      // first.
      m_OpenDoorRequestCount = 0;
    }
		ToggleLightUp();

		// アニメーション再生コルーチンスタート
		if (m_RandomAnimRoutine != null) {
			StopCoroutine( m_RandomAnimRoutine );
		}
		// Any running instance is stopped first, so only one of each coroutine runs.
		m_RandomAnimRoutine = StartCoroutine( RandomAnimationPlay() );
    if (m_RandomSubRoutine != null) {
      StopCoroutine(m_RandomSubRoutine);
    }
    m_RandomSubRoutine = StartCoroutine(RandomSubAnimation());
  }

  // カフェの扉を異常発見 店員が叩きすぎたり相手が何もしていないのに戻ってきた時などに呼ばれる   
  public void ResetDoor() {
    // Forces the closed, unlit look whatever requests are pending. The sub-animation coroutine is
    // not stopped here; it ends by itself once IsBusy turns false.
    m_OpenDoorRequestCount = 0;
    m_CloseDoorObject.SetActive(true);
    m_OpenDoorObject.SetActive(false);
    if (m_LightDownWindow != null && m_LightUpWindow != null)
    {
      m_LightUpWindow.SetActive(false);
      m_LightDownWindow.SetActive(true);
    }

    foreach (var obj in m_lightObjects)
    {
      obj.SetActive(false);
    }
		if (m_RandomAnimRoutine != null) {
			StopCoroutine( m_RandomAnimRoutine );
			m_RandomAnimRoutine = null;
		}
		StopAnimate();
  }

  public bool CanExitRoom() {
    // Returns true at most once per m_ExitRoomInterval seconds, and the timestamp moves only on
    // true. With an interval of 1 and a last exit at 10.0, a call at 10.5 is false, a call at 11.2
    // is true, and the next true comes after 12.2.
    if (Time.time - m_LastExitTime > m_ExitRoomInterval)
    {
      m_LastExitTime = Time.time;
      return true;
    }
    else
    {
      return false;
    }
  }  
  
  public void PlayTapAnimation() {
    // Skipped while the root Animation is playing or missing (see IsAnimating), or while a lock is
    // held.
    if (!IsAnimating() && !IsLockingAnimation())
    {
      if (GetComponent<Animation>().GetClip( "DecopartsTap" ) != null)
      {
        GetComponent<Animation>().Play("DecopartsTap");
      }
      if (GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null)
      {
        GetComponent<Animation>().Play("DecopartsTap2");
      }
    }
  }
  /// <summary>
  /// カフェ装飾パーツの明かり装飾を切り替える
  /// 大文字ライトアップで統一
  /// </summary>
  public virtual void ToggleLightUp()
  {
    // The window pair is switched only when both objects are assigned.
    if (m_LightDownWindow != null && m_LightUpWindow != null)
    {
      m_LightUpWindow.SetActive(IsBusy());
      m_LightDownWindow.SetActive(!IsBusy());
    }
    
    foreach(var obj in m_lightObjects)
    {
      obj.SetActive(IsBusy());
    }
  }


  /// <summary>
  /// カフェ装飾パーツのアニメーションを再生
  /// </summary>
  public virtual IEnumerator RandomAnimationPlay()
  {
    if (m_AnimationList.Length != 0)
    {
      // Float Range, so the run lasts between the min and max seconds; t counts frames and the
      // waits.
      float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
      float t = 0f;

      // With time 5 and clips of 2 seconds, each play adds 2 plus a frame's delta, so at most
      // three plays start before t passes 5.
      while (t < time)
      {
        t += Time.deltaTime;
        // The int overload of Range excludes the max, so count is always a valid index.
        int count = UnityEngine.Random.Range(0, m_AnimationList.Length);

        if (!m_AnimationList[count].isPlaying)
        {
          m_AnimationList[count].Play();
          yield return new WaitForSeconds(m_AnimationList[count].clip.length);
          t += m_AnimationList[count].clip.length;
        }
        else
        {
          yield return null;
        }

      }
    }
    
    yield return null;
  }
  /// <summary>
  ///　カフェ内小物を動かす
  /// </summary>
  /// <returns></returns>
  public virtual IEnumerator RandomSubAnimation()
  {
    if (m_subAnimation.Count != 0)
    {
      // Loops only while a character is inside and ends once m_EnteringCount reaches 0.
      while (IsBusy())
      {
        foreach (var anim in m_subAnimation)
        {
          if (!anim.isPlaying)
          {
            // prob runs from 0 to 99 and the test is <=, so an m_subAnimeProb of 20 plays a clip
            // on 21 of 100 draws, tried every half second.
            int prob = UnityEngine.Random.Range(0, 100);

            if (prob <= m_subAnimeProb)
            {
              anim.Play();
            }
          }
        }
        yield return new WaitForSeconds(0.5f);
      }
    }
  }


	// カフェアニメーションの強制停止
	private void StopAnimate()
	{
		if ( m_AnimationList.Length != 0 && m_AnimationList != null)
		{
			for (int i = 0; i < m_AnimationList.Length; i++)
				m_AnimationList[i].Stop();
		}
	}
  /// <summary>
  /// カフェ内部のキャラクターの行動中か判定する
  /// </summary>
  public bool IsAnimating()
  {
    // this == null uses Unity's overloaded comparison, which is true after the object is
    // destroyed. That case and a missing Animation both count as animating, which blocks
    // PlayTapAnimation.
    if (this == null)
    {
      return true;
    }
    Animation anim = GetComponent<Animation>();
    if (anim == null)
    {
      return true;
    }

    return anim.isPlaying;
  }

  /// <summary>
  /// アニメーションの実行を禁止しているか 
  /// </summary>
  /// <returns> [ true ] : 実行禁止中  [ false ] : 実行可能 </returns>
  private bool IsLockingAnimation()
  {
    return ( m_LockRequestCount > 0 );
  }

  [SerializeField]
  bool m_isStayAnimation = true;

  [SerializeField]
  float m_AnimeMinTime = 4f;
  [SerializeField]
  float m_AnimeMaxTime = 20f;

  /// <summary>
  /// ここから下は是性物関連 
  /// カフェ装飾物の細かい行動管理用
  /// </summary>
  [SerializeField]
  int m_subAnimeProb = 20;

  [SerializeField]
  List<Animation> m_subAnimation = new List<Animation>();
} // end of CafeHouse
