/*
 * Plays a sprite animation whose name is built from this object's name, only while the object is
 * active.
 */
using UnityEngine;

public class CatOptionAnimationManager : MonoBehaviour {

	public exSpriteAnimation m_SpriteAnimation;

	private string m_AnimationType = "wait";

	public void SetAnimation() {
		if (!gameObject.activeSelf) {
			return;
		}

		switch (m_AnimationType) {
			case("wait") : m_SpriteAnimation.Play(name+"_waitflont_Animation");break;
		}	
	}
}
