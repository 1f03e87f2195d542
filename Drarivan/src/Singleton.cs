/*
 * Gives each MonoBehaviour subclass one static instance. GetInstance lazily finds one in the
 * scene. In Awake, the first copy runs Initialize and becomes the instance, while the GameObject
 * of any later copy is destroyed.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T I { get { return GetInstance(); } }

    private static T m_Instance;

    protected abstract void Initialize();

    public static T GetInstance()
    {
        if (m_Instance == null)
        {
            // Returns null if no object of type T exists in the loaded scenes.
            m_Instance = (T)FindObjectOfType(typeof(T));
        }

        return m_Instance;
    }

    void Awake ()
    {
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Initialize();
        m_Instance = (T)this;
    }
}
