/*
 * Fades a set of sprites in or out between transparent and opaque white. A SetAnimation call
 * replaces the sprite list, activates each sprite and arms the fade. Update then adds a fixed step
 * per frame until progress passes 1. Progress is counted in frames, not time: the default step of
 * 0.01 takes about 100 frames.
 */
using UnityEngine;
using System.Collections.Generic;
public class EX2D_AlphaAnimation : MonoBehaviour {

	public enum AnimationType{
		NONE,
		FADE_IN,
		FADE_OUT,
	}
	public List<exSprite> m_SpriteList = new List<exSprite>();
	private AnimationType m_AnimationType = AnimationType.NONE;
	public float m_AddTime = 0;
	private float m_DeltaTime = 0;
	private bool m_AnimateFlag = false;


	void Update () {
		if (m_AnimateFlag) {
			m_DeltaTime += m_AddTime;
			switch(m_AnimationType){
			case AnimationType.FADE_IN:
				FadeIn();
				break;
			case AnimationType.FADE_OUT:
				FadeOut();
				break;
			}
			// The frame that passes 1 has already been applied; Lerp clamps it to the final color
			// before the fade disarms.
			if(m_DeltaTime > 1.0f){
				m_DeltaTime = 0;
				m_AnimateFlag = false;
				m_AnimationType = AnimationType.NONE;
			}
		}
	}

	public bool IsAnimate(){
		return m_AnimateFlag;
	}

	/// <summary>
	/// A null sprite or a NONE type leaves any running fade untouched.
	/// </summary>
	public void SetAnimation(exSprite sprite,AnimationType type, float addTime = 0.01f ){
		if (sprite != null) {
			if (type != AnimationType.NONE) {
				m_SpriteList.Clear ();
				sprite.gameObject.SetActive (true);
				m_SpriteList.Add (sprite);
				m_AnimationType = type;
				m_AddTime = addTime;
				m_AnimateFlag = true;
			}
		}
	}

	/// <summary>
	/// An empty array or a NONE type is ignored. Otherwise the previous list is discarded.
	/// </summary>
	public void SetAnimation(exSprite[] spriteList,AnimationType type, float addTime = 0.01f ) {
		if (0 < spriteList.Length) {
			if (type != AnimationType.NONE) {
				m_SpriteList.Clear ();
				foreach (exSprite sprite in spriteList) {
					sprite.gameObject.SetActive (true);
					m_SpriteList.Add (sprite);
				}
				m_AnimationType = type;
				m_AddTime = addTime;
				m_AnimateFlag = true;
			}
		}
	}

	public void FadeIn(){
		foreach (exSprite sprite in m_SpriteList) {
			sprite.color = Color.Lerp(new Color(1.0f,1.0f,1.0f,0.0f), Color.white, m_DeltaTime);
		}
	}

	public void FadeOut(){
		foreach (exSprite sprite in m_SpriteList) {
			sprite.color = Color.Lerp(Color.white,new Color(1.0f,1.0f,1.0f,0.0f), m_DeltaTime);
		}
	}
}
