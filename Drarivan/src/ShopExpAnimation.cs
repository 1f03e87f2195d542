/*
 * Moves the object along a curved path from its start local position to about 5 up, with a step
 * that speeds up over time. Once progress passes 1, it stops the emitters on its direct children,
 * runs the callback set by SetCallback and plays a sound, once only. It destroys itself when
 * progress passes 5. The callback must be set before progress passes 1, or it is never called.
 */
using UnityEngine;

public class ShopExpAnimation : MonoBehaviour {

    /// <summary>
    /// Extra progress per frame; if it starts at 0, the ×1.3 growth leaves it at 0 and only the
    /// time term moves the object.
    /// </summary>
    public float        m_AddTime;
    public float        m_AddTimeLimit;
    float               m_DeltaTime;
    Vector3             m_FirstPos;
    Vector3             m_GoalPos;
    bool                m_DisableFlag;
    float               m_RandomY;
    public float        m_Speed;
    System.Action m_AfterAct;
    bool m_WaitAnimationFlag;
	
	//-------------------------------------------
	void Start()
	{
        m_FirstPos = transform.localPosition;
        m_RandomY = UnityEngine.Random.Range(-0.1f, 0.10f);
        m_GoalPos = new Vector3(0, 5f + m_RandomY, 0);
    }

    //-------------------------------------------
    void Update()
    {
        Animate();
    }

    //-------------------------------------------
    public void Animate()
    {
        if (m_DeltaTime > 0.1f)
        {
            m_AddTime *= 1.3f;
        }

        if (m_AddTime > m_AddTimeLimit)
        {
            m_AddTime = m_AddTimeLimit;
        }

        // With m_Speed 1, a cap of 0.02 and 60 fps, each frame adds about 0.037, so the time
        // between finishing at 1 and destroying at 5 is about 109 frames, or 1.8 s.
        m_DeltaTime += Time.deltaTime * m_Speed + m_AddTime;
        // Slerp clamps progress, so after passing 1 the object rests at the goal while its
        // particles fade.
        transform.localPosition = Vector3.Slerp(m_FirstPos, m_GoalPos, m_DeltaTime);
        if(m_DeltaTime > 1.0f && m_DisableFlag == false)
        {
            m_DisableFlag = true;
            foreach(Transform child in transform)
            {
                ParticleEmitter e = child.GetComponent<ParticleEmitter>();
                if(e != null)
                {
                    e.emit = false;
                }
            }
            if(m_AfterAct != null)
            {
                m_AfterAct();
            }
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ShopExperience, -1);
        }
        else if(m_DeltaTime > 5.0f)
        {
            m_DeltaTime = 0;
            DestroyThis();
        }
    }

    //-------------------------------------------
    void DestroyThis()
    {
        Destroy(gameObject);
    }

    public void SetCallback(System.Action afterAct)
    {
        m_AfterAct = afterAct;
    }
}
