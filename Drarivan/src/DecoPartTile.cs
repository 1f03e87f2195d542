/*
 * Base for decorations that need extra behaviour. On Awake it caches the ObjectManager on the same
 * object along with its edge length, and it answers whether a given grid coordinate is the
 * object's own.
 */
using UnityEngine;

/// <summary>
/// 家具で追加実装が必要なもの向けの基本スクリプト
/// </summary>
public class DecoPartTile : MonoBehaviour {

  protected ObjectManager objManager; //!< ObjectManager

  protected int           edgeLength; //!< マスの長さ

  protected virtual void Awake() {
    objManager = GetComponent<ObjectManager>();
    if (objManager != null) {
      edgeLength = objManager.EdgeLength();
    }
  }

  /// <summary>
  /// False when no ObjectManager was found; otherwise true only for an exact match with m_Coord.
  /// </summary>
  public bool IsTread(Vector2Int pos) {
    if (objManager == null) return false;
    if (objManager.m_Coord != pos) return false;
    return true;
  }
}
