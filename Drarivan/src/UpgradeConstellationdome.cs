/*
 * Adds a particle effect start to the inherited tap action when an emitter is assigned.
 */
using UnityEngine;

public class UpgradeConstellationdome : WalkAndAction
{
	// 施設が発光したりする
	[SerializeField]
	ParticleEmitManager	m_ParticleEmitManager;

	/// <summary>
	/// タップアクションを行う
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();

		if( m_ParticleEmitManager != null )
			m_ParticleEmitManager.EffectStart();
	}
}
