/*
 * Runs a house that up to m_MaxEnteringCount characters can enter. IsUsable admits a character
 * near the entry point, counts it in m_EnteringCount and returns a RoutineParam of path points and
 * timings. Finish is called once per admitted character to count it out, update the lit windows
 * and hide the particles when the house empties. OpenDoor and CloseDoor must be paired per user:
 * the door stays open until their count returns to zero, and each close restarts the random house
 * and sub animations. RequestLockAnimation calls pair the same way and block tap and stay
 * animations while any lock is held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief ドアが開くHOUSEマネージャ
 */
public class DecoHouseWithDoorLight : DecopartsManager {

  [SerializeField] protected Vector3 m_EntryPoint;
  [SerializeField] protected Vector3 m_ThresholdPoint;
  [SerializeField] protected Vector3 m_StayPoint;
  [SerializeField] protected float m_ThresholdPointReachTime = 0.8f;
  [SerializeField] protected float m_StayPointReachTime = 0.8f;
  [SerializeField] protected float m_StayAnimTime = 0.8f;
  [SerializeField] private bool m_isAutoDirection = false;
  [SerializeField] protected GameObject m_CloseDoorObject;
  [SerializeField] protected GameObject m_OpenDoorObject;
  [SerializeField] protected GameObject[] m_LightUpWindow;
  [SerializeField] protected Animation[] m_AnimationList;
  [SerializeField] protected float m_adjustStayPositionZ = 0.09f;
  [SerializeField] protected int m_MaxEnteringCount = 2;
  [SerializeField] protected int m_MinStayCount = 3;
  [SerializeField] protected int m_MaxStayCount = 5;
  [SerializeField] protected float m_ExitRoomInterval = 1f;
  [SerializeField] protected CharacterState changeState = CharacterState.Decoparts_DecoHouseWithDoorLight;
  [SerializeField] private float m_AnimeMinTime = 4f;  //再生幅(下限)
  [SerializeField] private float m_AnimeMaxTime = 20f; //再生幅(上限)
  [SerializeField] private bool m_isStayAnimation = true; //席についた後のアニメを再生するかどうか
  [SerializeField] private List<GameObject> m_particles = new List<GameObject>();
  [SerializeField] private int m_subAnimeProb = 20; //サブアニメの再生確率(%)
  [SerializeField] private List<Animation> m_subAnimation = new List<Animation>(); //アニメーションのリスト

  /// <summary>
  /// Characters currently inside. IsBusy, IsAllBusy and the lit windows are all derived from this
  /// count.
  /// </summary>
  protected int m_EnteringCount;
  /// <summary>
  /// OpenDoor calls not yet matched by a CloseDoor.
  /// </summary>
  private int m_OpenDoorRequestCount = 0;
  private int m_LockRequestCount = 0;
  /// <summary>
  /// The Time.time of the last exit that CanExitRoom allowed.
  /// </summary>
  private float m_LastExitTime = 0;
  private Coroutine m_RandomAnimRoutine;
  private Coroutine m_RandomSubRoutine;

  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(new Vector3[] { m_EntryPoint });
  }

  public override bool IsBusy() { return m_EnteringCount > 0; }

  public override bool IsAllBusy() { return m_EnteringCount >= m_MaxEnteringCount; }

  /// <summary>
  /// The index is ignored; the single entry point reports busy only when the house is full.
  /// </summary>
  public override bool IsBusyByEntryPoint(int i) { return IsAllBusy(); }

  public override bool IsPlayingAnimation() { return IsAllBusy(); }

  /**
   * @brief 終了処理
   * キャラクターの行動が終了したときによばれます
   * - リクエスト数を減らします
   * - ライトの処理をします
   */
  public void Finish() {
    // Must match one successful IsUsable call, which did the increment.
    --m_EnteringCount;
    ToggleLightUp();
    // Particles go off only when the last character leaves, mirroring IsUsable, which turns them
    // on for the first.
    if (!IsBusy()) {
      foreach (var particle in m_particles)
        particle.SetActive(false);
    }
  }

  /**
   * @brief 初期化
   */
  protected override void Awake() {
    base.Awake();
    m_EnteringCount = 0;
  }

  /**
   * @brief 利用可能かどうかの判定
   * @param chara キャラクターのクラス
   * @return ドアの開閉情報
   */
  protected override Param IsUsable(Character chara) {
    if (IsAllBusy()) return null;
    Vector3 charPos = chara.transform.localPosition - this.transform.localPosition;
    Vector3 entryPoint = RevisionTurn(m_EntryPoint);

    // A limit of zero or less admits nobody.
    if (0 < m_MaxEnteringCount) {

      if ((entryPoint - charPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
        return null;
      }

      // This is checked before the increment, so only the first entrant turns the particles on.
      if (!IsBusy())
        foreach (var particle in m_particles)
          particle.SetActive(true);

      ++m_EnteringCount;
      RoutineParam param = new RoutineParam();

      param.entryPoint = entryPoint;
      param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
      param.stayPoint = RevisionTurn(m_StayPoint);
      param.thresholdPointReachTime = m_ThresholdPointReachTime;
      param.stayPointReachTime = m_StayPointReachTime;
      param.stayAnimTime = m_StayAnimTime;
      param.isAutoDirection = m_isAutoDirection;
      param.minStayCount = m_MinStayCount;
      param.maxStayCount = m_MaxStayCount;
      param.adjustStayPositionZ = m_adjustStayPositionZ;

      // The character state comes from the serialized changeState, so each object can set its own.
      return CreateParam(changeState, param);
    }

    return null;
  }

  /// <summary>
  /// Locks are counted, so every lock needs a matching unlock; animations stay blocked while the
  /// count is above zero.
  /// </summary>
  public void RequestLockAnimation(bool isLock) {
    if (isLock) {
      ++m_LockRequestCount;
    }
    else {
      --m_LockRequestCount;
    }
  }

  /**
   * @brief Houseの扉を開ける
   */
  public void OpenDoor() {
    // Shows the open door on every call; only the count records how many users want it open.
    m_CloseDoorObject.SetActive(false);
    m_OpenDoorObject.SetActive(true);
    m_OpenDoorRequestCount++;
  }

  /**
   * @brief Houseの扉を閉める
   */
  public void CloseDoor() {
    m_OpenDoorRequestCount--;
    // The door closes only when the last opener closes; e.g. two opens followed by one close keep
    // it open.
    if (m_OpenDoorRequestCount == 0) {
      m_CloseDoorObject.SetActive(true);
      m_OpenDoorObject.SetActive(false);
    }
    // After each close the lights are refreshed, and both random animation coroutines restart from
    // the beginning, stopping any earlier run.
    ToggleLightUp();
    if (m_RandomAnimRoutine != null) StopCoroutine(m_RandomAnimRoutine);
    m_RandomAnimRoutine = StartCoroutine(RandomAnimationPlay());
    if (m_RandomSubRoutine != null) StopCoroutine(m_RandomSubRoutine);
    m_RandomSubRoutine = StartCoroutine(RandomSubAnimation());
  }

  /**
   * @brief ドアをリセットする
   * @detail マネージャーの中から使われる
   */
  public void ResetDoor() {
    // Forces the closed state regardless of outstanding opens. The sub-animation coroutine is not
    // stopped here; it ends by itself once the house is no longer busy.
    m_OpenDoorRequestCount = 0;
    m_CloseDoorObject.SetActive(true);
    m_OpenDoorObject.SetActive(false);
    if (m_LightUpWindow != null) {
      for (int i = 0; i < m_LightUpWindow.Length; i++) {
        m_LightUpWindow[i].SetActive(false);
      }
    }
    if (m_RandomAnimRoutine != null) {
      StopCoroutine(m_RandomAnimRoutine);
      m_RandomAnimRoutine = null;
    }
    StopAnimate();
  }

  /**
 * @brief 退出できるか判定
 * @return 退出判定
 */
  public bool CanExitRoom() {
    // Rate-limits exits across all characters, and a true answer also records the time. With an
    // interval of 1, asking at 5.0 after an exit at 3.9 succeeds, and a second ask at 5.5 fails.
    if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
      m_LastExitTime = Time.time;
      return true;
    }
    return false;
  }

  /**
   * @brief タップ時に再生
   */
  public void PlayTapAnimation() {
    //家の中にキャラが入っていると再生しない
    if (!IsAnimating() && !IsLockingAnimation()) {
      // Each clip is played only if the component holds it.
      if (
        //在席時アニメ=ウヨウヨ
        GetComponent<Animation>().GetClip("DecopartsTap") != null)
        GetComponent<Animation>().Play("DecopartsTap");

      if (
        //在席時アニメ=点滅
        GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        GetComponent<Animation>().Play("DecopartsTap2");
    }
  }

  /// <summary>
  /// キャラが入った時のアニメを再生
  /// </summary>
  public virtual void PlayAnimation() {
    if (!IsAnimating() && !IsLockingAnimation()) {
      if (m_isStayAnimation) {
        // Integer Range excludes the upper bound, so with 4 clips this picks 0 to 2 and plays
        // DecoHouse0 to DecoHouse2.
        int anim = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoHouse" + anim);
      }
    }
  }

  /**
   * @brief ライトアップ/ライトダウン
   */
  public virtual void ToggleLightUp() {
    // Every window follows IsBusy and stays lit while anyone is inside.
    if (m_LightUpWindow != null) {
      for (int i = 0; i < m_LightUpWindow.Length; i++) {
        m_LightUpWindow[i].SetActive(IsBusy());
      }
    }
  }

  /// <summary>
  /// ランダムにアニメーションを再生する
  /// </summary>
  public virtual IEnumerator RandomAnimationPlay() {
    // With no clips the coroutine just yields once and ends.
    if (m_AnimationList.Length != 0) {
      // Total duration is random between m_AnimeMinTime and m_AnimeMaxTime; t counts frame time
      // and the waits.
      float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
      float t = 0;

      while (t < time) {
        t += Time.deltaTime;
        // A random clip is picked on each pass. If it is already playing, the loop waits one frame
        // and picks again.
        int count = UnityEngine.Random.Range(0, m_AnimationList.Length);

        //アニメーションが再生されていなければ、
        if (!m_AnimationList[count].isPlaying) {
          //家のいたずら
          m_AnimationList[count].Play();
          //同じアニメーションを再生されないように遅らせる
          yield return new WaitForSeconds(m_AnimationList[count].clip.length);
          // Adding the clip length makes each played clip use up part of the total budget. E.g.
          // with a budget of 10 and 3-second clips, the loop ends after about four plays.
          t += m_AnimationList[count].clip.length;
        } else {
          yield return null;
        }
      }
    }
    yield return null;
  }

  /// <summary>
  /// サブのアニメーションをランダムで再生する
  /// </summary>
  public virtual IEnumerator RandomSubAnimation() {
    // Ends at once when there are no sub animations.
    if (m_subAnimation.Count == 0) yield break;

    // Runs only while someone is inside, checking every half second.
    while (IsBusy()) {
      //全てのアニメーションをチェックする
      foreach (var anim in m_subAnimation) {
        //アニメーションが再生されていなければ、
        if (!anim.isPlaying) {
          //家のいたずら
          int prop = UnityEngine.Random.Range(0, 100);
          // Range(0, 100) yields 0 to 99 and the test is inclusive, so a setting of 20 passes on
          // 21 values out of 100.
          if (prop <= m_subAnimeProb) {
            //アニメをランダムに再生開始
            anim.Play();
          }
        }
      }
      //すこしインターバルを空けてみる
      yield return new WaitForSeconds(0.5f);
    }
  }

  /// <summary>
  /// アニメーション再生を中断する
  /// </summary>
  void StopAnimate() {

    if (m_AnimationList.Length == 0 || m_AnimationList == null) return;

    for (int i = 0; i < m_AnimationList.Length; i++) {
      m_AnimationList[i].Stop();
    }
  }

  /// <summary>
  /// アニメーションを実行しているか
  /// </summary>
  /// <returns>真ならアニメ再生中</returns>
  public bool IsAnimating() {
    // A destroyed component compares equal to null in Unity. Both that case and a missing
    // Animation count as animating, which blocks PlayTapAnimation and PlayAnimation.
    if (this == null)
      return true;

    Animation anim = GetComponent<Animation>();
    if (anim == null) return true;

    return anim.isPlaying;
  }

  /// <summary>
  /// アニメーションロック中かどうか
  /// </summary>
  /// <returns>アニメーションのロック状態</returns>
  private bool IsLockingAnimation() {
    return m_LockRequestCount > 0;
  }

  public class RoutineParam {
    public Vector3 entryPoint;                    // 入口
    public Vector3 thresholdPoint;                // 足を踏み入れた座標
    public Vector3 stayPoint;               // 滞在ポイント
    public float thresholdPointReachTime;    // 足を踏み入れる時間
    public float stayPointReachTime;         // 滞在ポイントまで移動する時間
    public float stayAnimTime;               // 滞在アニメの時間
    public bool isAutoDirection = false;     //動作を完全に自動にするかどうか(普通はfalse)

    public float adjustStayPositionZ;  //移動手前の補正値Z
    public int minStayCount;           //長居する元倍率(rand)
    public int maxStayCount;           //長居する元倍率(rand)
  }
}
