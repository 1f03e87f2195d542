/*
 * Fires a burst from orageParticle, moved first to the given local position, and from
 * pinkParticle, skipping either one when unassigned.
 */
using UnityEngine;

public class Wedding2Pool_PetalParticle : MonoBehaviour {
	public ParticleEmitter orageParticle;
	public ParticleEmitter pinkParticle;

	public void Emit(Vector3 pos){
		if(orageParticle != null){
			orageParticle.transform.localPosition = pos;
			orageParticle.Emit();
		}
		if(pinkParticle != null){
			pinkParticle.Emit();
		}
	}

}
