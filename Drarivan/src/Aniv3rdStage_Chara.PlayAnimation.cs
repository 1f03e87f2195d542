/*
 * Picks a random idle motion for the character on a countdown and starts it: an arm swing sprite
 * clip, the jump clip or the poyo clip, each skipped when its component is unassigned.
 */
using UnityEngine;

/// <summary>
/// Plays one idle motion at random every 2 to 5 seconds.
/// </summary>
public partial class Aniv3rdStage_Chara : MonoBehaviour
{
	public Animation jump;

	public exSpriteAnimation spriteArmAnim;

	public string animeName;
	
	

	private float								m_WaitTime = 0f;
	/// <summary>
	/// m_WaitTime starts at 0, so the first frame already plays a motion. After that, the int
	/// Random.Range(0,100) yields 0..99, which gives the arm 34 of 100 outcomes (0..33) and jump
	/// and poyo 33 each.
	/// </summary>
	void Update()
	{
		m_WaitTime -= Time.deltaTime;
		if(m_WaitTime <= 0f){
			m_WaitTime = Random.Range(2.0f,5.0f);
			int i = Random.Range(0,100);
			if(i <= 33){
				// arm
				if(spriteArmAnim != null){
					PlaySwingSpriteAnimation(spriteArmAnim,animeName,true);
				}
			}else if(i <= 66){
				if(jump != null){
					PlayJumpAnimation(jump,true);
				}
			}else{
				if(poyo != null){
					PlayPoyoAnimation(poyo,true);
				}
			}
		}
	}

	/// <summary>
	/// With the suffix flag set, an animeName of "Wave" plays the clip "Wave_Swing".
	/// </summary>
	private void PlaySwingSpriteAnimation(exSpriteAnimation sprite,string animName,bool withSwingSuffix)
	{
		if(sprite != null){
			if(withSwingSuffix == false){
				sprite.Play(animName);
			}else{
				sprite.Play(animName+"_Swing");
			}
		}
	}

	/// <summary>
	/// Passing false stops the animation and leaves the named clip rewound at speed 0;
	/// PlayPoyoAnimation does the same for its own clip.
	/// </summary>
	private void PlayJumpAnimation(Animation anim,bool play)
	{
		if(anim != null){
			if(play){
				anim.Play();
				anim["ANIV3RDSTAGE_Jump"].normalizedTime = 0f;
				anim["ANIV3RDSTAGE_Jump"].speed = 1f;
			}else{
				anim.Stop();
				anim["ANIV3RDSTAGE_Jump"].normalizedTime = 0f;
				anim["ANIV3RDSTAGE_Jump"].speed = 0f;
			}
		}
	}
	
	private void PlayPoyoAnimation(Animation anim,bool play)
	{
		if(anim != null){
			if(play){
				anim.Play();
				anim["ANIV3RDSTAGE_Poyo"].normalizedTime = 0f;
				anim["ANIV3RDSTAGE_Poyo"].speed = 1f;
			}else{
				anim.Stop();
				anim["ANIV3RDSTAGE_Poyo"].normalizedTime = 0f;
				anim["ANIV3RDSTAGE_Poyo"].speed = 0f;
			}
		}
	}

}
