/*
 * Pulses a sprite's alpha in a coroutine. The alpha rises to a peak and falls back, clamped
 * between MIN_ALPHA and MAX_ALPHA, over each BRIGHT_TIME period, and the loop restarts whenever
 * the object is enabled.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 家具のランプ（通路、部屋はすでにある。やる気があれば統合していく）
/// </summary>
public class DecoLamp : MonoBehaviour {
  [SerializeField] exSprite m_lampLight;
  [SerializeField] Color    m_color = Color.white;
  [SerializeField] float    BRIGHT_TIME = 5;
  [SerializeField] float    MAX_ALPHA = 1;
  [SerializeField] float    MIN_ALPHA;
  [SerializeField] float    m_offset;
  float                     m_time;

  // Use this for initialization
  void Start() {
    Play();
  }

  void OnEnable() {
    Play();
  }

  void Play() {
    // Stopping by name first keeps a single loop running when both Start and OnEnable call Play.
    StopCoroutine("OnUpdate");
    StartCoroutine("OnUpdate");
  }

  IEnumerator OnUpdate() {

    m_time = 0;

    while (true) {
      m_time += Time.deltaTime;

      if (m_time >= BRIGHT_TIME) {
        m_time = 0;
      }
      // Half a sine wave per period, shifted by m_offset and then clamped. With BRIGHT_TIME 5 and
      // an offset of 0, an m_time of 2.5 gives sin(π/2) = 1.
      float alpha = Mathf.Max(MIN_ALPHA, Mathf.Min(Mathf.Sin(Mathf.PI / BRIGHT_TIME * m_time) + m_offset, MAX_ALPHA));

      m_lampLight.color = new Color(m_color.r, m_color.g, m_color.b, alpha);
      yield return null;
    }
  }
}
