/*
 * Calls Emit on the serialized emitter at the given index, skipping indexes at or beyond Count.
 */
using UnityEngine;
using System.Collections.Generic;

public class LegacyParticleTrigger : MonoBehaviour
{
    [SerializeField]
	List<ParticleEmitter> m_particleList = null;
	
	public void OnEmit (int index)
	{
		if (index < m_particleList.Count)
		{
			m_particleList[index].Emit();
		}
	}
}
