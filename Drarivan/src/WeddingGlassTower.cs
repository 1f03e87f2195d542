/*
 * Toggles a pouring animation on the glass tower when tapped, and resets it whenever the part is
 * moved. m_IsPouring alternates on each tap between playing the pour with its sound and playing
 * the reset clip.
 */
using UnityEngine;

public class WeddingGlassTower : DecopartsManager {
	[SerializeField] private Animation m_Animation;

	private bool m_IsPouring;

	protected override void Awake()
	{
		base.Awake();
		SoundDelayLoad(SoundManager.SE.WEDDINGGLASSTOWER);
	}

	public override void TapAction()
	{
		// 連打対策
		if(m_IsPouring)
		{
			m_IsPouring = false;
			m_Animation.Stop();
			m_Animation.Play("GlassTowerReset");
		}
		else
		{
			m_IsPouring = true;
			m_Animation.Play("GlassTower");
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WEDDINGGLASSTOWER,-1);
		}
	}

	protected override void Update()
	{
		base.Update();

		if(objManager.IsFixed()){
		}else{
			m_IsPouring = false;
			m_Animation.Stop();
			m_Animation.Play("GlassTowerReset");
		}
	}
}
