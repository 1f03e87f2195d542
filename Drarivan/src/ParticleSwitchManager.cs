/*
 * Switches between a front and a back group of particle emitters. SwitchFront and SwitchBack each
 * turn emission on for one group and off for the other. UnActive turns both groups off and
 * destroys the object 3 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleSwitchManager : MonoBehaviour {

    public List<ParticleEmitter>    m_FrontEmitterList;
    public List<ParticleEmitter>    m_BackEmitterList;
	
	//-------------------------------------------
	void SwitchFront()
	{
        foreach (var emitter in m_FrontEmitterList)
        {
            emitter.emit = true;
        }

        foreach (var emitter in m_BackEmitterList)
        {
            emitter.emit = false;
        }
    }

    //-------------------------------------------
    void SwitchBack()
    {
        foreach (var emitter in m_FrontEmitterList)
        {
            emitter.emit = false;
        }

        foreach (var emitter in m_BackEmitterList)
        {
            emitter.emit = true;
        }
    }

    //-------------------------------------------
    void UnActive()
    {
        foreach (var emitter in m_FrontEmitterList)
        {
            emitter.emit = false;
        }

        foreach (var emitter in m_BackEmitterList)
        {
            emitter.emit = false;
        }

        // Destroy is delayed 3 s, so the object and the particles it has already emitted stay in
        // the scene for that time after emission stops.
        StartCoroutine(DestroyThis());
    }

    //-------------------------------------------
    IEnumerator DestroyThis()
    {
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
