/*
 * Each Awake overwrites the static reference, so other code reaches the last instance to wake; two
 * private methods switch its box collider on and off.
 */
using UnityEngine;

public class KagoColliderManager : MonoBehaviour
{
    public static KagoColliderManager sInstance;

    public BoxCollider m_KagoCollider;

    private void Awake()
    {
        sInstance = this;
    }

    private void ColliderOn()
    {
        m_KagoCollider.enabled = true;
    }

    private void ColliderOff()
    {
        m_KagoCollider.enabled = false;
    }
}
