/*
 * Hands out the entry points of a self-service cafe decoration to characters that walk close
 * enough to one. IsUsable marks the chosen point as taken in the m_used bit mask, stores a state
 * of 0 for it in m_charaStates and builds a routine parameter in world space from the inspector
 * data. Entry point 0 yields a clerk routine with selection and delivery points, and every other
 * point yields a customer routine. Finish frees a point again, and Clear wipes all claims when the
 * object wakes, moves or turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ITEM_INDEX_DECO_REST_03 : 休憩所(ネコ)の処理
/// セルフサービスのカフェ
/// </summary>
public class Cafe2Self : DecopartsManager
{
  #region member variable

  /// <summary>
  /// Entry points in local space, before turning. The position of a point in this array is its bit
  /// number in m_used and the index passed to Finish and the state methods.
  /// </summary>
  [SerializeField]
  Vector3[] m_entryPoints;

  [SerializeField]
  ClerkParameter m_clerkParam;

  [SerializeField]
  CustomerParameter m_customerParam;

  /// <summary>
  /// Bit mask of claimed entry points: bit i set means m_entryPoints[i] is in use.
  /// </summary>
  int m_used;

  #endregion

  #region user type

  public class RoutineParam
  {
    public Vector3 entryPoint;
    public Vector3[] movePoints;
    public Vector3 viewPos;
    public Vector3 endPoint;

    public int index;
  }

  public class ClerkRoutineParam : RoutineParam
  {
    public Vector3[] selectPoints;
    public Vector3[] deliveryPoints;
  }

  public class CustomerRoutineParam : RoutineParam
  {
  }

  /// <summary>
  /// 店員パラメータ
  /// </summary>
  [Serializable]
  public class ClerkParameter
  {
    public Vector3[] movePoints;
    public Vector3[] selectPoints;
    public Vector3[] deliveryPoints;

    public Vector3 viewPos;
    public Vector3 endPoint;
  }

  /// <summary>
  /// お客さんパラメータ
  /// </summary>
  [Serializable]
  public class CustomerParameter
  {
    public Vector3[] movePoints;

    public Vector3 viewPos;
    public Vector3 endPoint;
  }

  #endregion

  #region public function

  void Clear()
  {
    m_used = 0;
    m_charaStates.Clear();
  }

  public override Vector3[] GetEntryPoints()
  {
    return RevisionTurn(m_entryPoints);
  }

  #endregion

  #region mono function

  protected override void Awake()
  {
    base.Awake();
    Clear();
  }

  #endregion

  #region callbacks

  /// <summary>
  /// 配置位置変更時コールバック
  /// </summary>
  protected override void OnChangePosition()
  {
    Clear();
  }

  /// <summary>
  /// 配置向き変更時コールバック
  /// </summary>
  protected override void OnChangeTurn()
  {
    Clear();
  }

  #endregion

  #region private function

  /// <summary>
  /// アサインしていたエントリーポイントを解放する
  /// </summary>
  /// <param name="index"></param>
  public virtual void Finish(int index)
  {
    // Clears bit index, so index 2 turns m_used 0b101 into 0b001. Removing the state lets IsUsable
    // add it again later, since Dictionary.Add throws on a duplicate key.
    uint bit = 1U << index;
    m_used &= ~(int)bit;
    m_charaStates.Remove(index);
  }

  Dictionary<int, int> m_charaStates = new Dictionary<int, int>();

  /// <summary>
  /// キャラクターのステート取得
  /// </summary>
  /// <param name="index"></param>
  public int GetCharaState(int index)
  {
    // Unknown or freed indices read as 0, the same value IsUsable stores on a new claim.
    return m_charaStates.ContainsKey(index) ? m_charaStates[index] : 0;
  }

  /// <summary>
  /// キャラクターのステート設定
  /// </summary>
  /// <param name="index"></param>
  public void SetCharaState(int index, int state)
  {
    m_charaStates[index] = state;
  }

  #endregion

  #region override function

  /// <summary>
  /// 利用できて指定キャラが接客できるならパラメータ返す
  /// </summary>
  protected override DecopartsManager.Param IsUsable(Character chara)
  {
    // Character offset from this object in local coordinates, to compare against the turned entry
    // points.
    Vector3 pos = chara.transform.localPosition - transform.localPosition;

    for (int i = 0; i < m_entryPoints.Length; ++i)
    {
      int bit = i;
      Vector3 p = RevisionTurn(m_entryPoints[bit]);
      int index = 1 << bit;
      if ((index & m_used) != 0)
      {
        continue;
      }

      // Assigning to Vector2 drops z, so only the x and y gap counts. A gap of (0.5, 0.2) gives
      // 0.29, which is inside the 0.3 squared limit, while (0.6, 0) gives 0.36 and is skipped.
      Vector2 v2 = p - pos;
      float dist = v2.sqrMagnitude;
      if (dist > 0.3f)
      {
        continue;
      }
      // Claims the point before building the routine; the first free point in range wins.
      m_used |= index;
      m_charaStates.Add(bit, 0);

      if (bit == 0)
      {
        // 店員
        ClerkRoutineParam param = new ClerkRoutineParam();
        param.index = bit;
        // TransformPoint is given the unturned inspector values, not the RevisionTurn values used
        // in the distance check.
        param.entryPoint = TransformPoint(m_entryPoints[bit]);
        param.movePoints = TransformPoint(m_clerkParam.movePoints);
        param.endPoint = TransformPoint(m_clerkParam.endPoint);
        param.viewPos = TransformPoint(m_clerkParam.viewPos);
        param.selectPoints = TransformPoint(m_clerkParam.selectPoints);
        param.deliveryPoints = TransformPoint(m_clerkParam.deliveryPoints);
        return CreateParam(CharacterState.Decoparts_Cafe2Self, param);
      }
      else
      {
        // お客さん
        CustomerRoutineParam param = new CustomerRoutineParam();
        param.index = bit;
        param.entryPoint = TransformPoint(m_entryPoints[bit]);
        param.movePoints = TransformPoint(m_customerParam.movePoints);
        param.endPoint = TransformPoint(m_customerParam.endPoint);
        param.viewPos = TransformPoint(m_customerParam.viewPos);

        return CreateParam(CharacterState.Decoparts_Cafe2Self, param);
      }
    }

    // Reached when every point is claimed or none is within range.
    return null;
  }

  #endregion
}
