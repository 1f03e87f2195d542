/*
 * Keeps the shop cat and its apron playing the wait-front animation. In LateUpdate it shows the
 * head attachment only while the ANNIV3RD function is unlocked, and moves it down by the last
 * digit of the apron's current texture name. The apron sprite is looked up lazily.
 */
using UnityEngine;

public class ShopCatLoopAnimation : MonoBehaviour 
{
    public exSpriteAnimation m_Animation = null;
    public exSpriteAnimation m_ApronAnimation = null;

    [SerializeField]
    private Transform m_headRoot;
   
    private exSprite m_baseAnimation = null;

    void Update() 
    {		
        // 待機アニメ状態にする
        if (!m_Animation.IsPlaying())
        {
            // Restarts both clips whenever the cat has nothing playing, which makes the wait-front
            // clip loop.
            m_Animation.Play("waitflont");
            m_ApronAnimation.Play("APRON_waitfront");
        }
    }

    private void LateUpdate()
    {
        if (m_baseAnimation == null)
        {
            // The sprite is looked up lazily and the lookup repeats on each frame while it is
            // still null.
            m_baseAnimation = m_ApronAnimation.GetComponent<exSprite>();
        }
        if (m_baseAnimation != null && m_headRoot != null)
        {
            if (!FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD) 
                && m_headRoot.gameObject.activeSelf)
            {
                m_headRoot.gameObject.SetActive(false);
            }
            else if (FunctionController.I.IsFunctionUnlocked(FunctionType.ANNIV3RD))
            {
                if (!m_headRoot.gameObject.activeSelf)
                {
                    m_headRoot.gameObject.SetActive(true);
                }
                string textureName = m_baseAnimation.textureName;
                if (!string.IsNullOrEmpty(textureName))
                {
                    // A name ending in '3' gives 3, which moves the head 0.03 down. A last
                    // character that is not a digit falls outside 0–9, and the head keeps its last
                    // position.
                    int toHello = textureName[textureName.Length - 1] - '0';
                    if (toHello >= 0 && toHello <= 9)
                    {
                        m_headRoot.localPosition = Vector3.down * toHello * 0.01f;
                    }
                }
            }
        }
    }
}
