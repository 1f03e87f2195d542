/*
 * Removes a legacy ParticleEmitter effect on a timer. Emission is stopped first, and the object is
 * destroyed three seconds later so that particles already emitted can fade.
 */
using System.Collections;
using UnityEngine;

public class OneShot : MonoBehaviour
{
    public bool m_OneTimeEmit = false;
    public float m_LifeTime = -1f;

    // Use this for initialization
    void Start()
    {
        // The timed path runs only when m_OneTimeEmit is false and m_LifeTime is positive. With
        // the default lifetime of -1, StopEmit runs instead: emission stops at 0.5 s and the
        // object is destroyed at 3.5 s.
        if (m_OneTimeEmit == false && m_LifeTime > 0f)
        {
            StartCoroutine(DestroyWait(m_LifeTime));
        }
        else
        {
            StartCoroutine(StopEmit());
        }
    }

    public void SetOneShot(float time)
    {
        // Does nothing when a positive lifetime is set. Otherwise this timer runs alongside the
        // StopEmit coroutine started in Start, and whichever reaches Destroy first removes the
        // object.
        if (m_LifeTime > 0f) return;
        StartCoroutine(DestroyWait(time));
    }

    // エミッターを停止後オブジェクトを破棄する
    public IEnumerator StopEmit()
    {
        // 0.5秒待つ
        yield return (new WaitForSeconds(0.5f));

        // エミッターを停止
        GetComponent<ParticleEmitter>().emit = false;

        // 3秒待つ
        yield return (new WaitForSeconds(3.0f));

        // オブジェクトを破棄
        Destroy(gameObject);
    }

    // 引数秒待って破棄
    public IEnumerator DestroyWait(float time)
    {
        // 指定秒待つ
        yield return (new WaitForSeconds(time));

        // Emission stops after the given time, and destruction follows three seconds later; for
        // example, time 2 means destroy at 5 s.
        GetComponent<ParticleEmitter>().emit = false;

        // 3秒待つ
        yield return (new WaitForSeconds(3f));

        Destroy(gameObject);
    }

}
