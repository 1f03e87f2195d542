/*
 * Holds a one-character route for a decoration: an entry point, a point leading to the action, a
 * list of actions, a point leading away and an exit. IsUsable admits any character while the spot
 * is free and marks it busy, with no distance check. Finish frees the spot again, so each
 * admission needs one Finish. The route properties convert the stored points through m_Decoparts,
 * which must be assigned before they are read.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * @brief 入口から行動地点を経て出口に出る
 */
public class DecoPointWithActionSolo : DecopartsManager {

  [System.Serializable]
  public class ActionParam {
    public enum LOOK { LEFT_UP, RIGHT_UP, LEFT_DOWN, RIGHT_DOWN }

    public CharaAnime action;
    public Vector3    point;
    public float      intervalBefore;
    public float      intervalAfter;
    public Vector2    actionCount = new Vector2(1, 1);//ActionCountで再設定するか
    public Vector2    loopCount;//処理だけループさせる
    public LOOK       look = LOOK.LEFT_UP;
    public bool       isNextMoveRun = false;//行動後の移動を走りにするかどうか
  }

  [System.Serializable]
  public class RoutineParam { }

  [SerializeField]
  public DecopartsManager         m_Decoparts;                 //!座標変換元のDecoparts
  /// <summary>
  /// The only state; every busy query returns this flag.
  /// </summary>
  private bool                    m_IsBusy;                 //使用中フラグ
  [SerializeField]
  public Vector3                  m_EntryPoint = Vector3.zero;      //!入口座標
  [SerializeField]
  public Vector3                  m_ToActionPoint = Vector3.zero;   //!入り口座標から行動開始地点へ
  [SerializeField]
  public List<ActionParam>        m_ActionList = new List<ActionParam>(); //!行動開始地点からの移動パラメータやアニメパラメータ
  [SerializeField]
  public Vector3                  m_FromActionPoint = Vector3.zero; //!行動座標から出口座標へ
  [SerializeField]
  public Vector3                  m_ExitPoint = Vector3.zero;       //!出口座標

  /**
   * @brief 入口座標のゲット
   */
  public Vector3 EntryPoint {
    get { return m_Decoparts.TransformPoint(m_EntryPoint); }
  }
  /**
   * @brief 入口から行動開始地点座標の登録
   */
  public Vector3 ToActionPoint {
    get {
      return m_Decoparts.TransformPoint(m_ToActionPoint);
    }
  }
  /**
   * @brief 行動データのリスト取得
   */
  public List<ActionParam> ActionList {
    // Returns the list itself, so changes made by the caller affect this object.
    get { return m_ActionList; }
  }
  /**
   * @brief 行動から退場口までの座標のゲット
   */
  public Vector3 FromActionPoint {
    get { return m_Decoparts.TransformPoint(m_FromActionPoint); }
  }
  /**
   * @brief 退場口座標のゲット
   */
  public Vector3 ExitPoint {
    get { return m_Decoparts.TransformPoint(m_ExitPoint); }
  }

  /**
   * @brief 入口座標の取得
   */
  public override Vector3[] GetEntryPoints() {
    // Unlike the EntryPoint property, this turns the point through this object's own RevisionTurn
    // rather than through m_Decoparts.
    return RevisionTurn(new Vector3[] { m_EntryPoint });
  }
  /**
   * @brief 使用フラグの取得
   */
  public override bool IsBusy() { return m_IsBusy; }

  public override bool IsAllBusy() { return m_IsBusy; }
  /**
   *  使われているかどうか
   */
  public override bool IsPlayingAnimation() { return false; }

  public override bool IsBusyByEntryPoint(int entryPointIndex) { return m_IsBusy; }

  /**
   * @brief 使用中でなければアニメ可能
   */
  public override bool IsAnimationEnable() { return !IsBusy(); }

  /**
   * @brief 初期化
   */
  protected override void Awake() {
    base.Awake();
  }

  /**
   * @brief 滞在処理終了
   */
  public void Finish(RoutineParam param) {
    // param is not read; any call frees the spot.
    m_IsBusy = false;               //! 使用中フラグオフ
  }

  /**
   * @brief 使用可能かのクエリ
   * @param ゲットしたキャラクターのクラス 
   * @return 退場パラメータ
   */
  protected override Param IsUsable(Character chara) {
    //すでにキャラが存在していたら存在しない
    if (m_IsBusy) return null;
    // The spot is claimed before returning, so any later request is refused until Finish is
    // called.
    m_IsBusy = true;
    RoutineParam param = new RoutineParam();
    return CreateParam(CharacterState.Decoparts_DecoPointWithActionSolo, param);
  }
}
