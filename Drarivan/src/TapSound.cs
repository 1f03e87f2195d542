using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200045B RID: 1115
public class TapSound : DecopartsManager
{
	// Token: 0x06001E36 RID: 7734 RVA: 0x000D8A90 File Offset: 0x000D6C90
	public override void TapAction()
	{
		// Random.Range with ints excludes the upper bound, so this picks 0..Count-1. tapSE must
		// hold at least one entry, or indexing it throws.
		int index = UnityEngine.Random.Range(0, this.tapSE.Count);
		EL_Singleton<SoundManager>.GetInstance().Play(this.tapSE[index], -1);
		// Starts the tap animation only if the clip exists and nothing is already playing, so
		// rapid taps do not restart it.
		if (base.GetComponent<Animation>().GetClip("DecopartsTap2") != null && !base.GetComponent<Animation>().isPlaying)
		{
			base.GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	// Token: 0x06001E37 RID: 7735 RVA: 0x000D8AF8 File Offset: 0x000D6CF8
	public void PlaySE()
	{
		// The index is picked before the visibility check. The sound plays only while the renderer
		// is visible to some camera, and actionSE must not be empty.
		int index = UnityEngine.Random.Range(0, this.actionSE.Count);
		if (this.objectRenderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(this.actionSE[index], -1);
		}
	}

	// Token: 0x06001E38 RID: 7736 RVA: 0x000D8B40 File Offset: 0x000D6D40
	public void PlaySE(int no)
	{
		// Only the upper bound is checked. With 3 sounds, no = 3 logs "max=2" and plays nothing.
		if (this.actionSE.Count <= no)
		{
			Debug.LogError("PlaySE() index over!! no = " + no + ", max=" + (this.actionSE.Count - 1));
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().Play(this.actionSE[no], -1);
	}

	// Token: 0x06001E39 RID: 7737 RVA: 0x000D8B98 File Offset: 0x000D6D98
	public void PlayForceRandomSE()
	{
		// Unlike PlaySE(), this ignores visibility, and it does nothing when the list is empty.
		if (this.actionSE.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, this.actionSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(this.actionSE[index], -1);
		}
	}

	// Token: 0x04001DB6 RID: 7606
	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	// Token: 0x04001DB7 RID: 7607
	[SerializeField]
	protected List<SoundManager.SE> actionSE;

	// Token: 0x04001DB8 RID: 7608
	[SerializeField]
	private Renderer objectRenderer;
}
