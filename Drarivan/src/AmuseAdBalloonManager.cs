/*
 * Shows or hides a balloon object, rewinding its animation to a configured start time and
 * switching its particle emitter on or off together with the object's visibility.
 */
using UnityEngine;

public class AmuseAdBalloonManager : MonoBehaviour
{
    private const string ANIMATION_NAME = "AdBalloon";

    [SerializeField]
    private AmuseBuildingManager m_Manager;
    [SerializeField]
    private GameObject m_SpriteObjects;
    [SerializeField]
    private ParticleEmitter m_ParticleEmitter;
    [SerializeField]
    private Animation m_Animation;
    [SerializeField]
    private float m_AnimationStartTime;

    public AmuseBuildingManager Manager{
        get{
            return m_Manager;
        }
    }

    public void SetVisible(bool isVisible){
        // Acts only on a real change, so repeated calls with the same value don't rewind the
        // animation.
        if(gameObject.activeSelf != isVisible){
            m_Animation[ANIMATION_NAME].normalizedTime = m_AnimationStartTime;
            gameObject.SetActive(isVisible);
            //0.1～0.12秒おきに気泡エフェクトが停止・再開するのを防ぐ
            m_ParticleEmitter.emit = isVisible;
        }
    }
}
