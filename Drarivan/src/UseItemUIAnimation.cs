/*
 * Plays the seeding sound and moves the sprite from local y 100 to 0 while fading it out, then
 * destroys itself.
 */
using UnityEngine;

public class UseItemUIAnimation : MonoBehaviour
{
    private float m_DeltaTime = 0;
    private exSprite m_Sprite;
    private Vector3 m_FirstPos = new Vector3(1, 100, -1);
    private Vector3 m_LastPos = new Vector3(1, 0, -1);

    // Use this for initialization
    void Start()
    {
        m_Sprite = GetComponent<exSprite>();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);
    }

    // Update is called once per frame
    void Update()
    {
        Animate();
    }

    void Animate()
    {
        // A fixed step per frame, not per second, so it takes 34 frames to pass 1.0 at any frame
        // rate.
        m_DeltaTime += 0.03f;
        m_Sprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), m_DeltaTime);
        transform.localPosition = Vector3.Lerp(m_FirstPos, m_LastPos, m_DeltaTime);

        if(m_DeltaTime > 1.0f)
        {
            Destroy(gameObject);
        }
    }
}
