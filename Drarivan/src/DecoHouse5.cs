/*
 * Lets characters use this decoration through several entry points, each claimed by one bit in the
 * m_Used mask. IsUsable claims the first free entry point near the character, records the
 * character and returns a RoutineParam carrying that index's route. Finish releases the bit, and
 * once no bit is left Clear resets all state. The door and light objects are driven by reference
 * counts, so paired open/close and on/off calls from several users keep them shown until the last
 * user releases them. Clear also runs on Awake, on position or turn changes, and on every frame
 * while objManager.IsFixed() is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DecoHouse5 : DecopartsManager {

  public Vector3[]       entryPoints;

  public RouteParam[]    routeParam;

  public GameObject      doorOpenObject;
  public GameObject      doorCloseObject;
  public GameObject[]    lightOnObject;
  public GameObject[]    lightOffObject;
  public float           waitCharaTime;

  /// <summary>
  /// Bit i set means entry point i is taken; e.g. with points 0 and 2 in use the mask is 5. Only
  /// indexes 0 to 31 fit in an int.
  /// </summary>
  int m_Used;
  int m_PrevUsed;

  float m_WaitTime;
  float m_WaitTimeMax;

  List<Character> m_CharaList = new List<Character>();
  /// <summary>
  /// Counts of outstanding open and light-on requests; the shown objects change only when a count
  /// moves between 0 and 1.
  /// </summary>
  int m_RefDoorCount;
  int m_RefLightCount;

  bool m_ExitNow = false;

  public bool ExitNow { get { return m_ExitNow; } set { m_ExitNow = value; } }

  /// <summary>
  /// Counters are zeroed first, so the DoorObjectActive(false) and LightObjectActive(false) calls
  /// that follow see a count of zero and force the closed door and lights-off objects on.
  /// </summary>
  void Clear() {
    m_Used = 0;
    m_PrevUsed = 0;
    m_WaitTime = 0;
    m_WaitTimeMax = 0;
    m_CharaList.Clear();
    m_RefDoorCount = 0;
    m_RefLightCount = 0;
    m_ExitNow = false;
    DoorObjectActive(false);
    LightObjectActive(false);
  }

  /// <summary>
  /// The first open request swaps to the open object and later ones only count up. A close request
  /// counts down without going below zero, and the closed object returns once the count is zero.
  /// E.g. open, open, close leaves the door open with a count of 1.
  /// </summary>
  public void DoorObjectActive(bool open) {
    if ( open ) {
      if ( m_RefDoorCount == 0 ) {
        if ( doorOpenObject != null )   doorOpenObject.SetActive(true);
        if ( doorCloseObject != null )  doorCloseObject.SetActive(false);
      }
      m_RefDoorCount++;
    } else {
      if ( m_RefDoorCount > 0 ) m_RefDoorCount--;

      if ( m_RefDoorCount == 0 ) {
        if ( doorOpenObject != null )   doorOpenObject.SetActive(false);
        if ( doorCloseObject != null )  doorCloseObject.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Uses the same counting as DoorObjectActive, applied to every object in the on and off arrays;
  /// a null array is skipped.
  /// </summary>
  public void LightObjectActive(bool light) {
    if ( light ) {
      if ( m_RefLightCount == 0 ) {
        if ( lightOnObject != null ) {
          for ( int i = 0; i < lightOnObject.Length; i++ ) lightOnObject[i].SetActive(true);
        }
        if ( lightOffObject != null ) {
          for ( int i = 0; i < lightOffObject.Length; i++ ) lightOffObject[i].SetActive(false);
        }
      }
      m_RefLightCount++;
    } else {
      if ( m_RefLightCount > 0 ) m_RefLightCount--;
      if ( m_RefLightCount == 0 ) {
        if ( lightOnObject != null ) {
          for ( int i = 0; i < lightOnObject.Length; i++ ) lightOnObject[i].SetActive(false);
        }
        if ( lightOffObject != null ) {
          for ( int i = 0; i < lightOffObject.Length; i++ ) lightOffObject[i].SetActive(true);
        }
      }
    }
  }

  public enum ActionType {
    IN,
    NUM,
  }

  public class RoutineParam {
    public Vector3          entryPoint;
    public Vector3          actionPoint;
    public ActionType       actionType;
    public int              index;
    public int              useFlag;
    public RouteParam       param;
  }

  [Serializable]
  public class RouteParam {
    public ActionType   type;
    public Vector3[]    path;
    public int          index;
  }

  /// <summary>
  /// Linear search that returns the first entry whose type matches, or null when none does.
  /// </summary>
  public RouteParam GetRouteParam(ActionType type) {
    for ( int i = 0; i < routeParam.Length; i++ ) {
      if ( routeParam[i].type == type ) return routeParam[i];
    }
    return null;
  }

  /// <summary>
  /// True when bit index of m_Used is set, meaning that entry point is claimed.
  /// </summary>
  public bool IsActive(int index) {
    if ((m_Used & (1 << index)) != 0) return true;
    return false;
  }

  /**
   * @brief 入口座標の取得
   */
  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(entryPoints);
  }

  protected override void Awake() {
    base.Awake();
    Clear();
  }

  protected override void OnChangePosition() {
    Clear();
  }

  protected override void OnChangeTurn() {
    Clear();
  }


  /// <summary>
  /// Only the bits in useFlag are cleared; index is not read. The character is dropped from
  /// m_CharaList, and when no bit remains Clear also resets the door and light counts.
  /// </summary>
  public void Finish(int useFlag, Character chara, int index) {
    m_Used &= ~useFlag;
    if ( m_CharaList.Contains(chara) ) {
      m_CharaList.Remove(chara);
    }
    if ( m_Used == 0 ) {
      Clear();
    }
  }

  /// <summary>
  /// Works in this object's local frame by comparing the character's offset from this object with
  /// each turned entry point and skipping taken ones. The first point within range is claimed, and
  /// its route is read from routeParam at the same index, so routeParam needs at least as many
  /// entries as entryPoints. Returns null when every point is taken or too far away.
  /// </summary>
  protected override Param IsUsable(Character chara) {
    Vector3  charPos = chara.transform.localPosition - transform.localPosition;

    for ( int idx = 0; idx < entryPoints.Length; idx++ ) {
      int i = idx;
      Vector3 entryPoint = RevisionTurn(entryPoints[i]);
      int useFlag = 1 << i;
      if ( (useFlag & m_Used) != 0 ) continue;

      Vector3  vecDiff = entryPoint - charPos;
      Vector2  vecDiffXY = new Vector2(vecDiff.x, (entryPoint - charPos).y);
      float    sqrtDist = vecDiffXY.sqrMagnitude;
      // Squared XY distance; 4 means a radius of 2 units, e.g. an offset of (1.5, 1.5) gives 4.5
      // and is skipped.
      if ( sqrtDist > 4f ) {
        continue;
      }

      m_Used |= useFlag;
      RoutineParam routineParam = new RoutineParam();
      routineParam.actionType = routeParam[i].type;
      routineParam.index = i;
      routineParam.useFlag = useFlag;
      routineParam.entryPoint = TransformPoint(entryPoints[i]);
      routineParam.param = routeParam[i];

      // A character is listed once, even if it claims more than one point.
      if (!m_CharaList.Contains(chara)) {
        m_CharaList.Add(chara);
      }

      return CreateParam(CharacterState.Decoparts_DecoHouse5, routineParam);
    }
    return null;
  }

  protected override void Update() {
    base.Update();

    // While not fixed, every frame drops all claims and forces the door closed and the lights off.
    if ( !objManager.IsFixed() ) {
      Clear();
      return;
    }

  }

  public override void TapAction() {
    base.TapAction();
    // The tap animation only plays while no entry point is claimed.
    if (m_Used == 0) {
      PlayHouseAnimation();
    }
  }


  public override bool IsAnimationEnable() {
    return false;
  }

  /**
   * @brief アニメーション再生
   */
  public void PlayHouseAnimation() {
    Animation anim = GetComponent<Animation>();
    if (anim != null) {
      // A clip that is already running is left to finish instead of being restarted.
      if (!anim.isPlaying) {
        anim.Play("DecopartsTap2");
      }
    }
  }

}
