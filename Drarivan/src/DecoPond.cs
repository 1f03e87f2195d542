/*
 * Spawns a ripple effect as a child of the pond at one of the configured positions, chosen at
 * random, and plays the ripple sound.
 */
using UnityEngine;

/// <summary>
/// 池生成専用
/// 3つの池の座標に生成する
/// </summary>
public class DecoPond : MonoBehaviour {
  [SerializeField]
  GameObject Ripple;

  [SerializeField]
  Vector3[] RipplePosition;

  /**
   * @brief 池の効果生成
   */
  public void PlayRipple() {
    if (Ripple == null) return;

    var ripple = Instantiate(Ripple);
    ripple.transform.parent = transform;
    // Integer Range excludes the upper bound, so every index of RipplePosition can be picked. The
    // array needs at least one entry.
    int index = Random.Range(0, RipplePosition.Length);
    ripple.transform.localPosition = RipplePosition[index];
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
  }
}
