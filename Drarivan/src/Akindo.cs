/*
 * Plays a tap variant of every animation part, then returns each part to its base clip. TapAction
 * plays each part's clip name plus m_TapActionName. Update waits until the check target stops
 * playing its own tap clip, then plays each part's base clip.
 */
using UnityEngine;

public class Akindo : MonoBehaviour
{
	public Animation[] m_AnimationParts;

	public Animation m_TapFinishCheckTarget;

	public string m_TapActionName = "Tap";

	private bool m_TapActionFlag;

	private void Update()
	{
		if (this.m_TapActionFlag && !this.m_TapFinishCheckTarget.IsPlaying(this.m_TapFinishCheckTarget.clip.name + this.m_TapActionName)) {
			this.m_TapActionFlag = false;
			for (int i = 0; i < this.m_AnimationParts.Length; i++) {
				this.m_AnimationParts[i].Play(this.m_AnimationParts[i].clip.name);
			}
		}
	}

	public void TapAction()
	{
		this.m_TapActionFlag = true;
		for (int i = 0; i < this.m_AnimationParts.Length; i++) {
			this.m_AnimationParts[i].Play(this.m_AnimationParts[i].clip.name + this.m_TapActionName);
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		this.TapAction();
		// The voice plays on each release along with the tap animation.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
	}
}
