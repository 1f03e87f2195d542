/*
 * Runs the sea otter reward decoration, whose availability follows the reward state from
 * SeaOtterEventUtil. Update watches that state for changes: entering LEVEL5 shows the otter
 * object, and entering LEVEL4 hides it and clears the otter. The part offers its entry point and
 * accepts a nearby character only in LEVEL5 and only while nobody is using it. An accepted
 * character switches to EventBreedSeaOtter_Free, and Finish frees the part again.
 */
using UnityEngine;

public class SeaOtterEventReward : DecopartsManager
{
  public GameObject otterObject;
  public exSpriteAnimation otterSpriteAnim;

  public SeaOtterEventReward_Otter otter;

  [SerializeField]
  private Vector3 m_EntryPoint = Vector3.zero;   
  [SerializeField]
  private Vector3 m_waitPoint = Vector3.zero;
  [SerializeField]
  private Vector3 m_viewPoint = Vector3.zero;   
  
  /// <summary>
  /// Read fresh on every access, so each check sees the current reward state.
  /// </summary>
  private SeaOtterEventUtil.STATE m_NowState { get { return SeaOtterEventUtil.GetRewardState(); } }

  private SeaOtterEventUtil.STATE LEVEL4 { get { return SeaOtterEventUtil.STATE.LEVEL4; } }
  private SeaOtterEventUtil.STATE LEVEL5 { get { return SeaOtterEventUtil.STATE.LEVEL5; } }

  private bool m_IsUsing;
  /// <summary>
  /// State seen on the previous Update; comparing it with m_NowState turns the reward state into
  /// one-time transition events.
  /// </summary>
  private SeaOtterEventUtil.STATE m_PrevState;

  public override Vector3[] GetEntryPoints() 
  {
    // Returns null rather than an empty array when unavailable, so callers must handle null.
    if (m_IsUsing)  return null;
    if (m_NowState != LEVEL5)   return null;

    return RevisionTurn(new Vector3[] { m_EntryPoint });       
  }

  public Vector3 GetEntryPoint()
  {
    return TransformPoint(m_EntryPoint);
  }

  public Vector3 GetWaitPoint()
  {
    return TransformPoint(m_waitPoint);
  }

  public Vector3 GetViewPoint()
  {
    return TransformPoint(m_viewPoint);
  }

  public ObjectManager GetObjectManager()
  {
    return this.objManager;
  }

  public override bool IsBusy() 
  {
    return m_IsUsing;
  }

  public override bool IsAllBusy() 
  {
    return IsBusy();
  }

  public override bool IsBusyByEntryPoint(int entryPointIndex) 
  {
    return IsBusy();
  }

  public override bool IsPlayingAnimation() 
  {
    return IsAllBusy();
  }

  public void Finish()
  {
    m_IsUsing = false;
  }

  protected override void Awake()
  {
    base.Awake();
    Initialize(true);
    SoundDelayLoad(SoundManager.SE.TREAD);
  }

  protected override void Update()
  {
    base.Update();

    // While the object manager reports not fixed, the part is reinitialized every frame, which
    // also drops any current user and clears the otter.
    if (this.objManager != null && !this.objManager.IsFixed())
    {
      Initialize(true);
    }

    if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
    {
      ResetObject(false);
      UpdateLevel5();
    }
    if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
    {
      ResetObject(true);
    }

    m_PrevState = m_NowState;
  }

  protected override void OnChangePosition()
  {
    Initialize(true);
  }

  protected override void OnChangeTurn()
  {
    Initialize(true);
  }

  private void UpdateLevel5()
  {
  }

  /// <summary>
  /// Every call shown passes true, so the otter is reset together with the usage flag.
  /// </summary>
  private void Initialize(bool force)
  {
    m_IsUsing = false;

    if (m_NowState == LEVEL4)
      ResetObject(true);
    else
      ResetObject(false);
    if (force) otter.Clear();
  }

  protected override DecopartsManager.Param IsUsable(Character chara) 
  {
    if (IsAllBusy()) return null;

    if (m_NowState != LEVEL5)   return null;

    Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
    if ((RevisionTurn(m_EntryPoint) - charaPos).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
    {
      return null;
    }

    m_IsUsing = true;

    // The routine parameter is a Param wrapping this part itself, passed on to CreateParam.
    DecopartsManager.Param p = new DecopartsManager.Param(this, this, CharacterState.EventBreedSeaOtter_Free);
    return CreateParam(CharacterState.EventBreedSeaOtter_Free, p); 
  }

  public override bool IsAnimationEnable()
  {
    return !IsBusy();
  }

  public void PlayTapAnimation()
  {
    // The tap animation plays only while the part is idle and in LEVEL5.
    if (!m_IsUsing && m_NowState == LEVEL5)
      this.GetComponent<Animation>().Play("DecopartsTap");     
  }

  /// <summary>
  /// false shows the otter object; true hides it and clears the otter's state machine.
  /// </summary>
  public void ResetObject(bool failed = false)
  {
    if (!failed)
    {
      if (otterObject != null) otterObject.SetActive(true);
    }
    else
    {
      if (otterObject != null) otterObject.SetActive(false);
      otter.Clear();
    }
  }

  public bool CheckShellFish() 
  {
    if (otter == null)  return false;
    return otter.CheckShellFish();
  }

  public bool CheckSwim()
  {
    if (otter == null)  return false;
    return otter.CheckSwim();
  }

}
