/*
 * Clamps a progress fraction, scales a meter sprite vertically by it, prints its whole percentage,
 * and shows the loading object only while progress is underway.
 */
using UnityEngine;

public class LoadingMeter : MonoBehaviour {
  [SerializeField]TextMeshHelper parsentText;
  [SerializeField] exSpriteBorder meterSprite;
  [SerializeField] GameObject loading;

  public void Awake() {
    loading.SetActive(false);
  }

  public void SetMeter(float p) {
    p = Mathf.Clamp01(p);
    // Hidden at exactly 0 or 1.
    loading.SetActive(0 < p && p < 1);
    ((exSpriteBase)meterSprite).scale = new Vector2(1, p);
    // The cast truncates, so 0.999 shows 99.
    parsentText.SetText(((int)(p * 100)).ToString());
  }

  public void Hide() {
    gameObject.SetActive(false);
  }
}
