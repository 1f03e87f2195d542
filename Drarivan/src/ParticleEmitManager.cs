using UnityEngine;

/// <summary>
/// Fires the particle emitters under it once, for a facility's glow on tap.
/// </summary>
public class ParticleEmitManager : MonoBehaviour
{
	public void EffectStart()
	{
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>(true))
		{
			emitter.Emit();
		}
	}
}
