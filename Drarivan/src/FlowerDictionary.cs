/*
 * Drives the flower dictionary book icon. Awake registers the component as sInstance and records
 * the book's starting local position and its Animation, and Start runs Check once. Check and
 * DebugCheck both act on sInstance's fields, so whichever component woke last is the one changed.
 */
using UnityEngine;

public class FlowerDictionary : MonoBehaviour
{
    public static FlowerDictionary sInstance;

    [SerializeField]
    private ParticleEmitter m_Particle;

    [SerializeField]
    private GameObject m_FlowerDictionary;

    private Animation m_BookAnimation;
    private Vector3 m_DefaultPosition;

    // Use this for initialization
    private void Awake()
    {
        sInstance = this;

        m_DefaultPosition = m_FlowerDictionary.transform.localPosition;
        m_BookAnimation = m_FlowerDictionary.GetComponent<Animation>();
    }

    private void Start()
    {
        sInstance.Check();
    }

    public void Check()
    {
        //本をしまっている時に新しいアイテム取得かつ東屋を開いていないならエフェクトを飛ばす
        if (FlowerBedController.I.HasNewFlowerAllFlower())
        {
            sInstance.m_BookAnimation.Play("DictionaryPop");
            sInstance.m_Particle.emit = true;
        }
        else
        {
            // Stopping the animation leaves the book wherever the pop left it, so position and
            // rotation are put back explicitly to the Awake values.
            sInstance.m_BookAnimation.Stop();
            sInstance.m_FlowerDictionary.transform.localPosition = sInstance.m_DefaultPosition;
            sInstance.m_FlowerDictionary.transform.eulerAngles = Vector3.zero;
            sInstance.m_Particle.emit = false;
        }
    }

    public void DebugCheck(bool hasAchieve)
    {
        if (hasAchieve)
        {
            sInstance.m_BookAnimation.Play("DictionaryPop");
            sInstance.m_Particle.emit = true;
        }
        else
        {
            sInstance.m_BookAnimation.Stop();
            sInstance.m_FlowerDictionary.transform.localPosition = sInstance.m_DefaultPosition;
            sInstance.m_FlowerDictionary.transform.eulerAngles = Vector3.zero;
            sInstance.m_Particle.emit = false;
        }
    }
}
