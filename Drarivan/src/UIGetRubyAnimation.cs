/*
 * Animates a ruby sprite from its spawn position toward a random point near (-0.8..0, -2), hides
 * it on arrival, shakes the UI ruby icon, and then destroys the object.
 */
using UnityEngine;

public class UIGetRubyAnimation : MonoBehaviour {

    private	float		m_AddTime = 0.001f;
    private float		m_DeltaTime;
    private float		m_AddTimeLimit;

    private Vector3 m_UICoinFirstPos;
    private Vector3 m_UICoinGoalPos;

    private bool		m_DisableFlag;
    private float		m_RandomX;
    private float		m_RandomSpeed;

    public int m_AddRubyCount;

// Use this for initialization
	void Start () {
        m_UICoinFirstPos = transform.localPosition;
        m_RandomX = Random.Range(-0.8f, 0f);
        m_UICoinGoalPos = new Vector3(m_RandomX, -2f, 0f);
        m_RandomSpeed = Random.Range(0.01f, 0.03f);

        m_AddTimeLimit = 0.02f;

        // A count of 100 draws the sprite at 1.5x. Every other count uses 1x.
        switch(m_AddRubyCount){
            case 100:
                this.gameObject.GetComponent<exSprite>().scale = new Vector2(1.5f,1.5f);
                break;
            case 10:
                this.gameObject.GetComponent<exSprite>().scale = new Vector2(1f,1f);
                break;
            default:
                this.gameObject.GetComponent<exSprite>().scale = new Vector2(1f,1f);
                break;
        }
	}

    void Update() {
        CoinAnimation();
    }

    public void CoinAnimation() {
        // Once progress passes 0.1, the extra step grows by 1.3x each frame up to 0.02. For
        // example, 0.001, then 0.0013, then 0.00169, and so on.
        if (m_DeltaTime > 0.1f) {
            m_AddTime *= 1.3f;
        }

        if (m_AddTime > m_AddTimeLimit) {
            m_AddTime = m_AddTimeLimit;
        }

        m_DeltaTime += ((Time.deltaTime * 1.2f) + m_AddTime);

        // Vector3.Slerp clamps the factor, so from 1 to 2 the sprite rests at the goal.
        transform.localPosition = Vector3.Slerp(m_UICoinFirstPos, m_UICoinGoalPos, m_DeltaTime);

        // The first frame past 1 only hides the sprite and shakes the icon. Later frames fall into
        // the else branch, which destroys the object once progress passes 2.
        if (m_DeltaTime > 1f && !m_DisableFlag) {
            m_DisableFlag = true;
            this.GetComponent<exSprite>().color = Color.clear;
            UIController.sInstance.m_RubyIcon.Play("CoinShake");
        }
        else if (m_DeltaTime > 2f) {
            m_DeltaTime = 0f;
            DestroyThis();
        }
    }

    void DestroyThis() {
        Destroy(this.gameObject);
    }
}
